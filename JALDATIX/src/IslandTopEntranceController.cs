/*
 * Builds the island top bar's entrance icons on a left and a right layout for open festival packs,
 * icon activities and one reward-video icon. Init loads the open packs and activities in two
 * chains, one prefab at a time, each chain sorting once at its end. Loaded pack and activity icons
 * stay in a pool keyed by instance id. About once a second Update rebuilds both side lists from
 * the pool, hides icons whose source closed, and requests at most one missing icon per loop.
 * UpdateEntranceList then refreshes, hides or re-shows each listed icon, and SortIcon maps
 * ascending weight to sibling order.
 */
using System.Collections.Generic;
using UnityEngine;

public class IslandTopEntranceController : MonoBehaviour
{
    public GameObject LeftLayout;
    public GameObject RightLayout;

    /// <summary>
    /// Each entrance config's prefab name is appended to this folder to form the load path.
    /// </summary>
    private readonly string PrefabPath = "Island/top_ui_icon/Prefabs/";

    /// <summary>
    /// Icons in display order for one side. Update clears and refills both lists each pass, so they
    /// hold only icons of open sources plus the reward-video icon.
    /// </summary>
    private List<EntranceIcon> m_LeftEntranceList = new List<EntranceIcon>();
    private List<EntranceIcon> m_RightEntranceList = new List<EntranceIcon>();

    /// <summary>
    /// Keyed by pack GetInstanceId or activity InstancId. This pool is the only store that keeps
    /// loaded pack and activity icons between Update passes; the reward-video icon is not in it.
    /// </summary>
    private Dictionary<string, EntranceIcon> m_IconPool = new Dictionary<string, EntranceIcon>();

    /// <summary>
    /// Seconds between Update passes. m_LastUpdateTime accumulates frame time until it reaches this
    /// value.
    /// </summary>
    private readonly float UPDATE_DELTA = 1;
    private float m_LastUpdateTime = 0f;

    /// <summary>
    /// Stays null until LoadUI's callback runs for the reward-video prefab.
    /// </summary>
    private EntranceIcon m_RewardVideoIcon = null;

    public void Init()
    {
        // Only packs that are open now are loaded. IsAddToPanel is set on them, and Update reads
        // that flag to skip requesting these packs itself.
        var festivalPackList = new List<FestivalPackBase>();
        var packList = Singleton<FestivalManager>.Instance.GetPacks();
        for (int i = 0; i < packList.Count; i++)
        {
            if (packList[i].IsOpen())
            {
                festivalPackList.Add(packList[i]);
                packList[i].IsAddToPanel = true;
            }
        }
        // SortIcon runs once, after the whole pack chain finishes.
        LoadFestivalPackIcon(festivalPackList, SortIcon);

        var activityList = Singleton<ActivityManager>.Instance.GetIconActivities();
        var oActivityList = new List<IconActivity>();
        for (int i = 0; i < activityList.Count; i++)
        {
            if (activityList[i].IsOpen())
            {
                oActivityList.Add(activityList[i]);
                activityList[i].IsAddToPanel = true;
            }
        }
        LoadActivitysIcon(oActivityList, SortIcon);

        // The pack chain, the activity chain and this load are all started without waiting for one
        // another. Only the loads inside each chain run in sequence.
        LoadUI("reward_video_icon", (obj) => { m_RewardVideoIcon = obj; });
    }

