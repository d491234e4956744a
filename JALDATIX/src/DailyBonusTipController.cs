/*
 * Shows a popup tip with a tier's rewards next to a tapped marker. createAndPopup puts the day and
 * position into a dictionary and does nothing if the tip is already open. OnOpened reads those
 * keys back and builds one item for each prop, sizing the panel to the item count. A mouse press
 * closes the tip.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusTipController : UITipsBase
{
    public RectTransform rootTransform;
    public RectTransform contentNode;
    public GameObject rewardPrefab;
    public Transform arrow;

    private int _day;
    private Vector3 _pos;
    private const int itemWidth = 140; // 行宽
    
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        Dictionary<string, object> dic = (Dictionary<string, object>) arg;
        // The keys must match those set in createAndPopup; the casts throw if arg is not that
        // dictionary.
        _day = (int) dic["day"];
        _pos = (Vector3) dic["pos"];
        refreshUI();
    }

    private void refreshUI()
    {
      var  props = Singleton<DailyBonusManager>.Instance.getPropsByDay(_day, 2);
      // Width grows by 140 per item: 3 items give 420 of content and 460 of background with 40 of
      // padding.
      contentNode.sizeDelta = new Vector2(itemWidth * props.Count, 240);
      rootTransform.sizeDelta = new Vector2(itemWidth * props.Count + 40, 240);
      // Places the panel 80 below the tapped point and the arrow 100 below it, in world position
      // units.
      rootTransform.position = new Vector3(_pos.x,_pos.y - 80,_pos.z);
      arrow.position = new Vector3(_pos.x,_pos.y- 100,_pos.z);  
        for (int i = 0; i < props.Count; i++)
        {
            DailyBonusRewardItem item = GameObject.Instantiate(rewardPrefab).GetComponent<DailyBonusRewardItem>();
            var prop = props[i];
            item.setReward(prop);
            item.transform.SetParent(contentNode.transform);
            item.transform.localScale = Vector3.one;
        }
    }

    private void Update()
    {
        // Any new press, even one inside the tip, closes it.
        if (Input.GetMouseButtonDown(0))
        {
            Close();
        }
    }

    public static void createAndPopup(int day,Vector3 pos)
    {
        // Stops a second tip from stacking on an open one.
        if (Singleton<UIManager>.Instance.isTipWindowExist("daily_bonus/Prefabs/daily_bonus_tips")){
            return;
        }
        var param = new Dictionary<string, object>();
        param["day"] = day;
        param["pos"] = pos;
        Singleton<UIManager>.Instance.OpenTipWindow ("daily_bonus/Prefabs/daily_bonus_tips", null, param);
    }
}
