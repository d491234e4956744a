/*
 * Static wrapper over Unity PlayerPrefs. The plain methods pass keys through GetKey, which returns
 * them unchanged, so they read and write the same entries as the Global methods. LocalStorageKey
 * holds shared key strings.
 */
using UnityEngine;

/// <summary>
/// 通过PlayerPrefs实现的持久化存储
/// </summary>
public class LocalStorage
{
  public LocalStorage()
  {
  }

  /// <summary>
  /// Returns the key as is, so SetInt("a") and SetGlobalInt("a") write the same entry.
  /// </summary>
  static string GetKey(string key)
  {
    return key;
  }

  public static void SetInt(string key, int v) { SetGlobalInt(GetKey(key), v); }
  public static void SetString(string key, string v) { SetGlobalString(GetKey(key), v); }
  public static void SetFloat(string key, float v) { SetGlobalFloat(GetKey(key), v); }

  /// <summary>
  /// Overloads without a default return the PlayerPrefs defaults for a missing key: 0, an empty
  /// string or 0f.
  /// </summary>
  public static int GetInt(string key) { return GetGlobalInt(GetKey(key)); }
  public static int GetInt(string key, int defaultValue) { return GetGlobalInt(GetKey(key), defaultValue); }

  public static string GetString(string key) { return GetGlobalString(GetKey(key)); }
  public static string GetString(string key, string defaultValue) { return GetGlobalString(GetKey(key), defaultValue); }

  public static float GetFloat(string key) { return GetGlobalFloat(GetKey(key)); }
  public static float GetFloat(string key, float defaultValue) { return GetGlobalFloat(GetKey(key), defaultValue); }

  public static bool HasKey(string key) { return HasGlobalKey(GetKey(key)); }
  public static void DeleteKey(string key) { DeleteGlobalKey(GetKey(key)); }

  // global

  public static void SetGlobalInt(string key, int v)
  {
    PlayerPrefs.SetInt(key, v);
  }

  public static void SetGlobalString(string key, string v)
  {
    PlayerPrefs.SetString(key, v);
  }

  public static void SetGlobalFloat(string key, float v)
  {
    PlayerPrefs.SetFloat(key, v);
  }

  /// <summary>
  /// Flushes pending PlayerPrefs writes to disk and logs every call.
  /// </summary>
  public static void Save()
  {
    Debug.Log("PlayerPrefs Save.");
    PlayerPrefs.Save();
  }

  public static int GetGlobalInt(string key)
  {
    return PlayerPrefs.GetInt(key);
  }

  public static int GetGlobalInt(string key, int defaultValue)
  {
    return PlayerPrefs.GetInt(key, defaultValue);
  }

  public static string GetGlobalString(string key)
  {
    return PlayerPrefs.GetString(key);
  }

  public static string GetGlobalString(string key, string defaultValue)
  {
    return PlayerPrefs.GetString(key, defaultValue);
  }

  public static float GetGlobalFloat(string key)
  {
    return PlayerPrefs.GetFloat(key);
  }

  public static float GetGlobalFloat(string key, float defaultValue)
  {
    return PlayerPrefs.GetFloat(key, defaultValue);
  }

  public static bool HasGlobalKey(string key)
  {
    return PlayerPrefs.HasKey(key);
  }

  public static void DeleteGlobalKey(string key)
  {
    PlayerPrefs.DeleteKey(key);
  }

  /// <summary>
  /// Clears every PlayerPrefs entry, including ones not written through this class.
  /// </summary>
  public static void DeleteGlobalAll()
  {
    PlayerPrefs.DeleteAll();
  }
}

/// <summary>
/// 本地存储PlayerPrefs的键值
/// </summary>
public class LocalStorageKey
{
  public LocalStorageKey() { }

  /// <summary>
  /// 开启过问卷
  /// </summary>
  public static string ActivitySurveyOpened = "__ActivitySurveyOpened__";

  /// <summary>
  /// 问卷进度
  /// </summary>
  public static string SurveyProgress = "__SurveyProgress__";

  /// <summary>
  /// Like the other keys, this is a static field rather than a constant, so it can be reassigned at
  /// runtime.
  /// </summary>
  public static string ActivityReferralOpened = "__ActivityReferralOpened__";
}
