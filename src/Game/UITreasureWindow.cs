using UnityEngine;
using Spine.Unity;
using Spine;
using Evrera;
using Api;

namespace Game
{
    /// <summary>
    /// Plays a Spine animation once, then reveals a reward icon, amount, effect and close button.
    /// show starts track 0 without looping and hides the info parts. It also adds a Complete
    /// handler that reveals the info and hides the Spine object, and an Event handler that plays
    /// the sound named by each event. The reward comes from param["goods"] as an STGoodsList; a
    /// null param hides the window right away. These handlers are added again on each show call.
    /// </summary>
    public class UITreasureWindow : MonoWindow
    {
        private ButtonForNGUI _btnClose;

        private UISprite _spItem;
        private UILabel _txtItem;

        private GameObject _objSpine;
        private GameObject _objEff;
        protected override void _onAwake()
        {
            base._onAwake();
        }

        public override void init()
        {
            base.init();
            initInstances();
            _initialized = true;
        }

        public override void show()
        {
            base.show();
            _objSpine.SetActive(true);
            SkeletonAnimation skeletonAni = _objSpine.GetComponent<SkeletonAnimation>();
            skeletonAni.state.SetAnimation(0, "animation", false);
            skeletonAni.state.Complete += (TrackEntry trackEntry) =>
            {
                onComplete();
            };

            skeletonAni.state.Event += HandleEvent;

            EnableInfoGroup(false);

            if (param == null)
            {
                hide();
                return;
            }

            STGoodsList obj = param["goods"] as STGoodsList;
            string icon = ProductInspector.instance.ItemIcon(obj.goodsType);

            _spItem.spriteName = icon;
            // N0 adds group separators, so an amount of 12000 shows as "x 12,000" with a comma
            // separator.
            _txtItem.text = "x " + obj.amount.ToString("N0");
        }

        private void initInstances()
        {
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
            _btnClose.onMouseClick += onClickBtn;

            _spItem = Finder.findChild<UISprite>(transform, "spItem");
            _txtItem = Finder.findChild<UILabel>(transform, "spItem/txtItem");
            _objSpine = Finder.findChild(transform, "spine").gameObject;

            _objEff = Finder.findChild(transform, "Effect").gameObject;
            EnableInfoGroup(false);

        }

        private void HandleEvent(TrackEntry entry, Spine.Event e)
        {
            if (e == null)
                return;

            if (e.data == null)
                return;

            // A non-empty event name is passed to SoundManager as the sound to play.
            if (!string.IsNullOrEmpty(e.Data.Name))
            {
                Debug.Log("Playsound :" + e.Data.Name);
                SoundManager.instance.play(e.Data.Name, 0f, 1, 1f, -1f);
            }
        }

        /// <summary>
        /// Toggles the icon, amount label, effect and close button together, skipping any that were
        /// not found.
        /// </summary>
        private void EnableInfoGroup(bool isEnable)
        {
            if (_spItem != null)
                _spItem.gameObject.SetActive(isEnable);

            if (_objEff != null)
                _objEff.SetActive(isEnable);

            if (_txtItem != null)
                _txtItem.gameObject.SetActive(isEnable);

            if (_btnClose != null)
                _btnClose.gameObject.SetActive(isEnable);
        }

        private void onComplete()
        {
            EnableInfoGroup(true);
            _objSpine.SetActive(false);
        }

        private void onClickBtn(MouseEvent2D evt)
        {
            // Only the close button hides the window.
            if (evt.target == _btnClose)
            {
                hide();
                return;
            }
        }
    }
}
