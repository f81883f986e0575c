/*
 * Runs the title screen. Awake rolls the daily login counter, loads the title sprite that matches
 * the product name and, on a fixed set of channels, registers a purchase-restore callback.
 * OnEnable runs each time the screen is shown and refreshes level, exp, sound icons, the skin and
 * circle preview, unlock progress and expired trials. The start buttons go through the weekly
 * membership check, a config-gated tips panel or a rewarded ad before starting one of three modes,
 * and each start writes "lastMode" to PlayerPrefs. The skin and circle pages share one set of
 * widgets, with skinState deciding which list the current index belongs to, while unlock flags, ad
 * counts and one-hour trial timestamps persist under PlayerPrefs keys made of a prefix plus an
 * index.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using VELMENEX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开始场景
/// </summary>
public class TitleScene : SceneCtrl
{
    #region 属性变量

    /// <summary>
    /// Used only by the redeem-code flow, to float a reward message that fades out on its own.
    /// </summary>
    public Text showTipsTxt;

    /// <summary>
    /// Set in Awake, so it points at whichever TitleScene instance woke most recently.
    /// </summary>
    public static TitleScene ins;
	/// <summary>
	///  开始界面提示开启
	/// </summary>
    public GameObject ShootModeFreeUnlocked;
	/// <summary>
	/// 月卡
	/// </summary>
    public Button memberBtn;
	/// <summary>
	/// 周卡
	/// </summary>
    public GameObject weekMember;

	/// <summary>
	/// 提机二选一
	/// </summary>
	public GameObject startTipsPanel;
    public Sprite[] roles;
    public Sprite[] add;
    public Image Role;
    public Image Add;
	/// <summary>
	/// 提现画布
	/// </summary>
	public GameObject hutuicanvas;

    #region 游戏模式
	/// <summary>
	/// 经典模式状态
	/// </summary>
    public GameObject normalMode;
	/// <summary>
	/// 射击模式状态
	/// </summary>
    public GameObject shootMode;
    /// <summary>
    /// 超级经典
    /// </summary>
    public GameObject superNormal;
    /// <summary>
    /// 超级快乐
    /// </summary>
    public GameObject superHappyel;

    #endregion
    /// <summary>
    /// 金币
    /// </summary>
    public CoinUnit coinUnit;

	/// <summary>
	///  oppo渠道曲线比例
	/// </summary>
    public GameObject cp2;

	public InputField inputField;

    public Text MaxScore;
    #region 皮肤
	/// <summary>
	/// 主页面物体
	/// </summary>
    public GameObject main;
	/// <summary>
	/// 皮肤页面
	/// </summary>
    public GameObject skin;

    public GameObject normalFBX;
    public GameObject shootFBX;
    public GameObject happyFBX;
    public GameObject happyRoot;

    public GameObject normalShootGameRoot;
    public GameObject happyGameRoot;
    public BallHolderController Player;

    /// <summary>
    /// Indexed by the integer value of GameMode in SyncGamemodeState; modeSelectTitle is read with
    /// the same index, so it needs at least as many entries as this list.
    /// </summary>
    public List<GameObject> modeTitle;
    public List<GameObject> modeSelectTitle;

    public GameObject taskpanel;

    public GameObject signinpanel;

    public GameObject tryskin;

    public GameObject adgetSkin;

    public Text adGetCount;

    /// <summary>
    /// Receives the sprite from titleDic whose name equals Application.productName.
    /// </summary>
    [SerializeField] Image titleNameImage;
    /// <summary>
    /// Filled once in Awake from every sprite under Resources/Title, keyed by sprite name.
    /// </summary>
    Dictionary<string, Sprite> titleDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// Unlock rules per skin index, matched with the PlayerPrefs keys "UnLockSkin"+index,
    /// "ADGetSkin"+index and "BuffTimeSkin"+index.
    /// </summary>
    public Item[] skinItems;
    public Item[] circleItems;

    public Slider expSlider;

    public Text level;

    public Text expText;
    public GameObject levelLimit;
    #endregion
    #endregion
    /// <summary>
    /// Gates both the deferred gift check after OnEnable and the ad/trial buttons on the circle
    /// page.
    /// </summary>
    public bool showADBtn = false;
    /// <summary>
    /// Static, so the game scene can read it after the title scene is gone: 0 for plain starts, 6
    /// for membership or ad-rewarded starts.
    /// </summary>
    public static int StartNPCCount;

    /// <summary>
    /// Loaded in Start from the string flag "WatchAdsUnlockedShootMode"; once true, shoot mode
    /// opens regardless of level.
    /// </summary>
    private bool watchAdsUnlocked;
    /// <summary>
    /// Counts calls to OnWatchADsStartGame in this session only; it is never saved.
    /// </summary>
    private int watchAdsTimes = 0;
    /// <summary>
    /// Cast straight from the saved int "lastMode", so a missing key gives the GameMode whose value
    /// is 0.
    /// </summary>
    private GameMode selectedGamemode;
    void Awake()
    {
        ins = this;
        PayBtn.SetActive(false);
        canPlayRandomNameAD = true;
        // On a new day the task reset runs once and LoginCount goes up by one, so LoginCount
        // counts changes of TaskPanel.Today, not launches.
        if (TaskPanel.Today != PlayerPrefs.GetInt("NewDay"))
        {
            TaskPanel.TaskNewDay();

            PlayerPrefs.SetInt("NewDay", TaskPanel.Today);
            int count = PlayerPrefs.GetInt("LoginCount");
            count++;
            PlayerPrefs.SetInt("LoginCount", count);
        }

        // Index 0 of both skins and circles is marked unlocked on every launch, so the default
        // entries are always owned.
        PlayerPrefs.SetInt("UnLockSkin" + 0, 1);
        PlayerPrefs.SetInt("UnLockCircle" + 0, 1);

        // Dictionary.Add throws ArgumentException if two sprites share a name, which would stop
        // Awake at this point.
        foreach (var item in Resources.LoadAll<Sprite>("Title"))
        {
            titleDic.Add(item.name, item);
        }
        // When no sprite matches, only an error is logged and the image keeps the sprite it
        // already had.
        if (titleDic.ContainsKey(Application.productName))
        {
            titleNameImage.sprite = titleDic[Application.productName];
            titleNameImage.SetNativeSize();
        }
        else
        {
            Debug.LogError(string.Format("没有找到[{0}]对应的图片!", Application.productName));
        }

        if (TJApp.channel.Equals("oppo"))
        {
            cp2.SetActive(true);
            PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);
        }


        // Only the listed channels show the pay button and query for earlier purchases to restore.
        if (TJApp.channel.Equals("huawei") || TJApp.channel.Equals("meizu") ||
            TJApp.channel.Equals("xiaomi") || TJApp.channel.Equals("oppo") ||
            TJApp.channel.Equals("samsung")||TJApp.channel.Equals("tianzi")
            ||TJApp.channel.Equals("tianzi1"))
        {
            PayBtn.SetActive(true);
            TJIap.Param p = new TJIap.Param();
            //恢复支付反馈
                p.cbi.Add(VELMENEX.DevKit.EventType.结束, (List<VELMENEX.IAP.Param> list) =>
                {
                    Debug.Log(115);
                    // Each restored purchase is matched by product name: the coin packs add their
                    // amount and the membership product saves a purchase time, then each matched
                    // item is consumed through the IAP API. Items with any other name are neither
                    // granted nor consumed.
                    foreach (var item in list)
                    {
                        Debug.Log("恢复购买：" + item.product.name);
                        if (item.product.name.Equals("金币300"))
                        {
                            coinUnit.AddCoin(300, Vector3.zero);
                            VELMENEX.IAP.Api.Consume(item);
                        }
						if (item.product.name.Equals("周卡会员"))
                        {
                            // DateTime.Now.ToString() uses the current culture's format, so
                            // whatever reads this key back has to parse that same form.
                            PlayerPrefs.SetString("WeekMemberBuyTime", System.DateTime.Now.ToString());
                            VELMENEX.IAP.Api.Consume(item);
                        }
                        if (item.product.name.Equals("金币600"))
                        {
                            coinUnit.AddCoin(600, Vector3.zero);
                            VELMENEX.IAP.Api.Consume(item);
                        }
                        if (item.product.name.Equals("金币1800"))
                        {
                            coinUnit.AddCoin(1800, Vector3.zero);
                            VELMENEX.IAP.Api.Consume(item);
                        }
                        if (item.product.name.Equals("金币3300"))
                        {
                            coinUnit.AddCoin(3300, Vector3.zero);
                            VELMENEX.IAP.Api.Consume(item);
                        }
                    }
                });
            // Starts the query; the callback registered above receives the restorable items when
            // it ends.
            TJIap.QueryAll(p);
        }

        // Opens the skin page on the circle tab and also fires the "gq" event and a click sound
        // during Awake.
        SelecteSkinState(false);
        // Read after the channel override above, so that override wins over the saved value.
        selectedGamemode = (GameMode)PlayerPrefs.GetInt("lastMode");
    }

    /// <summary>
    /// Together with OnEnable, keeps the withdrawal canvas visible only while the title scene is
    /// enabled.
    /// </summary>
    void OnDisable()
	{
        hutuicanvas.SetActive(false);
    }

    /// <summary>
    /// Runs every time the title scene becomes active, including on return from a game, so
    /// everything shown here is read fresh.
    /// </summary>
    void OnEnable()
    {
        gift.SetActive(false);
        hutuicanvas.SetActive(true);
        coinUnit.SyncCoin();
        if (TJApp.channel.Equals("oppo"))
        {
            levelLimit.SetActive(false);
        }
        else
        {
            // The level-lock marker shows below level 3, except on the one channel where shoot
            // mode is always open.
            levelLimit.SetActive(GameCtrl.instance.level < 3);
        }
        // The float cast avoids integer division: exp 30 of 120 gives 0.25, where int division
        // would give 0.
        expSlider.value = (float)GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp();
        expText.text = GameCtrl.instance.exp + "/" + GameCtrl.instance.GetTotleExp();
        level.text = GameCtrl.instance.level + "";

		soundopen.SetActive(AudioManager.SoundSwitch);
		soundClose.SetActive(!AudioManager.SoundSwitch);


        // A map left over from an earlier game triggers the global clear event, which tears it
        // down before the menu is shown.
        if (GameCtrl.instance.MapObj != null)
		{
            GameCtrl.GameClearEvent.Invoke();
        }
        // The circle call runs last, so the shared equip, unlock and ad widgets end up showing the
        // saved circle's state.
        SelectSkin(PlayerPrefs.GetInt("SkinIndex"));
        SelectCircle(PlayerPrefs.GetInt("CircleIndex"));
        MaxScore.text = "最高分：" + PlayerPrefs.GetInt("MaxScore").ToString();
        // Turns level, login-day and first-place progress into unlock flags.
        CheckUnLock();
        // After 0.1 s the banner is removed and the mode visuals are synced; the timer is keyed by
        // the string "0.1f".
        TimerManager.AddDelayTimer("0.1f", 0.1f, (args) =>
        {
            TJAds.RemoveBanner();
            SyncGamemodeState();
        });
        // Clears expired circle trials and puts back circle 0 if an expired, unowned circle was
        // equipped.
        CheckAllShiyong();
        StartCoroutine(WaitAdbtn());
    }

    /// <summary>
    /// Waits one frame so that showADBtn, which other code may set, is read after enable work has
    /// finished.
    /// </summary>
    IEnumerator WaitAdbtn()
    {
        // Yielding a plain object such as 1 makes a Unity coroutine resume on the next frame.
        yield return 1;
        if (showADBtn)
        {
             CheckGiftShow();
        }
    }

    public void Start()
	{
        // Any stored value other than the string "true" counts as locked, including the default
        // "null".
        watchAdsUnlocked = PlayerPrefs.GetString("WatchAdsUnlockedShootMode", "null") == "true";
        if (watchAdsUnlocked)
            levelLimit.SetActive(false);
        memberBtn.transform.eulerAngles = new Vector3(0, 0, -10);
        // Rocks the button from -10 to 10 degrees in 0.5 s and back, forever (-1 loops, yoyo).
        memberBtn.transform.DORotate(new Vector3(0, 0, 10), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        AudioManager.PlaySound(0, true);

        inputField.text = NameCreater.GetPlayerName();
        Player.PlayerName = NameCreater.GetPlayerName();
        // The click listener opens the weekly membership panel; the button ends Start hidden, so
        // it only responds if something else activates it.
        memberBtn.gameObject.SetActive(true);
         memberBtn.onClick.AddListener(() =>
         {
             weekMember.SetActive(true);
         });
         TJCfg.WaitForData(() =>
         {
             // Once config data is ready, freeAd is true exactly when the player has no weekly
             // membership.
             TJAds.freeAd = !GameCtrl.instance.IsHaveWeekMember();
         });
        memberBtn.gameObject.SetActive(false);
        TJCfg.WaitForData(() =>
        {
            Debug.LogError(TJCfg.adOpen);
        });
    }

    /// <summary>
    /// On an empty or sensitive name, the stored name is put back and nothing is saved; a name that
    /// fails CheckPlayerName only shows a toast. The event, the interstitial (except on one
    /// channel) and saving the name happen only after all three checks pass.
    /// </summary>
    public void Submit()
	{
        if (string.IsNullOrEmpty(inputField.text))
		{
            inputField.text = NameCreater.GetPlayerName();
            Debug.Log("名字不能为空");
            return;
        }
        if (NameCreater.CheckInSensitiveList(inputField.text))
		{
            inputField.text = NameCreater.GetPlayerName();
            Debug.Log("名字包含敏感词汇");
            return;
        }
        if (!NameCreater.CheckPlayerName(inputField.text))
        {
            TJApp.ShowToast("不能包含英文字符");
            return;
        }
        Event("xgkg");
        TJAds.Param p = new TJAds.Param();
        if(TJApp.channel!="huawei")
		{
            TJAds.ShowNormal(p);
        }
        NameCreater.SetPlayerName(inputField.text);
        Player.PlayerName = inputField.text;
    }

	/// <summary>
	/// Limits interstitials from the random-name button to one per 5 seconds; names still change on
	/// every click.
	/// </summary>
	bool canPlayRandomNameAD = true; 
    public void RandomName()
	{
        Event("sjan");
        AudioManager.PlaySound(AudioRes.ClickForward);
        // Takes the first of the generated names and saves it at once, without going through
        // Submit's checks.
        string namenew = NameCreater.GetName(1, 0)[0];
        inputField.text = namenew;
        NameCreater.SetPlayerName(namenew);
        TJAds.Param p = new TJAds.Param();
        if (canPlayRandomNameAD)
        {
            if (TJApp.channel != "huawei")
            {
                TJAds.ShowNormal(p);
            }
            canPlayRandomNameAD = false;
            // The "RandomNameCD" timer re-enables the ad 5 s after it last played.
            TimerManager.AddDelayTimer("RandomNameCD", 5f, (args) => canPlayRandomNameAD = true);
        }
        
    }
    /// <summary>
    /// Decides whether the shared index, arrows, equip, unlock and ad buttons act on skins or on
    /// circles.
    /// </summary>
    SkinState skinState;
	/// <summary>
	/// 开始游戏按钮点击
	/// </summary>
    public void OnStartGameButtonClick()
    {
      
        // Members skip the tips panel and ads entirely and start through WeekMemberStart.
        if (!GameCtrl.instance.IsHaveWeekMember())//周卡
        {
            if (TJApp.channel != "huawei")
            {
                // On most channels the whole decision waits for config data: the tips panel opens
                // when ads are enabled, and otherwise the active mode starts straight away.
                TJCfg.WaitForData(() =>
                {
                    startTipsPanel.SetActive(TJCfg.adOpen);
                    if (!startTipsPanel.activeSelf)
                    {
                        // SyncGamemodeState keeps at most one mode object active, so at most one
                        // of these starts runs.
                        if (shootMode.activeSelf)
                        {
                            StartShootGame();
                        }
                        if (normalMode.activeSelf)
                        {
                            StartGame();
                        }
                        if (happyMode.activeSelf)
                        {
                            OpenKuaile();
                        }
                    }
                });
            }
            else
            {
                // On this channel the panel update is queued, but the code below does not wait for
                // it; it reads the panel as it is at that moment.
                TJCfg.WaitForData(() =>
                {
                    startTipsPanel.SetActive(TJCfg.adOpen);
                });
                // Below level 3, shoot mode without the ad unlock closes the panel and offers the
                // ad unlock if ads are on, or a toast if they are off.
                if (shootMode.activeSelf && !watchAdsUnlocked && GameCtrl.instance.level < 3)
                {
                    startTipsPanel.SetActive(false);
                    if (TJCfg.adOpen)
                        ShootModeFreeUnlocked.SetActive(true);
                    else
                        TJApp.ShowToast("三级解锁");
                }
                // StartShootGame still checks the lock itself, so a locked shoot mode does not
                // start here either.
                if (!startTipsPanel.activeSelf)
                {
                    if (shootMode.activeSelf)
                    {
                        StartShootGame();
                    }
                    if (normalMode.activeSelf)
                    {
                        StartGame();
                    }
                    if (happyMode.activeSelf)
                    {
                        OpenKuaile();
                    }
                }
            }
        }
        else
            WeekMemberStart();
      

    }

    /// <summary>
    /// A rewarded ad that pays out unlocks shoot mode for good (persisted as a string flag) and
    /// starts it at once.
    /// </summary>
    public void ShootModeWatchAdsUnlocked()
	{
        TJAds.Param p = new TJAds.Param();
        p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            watchAdsUnlocked = true;
            levelLimit.SetActive(false);
            PlayerPrefs.SetString("WatchAdsUnlockedShootMode", "true");
            StartShootGame();
        });
        p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            TJApp.ShowToast("没有广告");
        });
        TJAds.ShowReward(p);
    }

    /// <summary>
    /// Closes the free-unlock offer without changing any state.
    /// </summary>
    public void OnCancleShootModePenel()
	{
        ShootModeFreeUnlocked.SetActive(false);
    }

	/// <summary>
	/// The plain option on the tips panel: starts the active mode without an ad and reports a
	/// "skip_" event. The event is sent even when StartShootGame refuses a locked mode.
	/// </summary>
	public void OnPanelStartGame()       // 普通提现按钮，射击提现按钮
	{
		TJGsa.Param p = new TJGsa.Param ();
		startTipsPanel.SetActive(false);
		if (shootMode.activeSelf)
		{
			StartShootGame();
			p.id = "skip_shoot";
		}
		if (normalMode.activeSelf)
		{
			StartGame();
			p.id = "skip_normal";
		}
        if (happyMode.activeSelf)
        {
            OpenKuaile();
            p.id = "skip_happy";
        }
        TJGsa.Event (p);
	}
    /// <summary>
    /// 高提现的按钮
    /// </summary>
	public void OnWatchADsStartGame()
	{
		// The panel closes before the rewarded ad, so cancelling the ad leaves the player on the
		// menu.
		startTipsPanel.SetActive(false);
        SuperStart();
        watchAdsTimes++;
        if (TJApp.channel == "huawei" && !GameCtrl.instance.IsHaveWeekMember())
        {
            // On this channel, for non-members, the membership panel opens on the 1st watch and
            // then on every multiple of 3: counts 1, 3, 6, 9 show it, while 2, 4 and 5 do not.
            if (watchAdsTimes == 1 || watchAdsTimes % 3 == 0)
            {
                weekMember.SetActive(true);
            }
        }
	}

    /// <summary>
    /// Plain normal-mode start: the event id depends on the level-3 threshold, the mode is saved,
    /// the NPC count is reset and the scene changes to Game.
    /// </summary>
    public void StartGame()
    {
		TJGsa.Param p = new TJGsa.Param ();
        // The same level-3 split is used by every start path to tell new players' events apart
        // from others.
        if (GameCtrl.instance.level < 3)
        {
            p.id = "xsptms";
        }
        else
        {
            p.id = "dsptms";
        }
		TJGsa.Event (p);

        PlayerPrefs.SetInt("lastMode", (int)GameMode.normal);

        GameCtrl.instance.GameMode = GameMode.normal;
        AudioManager.PlaySound(2);
        StartNPCCount = 0;
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
    }
    //玩家解锁，弹窗也解锁
    public void StartShootGame()
    {
        // When none of the three conditions holds, the call does nothing at all, with no event,
        // sound or message.
        if (GameCtrl.instance.level >= 3 || 
            TJApp.channel.Equals("oppo") || watchAdsUnlocked)
        {
            PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);
            TJGsa.Param p = new TJGsa.Param();
            p.id = "dscjms";
            TJGsa.Event(p);
            GameCtrl.instance.GameMode = GameMode.shoot;
            AudioManager.PlaySound(2);
            StartNPCCount = 0;
            SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
        }
    }

    /// <summary>
    /// Makes the scene objects match selectedGamemode. Normal and shoot share the game root and the
    /// "super" normal button, happy mode has its own, and both arrows are always hidden.
    /// </summary>
    public void SyncGamemodeState()
    {
        normalMode.SetActive(selectedGamemode == GameMode.normal);
        normalFBX.SetActive(selectedGamemode == GameMode.normal);
        happyMode.SetActive(selectedGamemode == GameMode.happy);
        shootMode.SetActive(selectedGamemode == GameMode.shoot);
        shootFBX.SetActive(selectedGamemode == GameMode.shoot);
        leftArrow.SetActive(false);
        rigjtArrow.SetActive(false);
        happyFBX.SetActive(selectedGamemode == GameMode.happy);
        normalShootGameRoot.gameObject.SetActive(selectedGamemode != GameMode.happy);
        happyGameRoot.gameObject.SetActive(selectedGamemode == GameMode.happy);
        superNormal.gameObject.SetActive(selectedGamemode != GameMode.happy);
        superHappyel.gameObject.SetActive(selectedGamemode == GameMode.happy);
        // For example, a mode value of 1 shows only modeTitle[1] and modeSelectTitle[1].
        for (int i = 0; i < modeTitle.Count; i++)
        {
            modeTitle[i].SetActive(((int)selectedGamemode) == i);
            modeSelectTitle[i].SetActive(((int)selectedGamemode) == i);
        }
    }

    /// <summary>
    /// Counts mode changes for the whole lifetime of this object; it is never reset.
    /// </summary>
    private int changemodeCount = 0;
    private bool isInchangemodeCountCD = false;
    /// <summary>
    /// The int comes from a UI button and is cast to GameMode unchecked.
    /// </summary>
    public void ChangeMode(int gamemode)
    {
        Event("mode" + gamemode);
        selectedGamemode = (GameMode)gamemode;
        SyncGamemodeState();
        changemodeCount += 1;
        // From the third change on, an interstitial plays (except on one channel) at most once per
        // 240-second cooldown. For example, change 3 shows an ad, changes made within the next 240
        // s show none, and the first change after that shows one again.
        if (changemodeCount > 2 && !isInchangemodeCountCD)
        {
            if (TJApp.channel != "huawei")
            {
                TJAds.ShowNormal();
            }
            isInchangemodeCountCD = true;
            TimerManager.AddDelayTimer("waitisInchangemodeCountCD", 240, (args) => isInchangemodeCountCD = false);
        }
    }

    int interval = 0;

    public GameObject happyMode;
    public GameObject leftArrow;
    public GameObject rigjtArrow;

    /// <summary>
    /// Steps the enum by one with no wrap or clamp; a value outside the defined modes matches none
    /// of the comparisons in SyncGamemodeState, so every mode object is hidden.
    /// </summary>
    public void ChangeGameMode(bool isAdd)
    {
        if (isAdd)
            selectedGamemode += 1;
        else
            selectedGamemode -= 1;
        SyncGamemodeState();
    }

    /// <summary>
    /// Member start: no ad and no tips panel, with the NPC count set to 6.
    /// </summary>
    void WeekMemberStart()
	{
        AudioManager.PlaySound(AudioRes.ClickForward);
        StartNPCCount = 6;
        if (selectedGamemode == GameMode.shoot)
        {
            // Shoot mode keeps the same lock as StartShootGame; when locked, the method returns
            // without starting anything.
            if (GameCtrl.instance.level >= 3 || TJApp.channel.Equals("oppo") || watchAdsUnlocked)
            {
                GameCtrl.instance.GameMode = GameMode.shoot;
                PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);
                SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
            }
            return;
        }
        if (selectedGamemode == GameMode.normal)
        {
            GameCtrl.instance.GameMode = GameMode.normal;
            PlayerPrefs.SetInt("lastMode", (int)GameMode.normal);
            SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
            return;
        }
        if (selectedGamemode == GameMode.happy)
        {
            PlayerPrefs.SetInt("lastMode", (int)GameMode.happy);
            // Happy mode grants one extra life to the player before the matching state is entered.
            Player.LifeCount += 1;
            OpenKuaile();
        }
    }

    /// <summary>
    /// Plays a rewarded ad and only starts a mode if the ad pays out; when no ad is available, the
    /// failure is only logged and the player stays on the menu.
    /// </summary>
    public void SuperStart()
	{
        AudioManager.PlaySound(AudioRes.ClickForward);
        TJAds.Param p = new TJAds.Param();
        // Mirrors WeekMemberStart and adds an analytics event per mode, ending in "gg", split by
        // the level-3 threshold.
        p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            StartNPCCount = 6;
            if (selectedGamemode == GameMode.shoot)
            {
                if (GameCtrl.instance.level >= 3 || TJApp.channel.Equals("oppo") || watchAdsUnlocked)
                {
                    GameCtrl.instance.GameMode = GameMode.shoot;
                    TJGsa.Param ev = new TJGsa.Param();
                    ev.id = "dscjmsgg";
                    TJGsa.Event(ev);
                    PlayerPrefs.SetInt("lastMode", (int)GameMode.shoot);
                    SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
                }     
                return;
            }
            if (selectedGamemode == GameMode.normal)
            {
                TJGsa.Param ev = new TJGsa.Param();
                if (GameCtrl.instance.level < 3)
                {
                    ev.id = "xsptmsgg";
                }
                else
                {
                    ev.id = "dsptmsgg";
                }
                TJGsa.Event(ev);
                GameCtrl.instance.GameMode = GameMode.normal;
                PlayerPrefs.SetInt("lastMode", (int)GameMode.normal);
                SceneManager.instance.ChangeTo(SceneManager.SceneName.Game);
                return;
            }
            if (selectedGamemode == GameMode.happy)
            {
                TJGsa.Param ev = new TJGsa.Param();
                if (GameCtrl.instance.level < 3)
                {
                    ev.id = "xsklmsgg";
                }
                else
                {
                    ev.id = "dsklmsgg";
                }
                TJGsa.Event(ev);
                PlayerPrefs.SetInt("lastMode", (int)GameMode.happy);
                Player.LifeCount += 1;
                OpenKuaile();
            }
        });
        // Set before ShowReward, since the parameter object is read when the ad is requested.
        p.extraAd = true;
        p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(p);
    }
	/// <summary>
	/// 声音开关
	/// </summary>
	public void SoundSwith()
	{
        // Flips the global sound switch, then starts or stops the looping menu track 0 and updates
        // both icons to match.
        Event("syan");
		AudioManager.SoundSwitch = !AudioManager.SoundSwitch;
        if (AudioManager.SoundSwitch)
        {
            AudioManager.PlaySound(0, true);
        }
        else
        {
            AudioManager.Stop(0);
        }

        soundopen.SetActive(AudioManager.SoundSwitch);
        soundClose.SetActive(!AudioManager.SoundSwitch);
    }

	public GameObject soundopen;
	public GameObject soundClose;
	public GameObject hasPay;
	public GameObject PayBtn;

    public GameObject skinSelected;
    public GameObject circleSelected;

	public void PayMan()
	{
    }

    #region 皮肤
    /// <summary>
	/// 返回主页
	/// </summary>
	public void OpenMain()
	{
        // Going back to the main page re-applies the saved skin colour and circle, so an item that
        // was only previewed and not equipped reverts.
        AudioManager.PlaySound(AudioRes.ClickForward);
        skin.gameObject.SetActive(false);
        main.gameObject.SetActive(true);
        skinRenderer.SetColor("_Color", GameCtrl.instance.ArrayCircleColor[PlayerPrefs.GetInt("SkinIndex")]);
        CircleSprite.GetComponent<CircelSkin>().SetCircle(PlayerPrefs.GetInt("CircleIndex"));
    }

	/// <summary>
	/// The skin page always opens on the circle tab.
	/// </summary>
	public void OpenSkin()
	{
        Event("zpf");
        AudioManager.PlaySound(AudioRes.ClickForward);
        skin.gameObject.SetActive(true);
		main.gameObject.SetActive(false);
        SelecteSkinState(false);
	}

    /// <summary>
    /// Switches tabs and re-selects the index last viewed on that tab, so each tab keeps its own
    /// browsing position.
    /// </summary>
    public void SelecteSkinState(bool isskin)
	{
        if (isskin)
        {
            Event("pfan");
        }
        else
        {
            Event("gq");
        }
        AudioManager.PlaySound(AudioRes.ClickForward);
        skinState = isskin ? SkinState.skin : SkinState.circle;
        skinSelected.SetActive(skinState == SkinState.skin);
        circleSelected.SetActive(skinState == SkinState.circle);
        if (isskin)
            SelectSkin(skinIndex);
        else
            SelectCircle(curcircleIndex);
    }

    /// <summary>
    /// Last circle previewed, not necessarily the equipped one; the equipped one is the PlayerPrefs
    /// key "CircleIndex".
    /// </summary>
    int curcircleIndex;
    /// <summary>
    /// Last skin previewed; the equipped one is the PlayerPrefs key "SkinIndex".
    /// </summary>
    int skinIndex;
    /// <summary>
    /// Every call starts by hiding the trial and ad widgets, so each branch below only switches on
    /// what applies to this index.
    /// </summary>
    public void SelectSkin(int index)
	{
        tryskin.SetActive(false);
        adgetSkin.SetActive(false);
        ShiyongTip.SetActive(false);
        // An owned skin shows Equip only when it isn't the one already equipped.
        if (PlayerPrefs.GetInt("UnLockSkin" + index, 0) == 1)
        {
            equip.gameObject.SetActive(PlayerPrefs.GetInt("SkinIndex", 0) != index);
            unLockRoot.SetActive(false);
            unLock.gameObject.SetActive(false);
        }
        else
        {
            // Turning the root off and then on makes its components run OnDisable and OnEnable
            // again.
            unLockRoot.SetActive(false);
            unLockRoot.SetActive(true);
            equip.gameObject.SetActive(false);
            SetUnLockState(index);
            // The unlock button shows only for coin-priced skins the player can afford; for
            // example, value 300 with 250 coins keeps it hidden.
            if (skinItems[index].unLockType == UnLockType.Coin && skinItems[index].value <= GameCtrl.instance.coin)
            {
                unLock.gameObject.SetActive(true);
            }
            else
            {
                unLock.gameObject.SetActive(false);
            }
            tryskin.SetActive(false);
            adgetSkin.SetActive(false);
            // The ad-unlock buttons show only for items with a nonzero tryCount; the label shows
            // ads watched against ads needed, such as "1/3".
            tryskin.SetActive(skinItems[index].tryCount != 0);
            adgetSkin.SetActive(skinItems[index].tryCount != 0);
            adGetCount.text = PlayerPrefs.GetInt("ADGetSkin" + index, 0) + "/" + skinItems[index].tryCount;
        }
        // The skin index also indexes ArrayCircleColor, so that array sets both the preview colour
        // and how far the right arrow goes.
        skinRenderer.SetColor("_Color", GameCtrl.instance.ArrayCircleColor[index]);
        // Arrows hide at both ends, which keeps LeftBtnClick and RightBtnClick inside the valid
        // index range.
        leftBtn.SetActive(index != 0);
        rightbtn.SetActive(index != GameCtrl.instance.ArrayCircleColor.Length - 1);
        skinIndex = index;
        // After config data arrives, the ad widgets stay visible only if ads are enabled.
        TJCfg.WaitForData(() =>
        {
            tryskin.SetActive(tryskin.activeSelf && TJCfg.adOpen);
            adgetSkin.SetActive(adgetSkin.activeSelf && TJCfg.adOpen);
        });
    }

    /// <summary>
    /// Same flow as SelectSkin, plus a branch for circles that are on trial.
    /// </summary>
    public void SelectCircle(int index)
	{
        ShiyongTip.SetActive(false);
        tryskin.SetActive(false);
        adgetSkin.SetActive(false);
        // A circle on an active trial is treated as owned and shows the trial tip, then returns
        // early, skipping all unlock widgets.
        if (CheckInTry(false, index))
        {
            ShiyongTip.SetActive(true);
            equip.gameObject.SetActive(PlayerPrefs.GetInt("CircleIndex", 0) != index);
            unLockRoot.SetActive(false);
            unLock.gameObject.SetActive(false);
            CircleSprite.GetComponent<CircelSkin>().SetCircle(index);
            leftBtn.SetActive(index != 0);
            rightbtn.SetActive(index != GameCtrl.instance.cirSprites.Count - 1);
            curcircleIndex = index;
            return;
        }
        if (PlayerPrefs.GetInt("UnLockCircle" + index, 0) == 1)
        {
            equip.gameObject.SetActive(PlayerPrefs.GetInt("CircleIndex", 0) != index);
            unLockRoot.SetActive(false);
            unLock.gameObject.SetActive(false);
        }
		else
		{
            unLockRoot.SetActive(false);
            unLockRoot.SetActive(true);
            equip.gameObject.SetActive(false);
            SetUnLockState(index);
            if (circleItems[index].unLockType == UnLockType.Coin && circleItems[index].value <= GameCtrl.instance.coin)
            {
                unLock.gameObject.SetActive(true);
            }
            else
            {
                unLock.gameObject.SetActive(false);
            }
            // On the circle tab the ad and trial widgets also need showADBtn, and they stay hidden
            // on one channel.
            if (showADBtn)
			{
                tryskin.SetActive(circleItems[index].tryCount != 0);
                adgetSkin.SetActive(circleItems[index].tryCount != 0);
                if (TJApp.channel == "huawei")
                {
                    tryskin.SetActive(false);
                    adgetSkin.SetActive(false);
                }
                    
                adGetCount.text = PlayerPrefs.GetInt("ADGetCircle" + index, 0) + "/" + circleItems[index].tryCount;
            }
            TJCfg.WaitForData(() =>
            {
                tryskin.SetActive(tryskin.activeSelf && TJCfg.adOpen);
                adgetSkin.SetActive(adgetSkin.activeSelf && TJCfg.adOpen);
            });
        }
        // The arrow range here comes from cirSprites, not circleItems.
        CircleSprite.GetComponent<CircelSkin>().SetCircle(index);
        leftBtn.SetActive(index != 0);
        rightbtn.SetActive(index != GameCtrl.instance.cirSprites.Count - 1);
        curcircleIndex = index;

    }

    /// <summary>
    /// Each rewarded view adds one to the current item's ad count; reaching tryCount unlocks the
    /// item and equips it.
    /// </summary>
    public void ADGet()
    {
        Event("Sphqpf" + curcircleIndex);
        TJAds.Param p = new TJAds.Param();
        // The tab is checked when the reward arrives, so it uses whichever index and tab are
        // current at that moment.
        p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            if (skinState == SkinState.skin)
            {
                int skincount = PlayerPrefs.GetInt("ADGetSkin" + skinIndex, 0) + 1;
                PlayerPrefs.SetInt("ADGetSkin" + skinIndex, skincount);
                // For example, with tryCount 3 the third rewarded view unlocks the skin; the count
                // keeps going up if more are watched.
                if (skincount >= skinItems[skinIndex].tryCount)
                {
                    PlayerPrefs.SetInt("UnLockSkin" + skinIndex, 1);
                    PlayerPrefs.SetInt("SkinIndex", skinIndex);
                }
                SelectSkin(skinIndex);
                return;
            }
            // The circle path is the same as the skin path above, but it also updates the circle
            // sprite as soon as the circle unlocks.
            int adcount = PlayerPrefs.GetInt("ADGetCircle" + curcircleIndex, 0);
            adcount += 1;
            PlayerPrefs.SetInt("ADGetCircle" + curcircleIndex, adcount);
            if (adcount >= circleItems[curcircleIndex].tryCount)
            {
                PlayerPrefs.SetInt("UnLockCircle" + curcircleIndex, 1);
                PlayerPrefs.SetInt("CircleIndex", curcircleIndex);
                CircleSprite.GetComponent<CircelSkin>().SetCircle(curcircleIndex);
            }
            SelectCircle(curcircleIndex);
        });
        p.extraAd = true;
        p.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            Debug.Log("没有广告");
        });
        p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(p);
    }
    /// <summary>
    /// 皮肤左按钮
    /// </summary>
    public void LeftBtnClick()
	{
        AudioManager.PlaySound(AudioRes.ClickForward);
        // Moves one step back on the current tab; the arrows are hidden at index 0, so this does
        // not go below zero through the UI.
        if (skinState == SkinState.circle)
        {
            SelectCircle(curcircleIndex - 1);
        }
        else
        {
            SelectSkin(skinIndex - 1);
        }
    }
    /// <summary>
    /// 皮肤右按钮
    /// </summary>
    public void RightBtnClick()
	{
        AudioManager.PlaySound(AudioRes.ClickForward);
        // Moves one step forward on the current tab; the arrow is hidden at the last index.
        if (skinState == SkinState.circle)
        {
            SelectCircle(curcircleIndex + 1);
        }
        else
        {
            SelectSkin(skinIndex + 1);
        }

    }

    /// <summary>
    /// 装备按钮
    /// </summary>
    public void Equip()
	{
        AudioManager.PlaySound(AudioRes.ClickForward);
		// Saves the previewed index as the equipped one and reports an event made of a prefix plus
		// the index.
		if (skinState == SkinState.circle)
		{
            PlayerPrefs.SetInt("CircleIndex", curcircleIndex);
            TJGsa.Param p = new TJGsa.Param();
            p.id = "gpf" + curcircleIndex;
            TJGsa.Event(p);
        }
		else
		{
            PlayerPrefs.SetInt("SkinIndex", skinIndex);
            TJGsa.Param p = new TJGsa.Param();
            p.id = "rpf" + skinIndex;
            TJGsa.Event(p);
        }

        // Equip hides itself, since SelectSkin and SelectCircle only show it for items that aren't
        // equipped.
        equip.gameObject.SetActive(false);
    }

    /// <summary>
    /// 光圈
    /// </summary>
    public void SetCircleState()
	{

	}

	public void SetSkinState()
	{

	}

    /// <summary>
    /// The circle renderer on the preview, driven through its CircelSkin component.
    /// </summary>
    public SpriteRenderer CircleSprite;
    /// <summary>
    /// Shared material whose _Color property shows the skin colour.
    /// </summary>
    public Material skinRenderer;

	public Button equip;
	public Button unLock;
	public GameObject leftBtn;
	public GameObject rightbtn;

	public GameObject ShiyongTip;
    public GameObject unLockRoot;
    public GameObject title;
    public Text unlockCoin;
    public Text unlockLevel;
    public Text unlockLogin;
    public Text unlockFirst;
    public Text firstCount;
    public Text loginCount;

    /// <summary>
    /// Reads skinState, so the index has to belong to the current tab.
    /// </summary>
    public void SetUnLockState(int index)
	{
        Item unLockItem = null;
        if (skinState == SkinState.skin)
        {
            unLockItem = skinItems[index];
        }
        else
        {
            unLockItem = circleItems[index];
        }
        if (unLockItem != null)
		{
            title.gameObject.SetActive(false);
            unlockCoin.transform.parent.gameObject.SetActive(false);
            unlockLevel.gameObject.SetActive(false);
            unlockLogin.gameObject.SetActive(false);
            unlockFirst.gameObject.SetActive(false);
            // Removes any pending "delayShowCon" timer first, so when browsing quickly only the
            // most recent item's condition is shown.
            TimerManager.Destroy("delayShowCon");
            // After 0.1 s, only the label for the item's unlock type appears, showing its value as
            // a coin price, a level, login days or a count of first places.
            TimerManager.AddDelayTimer("delayShowCon", 0.1f, (args) =>
            {
                title.gameObject.SetActive(true);
                unlockCoin.transform.parent.gameObject.SetActive(unLockItem.unLockType == UnLockType.Coin);

                unlockCoin.text = unLockItem.value.ToString();

                unlockLevel.gameObject.SetActive(unLockItem.unLockType == UnLockType.Level);
                unlockLevel.text = "等级" + unLockItem.value + "级";

                unlockLogin.gameObject.SetActive(unLockItem.unLockType == UnLockType.Login);
                unlockLogin.text = unLockItem.value + "日登陆";

                unlockFirst.gameObject.SetActive(unLockItem.unLockType == UnLockType.First);
                unlockFirst.text = "累计" + unLockItem.value + "局第一";
            }, new object[0]);

        }
    }

	/// <summary>
	/// Coin purchase: the value is subtracted and the unlock flag is set. Only the coin check in
	/// SelectSkin and SelectCircle decides whether the button is shown.
	/// </summary>
	public void UnLock()
	{
        AudioManager.PlaySound(AudioRes.ClickForward);
        Item unLockItem = null;
        if (skinState == SkinState.skin)
        {
            unLockItem = skinItems[skinIndex];
            GameCtrl.instance.coin -= unLockItem.value;
            PlayerPrefs.SetInt("UnLockSkin" + skinIndex, 1);
        }
        else
        {
            unLockItem = circleItems[curcircleIndex];
            GameCtrl.instance.coin -= unLockItem.value;
            PlayerPrefs.SetInt("UnLockCircle" + curcircleIndex, 1);
            // Circle 14 is the circle behind the gift trial, so buying it re-runs CheckGiftShow,
            // which then hides the gift.
            if (curcircleIndex == 14)
            {
                CheckGiftShow();
            }
        }
        unLock.gameObject.SetActive(false);
        equip.gameObject.SetActive(true);
        unLockRoot.SetActive(false);
        coinUnit.SyncCoin();
    }

    /// <summary>
    /// Writes the current counters to the two labels, then unlocks every still-locked item whose
    /// threshold has been reached. Coin-priced and "no" items are never unlocked here.
    /// </summary>
    public void CheckUnLock()
    {
        firstCount.text = "已累计" + PlayerPrefs.GetInt("FirstCount") + "局";
        loginCount.text = "已登陆" + PlayerPrefs.GetInt("LoginCount") + "日";
        // Only locked items are checked, so each milestone event fires once: a login item with
        // value 3 and LoginCount 3 is unlocked and sends "cs" a single time.
        for (int i = 0; i < skinItems.Length; i++)
        {
            if (skinItems[i].unLockType == UnLockType.Level && 
                PlayerPrefs.GetInt("UnLockSkin" + i, 0) == 0 && 
                skinItems[i].value <= GameCtrl.instance.level)
            {
                PlayerPrefs.SetInt("UnLockSkin" + i, 1);
            }
            if (skinItems[i].unLockType == UnLockType.First &&
                PlayerPrefs.GetInt("UnLockSkin" + i, 0) == 0 &&
                skinItems[i].value <= PlayerPrefs.GetInt("FirstCount"))
			{
                PlayerPrefs.SetInt("UnLockSkin" + i, 1);
				if (skinItems[i].value == 10)
				{
                    Event("fs");
                }
				if (skinItems[i].value == 20)
				{
                    Event("hs");
                }
            }
            if (skinItems[i].unLockType == UnLockType.Login &&
                PlayerPrefs.GetInt("UnLockSkin" + i, 0) == 0 &&
                skinItems[i].value <= PlayerPrefs.GetInt("LoginCount"))
            {
                PlayerPrefs.SetInt("UnLockSkin" + i, 1);
                if (skinItems[i].value == 3)
                {
                    Event("cs");
                }
                if (skinItems[i].value == 5)
                {
                    Event("bs");
                }

            }

        }
        // Same thresholds for circles, but without milestone events.
        for (int i = 0; i < circleItems.Length; i++)
        {
            if (circleItems[i].unLockType == UnLockType.Level &&
                PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0 &&
                circleItems[i].value <= GameCtrl.instance.level)
            {
                PlayerPrefs.SetInt("UnLockCircle" + i, 1);
            }
            if (circleItems[i].unLockType == UnLockType.First &&
                PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0 &&
                circleItems[i].value <= PlayerPrefs.GetInt("FirstCount"))
            {
                PlayerPrefs.SetInt("UnLockCircle" + i, 1);
            }
            if (circleItems[i].unLockType == UnLockType.Login &&
                PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0 &&
                circleItems[i].value <= PlayerPrefs.GetInt("LoginCount"))
            {
                PlayerPrefs.SetInt("UnLockCircle" + i, 1);
            }

        }
    }

    /// <summary>
    /// Decides what Item.value means: the coin price, the required level, login days, or first
    /// places. "no" is only ever unlocked by ads, codes or index 0.
    /// </summary>
    [Serializable]
    public enum UnLockType
    {
        no,
        Coin,
        Level,
        Login,
        First
    }
    /// <summary>
    /// Set per entry in the inspector.
    /// </summary>
    [Serializable]
    public class Item
    {
        public UnLockType unLockType;
        /// <summary>
        /// Its meaning depends on unLockType; it is compared with coins, level, LoginCount or
        /// FirstCount.
        /// </summary>
        public int value;
        /// <summary>
        /// Number of rewarded ads needed to unlock the item; 0 hides the ad and trial buttons.
        /// </summary>
        public int tryCount;
    }

    /// <summary>
    /// Order matters only as the values of the skinState field.
    /// </summary>
    public enum SkinState
    {
        skin,
        circle
    }
    #endregion

    #region 兑换码
    public GameObject reedom;
    public Transform reedomTran_Board;
    public CanvasGroup reedomCG;
    public InputField reedomInputField;
    public Text tip;
    public void OpenReedom()
    {
        Event("dhm");
        // The board starts at scale 0 and alpha 0, then pops to 0.6 scale with OutBack over 0.2 s.
        // DOKill stops any close fade still running, so its OnComplete can't hide the panel again.
        reedomTran_Board.localScale = Vector3.zero;
        reedomCG.DOKill();
        reedomCG.alpha = 0;
        gameObject.SetActive(true);
        // SetUpdate(true) runs the tweens on unscaled time, so they still play when Time.timeScale
        // is 0.
        reedomCG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        reedomTran_Board.DOScale(Vector3.one * 0.6f, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        tip.text = string.Empty;
        reedom.SetActive(true);
        reedomInputField.text = string.Empty;
    }

    public void CloseReedom()
    {
        // The panel is deactivated only when the fade finishes, after 0.2 s.
        reedomTran_Board.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        reedomCG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
        {
            reedom.SetActive(false);
        });
    }

    /// <summary>
    /// Each code family is recognised by a fixed substring and can be redeemed once per device,
    /// tracked by a PlayerPrefs key of the same name. What remains once the substring is removed
    /// must parse as an int.
    /// </summary>
    public void Commit()
    {
        int count = 0;
        string code = reedomInputField.text;
        bool isExit = false;
        // Replace removes every copy of the substring: the substring followed by "42" parses and
        // grants 50, while the bare substring leaves "", which fails TryParse and shows the error.
        if (code.Contains("AYJCS"))
        {
            // HasKey is enough here, since a key is only ever written by a successful redemption.
            if (PlayerPrefs.HasKey("AYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                isExit = true;
            }
            else
            {
                int a;
                if (int.TryParse(code.Replace("AYJCS", ""), out a))
                {
                    PlayerPrefs.SetInt("AYJCS", 1);
                    count = 50;
                }
                else
                {
                    Tip("兑换码错误!!!");
                }
            }
            
        }
        if (code.Contains("BYJCS"))
        {
            if (PlayerPrefs.HasKey("BYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                isExit = true;
            }
            else
            {
                int a;
                if (int.TryParse(code.Replace("BYJCS", ""), out a))
                {
                    PlayerPrefs.SetInt("BYJCS", 1);
                    count = 100;
                }
                else
                {
                    Tip("兑换码错误!!!");
                }
            }
        }
        if (code.Contains("CYJCS"))
        {
            if (PlayerPrefs.HasKey("CYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                isExit = true;
            }
            else
            {
                int a;
                if (int.TryParse(code.Replace("CYJCS", ""), out a))
                {
                    PlayerPrefs.SetInt("CYJCS", 1);
                    count = 150;
                }
                else
                {
                    Tip("兑换码错误!!!");
                }
            }
        }
        if (code.Contains("DYJCS"))
        {
            if (PlayerPrefs.HasKey("DYJCS"))
            {
                Tip("同种类型的兑换码只能使用一次哦～");
                isExit = true;
            }
            else
            {
                int a;
                if (int.TryParse(code.Replace("DYJCS", ""), out a))
                {
                    PlayerPrefs.SetInt("DYJCS", 1);
                    count = 500;
                    // This family also unlocks skin 9 and circle 3 and shows a text message on top
                    // of the coin reward.
                    PlayerPrefs.SetInt("UnLockSkin" + 9, 1);
                    PlayerPrefs.SetInt("UnLockCircle" + 3, 1);
                    showTipsTxt.color = Color.black;
                    showTipsTxt.gameObject.SetActive(true);
                    showTipsTxt.transform.SetAsLastSibling();
                    showTipsTxt.text = "金币*500、烈焰皮肤*1、\n炫金特效光圈*1";
                    showTipsTxt.DOColor(new Color(0, 0, 0, 0), 2.5f);
                    // The message fades to transparent and rises 80 units over 2.5 s, then hides
                    // itself when done.
                    showTipsTxt.transform.DOLocalMoveY(showTipsTxt.transform.localPosition.y + 80, 2.5f).SetUpdate(true).OnComplete(()=> { showTipsTxt.gameObject.SetActive(false); });
                }
                else
                {
                    Tip("兑换码错误!!!");
                }
            }
        }
        // When a code holds several substrings, each passing block overwrites count, so the last
        // one to pass decides the coin amount, while every passing block marks its own key as
        // used.
        if (count != 0)
        {
            Event("dhcg");
            coinUnit.AddCoin(count, Vector3.zero);
            CloseReedom();
        }
        else if (!isExit)
        {
            Tip("兑换码错误!!!");
        }

        // Any attempt that grants nothing, including an already-used code, reports the failure
        // event.
        if (count == 0)
        {
            Event("dhsb");
        }
    }

    /// <summary>
    /// Writes into the redeem panel's message line.
    /// </summary>
    public void Tip(string s)
    {
        tip.text = s;
    }
    #endregion

    public void OpenShop()
    {
        Event("jbtb");
        SceneManager.instance.OpenScene(SceneManager.SceneName.Shop);
    }

    /// <summary>
    /// Happy mode doesn't load the Game scene; it closes the title scene and moves the state
    /// machine to matching.
    /// </summary>
    public void OpenKuaile()
    {
        PlayerPrefs.SetInt("lastMode", (int)GameMode.happy);
        GameCtrl.instance.GameMode = GameMode.happy;
        SceneManager.instance.CloseScene(SceneManager.SceneName.Title);
        StateManager.Instance.ShiftTo(StateManager.Matching);
        TJGsa.Param p = new TJGsa.Param();
        if (GameCtrl.instance.level < 3)
        {
            p.id = "xsklms";
        }
        else
        {
            p.id = "dsklms";
        }
        TJGsa.Event(p);
        // Shows the home-page banner, unlike the other modes, which go straight to the Game scene.
        TJAds.ShowBanner(new TJAds.Param { place = TJAds.Place.首页 });
    }
    
    public void ExtraCoin()
	{
    }

    /// <summary>
    /// A call with a single argument resolves to this overload, because C# prefers a candidate that
    /// needs no optional parameters filled in.
    /// </summary>
    public void Event(string s)
    {
        TJGsa.Param p = new TJGsa.Param();
        p.id = s;
        TJGsa.Event(p);
    }

    #region 试用
    public GameObject shiyong;
    public GameObject gift;
	/// <summary>
	/// Shows the trial panel for the gift circle and reports that it opened.
	/// </summary>
	public void OpenShiYong()
	{
        shiyong.SetActive(true);
        Event("dakailiwu");
	}

    public void CloseShiyong()
	{
        shiyong.SetActive(false);
    }
    /// <summary>
    /// 试用
    /// </summary>
    public void SHIyong()
    {
        // A reward starts a one-hour trial of circle 14 by saving the current tick count,
        // remembers the equipped circle under LastCircleIndex and equips circle 14.
        Event("shiyongpifu");
        TJAds.Param p = new TJAds.Param();
        p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            // Ticks are stored as a string and read back with long.Parse by CheckInTry,
            // CheckGiftShow and CheckAllShiyong.
            PlayerPrefs.SetString("BuffTimeCircle" + 14, System.DateTime.Now.Ticks.ToString());
            CloseShiyong();
            gift.SetActive(false);
            PlayerPrefs.SetInt("LastCircleIndex", PlayerPrefs.GetInt("CircleIndex"));
            PlayerPrefs.SetInt("CircleIndex", 14);
            CircleSprite.GetComponent<CircelSkin>().SetCircle(14);
        });
        p.extraAd = true;
        p.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            Debug.Log("没有广告");
        });
        p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(p);
    }

    /// <summary>
    /// Same trial flow for the circle currently previewed, then refreshes its page so the trial tip
    /// appears.
    /// </summary>
    public void SHIyongCircle()
    {
        Event("Spsypf" + curcircleIndex);
        TJAds.Param p = new TJAds.Param();
        p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            PlayerPrefs.SetString("BuffTimeCircle" + curcircleIndex, System.DateTime.Now.Ticks.ToString());
            CloseShiyong();
            gift.SetActive(false);
            PlayerPrefs.SetInt("LastCircleIndex", PlayerPrefs.GetInt("CircleIndex"));
            PlayerPrefs.SetInt("CircleIndex", curcircleIndex);
            CircleSprite.GetComponent<CircelSkin>().SetCircle(curcircleIndex);
            SelectCircle(curcircleIndex);
        });
        p.extraAd = true;
        p.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            Debug.Log("没有广告");
        });
        p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
        {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(p);
    }

    /// <summary>
    /// 判断当前皮肤是否在试用中
    /// </summary>
    /// <returns></returns>
    public bool CheckInTry(bool isskin, int id)
    {
        // An owned item is never counted as on trial.
        if (isskin)
        {
            if (PlayerPrefs.GetInt("UnLockSkin" + id,0) == 1)
                return false;
        }
        else
        {
            if (PlayerPrefs.GetInt("UnLockCircle" + id,0) == 1)
                return false;
        }
        // The key is "BuffTimeSkin" or "BuffTimeCircle" plus the id, matching what the trial
        // methods write.
        string timeStr = PlayerPrefs.GetString("BuffTime" + ((isskin) ? "Skin" : "Circle") + id);
        if (string.IsNullOrEmpty(timeStr))
            return false;
        // Expects the tick string written by the trial methods; long.Parse throws FormatException
        // on anything else.
        long ticks = long.Parse(timeStr);
        DateTime lastTime = new DateTime(ticks);
        // The trial lasts 60 minutes from the stored time: one started at 10:00 is active until
        // just before 11:00.
        if ((System.DateTime.Now - lastTime).TotalMinutes < 60)
            return true;
        else
            return false;
    }

    public void CheckGiftShow()
	{
        // Stopping the pulse and resetting the scale first keeps repeated calls from stacking
        // infinite loops.
        gift.transform.DOKill();
        gift.transform.localScale = Vector3.one;
        if (TJApp.channel == "huawei")
        {
            gift.SetActive(false);
            return;
        }
        // The gift appears only while circle 14 is unowned and not on an active trial; it is
        // always hidden on one channel.
        if (PlayerPrefs.GetInt("UnLockCircle" + 14,0) == 1)
		{
            gift.SetActive(false);
            return;
		}
        string timeStr = PlayerPrefs.GetString("BuffTimeCircle" + 14);
        if (string.IsNullOrEmpty(timeStr))
		{
            gift.SetActive(true);
            // Scales from 1 to 1.2 over 0.5 s and then jumps back to 1, repeating forever.
            gift.transform.DOScale(1.2f, 0.5f).SetLoops(-1,LoopType.Restart);
            return;
		}
        long ticks = long.Parse(timeStr);
        DateTime lastTime = new DateTime(ticks);
        if ((System.DateTime.Now - lastTime).TotalMinutes < 60)
        {
            gift.SetActive(false);
            return;
        }
        else
		{
            gift.SetActive(true);
            gift.transform.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Restart);
        }
    }

    /// <summary>
    /// Deleting expired trial keys makes an expired trial look like one that never started, so
    /// CheckGiftShow can offer the gift again.
    /// </summary>
    public void CheckAllShiyong()
    {
        //光圈试用
        for (int i = 0; i < circleItems.Length; i++)
        {
            string timeStr = PlayerPrefs.GetString("BuffTimeCircle" + i);
            if (!string.IsNullOrEmpty(timeStr))
            {
                long ticks = long.Parse(timeStr);
                DateTime lastTime = new DateTime(ticks);
                if (!((System.DateTime.Now - lastTime).TotalMinutes < 60))
                {
                    // Only an expired circle that is both equipped and unowned is swapped back to
                    // circle 0.
                    if (PlayerPrefs.GetInt("CircleIndex") == i && PlayerPrefs.GetInt("UnLockCircle" + i, 0) == 0)
                    {
                        PlayerPrefs.SetInt("CircleIndex", 0);
                        CircleSprite.GetComponent<CircelSkin>().SetCircle(0);
                    }
                    PlayerPrefs.DeleteKey("BuffTimeCircle" + i);
                }
            }
        }
    }

    #endregion

    public void OpenSign()
	{
        signinpanel.SetActive(true);
	}
    public void OpenTask()
    {
        taskpanel.SetActive(true);
    }
    /// <summary>
    /// Editor-only context-menu entry that wipes every PlayerPrefs key, including unlocks, counters
    /// and redeemed-code flags.
    /// </summary>
    [ContextMenu("清除PlayerPrefs数据")]
    void ClearData()
	{
        PlayerPrefs.DeleteAll();
	}

    #region NativeAd

    #region 事件
    /// <summary>
    /// //获取原生广告事件
    /// </summary>
    /// <param name="adNum">1 主页 2任务页 3结算页</param>
    public void NativeAdEvent(int adNum)
    {
        // Maps 1, 2 and 3 to the place tags "main", "task" and "end" under the id "ad_news"; any
        // other number sends nothing.
        if(adNum==1)
        {
            Event("ad_news","main");
        }
        else if (adNum == 2)
        {
            Event("ad_news", "task");
        }
        else if (adNum == 3)
        {
            Event("ad_news", "end");
        }
    }

    /// <summary>
    /// Static, so it can also be called without a TitleScene instance.
    /// </summary>
    public static void Event(string id, string dic = "", string value = "")
    {
        TJGsa.Param p = new TJGsa.Param();
        p.id = id;
        // A dictionary entry is added only when a key is given; an empty value is still sent under
        // a non-empty key.
        if (dic != "")
        {
            p.dic[dic] = value;
        }
        TJGsa.Event(p);
    }
    #endregion

    #endregion
}
