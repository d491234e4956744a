/*
 * Shows the league change after a tournament. It receives a StageChangeInfo with the old and new
 * league, fills the left panel with the old league's icon and name and the right panel with the
 * new one, then highlights the right. OnShowOver sets a flag that unlocks OnBtnClose, and closing
 * turns off the glow on both panels.
 */
using UnityEngine;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class WorldChefStageChangeController : UISubPopWindow
{
    /// <summary>
    /// Holds the league before and after the result. Values 1 to 4 map to the four sprites in
    /// SetIcon, and equal values show the same league on both sides.
    /// </summary>
    public class StageChangeInfo
    {
        public int currentStage;
        public int nextStage;
    }
    
    public Sprite qingmuSprite;
    public Sprite chitongSprite;
    public Sprite baiyinSprite;
    public Sprite huangjinSprite;
    public WorldChefStageController LeftStage;
    public WorldChefStageController RightStage;

    private StageChangeInfo m_ChangeInfo;
    
    protected override void OnOpened(object arg)
    {
        m_ChangeInfo = arg as StageChangeInfo;
        // The left panel shows the old league and the right the new one, highlighted.
        SetIcon(LeftStage.Icon, m_ChangeInfo.currentStage, LeftStage.StageName);
        SetIcon(RightStage.Icon, m_ChangeInfo.nextStage, RightStage.StageName);
        LeftStage.SetSelect(false);
        RightStage.SetSelect(true);
    }

    public void SetIcon(Image image, int stage, Text name)
    {
        // Stages outside 1 to 4 leave the icon and name unchanged.
        switch (stage)
        {
            case 1:
                image.sprite = qingmuSprite;
                name.text = L(EnumTextKey.UI_worldchef_leaguename1);
                break;
            case 2:
                image.sprite = chitongSprite;
                name.text = L(EnumTextKey.UI_worldchef_leaguename2);
                break;
            case 3:
                image.sprite = baiyinSprite;
                name.text = L(EnumTextKey.UI_worldchef_leaguename3);
                break;
            case 4:
                image.sprite = huangjinSprite;
                name.text =  L(EnumTextKey.UI_worldchef_leaguename4);
                break;
        }
    }
    
    bool isShowOver = false;
    bool isClosed = false;
    /// <summary>
    /// Ignored until the show animation ends, and runs once so the glow is turned off only once.
    /// </summary>
    protected override void OnBtnClose()
    {
        if (isShowOver && !isClosed)
        {
            isClosed = true;
            base.OnBtnClose();
            LeftStage.LightEffect.SetActive(false);
            RightStage.LightEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when the open animation has finished; the flag it sets is what lets OnBtnClose take
    /// effect.
    /// </summary>
    public override void OnShowOver()
    {
        base.OnShowOver();
        isShowOver = true;
    }
}
