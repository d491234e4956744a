/*
 * Spinning wait indicator. Update rotates m_Indicator clockwise at 200 degrees per second, and
 * after 120 seconds it asks UIManager to hide the indicator.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProgressIndicatorController : UITopWindow
{
	public RectTransform m_Indicator;
	private float rotateSpeed = 200;
	private float deleteTime = 120;

	private int m_ShowCount = 0;

	void Start()
	{
		StartCoroutine(AutoClose());
	}

	void Update()
	{
		if (m_Indicator != null)
		{
			m_Indicator.Rotate(0, 0, -rotateSpeed * Time.deltaTime);
		}
	}

	IEnumerator AutoClose()
	{
		yield return new WaitForSeconds(deleteTime);

		Singleton<UIManager>.Instance.HideIndicator();
	}
}
