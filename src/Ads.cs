/*
 * Provides a lazily created ad component that survives scene loads. Once TJCfg data arrives, it
 * records whether ads are available. It also forwards rewarded-ad requests to TJAds with a
 * callback for each outcome.
 */
using System;
using UnityEngine;
using VELMENEX.DevKit;
using VELMENEX;
using UnityEngine.Events;
using EventType = VELMENEX.DevKit.EventType;

public class Ads : MonoBehaviour
{
    static Ads Ins;
    public static Ads ins
    {
        get
        {
            if (Ins == null)
            {
                // AddComponent runs Awake right away, so the TJCfg wait is registered here and
                // HasAds stays false until that data arrives.
                Ins = new GameObject("Ads").AddComponent<Ads>();
                DontDestroyOnLoad(ins);
            }
            return Ins;
        }
    }
   [HideInInspector] public bool HasAds;
   private static bool adsOpen=false;
  void Awake()
    {
        TJCfg.WaitForData(() =>
        {
            adsOpen = TJCfg.adOpen;
            // HasSelfAD reads adsOpen, so adsOpen must be assigned first; channel ads count even
            // when adsOpen is false.
            HasAds = HasChannelAD() || HasSelfAD();
        });
    }
    static bool HasChannelAD()
    {
        return TJAds.tags.Contains(TJAds.Tag.channel);
    }

    static bool HasSelfAD()
    {
        return adsOpen && (TJAds.tags.Contains(TJAds.Tag.gdt) || TJAds.tags.Contains(TJAds.Tag.ttad));
    }

    public void ShowReward(Action reward)
    {
        TJAds.Param param = new TJAds.Param();
        // Only 发放奖励 runs the caller's reward; 关闭 and 不发奖励 do nothing, and 没有广告 shows a toast.
        param.cbi.Add(EventType.发放奖励, () =>
        {
            reward?.Invoke();

        });
        param.cbi.Add(EventType.关闭, () =>
        {
           
        });
        param.cbi.Add(EventType.没有广告, () =>
        {
            TJApp.ShowToast("暂无广告");
        });
        param.cbi.Add(EventType.不发奖励, () =>
        {
     
        });
        TJAds.ShowReward(param);
        Debug.Log("调用ShowReward方法");
    }
    
}
