/*
 * Defines one row of the survey question table and loads the whole table as a list from an
 * AssetBundle, from Resources, or from a dictionary of file texts. Each loader first tries
 * "surveyquestion" with ABTestSuffix appended, then falls back to the plain name. When neither is
 * found it logs and returns null; otherwise it hands the text to JsonHelper.FromListJson.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableSurveyQuestion // UserSurveyQuestion.xml
{
    private const string TAB_FILE                               = "surveyquestion";
    public int id; //问题id
    public int surveyId; //问卷id
    public string questionKey; //问题key
    public string image0Name; //图片名称
    public string image1Name; //图片名称
    public float[] selectFirstRatio; //前台选择比例
    public int[] peopleNum; //2000, 3000

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableSurveyQuestion> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Only this existence check decides the fallback. With suffix "_b", the bundle is asked
        // for "surveyquestion_b" and, if that is absent, for "surveyquestion"; an empty suffix
        // makes both names equal.
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableSurveyQuestion>(textAsset.text);
    }
    public static List<TableSurveyQuestion> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        // filePath is joined to the name with no separator added, so a folder prefix must end in
        // '/'. A missing suffixed asset triggers a second Resources.Load with the plain name.
        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            fileName = GetInstanceFile();
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableSurveyQuestion>(textAsset.text);
    }
    public static List<TableSurveyQuestion> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableSurveyQuestion>(assets[fileName]);
    }
}
