/*
 * Holds a customer's state and runs a behaviour-tree node on each Update, passing itself as the
 * tree's input. Touch requests and forced-leave requests reach the wrapped customer only while the
 * state is AtBar. While the customer is still entering, a forced leave is handled here instead.
 */
using UnityEngine;
using JALDATIX.Framework;

public class AICustomer : BTreeInput
{
    public Customer customer;

    public CustomerState state;
    public AimType aimType;
    public System.Action onLeaveBegan;
    public System.Action onLeaveEnded;

    public Movenumber number;

    protected BTreeBaseNode m_NodeAI;

    public void ChangeState(CustomerState state)
    {
        this.state = state;
    }

    public virtual void Start()
    {
        ChangeState(CustomerState.EnterRoom);
    }

    public virtual void Update(float dt)
    {
        if (m_NodeAI != null)
        {
            m_NodeAI.Run(this, dt);
        }
    }

    public virtual void Build() 
    {

    }

    public virtual bool ForceLeave(bool isAngry)
    {
        // A customer still entering is sent away directly: its number is reset if present, the
        // state becomes Leave, the tree restarts and true is returned. m_NodeAI must be set on
        // this path, because, unlike Update, it is not null-checked.
        if (state == CustomerState.EnterRoom)
        {
            if (number != null)
            {
                number.Reset();
            }
            ChangeState(CustomerState.Leave);
            m_NodeAI.Reset();
            return true;
        }
        return state == CustomerState.AtBar && customer != null && customer.ForceLeave(isAngry);
    }

    public virtual bool OnTouchBegan(Vector3 worldPosition)
    {
        return state == CustomerState.AtBar && customer != null && customer.OnTouchBegan(worldPosition);
    }

    public virtual bool OnTouchEnded(Vector3 worldPosition, bool alreadyHit)
    {
        return state == CustomerState.AtBar && customer != null && customer.OnTouchEnded(worldPosition, alreadyHit);
    }
}
