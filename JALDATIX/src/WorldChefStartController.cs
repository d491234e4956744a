/*
 * Warm-up start window. On open it looks up the WorldChef activity, writes a description for the
 * current task type with the warm-up goal, and shows the matching task icon. Update shows the
 * activity's countdown every frame and closes the window when it reaches zero. OnStart closes the
 * window, chains the level-begin flow in front of the existing close callback, and logs the entry.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class WorldChefStartController : UIPopWindow
{
    [SerializeField] private Text m_TimeText;
    [SerializeField] private Text m_DecText;
    [SerializeField] private GameObject m_Customer;
    [SerializeField] private GameObject m_Coin;
    [SerializeField] private GameObject m_Food;
    [SerializeField] private GameObject m_Level;
    
    ActivityWorldChef activity;
    
    protected override void OnOpened(object arg)
    {
        // The activity stays null if none is found, and SetDes would then throw.
        ActivityBase activityBase = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.WorldChef);
        if (activityBase != null)
        {
            activity = activityBase as ActivityWorldChef;
        }
        // Cleared so no stale text shows until Update writes the countdown.
        m_TimeText.text = "";
        SetDes();
        SetIcon();
    }

    void SetDes()
    {
        // Each task type has its own text key, and the warm-up goal from GetPrepareCount is passed
        // as the single format argument; any other type leaves the description empty.
        switch (activity.CurrTaskType)
        {
            case ActivityTaskType.ServeCustomer:
                m_DecText.text = string.Format(L(EnumTextKey.UI_worldchefwarmup_text), activity.GetPrepareCount());
                break;
            case ActivityTaskType.GetCoin:
                m_DecText.text = string.Format(L(EnumTextKey.UI_worldchefwarmup_text2), activity.GetPrepareCount());
                break;
            case ActivityTaskType.ServeFood:
                m_DecText.text = string.Format(L(EnumTextKey.UI_worldchefwarmup_text3), activity.GetPrepareCount());
                break;
            case ActivityTaskType.PassLevel:
                m_DecText.text = string.Format(L(EnumTextKey.UI_worldchefwarmup_text4), activity.GetPrepareCount());
                break;
            default:
                m_DecText.text = "";
                break;
        }
    }

    void SetIcon()
    {
        // For a known task type exactly one of the four icons stays active; for any other type all
        // four are hidden.
        var ct = activity.CurrTaskType;
        m_Customer.SetActive(ct == ActivityTaskType.ServeCustomer);
        m_Coin.SetActive(ct == ActivityTaskType.GetCoin);
        m_Food.SetActive(ct == ActivityTaskType.ServeFood);
        m_Level.SetActive(ct == ActivityTaskType.PassLevel);
    }

    public void OnStart()
    {
        // The close callback is wrapped after closing so that, once it runs, the level-begin
        // window opens before the original callback.
        OnBtnClose();
        System.Action oldCallBack = m_CallBack;
        m_CallBack = () =>
        {
            GameUtils.FindLevelAndPopLevelBeginUI(oldCallBack);
        };
        StorageWorldChef storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.worldChef;
        // Rank is logged as "0" because no rank exists during warm-up.
        LogMan.Instance.EventRecord("rank", "worldchef", "eventEnter", "click", storage.stage.ToString(), "0", storage.count.ToString(), "");
    }

    private void Update()
    {
        // When no activity was found, the countdown text stays empty and the window never closes
        // on its own.
        if (activity != null)
        {
            int sec = activity.ActivityTimeProprty.GetCountDown();
            m_TimeText.text = Utils.GetTimeString2(sec);
            // Closes itself when the countdown hits zero.
            if (sec == 0) 
            {
                Close();
            }
        }
    }
}
