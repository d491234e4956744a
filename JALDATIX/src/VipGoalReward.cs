/*
 * Shows a reward's amount and icon and grants the reward at the same time. Prop id 1 adds
 * diamonds, 2 adds coins and 3 adds energy, each tagged "vip_customer"; other ids are only
 * displayed.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class VipGoalReward : MonoBehaviour
{
    public Image m_Image;
    public Text m_Text;

    void Start()
    {
    }

    public void Hide()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(Props props, int mapId)
    {
		// For example, amount 5 gives "X5"; the text is set even when the prop id has no table
		// entry.
		m_Text.text = string.Format("X{0}", props.amount);    	    

		var tableProps = TableManager.GetPropsByID(props.id);
        if (tableProps != null)
        {
            string sloteName = "vip_customer";

            if (tableProps.id == 1)
            {
                Singleton<DiamondManager>.Instance.AddDiamond(props.amount, sloteName);
            }
            else if (tableProps.id == 2)
            {
                Singleton<CoinManager>.Instance.AddCoin(props.amount, sloteName);
            }
            else if (tableProps.id == 3)
            {
                Singleton<EnergyManager>.Instance.AddEnergy(props.amount, sloteName);
            }

            // The sprite is set whenever the common atlas callback runs, using the icon name from
            // the table entry.
            ResourceManager.LoadCommonAtlas(atlas => { m_Image.sprite = atlas.GetSprite(tableProps.icon); });
        }
    }
}
