/*
 * Plays a dialogue sequence of TableStory entries, each with a speaking character on the left or
 * right. Play stores the list and loads one avatar per distinct role, one after another. Only then
 * does it show the first entry, so every role is in graphics before PlayNext looks it up. Each
 * PlayNext shows the next entry on its side and hides the other dialog. It ignores calls that come
 * within m_Interval seconds of the last step. An empty list or OnSkip calls onPlayEnded.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class StoryController : UITopWindow
{
    /// <summary>
    /// Minimum seconds between two steps; Update adds the frame time to time for this check.
    /// </summary>
    public float m_Interval = 0.9f;

    public Transform m_GuiderRootLeft;
    public Transform m_GuiderRootRight;

    public StoryDialog m_DialogLeft;
    public StoryDialog m_DialogRight;

    public Action onPlayEnded;

    private Dictionary<string, StoryGraphic> graphics = new Dictionary<string, StoryGraphic>();

    private StoryGraphic m_SkeletonLeft;
    private StoryGraphic m_SkeletonRight;
    private List<TableStory> storyList;
    private float time;
    private int position;

    private void Start()
    {

    }


    private void Update()
    {
        time += Time.deltaTime;
    }

    private void LoadAvatar()
    {
        List<string> list = new List<string>();

        for (int i = 0; i < storyList.Count; i++)
        {
            // Duplicate roles are dropped, so each role loads once and one graphic serves that
            // role on both sides.
            if (!list.Contains(storyList[i].role))
                list.Add(storyList[i].role);
        }

        graphics.Clear();

        LoadCycle(list);
    }

    private void LoadCycle(List<string> assetList)
    {
        if (assetList.Count == 0)
        {
            PlayNext();
            return;
        }

        // Takes one name off the list; the load callback then recurses until the list is empty.
        string avatar = assetList.Pop();

        // The asset path repeats the role name as both folder and file.
        ResourceManager.LoadStoryAvatar(string.Format("{0}/{1}", avatar, avatar), (obj) =>
        {
            if (obj != null)
            {
                // If this window's GameObject is gone when a load finishes, the loaded object is
                // destroyed and the chain stops.
                if (this.gameObject)
                {
                    graphics.Add(avatar, obj.GetComponent<StoryGraphic>());
                    LoadCycle(assetList);
                }
                else
                {
                    Destroy(obj);
                }
            }
        });
    }


    public override void Open(object arg = null)
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("open");
        }
    }

    public void Play(List<TableStory> storyList)
    {
        this.storyList = storyList;
        // Starting at m_Interval lets the first PlayNext, called when loading ends, pass the
        // interval check.
        time = m_Interval;
        LoadAvatar();
    }

    public void PlayNext()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // The click sound still plays for ignored calls. With an interval of 0.9, a tap 0.5
        // seconds after the last step returns here.
        if (time < m_Interval) return;
        time = 0;

        if (storyList != null && storyList.Count > 0)
        {
            TableStory head = storyList.Dequeue();
            position = head.position;

            // position 0 speaks from the left; any other value speaks from the right.
            if (head.position == 0)
            {
                m_DialogLeft.PlayStory(head);
                m_DialogRight.Hide();

                if (m_SkeletonLeft != null)
                {
                    // Hides the graphic last shown on this side before the slot takes the new
                    // role's graphic.
                    m_SkeletonLeft.gameObject.SetActive(false);
                }

                m_SkeletonLeft = graphics[head.role];

                if (m_SkeletonLeft != null)
                {
                    // Passing false keeps the graphic's local values relative to the new root.
                    m_SkeletonLeft.transform.SetParent(m_GuiderRootLeft, false);
                    m_SkeletonLeft.transform.Reset();
                    m_SkeletonLeft.gameObject.SetActive(true);
                    m_SkeletonLeft.Play(head);
                }
            }
            else
            {
                m_DialogRight.PlayStory(head);
                m_DialogLeft.Hide();

                if (m_SkeletonRight != null)
                {
                    m_SkeletonRight.gameObject.SetActive(false);
                }

                m_SkeletonRight = graphics[head.role];

                if (m_SkeletonRight != null)
                {
                    m_SkeletonRight.transform.SetParent(m_GuiderRootRight, false);
                    m_SkeletonRight.transform.Reset();
                    m_SkeletonRight.gameObject.SetActive(true);
                    m_SkeletonRight.Play(head);
                }
            }
        }
        else
        {
            // Reached once every entry has been shown.
            OnFinished();
        }
    }

    private void OnFinished()
    {
        if (onPlayEnded != null)
        {
            onPlayEnded();
        }
    }

    public void OnSkip()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        OnFinished();
    }

    void SetSkeletonLeftActive(bool isAcvive)
    {
        if (m_SkeletonLeft != null)
        {
            m_SkeletonLeft.gameObject.SetActive(isAcvive);
        }
    }

    void SetSkeletonRightActive(bool isAcvive)
    {
        if (m_SkeletonRight != null)
        {
            m_SkeletonRight.gameObject.SetActive(isAcvive);
        }
    }


}
