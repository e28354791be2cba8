/*
 * Shows a message in the child label named "Label" of an empty-mailbox panel. Both show methods
 * set the same text, and the heart handler only opens the being-developed notice.
 */
using UnityEngine;

namespace Game
{
    public class PostEmpty : MonoBehaviour
    {
        private UILabel _message;
        private Evrera.ButtonForNGUI _btnHart;

        void Awake()
        {
            _message = Finder.findChild<UILabel>(transform, "Label");
        }

        public void showFriendEmpty(string msg)
        {
            _message.text = msg;
        }

        public void showSystemEmpty(string msg)
        {
            _message.text = msg;
        }

        private void _onRequestHart(Evrera.MouseEvent2D evt)
        {
            WindowsManager.instance.beingDeveloped();
        }
    }
}
