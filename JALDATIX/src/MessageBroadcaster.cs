/*
 * Forwards an animation event's integer index to a target object by sending it the method name
 * stored at that index in m_Callback.
 */
using UnityEngine;

public class MessageBroadcaster : MonoBehaviour {

    public GameObject m_Target;
    public string[] m_Callback;

    // Use this for initialization
    void Start () {
	
	}
	
    public void OnAnimationCallback(int index)
    {
        if(m_Target != null && m_Callback.Length > 0 && !string.IsNullOrEmpty(m_Callback[index]))
        {
            this.m_Target.SendMessage(m_Callback[index]);
        }
    }
}
