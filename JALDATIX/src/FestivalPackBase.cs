/*
 * Shared base for sale packs. It holds the offer table row, the offer type, the instance id and
 * the pop settings. It decides auto-popping from the pop rule together with the subclass's IsOpen.
 * Pop history is kept in local storage under keys built from the instance id: "poped_dt_" for the
 * last daily pop time and "poped_" for the one-time flag. The base pack is never open and has no
 * countdown; subclasses override IsOpen, GetCountDown, OpenWindow and ConfirmProduct.
 */
using System;

public class FestivalPackBase
{
    protected EnumOfferType m_FestivalType;
    protected TableOffer m_OfferCfg;        //兜底配置
    protected string m_InstanceId;          //唯一id用于判断本地状态是否过期
    private int m_EntranceId;               //跳转id
    private EnumPopType m_PopType;          //弹出规则
    private int m_PlayerMinLevel;           //玩家等级
    public bool isIconLoading = false;      //Icon加载标记 防止重复
    private bool m_IsAddToPanel = false;

    public FestivalPackBase(TableOffer offerCfg)
    {
        m_OfferCfg = offerCfg;
    }

    public virtual bool IsOpen()
    {
        return false;
    }

    public virtual int GetCountDown()
    {
        return 0;
    }

    /// <summary>
    /// Only runs the callback, so an auto-pop chain goes on without opening a window.
    /// </summary>
    public virtual void OpenWindow(Action callBack)
    {
        if (callBack != null)
        {
            callBack();
        }
    }

    public bool IsAddToPanel
    {
        get { return m_IsAddToPanel; }
        set { m_IsAddToPanel = value; }
    }
    
    public int EntranceId
    {
        get { return m_EntranceId; }
        set { m_EntranceId = value; }
    }

    public EnumPopType PopType
    {
        get { return m_PopType; }
        set { m_PopType = value; }
    }

    public int PlayerMinLevel
    {
        get { return m_PlayerMinLevel; }
        set { m_PlayerMinLevel = value; }
    }

    public virtual bool ConfirmProduct(TableShop product)
    {
        return false;
    }

    public void SetFestivalType(EnumOfferType type)
    {
        m_FestivalType = type;
    }

    public EnumOfferType GetFestivalType()
    {
        return m_FestivalType;
    }

    public TableEntrance GetTableEntrance()
    {
        return TableManager.GetEntranceByID(EntranceId);
    }

    public string GetInstanceId()
    {
        return m_InstanceId;
    }

    /// <summary>
    /// showCount matters only for the Login rule, which pops only when it is 1. A pop type not
    /// listed here returns false.
    /// </summary>
    public bool CanAutoPop(int showCount)
    {
        switch (m_PopType)
        {
            case EnumPopType.Daily:
                if (IsOpen())
                {
                    int currTime = NewTimeUtils.GetLocalStableTime();
                    int lastPopTime = LocalStorage.GetGlobalInt("poped_dt_" + m_InstanceId);

                    // A pop recorded on an earlier local day allows another pop today. A pop
                    // recorded today blocks it.
                    if (Utils.IsSameDay(currTime, lastPopTime) == false)
                    {
                        return true;
                    }
                }
                break;
            case EnumPopType.Ever:
                if (IsOpen())
                {
                    return true;
                }
                break;
            case EnumPopType.Login:
                if (showCount == 1 && IsOpen())
                {
                    return true;
                }
                break;
            case EnumPopType.Once:
                if (IsOpen() && LocalStorage.GetGlobalInt("poped_" + m_InstanceId) != 1)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Records the pop before opening, so the next CanAutoPop check already sees it. Ever and Login
    /// pops record nothing.
    /// </summary>
    public void AutoPop(Action callBack)
    {
        switch (m_PopType)
        {
            case EnumPopType.Daily:
                LocalStorage.SetGlobalInt("poped_dt_" + m_InstanceId, NewTimeUtils.GetLocalStableTime());
                break;
            case EnumPopType.Once:
                LocalStorage.SetGlobalInt("poped_" + m_InstanceId, 1);
                break;
            default:
                break;
        }

        OpenWindow(callBack);
    }

    /// <summary>
    /// Clears only the daily pop time. The Once flag stays set.
    /// </summary>
    public void ClearAutoPop()
    {
        LocalStorage.DeleteGlobalKey("poped_dt_" + m_InstanceId);
    }
}
