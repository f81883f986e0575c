/*
 * Keeps a Text showing row ID of LanguageManager.Array in the current language's column, and
 * redraws it whenever ChangeLanguage fires while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageCtrl : MonoBehaviour
{
    public int ID = -1;

    Text ShowText;

    void Awake()
    {
        ShowText = GetComponent<Text>();
    }

    void OnEnable()
    {
        LanguageManager.ChangeLanguage += Check;
        Check();
    }

    void OnDisable()
    {
        LanguageManager.ChangeLanguage -= Check;
    }

    void Check()
    {
        // An ID of -1 leaves the existing text untouched.
        if (ID == -1) return;
        ShowText.text = LanguageManager.Array[ID][LanguageManager.LanguageID];
    }
}
