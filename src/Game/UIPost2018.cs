/*
 * A two-tab post window: tab 0 lists messages and tab 1 lists social friends. Each list is a
 * component added to a shared scroll view when its tab is chosen. The friends tab also shows the
 * friend count, the refresh button, and a bottom button whose label depends on whether the player
 * has a Facebook ID. Linking Facebook runs as a chain of callbacks. FBManager.Init leads to
 * LoginFB, then _onLoginResult stores the user ID and GetMyFriendList runs. _onGetFBFriends then
 * posts the ID, the picture URL and the friend IDs to the server. Finally _onCompleteConnectFB
 * reloads the friends tab. _isRefresh lets the refresh path skip the already-linked message.
 */
using UnityEngine;
using System;
using Evrera;
using Evrera.Net;

namespace Game {
    public class UIPost2018 : MonoWindow {
        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnFindFriend;
        private ButtonForNGUI _btnRefresh;
        private UILabel _txtFriendCount;
        private InvitationRewardsPanel _invitationRewards;

        private Tab[] _btnTabs;
        private UILabel[] _txtTabNames;
        private GameObject _scrollview;
        private Transform[] _originItems;
        private GameObject _empty;
        private UILabel _txtBotBtn;
        private string _strFBID;
        private bool _isRefresh;
        private UILabel _txtTitle;

        private ButtonForNGUI _btnrequest;

		///////////////////////////////////////////////////
		#region implementation
        public UIPost2018() { }

        protected override void _onAwake() {
            base._onAwake();
            _initInstances();
        }

        public override void init() {
            base.init();

            for (int i = 0; i < _btnTabs.Length; ++i) {
                var tab = (EnumPostNewType)i;
                // Tab 0 reads the "newGift" parameter and tab 1 reads "newFriends2018", because
                // the keys are EnumPostNewType names taken by index.
                var isNewMark = System.Convert.ToBoolean(base.param[tab.ToString()]);
                if (_btnTabs[i] != null) {
                    _btnTabs[i].isNew(isNewMark);
                }
            }
            // Opening tab 0 first builds the message list and clears that tab's new-mark.
            _onClickTab(new MouseEvent2D() { target = _btnTabs[0], type = TouchState.MOUSE_CLICK });

            _initialized = true;
        }

        private void onClickRefresh() {
            // Flags this login as a refresh, so _onCompleteConnectFB stays silent when the server
            // returns no link reward.
            _isRefresh = true;
            // This is the same Init-then-login chain that the find-friend button starts for a
            // player without a Facebook ID.
            BaseSingleton<FBManager>.Instance.Init(_onFBLogin);
        }

