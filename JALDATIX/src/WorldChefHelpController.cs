/*
 * Help popup listing the stages, with the player's current stage from storage highlighted.
 */
using UnityEngine;

public class WorldChefHelpController : UISubPopWindow
{
    public WorldChefStageController[] Stages;
    private ActivityWorldChef activity;
    
    protected override void OnOpened(object arg)
    {	
        StorageWorldChef storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.worldChef;
        for (int i = 0 ;i < Stages.Length ;i ++)
        {
            // Stages are 1-based in storage and 0-based in the array.
            Stages[i].SetSelect(storage.stage - 1 == i);
        }
    }
    
    bool isShowOver = false;
    bool isClosed = false;
    protected override void OnBtnClose()
    {
        // Ignores close until the show animation ends, and closes only once.
        if (isShowOver && !isClosed)
        {
            isClosed = true;
            base.OnBtnClose();
            for (int i = 0 ;i < Stages.Length ;i ++)
            {
                Stages[i].LightEffect.SetActive(false);
            }
        }
    }

    public override void OnShowOver()
    {
        base.OnShowOver();
        isShowOver = true;
    }
}
