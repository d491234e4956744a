/*
 * Reward box on a leaderboard row; it plays its opening animation and tells the row when that
 * ends.
 */
using UnityEngine;

public class WorldChefItemBoxController : MonoBehaviour
{
    public Animator m_Animator;
    public GameObject m_EffectNode;

    private WorldChefItemController m_Parent;


    public void OpenBox(WorldChefItemController parent, int sorderOrder)
    {
        var rs = m_EffectNode.GetComponentsInChildren<ParticleSystemRenderer>();
        if (rs != null && rs.Length > 0)
        {
            for (int index = 0; index < rs.Length; index++)
            {                
                // Set one above the given order so the particles draw over the row.
                rs[index].sortingOrder = sorderOrder + 1;
            }
        }

        m_Parent = parent;
        m_Animator.SetTrigger("open");
    }
    
    public void OpenBoxEnd()
    {
        // m_Parent is set only by OpenBox, which must run first.
        m_Parent.OpenBoxEnd();
    }
}