        private void _initInstances() {
            _txtTitle = Finder.findChild<UILabel>(transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
            _txtTitle.text = Languages.instance.find("POST_TITLE");

            // The template order sets the tab count and mapping: index 0 is the message item and
            // index 1 is the friend item.
            _originItems = new Transform[] {
                Finder.findChild(transform, "scrollview/grid/itemOriginMessage"),
				Finder.findChild(transform, "scrollview/grid/itemOriginFriends")
            };

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;

            _btnFindFriend = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnFindFriend");
            _btnFindFriend.onMouseClick = _onFindFriendBtn;
            // Stays hidden until the friends tab is opened.
            _btnFindFriend.gameObject.SetActive(false);

            _txtBotBtn = Finder.findChild<UILabel>(transform, "foundation/btnFindFriend/txt");

            _txtFriendCount = Finder.findChild<UILabel>(transform, "foundation/txtFriendCount");
            _invitationRewards = Finder.findChild<InvitationRewardsPanel>(transform, "foundation/invitationRewards");


            _btnRefresh = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnRefresh");
            _btnRefresh.onMouseClick = (MouseEvent2D evt) => {
                onClickRefresh();
            };
            // At start, refresh is offered only to a player who already has a Facebook ID.
            // _onClickTab later hides it for tab 0 and shows it for tab 1 whatever the ID.
            _btnRefresh.gameObject.SetActive(!string.IsNullOrEmpty(Player.instance.m.facebookId));
            _isRefresh = false;

            _btnTabs = new Tab[_originItems.Length];
            _txtTabNames = new UILabel[_btnTabs.Length];

            // Looks up "tab_0" and "tab_1" and starts both unselected with no new-mark.
            for (int nTab = 0; nTab < _btnTabs.Length; ++nTab) {
                _btnTabs[nTab] = Finder.findChild<Tab>(transform, "tab_" + nTab);
                _btnTabs[nTab].index = nTab;
                _btnTabs[nTab].effect = BUTTON_EFFECT.SCALE;
                _btnTabs[nTab].onMouseClick = _onClickTab;
                _btnTabs[nTab].GetComponent<UISprite>().spriteName = "tab_02";
                _btnTabs[nTab].isNew(false);
                _btnTabs[nTab].activate(false);
                _txtTabNames[nTab] = Finder.findChild<UILabel>(_btnTabs[nTab].transform, "txt");
            }

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview").gameObject;
            _empty = Finder.findChild(transform, "scrollview/empty").gameObject;
            _empty.SetActive(false);

            for (int i = 0; i < _originItems.Length; ++i) {
                _originItems[i].gameObject.SetActive(false);
            }
        }

        private void _onLoadFriendListEvent(int currFriendCount, int maxFriendCount) {
            // {0:00} pads each number to two digits, so 7 of 50 friends shows "07/50". Values of
            // 100 or more print all their digits.
            _txtFriendCount.text = string.Format("{0:00}/{1:00}", currFriendCount, maxFriendCount);
        }

        private void _onClickTab(MouseEvent2D evt) {
            var xButton = evt.target;
            if (null == xButton) {
                return;
            }

            // DestroyImmediate removes the old list at once, so only the newly added component is
            // found on the shared scroll view.
            if (null != _scrollview.GetComponent<EndlessScrollView2>()) {
                _scrollview.GetComponent<EndlessScrollView2>().reset();
                UnityEngine.Object.DestroyImmediate(_scrollview.GetComponent<EndlessScrollView2>());
            }

            for (int i = 0; i < _btnTabs.Length; ++i) {
                _btnTabs[i].activate(false);
            }

            _btnTabs[xButton.index].isNew(false);
            _btnTabs[xButton.index].activate(true);
            // Both friend-only buttons are hidden first and shown again only in case 1.
            _btnRefresh.gameObject.SetActive(false);
            _btnFindFriend.gameObject.SetActive(false);
            switch (xButton.index) {
                case 0:
                    _scrollview.AddComponent<PostMessageScrollview2018>().itemOrigin = _originItems[0];
                    // Tab 0 writes the shared empty label's text; tab 1 only hides the empty
                    // object.
                    UILabel emptyMsg = Finder.findChild<UILabel>(_empty.transform, "txt");
                    emptyMsg.text = Languages.instance.find("POST_EMPTY");
                    _scrollview.GetComponent<PostMessageScrollview2018>().empty = _empty;
                    break;
                case 1:
                    _btnRefresh.gameObject.SetActive(true);
                    _btnFindFriend.gameObject.SetActive(true);
                    var script = _scrollview.AddComponent<SocialFriendsScrollView>();
                    script.itemOrigin = _originItems[1];
                    script.empty = _empty;

                    // Every tab click adds a fresh component, so this handler is attached once per
                    // list. The label shows "-/-" until the first count arrives.
                    script.onLoadFriendListEvent += _onLoadFriendListEvent;
                    _txtFriendCount.gameObject.SetActive(true);
                    _txtFriendCount.text = "-/-";
                    _empty.SetActive(false);
                    // SetUI runs after itemOrigin, empty and the count handler are in place, so a
                    // count raised during SetUI still reaches the label.
                    script.SetUI();
                    setButtonUI();
                    break;
            }
            
        }

        private void setButtonUI() {
            // With no Facebook ID the bottom button offers login; with one it offers a friend
            // invite, matching _onFindFriendBtn.
            if (string.IsNullOrEmpty(Player.instance.m.facebookId)) {
                _txtBotBtn.text = Languages.instance.find("FB_FRIEND_LOGIN");
            } else {
                _txtBotBtn.text = Languages.instance.find("FB_FRIEND_INVITE");
            }
        }

        /// <summary>
        /// Opens the friends tab as if it were clicked. A successful Facebook link also uses this
        /// to rebuild the list.
        /// </summary>
        public void onClickTabSocialFriends() {
            this._onClickTab (new MouseEvent2D () {
                target = _btnTabs[1],
                type = TouchState.MOUSE_CLICK
            });
        }
        
        private void _onCompleteConnectFB(Api.Response res) {
            // Only code 200 counts as an answer. Any other code clears the stored picture URL and
            // the Facebook ID that _onLoginResult set.
            if(res.code == 200) {
                // On "SUCCESS" the login's ID is kept and the button label and friend list
                // refresh. Then either the link reward popup or, when not refreshing, the
                // already-linked message appears.
                if(res.msg == "SUCCESS") {
                    Player.instance.m.facebookId = _strFBID;
                    setButtonUI();
                    onClickTabSocialFriends();
                    if (res.result.facebookLinkRewards != null) {
                        WindowParam param = new WindowParam();
                        param["msg"] = Languages.instance.find("FB_LOGIN_REWARD");
                        param["item"] = res.result.facebookLinkRewards;
                        WindowsManager.instance.dialogue<UIFBRewadPop>("ui/ui_fbRewadPopup", param);
                    } else {                        
                        if(!_isRefresh)
                            WindowsManager.instance.ShowMsgDialog(Languages.instance.find("FACEBOOK_ALREADY"));
                    }
                }
                // This runs for every 200 response, including messages other than "SUCCESS", so
                // the refresh button follows whatever ID is now stored.
                _btnRefresh.gameObject.SetActive(!string.IsNullOrEmpty(Player.instance.m.facebookId));
            }
            else {
                Player.instance.pictureUrl = string.Empty;
                Player.instance.m.facebookId = string.Empty;
            }
        }

        private void _onGetFBFriends(BaseModel m) {
            // The request combines the user ID saved from the login with the picture URL and
            // friend IDs that GetMyFriendList returned in m.
            Http http = new Http();
            http["facebookId"] = _strFBID;
            http["facebookPicUrl"] = m["picUrl"];
            http["facebookFriendIds"] = m["friend"];
            http.send("social/facebook/put", "post", _onCompleteConnectFB);
        }
        private void _onLoginResult(Facebook.Unity.ILoginResult res) {
            // A login error ends the chain and leaves the stored ID unchanged.
            if(!string.IsNullOrEmpty(res.Error)) {
                MonoConsole.log("facebook login err : " + res.Error);
                return;
            }            
            _strFBID = res.AccessToken.UserId;
            // The ID is stored before the server confirms it. _onCompleteConnectFB clears it again
            // if the server does not answer with 200.
            Player.instance.m.facebookId = _strFBID;
            BaseSingleton<FBManager>.Instance.GetMyFriendList(_onGetFBFriends);           
        }

        private void _onFBLogin() {                            
            BaseSingleton<FBManager>.Instance.LoginFB(_onLoginResult);
        }

        private void _onFBInviteFriends() {
            BaseSingleton<FBManager>.Instance.FacebookInvite("", "");
        }

        private void _onFindFriendBtn(MouseEvent2D evt) {
            // Both branches go through FBManager.Init first: without a Facebook ID they start the
            // login chain, and with one they open a friend invite.
            if (string.IsNullOrEmpty(Player.instance.m.facebookId)) {
                BaseSingleton<FBManager>.Instance.Init(_onFBLogin);
            } else {
                BaseSingleton<FBManager>.Instance.Init(_onFBInviteFriends);
            }
        }

        private void _onClickClose(MouseEvent2D evt)  {
            hide();
        }
		#endregion
		///////////////////////////////////////////////////
		#region internal-class
		private class Tab : ButtonForNGUI
		{
            /// <summary>
            /// Both children are found in _onAwake, and activate and isNew rely on them.
            /// </summary>
            public GameObject icon;
            public GameObject newMark;

            protected override void _onAwake() {
                base._onAwake();

                icon = Finder.findChild(transform, "icon").gameObject;
                newMark = Finder.findChild(transform, "new").gameObject;
            }

            /// <summary>
            /// The selected tab shows its icon and the "tab_01" sprite; the others hide the icon
            /// and use "tab_02".
            /// </summary>
            public void activate(bool isActive) {
                icon.SetActive(isActive);

                if(isActive) {
                    GetComponent<UISprite>().spriteName = "tab_01";
                }
                else {
                    GetComponent<UISprite>().spriteName = "tab_02";
                }
            }

            public void isNew(bool isNewMark) {
                // A null newMark is logged instead of being used.
                if (newMark != null) {
                    newMark.SetActive(isNewMark);
                }
                else {
                    MonoConsole.log("newMark is null");
                }
            }
		}
        /// <summary>
        /// init uses these names as window parameter keys, and their order maps to tab indices 0
        /// and 1.
        /// </summary>
        private enum EnumPostNewType {
            newGift, newFriends2018
        }

        #endregion
        ///////////////////////////////////////////////////
        #region Callback
        public delegate void NewNotifi(bool[] arr);
        #endregion
    }
}
