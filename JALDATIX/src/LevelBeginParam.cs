/*
 * Plain data holder for a level start: map id, level id and props cost list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Assertions;
using UnityEngine.U2D;

public class LevelBeginParam
{
    public int mapId;
    public int levelId;
    public List<int> costPropList;
}
