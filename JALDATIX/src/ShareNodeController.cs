/*
 * Share toggle persisted in LocalStorage as "1" or "0" under a fixed key. Sharing defaults to on
 * when nothing is stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareNodeController : MonoBehaviour
{
    public List<EnumTextKey> m_MessageList = new List<EnumTextKey>();
    public GameObject m_CheckImg;

    private string m_ShareKey = "shareKey";
    private bool m_OpenShare = true;

    // Use this for initialization
    void Start()
    {
        string _shareVal = LocalStorage.GetGlobalString(m_ShareKey);
        if (!string.IsNullOrEmpty(_shareVal)) {
            m_OpenShare = (_shareVal == "1");
        }
        gameObject.SetActive(true);
        m_CheckImg.SetActive(m_OpenShare);
    }

    public void OnCheck()
    {
        m_CheckImg.SetActive(!m_CheckImg.activeSelf);
        m_OpenShare = m_CheckImg.activeSelf;
        LocalStorage.SetGlobalString(m_ShareKey, m_OpenShare ? "1" : "0");
    }

    bool CanShare()
    {
        // Sharing requires both this node and the check mark to be active.
        return gameObject.activeSelf && m_CheckImg.activeSelf;
    }

    public void TryToShare()
    {
        if (CanShare())
        {
            // Random.Range with int arguments excludes the upper bound, so the index runs from 1
            // to Count. With three messages it picks share01 to share03 and message slots 0 to 2.
            int _randomIndex = Random.Range(1, m_MessageList.Count + 1);
            string _imgUrl = Config.GetServerURL(ServerURLType.SHARE_URL) + string.Format("share{0:D2}.html", _randomIndex);
            string _message = JALDATIX.Localization.L(m_MessageList[_randomIndex - 1]);
        }
    }

}
