/*
 * Runs the coin shop screen. OnEnable refreshes the coin display and decides whether the
 * remove-ads button appears. Pay builds a TJIap purchase request for the chosen pack, with reward
 * and failure callbacks, and Close resyncs the main scene's coin display before closing the shop.
 */
using VELMENEX.DevKit;
using UnityEngine;

public class ShopScene : SceneCtrl
{
    public CoinUnit coinUnit;

    public CoinUnit mainScenecoinUnit;

    public GameObject RemoveAdBtn;

    void OnEnable()
    {
        coinUnit.SyncCoin();

        // The remove-ads button appears only on the "tianzi" and "tianzi1" channels, and only
        // while TJAds.freeAd is true.
        if (TJApp.channel.Equals("tianzi") || TJApp.channel.Equals("tianzi1"))
        {
            if (!TJAds.freeAd)
            {
                RemoveAdBtn.SetActive(false);
            }
            else
            {
                RemoveAdBtn.SetActive(true);
            }
        }
        else
        {
            RemoveAdBtn.SetActive(false);
        }
    }

    /// <summary>
    /// index 0 to 3 are coin packs (300, 600, 1800, 3300 for price 3, 6, 18, 33), and 4 is ad
    /// removal. Any other index leaves the product unset but still sends the request with only the
    /// failure callback.
    /// </summary>
    public void Pay(int index)
    {
        TJIap.Param p = new TJIap.Param();
        switch (index)
        {
            case 0:
                p.product.price = 3;
                p.product.name = "金币300";
                p.product.description = "金币300";
                p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励,
                    () => {
                        coinUnit.AddCoin(300, Vector3.zero, 0);
                    });
                break;
            case 1:
                p.product.price = 6;
                p.product.name = "金币600";
                p.product.description = "金币600";
                p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励,
                    () =>
                    {
                        coinUnit.AddCoin(600, Vector3.zero, 0);
                    });
                break;
            case 2:
                p.product.price = 18;
                p.product.name = "金币1800";
                p.product.description = "金币1800";
                p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励,
                    () =>
                    {
                        coinUnit.AddCoin(1800, Vector3.zero, 0);
                    });
                break;
            case 3:
                p.product.price = 33;
                p.product.name = "金币3300";
                p.product.description = "金币3300";
                p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励,
                    () =>
                    {
                        coinUnit.AddCoin(3300, Vector3.zero, 0);
                    });
                break;
            case 4:
                p.product.price = 6;
                p.product.name = "去除广告";
                p.product.description = "去除广告";
                p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励,
                    () =>
                    {
                        // Clearing freeAd also keeps the button hidden the next time the shop
                        // opens.
                        TJAds.freeAd = false;
                        RemoveAdBtn.SetActive(false);
                    });

                break;
        }
        // Registered for every index, so any failed or unrewarded payment shows the same toast.
        p.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () => {
            TJApp.ShowToast("支付失败");
        });
        TJIap.Purchase(p);
    }

    public void Close()
    {
        // Refreshes the main scene's coin display, so purchases made here show once the shop
        // closes.
        mainScenecoinUnit.SyncCoin();
        SceneManager.instance.CloseScene(SceneManager.SceneName.Shop);
    }
}
