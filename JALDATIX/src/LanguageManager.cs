/*
 * Holds the current display language and serves localized strings from the language table. The
 * choice is read from LocalStorage, falls back to the system language, then to English if that is
 * unsupported; ResetLanguage saves a new choice and fires LanguageChangedEvent. ResetTexts copies
 * the table rows and indexes them by text key, and GetFinialString picks the column for the
 * current language. Chinese and ChineseSimplified are treated as one language throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : Singleton<LanguageManager>
{
    /// <summary>
    /// LocalStorage key holding the chosen language as its integer SystemLanguage value.
    /// </summary>
    private static readonly string STORAGE_KEY = "key_language";

    private List<TableLanguage> languageList = new List<TableLanguage>();

    /// <summary>
    /// Maps each row's textKey to its position in languageList; rebuilt by ResetTexts.
    /// </summary>
    private Dictionary<string, int> indexMap = new Dictionary<string, int>();

    /// <summary>
    /// When true, GetStringByKey returns the key itself instead of a translation.
    /// </summary>
    public bool isTest;

    private SystemLanguage currentLanguage;

    public SystemLanguage CurrentLanguage
    {
        get
        {
            return this.currentLanguage;
        }
    }

    /// <summary>
    /// The language is chosen before the table is loaded; lookups fail until ResetTexts has run.
    /// </summary>
    public void Init()
    {
        this.SetLanguageBySystem();
        this.ResetTexts();
    }

    public void ResetTexts()
    {
        this.indexMap.Clear();
        this.languageList.Clear();
        this.languageList.AddRange(TableManager.GetLanguageList());
        for (int i = 0; i < this.languageList.Count; i++)
        {
            // Dictionary.Add throws if two rows share a textKey, so table keys must be unique.
            this.indexMap.Add(this.languageList[i].textKey, i);
        }
    }

    /// <summary>
    /// Returns the language's own name for display; unsupported values fall back to the English
    /// label.
    /// </summary>
    public string CurrentLanguageText()
    {
        if (this.currentLanguage == SystemLanguage.English)
        {
            return "English";
        }
        if (this.currentLanguage == SystemLanguage.German)
        {
            return "Deutsch";
        }
        if (this.currentLanguage == SystemLanguage.French)
        {
            return "Français";
        }
        if (this.currentLanguage == SystemLanguage.Japanese)
        {
            return "日本語";
        }
        if (this.currentLanguage == SystemLanguage.Korean)
        {
            return "한국어";
        }
        if (this.currentLanguage == SystemLanguage.ChineseTraditional)
        {
            return "繁體中文";
        }
        if (this.currentLanguage == SystemLanguage.ChineseSimplified || this.currentLanguage == SystemLanguage.Chinese)
        {
            return "简体中文";
        }
        if (this.currentLanguage == SystemLanguage.Thai)
        {
            return "ไทย";
        }
        if (this.currentLanguage == SystemLanguage.Indonesian)
        {
            return "Bahasa Indonesia";
        }
        return "English";
    }

    /// <summary>
    /// Returns the short code for the current language; Chinese and ChineseSimplified both give the
    /// same code, and anything else falls back to English.
    /// </summary>
    public string CurrentLanguageName()
    {
        if (this.currentLanguage == SystemLanguage.ChineseSimplified || this.currentLanguage == SystemLanguage.Chinese)
        {
            return "zh";
        }
        if (this.currentLanguage == SystemLanguage.ChineseTraditional)
        {
            return "zht";
        }
        if (this.currentLanguage == SystemLanguage.English)
        {
            return "en";
        }
        if (this.currentLanguage == SystemLanguage.German)
        {
            return "de";
        }
        if (this.currentLanguage == SystemLanguage.French)
        {
            return "fr";
        }
        if (this.currentLanguage == SystemLanguage.Japanese)
        {
            return "jp";
        }
        if (this.currentLanguage == SystemLanguage.Korean)
        {
            return "kr";
        }
        if (this.currentLanguage == SystemLanguage.Thai)
        {
            return "th";
        }
        if (this.currentLanguage == SystemLanguage.Indonesian)
        {
            return "indonesian";
        }
        return "en";
    }

    /// <summary>
    /// Treats Chinese and ChineseSimplified as the same selection; e.g. with ChineseSimplified
    /// current, IsSelecting(Chinese) is true.
    /// </summary>
    public bool IsSelecting(SystemLanguage lang)
    {
        SystemLanguage systemLanguage = this.currentLanguage;
        if (systemLanguage != SystemLanguage.Chinese && systemLanguage != SystemLanguage.ChineseSimplified)
        {
            return lang == this.currentLanguage;
        }
        return lang == SystemLanguage.Chinese || lang == SystemLanguage.ChineseSimplified;
    }

    public void SetLanguageBySystem()
    {
        // With nothing stored, -1 is read, which Supported rejects, so the device language is
        // tried next.
        this.currentLanguage = (SystemLanguage)LocalStorage.GetInt(LanguageManager.STORAGE_KEY, -1);
        if (!this.Supported(this.currentLanguage))
        {
            this.currentLanguage = Application.systemLanguage;
        }
        // Validate turns an unsupported device language into English.
        this.Validate();
    }

    /// <summary>
    /// Setting the same language is a no-op: no event and no save.
    /// </summary>
    public void ResetLanguage(SystemLanguage language)
    {
        if (this.currentLanguage == language)
        {
            return;
        }
        this.currentLanguage = language;
        this.Validate();
        // The event fires after Validate, so listeners see the corrected language.
        EventManager.Instance.Trigger<LanguageChangedEvent>().TriggerInMainThread();
        // The validated value is saved, not necessarily the one passed in.
        LocalStorage.SetInt(LanguageManager.STORAGE_KEY, (int)this.currentLanguage);
    }

    public string GetStringByKey(EnumTextKey key, string defaultString = null)
    {
        return this.GetStringByKey(key.ToString(), defaultString);
    }

    /// <summary>
    /// Lookup order: test mode returns the key; a non-empty key found in indexMap returns its
    /// translation; otherwise the default, or "&lt;key&gt; is not found" when the default is null.
    /// </summary>
    public string GetStringByKey(string key, string defaultString = null)
    {
        if (this.isTest)
        {
            return key;
        }
        if (!string.IsNullOrEmpty(key))
        {
            if (this.indexMap.ContainsKey(key))
            {
                return this.GetFinialString(this.indexMap[key]);
            }
        }
        // Only a null default triggers the message; an empty default string is returned as is.
        if (defaultString == null)
        {
            return key + " is not found";
        }
        return defaultString;
    }

    /// <summary>
    /// Unlike the key lookup, an empty default also yields the message, e.g. index 7 in a 5-row
    /// table gives "7 is not found".
    /// </summary>
    public string GetStringByIndex(int index, string defaultString = null)
    {
        if (this.languageList != null && index >= 0 && index < this.languageList.Count)
        {
            return this.GetFinialString(index);
        }
        if (string.IsNullOrEmpty(defaultString))
        {
            return index.ToString() + " is not found";
        }
        return defaultString;
    }

    /// <summary>
    /// Reads one column of the row at index for the current language; callers have already
    /// bounds-checked the index.
    /// </summary>
    private string GetFinialString(int index)
    {
        switch (this.currentLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return this.languageList[index].zh;
            case SystemLanguage.ChineseTraditional:
                return this.languageList[index].zht;
            case SystemLanguage.English:
                return this.languageList[index].en;
            case SystemLanguage.French:
                return this.languageList[index].fr;
            case SystemLanguage.German:
                return this.languageList[index].de;
            case SystemLanguage.Indonesian:
                return this.languageList[index].indonesia;
            case SystemLanguage.Japanese:
                return this.languageList[index].jp;
            case SystemLanguage.Korean:
                return this.languageList[index].kr;
            case SystemLanguage.Thai:
                return this.languageList[index].th;
            // Validate keeps currentLanguage within the supported set, so this English fallback
            // covers values set outside it.
            default:
                return this.languageList[index].en;
        }
    }

    /// <summary>
    /// Forces English for any language outside the supported set, so currentLanguage always has a
    /// table column.
    /// </summary>
    private void Validate()
    {
        if (!this.Supported(this.currentLanguage))
        {
            this.currentLanguage = SystemLanguage.English;
        }
    }

    /// <summary>
    /// The ten values accepted here match the cases handled in GetFinialString.
    /// </summary>
    private bool Supported(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.English:
            case SystemLanguage.French:
            case SystemLanguage.German:
            case SystemLanguage.Indonesian:
            case SystemLanguage.Japanese:
            case SystemLanguage.Korean:
            case SystemLanguage.Thai:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return true;
            default:
                return false;
        }
    }
}
