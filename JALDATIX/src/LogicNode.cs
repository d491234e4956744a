/*
 * Sets this object and then each object in m_ChildNodes to the same active state.
 */
using UnityEngine;


public class LogicNode : MonoBehaviour
{
	public UnityEngine.GameObject[] m_ChildNodes;

	public void SetActive(bool isActive)
	{
		if (!gameObject)
		{
			return;
		}

		gameObject.SetActive(isActive);

		if(m_ChildNodes!=null)
		{
			for (int i = 0; i < m_ChildNodes.Length; i++)
			{
				m_ChildNodes[i].SetActive(isActive);
			}
		}
	}
}
