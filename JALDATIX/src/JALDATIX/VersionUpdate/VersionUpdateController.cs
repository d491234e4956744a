/*
 * Shows a version update notice popup whose title and text are downloaded from the notice server
 * for the target update version and the current language. Opening starts a download coroutine
 * together with a five second timer, and whichever finishes first stops the other. The update
 * button opens the store and, unless the update is forced, closes the popup, which stops both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALDATIX.Framework;
using JALDATIX.Framework.TimerUtil;

namespace JALDATIX.VersionUpdate
{
    public class VersionUpdateController : UIPopWindow
    { 
        /// <summary>
        /// Seconds before the download coroutine is stopped. A stopped download never calls its
        /// callback, so the popup keeps its existing text.
        /// </summary>
        readonly int TimeOutDuration = 5;
        IEnumerator _coroutine;
        Timer _timer;
        public Text titleText;
        public Text contentText;
        public Button cancelBtn;
        private VersionUpdateInfo _info;
        private bool _isForceUpdate = false;
        protected override void OnOpened(object arg)
        {
            base.OnOpened(arg);
            // The cancel button is hidden when the update is forced.
            cancelBtn.gameObject.SetActive(!_isForceUpdate);
            DownloadVersionInfo();
        }

        void DownloadVersionInfo()
        {
            // The timer is created before the coroutine starts, so the download callback has a
            // timer to stop.
            _timer = Timer.Start(TimeOutDuration, () =>
            {
                CoroutineProvider.Instance.StopCoroutine(_coroutine);
            });
        
            _coroutine = DownloadVersionInfo((txt) =>
            {
                if (!string.IsNullOrEmpty(txt))
                {
                    Debug.Log(txt);
                    // Only the first entry of the JSON list is shown; an empty list leaves the
                    // text unchanged.
                    List<VersionUpdateInfo> infos = JsonHelper.FromListJson<VersionUpdateInfo>(txt);
                    if (infos.Count>0)
                    {                        
                        _info = infos[0];
                        UpdateUi();
                    }
                }
                _timer.Stop();
            });
            CoroutineProvider.Instance.StartCoroutine(_coroutine);
        }

        IEnumerator DownloadVersionInfo(Action<string> onFinished)
        {
            // The URL is built from the notice server base, then the target update version, then
            // the current language name with .json appended.
            string fullUrl = $"{Config.GetServerURL(ServerURLType.NOTICE_SERVER_URL)}/{Singleton<BackgroundDataManager>.Instance.TargetUpdateVersion}/{Singleton<LanguageManager>.Instance.CurrentLanguageName()}.json";

            using (WWW www = new WWW(fullUrl))
            {
                yield return www;

                // On error the callback receives null, which the caller handles like an empty
                // reply.
                if (www.error != null)
                {
                    Debug.LogWarningFormat("Read {0} failed: {1}", fullUrl, www.error);
                    if (onFinished != null)
                    {
                        onFinished(null);
                    }
                    yield break;
                }

                Debug.LogWarning(www.text);
                if (onFinished != null)
                {
                    onFinished(www.text);
                }
                www.Dispose();
            }
        }

        /// <summary>
        /// Returns early when no info has been parsed or when a text field is unassigned.
        /// </summary>
        void UpdateUi()
        {
            if (_info == null || titleText == null || contentText == null)
            {
                return;
            }
            titleText.text = _info.title;
            contentText.text = _info.content;
            
        }


        public void OnUpdate()
        {
            Debug.Log("Jump to Google Play");

            SingletonPersistent< GameManager >.Instance.OpenStore();
            if (_isForceUpdate == false)
            {
                OnBtnClose();
            }

        }

        /// <summary>
        /// Stops the download and its timeout together, so neither callback runs after the popup
        /// closes.
        /// </summary>
        protected override void OnBtnClose()
        {
            base.OnBtnClose();
            CoroutineProvider.Instance.StopCoroutine(_coroutine);
            _timer.Stop();
        }
    }
    [Serializable]
    public class VersionUpdateInfo
    {
        public int id ;
        public string title;
        public string content;
    }
}
