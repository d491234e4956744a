/*
 * Describes one row of the audio table and loads all rows as a list. Each LoadTable overload reads
 * from its own source (an AssetBundle, Resources or a name-to-text dictionary), but every one
 * prefers the suffixed file name and falls back to the plain one. When both are absent, it logs an
 * error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//音频设置，程序使用
[Serializable]
public class TableAudio
{
    private const string TAB_FILE = "audio";

    public int id; //【ID】
    public string notes; //【备注】
    public string audioKey; //【事件索引】
    public string name; //【别名】
    public string group; //【音频组】
    public string bundleName; //【AB包名称】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableAudio> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableAudio>(textAsset.text);
    }

    public static List<TableAudio> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // filePath is put in front of the name with no separator added, so "Tables/" loads
        // "Tables/audio", while "Tables" would ask for "Tablesaudio".
        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            fileName = GetInstanceFile();
            // This is the second attempt, with the plain name; with the default empty suffix it
            // repeats the first load.
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableAudio>(textAsset.text);
    }

    public static List<TableAudio> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Dictionary keys are bare file names, not paths, and must match exactly.
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                // fileName already holds the base name here, so the message names the base file.
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableAudio>(text);
    }

}
