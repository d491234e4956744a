/*
 * Virtual hooks for a login connection state; LoginManager.ChangeState calls OnExit on the old
 * state and OnEnter on the new one.
 */
using UnityEngine;

public class ConnectState
{
    /// <summary>
    /// 当状态开始的时候调用
    /// </summary>
    public virtual void OnEnter()
    {
    }

    /// <summary>
    /// 当状态结束的时候调用
    /// </summary>
    public virtual void OnExit()
    {
    }

    public virtual void OnSuccess( S2CBaseProtocol baseProtocol)
    {
    }

    public virtual void OnError(long response,string error)
    {
    }

}
