/*
 * Base ad helper whose virtual hooks subclasses override. By default nothing loads and no ad
 * reports ready, while both show calls forward to MgManager's singleton with a fixed position id
 * and report success.
 */
using Games.Scripts.MgSdk;


public class AdHelper
{
    public bool inited { get; protected set; }

    /// <summary>
    /// Only sets inited, whose setter is protected, so an override that skips base.init leaves it
    /// false.
    /// </summary>
    public virtual void init(AdManager manager)
    {
        this.inited = true;
    }

    //激励广告
    public virtual void loadRewardVideo()
    {
    }

    public virtual void loadInterstitial()
    {
    }

    public virtual bool isRewardVideoReady()
    {
        return false;
    }

    public virtual bool isInterstitialReady()
    {
        return false;
    }

    public virtual bool showRewardVideo()
    {
        // Returns true once the request reaches MgManager, without asking isRewardVideoReady
        // first.
        MgManager.Instance.ShowRewardVideo("YOUR_REWARD_AD_POSITION_ID");
        return true;
    }

    public virtual bool showInterstitialAds()
    {
        MgManager.Instance.ShowInterAd("YOUR_INTERSTITIAL_AD_POSITION_ID");
        return true;
    }

    public virtual void OnApplicationPause(bool pause)
    {
    }

    public virtual void showDebugView()
    {
    }

    public virtual void onDestroy()
    {
    }
}
