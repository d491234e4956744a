/*
 * Flies a temporary object between two points with iTween and cleans up on arrival.
 */
using UnityEngine;

public class ContentFly:MonoBehaviour
{
    public GameObject obj;

    /// <summary>
    /// Returns the point at distance dis from the midpoint, along the perpendicular, with the
    /// vertical offset forced upward.
    /// </summary>
    Vector3 GetCenterPerpendicularPoint( Vector3 from, Vector3 to, float dis)
    {
        Vector3 line = new Vector3(from.x - to.x, from.y - to.y, from.z);
        Vector3 vPri = new Vector3(line.y, -line.x, line.z);
        Vector3 pCenter = LerpPosition(from, to, 0.5f);
        float dist = Mathf.Sqrt(vPri.x * vPri.x + vPri.y * vPri.y);
        Vector3 pMove = new Vector3(vPri.x / dist, vPri.y / dist, line.z);
        return new Vector3(pCenter.x + pMove.x * dis, pCenter.y + Mathf.Abs(pMove.y * dis), line.z);
        
    }
    Vector3 LerpPosition(Vector3 from, Vector3 to, float dis)
    {
        return new Vector3((to.x - from.x) * dis + from.x, (to.y - from.y) * dis + from.y, from.z);

    }

    /// <summary>
    /// Places this object at From and tweens it to To over one second. sp is moved under obj, and
    /// iTween calls MoveEnd by name when done.
    /// </summary>
    public void StartFly(Vector3 From, Vector3 To, GameObject sp)
    {
        Vector3 pFirst = From;
        Vector3 pMid = To;
        Vector3[] scorePos = { pFirst, pMid};
        
        if (obj != null)
        {
            sp.transform.SetParent((obj.gameObject.transform));
        }
        gameObject.transform.position = pFirst;
        iTween.MoveTo(gameObject, iTween.Hash("path", scorePos, "time", 1, "oncomplete", "MoveEnd"));
    }

    /// <summary>
    /// Clears obj's children, including the carried sprite, and then destroys this object.
    /// </summary>
    void MoveEnd()
    {
        Debug.Log("move to end");

        if (obj != null)
        {
            GameObjectVisitor.RemoveAllChildren(obj.gameObject);
        }

        Destroy(gameObject);
    }
}
