/*
 * Lists every supported language as a button and switches the game language when another one is
 * picked. Init clones the template once per Config.SupportLanguages entry and marks the current
 * language. A pick goes through the currentItem setter, which applies the language, and then the
 * Login scene is reloaded with all audio stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageController : UIPopWindow
{
    private readonly int MaxNoneScrollItemNum = 8;
    public ScrollRect scrollRect;
    public LanguageItem languageTemplate;
    public RectTransform languageRoot;

    LanguageItem _currentItem;
    /// <summary>
    /// Setting this marks the item selected and calls ResetLanguage. Init writes _currentItem
    /// directly instead, which leaves the language untouched on open.
    /// </summary>
    LanguageItem currentItem
    {
        get
        {
            return _currentItem;
        }
        set
        {
            _currentItem = value;
            _currentItem.Selected = true;
            Singleton<LanguageManager>.Instance.ResetLanguage(_currentItem.Language);
        }
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {
        foreach(var kv in Config.SupportLanguages)
        {
            LanguageItem item = Instantiate(languageTemplate, languageRoot);
            item.Init(kv.Key, kv.Value);
            item.btn.onClick.AddListener(()=>
            {
                OnLanguageChanged(item);
            });
            item.Selected = Singleton<LanguageManager>.Instance.IsSelecting(kv.Key);
            if (Singleton<LanguageManager>.Instance.IsSelecting(kv.Key))
                _currentItem = item;
        }
        // After cloning, the template itself stays in the scene, hidden.
        languageTemplate.gameObject.SetActive(false);
    }

    public void OnLanguageChanged(LanguageItem targetItem)
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        if (targetItem == null)
        {
            Debug.LogError("Error: OnLanguageChanged invalid language.");
            return;
        }

        // Picking the language that is already selected does nothing, not even a scene reload.
        if (currentItem == targetItem)
        {
            return;
        }
        currentItem = targetItem;

        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHANGE_LANGUAGE, targetItem.Language.ToString());
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad);
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        SingletonPersistent<SoundManager>.Instance.StopMusic();
    }
}
