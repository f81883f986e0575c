/*
 * Drives a Text component for one GameManager.DataType. On enable it refreshes at once and
 * subscribes to GameManager.CheckDataEvent, and on disable it unsubscribes so hidden objects get
 * no calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowGameData : MonoBehaviour {
    public GameManager.DataType Type;
    Text _showtext;
    Text ShowText
    {
        get
        {
            if (_showtext == null)
            {
                _showtext = GetComponent<Text>();
            }
            return _showtext;
        }
    }
    void OnEnable()
    {
        CheckData(Type);
        GameManager.CheckDataEvent += CheckData;
    }

    void OnDisable()
    {
        GameManager.CheckDataEvent -= CheckData;
    }

    void CheckData(GameManager.DataType _dt)
    {
    }
}
