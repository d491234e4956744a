/*
 * Shows one reward entry in a looping scroll list. Init stores the prop and the parent. It then
 * fills the icon and count text once the common atlas has loaded. Animation is driven by the
 * Animator integer "state": 1 means appear and plays a sound, and 2 means normal. State 2 is set
 * in LateUpdate after ShowNormal raises a flag. The move callbacks report to the parent, and the
 * end report waits 0.1 s in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIShowBoxRewardsItem : LoopScrollViewExtern.LoopScrollItem
{
    public Image IconImage;
    public Text CountText;
    public Transform SubTransfrom;
    public Animator m_Animator;

    private Props m_Prop;
    private UIShowBoxRewards m_Parent;
    private bool m_ShowNormal;
    
    /// <summary>
    /// When playedShowAnimation is true, the entry goes straight to the normal state and everything
    /// under SubTransfrom is destroyed, so the appear animation is skipped.
    /// </summary>
    public void Init(Props prop, UIShowBoxRewards parent, bool playedShowAnimation = false)
    {
        m_Prop = prop;
        m_Parent = parent;
        
        SetImage();

        if (playedShowAnimation)
        {
            ShowNormal();
            GameObjectVisitor.RemoveAllChildrenImmediate(SubTransfrom.gameObject);
        }
    }

    public void ShowAppear()
    {
        m_Animator.SetInteger("state", 1);
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_CardAppear);
    }

    public void ShowNormal()
    {
        m_ShowNormal = true;
    }

    /// <summary>
    /// State 2 is applied here rather than in ShowNormal, so it waits for the frame's late update.
    /// The flag is cleared, so each ShowNormal call sets the state once.
    /// </summary>
    void LateUpdate()
    {
        if (m_ShowNormal)
        {
            m_ShowNormal = false;
            m_Animator.SetInteger("state", 2);
        }
    }
    
    void SetImage()
    {
        ResourceManager.LoadCommonAtlas(atlas =>
        {
            // The icon name comes from the table row for the prop's id. With no row, the sprite is
            // left as it was, but the count text is still set.
            var prop = TableManager.GetPropsByID(m_Prop.id);
            if (prop != null)
            {
                IconImage.sprite = atlas.GetSprite(prop.icon);
            }
            CountText.text = GameUtils.GetPropsCountShowStyle(m_Prop.id,m_Prop.amount);
        });
    }

    public void OnBeginMove()
    {
        m_Parent.ShowBeginMove();
    }

    public void OnMoveEnd()
    {
        StartCoroutine(DelayMoveEnd());
    }

    public void StartFly(Vector3 From, Vector3 End)
    {
        transform.position = From;

        // Position is set to From first so the 0.14 s tween starts there.
        iTween.MoveTo(gameObject, iTween.Hash( "position", End, "time", 0.14f));
    }
    
    IEnumerator DelayMoveEnd()
    {
        yield return new WaitForSeconds(0.1f);
        m_Parent.ShowBoxAppearEnd();
    }
}
