/*
 * Drives one in-level booster button for the DiamondFood type, while NoUse simply hides it.
 * Refresh reads the owned count of prop 10 and shows either a number or a plus sign. OnClick
 * either spends one item through the customer manager's PatientFullCustomer, or pauses the game
 * and opens the store. The store's callback, CloseFromStore, may use a just-bought item and then
 * resumes play. Using an item greys the button until a PatientEndEvent arrives, and Start decides
 * once whether to poll each second for a recommend highlight on an Animator.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BuffController : MonoBehaviour, IEventHandler<PatientEndEvent>
{
  public enum BufferType {
    DiamondFood,
    NoUse
  }

  /// <summary>
  /// One WaitForSeconds instance is reused by every iteration of the recommend polling loop.
  /// </summary>
  private readonly WaitForSeconds shortWait = new WaitForSeconds(1);

  public BuffController.BufferType Type;

  public GameObject GrayNode;
  public GameObject NormalNode;
  public GameObject Number;
  public GameObject Add;
  public Text NumberText;
  private Animator NormalAnimotar;

  private int m_Id;
  private int m_Count;
  private StorageProps m_Prop;

  /// <summary>
  /// Both flags start false, so the first ShowRecommend or HideRecommend call always fires its
  /// trigger; after that only a change of state does.
  /// </summary>
  private bool m_RecommendIsWhow = false;
  private bool m_RecommendIsHide = false;

  private void Start()
  {
    SetGray(false);

    if (Type == BufferType.DiamondFood) {
      NormalAnimotar = NormalNode.GetComponent<Animator>();
      // The goal is checked only once here; if it does not qualify, the highlight is hidden and
      // never polled again.
      if (NeedRecommendDiamondFood()) {
        StartCoroutine(NeedRecommendDiamond());
      } else {
        HideRecommend();
      }
    }
    // Paired with the Unsubscribe in OnDestroy; the event is what un-greys the button after a use.
    EventManager.Instance.Subscribe<PatientEndEvent>(this);
  }

  private void OnDestroy()
  {
    EventManager.Instance.Unsubscribe<PatientEndEvent>(this);
  }

  public void Refresh()
  {
    if (Type == BufferType.NoUse) {
      gameObject.SetActive(false);
      return;
    }

    if (Type == BufferType.DiamondFood) {
      m_Id = 10;
    }
    bool flag = GameUtils.IsPropsValid(m_Id);
    if (flag) {
      gameObject.SetActive(true);
      RefreshCount();
      // For any count of zero or above exactly one of Number and Add is shown.
      Number.SetActive(m_Count > 0);
      Add.SetActive(m_Count == 0);
      SetCountText();
    } else {
      gameObject.SetActive(false);
    }
  }

  private void RefreshCount()
  {
    m_Prop = Singleton<CurrencyManager>.Instance.GetProps(m_Id);
    // With no stored prop record, m_Count keeps its previous value, which starts at 0.
    if (m_Prop != null) {
      m_Count = m_Prop.n;
    }
  }

  private void SetCountText()
  {
    // E.g. 0 shows "+", 42 shows "42", 150 shows "99+"; a negative count leaves the text
    // unchanged.
    if (m_Count == 0) {
      NumberText.text = "+";
    } else if (m_Count <= 99 && m_Count > 0) {
      NumberText.text = m_Count.ToString();
    } else if (m_Count > 99) {
      NumberText.text = "99+";
    }
  }

  /// <summary>
  /// Callback from the store opened in OnClick: if the player now owns items and patience can be
  /// filled, one is used at once and logged as both used and bought; either way the button is
  /// refreshed and the pause from OnClick is lifted.
  /// </summary>
  private void CloseFromStore(bool buySucess)
  {
    RefreshCount();
    if(m_Count > 0 && Type == BufferType.DiamondFood 
                   && LevelManager.Instance.GetGameBehaviour().GetCustomerManager().CanUsePatientFull()) {
      UsePatientFullItem();
      SetGray(true);

      UseDiamondFoodLog();
      BuyDiamondFoodLog();
    }
    // Refresh only toggles Number, Add and the text, so a grey state set above stays.
    Refresh();
    LevelManager.Instance.ResumeGame();
  }

  private void UsePatientFullItem() {
    // One item is removed first, then the prop table's value is handed to the customer manager.
    Singleton<CurrencyManager>.Instance.DecProps(m_Id, 1, "use_item", "-1");
    TableProps itemConfig = TableManager.GetPropsByID(m_Id);
    LevelManager.Instance.GetGameBehaviour().GetCustomerManager().PatientFullCustomer(itemConfig.value);
  }

  public void OnClick()
  {
    // m_Count is whatever the last Refresh or store callback read; with items but
    // CanUsePatientFull false, the tap does nothing.
    if (m_Count > 0) {
      bool canUser = LevelManager.Instance.GetGameBehaviour().GetCustomerManager().CanUsePatientFull();
      if (canUser) {
        UsePatientFullItem();
        Refresh();
        SetGray(true);
        UseDiamondFoodLog();
      }
    }
    else {
      // Paused here and resumed in CloseFromStore, so play continues only once the store invokes
      // that callback.
      LevelManager.Instance.PauseGame();
      var itemConfig = TableManager.GetPropsByID(m_Id);
      var para = new PropsStoreController.PropsStorePara{
          m_prop     = itemConfig,
          m_Price    = (int)itemConfig.price,
          m_Amount   = itemConfig.amount,
          m_CallBack = CloseFromStore,
      };
      Singleton<UIManager>.Instance.ShowSubPopWindow("store/Prefabs/Buy_buff", null, para, null);
    }
  }

  public void SetGray(bool isGray)
  {
    GrayNode.SetActive(isGray);
    NormalNode.SetActive(!isGray);

    var button = GetComponent<Button>();
    if (button) {
      // Disabling the Button while grey blocks taps until OnNotify clears the grey.
      button.enabled = !isGray;
    }
  }
#region IEventHandler
  public void OnNotify(PatientEndEvent message)
  {
    SetGray(false);
  }
#endregion

  private void UseDiamondFoodLog() {
    LevelManager.Instance.StatisticData.extra_data.diamond_food += 1;
  }

  private void BuyDiamondFoodLog() {
    LevelManager.Instance.StatisticData.diamondFood.buyCount += 1;
  }

  //默认道具show and hide
  private IEnumerator NeedRecommendDiamond() {
    // Polls until the component's coroutines stop; a missing game behaviour or customer manager
    // just skips that tick.
    while(true) {
      yield return shortWait;
      GameBehaviour gameBehaviour = LevelManager.Instance.GetGameBehaviour();
      if (gameBehaviour != null) {
        CustomerManagerBase customerManagerBase = gameBehaviour.GetCustomerManager();
        if (customerManagerBase != null) {
          if (customerManagerBase.NeedRecommendDiamondFood()) {
            ShowRecommend();
          } else {
            HideRecommend();
          }
        }
      }
    }
  }

  private void ShowRecommend() {
    if(!m_RecommendIsWhow) {
      m_RecommendIsWhow = true;
      m_RecommendIsHide = false;
      // Clearing the opposite trigger drops one still pending, so the animator does not act on
      // both.
      NormalAnimotar.ResetTrigger("hide");
      NormalAnimotar.SetTrigger("show");
    }
  }

  private void HideRecommend() {
    if(!m_RecommendIsHide) {
      m_RecommendIsWhow = false;
      m_RecommendIsHide = true;
      NormalAnimotar.ResetTrigger("show");
      NormalAnimotar.SetTrigger("hide");
    }
  }

  //是否需要显示默认道具高亮
  // mid: display condition 
  // 1. !Like && mid == match receipe:  必定show
  // 2. Like: (不判断mid)
  private bool NeedRecommendDiamondFood() {
    // E.g. Coin with target value 0 gives true; Coin with value 2, or with a null target (mid -1),
    // gives false; Like gives true whatever the target; any other goal gives false.
    bool result = false;
    LevelResult levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
    GoalMode goalMode = levelResult.Goal;
    TableLevelTarget target = levelResult.Target;
    int mid = (target == null) ? -1 : target.value;
    if (goalMode == GoalMode.Like) {
      result = true;
    } else if (goalMode == GoalMode.Coin || goalMode == GoalMode.Dish) {
      if (mid == 0) {
        result = true;
      }
    }
    return result;
  }
}
