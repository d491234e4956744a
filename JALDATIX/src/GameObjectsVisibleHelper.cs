/*
 * Shows or hides every object in Objs together and caches the last value; IsActivity returns that
 * cache, which starts as true.
 */
using UnityEngine;

public class GameObjectsVisibleHelper : MonoBehaviour
{
    public GameObject[] Objs;
    private bool m_IsActivity = true;

    public void SetActive(bool visible)
    {
        for (int index = 0; index < Objs.Length; ++index)
        {
            Objs[index].SetActive(visible);
        }

        m_IsActivity = visible;
    }

    public bool IsActivity()
    {
        return m_IsActivity;
    }
}
