/*
 * Bootstraps the game and runs a once-per-day check. Awake sets the static instance, disables
 * multi-touch, caps the frame rate at 60, then initializes DataManager before LanguageManager,
 * since LanguageManager.Init reads DataManager.mGameSettings. Start records the first launch,
 * starts the daily-check coroutine and opens the title scene. The daily check takes the current
 * date from the local clock or, when not local, from a web time service. It splits the date into
 * fields, converts that day's midnight with MyFunction.ConvertDateTimeInt, and runs DailyInit only
 * when the result exceeds the value stored under the "DailyInit" preference.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameObject GUI_FPS;
    
    public static Action<DataType> CheckDataEvent;

    private int year, month, day, hour, min, sec;
    private string timeURL = "http://cgi.im.qq.com/cgi-bin/cgi_svrtime";
    
    void Awake()
    {
        instance = this;

        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
        DataManager.Init();
        LanguageManager.Init();
    }

    void Start()
    {
        CheckCommonEvents();
        
        SceneManager.instance.OpenScene(SceneManager.SceneName.Title);
    }

    void Update()
    {
        // Escape is polled every frame and quits the app.
        if (Input.GetKeyDown(KeyCode.Escape)) TJApp.Quit();
    }
    
    #region 检查

    void CheckCommonEvents()
    {
        // The "FirstGame" key only needs to exist, so FirstGame runs until it is written once.
        if (!PlayerPrefs.HasKey("FirstGame"))
        {
            FirstGame();
        }

        CheckDailyInit(true);
    }
    
    void CheckDailyInit(bool local=true)
    {
        StartCoroutine(GetTime(local));
    }

    IEnumerator GetTime(bool local)
    {
        if (!local)
        {
            WWW www = new WWW(timeURL);
            // Yields each frame until the request completes.
            while (!www.isDone)
            {
                yield return www;
            }
            // Any download error falls back to the local clock in the same text format.
            if(www.error==null)SplitTime(www.text);
            else SplitTime(System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
        }
        else
        {
            SplitTime(System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
        }

        // Only year, month and day are used, so every time on the same day gives the same value.
        int _dateInt = MyFunction.ConvertDateTimeInt(new System.DateTime(year, month, day, 0, 0, 0));
        // With nothing stored, the comparison is against 0, and the new value is saved only after
        // DailyInit runs.
        if (_dateInt > PlayerPrefs.GetInt("DailyInit", 0))
        {
            DailyInit();
            PlayerPrefs.SetInt("DailyInit", _dateInt);
        }
    }
    void SplitTime(string dateTime)
    {
        // Turns the three separators into '|' so that "yyyy-MM-dd hh:mm:ss" splits into six fields
        // in year, month, day, hour, minute, second order.
        dateTime = dateTime.Replace("-", "|");
        dateTime = dateTime.Replace(" ", "|");
        dateTime = dateTime.Replace(":", "|");
        string[] sArray = dateTime.Split('|');
        year = int.Parse(sArray[0]);
        month = int.Parse(sArray[1]);
        day = int.Parse(sArray[2]);
        hour = int.Parse(sArray[3]);
        min = int.Parse(sArray[4]);
        sec = int.Parse(sArray[5]);
    }
    /// <summary>
    /// 首次进入游戏
    /// </summary>
    void FirstGame()
    {
        PlayerPrefs.SetInt("FirstGame", 1);
    }
    /// <summary>
    /// 每日初始化
    /// </summary>
    void DailyInit()
    {
    }
    #endregion
}
