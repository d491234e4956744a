/*
 * Reward tooltip for the challenge window: Init builds one PropsItem per reward from a template
 * under the template's parent and sets the tip text, and Show and Hide fire the Animator's "show"
 * and "hide" triggers.
 */
using JALDATIX.Framework;
using JALDATIX.Delivery;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Challenge
{
   public class ChallengeRewardTip : MonoBehaviour
   {
      public GameObject itemPrefab;
      public Text tipText;
      private System.Collections.Generic.List<PropsItem> items;
      private bool _inited;

      public void Init(int rewardId)
      {
         var rewardData = TableManager.GetRewardByID(rewardId);
         // An unknown reward id creates no items, but the tip text is still set.
         if (rewardData != null)
         {
            items = new System.Collections.Generic.List<PropsItem>(3);
            foreach (RewardProps reward in rewardData.rewards)
            {
               var propsItem = GenItem();
               propsItem.transform.SetParent(itemPrefab.transform.parent);
               propsItem.transform.localScale = Vector3.one;
               propsItem.gameObject.SetActive(true);

               propsItem.Init(reward.id, reward.min);
               items.Add(propsItem);
            }
         }

         tipText.text =
            Singleton<LanguageManager>.Instance.GetStringByKey(
               EnumTextKey.UI_challenge_tips);
      }

      private PropsItem GenItem()
      {
         return (Instantiate(itemPrefab)).GetComponent<PropsItem>();
      }

      /// <summary>
      /// Requires an Animator on the same object; ChallengeController calls this only while the
      /// challenge is unresolved.
      /// </summary>
      public void Show()
      {
         GetComponent<Animator>().SetTrigger("show");
      }

      public void Hide()
      {
         GetComponent<Animator>().SetTrigger("hide");
      }
   }
}
