/*
 * A start-level button that shows the unlimited-energy node while energy is unlimited and the
 * energy buff node otherwise, one at a time. It refreshes once in Start and again on each
 * EnergyUnlimitStateChanged event until destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelBeginBtnController : MonoBehaviour, IEventHandler<EnergyUnlimitStateChanged>
{
    public GameObject unlimitEnergyNode;

    public GameObject energyBuffNode;

    void Start()
    {
        Refresh();
        EventManager.Instance.Subscribe<EnergyUnlimitStateChanged>(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<EnergyUnlimitStateChanged>(this);
    }

    private void Refresh()
    {
        bool b = Singleton<EnergyManager>.Instance.IsEnergyUnlimit();
        if (b) {
            unlimitEnergyNode.SetActive(true);
            energyBuffNode.SetActive(false);
        } else {
            unlimitEnergyNode.SetActive(false);
            energyBuffNode.SetActive(true);
        }
    }

    public void OnNotify(EnergyUnlimitStateChanged message)
    {
        Refresh();
    }
}
