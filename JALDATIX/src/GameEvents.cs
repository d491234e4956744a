/*
 * Declares the game's event message types, each deriving from Subject of its own type. Each Data
 * method stores its arguments on the instance and returns that same instance, so a caller can fill
 * an event and pass it on in one expression; a Data method with no arguments just returns the
 * instance. Fields keep the values from the last Data call on that instance, so a reader sees
 * whatever was set most recently.
 */
using JALDATIX;

/// <summary>
/// Carries no payload; the event type alone is the message.
/// </summary>
public class AllCustomerLeaveEvent : Subject<AllCustomerLeaveEvent>
{
    public AllCustomerLeaveEvent Data()
    {
        return (AllCustomerLeaveEvent)this;
    }
}


public class CurrencyChangedEvent : Subject<CurrencyChangedEvent>
{
    /// <summary>
    /// The values are explicit, so reordering the members doesn't change the integers they map to.
    /// </summary>
    public enum CurrencyType
    {
        /// <summary>
        /// All is -1 and is the field's default, standing for a change to every currency when no
        /// specific type is given.
        /// </summary>
        All         = -1,
        Coin        = 0,
        Diamond     = 1,
        Energy      = 2,
        Props       = 3,
        Level       = 4,
        Exp         = 5,
        Medal       = 6,
        Coupon      = 7,
    }
    public CurrencyType type = CurrencyType.All;

    public CurrencyChangedEvent Data(CurrencyType ctype)
    {
        this.type = ctype;
        return (CurrencyChangedEvent)this;
    }
}

public class AppStartEvent : Subject<AppStartEvent>
{
    public AppStartEvent Data()
    {
        return (AppStartEvent)this;
    }
}

public class GameLoginEndEvent : Subject<GameLoginEndEvent>
{
    /// <summary>
    /// Stays false until Data runs.
    /// </summary>
    public bool m_LoginSuccess = false;
    
    public GameLoginEndEvent Data(bool success)
    {
        // Data also has a side effect: the login manager is marked offline when login failed or
        // the network token is null or empty. Example: success true with an empty token still sets
        // offline to true.
        Singleton<LoginManager>.Instance.m_IsOffLine = !success || string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token);
        m_LoginSuccess = success;
        return (GameLoginEndEvent)this;
    }   
}

public class SocialLoginEndEvent : Subject<SocialLoginEndEvent>
{
    public bool m_LoginSuccess = false;
    
    public SocialLoginEndEvent Data(bool success)
    {
        m_LoginSuccess = success;
        return (SocialLoginEndEvent)this;
    }
}

public class CheckRewardEvent : Subject<CheckRewardEvent>
{
    public CheckRewardEvent Data()
    {
        return (CheckRewardEvent)this;
    }
}

public class DailyTaskProgressEvent : Subject<DailyTaskProgressEvent>
{
    public bool isTaskRead;

    /// <summary>
    /// Calling Data() with no argument marks the progress as not read.
    /// </summary>
    public DailyTaskProgressEvent Data(bool isRead = false)
    {
        isTaskRead = isRead;
        return (DailyTaskProgressEvent)this;
    }
}

public class FoodBurnEvent : Subject<FoodBurnEvent>
{
    public Content content;
    /// <summary>
    /// The food id and the content it came from travel together, so handlers can tell which content
    /// burned which food.
    /// </summary>
    public int foodId; 
    public FoodBurnEvent Data(Content content, int foodId)
    {
        this.content = content;
        this.foodId = foodId;
        return (FoodBurnEvent)this;
    }
}

public class UpgradeEvent : Subject<UpgradeEvent>
{
    public UpgradeEvent Data()
    {
        return (UpgradeEvent)this;
    }
}

public class GamePauseEvent : Subject<GamePauseEvent>
{
    /// <summary>
    /// Defaults to true until Data sets it.
    /// </summary>
    public bool isPaused = true;

    public GamePauseEvent Data(bool isPaused)
    {
        this.isPaused = isPaused;
        return (GamePauseEvent)this;
    }
}

