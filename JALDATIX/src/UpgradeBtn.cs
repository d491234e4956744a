using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The upgrade button of the level-fail window: shows how many upgrades the player's coins pay for
/// on the level's map, marks a recommended one, and opens the upgrade window for that map.
/// </summary>
public class UpgradeBtn : MonoBehaviour
{
    public GameObject m_RecommendObj;
    public GameObject m_NumNode;
    public Text m_NumText;

    private int m_MapId;

    public void UpdateUi(int mapId)
    {
        m_MapId = mapId;
        if (Singleton<MainDataManager>.Instance.GetMapDataById(mapId) == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        int num = Singleton<UpgradeUtil>.Instance.GetCanUpgradeNum(mapId);
        if (m_NumNode)
            m_NumNode.SetActive(num > 0);
        if (m_NumText)
            m_NumText.text = num.ToString();
        if (m_RecommendObj)
            m_RecommendObj.SetActive(Singleton<UpgradeUtil>.Instance.CanRecommendForBtnTip(mapId));
    }

    public void OnClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<UpgradeUtil>.Instance.ShowUpgrade(m_MapId, UpgradeController.OpenType.LevelFail);
    }
}
