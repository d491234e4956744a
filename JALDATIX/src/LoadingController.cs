/*
 * Drives a loading screen. From Start it stops the music, plays the loading-in sound and cycles a
 * random localized tip every m_Period seconds until the object is destroyed. SetProgress reveals
 * the hidden slider on first use. OnShowEnd runs the stored show callback. PlayHide sets the
 * animator state and stores a callback, which OnHideEnd runs just before destroying the object.
 * Begin and end loading steps are recorded for level 1011.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingController : MonoBehaviour
{
    public Slider m_Slider;
    public Text m_TipText;
    public string[] m_TipsList;
    public Animator m_Animator;

    public Text m_ProgressText;
    public Text m_ProgressDescText;

    public bool IsShowEnd { get; set; }

    public float m_Period = 3.0f;
    /// <summary>
    /// Loop flag for PlayTips; OnDestroy clears it so the tip loop stops.
    /// </summary>
    bool isRunning = true;

    System.Action m_OnShowEndCallBack;
    System.Action m_OnHideEndCallBack;

    void Start()
    {
        IsShowEnd = false;

        m_Slider.value = 0;
        m_Slider.gameObject.SetActive(false);

        StartCoroutine(PlayTips());

        SingletonPersistent<SoundManager>.Instance.StopMusic(true);
        
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LoadingIn);

	    // The begin-loading step is recorded only when the last entered level is 1011.
	    if (1011 == BackgroundDataManager.Instance.LastEnterLevelId)
	    {
		    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.BeginLoading);
	    }

	    Utils.SetTextByKey(m_ProgressDescText, EnumTextKey.UI_update);
    }

    public void SetProgressDescText(string desc)
    {
        m_ProgressDescText.text = desc;
    }

    void OnDestroy()
    {
        isRunning = false;
        //记录玩家步骤 - 加载1010以后的前置关卡后 且 第1011关已经通过后记录loading界面进度，过滤第1011关第一次进游戏的记录数据
	    
	    if (1011 == BackgroundDataManager.Instance.LastEnterLevelId
	        && GameUtils.IsPassLevel(1011, true))
	    {
		    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.EndLoading);
	    } 

    }

    public float SetProgress(float value)
    {
        if (!m_Slider.gameObject.activeSelf)
        {
            m_Slider.gameObject.SetActive(true);
        }

        m_Slider.value = value;

        if (m_ProgressText != null)
        {
            // The percent is capped at 100 but not at 0. For example, 0.456 rounds to 46, and 1.2
            // gives 120, which is capped to 100.
            int progress = Mathf.Min(Mathf.RoundToInt(value * 100), 100);
            m_ProgressText.text = string.Format("{0}%", progress);
        }
        return value;
    }

    IEnumerator PlayTips()
    {
        while (isRunning)
        {
            RandomTips();
            yield return new WaitForSeconds(m_Period);
        }
    }

    public void RandomTips()
    {
        // The integer Random.Range excludes its upper bound, so the index is always a valid
        // position; an empty m_TipsList gives index 0, and the lookup then throws.
        int index = Random.Range(0, m_TipsList.Length);
        string key = m_TipsList[index];
        m_TipText.text = Singleton<LanguageManager>.Instance.GetStringByKey(key);
    }

    public void SetShowEndCallBack(System.Action callBack)
    {
        m_OnShowEndCallBack = callBack;
    }

    public void PlayHide(System.Action callBack)
    {
        // Sets the animator's state parameter to 1, keeps the callback for OnHideEnd and plays the
        // loading-out sound.
        m_Animator.SetInteger("state", 1);
        m_OnHideEndCallBack = callBack;
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LoadingOut);
    }

    public void OnShowEnd()
    {
        IsShowEnd = true;

        if (m_OnShowEndCallBack != null)
        {
            m_OnShowEndCallBack();
        }

        UnityEngine.Debug.Log("LoadingController OnShowEnd");
    }

    public void OnHideEnd()
    {
        if (m_OnHideEndCallBack != null)
        {
            m_OnHideEndCallBack();
        }

        // The hide callback has already run by the time the object is destroyed.
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
