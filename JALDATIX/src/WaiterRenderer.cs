/*
 * Draws the waiter with a Spine skeleton that switches between side, front and back views and
 * keeps carried food on matching hand attachments. Walking picks the view from the direction. The
 * view value indexes the left and right hand arrays, so a view change calls Exchange from the old
 * hand attachment to the new one. The carried plate count is sent to the animator's "plates"
 * parameter as 0, 0.5 or 1, and the hands are layered one step above the body.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using static Constants;

public enum SpineAnimType
{
    /// <summary>
    /// These values double as indices into the hand arrays, matching the header order.
    /// </summary>
    Side = 0x0,
    Positive = 0x1,
    Back = 0x2,

    /// <summary>
    /// A starting value that matches no view, so the first ChangeAnimType call always runs.
    /// </summary>
    Invalid = 0xFF
}

public class WaiterEventListener : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}

public class WaiterRenderer : RoleRenderer
{
    [Header("Side,Positive,Back")]
    public HandAttachment[] m_LeftHands;
    public HandAttachment[] m_RightHands;
    public GameObject m_EffectObject;

    private SpineAnimType animType = SpineAnimType.Invalid;
    List<Renderer> renderers = new List<Renderer>();

    private HandAttachment leftHand;
    private HandAttachment rightHand;

    private float plates = 0;

    void Start()
    {
        // Setting the side view here assigns leftHand and rightHand, which UpdateHands depends on.
        ChangeAnimType(SpineAnimType.Side);
        renderers.AddRange(skeleton.GetComponentsInChildren<MeshRenderer>());
        // Reapplies the stored order now that the renderers have been collected.
        SortedOrder = m_SortedOrder;
        if (skeleton != null)
            skeleton.Update();
    }
    public override int SortedOrder
    {
        set
        {
            base.SortedOrder = value;
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].sortingOrder = value;
            }
            for (int i = 0; i < m_LeftHands.Length; i++)
            {
                // Hands are drawn one step above the body's renderers.
                m_LeftHands[i].SortedOrder = value + 1;
            }
            for (int i = 0; i < m_RightHands.Length; i++)
            {
                m_RightHands[i].SortedOrder = value + 1;
            }
        }
    }
    [ContextMenu("WalkLeft")]
    void WalkLeft()
    {
        Walk(MapDirection.Left);
    }

    [ContextMenu("WalkRight")]
    void WalkRight()
    {
        Walk(MapDirection.Right);
    }

    [ContextMenu("WalkDown")]
    void WalkDown()
    {
        Walk(MapDirection.Down);
    }

    [ContextMenu("WalkUp")]
    void WalkUp()
    {
        Walk(MapDirection.Up);
    }

    public override void Walk(MapDirection direct)
    {
        switch (direct)
        {
            case MapDirection.Left:
            case MapDirection.Right:
                ChangeAnimType(SpineAnimType.Side);
                // Left and right share the side view, which is mirrored when walking left.
                var isLeft = direct == MapDirection.Left;
                skeleton.skeleton.FlipX = isLeft;
                break;
            case MapDirection.Down:
                ChangeAnimType(SpineAnimType.Positive);
                break;
            case MapDirection.Up:
                ChangeAnimType(SpineAnimType.Back);
                break;
        }
        base.Walk(direct);
    }

    [ContextMenu("Stand")]
    public override void Stand()
    {
        ChangeAnimType(SpineAnimType.Side);
        base.Stand();
    }

    public override void Celebrate(bool isVictory)
    {
        if (isVictory)
        {
            // The integer range 0 to 2 is scaled to 0, 0.5 or 1 for the "vanim" blend parameter.
            var vanim = Random.Range(0, 3);
            SetAnimatorFloat("vanim", vanim * 0.5f);
        }
        base.Celebrate(isVictory);
    }

    [ContextMenu("TakeNoPlate")]
    public void TakeNoPlate()
    {
        UpdatePlates(0);
    }

    [ContextMenu("TakeOnePlate")]
    public void TakeOnePlate()
    {
        UpdatePlates(1);
    }

    [ContextMenu("TakeTwoPlate")]
    public void TakeTwoPlate()
    {
        UpdatePlates(2);
    }

    public void UpdatePlates(int num)
    {
        // Counts above 2 are clamped to 2.
        if (num > 2) num = 2;
        // animator value = 0, 0.5, 1
        plates = num * 0.5f;
        SetAnimatorFloat("plates", plates);
    }

    void ChangeAnimType(SpineAnimType sat)
    {
        if (sat == animType)
            return;

        animType = sat;

        var tempLeftHand = leftHand;        
        // The index is clamped to the last element, so a shorter array reuses its final hand for
        // the later views.
        leftHand = m_LeftHands[Mathf.Min((int)animType, m_LeftHands.Length-1)];
        // Exchange runs only when a previous hand exists and differs from the new one.
        if (tempLeftHand != null && tempLeftHand != leftHand)
        {
            tempLeftHand.Exchange(leftHand);
        }

        var tempRightHand = rightHand;        
        rightHand = m_RightHands[Mathf.Min((int)animType, m_RightHands.Length - 1)];
        if (tempRightHand != null && tempRightHand != rightHand)
        {
            tempRightHand.Exchange(rightHand);
        }

        // The plates value is re-sent after the view change.
        if (animator != null)
        {
            SetAnimatorFloat("plates", plates);
        }
    }

    public override void UpdateHands(GameObject left, GameObject right)
    {
        leftHand.Attachment = left;
        rightHand.Attachment = right;

        // For example, a left object with no right object gives 1, which becomes a plates value of
        // 0.5.
        int num = left == null ? 0 : (right == null ? 1 : 2);
        UpdatePlates(num);
    }
}
