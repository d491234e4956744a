/*
 * Drives a chest icon on the world map that opens once enough keys are claimed in a level region.
 * Init reads the map's stored progress and either marks the chest claimed or shows a
 * claimed/needed label, with a finger hint when enough keys are held. Every path through Init ends
 * by calling the given callback. OnClicked either opens a chest popup or writes the chest's id
 * into the map's stage. Appear, Disappear and PlayHit drive the chest animator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class WorldKeyController : WorldIcon
{
    public Text m_keyLabel;
    public Animator m_chestAnimation;
    public float m_DisappearDuration = 0.16f;
    public float m_AppearDuration = 0.5f;

    public Animator fingerAnimator;

    public Transform m_KeyTarget;
    public RectTransform m_GuideTransform;

    TableRounds data;
    /// <summary>
    /// Number of keys counted toward this chest. It is reset on each Init and lowered by one in the
    /// case traced in Init.
    /// </summary>
    int claimedCount;

    /// <summary>
    /// Returns the point at minus the offset's x and y, in the local space of m_KeyTarget, or of
    /// this transform when no key target is set.
    /// </summary>
    public Vector3 GetKeyTargetPosition(Vector3 offset)
    {
        if (m_KeyTarget)
        {
            return m_KeyTarget.TransformPoint(-offset.x, -offset.y, 0);
        }
        return transform.TransformPoint(-offset.x, -offset.y, 0);
    }

    public RectTransform GuideTransform
    {
        get
        {
            return m_GuideTransform;
        }
    }

    public bool IsClaimed
    {
        get;
        set;
    }

    public void Init(TableRounds data, System.Action callback)
    {
        this.claimedCount = 0;

        if (data == null)
        {
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback.Invoke();
            }
            return;
        }

        this.data = data;
        var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(data.mapId);
        // A chest stays hidden while the first level of its region is not open.
        if (!Singleton<MainDataManager>.Instance.IsLevelOpenByKey(data.levelRegion.min))
        {
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback.Invoke();
            }
            return;
        }

        fingerAnimator.gameObject.SetActive(false);
        var sm = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(data.mapId);
        // A stored stage at or past this chest's id means the chest was already claimed. An active
        // chest animates out; an inactive one stays off.
        if (sm.stage >= data.id)
        {
            IsClaimed = true;
            if (gameObject.activeSelf)
            {
                StartCoroutine(EnumDisappear(null));
            }
            else
            {
                gameObject.SetActive(false);
            }

            if (callback != null)
            {
                callback.Invoke();
            }
        }
        else
        {
            IsClaimed = false;
            claimedCount = Singleton<MainDataManager>.Instance.GetClaimedKey(sm, mapData, data);
            var result = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
            // A win in the last non-bonus level inside this region removes that level's opener key
            // from the count. For example, 3 claimed with 3 needed becomes a 2/3 label with no
            // finger.
            if (!Singleton<BackgroundDataManager>.Instance.IsBonusLevel &&
                result != null &&
                result.IsSuccess &&
                data.levelRegion.Contains(result.LevelId))
            {
                var preMap = Singleton<MainDataManager>.Instance.GetMapDataById(result.MapId);
                if (preMap != null)
                {
                    var lvl = preMap.GetTableLevelByStageId(result.LevelId);
                    if (lvl != null && lvl.HasOpenerKey())
                    {
                        claimedCount--;
                    }
                }
            }

            // The finger hint appears only when the count reaches the requirement.
            fingerAnimator.gameObject.SetActive(claimedCount >= data.unlockCount);
            m_keyLabel.text = string.Format("{0}/{1}", claimedCount, data.unlockCount);
            gameObject.SetActive(true);
            if (callback != null)
            {
                callback.Invoke();
            }
        }
    }

    public void OnClicked()
    {
        if (IsClaimed)
            return;

        // With too few keys, the popup receives this chest's data. Otherwise the chest's id is
        // written into the stored map stage, which is only ever raised.
        if (claimedCount < data.unlockCount)
        {
            Singleton<UIManager>.Instance.OpenPopWindow("map/popup/Prefabs/level_chest_ui", null, data);
        }
        else
        {
            var sm = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(data.mapId);
            if (sm.stage >= data.id)
            {
                IsClaimed = true;
            }
            else
            {
                if (sm.stage < data.id)
                    sm.stage = data.id;

                fingerAnimator.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator EnumDisappear(System.Action callback)
    {
        // The hide trigger fires at once, but the object is switched off only after
        // m_DisappearDuration so the animation has time to play. The callback runs before
        // deactivation.
        PlayHideAnimation(m_chestAnimation);
        yield return new WaitForSeconds(m_DisappearDuration);
        if (callback != null)
            callback();
        gameObject.SetActive(false);
    }

    IEnumerator EnumAppear(System.Action callback)
    {
        gameObject.SetActive(true);
        PlayShowAnimation(m_chestAnimation);
        yield return new WaitForSeconds(m_AppearDuration);
        if (callback != null)
            callback();
    }

    public void Appear(System.Action callback)
    {
        StartCoroutine(EnumAppear(callback));
    }

    public void Disappear(System.Action callback)
    {
        StartCoroutine(EnumDisappear(callback));
    }

    public void PlayHit()
    {
        PlayHitAnimation(m_chestAnimation);
    }

    public void _ShowInEditor(int index)
    {
        m_keyLabel.text = index.ToString();
    }

    /// <summary>
    /// Show and hide each reset the opposite trigger, so a pending trigger cannot fire after the
    /// new request.
    /// </summary>
    void PlayShowAnimation(Animator animator)
    {
        if (animator)
        {
            animator.gameObject.SetActive(true);
            animator.ResetTrigger("hide");
            animator.SetTrigger("show");
        }
    }

    void PlayHideAnimation(Animator animator)
    {
        if (animator)
        {
            animator.ResetTrigger("show");
            animator.SetTrigger("hide");
        }
    }

    void PlayHitAnimation(Animator animator)
    {
        if (animator)
        {
            animator.ResetTrigger("hit");
            animator.SetTrigger("hit");
        }
    }
}
