using UnityEngine;

namespace JALDATIX.Framework
{
    /// <summary>
    /// Fixed places of the game's files (the StreamingAssets folder as a URL).
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// The StreamingAssets folder as a file:// URL, for WWW reads of files shipped with the game.
        /// </summary>
        public static string LocalUrl
        {
            get
            {
                string path = Application.streamingAssetsPath.Replace('\\', '/');
                return path.StartsWith("/") ? "file://" + path : "file:///" + path;
            }
        }
    }
}
