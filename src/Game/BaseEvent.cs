/*
 * Base event object that holds a type string and the object the event starts from, both fixed at
 * construction. EventDispatcher.DispatchEvent reads the type through GetEventType to choose which
 * listeners to call. Subclasses add their own payload fields and type strings.
 */
using UnityEngine;

namespace Game
{
    public class BaseEvent : IEvent
    {
        /// <summary>
        /// These are shared event type names. Subclasses such as GameEvent and SocketEvent declare
        /// further names.
        /// </summary>
        public const string CREATE = "create";
        public const string INITIALIZE = "initialize";
        public const string START = "start";
        public const string CHANGE = "change";
        public const string COMPLETE = "complete";	//성공(완료)	
        public const string FINISH = "finish";
        public const string SELECTED = "selected";
        public const string DESTROY = "destroy";
        public const string UPDATE = "update";
        public const string LOADING = "loading"; 
        public const string CONFIRM = "confirm";
        public const string CANCEL = "cancel";
        public const string OPEN = "open";
        public const string OPENTILE = "opentile";

        public const string CLOSE = "close";
        public const string CONTINUE = "continue";
        public const string PAUSE = "pause";
        public const string RESUME = "resume";

        public const string SHOW = "show";
        public const string HIDE = "hide";

        public const string ERROR = "error";	//에러: 에러 발생시

        /// <summary>
        /// These fields are set only in the constructor and have no setters, so an event's type and
        /// target cannot change after it is created.
        /// </summary>
        private string m_type;
        private object m_target;

        // 초기화 Construct 
        public BaseEvent(string _type, object _target)
        {
            m_type = _type;
            m_target = _target;
        }
        #region auto-generated property - type of the event used to identify related event handler(s)

        /// <summary>
        /// The returned string is the key that EventDispatcher looks up in its listener table.
        /// </summary>
        public string GetEventType()
        {
            return m_type;
        }
        #endregion

        #region auto-generated property - *initial* target of the event

        /// <summary>
        /// Returns the object given at construction. Dispatching does not replace it.
        /// </summary>
        public object GetTarget()
        {
            return m_target;
        }
        #endregion

    }
}
