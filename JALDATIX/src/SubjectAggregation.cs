/*
 * Keeps one template subject per event type, created on the first Subscribe for that type and
 * holding that type's handlers. Trigger hands out a copy of the template, so each firing gets its
 * own event data but the same handlers; the caller fills in the data and then triggers the copy.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class SubjectAggregation
{
    private Dictionary<Type, ISubject> msgTemplates;

    public SubjectAggregation()
    {
        msgTemplates = new Dictionary<Type, ISubject>();
    }

    public IEventHandler<Type> Subscribe<Type>(Action<Type> func) where Type : Subject<Type>, new()
    {
        EventFunctor<Type> handler = new EventFunctor<Type>(func);
        Subscribe(handler);
        // The wrapper is new on each call and compares by reference, so returning it is the only
        // way to unsubscribe the delegate later.
        return handler;
    }

    public bool Subscribe<Type>(IEventHandler<Type> handler) where Type : Subject<Type>, new()
    {
        Type message = null;
        System.Type T = typeof(Type);
        if (msgTemplates.ContainsKey(T))
        {
            message = msgTemplates[T] as Type;
        }
        else
        {
            message = new Type();
            msgTemplates[T] = message;
        }
        return (message != null && message.Subscribe(handler));
    }

    public bool Unsubscribe<Type>(IEventHandler<Type> handler) where Type : Subject<Type>, new()
    {
        System.Type T = typeof(Type);
        if (!msgTemplates.ContainsKey(T))
        {
            return true;
        }
        return (msgTemplates[T] as Type).Unsubscribe(handler);
    }

    public Type Trigger<Type>() where Type : Subject<Type>, new()
    {
        System.Type T = typeof(Type);
        if (!msgTemplates.ContainsKey(T))
        {
            return new Type();
        }
        return (msgTemplates[T] as Type).Clone();
    }
}
