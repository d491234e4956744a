/*
 * Sets an Image to the sprite for the current task type of the configured activity, once at Start.
 * Only WorldChef and Challenge activities supply a task type. A missing activity, any other
 * activity type, or a task type with no matching sprite leaves the sprite unchanged. SetNativeSize
 * runs in every case, so the image is resized to whatever sprite it ends up with.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeSpriteCtrl : MonoBehaviour
{
    public Sprite customerSprite;

    public Sprite coinSprite;

    public Sprite foodSprite;

    public Sprite levelSprite;

    public Image image;

    public EnumActivityType activityType;

    private void Start()
    {
        ActivityBase activity = Singleton<ActivityManager>.Instance.GetActivity(activityType);
        // Starts as None, so an activity type not listed below falls through to the second switch
        // without changing the sprite.
        ActivityTaskType type = ActivityTaskType.None;
        if (activity != null)
        {
            switch (activityType)
            {
                case EnumActivityType.WorldChef:
                    type = (activity as ActivityWorldChef).CurrTaskType;
                    break;
                case EnumActivityType.Challenge:
                    type = (activity as JALDATIX.Challenge.ActivityChallenge).CurrTaskType;
                    break;
            }
            // None, or any task type not listed, leaves the sprite as it was.
            switch (type)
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
        }
        image.SetNativeSize();
    }
}
