/*
 * Separator row in the leaderboard that shows either the promotion marker or the demotion marker.
 */
using UnityEngine;

public class WorldChefItemTipController : LoopScrollViewExtern.LoopScrollItem
{
    public GameObject UpNode;
    public GameObject DownNode;
    public enum DownUp
    {
        Up,
        Down,
    }


    public void Refresh(DownUp downUp)
    {
        UpNode.SetActive(downUp == DownUp.Up);
        DownNode.SetActive(downUp == DownUp.Down);
    }
}
