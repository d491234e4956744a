/*
 * One row of the language list: it holds its SystemLanguage and shows the language name in two
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageItem : MonoBehaviour
{
    public Text languageLabel1;
    public Text languageLabel2;
    public Button btn;
    public GameObject selectedObj;
    SystemLanguage _language;

    public void Init(SystemLanguage language, string languageName)
    {
        languageLabel1.text = languageName;
        languageLabel2.text = languageName;
        _language = language;
    }

    public SystemLanguage Language
    {
        get
        {
            return _language;
        }
    }

    /// <summary>
    /// Write-only. It falls back to a child named "push" when no selected object was assigned.
    /// </summary>
    public bool Selected
    {
        set
        {
            if (!selectedObj)
            {
                selectedObj = transform.Find("push").gameObject;
            }
            selectedObj.SetActive(value);
        }
    }
}
