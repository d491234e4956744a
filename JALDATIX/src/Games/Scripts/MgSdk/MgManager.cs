/*
 * Holds the state of the native SDK session: init status, logged-in uid and the pending login
 * callback. Results arrive by two paths. The first is the Android wrapper's callbacks. The second
 * is numbered native messages, which OnReceiveNativeMessage moves onto the main thread and
 * ReceiveFromNative routes to the same handlers. Purchase results go to the store manager, and
 * reward and interstitial closes go to AdManager.
 */
using JALDATIX;
using UnityEngine;

namespace Games.Scripts.MgSdk {
	public class MgManager : Singleton<MgManager>
	{
		private bool _isInited;
		private string _uid;
		private System.Action<bool, string> _loginCallback;

		private bool _boundPurchaseCallback;

		public string Uid => _uid;

		private System.Action _rateSuccessCallback;

		private MgAndroidWrapper _mgAndroid;
		public void Init()
		{
			// Creates a new GameObject to host the wrapper, so Init must run before Login or
			// BuyProduct use _mgAndroid.
			GameObject gameObject = new GameObject("MiracleGames");
			_mgAndroid = gameObject.AddComponent<MgAndroidWrapper>();
			_mgAndroid.Init(this);
		}

		public void OnInitSuccess()
		{
			_isInited = true;
		}

		public void Login(System.Action<bool, string> callback)
		{
			// Only one login callback is kept; a second Login before the result replaces the
			// first.
			_loginCallback = callback;
			_mgAndroid.login();
		}

		public void OnLogin(string uid)
		{
			if (!string.IsNullOrEmpty(uid))
			{
				_uid = uid;
				_loginCallback?.Invoke(true, uid);
			}
			else
			{
				_loginCallback?.Invoke(false, null);
			}

			// The callback is cleared after each result, so a repeated result does not invoke it
			// again.
			_loginCallback = null;
		}

		public void CheckPurchase()
		{
		}

		public void BuyProduct(string storeId, int cfgId, bool mgPay)
		{
				_mgAndroid.Pay(storeId, cfgId);
		}


		public void OnBuyProduct(bool success, string message)
		{
			Singleton<StoreManager>.instance.MGOnBuyNone(success, message);
		}

		public void RateApp(System.Action rateSuccessCallback)
		{
		}

		public void OnRateApp()
		{
			_rateSuccessCallback?.Invoke();
		}

		//激励视频
		public void ShowRewardVideo(string adId)
		{
		}

		//回调方法
		public void OnRewardVideoClose()
		{
			SingletonPersistent<AdManager>.Instance.onRewardVideoClose(1);
		}

		//插屏视频
		public void ShowInterAd(string adId)
		{
		}

		public void OnInterAdClose()
		{
			SingletonPersistent<AdManager>.Instance.onInterstitialHidden();
		}

		private string OnReceiveNativeMessage(int messageID, string message)
		{
			// Handling is queued to the main thread through AdManager, and the string "null" is
			// returned at once.
			SingletonPersistent<AdManager>.Instance.ExecuteOnMainThread(delegate { ReceiveFromNative(messageID, message); });
			return "null";
		}

		private void CallNative(UWPMessage messageID, string message)
		{
			InterOp.SendMessageToNative((int)messageID, message);
		}

		private void ReceiveFromNative(int messageID, string message)
		{
			Debug.LogError("U3D return:" + message);
			// The message id is cast to UWPMessage; ids that match no case are ignored.
			switch ((UWPMessage)messageID)
			{
				case UWPMessage.InitSuccess:
					{
						OnInitSuccess();
						break;
					}
				case UWPMessage.LoginResult:
					{
						OnLogin(message);
						break;
					}
				case UWPMessage.BuyFailed:
					{
						OnBuyProduct(false, message);
						break;
					}
				case UWPMessage.BuySuccess:
					{
						OnBuyProduct(true, message);
						break;
					}
				case UWPMessage.RateApp:
					{
						OnRateApp();
						break;
					}
				case UWPMessage.RewardVideo:
					{
						OnRewardVideoClose();
						break;
					}
				case UWPMessage.InterAd:
					{
						OnInterAdClose();
						break;
					}
			}
		}
	}
}
