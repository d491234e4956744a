/*
 * Collects one upgrade item's rows from the map's upgrade table, keyed by level, together with the
 * fields shared by all its levels: target, type, name, display flag and rank. SetUnlockLevel
 * derives the unlock level from the map's cooker or method tables. The two id lookups search the
 * rows by their own id rather than by the level key.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeData
{
	public string m_Name = "";

	public Dictionary<int, TableUpgrade> m_TableDatas;

	public int m_ItemId;

	public int m_TargetId;

	public int m_MaxLevel;

	public int m_UnlockLevel;

	public UpgradeType m_Type;

	public List<int> m_TargetCooks;

    public List<int> m_TargetFoods;
    
	public bool m_CanShow;

	public int m_RankOrder;

	public void SetUnlockLevel (MapTableManager mapTableMan)
	{
		if (m_Type == UpgradeType.content)
		{
			// If no cooker has this id, m_UnlockLevel keeps its previous value.
			TableCooker t_Cooker = mapTableMan.GetCookerByID (m_TargetId);
			if (t_Cooker != null)
			{
				m_UnlockLevel = t_Cooker.unlocklevelId;
			}
		}
		else
		{
			List<TableMethods> tempList = mapTableMan.GetMethodsList ().FindAll((item) => 
			{
				return item.outputs == m_TargetId || item.material == m_TargetId || Utils.ArrayFindIndex(item.inputs, obj => obj == m_TargetId) >=0;
			});
			// -1 stays when no method outputs the target, uses it as material or takes it as an
			// input. Otherwise the lowest OpenLevel is kept, so levels 5, 3 and 8 give 3.
			m_UnlockLevel = -1;
			if (tempList != null && tempList.Count > 0)
			{
				for (int i = 0; i < tempList.Count; i++)
				{
					if (m_UnlockLevel == -1 || m_UnlockLevel > tempList [i].OpenLevel)
					{
						m_UnlockLevel = tempList [i].OpenLevel;
					}
				}
			}
		}
	}

	public bool ContainsId(int id)
	{
		foreach (var item in m_TableDatas)
		{
			if (item.Value.id == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scans every row without stopping, so the last row with a matching id wins. It gives null
	/// when no row matches.
	/// </summary>
	public void TryGetTableUpgradeById(int id, out TableUpgrade tableUpgrade)
	{
		tableUpgrade = null;
		foreach (var item in m_TableDatas)
		{
			if (item.Value.id == id)
			{
				tableUpgrade = item.Value;
			}
		}
	}
}
