/*
 * Keeps one multicast delegate per event name in a single lazily created instance. Attaching adds
 * a handler, detaching removes one occurrence, and dispatching calls every attached handler in the
 * order attached.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Keeps the listeners by event name and dispatches events to them.
    /// </summary>
    public class EventsMgr
    {
        private static EventsMgr m_instance;
        public static EventsMgr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new EventsMgr();
                }
                return m_instance;
            }
        }

        private Dictionary<string, Action<object>> m_dictEvent = new Dictionary<string, Action<object>>();

        public void AttachEvent(string name, Action<object> handler)
        {
            Action<object> old;
            m_dictEvent.TryGetValue(name, out old);
            // For a new name old is null, and null plus the handler is just the handler. Attaching
            // the same handler twice makes it run twice per dispatch.
            m_dictEvent[name] = old + handler;
        }

        public void DetachEvent(string name, Action<object> handler)
        {
            Action<object> old;
            if (m_dictEvent.TryGetValue(name, out old))
            {
                m_dictEvent[name] = old - handler;
            }
        }

        public void DispatchEvent(string name, object data)
        {
            Action<object> handler;
            // After the last handler is detached, the entry stays with a null value, which this
            // check skips.
            if (m_dictEvent.TryGetValue(name, out handler) && handler != null)
            {
                handler(data);
            }
        }
    }
}
