/*
 * A floating debug icon with two handlers: one opens the debugger frame popup, and the other shows
 * the upgrade screen for the current map in debug mode. The upgrade is skipped while the player is
 * in the island.
 */
using UnityEngine;

public class DebuggerIconController : UITopWindow {
    public GameObject m_UpgradeButton;

    void Start() {

    }

    public void OnDebugger() {
        Singleton<UIManager>.Instance.OpenPopWindow("Debugger/Prefabs/DebuggerFrame", null, true);
    }

    public void OnUpgrade()
    {
        if (Singleton<BackgroundDataManager>.Instance.IsInIsland)
        {
            return;
        }
        Singleton<UpgradeUtil>.Instance.ShowUpgrade(LevelManager.m_MapId, UpgradeController.OpenType.Debug);
    }
}
