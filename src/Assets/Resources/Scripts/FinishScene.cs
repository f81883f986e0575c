/*
 * Builds the end-of-match results screen, shows ads, works out the player's finishing rank, grants
 * coins and experience, and then returns to the title scene. The first OnEnable after a quiet
 * period does all the work. It reads the match outcome from GameCtrl, ScoreManager and
 * GameRuleController, records counters in PlayerPrefs, and animates the experience bar through
 * Addexp. ExtraCoin and ChangeToTitle run from the buttons afterwards. ChangeToTitle reads the
 * coin reward back from the addcoin label, so it relies on OnEnable having filled that label
 * first.
 */
using System;
using System.Collections.Generic;
using HyperCasual;
using VELMENEX.DevKit;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FinishScene : SceneCtrl {
    public GameObject Rank;
    public Text Score;
    public Text KillCount;
    public CoinUnit coinUnit;
    /// <summary>
    /// Sprites from the Resources "Title" folder, keyed by asset name; Add throws if two sprites
    /// share a name.
    /// </summary>
    private Dictionary<string, Sprite> titleDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// Static, so it counts every results screen shown in this session, across instances; one ad
    /// channel uses it to show an interstitial on every third screen.
    /// </summary>
    private static int count;
    public Text level;
    public Text addexp;
    public Text addcoin;
    public GameObject adBtn;
    public int adCoinNum = 1;
    /// <summary>
    /// Stays true for one delay-timer period after a run of OnEnable, so a quick re-enable cannot
    /// grant rewards or count tasks twice.
    /// </summary>
    private bool tempBool = false;
    public Slider expSlider;
    public Text expText;
    private int watchAdsTime;
    
    // Use this for initialization
    void Awake () {
        foreach (Sprite sp in Resources.LoadAll<Sprite>("Title")) {
            titleDic.Add(sp.name, sp);
        }
    }
    private void OnEnable () {
        if (!tempBool) {
            coinUnit.SyncCoin();
            // Float cast needed; integer division would drop the bar to 0 until a level is filled.
            expSlider.value = ((float) GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp());
            expText.text = GameCtrl.instance.exp + "/" + GameCtrl.instance.GetTotleExp();
            level.text = "" + GameCtrl.instance.level;
            tempBool = true;
            // Reusing the timer name means a repeat call may replace rather than stack this reset,
            // depending on TimerManager.
            TimerManager.AddDelayTimer("DelaytempBool", 1, args => {tempBool = false;});
            count++;
            TJAds.Param param = new TJAds.Param();
            // The pulsing tween is killed before restarting so repeated enables don't stack loops
            // on the same transform.
            adBtn.SetActive(TJAds.RewardReady());
            if (adBtn.activeInHierarchy) {
                adBtn.transform.localScale = Vector3.one;
                adBtn.transform.DOKill();
                adBtn.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }

            if (TJApp.channel.Equals("meizu")) {
                if (TJCfg.adOpen) {
                    TJAds.ShowNormal(param);
                } else if (count % 3 == 0) {
                    TJAds.ShowNormal(param);
                }
            } else if (TJApp.channel.Equals("vivo")) {
                // Shows the interstitial after a random 0.5 to 2.5 delay instead of at once.
                TimerManager.AddDelayTimer("waitvivoChaping", UnityEngine.Random.Range(0.5f, 2.5f), args => { TJAds.ShowNormal(param); });
            } else {
                TJAds.ShowNormal(param);
            }

            int rank = 0;
            if (GameCtrl.instance.GameMode == GameMode.happy) {
                rank = GameCtrl.instance.happyRank;
                // happyRank is zero-based here, so adding 1 gives a place from 1.
                rank += 1;
                SetRank(rank);
                if (rank==1) {
                    AudioManager.PlaySound(6);
                } else {
                    AudioManager.PlaySound(5);
                }
            } else {
                if (GameCtrl.ListPlayers[0].isAlive) {
                    rank = GameCtrl.ListPlayers[0].Rank;
                    SetRank(GameCtrl.ListPlayers[0].Rank);
                    AudioManager.PlaySound(6);
                } else {
                    // A dead player's place is one behind everyone still alive; for example, three
                    // players alive gives rank 4.
                    int chicknum = 0;
                    foreach (var p in GameCtrl.ListPlayers) {
                        if (p.isAlive) {
                            chicknum++;
                        }
                    }

                    rank = chicknum + 1;
                    SetRank(rank);
                    AudioManager.PlaySound(5);
                }
            }

            if (GameCtrl.instance.GameMode == GameMode.normal) {
                Score.text = ((int) GameCtrl.ListPlayers[0].PlayerScore).ToString();
            } else if (GameCtrl.instance.GameMode == GameMode.shoot) {
                Score.text = GameCtrl.ListPlayers[0].killPoint.ToString();
            } else {
                Score.text = ScoreManager.Instance.KillPerOneGame.ToString();
            }
            // The score is parsed back from the label it was just written to; the best score is
            // stored under "MaxScore".
            if (int.Parse(Score.text) > PlayerPrefs.GetInt("MaxScore")) PlayerPrefs.SetInt("MaxScore", int.Parse(Score.text));

            if (GameCtrl.instance.GameMode == GameMode.normal) {
                KillCount.text = "+" + GameCtrl.KillCount.ToString();
                KillCount.transform.parent.gameObject.SetActive(true);
            } else if (GameCtrl.instance.GameMode == GameMode.shoot) {
                KillCount.transform.parent.gameObject.SetActive(false);
            } else if (GameCtrl.instance.GameMode == GameMode.happy) {
                KillCount.text = "+" + GameRuleController.Instance.Player.killCount;
                KillCount.transform.parent.gameObject.SetActive(true);
            }

            // Reward table by rank: 1st 40 coins and 20 exp, 2nd 30 and 15, 3rd 15 and 12,
            // anything else 10 and 10.
            int sumCoin = 0, sumExp = 0;

            if (rank == 1) {
                sumCoin = 40;
                sumExp = 20;

                // Only a first place increments the total-wins counter and the per-mode win task
                // below.
                int frist = PlayerPrefs.GetInt("FirstCount", 0);
                frist++;
                PlayerPrefs.SetInt("FirstCount", frist);

                switch (GameCtrl.instance.GameMode) {
                    case GameMode.normal: {
                        // Task progress keys are "TaskCount" plus the enum name; a missing key
                        // reads as 0.
                        int normal = PlayerPrefs.GetInt("TaskCount" + TaskPanel.Task.TaskType.normalGet1);
                        normal++;
                        PlayerPrefs.SetInt("TaskCount" + TaskPanel.Task.TaskType.normalGet1, normal);
                        break;
                    }
                    case GameMode.shoot: {
                        int shoot = PlayerPrefs.GetInt("TaskCount" + TaskPanel.Task.TaskType.shootGet1);
                        shoot++;
                        PlayerPrefs.SetInt("TaskCount" + TaskPanel.Task.TaskType.shootGet1, shoot);
                        break;
                    }
                    case GameMode.happy: {
                        int happy = PlayerPrefs.GetInt("TaskCount" + TaskPanel.Task.TaskType.happyGet1);
                        happy++;
                        PlayerPrefs.SetInt("TaskCount" + TaskPanel.Task.TaskType.happyGet1, happy);
                        break;
                    }
                }
            } else if (rank == 2) {
                sumCoin = 30;
                sumExp = 15;
            } else if (rank == 3) {
                sumCoin = 15;
                sumExp = 12;
            } else {
                sumCoin = 10;
                sumExp = 10;
            }

            // Every finished match counts toward its mode's play task, whatever the rank.
            switch (GameCtrl.instance.GameMode) {
                case GameMode.normal: {
                    int normal = PlayerPrefs.GetInt("TaskCount" + TaskPanel.Task.TaskType.normalplay2);
                    normal++;
                    PlayerPrefs.SetInt("TaskCount" + TaskPanel.Task.TaskType.normalplay2, normal);
                    break;
                }
                case GameMode.shoot: {
                    int shoot = PlayerPrefs.GetInt("TaskCount" + TaskPanel.Task.TaskType.shootplay2);
                    shoot++;
                    PlayerPrefs.SetInt("TaskCount" + TaskPanel.Task.TaskType.shootplay2, shoot);
                    break;
                }
                case GameMode.happy: {
                    int happy = PlayerPrefs.GetInt("TaskCount" + TaskPanel.Task.TaskType.happyplay2);
                    happy++;
                    PlayerPrefs.SetInt("TaskCount" + TaskPanel.Task.TaskType.happyplay2, happy);
                    break;
                }
            }

            addexp.text = "+" + sumExp;
            // This label text, such as "+40", is parsed later by ChangeToTitle to scale the ad
            // bonus.
            addcoin.text = "+" + sumCoin;
            Addexp(sumExp);
            coinUnit.AddCoin(sumCoin, addcoin.transform.position, 0.5f);

            var rateCount = PlayerPrefs.GetInt("rateCount", 0);
            rateCount++;
            // Every third finish asks for a rating, but only while "Rate" is still 0 and ads are
            // enabled; the counter is saved whether or not the prompt opens.
            if (rateCount%3==0 && PlayerPrefs.GetInt("Rate",0)==0 && TJCfg.adOpen) {
                SceneManager.instance.OpenScene(SceneManager.SceneName.Rate);
            }
            PlayerPrefs.SetInt("rateCount", rateCount);
        }

    }

    /// <summary>
    /// Shows only the child at index rank-1, so rank 1 lights the first child and a rank beyond the
    /// child count hides them all.
    /// </summary>
    public void SetRank (int rank) {
        for (int i = 0; i < Rank.transform.childCount; i++) {
            Rank.transform.GetChild(i).gameObject.SetActive((i + 1) == rank);
        }
    }

    public void Addexp (int _exp) {
        // Old experience and bar total are captured before GameCtrl.Addexp changes them, so the
        // first animation phase can still show the old scale.
        var tempExp = GameCtrl.instance.exp;
        var tempTaotleExp = GameCtrl.instance.GetTotleExp();
        var speed = 0.1f;
        if (GameCtrl.instance.Addexp(_exp)) {
            // When Addexp returns true, the bar fills to 1 in 0.1 seconds per missing point: at 80
            // of 100 that is 2 seconds. It then resets to 0, animates to the new ratio under the
            // new total, and refreshes the level label.
            expSlider.DOValue(1, (tempTaotleExp - tempExp) * speed, false).OnComplete(() => {
                expSlider.value = 0;
                var value = ((float) GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp());
                expSlider.DOValue(value, ((int) (value*GameCtrl.instance.GetTotleExp())) * speed, false)
                    .OnUpdate(() => {
                        expText.text =
                            (int) (GameCtrl.instance.GetTotleExp() * expSlider.value) + "/" +
                            GameCtrl.instance.GetTotleExp();
                    });
                level.text = "" + GameCtrl.instance.level;
            }).OnUpdate(() => {
                expText.text =
                    (int) (tempTaotleExp * expSlider.value) + "/" +
                    tempTaotleExp;
            });
        } else {
            // Otherwise the bar moves to the new ratio, taking 0.1 seconds per point of the new
            // total experience.
            var value = ((float) GameCtrl.instance.exp / GameCtrl.instance.GetTotleExp());
            expSlider.DOValue(value, ((int) (value*GameCtrl.instance.GetTotleExp())) * speed, false)
                .OnUpdate(() => {
                    expText.text =
                        (int) (tempTaotleExp * expSlider.value) + "/" +
                        tempTaotleExp;
                });
        }
    }

    public void ChangeToTitle (int num) {
        adCoinNum = num;
        // The label's "+40" parses to 40, so num 3 adds 80 more coins for triple reward, while num
        // 1 adds nothing.
        coinUnit.AddCoin(int.Parse(addcoin.text) * (adCoinNum - 1), addcoin.transform.position);
        TJGsa.Event(new TJGsa.Param{ id = "jxyx" });
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Title);
        // Happy mode also shifts its state machine back and clears the stored rank before the next
        // match.
        if (GameCtrl.instance.GameMode==GameMode.happy) {
            StateManager.Instance.ShiftTo(StateManager.Back);
            GameCtrl.instance.resetHappyRank();
        }
        
    }

    public void ExtraCoin () {
        AudioManager.PlaySound(AudioRes.ClickForward);
        TJAds.Param param = new TJAds.Param();
        // The reward callback leaves through ChangeToTitle(3), granting two extra multiples of the
        // shown coin reward.
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () => {
            ChangeToTitle(3);
        });
        param.extraAd = true;
        param.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () => {
            Debug.Log("没有广告");
        });
        TJAds.ShowReward(param);
    }
}
