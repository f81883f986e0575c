/*
 * Runs the in-match HUD. On enable it sets the match length, shows the start countdown and freezes
 * every player's rigidbody; when the countdown ends, ReduceTime ticks once a second until game
 * over. Update re-ranks players every 0.2 seconds to drive the leaderboard and the hat, and each
 * frame it moves the edge arrows pointing at opponents. Kill notices, size-up flashes and the
 * revive countdown are shown on request and hidden by named TimerManager timers. The ad region
 * offers rewarded starts, coins and a trial skin.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using VELMENEX.DevKit;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameScene : SceneCtrl
{
    /// <summary>
    /// Set in Awake so other scripts can reach the active HUD; a later instance replaces it.
    /// </summary>
    public static GameScene instance;
    /// <summary>
    /// Static, so the list outlives this component. Start copies GameCtrl.ListPlayers into it, and
    /// Update sorts it in place into rank order.
    /// </summary>
    public static List<Player> ListPlayers = new List<Player>();
    public Text TextTime;
    public Text[] TextScore;
    public CanvasGroup TeachCG;
    public Transform HatTran;
    public GameObject SizeUp;
    /// <summary>
    /// Remaining match seconds. OnEnable sets it, ReduceTime counts it down, and it is shown as
    /// mm:ss.
    /// </summary>
    static int GameTime = 0;
    public Text myScore;
    public GameObject[] startCount;
    public GameObject startCroot;
    public GameObject[] reviveCount;
    public GameObject reviveCroot;
    public GameObject leftCroot;
    public GameObject left60;
    public GameObject left30;
    public GameObject left10;
    public GameObject left3;
    public GameObject left2;
    public GameObject left1;
    public GameObject killRoot;
    public Text aName;
    public Text bName;
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// 显示击杀信息
    /// </summary>
    public void ShowKillInfo(Text a, Text b)
    {
        aName.text = a.text;
        aName.color = a.color;
        bName.text = b.text;
        bName.color = b.color;
        killRoot.transform.localScale = Vector3.zero;
        killRoot.SetActive(true);
        // SetUpdate(true) runs the pop-in tween on unscaled time, so it still plays if timeScale
        // is changed.
        killRoot.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
        // Destroying the pending hide timer first means a new kill restarts the full 3 seconds
        // instead of being hidden early by the previous notice's timer.
        TimerManager.Destroy("waitShowKillInfo");
        TimerManager.AddDelayTimer("waitShowKillInfo", 3f, (args) => {
            killRoot.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).SetUpdate(true);
        });
    }

    /// <summary>
    /// 显示大小变化
    /// </summary>
    public void ShowSizeUp()
    {
        SizeUp.SetActive(true);
        TimerManager.AddDelayTimer("waitShowSizeUp", 1f, (args) => {
            SizeUp.SetActive(false);
        });
    }

    /// <summary>
    /// Shows the revive countdown. Digit 2 appears at once; after 0.5 seconds an ad may show and a
    /// 1-second repeat steps through 1 and 0, then hides the root. Both timer names start with
    /// "DelayRevive", so ReduceTime can clear them together at game over.
    /// </summary>
    public void ShowRevive()
    {
        reviveCroot.SetActive(true);
        for (int i = 0; i < reviveCount.Length; i++)
        {
            reviveCount[i].SetActive(2 == i);
        }

        TimerManager.AddDelayTimer("DelayRevivedelayRevive", 0.5f, (artt) =>
        {
            int countindex = 2;
            // The normal ad is skipped on the "oppo" and "huawei" channels.
            if (TJApp.channel != "oppo" && TJApp.channel != "huawei")
            {
                TJAds.ShowNormal();
            }
            TimerManager.AddTimerRepeat("DelayRevivecountindexRevive", 1f, (args) =>
            {
                // Pre-decrement: ticks show indices 1 and 0, and the third tick (-1) closes the
                // countdown and destroys its own repeat timer.
                if (--countindex >= 0)
                {
                    for (int i = 0; i < reviveCount.Length; i++)
                    {
                        reviveCount[i].SetActive(countindex == i);
                    }
                }
                else
                {
                    reviveCroot.SetActive(false);
                    TimerManager.Destroy("DelayRevivecountindexRevive");
                }
            });
        });
    }
    /// <summary>
    /// Ad buttons are visible only when Ads reports ads. StartImme is called here, so the start
    /// countdown always begins as soon as the scene is enabled.
    /// </summary>
    private void OnEnable()
    {
        tryUseObj.SetActive(Ads.ins.HasAds);
        addCoinObj.SetActive(Ads.ins.HasAds);
        reviveCroot.SetActive(false);

        TJAds.ShowBanner(new TJAds.Param() { place = TJAds.Place.顶部 });

        // Normal mode lasts 120 seconds and every other mode 180.
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            GameTime = 120;
        }
        else
        {
            GameTime = 180;
        }
        StartImme();
        GameCtrl.GameInitEvent();
        GameCtrl.GameStartEvent();
        TeachCG.gameObject.SetActive(true);
        TeachCG.alpha = 1;
        
        leftCroot.SetActive(false);
        startCroot.SetActive(true);
        // Only element 2 of the start digits is shown at first; StartImme's timer steps down from
        // there.
        for (int i = 0; i < startCount.Length; i++)
        {
            startCount[i].SetActive(2 == i);
        }

        foreach (Player p in GameCtrl.ListPlayers)
        {
            // Players stay kinematic, so physics cannot move them until the countdown releases
            // them.
            p.PlayerRig.isKinematic = true;
        }

        // Each arrow is labelled with the name and colour of the opponent at the same index. This
        // assumes ArrayOppos has at least as many entries as ArrayArrow.
        for (int i = 0; i < ArrayArrow.Length; i++)
        {
            ArrayArrow[i].GetComponentInChildren<Text>().text = GameCtrl.instance.ArrayOppos[i].GetComponentInChildren<Player>().mName.text;
            ArrayArrow[i].GetComponentInChildren<Text>().color = GameCtrl.instance.ArrayOppos[i].GetComponentInChildren<Player>().mName.color;

        }
        // Formats seconds as mm:ss, e.g. 120 gives "02" + ":" + "00".
        TextTime.text = (GameTime / 60).ToString("00") + ":" + (GameTime % 60).ToString("00");
    }
    private void OnDisable()
    {
        // Stops the repeating ReduceTime when the scene is disabled.
        CancelInvoke();
    }

    void Start()
    {
        foreach (Player a in GameCtrl.ListPlayers)
        {
            ListPlayers.Add(a);
        }

    }

    /// <summary>
    /// Shows the remaining-time banner that matches second. Above 3 it is hidden after 2 seconds.
    /// For 3, 2 and 1 it stays up and the next call swaps the digit.
    /// </summary>
    IEnumerator showLeft(int second)
    {
        leftCroot.SetActive(true);
        // Waits one frame after activating the root before choosing which child to show.
        yield return 0;

        left60.SetActive(second == 60);
        left30.SetActive(second == 30);
        left10.SetActive(second == 10);
        left3.SetActive(second == 3);
        left2.SetActive(second == 2);
        left1.SetActive(second == 1);
        if (second > 3)
        {
            yield return new WaitForSeconds(2);
            leftCroot.SetActive(false);
        }

    }


    public void FadeOutTeach()
    {
        TeachCG.DOFade(0, 1.5f).OnComplete(() => {
            TeachCG.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Called once a second by InvokeRepeating. At 0 it clears the revive timers, fires game over
    /// and stops the repeat. Otherwise it decrements, then triggers showLeft on 60, 30, 10, 3, 2
    /// and 1.
    /// </summary>
    void ReduceTime()
    {
        if (GameTime == 0)
        {
            TimerManager.ClearTimerWithPrefix("DelayRevive");
            GameCtrl.GameOverEvent();
            CancelInvoke();
        }
        else
        {
            GameTime--;
        }

        if (GameTime == 60 || GameTime == 30 || GameTime == 10 || GameTime == 3 || GameTime == 2 || GameTime == 1)
        {
            StartCoroutine(showLeft(GameTime));
        }
        TextTime.text = (GameTime / 60).ToString("00") + ":" + (GameTime % 60).ToString("00");
    }
    /// <summary>
    /// Accumulated seconds since the last leaderboard refresh.
    /// </summary>
    float cd;
    void Update()
    {
        cd += Time.deltaTime;
        // The ranking runs about five times a second instead of every frame.
        if (cd > 0.2f)
        {
            cd = 0;
            //scoreRank
            if (GameCtrl.instance.GameMode == GameMode.normal)
            {

                // Sorts descending by PlayerScore*10+PlayerID, so equal scores are ordered by
                // higher PlayerID. For example, score 3 with ID 2 gives 32 and ranks above score 2
                // with ID 9 at 29. Score stays the main key only while PlayerID is below 10.
                ListPlayers.Sort((x, y) =>
                {
                    if (y.PlayerScore * 10 + y.PlayerID > x.PlayerScore * 10 + x.PlayerID)
                        return 1;
                    else if (y.PlayerScore * 10 + y.PlayerID < x.PlayerScore * 10 + x.PlayerID)
                        return -1;
                    else
                        return 0;
                });
                for (int i = 0; i < ListPlayers.Count; i++)
                {
               
                    ListPlayers[i].Rank = i + 1;
                }
                // The hat follows the leader's name label. It is reparented and recentred only
                // when the leader changes.
                if (HatTran.parent != ListPlayers[0].mName.transform)
                {
                    HatTran.SetParent(ListPlayers[0].mName.transform);
                    HatTran.localPosition = Vector3.zero;
                }
                // Fills each leaderboard slot from the sorted list, so ListPlayers must hold at
                // least TextScore.Length players.
                for (int i = 0; i < TextScore.Length; i++)
                {
                    TextScore[i].text = (i + 1) + "." + ListPlayers[i].mName.text + "：" + ListPlayers[i].PlayerScore;
                    TextScore[i].color = ListPlayers[i].mName.color;
                }
                Player tempPlayer = GameCtrl.instance.MainPlayer.GetComponentInChildren<Player>();

                int currentIndex = ListPlayers.IndexOf(tempPlayer);
                // The separate own-score row is shown only when the main player is at sorted index
                // 3 or later, i.e. 4th place or lower.
                if (currentIndex >= 3)
                {
                    myScore.text = (currentIndex + 1) + "." + tempPlayer.mName.text + "：" + tempPlayer.PlayerScore;
                    myScore.color = tempPlayer.mName.color;
                    myScore.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    myScore.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                // Same ranking as normal mode, but keyed on killPoint instead of PlayerScore.
                ListPlayers.Sort((x, y) =>
                {
                    if (y.killPoint * 10 + y.PlayerID > x.killPoint * 10 + x.PlayerID)
                        return 1;
                    else if (y.killPoint * 10 + y.PlayerID < x.killPoint * 10 + x.PlayerID)
                        return -1;
                    else
                        return 0;
                });
                for (int i = 0; i < ListPlayers.Count; i++)
                {
                    
                    ListPlayers[i].Rank = i + 1;
                }
                if (HatTran.parent != ListPlayers[0].mName.transform)
                {
                    HatTran.SetParent(ListPlayers[0].mName.transform);
                    HatTran.localPosition = Vector3.zero;
                }
                for (int i = 0; i < TextScore.Length; i++)
                {
                    TextScore[i].text = (i + 1) + "." + ListPlayers[i].mName.text + "：" + ListPlayers[i].killPoint;
                    TextScore[i].color = ListPlayers[i].mName.color;
                }
                Player tempPlayer = GameCtrl.instance.MainPlayer.GetComponentInChildren<Player>();

                int currentIndex = ListPlayers.IndexOf(tempPlayer);
                if (currentIndex >= 3)
                {
                    myScore.text = (currentIndex + 1) + "." + tempPlayer.mName.text + "：" + tempPlayer.killPoint;
                    myScore.color = tempPlayer.mName.color;
                    myScore.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    myScore.transform.parent.gameObject.SetActive(false);
                }
            }

        }
        // Arrows are updated every frame, outside the 0.2-second throttle, so they track movement
        // smoothly.
        for (int i = 0; i < ArrayArrow.Length; i++)
        {
            SyncPos(ArrayArrow[i], GameCtrl.instance.ArrayOppos[i]);
        }

    }
    public Camera uicam;
    public Canvas canvas;

    private Vector3 tempPos;
    private Vector3 targetPos;
    private Vector3 temprotate;
    public RectTransform[] ArrayArrow;
    public RectTransform canvasRect;

    Vector3 tempdis;
    /// <summary>
    /// Places an edge arrow for an off-screen target. The target is clamped to at most 40 world
    /// units from the main player, projected to screen space, then converted to canvas-local
    /// coordinates centred on the canvas. Any target that lands inside the canvas leaves targetPos
    /// at zero, which hides the arrow.
    /// </summary>
    public void SyncPos(RectTransform Tip, GameObject target)
    {

        if (!target.activeSelf)
        {
            Tip.gameObject.SetActive(false);
            return;
        }
        tempdis = target.transform.position - GameCtrl.instance.MainPlayer.transform.position;
        if (tempdis.magnitude > 40)
        {
            tempdis = GameCtrl.instance.MainPlayer.transform.position + tempdis.normalized * (40);
        }
        else
        {
            tempdis = target.transform.position;
        }
        tempPos = GetCGameObjPosOnCanvas(GameCtrl.instance._camera.WorldToScreenPoint(tempdis), Vector3.zero, false);
        targetPos = Vector3.zero;
        // An outside point is pulled back to the border along the ray from the canvas centre. For
        // example, on a 1080-wide canvas, (1080, 200) with y inside the height becomes (540,
        // 540/1080*200 = 100).
        if (Mathf.Abs(tempPos.x) > canvasRect.rect.width / 2)
        {
            if (Mathf.Abs(tempPos.y) > canvasRect.rect.height / 2)
            {
                if (tempPos.y > 0)
                {
                    // When both axes overflow, Min/Max keeps each coordinate within the border
                    // scaled by the other axis. The vertical border uses height minus 4.
                    targetPos.y = Mathf.Min((canvasRect.rect.height - 4) / 2 * (tempPos.y / Mathf.Abs(tempPos.y)), canvasRect.rect.width / 2 / Mathf.Abs(tempPos.x) * tempPos.y);
                }
                else
                {
                    targetPos.y = Mathf.Max((canvasRect.rect.height - 4) / 2 * (tempPos.y / Mathf.Abs(tempPos.y)), canvasRect.rect.width / 2 / Mathf.Abs(tempPos.x) * tempPos.y);
                }
                if (tempPos.x > 0)
                {
                    targetPos.x = Mathf.Min(canvasRect.rect.width / 2 * (tempPos.x / Mathf.Abs(tempPos.x)), canvasRect.rect.height / 2 / Mathf.Abs(tempPos.y) * tempPos.x);
                }
                else
                {
                    targetPos.x = Mathf.Max(canvasRect.rect.width / 2 * (tempPos.x / Mathf.Abs(tempPos.x)), canvasRect.rect.height / 2 / Mathf.Abs(tempPos.y) * tempPos.x);
                }
            }
            else
            {
                targetPos.y = canvasRect.rect.width / 2 / Mathf.Abs(tempPos.x) * tempPos.y;
                targetPos.x = canvasRect.rect.width / 2 * (tempPos.x / Mathf.Abs(tempPos.x));
            }
        }
        else
        {
            if (Mathf.Abs(tempPos.y) > canvasRect.rect.height / 2)
            {
                targetPos.x = (canvasRect.rect.height - 4) / 2 / Mathf.Abs(tempPos.y) * tempPos.x;
                targetPos.y = (canvasRect.rect.height - 4) / 2 * (tempPos.y / Mathf.Abs(tempPos.y));
            }
        }


        if (targetPos.Equals(Vector3.zero) || !target.activeSelf)
        {
            Tip.gameObject.SetActive(false);
            return;
        }
        Tip.anchoredPosition3D = targetPos;
        temprotate = Vector3.zero;
        if (targetPos.x > 0)
        {
            // The arrow is rotated to point outward along the ray. In the example above,
            // atan(100/540) is about 10.5°, and minus 90 gives about -79.5°.
            temprotate.z = Mathf.Atan(targetPos.y / targetPos.x) * Mathf.Rad2Deg - 90;
        }
        else
        {
            temprotate.z = Mathf.Atan(targetPos.y / targetPos.x) * Mathf.Rad2Deg + 90;
        }
        Tip.transform.eulerAngles = temprotate;

        Tip.gameObject.SetActive(true);
    }
    /// <summary>
    /// Converts a screen point into local coordinates of the canvas rect, using uicam as the canvas
    /// camera.
    /// </summary>
    public Vector3 GetCGameObjPosOnCanvas(Vector3 objpos, Vector2 offset, bool fitScreen)
    {
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, objpos, uicam, out pos);

        return pos;
    }

    #region 广告
    public GameObject ADSelect;
    public GameObject tryUseObj;
    public GameObject addCoinObj;
    public SpriteRenderer skik;
    public Sprite[] spritesSkins;
    #region 开局
    /// <summary>
    /// Starts after a rewarded ad. On reward, the first player in GameCtrl.ListPlayers gets
    /// AddSixNPC; with no ad ready, a toast is registered instead. The countdown then runs exactly
    /// as in StartImme.
    /// </summary>
    public void StartByAD()
    {
        ADSelect.SetActive(false);
        TJAds.Param p = new TJAds.Param();
        if (TJAds.RewardReady())
        {
            TJAds.ShowReward(p);
            p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                {
                    GameCtrl.ListPlayers[0].AddSixNPC();
                });
        }
        else
        {
            p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
                {

                    TJApp.ShowToast("暂无广告");
                });
            TJAds.ShowReward(p);
        }
        TimerManager.AddDelayTimer("delay", 0.5f, (artt) =>
        {
            int countindex = 2;
            TimerManager.AddTimerRepeat("countindex", 1f, (args) =>
            {
                if (--countindex >= 0)
                {
                    for (int i = 0; i < startCount.Length; i++)
                    {
                        startCount[i].SetActive(countindex == i);
                    }
                }
                else
                {
                    // When the countdown finishes, ReduceTime starts at once and repeats every
                    // second, the start flag is set and players are unfrozen.
                    InvokeRepeating("ReduceTime", 0, 1);
                    GameCtrl.isStart = true;
                    startCroot.SetActive(false);
                    TimerManager.Destroy("countindex");

                    foreach (Player player in GameCtrl.ListPlayers)
                    {
                        player.PlayerRig.isKinematic = false;
                    }
                }
            });
        });
    }
    #endregion

    #region 直接开局
    /// <summary>
    /// Hides the ad choice and runs the start countdown. After 0.5 seconds it ticks once a second
    /// through digits 1 and 0, and on the next tick it starts the match.
    /// </summary>
    public void StartImme()
    {
        ADSelect.SetActive(false);
        TimerManager.AddDelayTimer("delay", 0.5f, (artt) =>
        {
            int countindex = 2;
            TimerManager.AddTimerRepeat("countindex", 1f, (args) =>
            {
                if (--countindex >= 0)
                {
                    for (int i = 0; i < startCount.Length; i++)
                    {
                        startCount[i].SetActive(countindex == i);
                    }
                }
                else
                {
                    InvokeRepeating("ReduceTime", 0, 1);
                    GameCtrl.isStart = true;
                    startCroot.SetActive(false);
                    TimerManager.Destroy("countindex");

                    foreach (Player p in GameCtrl.ListPlayers)
                    {
                        p.PlayerRig.isKinematic = false;
                    }
                }
            });
        });
    }
    #endregion
    /// <summary>
    /// Adds 20 coins to GameCtrl only when the reward callback runs.
    /// </summary>
    public void AddCoinClick()
    {
        Ads.ins.ShowReward(() =>
        {
            GameCtrl.instance.coin += 20;
        });
    }
    public void TryUseSkinClick()
    {
        Ads.ins.ShowReward(() =>
        {
            tryUseObj.SetActive(false);
            TryUseSkin();
        });
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so index 0 is never picked and the array
    /// needs at least two sprites.
    /// </summary>
    void TryUseSkin()
    {
        skik.sprite = spritesSkins[Random.Range(1, spritesSkins.Length)];
    }
    /// <summary>
    /// true hides the coin offer; false hides the trial-skin offer.
    /// </summary>
    public void OnCloseAdsClick(bool right)
    {
        if (right)
        {
            addCoinObj.SetActive(false);
        }
        else
        {
            tryUseObj.SetActive(false);
        }
    }
    #endregion
}
