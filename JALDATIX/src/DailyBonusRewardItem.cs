/*
 * Shows one reward: the label gets "x" plus the amount, and the icon is set after the common atlas
 * loads, using the sprite name from the props table.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class DailyBonusRewardItem : MonoBehaviour
{
    public Image rewardImg;
    public Text bonusLabel;
    public SpriteAtlas atlas;
    
    public void setReward(Props prop)
    {
        TableProps propsData = TableManager.GetPropsByID(prop.id);
        
        bonusLabel.text  = "x"+prop.amount.ToString();
        // The lambda parameter hides the atlas field, so the loaded atlas is used rather than the
        // serialized one.
        ResourceManager.LoadCommonAtlas(atlas =>
        {
            rewardImg.sprite = atlas.GetSprite(propsData.icon);
        });
    }
}
