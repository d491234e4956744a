/*
 * Popup whose close button closes it; once closed, by any path, it asks the share node to share
 * and then changes world using LevelManager.m_MapId.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MapFinishController : UIPopWindow
{
    public Text m_Text;

    public ShareNodeController m_ShareNode;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
    }

    public void OnClick()
    {
        OnBtnClose();
    }

	protected override void OnClosed()
	{
		base.OnClosed();
        m_ShareNode.TryToShare();
        WorldLoader.ChangeToWorldByMap(LevelManager.m_MapId);
    }
}
