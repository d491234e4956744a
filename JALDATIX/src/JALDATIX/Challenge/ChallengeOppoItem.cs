/*
 * Opponent variant of the player item. Init restores the opponent's stored name or draws a random
 * one, dresses the avatar from a stored or weighted-random costume, and when the name was new it
 * hides the avatar and flicks through random names for a few seconds. At the end of that roll the
 * final name and costume id sit in the challenge storage and RandomNameCallback tells the
 * controller the reveal is over.
 */
using System;
using JALDATIX.Framework;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Challenge
{
   public class ChallengeOppoItem : ChallengePlayerItem
   {
      public Image maskImage;

      /// <summary>
      /// Longest name accepted; longer draws are rejected and drawn again.
      /// </summary>
      private readonly int MaxNameLength = 14;
      private StorageChallenge _storage;
      private bool _needRandomName;
      public Action RandomNameCallback;
      private Timer _randomNameTimer;
      private int _randomNameCnt;

      /// <summary>
      /// Does nothing when the challenge activity is absent. InitName must run before base.Init,
      /// because base.Init writes _name to the label through UpdateUi.
      /// </summary>
      public override void Init(int progress, int target, GameObject avatarObj, ChallengeController ctrl)
      {
         var sea = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Challenge);
         if (sea !=  null)
         {
            _storage = SingletonPersistent<StorageManager>.Instance.GetStorage()
               .activity.challenge;
            InitName();
            base.Init(progress, target, avatarObj, ctrl);
            if (_needRandomName)
            {
               avatar.gameObject.SetActive(false);
               AnimRandomName();
            }
         }
      }

      private void InitName()
      {
         // A stored name is reused only when the challenge has begun; otherwise a fresh name is
         // drawn and the roll animation is requested.
         if (_storage.beginTime > 0 && !string.IsNullOrEmpty(_storage.oName))
         {
            _name = _storage.oName;
            return;
         }

         _needRandomName = true;
         do
         {
            _name = Singleton<PlayerNameManager>.Instance.RandomName();
         } while (_name.Length > MaxNameLength);
      }

      protected override void InitAvatarObj()
      {
         _avatarObj.transform.SetParent(transform);
         // The -1 x scale mirrors the avatar horizontally.
         _avatarObj.transform.localScale = new Vector3(-1, 1, 1);
         _avatarObj.transform.localPosition = new Vector3(-38.55f, -255.2f, 0);
         _avatarObj.transform.SetSiblingIndex(transform.childCount - 2);// maskImage后面一个对象
         _avatarObj.SetActive(true);
         avatar = _avatarObj.GetComponent<AvatarGraphicLite>();
      }

      /// <summary>
      /// Uses the stored costume id when one is set; otherwise picks a faker avatar with
      /// probability proportional to its rank and stores its id, so later openings show the same
      /// costume. For ranks 2, 3 and 5 the running totals are 2, 5 and 10, Random.Range gives 0 to
      /// 9, and a roll of 4 selects the second entry. If the list is empty or all ranks are zero no
      /// entry is chosen, and DoAvatar gets an empty name and a null sprite list.
      /// </summary>
      protected override void InitAvatar()
      {
         base.InitAvatar();
         string oppoAvatarName = "";
         System.Collections.Generic.List<SlotSpriteData> oppoSpriteList = null;
         //离线挑战赛对手

         if (_storage.oClothesId > 0)
         {
            TableFakerAvatar temp = TableManager.GetFakerAvatarByID(_storage.oClothesId);
            oppoAvatarName = temp.assetName;
            oppoSpriteList = temp.slotSprites;
         }
         else
         {
            var fakerAvatarList = TableManager.GetFakerAvatarList();
            int totalRankVal = 0;
            var rankList = new System.Collections.Generic.List<int>();
            for (int i = 0; i < fakerAvatarList.Count; i++)
            {
               totalRankVal += fakerAvatarList[i].rank;
               rankList.Add(totalRankVal);
            }
            int randomVal = UnityEngine.Random.Range(0, totalRankVal);
            for (int i = 0; i < rankList.Count; i++)
            {
               if (randomVal < rankList[i])
               {
                  oppoAvatarName = fakerAvatarList[i].assetName;
                  oppoSpriteList = fakerAvatarList[i].slotSprites;
                  _storage.oClothesId = fakerAvatarList[i].id;
                  break;
               }
            }
         }

         avatar.DoAvatar(oppoAvatarName, oppoSpriteList);
      }

      protected override void UpdateUi()
      {
         base.UpdateUi();
      }

      /// <summary>
      /// Blocks touches and shows the mask while the name label flicks; the first draw happens at
      /// once and the counter is reset to 1 so the timer ticks count from there.
      /// </summary>
      private void AnimRandomName()
      {
         UIRoot.Instance.SetTouchBlock(true);
         maskImage.gameObject.SetActive(true);

         RandomName();
         _randomNameCnt = 1;
         _randomNameTimer = Timer.Start(0.1f, RandomName, true);
      }

      private void RandomName()
      {
         // The loop repeats until a name fits MaxNameLength, and is skipped once the label is
         // destroyed.
         while (nameText)
         {
            var name = Singleton<PlayerNameManager>.Instance.RandomName();
            if (name.Length <= MaxNameLength)
            {
               nameText.text = name;
               break;
            }
         }

         // The repeating 0.1 s timer raises the counter from 2 to 33, so the reveal comes after 32
         // ticks, about 3.2 s. At the reveal the touch block and mask go away, the real name
         // replaces the random one, the avatar reappears with the label's "show" trigger, and the
         // name is saved.
         _randomNameCnt++;
         if (_randomNameCnt == 33 && nameText && maskImage && avatar)
         {
            UIRoot.Instance.SetTouchBlock(false);

            maskImage.gameObject.SetActive(false);
            nameText.text = _name;
            _randomNameTimer.Stop();

            avatar.gameObject.SetActive(true);
            nameText.transform.parent.GetComponent<Animator>().SetTrigger("show");

            _storage.oName = _name;

            if (RandomNameCallback != null)
               RandomNameCallback();
         }
      }
   }
}
