/**
 * 管理交叉推广链接
 */

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the sorted catalog in memory, while install, claim and auto-open history lives in the
/// promotion storage, which every check reads fresh on each call.
/// </summary>
public class PromotionManager : Singleton<PromotionManager>
{
    /// <summary>
    /// The catalog order built by Init. Every scan walks it in this order, so priority entries are
    /// always considered before normal ones.
    /// </summary>
    private readonly List<TablePromotion> m_Promotions = new List<TablePromotion>();

    /// <summary>
    /// App names whose reward message box is showing. It keeps a repeated CheckCurrentPromotion
    /// pass from opening a second box before the first callback runs.
    /// </summary>
    private readonly HashSet<string> m_Claiming = new HashSet<string>();

    /// <summary>
    /// Set by OpenPromotion through SetOpened(true). While it is true, CanOpenPromotion and
    /// OpenPromotion both return false until SetOpened(false) is called.
    /// </summary>
    private bool m_IsOpened;

    /// <summary>
    /// CanOpenPromotion returns false until Init has run once.
    /// </summary>
    private bool m_Init;

    /// <summary>
    /// The chosen candidate and its loaded sprite. They are cleared together by ResetNextPromotion,
    /// and a null m_NextPic means the picture has not arrived yet.
    /// </summary>
    public TablePromotion m_NextPromotion;
    public Sprite m_NextPic;

    /// <summary>
    /// Orders promotions with priority entries first, each group sorted by ascending id.
    /// </summary>
    public void Init(CrossPromoConfig promoCfg)
    {
        // Clearing first makes a repeated Init replace the catalog instead of appending to it.
        m_Promotions.Clear();
        List<TablePromotionSub> configs = promoCfg.promotions;
        List<TablePromotion> prioritys = new List<TablePromotion>();
        List<TablePromotion> normals = new List<TablePromotion>();
        for (int i = 0; i < configs.Count; i++) {
            // A priority of zero or below counts as normal.
            if (configs[i].priority > 0) {
                prioritys.Add((TablePromotion)configs[i]);
            } else {
                normals.Add((TablePromotion)configs[i]);
            }
        }
        // Compare looks only at id, and List.Sort is not stable, so the relative order of entries
        // with equal ids is not fixed.
        prioritys.Sort(Compare);
        normals.Sort(Compare);
        m_Promotions.AddRange(prioritys);
        m_Promotions.AddRange(normals);
        m_Init = true;
    }

    /// <summary>
    /// Ascending id order. For ids 7 and 3 it returns 1, so 3 sorts first.
    /// </summary>
    int Compare(TablePromotion p1, TablePromotion p2)
    {
         if (p1.id > p2.id) return 1;
         else if (p1.id < p2.id) return -1;
         else return 0;
    }

    /// <summary>
    /// Returns true only once the next promotion's picture is loaded. The first call picks a
    /// promotion and starts loading, returning false; the load callback fires PromotionEvent so
    /// callers can ask again.
    /// </summary>
    public bool CanOpenPromotion()
    {
        if (!m_Init)
        {
            return false;
        }
        if (m_IsOpened)
        {
            return false;
        }
        // A pending install that is now present is rewarded first, and no popup opens in the same
        // pass.
        if (CheckCurrentPromotion())
        {
            return false;
        }
        List<TablePromotion> promotionItems = GetUnClaimedPromotion();
        if (promotionItems.Count == 0)
        {
            return false;
        }

        // The cached candidate is kept only while it still passes every filter. Once it drops out,
        // for example by being installed or cooling down, a new one is picked.
        if (m_NextPromotion != null && promotionItems.Contains(m_NextPromotion))
        {
            // If the picture is still loading, this falls through to false without starting a
            // second load.
            if (m_NextPic != null)
            {
                return true;
            }
        }
        else
        {
            // Clearing first means a sprite from the previous candidate is never paired with the
            // new one.
            ResetNextPromotion();
            m_NextPromotion = promotionItems.QueuePeek();

            string iconUrl = m_NextPromotion.picture;
            // The callback stores the sprite and raises PromotionEvent on the main thread so
            // listeners can call CanOpenPromotion again.
            Singleton<WWWCache>.Instance.LoadAsync(iconUrl, iconUrl, delegate (string tagIcon, Sprite imageIcon) {
                m_NextPic = imageIcon;
                EventManager.Instance.Trigger<PromotionEvent>().Data().TriggerInMainThread();
                return;
            });
        }
        return false;
    }

