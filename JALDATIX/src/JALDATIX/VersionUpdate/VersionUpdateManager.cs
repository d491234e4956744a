
namespace JALDATIX.VersionUpdate
{
    using System;
    using UnityEngine;    

    public class VersionUpdateManager : Singleton<VersionUpdateManager>
    {
        /// <summary>
        /// Opens the update notice when the login's target version is above this build; the
        /// callback then runs at once. A null callback is ignored.
        /// </summary>
        public void CheckUpdate(Action onFinished)
        {
            if (Singleton<BackgroundDataManager>.Instance.TargetUpdateVersion > Config.AndroidBuildNumber)
            {
                Singleton<UIManager>.Instance.OpenPopWindow(UIDef.UIVersionUpdate);
            }
            if (onFinished!=null)
            {
                onFinished();
            }
        }
    }
}