    /// <summary>
    /// Handles one entry, taken with Dequeue, and calls itself again after that entry's load
    /// callback (or at once if it has no config). The list is therefore worked through one prefab
    /// at a time, and callBack runs only when the list is empty.
    /// </summary>
    private void LoadFestivalPackIcon(List<FestivalPackBase> packList, System.Action callBack)
    {
        if (packList.Count > 0)
        {
            var pack = packList.Dequeue();
            var cfg = pack.GetTableEntrance();
            if (cfg != null)
            {
                // The flag stays true until the load returns, so Update does not start a second
                // load for the same pack meanwhile.
                pack.isIconLoading = true;
                ResourceManager.LoadUI(PrefabPath + cfg.prefab, (obj) =>
                {
                    pack.isIconLoading = false;
                    if (obj != null)
                    {
                        var icon = obj.GetComponent<FestivalEntranceIcon>();
                        if (icon != null)
                        {
                            // If the pool already has an icon for this instance id, the new object
                            // is destroyed. This also keeps Dictionary.Add from throwing on a
                            // duplicate key.
                            if (m_IconPool.ContainsKey(pack.GetInstanceId()))
                            {
                                Destroy(obj);
                            }
                            else
                            {
                                icon.SetEntranceCfg(cfg);
                                m_IconPool.Add(pack.GetInstanceId(), icon);
                                AddEntranceList(icon);

                                icon.SetPack(pack);
                                icon.transform.SetParent(GetLayout(icon).transform);
                                obj.gameObject.SetActive(true);
                                obj.transform.Reset();
                            }

                        }
                    }
                    // The chain continues even when the load returned null or lacked the
                    // component; that entry simply gets no icon.
                    LoadFestivalPackIcon(packList, callBack);
                });
            }
            else
            {
                // Packs without an entrance config are skipped without loading anything.
                LoadFestivalPackIcon(packList, callBack);
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack.Invoke();
            }
        }
    }

    /// <summary>
    /// Works like LoadFestivalPackIcon, keyed by InstancId. It also calls activity.SetIcon, so the
    /// activity holds a link back to its icon.
    /// </summary>
    private void LoadActivitysIcon(List<IconActivity> activityList, System.Action callBack)
    {
        if (activityList.Count > 0)
        {
            var activity = activityList.Dequeue();
            var cfg = activity.GetTableEntrance();
            if (cfg != null)
            {
                activity.isIconLoading = true;
                ResourceManager.LoadUI(PrefabPath + cfg.prefab, (obj) =>
                {
                    activity.isIconLoading = false;
                    if (obj != null)
                    {
                        var icon = obj.GetComponent<ActivityEntranceIcon>();
                        if (icon != null)
                        {
                            if (m_IconPool.ContainsKey(activity.InstancId))
                            {
                                Destroy(obj);
                            }
                            else
                            {
                                icon.SetEntranceCfg(cfg);
                                m_IconPool.Add(activity.InstancId, icon);
                                AddEntranceList(icon);

                                icon.SetActivity(activity);
                                activity.SetIcon(icon);
                                icon.transform.SetParent(GetLayout(icon).transform);
                                obj.gameObject.SetActive(true);
                                obj.transform.Reset();
                            }
                        }
                    }
                    LoadActivitysIcon(activityList, callBack);
                });
            }
            else
            {
                LoadActivitysIcon(activityList, callBack);
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack.Invoke();
            }
        }
    }

