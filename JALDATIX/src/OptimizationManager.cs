/*
 * Tests whether a key lies under a configured group, meaning it starts with the group name plus
 * "/": group "ui" matches "ui/btn".
 */
using System;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public class OptimizationManager :Singleton<OptimizationManager> {
    public string[] m_gcGroups = new string[0];

    public bool IsGroupGC(string key)
    {
        for (int i = 0; i < m_gcGroups.Length; i++) {
            if (key.StartsWith(m_gcGroups[i] + "/")) {
                return true;
            }
        }
        return false;
    }

}
