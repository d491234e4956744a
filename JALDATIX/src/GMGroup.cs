/*
 * A named group that holds the GMUIItem entries listed under that name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GMGroup
{
    public string               groupName;
    public List<GMUIItem>       uiItemList;
}
