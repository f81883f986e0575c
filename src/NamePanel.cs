/*
 * Lets the player set a name: the field starts with the saved name. Submit puts the saved name
 * back when the text is empty or contains a sensitive word, and otherwise saves the text;
 * RandomName fills in a generated name and saves it at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class NamePanel : MonoBehaviour
{
    public InputField inputField;

    public void Start()
    {
        inputField.text = NameCreater.GetPlayerName();
    }
    public void Submit()
    {
        if (string.IsNullOrEmpty(inputField.text))
        {
            Debug.Log("名字不能为空");
            inputField.text = NameCreater.GetPlayerName();
            return;
        }

        if (NameCreater.CheckInSensitiveList(inputField.text))
        {
            Debug.Log("名字包含敏感词汇");
            inputField.text = NameCreater.GetPlayerName();
            return;
        }
        NameCreater.SetPlayerName(inputField.text);
    }

    public void RandomName()
    {
        // Asks for a list of one name and takes its first element, which is saved directly rather
        // than going through Submit.
        var name = NameCreater.GetName(1,0)[0];
        inputField.text = name;
        NameCreater.SetPlayerName(name);
    }
}
