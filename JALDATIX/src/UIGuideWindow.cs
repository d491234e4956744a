/*
 * Guide-type window that shows and hides by toggling its GameObject and keeps the open argument
 * for subclasses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIGuideWindow : UIBase
{
	protected object m_OpenArg;

    protected override UIType GetUITpye()
    {
        return UIType.Guide;
    }

	public override void Open(object arg = null)
	{
		m_OpenArg = arg;
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		OnOpened(arg);
	}

	public override void Hide()
	{
        gameObject.SetActive(false);
	}

	public override void Show()
	{
        gameObject.SetActive(true); ;
	}
}
