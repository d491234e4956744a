/*
 * Login step that sends a create-profile request carrying the serialized local storage, then ends
 * the login through LoginManager. Success marks the player as new. A server error code or a
 * transport failure clears the network token and reports failure with that code.
 */
using UnityEngine;

public class CreateStorageState : ConnectState
{
    public override void OnEnter()
    {
        C2SCreateProfile saveProtocol = new C2SCreateProfile();
        //存储
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        //设置结束回调
        Singleton<NetworkManager>.Instance.Send(saveProtocol, (error, responseCode) =>
        {

            DebugUtil.Log("CreateStorageState OnFinished.");

            if (error.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                DebugUtil.Log("CreateStorageState SUCCESS");

                // Set before LoginEnd so that anything reacting to the login-end event already
                // sees the player as new.
                Singleton<LoginManager>.Instance.m_IsNewPlayer = true;

                Singleton<LoginManager>.Instance.LoginEnd(true);

            }
            else
            {
                Singleton<NetworkManager>.Instance.token = "";

                Singleton<LoginManager>.Instance.LoginEnd(false, error.errno);
                
            }

        }, (responseCode, error) =>
        {
            DebugUtil.Log("CreateStorageState Net OnError.responseCode:{0},error:{1}",responseCode,error);

            //发送失败
            Singleton<NetworkManager>.Instance.token = "";

            Singleton<LoginManager>.Instance.LoginEnd(false, responseCode);

        }, SingletonPersistent<StorageManager>.Instance.GetStorageString(storage.ToJson()));

    }
}
