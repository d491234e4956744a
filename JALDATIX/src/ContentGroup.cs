/*
 * Runs a set of child Content objects as one cooker. Init uses capacity and unlock level to decide
 * which child slots are usable, initializes those into m_Contents, and shows the lock and level
 * backgrounds to match. Frame updates, state flags and input offers fan out to the active
 * children. A touch picks one child and records it in m_CurrentContents, and the later BeginCook,
 * OnTook and click-check calls go through that list. Children report starting and finishing work
 * to StartBGWork and StartBGCookDone, which keep a count so the shared animated background only
 * changes at the first start and the last finish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;

public class ContentGroup : Content
{

    /// <summary>
    /// One GameObject per slot, in slot order; outside the editor, slot i is usable only while i+1
    /// is within the capacity Init works out.
    /// </summary>
    public GameObject[] m_ContentGroups;

    /// <summary>
    /// Setting the flag copies it to every child in m_Contents, which holds only the slots Init
    /// unlocked.
    /// </summary>
    public override bool IsSuperState 
    { 
        get 
        {
            return base.IsSuperState;

        }
        set 
        { 
            base.IsSuperState = value;  
            for(int i = 0; i < m_Contents.Count; ++i)
            {
                m_Contents[i].IsSuperState = value;
            }
        }
    }

    /// <summary>
    /// Same fan-out as IsSuperState: the value set here is pushed to each unlocked child.
    /// </summary>
    public override int InstanceCook 
    { 
        get 
        {
            return base.InstanceCook;
        }
        set
        {
            base.InstanceCook = value;
            for(int i = 0; i < m_Contents.Count; ++i)
            {
                m_Contents[i].InstanceCook = value;
            }
        }
    }

    public GameObject[] m_Backgrounds;

    public GameObject m_BackgroundLock;

    /// <summary>
    /// Indexed by level minus one, like m_Backgrounds; Init keeps the entry for the current level
    /// in m_CurrentBg.
    /// </summary>
    public ContentGroupBackgrounds[] m_BackgroundsWithAnimation;

    // Animtaion start-working counting
    ContentGroupBackgrounds m_CurrentBg;
    /// <summary>
    /// Number of children currently working; StartBGWork and StartBGCookDone keep it between 0 and
    /// m_ContentGroups.Length.
    /// </summary>
    int m_SubContentWorkingCount;

    /// <summary>
    /// Children that Init unlocked and initialized; cleared at the start of each Init and rebuilt.
    /// </summary>
    List<Content> m_Contents = new List<Content>();

    /// <summary>
    /// Children picked by IsTouched. BeginCook, OnTook and the click-check calls read it, and only
    /// ResetAllState empties it.
    /// </summary>
    List<Content> m_CurrentContents = new List<Content>();

    public override bool IsContentGroup 
    {
        get 
        {
            return true;
        }
    }

    public override void Init(StorageMap storageMap, bool isGroupItem = false)
    {
        int level = 1;
        int capcity = 1;
        // In the editor every slot counts as open; the upgrade table below may still replace the
        // value, but the editor never checks it.
        if(LevelManager.IS_EDITOR)
        {
            capcity = m_ContentGroups == null ? 0 : m_ContentGroups.Length;
        }
        if(storageMap != null)
        {
            level = storageMap.GetContentLevel(this.id);
        }

        // check opened and capcity
        var mstore = Singleton<MainDataManager>.Instance;
        UpgradeTableData upgradeData = mstore.GetUpgradeTableData(LevelManager.Instance.GetMap().mapId);
        // The cook upgrade row for this id at the stored level sets how many slots are open;
        // capacity 2 with four slots leaves slots 0 and 1 usable and slots 2 and 3 locked.
        if(upgradeData != null)
        {
            var ld = upgradeData.GetLevelDataByTargetId(id, level, UpgradeType.Cook);
            if(ld != null)
            {
                capcity = ld.capacity;
            }
        }

        // Rebuilt from empty, so a slot that becomes locked drops out of every later fan-out.
        m_Contents.Clear();
        var cooker = LevelManager.Instance.CurrentWorlMap.tableManager.GetCookerByID(this.id);
        // With no cooker row the unlock level is 0, so only capacity can lock slots.
        int unlocklevelId = cooker != null ? cooker.unlocklevelId : 0;
        int curLevelId = LevelManager.m_LevelId;
        Area.RefreshSortedOrder();
        // Starts locked and turns unlocked as soon as any child slot is unlocked below, so the
        // group counts as locked only when every slot is.
        IsLocked = true;
        for(int i = 0; i < m_ContentGroups.Length; ++i)
        {
            GameObject o = m_ContentGroups[i];
            if (o == null) continue;

            // Outside the editor a slot is locked when its index is past capacity or the current
            // level id is below the cooker's unlock level.
            if (!LevelManager.IS_EDITOR && (i + 1 > capcity || curLevelId < unlocklevelId))
            {
                var subContent = o.GetComponent<Content>();
                if(subContent != null)
                {
                    // A locked child with a lock object stays visible, with that object shown and
                    // all its level visuals hidden; a child without one is hidden entirely.
                    if(subContent.locked != null)
                    {
                        o.SetActive(true);

                        subContent.locked.SetActive(true);
                        subContent.IsLocked = true;

                        for (int j = 0; j < subContent.contentLevels.Length; ++j)
                        {
                            subContent.contentLevels[j].SetActive(false);
                        }

                    }
                    else
                    {
                        o.SetActive(false);
                    }

                }

                continue;
            }
                

            var content = o.GetComponent<Content>();
            if(content != null)
            {
                o.SetActive(true);

                // Each unlocked child takes the group's Area, and the group's sort order as
                // groupOrder, before its own Init runs with isGroupItem set.
                content.Area = this.Area;

                if (content.locked != null)
                {
                    content.locked.SetActive(false);
                }
                content.IsLocked = false;
                IsLocked = false;

                content.groupOrder = this.SortedOrder;

                content.Init(storageMap, true);

                m_Contents.Add(content);
            }
        }
            

        if(m_BackgroundLock)
        {
            m_BackgroundLock.SetActive(IsLocked);
        }

        // show current cooker background
        for (int i = 0; i < m_Backgrounds.Length; ++i)
        {
            if (!m_Backgrounds[i]) continue;

            // Only the background for the current level is shown, and none while the group is
            // locked; level 3 shows index 2.
            m_Backgrounds[i].SetActive(i == level - 1 && !IsLocked);
        }

        // An animated background is chosen only for an unlocked group whose level has an entry;
        // otherwise m_CurrentBg keeps its value, which ResetAllState sets to null before calling
        // Init.
        if(!IsLocked && m_BackgroundsWithAnimation.Length != 0 && level - 1 < m_BackgroundsWithAnimation.Length)
        {
            m_CurrentBg = m_BackgroundsWithAnimation[level - 1];
        }
    }

    public override int SortedOrder 
    { 
        get
        {
            return sortingOrder;
        }
        set
        {
            // The SortingGroup order is shifted by the same difference rather than overwritten, so
            // its offset over sortingOrder is kept: sortingOrder 10 with group 15, then setting 12
            // gives group 17.
            var diff = value - this.sortingOrder;
            this.sortingOrder = value;

            var sortingGroup = this.GetComponent<UnityEngine.Rendering.SortingGroup>();
            sortingGroup.sortingOrder += diff;
        }
    }

    public override void Execute(float dt)
    {
        for(int i = 0; i < m_Contents.Count; ++i)
        {
            m_Contents[i].Execute(dt);
        }
    }

    public override bool BeginCook(Waiter executer)
    {
        bool hadCooked = false;
        // Cooks only through a child that IsTouched recorded; with none recorded, false is
        // returned.
        if (m_CurrentContents != null && m_CurrentContents.Count > 0)
        {
            // The child that Dequeue yields from m_CurrentContents is the one asked to cook.
            Content wanted = m_CurrentContents.Dequeue();
            hadCooked = wanted.BeginCook(executer);
        }
        return hadCooked;
    }

    /// <summary>
    /// Passes the incoming inputs through each sub-content, taking off what each one used, and
    /// stops once none are left. useCount ends as the total used by all children.
    /// </summary>
    public override void StartFromMethod(int methodId, int inputId, int inputCount, List<Content> nextContents, out int useCount)
    {
        useCount = 0;
        if(m_Contents != null)
        {
            for(int i = 0; i < m_Contents.Count; ++i)
            {
                int used;
                // Each child is offered only what earlier children left: with 3 inputs and the
                // first child using 1, the second is offered 2. nextContents is passed through
                // unchanged.
                m_Contents[i].StartFromMethod(methodId, inputId, inputCount, nextContents, out used);
                if(used > 0) { inputCount -= used; useCount += used; }
                if(inputCount <= 0) break;
            }
        }
    }

    public override bool IsTouched(Vector3 position)
    {
        // Outside the editor, the first child whose own area is hit wins. Otherwise, if the point
        // lies inside the group collider, the next passes choose a child that was not picked
        // before.
        if(!LevelManager.IS_EDITOR)
        {
            for(int i = 0; i < m_Contents.Count; ++i)
            {
                if(m_Contents[i].IsTouched(position))
                {
                    m_CurrentContents.Add(m_Contents[i]);
                    return true;
                }
            }
            // The three passes prefer a done child over a burned one, and a burned one over one
            // that can start; each match is recorded for the calls that follow.
            if(this.collider2d != null && this.collider2d.OverlapPoint(position))
            {
                for(int i = 0; i < m_Contents.Count; ++i)
                {
                    if(m_CurrentContents.Contains(m_Contents[i])) continue;
                    if(m_Contents[i].IsCookingDone())
                    {
                        m_CurrentContents.Add(m_Contents[i]);
                        return true;
                    }
                }
                for(int i = 0; i < m_Contents.Count; ++i)
                {
                    if(m_CurrentContents.Contains(m_Contents[i])) continue;
                    if(m_Contents[i].IsBurned())
                    {
                        m_CurrentContents.Add(m_Contents[i]);
                        return true;
                    }
                }
                for(int i = 0; i < m_Contents.Count; ++i)
                {
                    if(m_CurrentContents.Contains(m_Contents[i])) continue;
                    if(m_Contents[i].CanStart())
                    {
                        m_CurrentContents.Add(m_Contents[i]);
                        return true;
                    }
                }
            }
        }
        else if(this.collider2d != null)
        {
            // In the editor the group only reports whether its own collider holds the point and
            // records no child.
            return this.collider2d.OverlapPoint(position);
        }
        return false;
    }

    public override void OnTook()
    {
        // Every child recorded since the last reset is told it was taken, not only the latest one.
        for(int i = 0; i < m_CurrentContents.Count; ++i)
        {
            m_CurrentContents[i].OnTook();
        }
    }

    public override Content GetUnlockedContent()
    {
        // Init adds only unlocked children, so this returns the first entry of m_Contents, or null
        // when the list is empty.
        for(int i = 0; i < m_Contents.Count; ++i)
        {
            if(!m_Contents[i].IsLocked)
            {
                return m_Contents[i];
            }
        }
        return null;
    }

    public override List<Content> GetAllUnlockedContents()
    {
        List<Content> contents = new List<Content>();
        for(int i = 0; i < m_Contents.Count; ++i)
        {
            if(!m_Contents[i].IsLocked)
            {
                contents.Add(m_Contents[i]);
            }
        }
        return contents;
    }

    public override bool HaveMethods(int methodId)
    {
        // Answers for the group: true as soon as one unlocked child supports the method.
        for(int i = 0; i < m_Contents.Count; ++i)
        {
            if(m_Contents[i].IsLocked == false && m_Contents[i].HaveMethods(methodId) == true)
            {
                return true;
            }
        }
        return false;
    }
		
    public override void SetClickCheck(Content content)
    {
        if(m_CurrentContents.Count > 0)
        {
            // Forwards to the child that StackPeek returns from m_CurrentContents.
            m_CurrentContents.StackPeek().SetClickCheck(m_CurrentContents.StackPeek());
        }
    }
    public override void OnTouched()
    {
        if(m_CurrentContents.Count > 0)
        {
            m_CurrentContents.StackPeek().OnTouched();
        }
    }

    public override void RemoveClickCheck()
    {
        if(m_CurrentContents.Count > 0)
        {
            // Forwards to the child that QueuePeek returns from m_CurrentContents.
            m_CurrentContents.QueuePeek().RemoveClickCheck();
        }
    }

    /// <summary>
    /// Always true for the group; the overload taking a method id asks the children.
    /// </summary>
    public override bool HaveMethods()
    {
        return true;
    }

    public override void ResetAllState(StorageMap mapData)
    {
        // The working count is zeroed so the background logic starts again with no child working.
        m_SubContentWorkingCount = 0;
        for(int i = 0; i < m_Contents.Count; ++i)
        {
            Content content = m_Contents[i];
            // Only unlocked children had Init run. Their method is reset, and it stays attached
            // only if it auto-starts; otherwise currentMethod is dropped.
            if(content.IsLocked == false)
            {
                if(content.currentMethod != null)
                {
                    content.currentMethod.Reset();
                    if(!content.currentMethod.IsAutoStart())
                    {
                        content.currentMethod = null;
                    }
                }
                content.RemoveClickCheck();
                content.HideFoodsNumber();
            }
        }
        // The chosen children and m_CurrentBg are cleared before Init, because Init only sets the
        // background when the level has one.
        m_CurrentContents.Clear();
        m_CurrentBg = null;
        Init(mapData);
    }

    public void StartBGWork()
    {
        // Each call counts one more working child, capped at the slot count. The background is
        // told on every call, and ContentGroupBackgrounds ignores repeats while it is already
        // working.
        m_SubContentWorkingCount++;
        m_SubContentWorkingCount = Mathf.Min(m_SubContentWorkingCount, m_ContentGroups.Length);

        if (m_CurrentBg != null)
        {
            m_CurrentBg.StartWork();
        }
    }

    public void StartBGCookDone()
    {
        // The background turns to done only when the last working child finishes: two starts give
        // 2, the first finish gives 1 and no change, and the second gives 0 and the done state.
        m_SubContentWorkingCount--;
        m_SubContentWorkingCount = Mathf.Max(0, m_SubContentWorkingCount);

        if (m_SubContentWorkingCount == 0 && m_CurrentBg != null)
        {
            m_CurrentBg.StartCookDone();
        }
    }

    public void ResetBG()
    {
        // The background goes back to idle only when no child is still working.
        if (m_SubContentWorkingCount == 0 && m_CurrentBg != null)
        {
            m_CurrentBg.Reset();
        }
    }

}
