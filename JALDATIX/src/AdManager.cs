/*
 * Runs the game's ad layer as a persistent singleton that owns a reward-video player and an
 * interstitial player and forwards game queries and ad callbacks to them. Init builds an AdHelper,
 * creates both players as child objects, passes the helper to each, hands itself to the helper and
 * requests the first loads. It then ticks both players with elapsed whole seconds from a
 * coroutine. Callbacks that may arrive off the main thread only set a flag or queue work, and
 * Update then applies it on the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALDATIX;
using JALDATIX.Framework.TimerUtil;
using Games.Scripts;
using Games.Scripts.Ad;
using UnityEngine;

public class AdManager : SingletonPersistent<AdManager>
{
    /// <summary>
    /// Creates a child GameObject named after the component type and parents it under the manager,
    /// so each player lives and dies with this persistent object.
    /// </summary>
    private T CreateComponent<T>() where T : MonoBehaviour
    {
        var obj = new GameObject(typeof(T).ToString());
        var ret = obj.AddComponent<T>();
        obj.transform.SetParent(transform);
        return ret;
    }

    /// <summary>
    /// Ticks the players once at once with one second, records the start time, and then hands over
    /// to DoUpdate for roughly one tick per second.
    /// </summary>
    void StartUpdate()
    {
        m_IsRunningUpdate = true;
        m_LastUpdateTime = Utils.TotalSeconds();
        this.LongUpdate(1);
        this.StartCoroutine(this.DoUpdate());
    }

    void StopUpdate()
    {
        this.StopAllCoroutines();
    }

    IEnumerator DoUpdate()
    {
        while (m_IsRunningUpdate)
        {
            yield return new WaitForSeconds(1f);
            var currTime = Utils.TotalSeconds();

            // Elapsed whole seconds since the last tick, for example last=100 and now=101 gives
            // dt=1. If the loop resumes late with TotalSeconds at 104, dt=3, so the players
            // advance by elapsed time rather than by loop count.
            int dt = (int)(currTime - m_LastUpdateTime);
            m_LastUpdateTime = Utils.TotalSeconds();

            this.LongUpdate(dt);
        }
    }

    void Update()
    {
        if (m_NeetChangeMusicMute)
        {
            m_NeetChangeMusicMute = false;
            SingletonPersistent<SoundManager>.Instance.SetMusicMute(true, false);
        }

        // Actions run while the lock is held, so other threads calling ExecuteOnMainThread wait
        // until the queue is empty. An action that queues another from the main thread has it run
        // in this same pass, because the lock is reentrant.
        lock (_executeOnMainThreadQueue)
        {
            while (_executeOnMainThreadQueue.Count > 0)
            {
                Action action = null;
                try
                {
                    action = _executeOnMainThreadQueue.Dequeue();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (action != null)
                    action();
            }
        }
    }

    void LongUpdate(int dt)
    {
        // Nothing is ticked before Init. A player that is missing or destroyed fails Unity's
        // object truth test and is skipped.
        if (!m_Inited)
            return;

        if (_interAdPlayer)
            _interAdPlayer.LongUpdate(dt);

        if (_rvPlayer)
            _rvPlayer.LongUpdate(dt);
    }

    public void Init()
    {
        // Later calls return at once, so the players and helper are built only once.
        if (m_Inited)
            return;

        m_Inited = true;

        adHelper = new AdHelper();

        // Both players take their configuration from the helper before adHelper.init and the first
        // load requests. The forwarding methods below therefore find them in place once ads begin
        // loading.
        _rvPlayer = CreateComponent<RewardVidePlayer>();
        _rvPlayer.LoadCfg(adHelper);

        _interAdPlayer = CreateComponent<InterAdPlayer>();
        _interAdPlayer.LoadCfg(adHelper);

        adHelper.init(this);
        adHelper.loadRewardVideo();
        adHelper.loadInterstitial();
            
        StartUpdate();
    }
        
    public void SetAdBackground()
    {
        if (_rvPlayer)
            _rvPlayer.SetAdBackground();

        if (_interAdPlayer)
            _interAdPlayer.SetAdBackground();
    }

    //-----------------InterstialAd-----------------------
    public int GetInterstitalAdsUnlockLevel()
    {
        if (_interAdPlayer)
            return _interAdPlayer.GetInterstitalAdsUnlockLevel();
                
        return 1051;  //set as max level, can't see ads
    }

    public void ShowInterstitalAds(AdDefine.GameInterstitialAdsPlace place)
    {
        if (_interAdPlayer)
            _interAdPlayer.ShowInterstitalAds(place);
    }

    public bool ShowInterstitalAdsWithConfirm(AdDefine.GameInterstitialAdsPlace place)
    {
        if (_interAdPlayer)
            return _interAdPlayer.ShowInterstitalAdsWithConfirm(place);
        return false;
    }

    //-----------------RewardVideo-----------------------
    public bool IsRewardAdsWatchTimesLimit(int place)
    {
        // Like the other reward queries, this falls back to the answer meaning no ad when the
        // player is absent; here that is false, not at the limit.
        if (_rvPlayer)
            return _rvPlayer.IsRewardAdsWatchTimesLimit(place);
        return false;
    }

    public int GetRewardAdsWatchTimesLeft(AdDefine.GameRewardVideoAdsPlace place)
    {
        if (_rvPlayer)
            return _rvPlayer.GetRewardAdsWatchTimesLeft(place);
                
        return 0;
    }

    public int GetRewrdAdsWatchLimit(AdDefine.GameRewardVideoAdsPlace place)
    {
        if (_rvPlayer)
            return _rvPlayer.GetRewrdAdsWatchLimit(place);

        return 0;
    }

    public bool CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace place)
    {
        if (_rvPlayer)
            return _rvPlayer.CanShowRewardAds(place);

        return false;
    }

    public void ShowRewardAds(AdDefine.GameRewardVideoAdsPlace place, Action<int> rewardCallback)
    {
        if (_rvPlayer)
            _rvPlayer.ShowRewardAds(place, rewardCallback);
    }

    public int GetRewardAdsUnlockLevel()
    {
        if (_rvPlayer)
            return _rvPlayer.GetRewardAdsUnlockLevel();
                
        return 999999;  //set as max level, can't see ads
    }

    public bool CanShowRewardVideoByLevelLimit()
    {
        if (_rvPlayer)
            return _rvPlayer.CanShowRewardVideoByLevelLimit();
                
        return false;
    }

    public void onRewardVideoLoadSuccess()
    {
        
    }

    public void onRewardVideoLoadFail()
    {
        // Each failed reward load schedules one more loadRewardVideo through the framework timer
        // with a delay of 10. Success does nothing here.
        JALDATIX.Framework.TimerUtil.Timer.Start(10, () => { adHelper.loadRewardVideo();}, false);
    }

    public void onRewardVideoShowSuccess()
    {
    }

    public void onRewardVideoShowFail()
    {
        if (_rvPlayer)
            _rvPlayer.onRewardVideoShowFail();

        // Show failure and close only raise the flag, and the next Update calls SoundManager on
        // the main thread.
        m_NeetChangeMusicMute = true;
    }

    public void onRewardVideoClick()
    {
        
    }

    public void onRewardVideoClose(int rewardStatus)
    {
        if (_rvPlayer)
            _rvPlayer.onRewardVideoClose(rewardStatus);

        m_NeetChangeMusicMute = true;
    }

    public void onInterstitialLoadFail()
    {
        // Same retry pattern as reward loads, for interstitials.
        JALDATIX.Framework.TimerUtil.Timer.Start(10, () => { adHelper.loadInterstitial();}, false);
    }

    public void onInterstitialDisplayFailed()
    {
        m_NeetChangeMusicMute = true;
    }

    public void onInterstitialHidden()
    {
        if (_interAdPlayer)
            _interAdPlayer.onInterstitialHidden();

        m_NeetChangeMusicMute = true;
    }

    public void showAdDebugView()
    {
        // Requires Init to have run, since adHelper is only created there.
        adHelper.showDebugView();
    }

    private void DebugLog( string str, params object[] args)
    {
        // Formats and logs only while LogState is on.
        if (m_IsDebug)
            Debug.LogFormat( str, args);
    }

    public bool LogState
    {
        get { return m_IsDebug; }
        set { m_IsDebug = value; }
    }

    public void ExecuteOnMainThread(Action action)
    {
        // Callable from any thread; the action runs during a later main-thread Update.
        lock (_executeOnMainThreadQueue)
            _executeOnMainThreadQueue.Enqueue(action);
    }

    public void DebugResetAdCount()
    {
        if (_rvPlayer)
            _rvPlayer.ResetAdSetting();

        if (_interAdPlayer)
            _interAdPlayer.ResetAdSetting();
    }

    bool m_IsRunningUpdate;
    long m_LastUpdateTime;

    /// <summary>
    /// Static, so one queue is shared by every AdManager instance. It also serves as the lock
    /// object for both the producers and the Update drain.
    /// </summary>
    static Queue<Action> _executeOnMainThreadQueue = new Queue<Action>();

    // 程序初始化成功标记
    private bool m_Inited = false;
    // 是否输出日志
    private bool m_IsDebug = false;
    //广告的静音处理 由代码控制需要多加一个标记 在update中做
    private bool m_NeetChangeMusicMute = false;

    private AdHelper adHelper;

    private RewardVidePlayer _rvPlayer;
    private InterAdPlayer _interAdPlayer;
}
