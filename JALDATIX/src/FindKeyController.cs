/*
 * Popup opened with a PopupArg that shows the owned count over the unlock count, for example
 * "2/5". OnFind runs the caller's callback and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;


public class FindKeyController : UISubPopWindow
{
    public class PopupArg
    {
        public int unlockCnt = 0;
        public int ownedCnt = 0;
        public System.Action findKeyCallback;
    }

    public Text numText;

    PopupArg _popupArg;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        _popupArg = arg as PopupArg;
        numText.text = string.Format("{0}/{1}", _popupArg.ownedCnt, _popupArg.unlockCnt);
    }

    public void OnFind()
    {
        _popupArg.findKeyCallback?.Invoke();
        Close();
    }
}
