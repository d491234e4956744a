/*
 * Shows the energy buff pack's remaining time every frame, with the pack looked up once in Start.
 * The icon deactivates itself when the pack is missing or closed, or when its countdown reaches
 * zero, and a click opens the pack's window.
 */
using JALDATIX;
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

public class EnergyBuffPackIcon : MonoBehaviour
{
    [SerializeField]
    public Text m_TimeText;

	private FestivalPackBase pack;

	private void Start()
	{
		this.pack = Singleton<FestivalManager>.Instance.GetPackByType(EnumOfferType.EnergyBuffPack);
		this.Refresh();
	}

	private void Update()
	{
		this.Refresh();
	}

	private void Refresh()
	{
		if (this.pack == null || !this.pack.IsOpen())
		{
			base.gameObject.SetActive(false);
			return;
		}
		int countDown = this.pack.GetCountDown();
		if (countDown <= 0)
		{
			// Once the object is inactive, Update stops running, so this class never shows the
			// icon again.
			base.gameObject.SetActive(false);
			return;
		}
		this.m_TimeText.text = Utils.GetTimeString2(countDown);
	}

	public void OnClick()
	{
		if (this.pack != null)
		{
			this.pack.OpenWindow(null);
		}
	}
}
