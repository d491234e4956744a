/*
 * Frame showing one coin-size graphic with optional tip and VIP markers. A click invokes
 * onFrameClicked, and so does the auto-claim after autoClaimTime seconds when that time is
 * positive and IsAutoClaim is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PayFrameController : CanvasItemPositionFitter
{
	public enum CoinType
	{
		Little = 0,
		Medium = 1,
		Huge = 2
	}

	public Button m_FrameButton;
	public System.Action onFrameClicked;
	[Header("0Little,1Midium,2Huge")]
	public GameObject[] m_CoinObjects;
	public GameObject m_TipObject;
	public GameObject m_VipObject;

	public float m_Duration = 5f;
	[HideInInspector]
	public bool IsAutoClaim = true;

	void Start()
	{
		m_FrameButton.onClick.AddListener(OnFrameClicked);

		// The inspector value is replaced by the global setting; zero or a negative value turns
		// off the auto-click.
		m_Duration = Singleton<Globals>.Instance.V.autoClaimTime;

		if (m_Duration > 0)
		{
			StartCoroutine(AutoClick());
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		onFrameClicked = null;
	}

	IEnumerator AutoClick()
	{
		yield return new WaitForSeconds(m_Duration);

		// Unity's overloaded null checks skip the click if the component or its object was
		// destroyed during the wait.
		if (this != null && gameObject != null)
		{
			if (IsAutoClaim)
			{
				OnFrameClicked();
			}
		}
	}

	public void Show(CoinType type, bool hasTip, bool isVip)
	{
		int index = (int) type;

		// An out-of-range type falls back to Little; for example, with two coin objects, Huge (2)
		// shows index 0.
		if (index < 0 || index >= m_CoinObjects.Length)
		{
			index = 0;
		}

		for (int i = 0; i < m_CoinObjects.Length; i++)
		{
			m_CoinObjects[i].SetActive(i == index);
		}

		if (m_TipObject != null)
		{
			m_TipObject.SetActive(hasTip);
		}
		if (m_VipObject != null)
		{
			m_VipObject.SetActive(isVip);
		}
	}

	public void Close()
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	void OnFrameClicked()
	{
		if (onFrameClicked != null)
		{
			onFrameClicked();
		}
	}
}