    public bool OpenPromotion(System.Action nextStep = null, bool isAutoOpen = false)
    {
        if (m_IsOpened)
        {
            return false;
        }

        // This returns true while a reward box is pending, because with a reward the name stays in
        // cur until the box callback runs.
        if (CheckCurrentPromotion())
        {
            return false;
        }

        if (!CanOpenPromotion())
        {
            return false;
        }

        // The window is marked opened before it opens, so a re-entrant call cannot open a second
        // one. SetOpened also reruns CheckCurrentPromotion.
        SetOpened(true);
        if (isAutoOpen)
        {
            // The count and time recorded here feed the autoOpen limit and coolDown spacing in
            // CanAutoOpen.
            AddPromotionAutoWatchCount(m_NextPromotion.appName);
        }
        // The candidate is passed as the window argument and nextStep as its callback.
        Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/Promotion", null, m_NextPromotion, nextStep, false);

        return true;
    }

    public void SetOpened(bool isOpen)
    {
        m_IsOpened = isOpen;
        //刷新一下 
        CheckCurrentPromotion();
    }

    /// <summary>
    /// Filtering keeps catalog order, so the result stays priority first, then by id. The install
    /// query runs for each entry that passes the earlier checks, on every call.
    /// </summary>
    public List<TablePromotion> GetUnClaimedPromotion()
    {
        List<TablePromotion> promotionItems = new List<TablePromotion>();
        for (int i = 0; i < m_Promotions.Count; i++)
        {
            TablePromotion promotionItem = m_Promotions[i];
            // platform codes: iOS must list 0, Android 3, any other platform 1.
            if (IsPlatformValid(new List<int>(promotionItem.platform)) == false)
            {
                continue;
            }
            // A level of 0 or below means no level requirement.
            if (promotionItem.level > 0 && !GameUtils.IsPassLevel(promotionItem.level, true))
            {
                continue;
            }
            if (IsPromotioned(promotionItem.appName))
            {
                DebugUtil.Log(promotionItem.appName + " is promotioned");
                continue;
            }

            if (DeviceHelper.IsAppInstalled(promotionItem.scheme, promotionItem.appId))
            {
                DebugUtil.Log(promotionItem.appName + " is installed");
                continue;
            }

            // The storage-based cooldown check runs last, after the cheaper catalog and install
            // checks.
            if (!IsPromotionAvailable(promotionItem))
            {
                continue;
            }

            promotionItems.Add(promotionItem);
        }

        return promotionItems;
    }

    /// <summary>
    /// Rewards every pending app that is now installed. This can run on each SetOpened and
    /// CanOpenPromotion call, but Claimed drops the name from cur.
    /// </summary>
    public bool CheckCurrentPromotion()
    {
        bool isPromotioned = false;
        //遍历检测是否安装了
        List<string> currentPromotion = new List<string>(SingletonPersistent<StorageManager>.Instance.GetStorage().promotion.cur);
        // The loop walks a copy because Claimed removes names from cur during the loop.
        foreach (string currentInfo in currentPromotion)
        {
            if (string.IsNullOrEmpty(currentInfo) == false)
            {
                // Every catalog entry with a matching appName is checked, so duplicate names would
                // each reach ClaimReward.
                for (int i = 0; i < m_Promotions.Count; i++)
                {
                    TablePromotion promotionItem = m_Promotions[i];
                    if (promotionItem.appName == currentInfo && DeviceHelper.IsAppInstalled(promotionItem.scheme, promotionItem.appId))
                    {
                        // The result is true even when ClaimReward returns early because a box for
                        // this app is already pending.
                        ClaimReward(promotionItem);
                        isPromotioned = true;
                    }
                }
            }
        }

        return isPromotioned;
    }

    public void SetCurrentPromotion(string name)
    {
        StoragePromotion currentPro = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        // The Contains check keeps each name in cur at most once.
        if (currentPro.cur.Contains(name) == false)
        {
            currentPro.cur.Push(name);
        }

        // lt stamps the last promotion time that the coolDownLater gate measures from.
        currentPro.lt = Utils.TotalSeconds();
        // cur was changed in place; assigning it back marks it for the delta upload too.
        currentPro.cur = currentPro.cur;
        // The URL comes from m_NextPromotion, so it must be non-null when this runs.
        Application.OpenURL(m_NextPromotion.url);
    }

