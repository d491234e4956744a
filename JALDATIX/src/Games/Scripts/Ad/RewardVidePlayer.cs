using System;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Scripts.Ad {
	/// <summary>
	/// The reward-video player AdManager drives: per-place limits, daily counts and cool-downs from
	/// the adconfig table (type 4 the reward-video main switch, type 5 one row per place) and the
	/// save; the video itself comes from the phone's ad SDK through AdHelper, and pays its place's
	/// bonus when it closes rewarded.
	/// </summary>
	public class RewardVidePlayer
		: AdPlayerBase
	{
		/// <summary>
		/// The rewardStatus of a video watched to the end (MgManager reports 1).
		/// </summary>
		public const int REWARD_STATUS_REWARDED = 1;

		private bool m_Inited;
		private readonly Dictionary<int, AdDefine.AdsStruct> m_RewardAds = new Dictionary<int, AdDefine.AdsStruct>();
		private bool m_RewardMainShow = true;
		private int m_RewardMainTotalLimit = 100;
		// Without a main row the level limit is out of reach, so no video is offered.
		private int m_RewardMainLevelLimit = 999999;

		private bool m_IsShowing;
		private AdDefine.GameRewardVideoAdsPlace m_CurrentPlace;
		private Action<int> m_RewardCallback;

		/// <summary>
		/// Whether each place could show at the last tick, so a change is announced once.
		/// </summary>
		private readonly Dictionary<int, bool> m_LastCanShow = new Dictionary<int, bool>();

		public void LoadCfg(AdHelper adHelper)
		{
			if (m_Inited)
				return;

			_adHelper = adHelper;
			m_Inited = true;
			m_RewardAds.Clear();

			TableAdConfig globalConfig = TableManager.GetAdConfig(config => config.type == (int)AdDefine.AdsType.Global);
			if (globalConfig != null)
			{
				m_GlobalInterval = globalConfig.showInterval;
			}

			TableAdConfig mainConfig = TableManager.GetAdConfig(config => config.type == (int)AdDefine.AdsType.RewardMain);
			if (mainConfig != null)
			{
				m_RewardMainShow = mainConfig.canShow == 1;
				m_RewardMainTotalLimit = mainConfig.limitPerDay;
				m_RewardMainLevelLimit = mainConfig.levelLimit;
			}

			List<TableAdConfig> placeConfigs = TableManager.GetAdConfigList();
			for (int i = 0; placeConfigs != null && i < placeConfigs.Count; i++)
			{
				TableAdConfig placeConfig = placeConfigs[i];
				if (placeConfig.type != (int)AdDefine.AdsType.Reward)
					continue;

				m_RewardAds[placeConfig.placeId] = new AdDefine.AdsStruct
				{
					IsCanShow = m_RewardMainShow && placeConfig.canShow == 1,
					LimitPerDay = placeConfig.limitPerDay,
					Interval = placeConfig.showInterval,
					LevelLimit = placeConfig.levelLimit,
					IgnoreInterval = placeConfig.ignoreInterval,
					Bonus = placeConfig.bonus,
				};
			}
		}

		/// <summary>
		/// Runs the cool-downs down by dt seconds and tells the ad buttons (CheckRewardAdsEvent) when a place
		/// becomes able or unable to show.
		/// </summary>
		public void LongUpdate(int dt)
		{
			if (!m_Inited)
				return;

			CheckResetAdCountTimeout();

			bool changed = false;
			foreach (KeyValuePair<int, AdDefine.AdsStruct> kv in m_RewardAds)
			{
				AdDefine.AdsStruct adsStruct = kv.Value;
				if (adsStruct.DeletaTime > 0)
				{
					adsStruct.DeletaTime = Mathf.Max(0, adsStruct.DeletaTime - dt);
				}

				bool canShow = CanShowRewardAds((AdDefine.GameRewardVideoAdsPlace)kv.Key);
				bool last;
				if (!m_LastCanShow.TryGetValue(kv.Key, out last) || last != canShow)
				{
					changed = true;
				}
				m_LastCanShow[kv.Key] = canShow;
			}

			if (changed)
			{
				EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();
			}
		}

		public int GetRewardAdsUnlockLevel()
		{
			return m_RewardMainLevelLimit;
		}

		public bool CanShowRewardVideoByLevelLimit()
		{
			return CanShowByLevelLimit(m_RewardMainLevelLimit);
		}

		/// <summary>
		/// The place's daily limit; 0 for a place the table does not list.
		/// </summary>
		public int GetRewrdAdsWatchLimit(AdDefine.GameRewardVideoAdsPlace place)
		{
			AdDefine.AdsStruct adsStruct;
			return m_RewardAds.TryGetValue((int)place, out adsStruct) ? adsStruct.LimitPerDay : 0;
		}

		public int GetRewardAdsWatchTimesLeft(AdDefine.GameRewardVideoAdsPlace place)
		{
			return Mathf.Max(0, GetRewrdAdsWatchLimit(place) - GetWatchTimes((int)place));
		}

		/// <summary>
		/// True once today's videos at this place, or today's videos altogether, reached their limit.
		/// </summary>
		public bool IsRewardAdsWatchTimesLimit(int place)
		{
			AdDefine.AdsStruct adsStruct;
			if (!m_RewardAds.TryGetValue(place, out adsStruct))
			{
				return true;
			}
			return GetWatchTimes(place) >= adsStruct.LimitPerDay || GetWatchTimes(-1) >= m_RewardMainTotalLimit;
		}

		/// <summary>
		/// A video can show at a place when reward videos are on and unlocked, the place is on and unlocked,
		/// under its limits, out of its cool-down (unless it ignores it), no video is playing and the SDK has
		/// one loaded.
		/// </summary>
		public bool CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace place)
		{
			if (!m_Inited || !IsSdkAdsVaild() || !m_RewardMainShow || m_IsShowing)
				return false;

			AdDefine.AdsStruct adsStruct;
			if (!m_RewardAds.TryGetValue((int)place, out adsStruct) || !adsStruct.IsCanShow)
				return false;

			if (!CanShowRewardVideoByLevelLimit())
				return false;

			if (adsStruct.LevelLimit > 0 && !CanShowByLevelLimit(adsStruct.LevelLimit))
				return false;

			if (IsRewardAdsWatchTimesLimit((int)place))
				return false;

			if (adsStruct.DeletaTime > 0 && adsStruct.IgnoreInterval == 0)
				return false;

			return _adHelper.isRewardVideoReady();
		}

		/// <summary>
		/// Plays a video for the place; rewardCallback gets the place's bonus (a reward pack id) when the video
		/// closes rewarded, and is dropped if it fails or closes early.
		/// </summary>
		public void ShowRewardAds(AdDefine.GameRewardVideoAdsPlace place, Action<int> rewardCallback)
		{
			if (!CanShowRewardAds(place))
				return;

			m_IsShowing = true;
			m_CurrentPlace = place;
			m_RewardCallback = rewardCallback;
			SingletonPersistent<SoundManager>.Instance.SetMusicMute(true, true);

			// Coming back from the video must not count as coming back from the background.
			SingletonPersistent<AdManager>.Instance.SetAdBackground();

			if (!_adHelper.showRewardVideo())
			{
				onRewardVideoShowFail();
			}
		}

		public void onRewardVideoShowFail()
		{
			if (!m_IsShowing)
				return;

			m_IsShowing = false;
			m_RewardCallback = null;
			EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();
		}

		/// <summary>
		/// The video closed: rewarded (REWARD_STATUS_REWARDED) counts it for today, starts the place's cool-down
		/// and pays the bonus; any other status pays nothing.
		/// </summary>
		public void onRewardVideoClose(int rewardStatus)
		{
			if (!m_IsShowing)
				return;

			m_IsShowing = false;
			Action<int> callback = m_RewardCallback;
			m_RewardCallback = null;
			AdDefine.GameRewardVideoAdsPlace place = m_CurrentPlace;

			if (rewardStatus == REWARD_STATUS_REWARDED)
			{
				int bonus = 0;
				AdDefine.AdsStruct adsStruct;
				if (m_RewardAds.TryGetValue((int)place, out adsStruct))
				{
					bonus = adsStruct.Bonus;
					adsStruct.DeletaTime = adsStruct.Interval;
				}
				m_GlobalLastShowAdTime = m_GlobalInterval;

				CheckResetAdCountTimeout();
				SingletonPersistent<StorageManager>.Instance.AddRewardAdCount((int)place);
				Singleton<LogMan>.Instance.ShowAdRecord(AdDefine.AdsType.Reward, place.ToString());

				if (callback != null)
				{
					callback(bonus);
				}
				EventManager.Instance.Trigger<PlayRewardAdsEndEvent>().Data(place, bonus).TriggerInMainThread();
			}

			EventManager.Instance.Trigger<CheckAdsFinishEvent>().Data().TriggerInMainThread();
			EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();
		}

		public override void ResetAdSetting()
		{
			base.ResetAdSetting();

			foreach (KeyValuePair<int, AdDefine.AdsStruct> kv in m_RewardAds)
			{
				kv.Value.IsReady = false;
				kv.Value.DeletaTime = 0;
			}
		}

		/// <summary>
		/// Videos watched today at a place, or at all places for -1.
		/// </summary>
		private int GetWatchTimes(int place)
		{
			List<StorageAdItem> counts = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.rewardCount;
			int count = 0;
			for (int i = 0; counts != null && i < counts.Count; i++)
			{
				if (place < 0 || counts[i].id == place)
				{
					count += counts[i].time;
				}
			}
			return count;
		}
	}
}
