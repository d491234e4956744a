/*
 * Keeps a key-value table parsed from a URL or query string. Parse clears the table before
 * decoding, while Append merges new pairs over existing ones; both decode through m_UrlParams, so
 * Decode must run after that field is set.
 */
using System.Collections.Generic;
using UnityEngine;

/** 
 * schema参数相关处理
 */
public class SchemeParams : Singleton<SchemeParams> 
{
	protected string m_UrlParams;
    
    /**
     * 初始化URL参数
     * @param urlParams url参数
     */
    public void Parse(string urlParams)
    {
		m_Params.Clear ();

		Debug.Log ("SchemeParams: Parse, params = " + urlParams);
        if (string.IsNullOrEmpty(urlParams))
            return;

        m_UrlParams = urlParams;

        Decode();
    }
	
    /**
     * 增加URL参数
     * @param urlParams url参数
     */
    public void Append(string urlParams)
    {
		Debug.Log ("SchemeParams: Append, params = " + urlParams);
        // Repeating the last string is ignored, so the same parameters are not merged again.
        if (string.IsNullOrEmpty(urlParams) || urlParams == m_UrlParams)
            return;

        m_UrlParams = urlParams;

        Decode();
    }

    /**
     * 解码URL参数
     */
    private void Decode()
    {
        string[] keyValArray;
        string[] paramArray = m_UrlParams.Split('?');
        if (paramArray.Length >= 2)
        {
            keyValArray = paramArray[1].Split('&');
        }
        else if (paramArray.Length == 1)
        {
            keyValArray = paramArray[0].Split('&');
        }
        else
        {
            return;
        }

        for (int i = 0; i < keyValArray.Length; i++)
        {
            string[] kv = keyValArray[i].Split('=');
            // Pairs without exactly one '=' or with an empty key or value are dropped: "a=" and
            // "a=1=2" are skipped.
            if (kv.Length == 2 && !string.IsNullOrEmpty(kv[0]) && !string.IsNullOrEmpty(kv[1]))
            {
               if (m_Params.ContainsKey( kv[0] ))
               {
                   // Later occurrences of a key overwrite earlier ones; values are URL-unescaped,
                   // keys are stored as written.
                   m_Params[kv[0]] = WWW.UnEscapeURL(kv[1]);
               }
               else
               {
                   m_Params.Add( kv[0], WWW.UnEscapeURL(kv[1]));
               }
            }
        }
    }

    /// <summary>
    /// Returns an empty string for a missing key rather than null.
    /// </summary>
    public string GetParam( string key )
    {
        string ret;
        m_Params.TryGetValue( key, out ret );
        if( ret != null )
            return ret;
        return "";
    }

    public void SetParam( string key, string v )
    {
        if( m_Params.ContainsKey( key ) )
        {
            m_Params[key] = v;
        }
        else
        {
            m_Params.Add( key, v );
        }

    }

    /// <summary>
    /// Stores v and returns the previous value, or "" when the key was new.
    /// </summary>
    public string Exchange( string key, string v )
    {
        string ret = "";
        if( m_Params.ContainsKey( key ) )
        {
            ret = m_Params[key];
            m_Params[key] = v;
        }
        else
        {
            m_Params.Add( key, v );
        }

        return ret;
    }

    protected Dictionary<string, string> m_Params = new Dictionary<string, string>();
}
