/*
 * Pushes an integer into the Animator's "state" parameter, taking it from m_State at Start and
 * from each AnimatorStateEvent that EventManager delivers while the component is subscribed.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IntegerAnimatorController : MonoBehaviour, IEventHandler<AnimatorStateEvent>
{
    public int m_State;
    private Animator m_Animator;
    private int stateId;

    // Use this for initialization
    void Start () 
    {
        // event
        EventManager.Instance.Subscribe(this);
        m_Animator = GetComponent<Animator>();
        stateId = Animator.StringToHash("state");
        ChangeState(m_State);
    }
	private void OnDestroy()
	{	
		EventManager.Instance.Unsubscribe(this);
	}

    public void ChangeState(int state)
    {
        m_State = state;
        // Before Start caches the Animator, a call only records m_State; Start then applies it.
        if(m_Animator != null)
            m_Animator.SetInteger(stateId, m_State);
    }
    public void DestroySelf()
    {
        if(gameObject != null)
        GameObject.Destroy(gameObject);
    }

    public void OnNotify(AnimatorStateEvent msg)
    {
        ChangeState(msg.state);
    }

 
}
