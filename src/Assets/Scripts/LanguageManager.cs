/*
 * Loads the tab-separated "Language" text resource into a table with one row per line and one
 * column per language. Column 0 doubles as the lookup key. Init does nothing unless localization
 * is enabled, which leaves Array null. Setting Type raises ChangeLanguage, so subscribed
 * LanguageCtrl components redraw. The editor-style methods add LanguageCtrl to child Text
 * components by matching their current text against column 0, or remove it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour
{
    public enum LanguageType
    {
        中文,
        英语,
        自适配,
    }
    public static LanguageType type;
    public static LanguageType Type
    {
        get => type;
        set
        {
            type = value;
            ChangeLanguage?.Invoke();
        }
    }
    /// <summary>
    /// 中文 gives column 0 and 英语 gives column 1, so the first column holds the Chinese text.
    /// </summary>
    public static int LanguageID => (int)Type;
    
    public static string[][] Array;
    public static Action ChangeLanguage;
    
    public static void Init()
    {
        if (!DataManager.mGameSettings.Localization)
            return;

        LoadTextAsset();
        CheckLanguage();
    }

    static void LoadTextAsset()
    {
        // Trailing newlines are trimmed so no empty last row appears, and each literal "\n" escape
        // becomes a real line break.
        string[] lines = (Resources.Load("Language") as TextAsset).text.TrimEnd("\n"[0]).Split("\n"[0]);
        Array = new string[lines.Length][];
        for (int i = 0; i < lines.Length; i++)
        {
            Array[i] = lines[i].Replace("\\n", "\n").Split('\t');
        }
    }
    static void CheckLanguage()
    {
        // An explicit language in the settings wins over the system language.
        if (DataManager.mGameSettings.LanguageType != LanguageType.自适配)
        {
            Type = DataManager.mGameSettings.LanguageType;
            return;
        }
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                Type = LanguageType.英语;break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                Type = LanguageType.中文;break;
            // Any system language not listed falls back to Chinese.
            default:
                Type = LanguageType.中文;break;
        }
    }

    /// <summary>
    /// Linear scan that returns the first row whose key equals the text, or -1 after logging.
    /// </summary>
    public static int GetTextID(string _str)
    {
        for (int i = 0; i < Array.GetLength(0); i++)
        {
            if (_str == Array[i][0])
            {
                return i;
            }
        }
        Debug.Log("本地化索引匹配错误：" + _str);
        return -1;
    }

    /// <summary>
    /// 在切换本地化版本时调用
    /// </summary>
    public void CheckLanguageCtrl()
    {
        Debug.Log("----------初始化本地化设置----------");
        LoadTextAsset();

        // The true argument includes inactive children.
        Text[] _texts = GetComponentsInChildren<Text>(true);

        foreach (var _text in _texts)
        {
            //排除数据文本组件
            if (_text.gameObject.GetComponent<ShowGameData>() != null) continue;
            int i;
            //排除数值文本
            if (int.TryParse(_text.text, out i)) continue;
            if (_text.gameObject.GetComponent<LanguageCtrl>() == null)
            {
                _text.gameObject.AddComponent<LanguageCtrl>();
            }
            LanguageCtrl _ctrl = _text.gameObject.GetComponent<LanguageCtrl>();
            // When nothing matches, the ID becomes -1, and the control then leaves that text
            // alone.
            var id =GetTextID(_ctrl.gameObject.GetComponent<Text>().text);
            _ctrl.ID = id;
        }
        Debug.Log("----------本地化设置结束----------");
    }

    public void RemoveLanguageCtrl()
    {
        Text[] _texts = GetComponentsInChildren<Text>(true);
        foreach (var _text in _texts)
        {
            LanguageCtrl _ctrl = _text.gameObject.GetComponent<LanguageCtrl>();
            if (_ctrl != null)
            {
                // DestroyImmediate removes each component at once rather than at the end of the
                // frame.
                DestroyImmediate(_ctrl);
            }
        }
        Debug.Log("移除本地化");
    }
}