    public TablePromotion GetCurrentPromotion()
    {
        return m_NextPromotion;
    }

    /// <summary>
    /// autoOpen -1 never auto-opens; above 0 allows that many auto-opens spaced by coolDown hours;
    /// 0 allows one, only right after completing the promotion's level.
    /// </summary>
    public bool CanAutoOpen()
    {
        // With no candidate chosen, the result stays true.
        bool canOpen = true;
        if (m_NextPromotion != null)
        {
            if (m_NextPromotion.autoOpen == -1)
            {
                DebugUtil.Log(m_NextPromotion.appName + " is not auto open");
                canOpen = false;
            }
            else
            {
                StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
                int count = 0;
                long time = 0;
                // Only the first record with the candidate's name is read. Without one, count and
                // time stay 0, so a first auto-open passes both limits.
                for (int i = 0; i < storage.promotions.Count; i++)
                {
                    StoragePromotionItem promotionItem = storage.promotions[i];
                    if (promotionItem.n == m_NextPromotion.appName)
                    {
                        count = promotionItem.c;
                        time = promotionItem.t;
                        break;
                    }
                }

                if (m_NextPromotion.autoOpen > 0)
                {
                    // With autoOpen 3 and coolDown 24, two earlier auto-opens give a count of 2,
                    // which is under 3. The third is still refused until 86400 seconds after the
                    // stored time t.
                    if (count >= m_NextPromotion.autoOpen)
                    {
                        DebugUtil.Log(m_NextPromotion.appName + " is auto open max count");
                        canOpen = false;
                    }
                    else if (m_NextPromotion.coolDown > 0 && Utils.TotalSeconds() - time < m_NextPromotion.coolDown * 3600)
                    {
                        DebugUtil.Log(m_NextPromotion.appName + " is auto open in coolDown");
                        canOpen = false;
                    }
                }
                else if (m_NextPromotion.autoOpen == 0)
                {
                    // This is refused after any recorded open, or unless CurrentCompleteNewLevel
                    // contains this promotion's level.
                    if (count >= 1 || !Singleton<BackgroundDataManager>.Instance.CurrentCompleteNewLevel.Contains(m_NextPromotion.level))
                    {
                        DebugUtil.Log(m_NextPromotion.appName + " is auto open only once");
                        canOpen = false;
                    }
                }
            }
        }
        return canOpen;
    }

    /// <summary>
    /// Setting i to 1 makes IsPromotioned and IsPromotionAvailable exclude the app from then on.
    /// The c increment also counts toward the CanAutoOpen limit.
    /// </summary>
    private void SetPromotionInstalled(string name)
    {
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        StoragePromotionItem promotionItem = storage.promotions.Find(obj => obj.n == name);
        if (promotionItem != null)
        {
            promotionItem.i = 1;
            promotionItem.t = Utils.TotalSeconds();
            promotionItem.c += 1;
        }
        else
        {
            promotionItem = new StoragePromotionItem(true)
            {
                n = name,
                i = 1,
                t = Utils.TotalSeconds(),
                c = 1
            };
            storage.promotions.Add(promotionItem);
        }
        if (storage.cur.Contains(name))
        {
            storage.cur.Remove(name);
            storage.cur = storage.cur;
        }
        // Resetting lt restarts the coolDownLater wait for every promotion, not just this one.
        storage.lt = Utils.TotalSeconds();
        storage.IsDirty = true;
    }

    /// <summary>
    /// Only the count and time are touched, so recording an auto-open does not mark the app as
    /// installed.
    /// </summary>
    private void AddPromotionAutoWatchCount(string name)
    {
        long time = Utils.TotalSeconds();
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        StoragePromotionItem promotionItem = storage.promotions.Find(obj => obj.n == name);
        if (promotionItem != null)
        {
            promotionItem.c += 1;
            promotionItem.t = time;
        }
        else
        {
            promotionItem = new StoragePromotionItem(true)
            {
                n = name,
                t = time,
                c = 1
            };
            storage.promotions.Add(promotionItem);
        }
        storage.IsDirty = true;
    }

