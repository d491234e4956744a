/*
 * Implements a typed publish-subscribe event in which each event class derives from Subject of
 * itself and carries its own handler list. Trigger hands the concrete event to every handler in
 * subscription order, while TriggerInMainThread defers this through EventSpawner to Unity's
 * Update. EventFunctor wraps a delegate so that lambdas can act as handlers.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

class EventFunctor<Type> : IEventHandler<Type>
    where Type : class, ISubject
{
    Action<Type> functor;
    public EventFunctor(Action<Type> func)
    {
        functor = func;
    }

    public void OnNotify(Type message)
    {
        if (functor != null)
        {
            functor(message);
        }
    }
}

public class Subject<Type> : ISubject
    where Type : Subject<Type>, new()
{
    private Type self;
    private List<IEventHandler<Type>> handlers;
    public Type Clone()
    {
        // Only the handler list is copied, into a new list, so the copy's event fields start at
        // their defaults and later subscriptions on the template do not reach it.
        Type newMessage = new Type();
        newMessage.handlers = new List<IEventHandler<Type>>(handlers);
        return newMessage;
    }

    protected Subject()
    {
        self = (Type)this;
        handlers = new List<IEventHandler<Type>>();
    }

    public bool Subscribe(IEventHandler<Type> handler)
    {
        // A handler already present is not added again, and the result is true either way.
        if (handlers.Contains(handler))
        {
            return true;
        }
        handlers.Add(handler);
        return true;
    }

    public bool Unsubscribe(IEventHandler<Type> handler)
    {
        if (!handlers.Contains(handler))
        {
            return true;
        }
        return handlers.Remove(handler);
    }

    public virtual void Trigger()
    {
        foreach (IEventHandler<Type> handler in handlers)
        {
            handler.OnNotify(self);
        }
    }

    /// <summary>
    /// Notify the specified handler.
    /// It is up to the handler to decide whether or not to trigger.
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void Notify(IEventHandler<Type> handler)
    {
        if (handler != null)
        {
            handler.OnNotify(self);
        }
    }

    public virtual void TriggerInMainThread()
    {
        EventSpawner.Instance.TriggerInMainThread(this);
    }
}
