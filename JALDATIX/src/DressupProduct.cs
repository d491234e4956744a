/*
 * One shop cell for an avatar item. Show fills it from a TableAvatar row. RefreshUI derives its
 * look from the stored validity days: owned items show wearing controls, unlock-only items show a
 * lock note and the rest show a price. OnSelectChanged toggles a try-on selection and OnBuy
 * changes what is worn. Both report through onProductChanged, with a flag that tells whether
 * stored wearing changed. Selection lives only in the active state of the selected background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DressupProduct : MonoBehaviour 
{
    TableAvatar m_Table;

    public GameObject m_SelectedBg;
    public GameObject m_SelectedFlag;

    public bool Selected
    {
        get
        {
            // The flag object is set along with the background but never read.
            return m_SelectedBg.activeSelf;
        }
        set
        {
            m_SelectedFlag.SetActive(value);
            m_SelectedBg.SetActive(value);
        }
    }

    public bool HasOwned
    {
        get;
        set;
    }

    bool m_IsDefault = false;

    public Image m_ImageRecommand;
    public Image m_Icon;
    public Text m_TextDuration;
    public Text m_TextUsing;
    public Text m_TextLocked;
    public DressupProductButton m_BuyButton;
    public LogicNode m_NodeNew;
    public LogicNode m_NodeLocked;
    public Button m_ButtonExtend;

    /// <summary>
    /// Channels are 0 to 255 values divided by 255 into Unity's 0 to 1 range.
    /// </summary>
    public Color m_UsingColorNormal = new Color(161 / 255f, 75 / 255f, 61 / 255f);
    public Color m_UsingColorRecommand = new Color(119 / 255f, 11 / 255f, 150 / 255f);

    public Color m_ColorNormal;
    public Color m_ColorRecommand;

    /// <summary>
    /// Receives the item, Check or Uncheck, and true when OnBuy changed the stored wearing state,
    /// or false for a try-on click.
    /// </summary>
    public Action<TableAvatar,AvatarOperation,bool> onProductChanged;

    public void Show(TableAvatar table, bool selected,Sprite icon)
    {
        // A null row hides the cell.
        if (table == null)
        {
            Hide();
            return;
        }
        gameObject.SetActive(true);
        m_IsDefault = table.isDefault == 1;
        this.m_Table = table;
        Selected = selected;
        m_Icon.sprite = icon;
        m_Icon.SetNativeSize();
        m_ImageRecommand.gameObject.SetActive(table.recommend == 1);
        m_TextDuration.color = (table.recommend == 1 ? m_ColorRecommand : m_ColorNormal);
        m_TextUsing.color = (table.recommend == 1 ? m_UsingColorRecommand : m_UsingColorNormal);
        RefreshUI();
    }

    public void RefreshSelected(TableAvatar selected)
    {
        if (selected != null && m_Table != null)
        {
            // Single choice: selected only when the ids match. A null argument leaves the
            // selection as it is.
            Selected = selected.id == m_Table.id;
        }
    }

    public void RefreshSelected(List<TableAvatar> selectedList)
    {
        if (selectedList != null && m_Table != null)
        {
            // Multi-choice form, decided by the list's Contains.
            Selected = selectedList.Contains(m_Table);
        }
    }

    public void RefreshWearing()
    {
        // Only owned items show wearing controls, and both controls start hidden.
        if (m_Table == null || !HasOwned)
        {
            return;
        }
        m_TextUsing.gameObject.SetActive(false);
        m_BuyButton.gameObject.SetActive(false);
        if (SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.IsWearing(m_Table))
        {
            // A worn decoration shows the button in owned mode with the put-off label; other worn
            // types show only the using label.
            if (m_Table.avatarType == (int)AvatarType.Decorate)
            {
                m_BuyButton.SetOwned(true);
                m_BuyButton.gameObject.SetActive(true);
            }
            else
            {
                m_TextUsing.gameObject.SetActive(true); ;
            }
        }
        else
        {
            // An item not being worn shows the button in owned mode with the use label.
            m_BuyButton.SetOwned(false);
            m_BuyButton.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void RefreshUI()
    {
        if (m_Table == null)
        {
            return;
        }
        // A value of 0 means not owned, -1 means unlimited and a positive value is the days left.
        // Default items count as owned whatever is stored.
        int validityDays = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.GetValidityDays(m_Table.id);
        HasOwned = validityDays != 0 || m_IsDefault;
        m_TextUsing.gameObject.SetActive(false);
        m_BuyButton.gameObject.SetActive(false);
        m_NodeLocked.SetActive(false);
        // Owned items get wearing controls. Unowned unlock-only items get the lock note with their
        // localized description. All others get the price button.
        if (HasOwned)
        {
            RefreshWearing();
        }
        else if (m_Table.priceType == (int)PriceType.Unlock)
        {
            m_NodeLocked.SetActive(true);
            m_TextLocked.text = JALDATIX.Localization.L(m_Table.desc);
        }
        else
        {
            m_BuyButton.SetPrice(m_Table.price, m_Table.priceType);
            m_BuyButton.gameObject.SetActive(true);
        }
        m_TextDuration.gameObject.SetActive(HasOwned);
        // Example: 5 days gives the validity text with 5 and an extend button, while -1 or a
        // default item gives the unlimited text and no extend button.
        if (validityDays == -1 || m_IsDefault)
        {
            m_TextDuration.text = JALDATIX.Localization.L(EnumTextKey.UI_dress_unlimited);
        }
        else if (validityDays > 0)
        {
            m_TextDuration.text = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_dress_validity), validityDays);
        }

        m_ButtonExtend.gameObject.SetActive(validityDays > 0 && !m_IsDefault);

        // The new badge shows on flagged unowned items until the item is first selected, which
        // stores 1 under its key.
        if (m_Table.flag == 1 && !HasOwned)
        {
            int isNew = LocalStorage.GetInt(string.Format("key_avatar_new_{0}", m_Table.id));
            m_NodeNew.SetActive(isNew != 1);
        }
        else
        {
            m_NodeNew.SetActive(false);
        }
    }

    public void OnSelectChanged()
    {
        // Clicking an already selected item deselects it only for decorations; other types stay
        // selected. Locked cells ignore clicks.
        if (m_Table == null || (Selected && m_Table.avatarType != (int)AvatarType.Decorate))
        {
            return;
        }
        if (m_NodeLocked.gameObject.activeSelf)
        {
            return;
        }
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        Selected = !Selected;
        if (Selected && m_Table.flag == 1)
        {
            LocalStorage.SetInt(string.Format("key_avatar_new_{0}", m_Table.id),1);
            m_NodeNew.SetActive(false);
        }
        if (onProductChanged != null)
        {
            onProductChanged(m_Table, Selected ? AvatarOperation.Check : AvatarOperation.Uncheck, false);
        }
        if (Selected)
        {
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_TRY_WEAR, m_Table.id.ToString(), "", "");
        }
    }

    public void OnExtendBuy()
    {
        // Opens the buy pop-up with this cell's icon and passes it the item id and RefreshUI.
        Singleton<UIManager>.Instance.ShowSubPopWindow("dress_up/Prefabs/dress_up_buy", delegate (UISubPopWindow window)
        {
            DressupShop shopTips = window as DressupShop;
            if (shopTips != null)
            {
                shopTips.m_ImageIcon.sprite = m_Icon.sprite;
                shopTips.m_ImageIcon.SetNativeSize();
            }
        }, 
        m_Table.id, RefreshUI
        );
    }
    public void OnBuy()
    {
        if (m_Table == null)
        {
            return;
        }
        // An owned item toggles wearing; an unowned one opens the buy pop-up.
        if (HasOwned)
        {
            var  avatarStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
            // Only decorations can be taken off here; a worn item of any other type is left as it
            // is.
            if (avatarStorage.IsWearing(m_Table))
            {
                if (m_Table.avatarType == (int)AvatarType.Decorate)
                {
                    avatarStorage.SetWearing(m_Table, false);
                    if (Selected)
                    {
                        Selected = false;
                    }
                    if (onProductChanged != null)
                    {
                        onProductChanged(m_Table, AvatarOperation.Uncheck, true);
                    }
                }
            }
            else
            {
                // Putting an item on also selects it and reports a Check with the storage flag
                // true.
                avatarStorage.SetWearing(m_Table, true);
                if (!Selected)
                {
                    Selected = true;
                }
                if (onProductChanged != null)
                {
                    onProductChanged(m_Table, AvatarOperation.Check, true);
                }
            }
        }
        else
        {
            OnExtendBuy();
        }
    }

}
