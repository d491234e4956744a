/*
 * Pop-up that shows randomly picked fake avatars one after another for the player to like or
 * dislike. After a short delay it loads an AvatarGraphicLite. It then cycles through shared state
 * objects: Loading picks and dresses an avatar, Showing takes like or dislike, Liking waits for
 * that animation, and Photo waits for its own animation before Loading runs again. Effect animator
 * states and animation-end callbacks of types 1 to 4 drive the moves between states. Each pick is
 * weighted by the fake avatar's rank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DressupLikeController : UISubPopWindow
{

    public Animator m_AnimatorEffect;
    public Text m_TextName;
    public GameObject m_Liked;
    public Transform m_GraphicRoot;

    public float m_DelayDuration = 0.4f;

    AvatarGraphicLite m_Avatar;

    public int FackAvatarId
    {
        get;
        set;
    }

    /// <summary>
    /// Running total of ranks; weights holds the cumulative totals in table order for the pick in
    /// MoveNext.
    /// </summary>
    int weightCount;

    List<int> weights = new List<int>();

    List<TableFakerAvatar> avatarList;

    protected override void OnOpened(object arg)
    {
        avatarList = TableManager.GetFakerAvatarList();
        // Example: ranks 3, 1 and 2 give weights 3, 4 and 6 and a weightCount of 6.
        for (int i = 0; i < avatarList.Count; i++)
        {
            weightCount += avatarList[i].rank;
            weights.Add(weightCount);
        }
        m_TextName.text = "";
        // Effect state 2, which Photo also sets, plays while the graphic loads.
        SetEffectAnimator(2);
        StartCoroutine(DelayLoadGraphic());
    }

    protected override void OnBtnClose()
    {
        // The state is dropped without OnExit, so animation-end callbacks that come after closing
        // match no state and change nothing.
        m_State = null;
        base.OnBtnClose();
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_NEIGHBOR_CLOSE, "", "", "");
    }

    private DressupLikeState m_State;

    /// <summary>
    /// The old state's OnExit runs before the switch and the new state's OnEnter after it. States
    /// hold no per-window data, so the owner is passed to each call.
    /// </summary>
    public void ChangeState(DressupLikeState state)
    {
        if (m_State != null)
        {
            m_State.OnExit(this);
        }
        m_State = state;
        if(m_State != null)
        {
            m_State.OnEnter(this);
        }
    }


    public void OnLike()
    {
        if (m_State != null)
        {
            m_State.OnLike(this);
        }
    }

    public void OnDislike()
    {
        if (m_State != null)
        {
            m_State.OnDislike(this);
        }
    }

    public void OnAnimationEnded(int type)
    {
        // Each animation type moves on only from the state that started it; in any other state the
        // callback is ignored.
        if (type == 1)// like
        {
            if (m_State == DressupLikeStateLiking.Instance)
            {
                ChangeState(DressupLikeStatePhoto.Instance);
            }
        }
        else if (type == 2)
        {
            // Type 2 ends the photo animation and returns to Loading for the next avatar.
            if (m_State == DressupLikeStatePhoto.Instance)
            {
                ChangeState(DressupLikeStateLoading.Instance);
            }
        }
        if (type == 3)// dislike
        {
            if (m_State == DressupLikeStateLiking.Instance)
            {
                ChangeState(DressupLikeStatePhoto.Instance);
            }
        }
        if (type == 4)//show
        {
            if (m_State == DressupLikeStateLoading.Instance)
            {
                ChangeState(DressupLikeStateShowing.Instance);
            }
        }
    }

    IEnumerator DelayLoadGraphic()
    {
        // The close button stays disabled through the delay and the load, and it is enabled again
        // only if the window is still open.
        if (BtnClose != null)
        {
            BtnClose.interactable = false;
        }
        yield return new WaitForSeconds(m_DelayDuration);
        ResourceManager.LoadAvatarGraphicLite(obj =>
        {
            // If the window was closed or destroyed in the meantime, the loaded object is
            // destroyed instead of being parented.
            if (this != null && gameObject && !m_IsClose)
            {
                // With a null result the state stays null, so like and dislike do nothing.
                if (obj != null)
                {
                    obj.transform.SetParent(m_GraphicRoot);
                    obj.transform.Reset();
                    m_Avatar = obj.GetComponent<AvatarGraphicLite>();
                    ChangeState(DressupLikeStateLoading.Instance);
                }
                if (BtnClose != null)
                {
                    BtnClose.interactable = true;
                }
            }
            else
            {
                if (obj != null)
                {
                    Object.Destroy(obj);
                }
            }
        });
    }

    public void MoveNext()
    {
        // Does nothing until the graphic has loaded.
        if (m_Avatar == null)
        {
            return;
        }
        m_TextName.text = Singleton<PlayerNameManager>.Instance.RandomName();
        // The int Range excludes weightCount, and the first cumulative weight above the roll wins.
        // With ranks 3, 1 and 2, rolls 0 to 2 pick the first avatar, 3 the second and 4 to 5 the
        // third. If every rank is zero, nothing is picked.
        int ran = Random.Range(0, weightCount);
        for (int i = 0; i < weights.Count; i++)
        {
            if (ran < weights[i])
            {
                FackAvatarId = avatarList[i].id;
                // OnAvatarDone sets effect state 4 once dressing ends; an animation end of type 4
                // then moves Loading to Showing.
                m_Avatar.DoAvatar(avatarList[i].assetName, avatarList[i].slotSprites, OnAvatarDone);
                break;
            }
        }
    }

    public void SetEffectAnimator(int s)
    {
        if (m_AnimatorEffect != null)
        {
            m_AnimatorEffect.SetInteger("state", s);
        }
    }

    private void OnAvatarDone()
    {
        SetEffectAnimator(4);
    }
}

public class DressupLikeState
{
    public virtual void OnLike(DressupLikeController owner)
    {

    }
    public virtual void OnDislike(DressupLikeController owner)
    {

    }
    public virtual void OnEnter(DressupLikeController owner)
    {

    }
    public virtual void OnExit(DressupLikeController owner)
    {

    }
}

public class DressupLikeStateLoading : DressupLikeState
{
    protected static DressupLikeStateLoading _instance;
    /// <summary>
    /// Created lazily and shared by every controller.
    /// </summary>
    public static DressupLikeStateLoading Instance
    {

        get
        {
            if (_instance == null)
            {
                _instance = new DressupLikeStateLoading();
            }
            return _instance;
        }
    }
    public override void OnEnter(DressupLikeController owner)
    {
        if (owner != null)
        {
            owner.MoveNext();
        }
    }
}

public class DressupLikeStateShowing : DressupLikeState
{
    protected static DressupLikeStateShowing _instance;
    public static DressupLikeStateShowing Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DressupLikeStateShowing();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Like and dislike both move to Liking. They differ only in effect state, 1 or 3, and in the
    /// logged click, which carries the fake avatar id.
    /// </summary>
    public override void OnLike(DressupLikeController owner)
    {
        if (owner != null)
        {
            owner.ChangeState(DressupLikeStateLiking.Instance);
            owner.SetEffectAnimator(1);
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_NEIGHBOR_LIKE, owner.FackAvatarId.ToString(), "", "");
        }
    }
    public override void OnDislike(DressupLikeController owner)
    {
        if (owner != null)
        {
            owner.ChangeState(DressupLikeStateLiking.Instance);
            owner.SetEffectAnimator(3);
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_NEIGHBOR_DISLIKE, owner.FackAvatarId.ToString(), "", "");
        }
    }
}

public class DressupLikeStateLiking : DressupLikeState
{
    protected static DressupLikeStateLiking _instance;
    public static DressupLikeStateLiking Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DressupLikeStateLiking();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Liking does nothing on entry; it waits for the like or dislike animation to end.
    /// </summary>
    public override void OnEnter(DressupLikeController owner)
    {

    }
}

public class DressupLikeStatePhoto : DressupLikeState
{
    protected static DressupLikeStatePhoto _instance;
    public static DressupLikeStatePhoto Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DressupLikeStatePhoto();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Effect state 2 plays the photo animation, and its end of type 2 sends the window back to
    /// Loading.
    /// </summary>
    public override void OnEnter(DressupLikeController owner)
    {
        if (owner != null)
        {
            owner.SetEffectAnimator(2);
        }
    }
}
