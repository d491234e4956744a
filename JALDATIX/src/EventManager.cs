/*
 * Provides one process-wide SubjectAggregation, created lazily the first time Instance is read,
 * through which global events are subscribed and obtained.
 */
using UnityEngine;


public class EventManager : SubjectAggregation
{
    // Singlton class
    static EventManager instance;
    static void createInstance()
    {
        instance = new EventManager();
    }
    public static  EventManager Instance
    {
        get
        {
            if (instance == null)
            {
                createInstance();
            }
            return instance;
        }
    }
}
