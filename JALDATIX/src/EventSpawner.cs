/*
 * Runs event subjects either at once or deferred to Unity's Update, so that a subject queued from
 * any thread fires on the main thread. TriggerInMainThread and Update share the queue under one
 * lock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EventSpawner : SingletonPersistent<EventSpawner>
{
    Queue<ISubject> eventQueue = new Queue<ISubject>(); 
    readonly object eventLock = new object();
    void Start()
    {

    }

    void Update()
    {
        if (eventQueue.Count > 0)
        {
            lock (eventLock)
            {
                // The lock is re-entrant, so a handler that queues another subject during this
                // loop adds it to the same queue, and it fires in this same frame.
                while(eventQueue.Count > 0)
                {
                    ISubject subject = eventQueue.Dequeue();
                    if (subject != null)
                    {
                        subject.Trigger();
                    }
                }

            }
        }
    }

    public void TriggerInMainThread(ISubject subject)
    {
        lock (eventLock)
        {
            eventQueue.Enqueue(subject);
        }
    }

    public void Trigger(ISubject subject)
    {
        if(subject != null)
        {
            subject.Trigger();
        }
    }



}
