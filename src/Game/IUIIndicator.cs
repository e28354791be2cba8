/*
 * Indicator objects that can be shown, hidden, and dispatch events.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public interface IUIIndicator : IEventDispatcher
    {
        void Show();
        void Hide();
    }
}
