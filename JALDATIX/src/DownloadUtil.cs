/*
 * Fetches a URL as text inside a coroutine that the caller must run, passing the body to
 * onFinished on HTTP 200 and null on a network error or any other status.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadUtil
{
    public static IEnumerator DownloadText(string url, Action<String> onFinished)
    {
        // The request is disposed when the coroutine leaves this block, including on the early
        // breaks.
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError)
            {
                Debug.LogWarningFormat("Read {0} failed: {1}", url, www.error);
                if (onFinished != null)
                    onFinished(null);

                yield break;
            }

            // Only 200 counts as success; a 404 reply yields null.
            if (www.responseCode != 200)
            {
                Debug.LogWarningFormat("Read {0} failed, responseCode: {1}", url, www.responseCode);
                if (onFinished != null)
                    onFinished(null);

                yield break;
            }

            Debug.LogWarning(www.responseCode);
            Debug.LogWarning(www.downloadHandler.text);

            if (onFinished != null)
                onFinished(www.downloadHandler.text);
        }
    }
}
