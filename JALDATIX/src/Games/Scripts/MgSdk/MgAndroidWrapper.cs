/*
 * Bridges the game to an Android SDK through the current Unity activity. Outgoing calls invoke
 * named Java methods on the activity: init, login, payPurchase and the fulfillment report. The
 * callback methods take one comma-separated string, parse it and forward the result to the
 * MgManager passed to Init.
 */
using UnityEngine;

namespace Games.Scripts.MgSdk {
	public class MgAndroidWrapper : MonoBehaviour
	{
		private MgManager _mgManager;

		void Awake()
		{
			// The object survives scene loads, so callbacks arriving later still find it.
			DontDestroyOnLoad(this);
		}

		public void Init(MgManager mgManager)
		{
			// The manager is stored before the native init call, so onInitFinish can reach it.
			_mgManager = mgManager;
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				activity.Call("init");
			}
		}

//回调方法
		public void onInitFinish(string message)
		{
			Debug.Log("===onInitFinish : " + message);

			// Only the exact text success counts; on any other message OnInitSuccess is not
			// called.
			if (message == "success")
			{
				Debug.Log("初始化成功");
				_mgManager.OnInitSuccess();
			}
			else
			{
				//初始化失败,自行处理
				Debug.Log("初始化失败");
			}
		}

		public void login()
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				activity.Call("login");
			}
		}

//回调方法
		public void onLoginFinish(string message)
		{
			Debug.Log("===onLoginFinish");

			// A login message has the form result,userId,token,userName; the token is read but not
			// passed on.
			string[] parms = message.Split(new char[] {','});

			if (parms != null && parms.Length >= 0)
			{
				string result = parms[0];

				if (result == "success")
				{
					string userId = parms[1];
					string token = parms[2];
					string userName = parms[3];

					Debug.Log("result=" + result + ";userId=" + userId + ";userName=" + userName);
					_mgManager.OnLogin(userId);
				}
				else
				{
					Debug.Log("登录失败：" + message);
					// Passing null makes MgManager report a failed login to its callback.
					_mgManager.OnLogin(null);
				}
			}
		}

		//直接支付
		public void Pay(string storeId, int cfgId)
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				activity.Call("payPurchase", storeId, cfgId.ToString(), "");
			}
		}
		
		//支付回调
		void onPayFinish(string message)
		{
			Debug.LogError("===onPayFinish : " + message);

			string[] parms = message.Split(new char[] {','});

			if (parms != null && parms.Length >= 0)
			{
				string result = parms[0];

				// A successful payment reports nothing here; the grant arrives through
				// onAssetsChange.
				if (result == "success")
				{
					return;
				}
				else
				{
					Debug.LogError("支付失败：" + message);
				}
			}

			// Reached only on failure, with an empty message.
			_mgManager.OnBuyProduct(false, "");
		}

		//支付成功自动触发回调
		public void onAssetsChange(string message)
		{
			Debug.Log("===onAssetsChange : " + message);

			// The message has the form id,token; the token is forwarded to the store and the id is
			// echoed back to the native side.
			string[] parms = message.Split(new char[] {','});

			if (parms != null && parms.Length >= 0)
			{
				string id = parms[0];
				string token = parms[1];

				Debug.Log("发送道具");
				_mgManager.OnBuyProduct(true, token);
				// Fulfillment is reported only after OnBuyProduct has run.
				ReportAssetsFulfillment(id);
			}
		}
		
		public void ReportAssetsFulfillment(string id)
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				activity.Call("ReportAssestFulfillment", id);
			}
		}
	}
}
