/*
 * Level-up popup. Opening it with an int level loads that chef level row and shows the level along
 * with the coin and gem rewards. Closing through the OK button grants those rewards before the
 * base close runs, and OnClosed asks the share node to try sharing.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;


/// <summary>
/// 厨师等级-升级
/// </summary>
public class ChefLevelUpController : UIPopWindow
{
    public SpriteAtlas m_IconAtlas;
    public Text m_LevelText;
    public GameObject m_CoinObject;
    public Text m_CoinText;
    public GameObject m_DiamondObject;
    public Text m_DiamondText;
    public Button m_OkButton;

    public ShareNodeController m_ShareNode;

    private TableChefLevel table;


    void Start()
    {
        m_OkButton.onClick.AddListener(OnBtnClose);
    }

    protected override void OnOpened(object arg)
    {
        // The argument must be a boxed int, because the cast throws on anything else.
        int level = (int)arg;
        SetData(level);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        m_ShareNode.TryToShare();
    }


    /// <summary>
    /// 升级厨师
    /// </summary>
    /// <param name="level"></param>
    private void SetData(int level)
    {
        table = TableManager.GetChefLevelByID(level);
        m_LevelText.text = level.ToString();
        // A reward row is visible only when its amount is positive, but its text is written as
        // "X50" in either case.
        m_CoinObject.SetActive(table.coins > 0);
        m_DiamondObject.SetActive(table.gems > 0);
        m_CoinText.text = $"X{table.coins}";
        m_DiamondText.text = $"X{table.gems}";
    }

    protected override void OnShow()
    {
    }

    protected override void OnBtnClose()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // 升级奖励发放
        if (table != null)
        {
            // The table is stored by SetData, so nothing is granted if the popup closes without
            // having been opened with a level.
            var storageCurrency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            if (table.coins > 0)
            {
                Singleton<CoinManager>.Instance.AddCoin(table.coins, "level_up");

                // The stored pc balance is reduced by the same amount only when it covers it, so
                // it never goes negative here. The pd check below does the same for gems.
                if (storageCurrency.pc >= table.coins)
                {
                    //升级减去代币
                    storageCurrency.pc -= table.coins;
                }
            }
            if (table.gems > 0)
            {
                Singleton<DiamondManager>.Instance.AddDiamond(table.gems, "level_up");

                if (storageCurrency.pd >= table.gems)
                {
                    //升级减去钻石
                    storageCurrency.pd -= table.gems;
                }
            }
        }
        base.OnBtnClose();
    }
}