    public void ClaimReward(TablePromotion data)
    {
        // Dropping the candidate makes the next CanOpenPromotion pick and load a new one.
        if (m_NextPromotion != null && m_NextPromotion.appName == data.appName)
        {
            ResetNextPromotion();
        }
        // With a reward, the record and diamonds are granted only when the message box callback
        // runs.
        if (data.reward > 0)
        {
            // HashSet.Add returns false when the name is already present, so a repeat call while
            // the box is showing does nothing.
            if (!m_Claiming.Add(data.appName))
            {
                return;
            }
            GameUtils.ShowTextureMsgBox(1, data.reward, JALDATIX.Localization.L(EnumTextKey.key_promotion_reward), () =>
            {
                m_Claiming.Remove(data.appName);
                // The install record is written before the diamonds are added.
                Claimed(data.appName);
                Singleton<DiamondManager>.Instance.AddDiamond(data.reward, "promotion_reward");
            });
        }
        else
        {
            Claimed(data.appName);
        }
    }

    private void Claimed(string name)
    {
        // SetPromotionInstalled writes the installed flag, the count and the lt stamp for this
        // name.
        SetPromotionInstalled(name);
        StoragePromotion currentPro = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        if (currentPro.cur.Contains(name))
        {
            currentPro.cur.Remove(name);
        }
        currentPro.IsDirty = true;
    }

    private void ResetNextPromotion()
    {
        m_NextPromotion = null;
        m_NextPic = null;
    }

    /// <summary>
    /// This is true only for a record with this name and i equal to 1. A record created only by
    /// auto-open counting does not qualify.
    /// </summary>
    private bool IsPromotioned(string name)
    {
        bool promotioned = false;
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        for (int i = 0; i < storage.promotions.Count; i++)
        {
            StoragePromotionItem promotionItem = storage.promotions[i];
            if (promotionItem.n == name && promotionItem.i == 1)
            {
                promotioned = true;
                break;
            }
        }

        return promotioned;
    }

    private bool IsPlatformValid(List<int> platform)
    {
        bool isValid = false;
        if (DeviceHelper.IsIOS())
        {
            isValid = platform.Contains(0);
        }
        else if (DeviceHelper.IsAndroid())
        {
            isValid = platform.Contains(3);
        }
        else
        {
            isValid = platform.Contains(1);
        }

        return isValid;
    }

    /// <summary>
    /// Any stored record, for this app or another, blocks the promotion while within coolDownLater
    /// hours of lt; a matching installed record always blocks. With no records at all it is
    /// available.
    /// </summary>
    private bool IsPromotionAvailable(TablePromotion promotionData)
    {
        // With coolDownLater 12 and lt set five hours ago, the elapsed 18000 seconds is below
        // 43200, so the promotion is blocked. An installed matching record blocks it at any time.
        bool available = true;
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        for (int i = 0; i < storage.promotions.Count; i++)
        {
            StoragePromotionItem promotionItem = storage.promotions[i];
            if (promotionItem.n == promotionData.appName)
            {
                if (promotionItem.i == 1)
                {
                    available = false;
                    break;
                }
                else
                {
                    // A matching record that is not installed ends the scan here, whether or not
                    // the cooldown has passed.
                    if (Utils.TotalSeconds() - GetLastPromotionCDTime() < promotionData.coolDownLater * 3600)
                    {
                        DebugUtil.Log(promotionData.appName + " is wait last coolDown");
                        available = false;
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                if (Utils.TotalSeconds() - GetLastPromotionCDTime() < promotionData.coolDownLater * 3600)
                {
                    DebugUtil.Log(promotionData.appName + " is wait last coolDown");
                    available = false;
                    break;
                }
            }
        }
        return available;
    }

    /// <summary>
    /// lt is written by SetCurrentPromotion and SetPromotionInstalled, and reset to 0 by Clean.
    /// </summary>
    private long GetLastPromotionCDTime()
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().promotion.lt;
    }

    /// <summary>
    /// Wipes all promotion history, including installed flags.
    /// </summary>
    public void Clean()
    {
        // Only storage is reset. The in-memory candidate, its sprite and the claiming set keep
        // their values.
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        // An lt of 0 makes the elapsed time in IsPromotionAvailable very large, so no
        // coolDownLater wait applies.
        storage.lt = 0;
        storage.cur.Clear();
        storage.promotions = new List<StoragePromotionItem>();
        storage.IsDirty = true;
    }
}