    /// <summary>
    /// Looks up the entrance config by exact prefab name. With no match nothing is loaded, and
    /// callBack never runs.
    /// </summary>
    private void LoadUI(string prefabName, System.Action<EntranceIcon> callBack)
    {
        var cfg = TableManager.GetEntrance(obj => obj.prefab == prefabName);
        if (cfg != null)
        {
            ResourceManager.LoadUI(PrefabPath + cfg.prefab, (obj) =>
            {
                if (obj != null)
                {
                    var icon = obj.GetComponent<EntranceIcon>();
                    if (icon != null)
                    {
                        icon.SetEntranceCfg(cfg);
                        AddEntranceList(icon);

                        icon.transform.SetParent(GetLayout(icon).transform);
                        obj.gameObject.SetActive(true);
                        obj.transform.Reset();

                        // This icon is not part of either chain, so it sorts on its own as soon as
                        // it is placed.
                        SortIcon();
                        if (callBack != null)
                        {
                            callBack.Invoke(icon);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Returns RightLayout whenever IsLeft is false.
    /// </summary>
    private GameObject GetLayout(EntranceIcon icon)
    {
        if (!icon.IsLeft())
        {
            return RightLayout;
        }
        return LeftLayout;
    }

    private void AddEntranceList(EntranceIcon icon)
    {
        if (icon == null)
        {
            return;
        }
        if (icon.IsLeft())
        {
            m_LeftEntranceList.Add(icon);
        }
        else
        {
            m_RightEntranceList.Add(icon);
        }
    }

    /// <summary>
    /// Each list is ordered by ascending weight, and the list position becomes the sibling index.
    /// Example: weights 3, 1 and 2 become 1, 2 and 3, at sibling indexes 0, 1 and 2.
    /// </summary>
    private void SortIcon()
    {
        m_LeftEntranceList.Sort((a, b) => a.GetWeight() - b.GetWeight());
        m_RightEntranceList.Sort((a, b) => a.GetWeight() - b.GetWeight());

        ResetSiblingIndex(m_LeftEntranceList);
        ResetSiblingIndex(m_RightEntranceList);
    }

    private void ResetSiblingIndex(List<EntranceIcon> iconList)
    {
        for (int i = 0; i < iconList.Count; i++)
        {
            iconList[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Example with 0.4-second frames: the timer reads 0.4, then 0.8, then 1.2, and at 1.2 the pass
    /// runs. The timer is then reset to 0, so any excess is dropped.
    /// </summary>
    private void Update()
    {
        m_LastUpdateTime += Time.deltaTime;
        if (m_LastUpdateTime < UPDATE_DELTA)
        {
            return;
        }
        m_LastUpdateTime = 0;

        m_LeftEntranceList.Clear();
        m_RightEntranceList.Clear();

        var packs = Singleton<FestivalManager>.Instance.GetPacks();
        for (int i = 0; i < packs.Count; i++)
        {
            var instanceId = packs[i].GetInstanceId();
            EntranceIcon entranceIcon;
            m_IconPool.TryGetValue(instanceId, out entranceIcon);

            // An icon whose source is closed is hidden and left out of the lists, but it stays in
            // the pool for reuse.
            if (!packs[i].IsOpen())
            {
                if (entranceIcon != null)
                {
                    entranceIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                if (entranceIcon == null)
                {
                    // Sources that Init already handled, or whose icon is still loading, are
                    // skipped rather than requested again.
                    if (packs[i].IsAddToPanel || packs[i].isIconLoading)
                    {
                        // At most one missing icon is requested per pass; the break after a request
                        // skips the remaining packs this second, and they are picked up later.
                        continue;
                    }
                    // 还未加载这个图标
                    var festivalPackList = new List<FestivalPackBase>();
                    festivalPackList.Add(packs[i]);
                    LoadFestivalPackIcon(festivalPackList, SortIcon);
                    break;
                }

                // The icon is given the current pack object on every pass.
                var festivalIcon = entranceIcon as FestivalEntranceIcon;
                festivalIcon.SetPack(packs[i]);

                AddEntranceList(entranceIcon);
            }
        }

        var activitys = Singleton<ActivityManager>.Instance.GetIconActivities();
        for (int i = 0; i < activitys.Count; i++)
        {
            var instanceId = activitys[i].InstancId;
            EntranceIcon entranceIcon;
            m_IconPool.TryGetValue(instanceId, out entranceIcon);

            if (!activitys[i].IsOpen())
            {
                if (entranceIcon != null)
                {
                    entranceIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                if (entranceIcon == null)
                {
                    // Uses the same skip, single request and break rules as the pack loop. A break
                    // here leaves the remaining activities out of this pass's lists.
                    if (activitys[i].IsAddToPanel || activitys[i].isIconLoading)
                    {
                        continue;
                    }
                    // 还未加载这个图标
                    var activityList = new List<IconActivity>();
                    activityList.Add(activitys[i]);
                    LoadActivitysIcon(activityList, SortIcon);
                    break;
                }
                AddEntranceList(entranceIcon);
            }
        }

        if (m_RewardVideoIcon != null)
        {
            // The lists were cleared above, so the reward-video icon is added again on every pass.
            AddEntranceList(m_RewardVideoIcon);
        }

        UpdateEntranceList(m_LeftEntranceList);
        UpdateEntranceList(m_RightEntranceList);
    }

    /// <summary>
    /// Visible icons are refreshed while their IsOpen is true, and hidden when it turns false.
    /// Hidden icons are shown again once IsOpen is true, and the side is re-sorted at that point.
    /// </summary>
    private void UpdateEntranceList(List<EntranceIcon> list)
    {
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var icon = list[i];
                if (icon.gameObject.activeSelf)
                {
                    if (icon.IsOpen())
                    {
                        icon.UpdateUI();
                    }
                    else
                    {
                        icon.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (icon.IsOpen())
                    {
                        icon.gameObject.SetActive(true);
                        SortIcon();
                    }
                }

            }
        }
    }
}
