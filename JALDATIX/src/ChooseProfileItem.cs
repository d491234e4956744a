/*
 * Fills one profile card from a Storage: the last upload time, the first stage name of the newest
 * level, and the diamond and coin counts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;




public class ChooseProfileItem : MonoBehaviour
{
	public Text m_UploadTimeText;
	public Text m_LevelText;
    public Text m_DiamondTxt;
    public Text m_CoinText;

    public void SetData(Storage data)
    {
        // A missing upload record, or an upload time of 0 or less, shows "-".
        if (data.upload != null && data.upload.uploadTime > 0)
        {
            //time of last upload, used if not merged.
            DateTime dateTime = NewTimeUtils.TimeStampToLocalTime(Mathf.RoundToInt((float)(data.upload.uploadTime / 1000)));
            m_UploadTimeText.text = dateTime.ToString();    
        }
        else
        {
            m_UploadTimeText.text = "-";
        }
        
		// Stays "0" when the level has no data or no stages.
		string stageName = "0";
        var level = GameUtils.GetNewestLevel(data.mapProxy);
		var levelData = Singleton<MainDataManager>.Instance.GetLevelDataById (level);
		if (levelData != null && levelData.stages != null && levelData.stages.Count > 0)
		{
			stageName = levelData.stages[0].display;
		}

		m_LevelText.text = string.Format("{0} {1}", JALDATIX.Localization.L(EnumTextKey.common_level), stageName);
        m_DiamondTxt.text = data.currency.sc.d.ToString();
        m_CoinText.text = data.currency.sc.c.ToString();
    }
}
