/*
 * Fills the detail panel for the upgrade selected in UpgradeController: title, image, cost texts,
 * and property rows comparing the current level with the next. All level and cost data come from
 * the controller set through SetParent, which must happen before Refresh or OnUpgrade. The buy
 * button's OnUpgrade plays a click sound and hands off to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradeDetailController : MonoBehaviour
{
    public Text m_TitleText;
    public Image m_Image;
    public GridLayoutGroup upgradeProgressGrid;
    public UpgradeProgress[] m_Progresses;
    public Text m_NextText;

    /// <summary>
    /// Color for costs the player can pay; notEnoughColor replaces it when the balance falls short.
    /// </summary>
    public Color normalColor=new Color(200f/255f, 67f/255f, 31f/255f);
    public Color notEnoughColor=new Color(248f/255f, 0, 0);

    public GameObject m_BuyObject;
    public GameObject m_MaxLevelObject;
    public GameObject m_BuyCoinObject;
    public Text m_BuyCoinsText;
    public Text m_BuyMedalText;
    public Button m_BuyButton;

    public GameObject m_NormalNode;

    public GameObject m_LockNode;
    public Text m_LockTitleText;
    public Text m_LockDesText;

    private UpgradeController m_UpgradeController;

    private string imageName;


    public void SetParent(UpgradeController parent)
    {
        m_UpgradeController = parent;
    }

    /// <summary>
    /// Raises the upgrade event.
    /// </summary>
    public void OnUpgrade()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);
        m_UpgradeController.OnUpgrade();
    }


    #region Setter

    /// <summary>
    /// Sets the image.
    /// </summary>
    /// <param name="image">Image.</param>
    void SetImage(string image)
    {
        // Looks the sprite up in the controller's map atlas and applies native size only when a
        // sprite was found.
        imageName = image;

        if (m_UpgradeController != null && m_UpgradeController.m_MapAtlas != null)
        {
            m_Image.sprite = m_UpgradeController.m_MapAtlas.GetSprite(image);
            if (m_Image.sprite != null)
                m_Image.SetNativeSize();
        }
    }

    public void SetImageOrder()
    {
    }
    #endregion

    #region Effect
    /// <summary>
    /// Shows the upgrade eff.
    /// </summary>
    /// <param name="upgradeData">Upgrade data.</param>
    public void ShowUpgradeEff(UpgradeData upgradeData)
    {
        // Plays the effect on every progress slot, including hidden ones.
        for (int i = 0; i < m_Progresses.Length; i++)
        {
            m_Progresses[i].ShowUpgradeEff();
        }
    }

    /// <summary>
    /// Shows the new image.
    /// </summary>
    /// <param name="upgradeData">Upgrade data.</param>
    public void ShowNewImage(UpgradeData upgradeData)
    {
    }
    #endregion

    /// <summary>
    /// Refresh the specified upgradeData and lock state.
    /// </summary>
    /// <param name="upgradeData">Upgrade data.</param>
    /// <param name="isLock">Whether the item is locked.</param>
    public void Refresh(UpgradeData upgradeData, bool isLock)
    {
        // A locked item shows only the lock node and its unlock level; otherwise the rows for the
        // minimum, maximum, current and next levels are read for the progress bars.
        m_NormalNode.SetActive(!isLock);
        m_LockNode.SetActive(isLock);
        if (!isLock)
        {
            int maxLevel = upgradeData.m_MaxLevel;
            int currentLevel = m_UpgradeController.GetCurrentLevel(upgradeData.m_Type, upgradeData.m_TargetId, maxLevel);
            m_TitleText.text = upgradeData.m_Name.L();

            TableUpgrade currentUpgrade = m_UpgradeController.GetUpgradeData(upgradeData.m_ItemId, currentLevel);
            TableUpgrade nextUpgrade = null;
            TableUpgrade minUpgrade = m_UpgradeController.GetUpgradeData(upgradeData.m_ItemId, 1);
            TableUpgrade maxUpgrade = m_UpgradeController.GetUpgradeData(upgradeData.m_ItemId, maxLevel);
            if (currentUpgrade != null)
            {
                SetImage(currentUpgrade.Image);
            }

            // At max level the grid drops to one narrow column and the max-level marker replaces
            // the buy controls; otherwise the grid uses two wide columns and shows the cost of the
            // current level's row. The cost colors come from the controller's selected row, so
            // they match only when this upgradeData is the selected one.
            if (currentLevel == maxLevel)
            {
                upgradeProgressGrid.constraintCount = 1;
                upgradeProgressGrid.cellSize=new Vector2(150,50);
                upgradeProgressGrid.padding.left = 30;
                m_BuyButton.gameObject.SetActive(false);
                m_BuyObject.SetActive(false);
                m_MaxLevelObject.SetActive(true);
            }
            else
            {
                upgradeProgressGrid.constraintCount = 2;
                upgradeProgressGrid.cellSize=new Vector2(375,50);
                upgradeProgressGrid.padding.left = 0;
                m_MaxLevelObject.SetActive(false);
                m_BuyObject.SetActive(true);
                m_BuyButton.gameObject.SetActive(true);
                nextUpgrade = m_UpgradeController.GetUpgradeData(upgradeData.m_ItemId, currentLevel + 1);

                int costCoin = currentUpgrade.costCoin;
                // The coin cost is hidden when it is zero; the medal cost is always shown.
                m_BuyCoinObject.SetActive(costCoin > 0);
                m_BuyCoinsText.text = costCoin.ToString();
                m_BuyCoinsText.color = m_UpgradeController.IsCoinEnough() ? normalColor : notEnoughColor;

                int costMedal = currentUpgrade.costMedal;
                m_BuyMedalText.text = costMedal.ToString();
                m_BuyMedalText.color = m_UpgradeController.IsMedalEnough() ? normalColor : notEnoughColor;
            }

            SetProgress(currentUpgrade, nextUpgrade, minUpgrade, maxUpgrade);
        }
        else
        {
            m_LockTitleText.text = upgradeData.m_Name.L();
            m_LockDesText.text = string.Format(LanguageManager.Instance.GetStringByKey(EnumTextKey.ui_upgrade_unlock), GameUtils.GetLevelDisplay(upgradeData.m_UnlockLevel));
        }
    }

    /// <summary>
    /// Fills slots first with the current upgrade's changing properties. For cook upgrades it then
    /// adds the rows of each linked cook and each linked food at the same level, stopping when
    /// slots run out, and hides any slots left over. For example, five slots with two own
    /// properties and one linked cook with two properties use four slots and hide the fifth.
    /// </summary>
    private void SetProgress(TableUpgrade currentUpgrade, TableUpgrade nextUpgrade, TableUpgrade minUpgrade, TableUpgrade maxUpgrade)
    {
        int showIdx = 0;

        List<UpgradePropertyType> upgradeItems = GetUpgradeItems(currentUpgrade, nextUpgrade);
        for (showIdx = 0; showIdx < upgradeItems.Count && showIdx < m_Progresses.Length; showIdx++)
        {
            m_Progresses[showIdx].Show(currentUpgrade, nextUpgrade, minUpgrade, maxUpgrade, upgradeItems[showIdx]);
        }

        if (showIdx < m_Progresses.Length && currentUpgrade.type == (int)UpgradeType.Cook && minUpgrade != null && maxUpgrade != null)
        {
            if (currentUpgrade.targetCooks != null && currentUpgrade.targetCooks.Length > 0)
            {
                for (int i = 0; i < currentUpgrade.targetCooks.Length && showIdx < m_Progresses.Length; i++)
                {
                    int targetCookId = currentUpgrade.targetCooks[i];
                    showIdx = ShowLinkedUpgrade(targetCookId, showIdx, currentUpgrade.Level, minUpgrade.Level, maxUpgrade.Level, UpgradeType.Cook);
                }
            }
            if (currentUpgrade.targetFoods != null && currentUpgrade.targetFoods.Length > 0)
            {
                for (int i = 0; i < currentUpgrade.targetFoods.Length && showIdx < m_Progresses.Length; i++)
                {
                    int targetFoodId = currentUpgrade.targetFoods[i];
                    showIdx = ShowLinkedUpgrade(targetFoodId, showIdx, currentUpgrade.Level, minUpgrade.Level, maxUpgrade.Level, UpgradeType.Food);
                }
            }
        }

        for (int i = showIdx; i < m_Progresses.Length; i++)
        {
            m_Progresses[i].SetVisible(false);
        }
    }

    /// <summary>
    /// Skips a target and returns idx unchanged when its current, minimum or maximum row is
    /// missing. A missing next row is allowed and makes every positive property show. Returns the
    /// next free slot.
    /// </summary>
    private int ShowLinkedUpgrade(int targetId, int idx, int currentLevel, int minLevel, int maxLevel, UpgradeType type)
    {
        TableUpgrade currentData = m_UpgradeController.GetLevelDataByTargetId(targetId, currentLevel, type);
        if (currentData == null)
        {
            return idx;
        }

        TableUpgrade nextUpdgrade = m_UpgradeController.GetLevelDataByTargetId(targetId, currentLevel + 1, type);
        TableUpgrade currentMinData = m_UpgradeController.GetLevelDataByTargetId(targetId, minLevel, type);
        if (currentMinData == null)
        {
            return idx;
        }

        TableUpgrade currentMaxData = m_UpgradeController.GetLevelDataByTargetId(targetId, maxLevel, type);
        if (currentMaxData == null)
        {
            return idx;
        }

        List<UpgradePropertyType> upgradeItems = GetUpgradeItems(currentData, nextUpdgrade);
        for (int i = 0; i < upgradeItems.Count && idx < m_Progresses.Length; i++)
        {
            m_Progresses[idx++].Show(currentData, nextUpdgrade, currentMinData, currentMaxData, upgradeItems[i]);
        }

        return idx;
    }

    /// <summary>
    /// Lists a property when it is positive and either changes at the next level or there is no
    /// next level. The order is fixed: cook time, capacity, output, coin, burn time. For example,
    /// cookTime 10 to 8 is listed, and capacity 4 to 4 is not.
    /// </summary>
    private List<UpgradePropertyType> GetUpgradeItems(TableUpgrade currentUpgrade, TableUpgrade nextUpgrade)
    {
        List<UpgradePropertyType> result = new List<UpgradePropertyType>();

        if (currentUpgrade.cookTime > 0)
        {
            if (nextUpgrade == null || currentUpgrade.cookTime != nextUpgrade.cookTime)
            {
                result.Add(UpgradePropertyType.CookTime);
            }
        }
        if (currentUpgrade.capacity > 0)
        {
            if (nextUpgrade == null || currentUpgrade.capacity != nextUpgrade.capacity)
            {
                result.Add(UpgradePropertyType.Capacity);
            }
        }
        if (currentUpgrade.outputCount > 0)
        {
            if (nextUpgrade == null || currentUpgrade.outputCount != nextUpgrade.outputCount)
            {
                result.Add(UpgradePropertyType.OutPutNum);
            }
        }
        if (currentUpgrade.foodPrice > 0)
        {
            if (nextUpgrade == null || currentUpgrade.foodPrice != nextUpgrade.foodPrice)
            {
                result.Add(UpgradePropertyType.Coin);
            }
        }
        if (currentUpgrade.burnTime > 0)
        {
            if (nextUpgrade == null || currentUpgrade.burnTime != nextUpgrade.burnTime)
            {
                result.Add(UpgradePropertyType.BurnTime);
            }
        }

        return result;
    }
}
