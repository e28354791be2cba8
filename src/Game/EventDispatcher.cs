/*
 * Registry that maps event type strings to ordered lists of listener delegates. AddEventListener
 * and RemoveEventListener work on a copy of the stored list and then put the copy back into the
 * dictionary. DispatchEvent calls the listeners for the event's type in the order they were added.
 * Every read goes through getListenerListByType, which returns a copy, so callers never touch the
 * stored lists directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public class EventDispatcher : IEventDispatcher
    {
        /// <summary>
        /// Within one type's list a listener appears at most once. A type whose list becomes empty
        /// through RemoveEventListener is removed from the dictionary.
        /// </summary>
        Dictionary<string, List<EventListener>> m_eventList;


        /** A ctor (nah) */
        public EventDispatcher()
        {
            m_eventList = new Dictionary<string, List<EventListener>>();
        }

        public bool AddEventListener(string _type, EventListener _listener)
        {
            bool bReturn = false;

            // If the same listener is already registered for this type, the method returns false
            // and changes nothing. The same delegate can still be registered under other types.
            if (HasEventListener(_type, _listener).Equals(false))
            {
                List<EventListener> listenerList = new List<EventListener>();

                if (hasEventType(_type))
                {
                    // Existing listeners keep their order, and the new one is appended to the end
                    // of the copied list, which then replaces the old entry.
                    listenerList = getListenerListByType(_type);

                    m_eventList.Remove(_type);
                }
                listenerList.Add(_listener);
                m_eventList.Add(_type, listenerList);

                bReturn = true;
            }
            return bReturn;
        }

        public bool RemoveEventListener(string _type, EventListener _listener)
        {
            bool bReturn = false;

            // Returns false and changes nothing if the type or the listener is not registered.
            if (hasEventType(_type) && getListenerListByType(_type).Contains(_listener))
            {
                List<EventListener> listenerList = getListenerListByType(_type);

                m_eventList.Remove(_type);

                bReturn = listenerList.Remove(_listener);

                if (bReturn)
                {
                    // When the last listener is removed, the type is not added back, so
                    // hasEventType returns false for it afterwards.
                    if (0 < listenerList.Count)
                        m_eventList.Add(_type, listenerList);
                    else
                        listenerList = null;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Drops every type and listener and leaves a new empty dictionary in place.
        /// </summary>
        public void RemoveAllEventListener()
        {
            List<string> listenerTypeList = new List<string>();

            Dictionary<string, List<EventListener>>.KeyCollection keyList = m_eventList.Keys;

            foreach (string type in keyList)
            {
                listenerTypeList.Add(type);
            }

            while (0 < listenerTypeList.Count)
            {
                string type = listenerTypeList[0];
                listenerTypeList.Remove(type);

                m_eventList.Remove(type);
            }

            listenerTypeList.Clear();
            listenerTypeList = null;


            m_eventList.Clear();
            m_eventList = new Dictionary<string, List<EventListener>>();
        }

        public bool DispatchEvent(IEvent _event)
        {
            bool bReturn = false;

            // Returns false if nothing is registered for the event's type; otherwise it calls each
            // listener in registration order and returns true.
            if (hasEventType(_event.GetEventType()))
            {
                // The loop runs over a copy, so a listener that adds or removes listeners during
                // dispatch does not break the iteration. Such changes take effect on the next
                // dispatch.
                List<EventListener> listenerList = getListenerListByType(_event.GetEventType());

                foreach (EventListener listener in listenerList)
                {
                    listener(_event);
                }

                bReturn = true;
            }

            return bReturn;
        }

        public bool HasEventListener(string _type, EventListener _listener)
        {
            bool bReturn = false;

            if (hasEventType(_type) && getListenerListByType(_type).Contains(_listener))
                bReturn = true;

            return bReturn;
        }

        private bool hasEventType(string _type)
        {
            return m_eventList.ContainsKey(_type);
        }

        /// <summary>
        /// Always returns a new list, which is empty for an unknown type. Changing the returned
        /// list does not change the registry.
        /// </summary>
        private List<EventListener> getListenerListByType(string _type)
        {
            List<EventListener> returnList = new List<EventListener>();

            if (hasEventType(_type))
            {
                foreach (EventListener listener in m_eventList[_type])
                {
                    returnList.Add(listener);
                }
            }

            return returnList;
        }
    }
}