/// <summary>
/// A separate type from GamePauseEvent, so handlers subscribe to manual pauses on their own.
/// </summary>
public class ManualGamePauseEvent : Subject<ManualGamePauseEvent>
{
    public bool isPaused = true;
    public ManualGamePauseEvent Data(bool isPaused)
    {
        this.isPaused = isPaused;
        return (ManualGamePauseEvent)this;
    }
}

public class AnimatorStateEvent : Subject<AnimatorStateEvent>
{
    public int state;
    public AnimatorStateEvent Data(int state)
    {
        this.state = state;
        return (AnimatorStateEvent)this;
    }
}

public class AndroidEscapeEvent : Subject<AndroidEscapeEvent>
{
    public AndroidEscapeEvent Data()
    {
        return (AndroidEscapeEvent)this;
    }
}

public class ReadComplainEvent : Subject<ReadComplainEvent>
{
    public ReadComplainEvent Data()
    {
        return (ReadComplainEvent)this;
    }
}

public class RedPointRefreshEvent : Subject<RedPointRefreshEvent>
{
    public RedPointRefreshType redPointType;
    public RedPointRefreshEvent Data(RedPointRefreshType redPointType)
    {
        this.redPointType = redPointType;
        return (RedPointRefreshEvent)this;
    }
}

public class CheckRewardAdsEvent : Subject<CheckRewardAdsEvent>
{
    public CheckRewardAdsEvent Data()
    {
        return (CheckRewardAdsEvent)this;
    }
}

public class CheckInterstitalAdsEvent : Subject<CheckInterstitalAdsEvent>
{
    public CheckInterstitalAdsEvent Data()
    {
        return (CheckInterstitalAdsEvent)this;
    }
}

public class CheckAdsFinishEvent : Subject<CheckAdsFinishEvent>
{
    public CheckAdsFinishEvent Data()
    {
        return (CheckAdsFinishEvent)this;
    }
}

public class PlayRewardAdsEndEvent : Subject<PlayRewardAdsEndEvent>
{
    public AdDefine.GameRewardVideoAdsPlace place;
    public int bonusId = 0;
    /// <summary>
    /// bonusId defaults to 0 when the caller leaves it out.
    /// </summary>
    public PlayRewardAdsEndEvent Data(AdDefine.GameRewardVideoAdsPlace place, int bonusId = 0)
    {
        this.place = place;
        this.bonusId = bonusId;
        return (PlayRewardAdsEndEvent)this;
    }
}

public class MapUnlockedEvent : Subject<MapUnlockedEvent>
{
    public int mapId;
    public MapUnlockedEvent   Data(int mapId)
    {
        this.mapId = mapId;
        return (MapUnlockedEvent)this;
    }
}

public class OfflineStateChangeEvent : Subject<OfflineStateChangeEvent>
{
    public OfflineStateChangeEvent Data()
    {
        return (OfflineStateChangeEvent)this;
    }
}

public class GiftBoxChangeEvent : Subject<GiftBoxChangeEvent>
{
    public bool haveGift;
    public GiftBoxChangeEvent Data(bool haveGift)
    {
        this.haveGift = haveGift;
        return (GiftBoxChangeEvent)this;
    }
}

public class CustomerEvent : Subject<CustomerEvent>
{
    public Customer customer;
    /// <summary>
    /// No explicit values, so Came, Order and Leave are 0, 1 and 2 in that order.
    /// </summary>
    public enum CustomerState
    {
        Came,
        Order,
        Leave
    }
    public CustomerState state;

    public CustomerEvent Data(Customer customer, CustomerState state)
    {
        this.customer = customer;
        this.state = state;
        return (CustomerEvent)this;
    }
}

/// <summary>
/// CookerResponse and CookerDone both carry just the cooker's Content; the event type alone tells
/// them apart.
/// </summary>
public class CookerResponse : Subject<CookerResponse>
{
    public Content cooker;

    public CookerResponse Data(Content cooker)
    {
        this.cooker = cooker;
        return (CookerResponse)this;
    }
}

public class CookerDone : Subject<CookerDone>
{
    public Content cooker;

    public CookerDone Data(Content cooker)
    {
        this.cooker = cooker;
        return (CookerDone)this;
    }
}

public class PromotionEvent : Subject<PromotionEvent>
{
    public PromotionEvent Data()
    {
        return (PromotionEvent)this;
    }
}

