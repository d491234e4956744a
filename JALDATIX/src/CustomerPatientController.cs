/*
 * Customer view whose SortedOrder setter puts its sorting group one above the given order, e.g. 5
 * becomes 6; without a group, nothing changes.
 */
using UnityEngine;
using UnityEngine.Rendering;
////////////////////////////////////////////////////
/// @file CustomerPatientController
/// @details 顾客控制器
////////////////////////////////////////////////////

public class CustomerPatientController : FollowTargetLite
{
  public SortingGroup m_Group;
  //设置层级
  public int SortedOrder {
    set {
      if (m_Group != null) {
        m_Group.sortingOrder = value + 1;
      }
    }
  }
}
