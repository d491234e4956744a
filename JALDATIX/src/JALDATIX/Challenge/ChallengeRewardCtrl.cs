/*
 * Shows the challenge reward chest and its items through an Animator integer "state": normal,
 * open, and one of two fly states chosen by the win flag. Init creates one PropsItem per reward
 * row from a template under the template's parent. ShowGetRewardAnim records the outcome and a
 * callback that FlyOver runs when the fly ends.
 */
using JALDATIX.Delivery;
using UnityEngine;

namespace JALDATIX.Challenge
{
   public class ChallengeRewardCtrl : MonoBehaviour
   {
      /// <summary>
      /// Values written to the Animator's "state" integer parameter.
      /// </summary>
      private readonly int RewardAnimState_Normal = 0;
      private readonly int RewardAnimState_Open = 1;
      private readonly int RewardAnimState_Fly1 = 2;
      private readonly int RewardAnimState_Fly2 = 3;

      public Animator animator;

      private bool _isWin;
      private System.Action _callback;

      public GameObject itemPrefab;
      private System.Collections.Generic.List<PropsItem> items;

      public void Init(int rewardId)
      {
         var rewardData = TableManager.GetRewardByID(rewardId);
         if (rewardData != null)
         {
            items = new System.Collections.Generic.List<PropsItem>(3);
            // Each item shows the reward's minimum amount; the list capacity of 3 is only an
            // initial size, so more rewards still fit.
            foreach (RewardProps reward in rewardData.rewards)
            {
               var propsItem = GenItem();
               propsItem.transform.SetParent(itemPrefab.transform.parent);
               propsItem.transform.localScale = Vector3.one;
               propsItem.transform.ResetPositionZ();
               propsItem.gameObject.SetActive(true);
               propsItem.Init(reward.id, reward.min);
               items.Add(propsItem);
            }
         }
      }

      private PropsItem GenItem()
      {
         return (Instantiate(itemPrefab)).GetComponent<PropsItem>();
      }

      public void ShowNormalAnim()
      {
         animator.SetInteger("state", RewardAnimState_Normal);
      }

      public void ShowGetRewardAnim(bool isWin, System.Action callback)
      {
         _isWin = isWin;
         _callback = callback;
         animator.SetInteger("state", RewardAnimState_Open);
      }

      public void ShowRewardFly()
      {
         if (_isWin)
            animator.SetInteger("state", RewardAnimState_Fly1);
         else
            animator.SetInteger("state", RewardAnimState_Fly2);
      }

      /// <summary>
      /// Does nothing if no callback was stored by ShowGetRewardAnim.
      /// </summary>
      public void FlyOver()
      {
         if (_callback != null)
            _callback();
      }
   }
}
