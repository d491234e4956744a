/*
 * Drives the reward box animator by writing an integer "state" parameter, and forwards the
 * clip-end animation events back to DeliveryGetRewardCtr. Init must be called before any of the
 * event methods fire, because they all call into _ctrl.
 */
namespace JALDATIX.Delivery
{
    using DG.Tweening;
    using UnityEngine;

    public class DeliveryRewardBoxCtr : MonoBehaviour
    {
        /// <summary>
        /// The values written to the animator's "state" integer for each step.
        /// </summary>
        private class AnimState
        {
            public static readonly int ShowBox = 1;
            public static readonly int OpenBox = 3;
            public static readonly int ShowReward = 5;
        }

        public Animator animator;
        
        private DeliveryGetRewardCtr _ctrl;

        public void Init(DeliveryGetRewardCtr ctrl)
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            
            _ctrl = ctrl;
        }

        public void ShowBox()
        {
            animator.SetInteger("state", AnimState.ShowBox);
        }

        public void ShowBoxOver()
        {
            _ctrl.AnimShowBoxOver();
        }

        public void OpenBox()
        {
            animator.SetInteger("state", AnimState.OpenBox);
            // Also plays box_open directly so the clip starts at once.
            animator.Play("box_open");
        }

        public void OpenBoxOver()
        {
            _ctrl.AnimOpenBoxOver();
        }

        public void ShowReward()
        {
            animator.SetInteger("state", AnimState.ShowReward);
        }

        public void ShowRewardOver()
        {
            _ctrl.AnimShowRewardOver();
        }

        public void HideReward()
        {
        }
    }
}
