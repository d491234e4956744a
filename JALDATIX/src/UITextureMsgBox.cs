/*
 * A popup message box built from a UITextureMsgBoxArg. It shows a grid of reward cells, optional
 * body text and an optional button label. The cells are cloned from a template inside the common
 * atlas callback. At seven or more rewards the grid switches to two rows and cells shrink to 0.8.
 * When the popup hides, it releases itself, runs the stored callback, and then raises one
 * PropsClaimedEvent per reward on the main thread.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.U2D;

public class UITextureMsgBox : UIPopWindow
{
    public RectTransform rewardGrid;
    public Transform rewardItemTemplate;
    public GridLayoutGroup gridGroup;
    public Text txtContent;
    public Text btnText;
    public class UITextureMsgBoxArg
    {
        public List<Props> rewardList; //奖励列表
        public string content = ""; //显示文本
        public string btnText = "";
    }

    /// <summary>
    /// Kept from the open argument so OnHideBack can raise the claimed events. It stays null when
    /// the popup is opened without a UITextureMsgBoxArg.
    /// </summary>
    private List<Props> _rewardList;
    protected override UIType GetUITpye()
    {
        return UIType.MsgBox;
    }


    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
        UITextureMsgBoxArg uiArg = arg as UITextureMsgBoxArg;
        if (uiArg != null)
        {
            _rewardList = uiArg.rewardList;
            
            ResourceManager.LoadCommonAtlas(atlas =>
            {
                // Main icon在common中 有变动的时候 图集里面对应图片需要调整
                var scale = 1f;
                // The template is switched on while cloning so the copies start active. It is
                // switched off after the loop so only the clones are visible.
                rewardItemTemplate.gameObject.SetActive(true);
                var list = uiArg.rewardList;
                // Example: 7 rewards give two rows of cells at 0.8 scale, while 6 rewards give one
                // row at full scale.
                if (list.Count >= 7)
                {
                    gridGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    gridGroup.constraintCount = 2;
                    scale = 0.8f;
                }
                else
                {
                    gridGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    gridGroup.constraintCount = 1;
                }
                foreach (var item in list)
                {
                    var tempItem = UnityEngine.Object.Instantiate(rewardItemTemplate, rewardGrid);
                    tempItem.localScale = new Vector3(scale,scale,1);
                    var tableItem = TableManager.GetPropsByID(item.id);
                    // The sprite name comes from the table row for each reward id.
                    var sprite = atlas.GetSprite(tableItem.icon);
                    var itemIcon = tempItem.Find("buff").GetComponent<Image>();
                    itemIcon.sprite = sprite;
                    // An icon 80 px wide or narrower gets a further 0.8 scale inside its cell. In
                    // a 7+ grid that multiplies with the cell's 0.8.
                    if (sprite.rect.width <=80)
                    {
                        itemIcon.transform.localScale = new Vector3(0.8f,0.8f,1);
                    }
                    tempItem.Find("num").GetComponent<Text>().text = GameUtils.GetPropsCountShowStyle(item.id,item.amount);
                }
                rewardItemTemplate.gameObject.SetActive(false);
            });
            
            // Empty content hides the text object instead of clearing it. An empty btnText leaves
            // the button's current label.
            if (!string.IsNullOrEmpty(uiArg.content))
            {
                txtContent.text = uiArg.content;
            }
            else
            {
                txtContent.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(uiArg.btnText))
            {
                btnText.text = uiArg.btnText;
            }
        }
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_PanelReward);
    }

    protected override void OnBtnClose()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Close();
    }

    /// <summary>
    /// hide的时候 播放资源动画
    /// </summary>
    public override void OnHideBack()
    {
        Release();
        // The caller's callback runs before the claimed events below are raised.
        if (m_CallBack != null)
        {
            m_CallBack();
        }

        if (_rewardList != null)
        {
            foreach (var item in _rewardList)
            {
                // Each reward entry raises one event carrying only its id, so repeated ids raise
                // repeated events.
                EventManager.Instance.Trigger<PropsClaimedEvent>()
                    .Data(item.id)
                    .TriggerInMainThread();
            }
        }
    }
}
