/*
 * Decides when interstitial ads may be shown and records each showing. LoadCfg reads the ad config
 * table once and builds per-place rules keyed by placeId. LongUpdate, driven by the caller with
 * elapsed time, counts down the interstitial, global and background cooldowns, and fires
 * CheckInterstitalAdsEvent when a place's own delay runs out. A show request passes
 * CanShowInterstitialAds, which checks permissions, daily limits, cooldowns and SDK readiness.
 * Showing restarts the cooldowns and adds to the stored count. The SDK's hidden callback logs the
 * place last shown and fires the finish event.
 */
using System.Collections.Generic;
using JALDATIX;
using UnityEngine;

namespace Games.Scripts.Ad {
	public class InterAdPlayer
	    : AdPlayerBase
	{
	    private bool m_Inited;
	    private readonly Dictionary<int, AdDefine.AdsStruct> m_InterstitalAds = new Dictionary<int, AdDefine.AdsStruct>();
	    private bool m_InterstitalMainShow = true;
	    private int m_InterstitalMainTotalLimit = 100;
	    private int m_InterstitalMainLeveLimit = 1051;
	    private int m_InterstitalMainInterval = 100;

	    private float m_LastInterstitalShowTime;

	    private AdDefine.GameInterstitialAdsPlace _currentInterAdPlace;
	    
	    public void LoadCfg(AdHelper adHelper)
	    {
		    // Later calls are ignored, so the config is read only on the first call, and _adHelper
		    // comes from that call.
		    if (m_Inited)
			    return;

		    _adHelper = adHelper;
		    m_Inited = true;
		    m_InterstitalAds.Clear();

		    // The type-1 row sets the global interval between any ads; if it is missing,
		    // m_GlobalInterval stays at its default.
		    TableAdConfig globalConfig = TableManager.GetAdConfig((config => config.type == 1));
		    if  (globalConfig != null)
		    {
			    m_GlobalInterval = globalConfig.showInterval;
		    }
		    
		    // The type-2 row overrides the main switch, daily total, unlock level, interstitial
		    // interval and background interval that the field initializers preset.
		    TableAdConfig mainConfig = TableManager.GetAdConfig((config => config.type == 2));
		    if (mainConfig != null)
		    {
			    m_InterstitalMainShow = mainConfig.canShow == 1;
			    m_InterstitalMainTotalLimit = mainConfig.limitPerDay;
			    m_InterstitalMainLeveLimit = mainConfig.levelLimit;
			    m_InterstitalMainInterval = mainConfig.showInterval;
			    m_InterstitalMainBackgroundInterval = mainConfig.backgroundInterval;
		    }

		    List<TableAdConfig> placeConfigs = TableManager.GetAdConfigList();
		    for (int i = 0; i < placeConfigs.Count; i++)
		    {
			    TableAdConfig placeConfig = placeConfigs[i];
			    if (placeConfig.type != 3)
				    continue;
			    
			    // A place can show only if the main switch and its own canShow are both on.
			    AdDefine.AdsStruct adsStruct = new AdDefine.AdsStruct
			    {
				    IsCanShow = m_InterstitalMainShow && placeConfig.canShow == 1,
				    LimitPerDay = placeConfig.limitPerDay,
				    Interval = placeConfig.showInterval,
				    LevelLimit = placeConfig.levelLimit,
				    IgnoreInterval = placeConfig.ignoreInterval
			    };
			    // Dictionary.Add throws on a second row with the same placeId.
			    m_InterstitalAds.Add(placeConfig.placeId, adsStruct);
		    }
	    }

	    public void LongUpdate(int dt)
		{
        	// Nothing counts down before LoadCfg has run.
        	if(!m_Inited)
				return;

			CheckResetAdCountTimeout();

			// Counters are decremented only while positive, so they may end slightly below zero
			// but do not keep falling.
			if (m_LastInterstitalShowTime > 0)
			{
				m_LastInterstitalShowTime -= dt;
			}
			
			if (m_GlobalLastShowAdTime > 0)
			{
				m_GlobalLastShowAdTime -= dt;
			}

			if (m_LastBackgroundTime > 0)
			{
				m_LastBackgroundTime -= dt;
			}

			if (CanShowInterstital())
			{
				for (int key = 0; key < m_InterstitalAds.Count; key++)
				{
					AdDefine.AdsStruct adsStruct = m_InterstitalAds[key];
					var showCount = GetShowInterstitalTimesByPlace(key);
					// A place with a nonzero IgnoreInterval is checked even while the interstitial
					// interval is still running.
					if (CanShowInterstitalInterval() || adsStruct.IgnoreInterval != 0)
					{
						if (showCount < adsStruct.LimitPerDay && adsStruct.IsCanShow)
						{
							// A place's own delay counts down only while it is not yet marked
							// ready.
							if (!adsStruct.IsReady && adsStruct.DeletaTime > 0)
							{
								adsStruct.DeletaTime -= dt;
							}
							// Marking a place ready needs its delay, the interstitial cooldown and
							// the global cooldown all expired; the delay then restarts at the
							// place's Interval.
							if (adsStruct.DeletaTime <= 0 && m_LastInterstitalShowTime <= 0 && m_GlobalLastShowAdTime <=0)
							{
								// For place 1 while the background countdown runs, this returns
								// from LongUpdate entirely, so later places are not checked this
								// tick.
								if (key == 1 && m_LastBackgroundTime > 0)
								{
									return;
								}
								adsStruct.IsReady = true;
								adsStruct.DeletaTime = adsStruct.Interval;
								EventManager.Instance.Trigger<CheckInterstitalAdsEvent>().Data().TriggerInMainThread();
							}
						}
					}
				}
			}
		}

	    public int GetInterstitalAdsUnlockLevel()
	    {
		    return m_InterstitalMainLeveLimit;
	    }

        public void ShowInterstitalAds(AdDefine.GameInterstitialAdsPlace place)
		{
			if (CanShowInterstitialAds(place))
			{
				AdDefine.AdsStruct shownAd = m_InterstitalAds[(int)place];
				shownAd.IsReady = false;
				// Showing restarts both cooldowns and adds to the daily count before the SDK is
				// called; music is muted here but not in the confirm variant.
				m_LastInterstitalShowTime = m_InterstitalMainInterval;
				m_GlobalLastShowAdTime = m_GlobalInterval;
				int placeInt = (int)place;
				AddInterstitalWatchTimes(placeInt);
				SingletonPersistent<SoundManager>.Instance.SetMusicMute(true, true);

				_currentInterAdPlace = place;
		       _adHelper.showInterstitialAds();

				// Starting the background countdown blocks Background_back showings until it
				// expires.
				SetAdBackground();
			}
		}

        /// <summary>
        /// Same steps as ShowInterstitalAds without muting music, and it reports whether an ad was
        /// started.
        /// </summary>
        public bool ShowInterstitalAdsWithConfirm(AdDefine.GameInterstitialAdsPlace place)
		{
			if (CanShowInterstitialAds(place))
			{
				AdDefine.AdsStruct shownAd = m_InterstitalAds[(int)place];
				shownAd.IsReady = false;
				m_LastInterstitalShowTime = m_InterstitalMainInterval;
				m_GlobalLastShowAdTime = m_GlobalInterval;
				int placeInt = (int)place;
				AddInterstitalWatchTimes(placeInt);

				_currentInterAdPlace = place;
				_adHelper.showInterstitialAds();

				SetAdBackground();
				return true;
			}
			return false;
		}

		/// <summary>
		/// 是否有权限显示插屏
		/// </summary>
		/// <returns></returns>
		private bool CanShowInterstitialAds(AdDefine.GameInterstitialAdsPlace place)
		{
			// The checks run cheapest first: init, SDK init, global cooldown, then the island-only
			// rule for Background_back.
			if (m_Inited == false)
				return false;
		
			if (!IsSdkAdsVaild())
			{
				return false;
			}

			//AD CD
			if (m_GlobalLastShowAdTime > 0)
			{
				return false;
			}

			if (place == AdDefine.GameInterstitialAdsPlace.Background_back && Singleton<BackgroundDataManager>.Instance.IsInIsland == false)
			{
				return false;
			}
		
			//有权限且SDK拉取成功，展示		
			bool canShow = CanShowInterstital();
			// The place must have a type-3 config row, or this lookup throws.
			var m_InterstitalAd = m_InterstitalAds[(int)place];
			bool isReady = m_InterstitalAd.IsReady;
			// The non-short-circuit & calls the SDK readiness query even when the other two
			// conditions are already false.
			if (CanSdkShowInterAds() & canShow & isReady)
			{
				if (place == AdDefine.GameInterstitialAdsPlace.Background_back && m_LastBackgroundTime > 0)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 是否能展示插屏
		/// </summary>
		/// <returns></returns>
		private bool CanShowInterstital()
		{
			if (m_InterstitalMainShow == false)
				return false;

			if (SingletonPersistent<StorageManager>.Instance.InterstitialAdsRemoved())
			{
				return false;
			}
			//未达到解锁等级

			if (!CanShowByLevelLimit(m_InterstitalMainLeveLimit))
			{
				return false;
			}
			// The daily total adds up the stored counts of every place.
			if (GetShowInterstitalTimes() >= m_InterstitalMainTotalLimit)
				return false;
			return true;
		}

		/// <summary>
		/// 当日已经观看插屏次数
		/// </summary>
		/// <returns></returns>
		private int GetShowInterstitalTimes()
		{
			// Runs the date check first, so counts from a past day are cleared before they are
			// summed.
			CheckResetAdCountTimeout();
			
			int count = 0;
			List<StorageAdItem> interstitalCount = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adCount;
			if (interstitalCount != null)
			{
				for (int i = 0; i < interstitalCount.Count; ++i)
				{
					count += interstitalCount[i].time;
				}
			}

			return count;
		}

		/// <summary>
		/// Returns the count of the first stored item whose id matches the place, or 0 when the
		/// list is null or has no match.
		/// </summary>
		private int GetShowInterstitalTimesByPlace(int place)
		{
			CheckResetAdCountTimeout();
			
			int count = 0;
			List<StorageAdItem> interstitalCount = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adCount;
			if (interstitalCount != null)
			{
				for (int i = 0; i < interstitalCount.Count; ++i)
				{
					var item = interstitalCount[i];
					if(item.id == place)
					{
						count = item.time;
						break;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// 间隔时间是否能展示插屏
		/// </summary>
		/// <returns></returns>
		private bool CanShowInterstitalInterval()
		{
			if (m_LastInterstitalShowTime > 0)
			{
				return false;
			}
			return true;
		}

		public override void ResetAdSetting()
		{
			base.ResetAdSetting();

			//重置播放时间
			for (int key = 0; key < m_InterstitalAds.Count; key++)
			{
				// After the base clears the counts, each place is unmarked and its delay zeroed,
				// so LongUpdate can mark it ready again right away.
				AdDefine.AdsStruct adsStruct = m_InterstitalAds[key];
				adsStruct.IsReady = false;
				adsStruct.DeletaTime = 0;
			}
		}

		private void AddInterstitalWatchTimes(int place)
		{
			CheckResetAdCountTimeout();

			SingletonPersistent<StorageManager>.Instance.AddInterstitalAdCount(place);
		}

	    /// <summary>
	    /// SDK是否预加载完成，可以展示
	    /// </summary>
	    /// <returns></returns>
	    private bool CanSdkShowInterAds()
	    {
            return _adHelper.isInterstitialReady();
        }

		public void onInterstitialHidden()
		{
			// Logs _currentInterAdPlace, the place passed to the last show call, whichever one
			// closed.
			Singleton<LogMan>.Instance.ShowAdRecord(AdDefine.AdsType.Interstitial, _currentInterAdPlace.ToString());
			EventManager.Instance.Trigger<CheckAdsFinishEvent>().Data().TriggerInMainThread();
		}
	}
}
