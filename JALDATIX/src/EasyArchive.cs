using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps named save texts as files under the persistent data path.
/// </summary>
public static class EasyArchive
{
    static string PathOf(string key)
    {
        return Path.Combine(Application.persistentDataPath, "archive", key + ".sav");
    }

    /// <summary>
    /// Writes the text under key. With safe, it is written to a side file first and then moved
    /// over the old one, so a crash mid-write leaves the last save whole.
    /// </summary>
    public static void Save(string key, string text, bool safe)
    {
        string path = PathOf(key);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (safe)
            {
                string temp = path + ".tmp";
                File.WriteAllText(temp, text ?? "");
                File.Move(temp, path, true);
            }
            else
            {
                File.WriteAllText(path, text ?? "");
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Error: EasyArchive save failed. key = {0}, {1}", key, e.Message);
        }
    }

    /// <summary>
    /// The text saved under key, or null when there is none.
    /// </summary>
    public static string Load(string key)
    {
        string path = PathOf(key);
        try
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Error: EasyArchive load failed. key = {0}, {1}", key, e.Message);
            return null;
        }
    }
}
