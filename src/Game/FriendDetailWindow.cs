/*
 * Defines the friend records a friend-detail popup works with, and the popup's lookup of its
 * widgets. mSnsFriend holds a friend's social profile fields, and mGameFriend extends it with
 * in-game flags and progress. The window resolves its profile texture, labels and buttons by path
 * under Container_0 when init is called. Awake only runs the base setup and then _setComponent.
 */
using Evrera;
using UnityEngine;

namespace Game
{
    public class mSnsFriend
    {
        public string mid;
        public bool showProfile;
        public string displayName;
        public string pictureUrl;
        public string statusMessage;
        public bool invited;
    }

    public class mGameFriend : mSnsFriend
    {
        /// <summary>
        /// Per-friend switches for sending or requesting hearts and requesting keys; together with
        /// activeStage and score they add game state on top of the inherited social profile.
        /// </summary>
        public bool enableHeartSend;
        public bool enableHeartRequest;
        public bool enableKeyRequest;
        public int activeStage;
        public long score;
    }

    public class FriendDetailWindow : MonoWindow
    {
        UITextureLoader _userProfile;
        UILabel _userName;
        UILabel _userIntroduce;
        UILabel _stageNum;
        UILabel _starNum;
        UILabel _pvpInfo;

        ButtonForNGUI _btnClose;
        ButtonForNGUI _btnHeartSend;
        ButtonForNGUI _btnHeartRequest;

        #region Lifecycle
        protected override void _onAwake()
        {
            // Base setup runs first, so the window is initialised before this class's own
            // component step.
            base._onAwake();

            _setComponent();
        }

        /// <summary>
        /// Each widget is found by a fixed hierarchy path under this window's transform, so
        /// renaming or moving a child in the prefab leaves the matching field unresolved.
        /// </summary>
        public override void init()
        {
            _userProfile = Finder.findChild<UITextureLoader>(transform, "Container_0/ProfileBG/Texture");
            _userName = Finder.findChild<UILabel>(transform, "Container_0/UserText/UserName");
            _userIntroduce = Finder.findChild<UILabel>(transform, "Container_0/UserText/UserIntroduce");
            _stageNum = Finder.findChild<UILabel>(transform, "Container_0/UserText/StageLabel");
            _starNum = Finder.findChild<UILabel>(transform, "Container_0/UserText/StarLabel");
            _pvpInfo = Finder.findChild<UILabel>(transform, "Container_0/UserText/PVPInfo");

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/Title/BtnClose");
            _btnHeartSend = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BottomContainer/BtnSend");
            _btnHeartRequest = Finder.findChild<ButtonForNGUI>(transform, "Container_0/BottomContainer/BtnRequest");
        }

        void _setComponent()
        {

        }
        #endregion
    }
}
