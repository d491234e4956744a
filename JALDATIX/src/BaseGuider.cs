/*
 * Runs a tutorial as an ordered list of table steps on a MonoBehaviour. PreLoad opens four guide
 * windows one after another and keeps them. Init then loads the steps for a guide id, unless
 * storage already lists that id, and OnGuideBegan starts at step 0. Each frame Update asks
 * currentRunner whether its step is finished; if so it ends the step, advances m_Step and calls
 * Step. Step clears the overlays, or ends the guide once past the last step. OnGuideEnded records
 * the id once in the stored list and hides every overlay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BaseGuider : MonoBehaviour
{
    public GuideMask GMask { get; set; }
    public GuideDialogController GuideDialog { get; set; }
    public GuideArrowController GuideArrow { get; set; }
    public GuideSkip GSkip { get; set; }

    public int m_GuideId;
    public int m_Step;
    protected List<TableGuideStep> m_GuideSteps = new List<TableGuideStep>();
    protected TableGuide m_Guide;

    protected bool isRunning = false;
    public bool IsRunning { get { return isRunning; } }
    protected BaseGuideStepRunner currentRunner;
    
    /// <summary>
    /// True only when m_Step indexes a loaded step whose triggerType is 1. After the last step
    /// m_Step equals Count, so this returns false instead of throwing.
    /// </summary>
    public bool IsTapContinue()
    {
        if (m_GuideSteps == null || m_Step < 0 || m_Step >= m_GuideSteps.Count)
        {
            return false;
        }
        return (m_GuideSteps[m_Step].triggerType == 1);
    }

    /// <summary>
    /// The finished runner ends its step before the index advances, so Step sees the next index.
    /// The base Step assigns no runner, so nothing advances here until a subclass sets
    /// currentRunner.
    /// </summary>
    protected virtual void Update()
    {
        if (isRunning && currentRunner != null && currentRunner.IsFinished(this))
        {
            currentRunner.OnStepEnded(this);
            m_Step++;
            Step();
        }
    }

    /// <summary>
    /// Returns true only when the id is positive, the table has that guide and storage does not yet
    /// list it. A false return leaves isRunning and the current step untouched. Steps are filtered
    /// by guideId and sorted by ascending id: ids 103, 101, 102 run as 101, 102, 103.
    /// </summary>
    public virtual bool Init(int guideId)
    {
        m_GuideId = guideId;
        if (m_GuideId > 0)
        {
            bool isFinished = SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains(m_GuideId);
            m_Guide = TableManager.GetGuideByID(m_GuideId);
            if (m_Guide != null && !isFinished)
            {
                m_GuideSteps = TableManager.GetGuideStepList().FindAll(item => item.guideId == m_GuideId);
                m_GuideSteps.Sort((x, y) =>
                {
                    if (x.id > y.id)
                    {
                        return 1;
                    }
                    if (x.id < y.id)
                    {
                        return -1;
                    }
                    return 0;
                });
                OnGuideBegan();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// isRunning and m_Step are set before Step so that Update can poll the first runner. The skip
    /// button shows only when the table's canSkip is 1 and the skip window has loaded.
    /// </summary>
    public virtual void OnGuideBegan()
    {
        isRunning = true;
        m_Step = 0;
        TableGuide guide = TableManager.GetGuideByID(m_GuideId);
        if (guide != null && guide.canSkip == 1 && GSkip != null)
        {
            GSkip.Show();
        }
        Step();
    }

    /// <summary>
    /// The isRunning guard turns repeated calls into no-ops, so ending from both the last Step and
    /// a skip adds nothing twice.
    /// </summary>
    public virtual void OnGuideEnded(bool isAbort = false)
    {
        if (!isRunning)
        {
            return;
        }

        isRunning = false;
        // The Contains check keeps each id once. The list is written back through the setter after
        // the add.
        if (m_GuideId > 0 && !SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains(m_GuideId))
        {
            List<int> steps = SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps;
            steps.Add(m_GuideId);
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps = steps;
        }

        currentRunner = null;

        if (GMask != null)
        {
            GMask.Hide();
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
        if (GSkip != null)
        {
            GSkip.Hide();
        }
    }

    /// <summary>
    /// With 3 steps, m_Step 3 ends the guide. Otherwise the mask is reset to a zero center and
    /// radius and the arrow and dialog are hidden, so nothing from the previous step stays on
    /// screen.
    /// </summary>
    protected virtual void Step()
    {
        if (m_Step >= m_GuideSteps.Count)
        {
            OnGuideEnded();
            return;
        }
        if (GMask != null)
        {
            GMask.ChangeTarget(Vector2.zero, 0, false);
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
    }

    /// <summary>
    /// The mask gets the center, radius and transparency flag. The arrow points at the same center
    /// (z 0) only when hasArrow is set and the arrow window loaded.
    /// </summary>
    public virtual void GuidePoint(Vector2 center, int radius, bool hasArrow, bool isTransparent = false)
    {
        if (GMask != null)
        {
            GMask.ChangeTarget(center, radius, isTransparent);
        }
        if (hasArrow && GuideArrow != null)
        {
            Vector3 target = new Vector3(center.x, center.y, 0);
            GuideArrow.GuideTo(target, radius);
        }
    }

    /// <summary>
    /// The mask resolves the RectTransform first, and the arrow then reads the mask's WorldCenter
    /// and TargetRadius. Without a mask the arrow is not shown either.
    /// </summary>
    public virtual void GuidePoint(RectTransform target, bool hasArrow)
    {
        if (GMask != null)
        {
            GMask.ChangeTarget(target);
            if (hasArrow && GuideArrow != null)
            {
                Vector2 center = GMask.WorldCenter;
                Vector3 _target = new Vector3(center.x, center.y, 0);
                GuideArrow.GuideTo(_target, GMask.TargetRadius);
            }
        }
    }

    public virtual bool HasMask()
    {
        return (GMask != null && GMask.gameObject.activeSelf);
    }

    /// <summary>
    /// The callbacks nest, so the mask, dialog, arrow and skip windows load in that order, and each
    /// is hidden as it arrives. onLoaded runs only inside the fourth callback. A window of another
    /// type casts to null, and that field stays null; the other methods check for this before use.
    /// </summary>
    protected virtual void PreLoad(Action onLoaded)
    {
        UIManager.Instance.OpenGuideWindow("Story/Prefabs/GuideMask", (gmask) =>
        {
            GMask = gmask as GuideMask;
            if (GMask != null)
            {
                GMask.Hide();
            }
            UIManager.Instance.OpenGuideWindow("Story/Prefabs/beginner_frame", (obj) =>
            {
                GuideDialog = obj as GuideDialogController;
                if (GuideDialog != null)
                {
                    GuideDialog.Hide();
                }
                UIManager.Instance.OpenGuideWindow("Story/Prefabs/arrow", (arrow) =>
                {
                    GuideArrow = arrow as GuideArrowController;
                    if (GuideArrow != null)
                    {
                        GuideArrow.Hide();
                    }
                    UIManager.Instance.OpenGuideWindow("Story/Prefabs/skip", (skip) =>
                    {
                        GSkip = skip as GuideSkip;
                        if (GSkip != null)
                        {
                            GSkip.Hide();
                        }
                        if (onLoaded != null)
                        {
                            onLoaded();
                        }
                    });
                });
            });
            
        });
    }
}
