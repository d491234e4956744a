/*
 * Name-keyed observer registry: each message name maps to a list of GameObjects, and posting a
 * message calls Unity's SendMessage on each of them with the method name equal to the message name
 * and the Message object as its argument. A lazily created shared instance exists, but the
 * constructor is public, so separate dispatchers with separate registries can also be created.
 * Destroyed observers are pruned when a message is posted to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MessageDispatcher
{
    public class Message
    {
        public string name;
        private readonly GameObject sender_;
        private readonly object data_;
        
        public Message(GameObject aSender, string aName)
        {
            name = aName;
            data_ = null;
            sender_ = aSender;
        }

        public Message(GameObject aSender, string aName, object aData)
        {
            name = aName;
            data_ = aData;
            sender_ = aSender;
        }
        
        public object data { get { return data_; } }
        public GameObject sender { get { return sender_; } }
    }
    
    private static MessageDispatcher instance;

    public static MessageDispatcher Instance
    {
        get
        {
            if ( instance == null )
            {
                instance = new MessageDispatcher();
            }
            return instance;
        }
    }

    // Constructor
    public MessageDispatcher()
    {
    }

    // Notification registry
    private Hashtable messages = new Hashtable();

    // Registration convenience methods
    public void AddObserver( GameObject observer, string name )
    {
        // Delegates with a null sender; the sender argument does not affect which list the
        // observer joins.
        AddObserver(observer, name, null);
    }

    // Add an observer, given its GameObject and your handler name as a string
    public void AddObserver( GameObject observer, string name, GameObject sender )
    {
        if(string.IsNullOrEmpty(name))
        {
            Debug.Log( "Null name specified for notification in AddObserver." );
            return;
        }
    //ArrayList就是动态数组，在你还没有确定数据类型的时候
    //可以用ArrayList来代替，而且会自动变换数组元素数，非常方便，这样一个ArrayList就代表了一个消息名字关联的观察者组

        if ( !messages.Contains(name) )
        {
            // The Hashtable indexer yields null for unknown keys, so a list is created on first
            // registration of a name.
            messages[name] = new ArrayList();
        }

        ArrayList notifyList = (ArrayList)messages[name];
        // Duplicate registrations are ignored, so an observer receives each message once.
        if(!notifyList.Contains(observer))
        {
            notifyList.Add(observer);
        }
    }

    // Remove a registered observer
    public void RemoveObserver( GameObject observer, string name )
    {
        ArrayList notifyList = (ArrayList)messages[name];
        if(notifyList != null)
        {
            if (notifyList.Contains(observer))
            {
                notifyList.Remove(observer);
            }
            // An emptied list is removed, so HasObserver reports false once the last observer is
            // explicitly removed.
            if (notifyList.Count == 0)
            {
                messages.Remove(name);
            }
        }
    }

    public bool HasObserver(string messageName)
    {
        // True while a list exists for the name, which can include observers already destroyed but
        // not yet pruned by a post.
        ArrayList notifyList = (ArrayList)messages[messageName];
        return notifyList != null;
    }

    // Notification posting convenience methods
    public void PostMessage( string aName )
    {
        PostMessage(null, aName);
    }

    public void PostMessage( string aName, object aData )
    {
        PostMessage(null, aName, aData);
    }

    public void PostMessage( GameObject aSender, string aName )
    {
        PostMessage(aSender, aName, null);
    }

    public void PostMessage( GameObject aSender, string aName, object aData )
    {
        PostMessage( new Message(aSender, aName, aData) );
    }
    
    public void PostMessage( Message aMessage )
    {
        if ( string.IsNullOrEmpty(aMessage.name) )
        {
            Debug.Log( "Null name sent to PostMessage." );
            return;
        }
        
        //ArrayList就是动态数组，在你还没有确定数据类型的时候
        //可以用ArrayList来代替，而且会自动变换数组元素数，非常方便，这样一个ArrayList就代表了一个消息名字关联的观察者着
        ArrayList notifyList = (ArrayList)messages[aMessage.name];
        if (notifyList == null)
        {
            Debug.Log( "Notify list not found in PostMessage " + aMessage.name);
            return;
        }
        
        // Destroyed objects are collected first and removed after the loop, because changing the
        // ArrayList while enumerating it would throw.
        ArrayList removeList = new ArrayList();

        foreach(GameObject observer in notifyList)
        {
            // Unity's overloaded bool test is false for destroyed GameObjects, not just null
            // references.
            if (!observer)
            {
                removeList.Add(observer);
            }
            else
            {
                // DontRequireReceiver makes observers lacking a matching method ignore the message
                // silently.
                observer.SendMessage( aMessage.name, aMessage, SendMessageOptions.DontRequireReceiver );
            }
        }

        //Remove null observer because it's destroyed.
        foreach(GameObject observer in removeList)
        {
            notifyList.Remove(observer);
        }
    }
}
