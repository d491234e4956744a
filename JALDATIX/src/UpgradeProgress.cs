/*
 * Shows one upgrade property of a level: its current value and, when a next level exists, the
 * value after the upgrade. Show picks the property icon and lays out the before and after panels.
 * It then reads the matching field from the given table rows, measuring each value as a distance
 * from the minimum level's value. The current and next values are written into two text fields.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeProgress : MonoBehaviour
{

	public void SetVisible (bool isVisible)
	{
		gameObject.SetActive (isVisible);
	}

	/// <summary>
	/// currentUpgrade, minUpgrade and maxUpgrade must not be null for any handled type. nextUpgrade
	/// may be null at max level, which hides the "after" side.
	/// </summary>
	public void Show (TableUpgrade currentUpgrade, TableUpgrade nextUpgrade, TableUpgrade minUpgrade, TableUpgrade maxUpgrade, UpgradePropertyType type)
	{
		SetVisible (true);

		float totalNum = 0;
		float currentNum = 0;
		float toNum = 0;


        SetIcon(type);

        beforeObj.SetActive(true);
		if (nextUpgrade != null)
		{
			afterObj.SetActive(true);
            // With a next value present, the "before" panel moves 60 units left to make room for
            // the "after" panel. Otherwise it is centred.
            beforeObj.transform.localPosition = new Vector3(-60, 0, 0);
        }
        else
		{
			afterObj.SetActive (false);

            beforeObj.transform.localPosition = new Vector3(0, 0, 0);
        }

        string prevDesc = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_max); 

		switch (type)
		{
		case UpgradePropertyType.Capacity:
			// Distances use Mathf.Abs, so properties that shrink as they improve, such as times,
			// still give positive progress. For example, min 10 and max 4 give a total of 6.
			totalNum = Mathf.Abs (maxUpgrade.capacity - minUpgrade.capacity);
			currentNum = Mathf.Abs (currentUpgrade.capacity - minUpgrade.capacity);
			m_NumFromText.text = currentUpgrade.capacity.ToString ();
			if (nextUpgrade != null)
			{
				toNum = Mathf.Abs (nextUpgrade.capacity - minUpgrade.capacity);
				string descPost = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_number), nextUpgrade.capacity - currentUpgrade.capacity);
				m_NumToText.text = nextUpgrade.capacity.ToString (); 
			}
			break;
		case UpgradePropertyType.CookTime:
			totalNum = Mathf.Abs (maxUpgrade.cookTime - minUpgrade.cookTime);
			currentNum = Mathf.Abs (currentUpgrade.cookTime - minUpgrade.cookTime);
			m_NumFromText.text = currentUpgrade.cookTime.ToString ();
			if (nextUpgrade != null)
			{
				toNum = Mathf.Abs (nextUpgrade.cookTime - minUpgrade.cookTime);
				// The step is expressed as a percentage of the full min-to-max range. With cook
				// times min 10, max 4, current 8 and next 6: total 6, current 2, next 4, so
				// round(2 / 6 * 100) = 33. A total of 0 divides by zero.
				string descPost  = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_percent), Mathf.RoundToInt((Mathf.Abs(toNum - currentNum) / totalNum * 100)));
				m_NumToText.text = nextUpgrade.cookTime.ToString ();
			}
			break;
		case UpgradePropertyType.Coin:
			totalNum = Mathf.Abs (maxUpgrade.foodPrice - minUpgrade.foodPrice);
			currentNum = Mathf.Abs (currentUpgrade.foodPrice - minUpgrade.foodPrice);
			m_NumFromText.text = (currentUpgrade.foodPrice).ToString ();
			if (nextUpgrade != null)
			{
				toNum = Mathf.Abs (nextUpgrade.foodPrice - minUpgrade.foodPrice);
				m_NumToText.text = nextUpgrade.foodPrice.ToString ();
			}
			break;
		case UpgradePropertyType.OutPutNum:
			totalNum = Mathf.Abs (maxUpgrade.outputCount - minUpgrade.outputCount);
			currentNum = Mathf.Abs (currentUpgrade.outputCount - minUpgrade.outputCount);
			m_NumFromText.text = (currentUpgrade.outputCount).ToString ();
			if (nextUpgrade != null)
			{
				toNum = Mathf.Abs (nextUpgrade.outputCount - minUpgrade.outputCount);
				string descPost  = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_number), nextUpgrade.outputCount - currentUpgrade.outputCount);
				m_NumToText.text = nextUpgrade.outputCount.ToString ();
			}
			break;
		case UpgradePropertyType.BurnTime:
			totalNum = Mathf.Abs (maxUpgrade.burnTime - minUpgrade.burnTime);
			currentNum = Mathf.Abs (currentUpgrade.burnTime - minUpgrade.burnTime);
			m_NumFromText.text = currentUpgrade.burnTime.ToString ();
			if (nextUpgrade != null)
			{
				toNum = Mathf.Abs (nextUpgrade.burnTime - minUpgrade.burnTime);
				string descPost  = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_percent), Mathf.RoundToInt((Mathf.Abs(toNum - currentNum) / totalNum * 100)));
				m_NumToText.text = nextUpgrade.burnTime.ToString ();
			}
			break;
		}

		// Stops any iTween animation still running on this object from an earlier call.
		iTween.Stop (gameObject);
	}
    public float UpgardeEffDuration = 2f;

    public void ShowUpgradeEff()
	{
        ShowBeforeUpgradeEff();
	}

	private void ShowBeforeUpgradeEff()
	{
	}

	private void SetIcon (UpgradePropertyType type)
	{
		if (m_IconObjects == null)
		{
			return;
		}
		for(int i = 0; i < m_IconObjects.Length; i++)
		{
			// An icon index maps directly to the enum value, so the arrays must follow the enum
			// order. m_IconObjects2 must be at least as long as m_IconObjects.
			m_IconObjects [i].SetActive (i == (int)type);
            m_IconObjects2[i].SetActive(i == (int)type);
        }
	}

    public GameObject beforeObj;
    public GameObject afterObj;

    [Header("capacity|cook|coin|OutPutNum")]
	public GameObject[] m_IconObjects;
    public GameObject[] m_IconObjects2;

    public Text m_NumFromText;
	public Text m_NumToText;

}
