/*
 * Fills the popup's description with localized coming-soon text naming the map whose id arrives in
 * a PopupArg; the coming-soon button only closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class WorldComingsoonController : UIPopWindow
{
    public class PopupArg
    {
        public int mapId;
    }

    public Text m_DescText;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        var data = arg as WorldComingsoonController.PopupArg;
        var mapData = TableManager.GetMapByID(data.mapId);
        if (mapData != null)
        {
            m_DescText.text = string.Format(L(EnumTextKey.UI_unlocknew_comingsoon), L(mapData.name));
        }
    }

    public void OnComingSoon()
    {
        OnBtnClose();
    }
}
