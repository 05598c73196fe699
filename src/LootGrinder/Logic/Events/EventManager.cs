using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LootGrinder.Logic.Events
{
    /// <summary>
    /// This is a singleton object that hands each queued event to the listeners of its type on the next update.
    /// <para>
    /// Access in the project should be done via the Instance property:
    /// EventManager.Instance.XXXX (Method call)
    /// </para>
    /// </summary>
    public sealed class EventManager
    {
        private Dictionary<EventType, List<EventListener>> listeners = new Dictionary<EventType, List<EventListener>>();
        private List<Event> queue = new List<Event>();

        public static EventManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Drops the events still queued; the listeners stay, since the singletons add them in their constructors.
        /// </summary>
        public void Initialize()
        {
            queue.Clear();
        }

        public void AddListener(EventListener listener, EventType type)
        {
            if (!listeners.ContainsKey(type))
                listeners.Add(type, new List<EventListener>());
            listeners[type].Add(listener);
        }

        public void QueueEvent(Event evt)
        {
            queue.Add(evt);
        }

        /// <summary>
        /// Dispatches the events queued so far; events queued meanwhile wait for the next update.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            List<Event> events = queue;
            queue = new List<Event>();

            foreach (Event evt in events)
            {
                if (listeners.ContainsKey(evt.EventType))
                {
                    foreach (EventListener listener in listeners[evt.EventType].ToArray())
                        listener(evt);
                }
            }
        }

        #region Instance
        private static readonly EventManager instance = new EventManager();
        #endregion
    }
}
