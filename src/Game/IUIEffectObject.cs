/*
 * Effect objects shown toward an end position, stoppable, and dispatching events.
 */
using UnityEngine;
using ConstDefine;
using JsonFx.Json;

namespace Game
{
    public interface IUIEffectObject : IEventDispatcher
    {
        void Show( Vector3 _endPos );
        void Stop();
    }
}
