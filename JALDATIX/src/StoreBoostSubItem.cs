/*
 * Shows one purchasable shop entry inside a store row. Refresh looks up the prop, decides whether
 * it is locked by a level requirement, and fills the owned count, price, icon and name. SetLocked
 * then grays the cell and disables its buttons. The click handlers buy directly with diamonds,
 * open the PropsStoreController popup for details, or open the lock explanation.
 */
using UnityEngine;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class StoreBoostSubItem : MonoBehaviour
{
    public Image IconImage;
    public Image LockImage;
    public Text PriceText;
    public Text OwnedText;
    public Text NameText;
    public GameObject LockNode;
    public GameObject NormalNode;
    public GameObject InfoNode;
    private TablePropsShop m_TableData;
    private TableProps m_PropsData;
    private StoreController m_StoreController;

    public void Refresh(TablePropsShop tableData, StoreController storeController, StoreBoostItem boostItem)
    {
        m_TableData = tableData;
        m_StoreController = storeController;
        m_PropsData = TableManager.GetPropsByID(tableData.propsId);
        // The entry is locked until the level named in the prop's limit has been passed.
        var locked = !GameUtils.IsPassLevel(m_PropsData.limit.mapId, m_PropsData.limit.levelId);
        int haveNum = 0;
        // When no owned-props record exists, the owned count stays 0.
        var ownedProps = Singleton<CurrencyManager>.Instance.GetProps(tableData.propsId);
        if (ownedProps != null)
        {
            haveNum = ownedProps.n;
        }
        OwnedText.text = string.Format(L("UI_store_you_have"), haveNum);
        PriceText.text = tableData.price.ToString();
        // The icon comes from the atlas on the parent row, so every cell in a row shares one
        // atlas.
        var sprite = boostItem.m_IconAtlas.GetSprite(m_PropsData.icon);
        IconImage.sprite = sprite;
        NameText.text = L(m_PropsData.name);
        SetLocked(locked);
    }

    private void SetLocked(bool locked)
    {
        LockNode.SetActive(locked);
        NormalNode.SetActive(!locked);
        // This runs after the nodes are toggled, and GetComponentsInChildren without
        // includeInactive skips inactive objects, so only graphics under active objects are grayed
        // or restored.
        var images = GetComponentsInChildren<MaskableGraphic>();
        foreach (var image in images)
        {
            if (locked)
            {
                UIUtils.SetGray(image);
            }
            else
            {
                UIUtils.RecoverGray(image);
            }
        }

        var btns = GetComponentsInChildren<Button>();
        foreach (var btn in btns)
        {
            if (locked)
            {
                // A button named "lock" stays usable on a locked cell so OnLockClick can still
                // explain the requirement.
                if (btn.name != "lock")
                {
                    btn.interactable = false;
                }
            }
            else
            {
                btn.interactable = true;
            }
        }
    }

    public void OnBuyClicked()
    {
        // Buying here needs no confirmation and always pays in diamonds, charging the shop entry's
        // price for its amount.
        if (Singleton<DiamondManager>.Instance.CostDiamond(m_TableData.price, "buy_item", m_TableData.propsId.ToString()))
        {
            Singleton<CurrencyManager>.Instance.IncProps(m_TableData.propsId, m_TableData.amount, "buy_item");
            GameUtils.ShowTextureMsgBox(m_TableData.propsId, m_TableData.amount, string.Format(L(EnumTextKey.ui_purchase_success), m_TableData.amount));
        }
        else
        {
            // When the diamonds are not enough, the store switches to the Diamond tab.
            m_StoreController.OnTableClick((int)StoreTableType.Diamond);
        }
    }

    public void OnInfoClick()
    {
        PropsStoreController.PropsStorePara para = new PropsStoreController.PropsStorePara();
        para.m_prop = m_PropsData;
        para.m_Amount = m_TableData.amount;
        para.m_Price = m_TableData.price;
        // The popup titles itself with the prop name, and with a null callback its OnHideBack
        // reports nothing.
        para.m_TitleUseName = true;
        para.m_CallBack = null;
        UIManager.Instance.ShowSubPopWindow("store/Prefabs/Buy_buff", null, para);
    }

    public void OnLockClick()
    {
        if (m_PropsData != null)
        {
            UIManager.Instance.ShowSubPopWindow("Level/Prefabs/boost_lock", null, m_PropsData);
        }
    }
}
