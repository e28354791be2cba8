namespace Game
{
    public delegate void EventListener( IEvent _event );

    /// <summary>
    /// An event is identified by a type string plus an arbitrary target object.
    /// </summary>
    public interface IEvent
    {
        string GetEventType();
        object GetTarget();
    }

    /// <summary>
    /// Every member except RemoveAllEventListener takes an event-type string, so listeners are
    /// grouped by that string and not by event class.
    /// </summary>
    public interface IEventDispatcher
    {
        /// <summary>
        /// 이벤트 핸들러를 추가한다.
        /// </summary>
        bool AddEventListener( string _type, EventListener _listener );

        /// <summary>
        /// 이벤트 핸들러를 제거한다.
        /// </summary>
        bool RemoveEventListener( string _type, EventListener _listener );

        /// <summary>
        /// 모든 이벤트를 제거한다.
        /// </summary>
        void RemoveAllEventListener();

        /// <summary>
        /// 이벤트를 전달한다.
        /// </summary>
        bool DispatchEvent( IEvent _event );

        /// <summary>
        /// 해당 타입의 이벤트 핸들러가 있는지 확인한다.
        /// </summary>
        bool HasEventListener( string _type, EventListener _listener );
    }
}
