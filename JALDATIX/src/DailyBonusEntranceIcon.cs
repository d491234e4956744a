/*
 * Entrance button that is shown only while the daily bonus manager reports open; clicking it pops
 * up the daily bonus window.
 */
using UnityEngine;

public class DailyBonusEntranceIcon : MonoBehaviour 
{
    public void onClick() 
    {
        DailyBonusController.createAndPopup(null, null, null, false);
    }

    void Start()
    {
        gameObject.SetActive(Singleton<DailyBonusManager>.Instance.isOpen());
    }
}
