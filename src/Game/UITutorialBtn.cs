/*
 * Puts a pulsing copy of a given button on this window. SetInit clones the button under this
 * window's transform at the same world position and scale, and makes a click on the copy hide the
 * window. It also adds a TweenScale that swings the copy between normal size and 110% over 0.8
 * seconds. Calling SetInit again destroys the previous copy first.
 */
using Evrera;
using System;
using UnityEngine;

namespace Game
{
    public class UITutorialBtn : MonoWindow
    {
        private GameObject _objButtons;

        public UITutorialBtn()
        {
        }

        protected override void _onAwake()
        {
            base._onAwake();
        }

        public void SetInit(ref ButtonForNGUI objBtn)
        {
            if (this._objButtons != null)
            {
                UnityEngine.Object.DestroyObject(this._objButtons);
            }
            if (objBtn != null)
            {
                this._objButtons = UnityEngine.Object.Instantiate<GameObject>(objBtn.gameObject);
                this._objButtons.transform.SetParent(base.transform);
                this._objButtons.transform.localScale = objBtn.transform.localScale;
                this._objButtons.transform.localRotation = Quaternion.identity;
                // The position is set in world space after SetParent, so the copy sits exactly
                // over the original whatever this window's transform is.
                this._objButtons.transform.position = objBtn.transform.position;
            }
            // On the first call objBtn must be non-null, or _objButtons is still null here.
            ButtonForNGUI buttonForNGUI = this._objButtons.GetComponent<ButtonForNGUI>();
            if (buttonForNGUI == null)
            {
                buttonForNGUI = this._objButtons.AddComponent<ButtonForNGUI>();
            }
            buttonForNGUI.onMouseClick = (evt) => 
            {
                this.hide();
            };
            this._initialized = true;
            TweenScale tweenScale = this._objButtons.AddComponent<TweenScale>();
            tweenScale.from = Vector3.one;
            tweenScale.to = new Vector3(1.1f, 1.1f, 1.1f);
            tweenScale.style = UITweener.Style.PingPong;
            tweenScale.duration = 0.8f;
        }

    }
}
