using System;
using UnityEngine;

namespace GameLog
{
    /// <summary>
    /// Base of every analytics record LogMan sends: the record's public fields become its JSON
    /// value.
    /// </summary>
    [Serializable]
    public class EventLog
    {
        /// <summary>
        /// The record as JSON, the "value" of a {"type":...,"value":...} action; type is the name the action is
        /// sent under (the wrapper holds it, so the value itself carries only the record's own fields).
        /// </summary>
        public virtual string ToJson(string type)
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// Reports the event to the publishing channel's analytics. This build has no channel SDK, so the event
        /// stays with LogMan's own log.
        /// </summary>
        public virtual void SendChannelEvent(string eventName)
        {
        }
    }
}
