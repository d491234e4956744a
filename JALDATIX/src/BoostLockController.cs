/*
 * Unlock hint popup. When opened with a props row, it finds the map and level named in the row's
 * unlock limit and writes the level's display value into the localized hint text.
 */
using UnityEngine;
using static JALDATIX.Localization;


/// <summary>
/// 道具锁定，道具信息表现。
/// </summary>
public class BoostLockController : UISubPopWindow
{
    public UnityEngine.UI.Text descText;

    private TableProps _propsData;


    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        _propsData = arg as TableProps;
        // Any other argument, or a map or level that can't be found, leaves the text as it was.
        if (_propsData == null)
        {
            return;
        }

        var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(_propsData.limit.mapId);
        if (mapData != null)
        {
            var levelData = mapData.GetTableLevelByStageId(_propsData.limit.levelId);
            if (levelData != null)
            {
                var desc = string.Format(L(EnumTextKey.key_props_unlock_hint), levelData.display);
                descText.text = desc;
            }
        }
    }

}