public class StorePackagePurchasedEvent : Subject<StorePackagePurchasedEvent>
{
    public TableShop ShopData;

    public StorePackagePurchasedEvent Data(TableShop shopData)
    {
        ShopData = shopData;
        return (StorePackagePurchasedEvent)this;
    }
}

public class WorldKeyClaimedEvent : Subject<WorldKeyClaimedEvent>
{
    public int roundsId;
    public int logicLevelId;
    public int upgradeMapId;

    /// <summary>
    /// The three ids are always set together, so a handler reads one consistent claim.
    /// </summary>
    public WorldKeyClaimedEvent Data(int roundsId, int logicLevelId, int upgradeMapId)
    {
        this.roundsId = roundsId;
        this.logicLevelId = logicLevelId;
        this.upgradeMapId = upgradeMapId;
        return (WorldKeyClaimedEvent)this;
    }
}

public class PatientEndEvent : Subject<PatientEndEvent>
{
    public PatientEndEvent Data()
    {
        return (PatientEndEvent)this;
    }
}

public class ActivityControllerLockEvent : Subject<ActivityControllerLockEvent>
{
    /// <summary>
    /// Defaults to unlocked until Data sets it.
    /// </summary>
    public bool isLock = false;

    public ActivityControllerLockEvent Data(bool locked)
    {
        isLock = locked;
        return (ActivityControllerLockEvent)this;
    }
}

public class LevelSuccessEvent : Subject<LevelSuccessEvent>
{
    public LevelResult Result;
    public GameLog.LevelEndInfo LevelEndInfo;
    /// <summary>
    /// Result and LevelEndInfo are set together from a single call.
    /// </summary>
    public LevelSuccessEvent Data(LevelResult result, GameLog.LevelEndInfo levelEndInfo)
    {
        Result = result;
        LevelEndInfo = levelEndInfo;
        return (LevelSuccessEvent)this;
    }
}

public class PropsClaimedEvent : Subject<PropsClaimedEvent>
{
    public int propsId;

    public PropsClaimedEvent Data(int propsId)
    {
        this.propsId = propsId;
        return (PropsClaimedEvent)this;
    }
}

/// <summary>
/// ActivityBonusLevelIcon subscribes to this and re-picks its open or cooling state when it
/// arrives.
/// </summary>
public class BonusLevelRefreshedEvent : Subject<BonusLevelRefreshedEvent>
{
    public BonusLevelRefreshedEvent Data()
    {
        return (BonusLevelRefreshedEvent)this;
    }
}

public class DressupProductClicked : Subject<DressupProductClicked>
{
    public DressupProductClicked Data()
    {
        return (DressupProductClicked)this;
    }
}

public class EnergyUnlimitStateChanged : Subject<EnergyUnlimitStateChanged>
{
    public EnergyUnlimitStateChanged Data()
    {
        return (EnergyUnlimitStateChanged)this;
    }
}

public class PiggyBankClaimed : Subject<PiggyBankClaimed>
{
    public PiggyBankClaimed Data()
    {
        return (PiggyBankClaimed)this;
    }
}

public class PiggyBankClaimIng : Subject<PiggyBankClaimIng>
{
    public PiggyBankClaimIng Data()
    {
        return (PiggyBankClaimIng)this;
    }
}

public class ProductUpdate : Subject<ProductUpdate>
{
    public ProductUpdate Data()
    {
        return (ProductUpdate)this;
    }
}

public class StartDownloadMapBundle : Subject<StartDownloadMapBundle>
{
    public int mapId;
    public StartDownloadMapBundle Data(int mapId)
    {
        this.mapId = mapId;
        // Returns this without a cast, which gives the same instance as the casts in the other
        // Data methods.
        return this;
    }
};

public class NetworkTimeAvailable : Subject<NetworkTimeAvailable>
{
    public NetworkTimeAvailable Data()
    {
        return (NetworkTimeAvailable)this;
    }
}

public class DayRefresh : Subject<DayRefresh>
{
    public DayRefresh Data()
    {
        return (DayRefresh)this;
    }
}

public class UIAdapt : Subject<UIAdapt>
{
    public UIAdapt Data()
    {
        return (UIAdapt)this;
    }
}
