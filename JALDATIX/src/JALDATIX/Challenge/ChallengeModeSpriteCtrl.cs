/*
 * Sets an image's sprite to match the current challenge task type when the object starts, then
 * resizes the image to the sprite's native size. Nothing changes if the challenge activity is
 * missing; an unlisted type keeps the current sprite but still resizes.
 */
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Challenge
{
    public class ChallengeModeSpriteCtrl : MonoBehaviour
    {
        public Sprite customerSprite;
        public Sprite coinSprite;
        public Sprite foodSprite;
        public Sprite levelSprite;
        public Image image;

        void Start()
        {
            var challenge = Singleton<ActivityManager>.Instance.GetActivity(
                EnumActivityType.Challenge) as ActivityChallenge;
            if (challenge == null)
                return;

            switch (challenge.CurrTaskType)
            {
                case ActivityTaskType.ServeCustomer:
                    image.sprite = customerSprite;
                    break;
                case ActivityTaskType.GetCoin:
                    image.sprite = coinSprite;
                    break;
                case ActivityTaskType.ServeFood:
                    image.sprite = foodSprite;
                    break;
                case ActivityTaskType.PassLevel:
                    image.sprite = levelSprite;
                    break;
            }
            
            image.SetNativeSize();
        }
    }
}
