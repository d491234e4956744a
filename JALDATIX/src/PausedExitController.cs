/*
 * Exit confirmation sub-popup. It builds its title from the TableLevel passed when it opens, and
 * that argument must be a TableLevel. OnExit closes it before aborting the running level.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausedExitController : UISubPopWindow 
{
    public Text title;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        TableLevel tableLevel = arg as TableLevel;
        string title1 = string.Format("{0}-{1}", tableLevel.display, GameUtils.GetLevelStageId(tableLevel.id));

        title.text = string.Format("{0} {1}", Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_level_dlg_title_prefix, ""), title1);
    }

    public void OnExit()
    {
        OnBtnClose();

        LevelManager.Instance.AbortGame();
    }
}
