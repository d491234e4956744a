/*
 * After the base result window opens, replaces its title with the star-level title followed by
 * stars earned over the stored bonus level count, such as "3/10", or nothing when no bonus data
 * exists. It then hides the diamond node and shows the star node with a reward of 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSuccessfulBonusController : LevelSuccessfulController
{
    public Text m_RewardStar;
    public GameObject m_StarNode;

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
        var starState = "";
        var bonusLevel = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        if (bonusLevel != null)
        {
            starState = string.Format("{0}/{1}", bonusLevel.GetStars(), bonusLevel.lvs.Count);
        }
        m_Title.text = string.Format("{0} {1}", Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_starlevel_leveltitle), starState);
        m_DiamondNode.SetActive(false);
        m_StarNode.SetActive(true);
        m_RewardStar.text = "1";
    }
}
