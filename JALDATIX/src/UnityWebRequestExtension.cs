/*
 * Two checks on a request: one flags any failure, including not being done yet; the other flags a
 * request that is unfinished yet reports no error.
 */
using UnityEngine;
using UnityEngine.Networking;

public static class UnityWebRequestExtension
{
    public static bool HasErrorOrLogicTimeout(this UnityWebRequest _this)
    {
        return _this.result == UnityWebRequest.Result.ConnectionError ||
               _this.result == UnityWebRequest.Result.ProtocolError ||
               _this.isDone == false ||
               !string.IsNullOrEmpty(_this.error);
    }

    public static bool IsLogicTimeout(this UnityWebRequest _this)
    {
        return _this.isDone == false && string.IsNullOrEmpty(_this.error);
    }
}
