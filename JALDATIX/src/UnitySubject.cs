/*
 * Gives a GameObject its own event hub: UnitySubject wraps a SubjectAggregation created in Awake,
 * and the GameObject extensions find that component and forward subscriptions and notifications to
 * it. Every call needs Awake to have run, since the container is created there. When the object is
 * null or destroyed, or has no UnitySubject, the extensions log a warning and return false, or a
 * fresh event with no handlers, instead of throwing.
 */
using UnityEngine;
using System;

public class UnitySubject : MonoBehaviour
{
    private SubjectAggregation container;

    void Awake()
    {
        container = new SubjectAggregation();
    }

    /// <summary>
    /// Returns the wrapper, which the caller must keep in order to unsubscribe the delegate.
    /// </summary>
    public IEventHandler<Type> Subscribe<Type>(Action<Type> func) where Type : Subject<Type>, new()
    {
        return container.Subscribe<Type>(func);
    }

    public bool Subscribe<Type>(IEventHandler<Type> handler) where Type : Subject<Type>, new()
    {
        return container.Subscribe<Type>(handler);
    }

    public bool Unsubscribe<Type>(IEventHandler<Type> handler) where Type : Subject<Type>, new()
    {
        return container.Unsubscribe<Type>(handler);
    }

    /// <summary>
    /// Returns the copy from the container's Trigger, which already carries this object's handlers;
    /// the caller sets its data and calls Trigger on it.
    /// </summary>
    public Type Notification<Type>() where Type : Subject<Type>, new()
    {
        Type message = container.Trigger<Type>();
        if (message != null)
        {
            return message;
        }
        Debug.LogWarning("No one subscribes to the notification: " + typeof(Type).Name);
        return new Type();
    }
}

public static class GameObject_UnitySubject
{
    public static Type Notification<Type>(this GameObject _this) where Type : Subject<Type>, new()
    {
        if (_this != null)
        {
            // GetComponent finds a UnitySubject only on this object itself, not on its parents or
            // children.
            UnitySubject _unitySubject = _this.GetComponent<UnitySubject>();
            if (_unitySubject != null)
            {
                return _unitySubject.Notification<Type>();
            }

            Debug.LogWarning("[GameObject_UnitySubject] This game object does not have UnitySubject component. " + _this);

        }
        else
        {
            Debug.LogWarning("[GameObject_UnitySubject] The game object is null.");
        }

        // A new event has no handlers, so triggering it does nothing.
        return new Type();
    }

    public static bool Subscribe<Type>(this GameObject _this, IEventHandler<Type> handler) where Type : Subject<Type>, new()
    {
        if (_this != null)
        {
            UnitySubject _unitySubject = _this.GetComponent<UnitySubject>();
            if (_unitySubject != null)
            {
                return _unitySubject.Subscribe<Type>(handler);

            }

            Debug.LogWarning("[GameObject_UnitySubject] This game object does not have UnitySubject component. " + _this);
            return false;

        }
        else
        {
            Debug.LogWarning("[GameObject_UnitySubject] The game object is null.");
        }
        return false;


    }

    public static bool Unsubscribe<Type>(this GameObject _this, IEventHandler<Type> handler) where Type : Subject<Type>, new()
    {
        if (_this != null)
        {
            UnitySubject _unitySubject = _this.GetComponent<UnitySubject>();
            if (_unitySubject != null)
            {
                return _unitySubject.Unsubscribe<Type>(handler);

            }

            Debug.LogWarning("[GameObject_UnitySubject] This game object does not have UnitySubject component. " + _this);
            return false;

        }
        else
        {
            Debug.LogWarning("[GameObject_UnitySubject] The game object is null.");
        }
        return false;




    }
}
