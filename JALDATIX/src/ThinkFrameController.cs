/*
 * Shows a localized slogan and calls the onClosed callback m_Duration seconds later; Close
 * destroys the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ThinkFrameController : CanvasItemPositionFitter
{
	public Text m_SloganText;

	public float m_Duration = 1;

	System.Action callback;

	void Start()
	{

	}

	public void Show(string slogan, System.Action onClosed)
	{
		m_SloganText.text = JALDATIX.Localization.L(slogan);
		StartCoroutine(DelayCallback());
		// This assignment comes after the coroutine starts, but the coroutine reads it only after
		// its wait, so it is already set.
		callback = onClosed;
	}

	IEnumerator DelayCallback()
	{
		yield return new WaitForSeconds(m_Duration);

		if (callback != null)
		{
			callback();
		}
	}

	public void Close()
	{
		if (gameObject)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}


}
