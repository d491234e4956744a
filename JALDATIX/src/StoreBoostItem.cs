/*
 * Shows one row of the props store list, with up to two StoreBoostSubItem slots filled from
 * consecutive shop entries, and drives the row's Animator through show and reset triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class StoreBoostItem : SuperScrollView.LoopListViewItem2
{
    public StoreBoostSubItem SubTopItems;
    public StoreBoostSubItem SubBottomItems;
    public SpriteAtlas m_IconAtlas;
    public Animator Animator;

    public void Refresh(List<TablePropsShop> props, StoreController storeController)
    {
        // props must hold at least one entry; any count other than two leaves the bottom slot
        // hidden.
        SubTopItems.Refresh(props[0], storeController, this);
        if (props.Count == 2)
        {
            SubBottomItems.gameObject.SetActive(true);
            SubBottomItems.Refresh(props[1], storeController, this);
        }
        else
        {
            // The bottom slot is hidden here and reactivated above when a recycled row is later
            // given two entries.
            SubBottomItems.gameObject.SetActive(false);
        }
    }

    public void PlayAnimation(bool play)
    {
        if (Animator)
        {
            if (play)
            {
                Animator.SetTrigger("show");
            }
            else
            {
                // The pending show trigger is cleared first so it cannot fire after the reset.
                Animator.ResetTrigger("show");
                Animator.SetTrigger("reset");
            }
        }
    }
}
