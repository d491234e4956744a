/*
 * Draws a seated or walking customer by extending the shared role renderer with three things:
 * sorting-order layering that depends on the animation state, patience values sent to the
 * animator, and a touch highlight. Start must run first, because it builds the property block, the
 * renderer list and the collider list that the touch and sorting code read; until then, touches
 * report no hit. A touch begins by tinting every mesh through the shared "_FillPhase" shader
 * property. Ending the touch or resetting the renderer clears it again.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using static Constants;

public class CustomerRenderer : RoleRenderer
{
    public Transform m_OrderHanging;
    public float m_Highlight = 0.25f;
    /// <summary>
    /// Gathered from all children, including inactive ones. A point counts as touched if any one of
    /// them contains it.
    /// </summary>
    protected Collider2D[] m_Colliders;

    List<Renderer> renderers = new List<Renderer>();

    private float patience;

    private int _fillPhaseId = -1;
    private MaterialPropertyBlock block;
    private bool isTouching = false;

    void Start()
    {
        block = new MaterialPropertyBlock();
        _fillPhaseId = Shader.PropertyToID("_FillPhase");
        m_Colliders = GetComponentsInChildren<Collider2D>(true);
        if (m_Colliders == null || m_Colliders.Length == 0)
        {
            Debug.LogError("Error: Customer MUST has a collider.");
        }

        // All Spine mesh renderers start at the Hand offset above the base order; the SortedOrder
        // setter later switches them between Hand and BoundBack.
        renderers.AddRange(skeleton.GetComponentsInChildren<MeshRenderer>());

        // When the idle animation ends, the customer goes back to sitting.
        m_EventListener.onIdleEnded = OnIdleEnded;

        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].sortingOrder = m_SortedOrder + (int)CustomerSortOrder.Hand;
        }
    }

    public override int SortedOrder
    {
        set
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // call after destruction returns before touching any renderer.
            if (this == null)
                return;
            base.SortedOrder = value;
            for (int i = 0; i < renderers.Count; i++)
            {
                CustomerSortOrder sort = CustomerSortOrder.Default;
                // Walking customers use the Hand offset and any other state uses BoundBack. Sit
                // reassigns SortedOrder so that the new state is picked up.
                if (state == RoleAnimState.Walk)
                {
                    sort = CustomerSortOrder.Hand;
                }
                else
                {
                    sort = CustomerSortOrder.BoundBack;
                }
                renderers[i].sortingOrder = value + (int)sort;                
            }            
        }
    }


    public override void Walk(MapDirection direct)
    {
        var isLeft = direct == MapDirection.Left;
        if (skeleton != null && skeleton.skeleton != null)
            skeleton.skeleton.FlipX = isLeft;
        base.Walk(direct);
    }

    public override void Sit()
    {
        base.Sit();
        skeleton.skeleton.FlipX = false;
    }

    public void OnEmotionChanged(PatienceStage stage, bool forceNormal)
    {
        // Maps the stage to the animator's patience value: forced or Normal gives 0.6, VeryUpset
        // 0, Upset 0.3, and any other stage 1.0.
        if (forceNormal || stage == PatienceStage.Normal)
        {
            patience = 0.6f;
        }
        else if (stage == PatienceStage.VeryUpset)
        {
            patience = 0.0f;
        }
        else if (stage == PatienceStage.Upset)
        {
            patience = 0.3f;
        }
        else
        {
            patience = 1.0f;
        }

        // An Idle customer is switched to Sit before the new patience value is sent.
        if (state == RoleAnimState.Idle)
        {
            ChangeAnimState(RoleAnimState.Sit);
        }

        SetAnimatorFloat("patience", patience);
    }

    public override void Reset()
    {
        base.Reset();
        ResetTouchBlock();
    }

    public void StartIdle()
    {
        ChangeAnimState(RoleAnimState.Idle);
    }

    public void OnIdleEnded()
    {
        if (state == RoleAnimState.Idle)
        {
            ChangeAnimState(RoleAnimState.Sit);
        }
    }

    bool IsTouched(Vector3 worldPosition)
    {
        if (m_Colliders != null)
        {   
            for (int i = 0; i < m_Colliders.Length; i++)
            {
                if (m_Colliders[i].OverlapPoint(worldPosition))
                    return true;
            }
        }
        return false;
    }

    public override bool OnTouchBegan(Vector3 worldPosition)
    {
        // The block is null until Start has run, so earlier touches report no hit.
        if (block != null && IsTouched(worldPosition))
        {
            isTouching = true;
            block.SetFloat(_fillPhaseId, m_Highlight);
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].SetPropertyBlock(block);
            }
            return true;
        }
        return false;
    }

    public override bool OnTouchEnded(Vector3 worldPosition, bool alreadyHit)
    {
        ResetTouchBlock();
        // Returns true only for a release inside a collider when no other handler has already
        // claimed the hit. The highlight is cleared either way.
        return !alreadyHit && IsTouched(worldPosition);
    }

    public void ResetTouchBlock()
    {
        // The isTouching flag means an untouched customer never overwrites its renderers' property
        // blocks.
        if (isTouching && block != null)
        {
            isTouching = false;
            block.SetFloat(_fillPhaseId, 0f);
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].SetPropertyBlock(block);
            }
        }
    }
}
