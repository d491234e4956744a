/*
 * Shared base for the ad players. It keeps the countdown fields that subclasses decrement and the
 * daily reset of stored ad counts. CheckResetAdCountTimeout compares the current refresh date with
 * the date saved by ResetAdSetting, so counts are cleared once per date change.
 * m_GlobalLastShowAdTime is static, so one cooldown is shared by every ad player instance.
 */
using UnityEngine;

namespace Games.Scripts.Ad {
	public class AdPlayerBase : MonoBehaviour
	{
		protected int m_InterstitalMainBackgroundInterval = 60;
		protected long m_LastBackgroundTime;
		protected int m_GlobalInterval;
		protected static int m_GlobalLastShowAdTime;

		protected AdHelper _adHelper;

		protected void CheckResetAdCountTimeout()
		{
			if(NewTimeUtils.isTimeValid)
			{
				long adResetTime = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adResetTime;
				// The reset runs only with a valid clock and only once the refresh date passes the
				// stored one; ResetAdSetting then stores that date, so later checks on the same
				// date do nothing.
				if (NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime()) > adResetTime)
				{
					ResetAdSetting();
				}
			}
		}

		protected void SetAdResetTime(long time)
		{
			var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
			storage.ad.adResetTime = time;
		}

		protected bool CanShowByLevelLimit(int levelLimit)
		{
			return GameUtils.IsPassLevel(levelLimit);
		}

		public virtual void ResetAdSetting()
		{
			SingletonPersistent<StorageManager>.Instance.ResetInterstitalAdCount();
			SingletonPersistent<StorageManager>.Instance.ResetRewardAdCount();
			SetAdResetTime(NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime()));
		}

		protected bool IsSdkAdsVaild()
		{
			return _adHelper.inited;
		}

		public void SetAdBackground()
		{
			// Starts the background countdown at no less than 60: a configured interval of 30
			// gives 60, and 90 gives 90.
			m_LastBackgroundTime = Mathf.Max(60, m_InterstitalMainBackgroundInterval);
		}

		protected void ExecuteOnMainThread(System.Action callback)
		{
			SingletonPersistent<AdManager>.Instance.ExecuteOnMainThread(callback);
		}
	}
}
