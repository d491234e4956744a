// Stand-in for Unity's legacy UnityEngine.WWW and WWWForm: the same real HTTP (and file:// reads)
// as UnityWebRequest; a WWW is waited on by yielding it from a coroutine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebCall m_Call;

        public WWW(string url)
        {
            this.url = url;
            m_Call = WebCall.Start(LocalToUrl(url), "GET", null, null, null, 0, null);
        }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var headers = form.headers.Select(h => new KeyValuePair<string, string>(h.Key, h.Value)).ToList();
            m_Call = WebCall.Start(LocalToUrl(url), "POST", form.data, null, headers, 0, null);
        }

        /// <summary>A rooted local path is read as a file:// URL.</summary>
        static string LocalToUrl(string url)
        {
            if (!string.IsNullOrEmpty(url) && Path.IsPathRooted(url) && !url.Contains("://")) return new Uri(url).AbsoluteUri;
            return url;
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Call.done; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Progress in this stub jumps from 0 straight to 1 when the call finishes, unlike Unity's
        /// WWW, whose progress rises through fractional values as the download proceeds.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>Null while loading and on success; "404 Not Found" and the like on failure.</summary>
        public string error
        {
            get
            {
                if (!isDone || m_Call.error == null) return null;
                return m_Call.code >= 400 ? m_Call.code + " " + m_Call.reason : m_Call.error;
            }
        }
        public byte[] bytes { get { return isDone && m_Call.body != null ? m_Call.body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? new Dictionary<string, string>(m_Call.responseHeaders) : new Dictionary<string, string>(); } }

        /// <summary>Nothing is played: a silent clip named after the file.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            string path = url ?? "";
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            return AudioClip.Placeholder(Path.GetFileNameWithoutExtension(path));
        }

        public void Dispose() { m_Call.Abort(); }

        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }

    /// <summary>Fields sent url-encoded ("a=1&amp;b=x+y").</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public byte[] data
        {
            get
            {
                string s = string.Join("&", m_Fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
                return Encoding.UTF8.GetBytes(s);
            }
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
