
namespace JALDATIX.VersionUpdate
{
    using System;
    using UnityEngine;    

    public class VersionUpdateManager : Singleton<VersionUpdateManager>
    {
        /// <summary>
        /// The callback runs at once, with no check. A null callback is ignored.
        /// </summary>
        public void CheckUpdate(Action onFinished)
        {
            if (onFinished!=null)
            {
                onFinished();
            }
        }
    }
}
