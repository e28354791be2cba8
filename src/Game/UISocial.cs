/*
 * Runs the social window. Five tabs swap the component on one shared scroll view: invitation
 * rewards, friends, received requests, recommendations and couples. It also shows a tip bar and
 * handles Facebook login, friend upload and invites. init finds every child object and then opens
 * the friends tab; show sets the bottom button text by whether the player has a facebookId. A
 * Facebook link runs FBManager Init, then LoginFB, then GetMyFriendList, then a post to
 * social/facebook/put. The reply stores the id, reopens the friends tab and may show a reward
 * popup. The _isRefresh flag only decides whether the already-linked notice appears.
 */
using Api;
using Facebook.Unity;
using Evrera;
using Evrera.Net;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// 소셜
    /// </summary>
    public class UISocial : MonoWindow
    {
        /// <summary>
        /// Number of tabs. It sizes both the tab array and the tip array, so tip keys run from
        /// UI_SOCIAL_TIP_0 to UI_SOCIAL_TIP_4.
        /// </summary>
        public static readonly int TAB_NUM = 5;

        private class Tab : ButtonForNGUI
        {
            protected override void _onAwake()
            {
                base._onAwake();
            }

            /// <summary>
            /// 활성화?
            /// </summary>
            /// <param name="isActive">Is active.</param>
            public void activate(bool isActive)
            {
                // The active tab uses sprite tab_01 and the others use tab_02. _onClickTab clears
                // every tab before activating the clicked one.
                if (isActive)
                {
                    GetComponent<UISprite>().spriteName = "tab_01";
                }
                else
                {
                    GetComponent<UISprite>().spriteName = "tab_02";
                }
            }
        }

        /// <summary>
        /// Tip line under the tabs, with a sync button and tip text laid out by a UITable.
        /// setUISocial must run before a phonebook reply, because the reply handler reopens the
        /// friends tab through _uiSocial.
        /// </summary>
        private class TipBar : MonoObject
        {
            private UISocial _uiSocial;
            private UITable _table;
            private ButtonForNGUI _btnSync;
            private UILabel _txtTip;

            private string _syncStr;    // 전화번호 연동 문구
            private string[] _tipStrs;  // 탭 별 팁

            protected override void _onAwake()
            {
                base._onAwake();

                _table = GetComponent<UITable>();
                _btnSync = Finder.findChild<ButtonForNGUI>(transform, "btnSync");
                _txtTip = Finder.findChild<UILabel>(transform, "txtTip");

                _btnSync.onMouseClick = _onMouseClick;
                // The sync button starts hidden, and the table is laid out once without it.
                _btnSync.gameObject.SetActive(false);
                _table.Reposition();

                _tipStrs = new string[TAB_NUM];

                // Loads one localized tip per tab, keyed by tab index.
                for (int i = 0; i < _tipStrs.Length; i++)
                    _tipStrs[i] = Languages.instance.find("UI_SOCIAL_TIP_" + i);

                _syncStr = Languages.instance.find("UI_SOCIAL_TIP_SYNC");
            }

            public void setUISocial(UISocial uiSocial)
            {
                _uiSocial = uiSocial;
            }

            public void updateUI(int tabIndex)
            {
                _updateSyncBtn(tabIndex);
                _updateTxtTip(tabIndex);
            }

            private void _updateSyncBtn(int tabIndex)
            {
                // Padding and button visibility are reset first, so leaving tab 1 restores the
                // plain layout. Only tab 1 can show the button, and then the table gets -20
                // horizontal padding. Reposition runs last so the layout picks up the change.
                _table.padding = Vector2.zero;
                _btnSync.gameObject.SetActive(false);

                if (tabIndex == 1)
                {
                    _table.padding = _isEnableSync() ? new Vector2(-20, 0) : Vector2.zero;
                    _btnSync.gameObject.SetActive(_isEnableSync());
                }

                _table.Reposition();
            }

            private void _updateTxtTip(int tabIndex)
            {
                // An index past the tip array leaves the previous text in place. Tab 1 with sync
                // enabled shows the sync text instead of its tip.
                if (tabIndex >= _tipStrs.Length)
                    return;

                if (tabIndex == 1 && _isEnableSync())
                {
                    _txtTip.text = _syncStr;
                    return;
                }

                _txtTip.text = _tipStrs[tabIndex];
            }

            /// <summary>
            /// Logs and returns false. _updateSyncBtn therefore keeps the button hidden, and
            /// _updateTxtTip uses the regular tab 1 tip.
            /// </summary>
            private bool _isEnableSync()
            {
                MonoConsole.log("social use android native : _isEnableSync");

                return false;
            }

            private void _onMouseClick(MouseEvent2D evt)
            {
                MonoConsole.log("social use android native : _onMouseClick");
                // Returns early on any OS other than Android.
                if (GameConfig.os != GameConfig.OS.ANDROID)
                    return;
            }

            private void _onRequestPermissionResult(string msg)
            {
                MonoConsole.log("social use android native : _onRequestPermissionResult");
            }

            /// <summary>
            /// 전화번호 연동하여 친구 추천
            /// </summary>
            private void _reqFriendsPhonebook()
            {
                // Sends the player's phone number and all contact numbers, as CSV, from
                // AndroidBridge to social/friends/phonebook. The reply handler logs and reopens
                // the friends tab without reading the response.
                Http http = new Http();
                http["myPhone"] = AndroidBridge.instance.getMyPhoneNumber();
                http["friendPhones"] = AndroidBridge.instance.getAllUserPhoneNumberFilterCSV();
                http.send("social/friends/phonebook", "post", _onLoadFriendsPhonebook);
            }

            private void _onLoadFriendsPhonebook(Response res)
            {
                MonoConsole.log("_onLoadFriendsPhonebook");
                _uiSocial.onClickTabSocialFriends();
            }
        }

        // private
        private UILabel _txtTitle;
        private ButtonForNGUI _btnClose;
        private ButtonForNGUI _btnFindFriend;
        private UILabel _txtBotBtn;      // 버튼하단 문구
        private Tab[] _btnTabs;
        private InvitationRewardsPanel _invitationRewards;
        private Transform[] _originItems;
        private GameObject _scrollview;
        private GameObject _empty;
        private UILabel _txtEmpty;
        private UILabel _txtFriendCount;
        private TipBar _tipBar;
        private ButtonForNGUI _btnRefresh;

        private string _strFBID;
        private string _strProfilePicUrl;
        /// <summary>
        /// Set by the refresh button and cleared only in _initInstances. While set, a linked reply
        /// without rewards shows no already-linked notice.
        /// </summary>
        private bool _isRefresh;    // 갱신 요청

        public UISocial ( )
        { }

        /// <summary>
        /// Children are found before the friends tab opens, because _onClickTab uses the tab array,
        /// scroll view and tip bar.
        /// </summary>
        public override void init()
        {
            base.init();

            _initInstances();

            onClickTabSocialFriends();

            _initialized = true;
        }

        public override void show()
        {
            base.show();
            setButtonUI();
        }

        /// <summary>
        /// 친구 버튼
        /// </summary>
        public void onClickTabSocialFriends()
        {
            // Builds a click event on tab 1, so opening the friends tab from code takes the same
            // path as a user click.
            _onClickTab(new MouseEvent2D { target = _btnTabs[1], type = TouchState.MOUSE_CLICK });
        }

        private void _initInstances()
        {
            _txtTitle = Finder.findChild<UILabel>(transform, "Container_0/foundation/frame/spWindowTitle/spBg/Label_Title");
            _txtTitle.text = Languages.instance.find("SOCIAL_TITLE");

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            _btnClose.onMouseEvent = _onMouseEvent;

            _btnFindFriend = Finder.findChild<ButtonForNGUI>(transform, "Container_0/btnFindFriend");
            _btnFindFriend.onMouseClick = _onFindFriendBtn;
            _txtBotBtn = Finder.findChild<UILabel>(transform, "Container_0/btnFindFriend/txt");

            // 등록된 친구 없을시.
            _empty = Finder.findChild(transform, "Container_0/scrollview/empty").gameObject;
            _empty.SetActive(false);
            _txtFriendCount = Finder.findChild<UILabel>(transform, "Container_0/txtFriendCount");

            // 초대 보상
            _invitationRewards = Finder.findChild<InvitationRewardsPanel>(transform, "Container_0/invitationRewards");

            _scrollview = Finder.findChild(transform, "Container_0/scrollview").gameObject;

            _btnTabs = new Tab[TAB_NUM];

            for (int i = 0; i < _btnTabs.Length; i++)
            {
                // Tabs are found as tab_0 to tab_4, and each one stores its index here.
                // _onClickTab relies on that index to choose the tab's content.
                _btnTabs[i] = Finder.findChild<Tab>(transform, "Container_0/tab_" + i);
                _btnTabs[i].index = i;
                _btnTabs[i].onMouseClick = _onClickTab;
            }


            // Item templates, in order: friends, requested, recommend, couple. _onClickTab maps
            // tabs 1 to 4 onto indexes 0 to 3 and hands them to the scroll views as itemOrigin.
            // They are hidden here.
            _originItems = new Transform[] {
                Finder.findChild(transform, "Container_0/scrollview/grid/itemOriginFriends"),
                Finder.findChild(transform, "Container_0/scrollview/grid/itemOriginRequested"),
                Finder.findChild(transform, "Container_0/scrollview/grid/itemOriginRecommend"),
                Finder.findChild(transform, "Container_0/scrollview/grid/itemOriginCouple") };

            for (int i = 0; i < _originItems.Length; i++)
                _originItems[i].gameObject.SetActive(false);

            _txtEmpty = Finder.findChild<UILabel>(transform, "Container_0/scrollview/empty/txt");

            _tipBar = Finder.findChild<TipBar>(transform, "Container_0/tipBar");
            _tipBar.setUISocial(this);

            // fb 갱신버튼
            _btnRefresh = Finder.findChild<ButtonForNGUI>(transform, "Container_0/btnRefresh");
            _btnRefresh.onMouseClick = (MouseEvent2D evt) => {
                onClickRefresh();
            };
            // Refresh is visible only once a facebookId exists. _onCompleteConnectFB repeats this
            // check after each 200 reply.
            _btnRefresh.gameObject.SetActive(!string.IsNullOrEmpty(Player.instance.m.facebookId));

            _isRefresh = false;
        }

        // fb 갱신.
        private void onClickRefresh()
        {
            // Marks the flow as a refresh, then starts the same FBManager Init and login chain as
            // the find-friend button.
            _isRefresh = true;
            BaseSingleton<FBManager>.Instance.Init(_onFBLogin);
        }

        private void setButtonUI()
        {
            if (string.IsNullOrEmpty(Player.instance.m.facebookId))
                _txtBotBtn.text = Languages.instance.find("FB_FRIEND_LOGIN");
            else
                _txtBotBtn.text = Languages.instance.find("FB_FRIEND_INVITE");
        }

        private void _onFindFriendBtn(MouseEvent2D evt)
        {
            // Without a facebookId the button starts login and friend upload; with one it starts
            // the invite flow. setButtonUI shows the matching text.
            if (string.IsNullOrEmpty(Player.instance.m.facebookId))
                BaseSingleton<FBManager>.Instance.Init(_onFBLogin);
            else
                BaseSingleton<FBManager>.Instance.Init(_onFBInviteFriends);
        }

        private void _onFBInviteFriends()
        {
            BaseSingleton<FBManager>.Instance.FacebookInvite(string.Empty, string.Empty);
        }

        // 페이스북 로그인
        private void _onFBLogin()
        {
            BaseSingleton<FBManager>.Instance.LoginFB(_onLoginResult);
        }

        private void _onLoginResult(ILoginResult res)
        {
            // On error the flow stops and nothing changes. Otherwise the id is stored on the
            // player before the friend list is fetched, and a later non-200 server reply clears it
            // again.
            if (!string.IsNullOrEmpty(res.Error))
            {
                MonoConsole.log("facebook login err : " + res.Error);
                return;
            }

            _strFBID = res.AccessToken.UserId;
            Player.instance.m.facebookId = _strFBID;

            BaseSingleton<FBManager>.Instance.GetMyFriendList(_onGetFBFriends);
        }

        private void _onGetFBFriends(BaseModel m)
        {
            Http http = new Http();
            http["facebookId"] = _strFBID;
            // picUrl and friend come from the model that FBManager passes back. _strFBID was set
            // by _onLoginResult.
            http["facebookPicUrl"] = m["picUrl"];
            http["facebookFriendIds"] = m["friend"];
            http.send("social/facebook/put", "post", _onCompleteConnectFB);
        }

        private void _onCompleteConnectFB(Response res)
        {
            // Only code 200 with msg SUCCESS stores the id, refreshes the button text and reloads
            // the friends tab. Rewards in the reply open the reward popup; with none, the
            // already-linked notice shows unless _isRefresh is set. Any non-200 code clears the
            // player's picture URL and facebookId.
            if (res.code == 200)
            {
                if (res.msg == "SUCCESS")
                {
                    Player.instance.m.facebookId = _strFBID;

                    setButtonUI();
                    onClickTabSocialFriends();

                    if (res.result.facebookLinkRewards != null)
                    {
                        WindowParam fbRewardPopparam = new WindowParam();
                        fbRewardPopparam["msg"] = Languages.instance.find("FB_LOGIN_REWARD");
                        fbRewardPopparam["item"] = res.result.facebookLinkRewards;
                        WindowsManager.instance.dialogue<UIFBRewadPop>("ui/ui_fbRewadPopup", fbRewardPopparam);
                    }
                    else
                    {
                        if (_isRefresh == false)
                            WindowsManager.instance.ShowMsgDialog(Languages.instance.find("FACEBOOK_ALREADY"));
                    }
                }

                // Runs for every 200 reply, including replies whose msg is not SUCCESS.
                _btnRefresh.gameObject.SetActive(!string.IsNullOrEmpty(Player.instance.m.facebookId));
            }
            else
            {
                Player.instance.pictureUrl = string.Empty;
                Player.instance.m.facebookId = string.Empty;
            }
        }

        private void _onCloseFindFriend(BaseModel m)
        {
            // A null model or a missing requestMid does nothing. Otherwise that member is removed
            // from the recommend scroll view, if one is present.
            if (m == null || m["requestMid"] == null)
                return;

            if (_scrollview.GetComponent<SocialRecommendScrollView>() == null)
                return;

            _scrollview.GetComponent<SocialRecommendScrollView>().removeModel(m["requestMid"].ToString());
        }

        private void _onItemMouseEvent(MouseEvent2D evt)
        {
            if (evt.type != TouchState.MOUSE_CLICK)
                return;

            GridItemBase item = evt.target as GridItemBase;
            // Only grid items whose data category is "invite" react, by opening the
            // being-developed notice.
            if (null != (evt.target as GridItemBase) && "invite" == item.data["category"].ToString())
            {
                WindowsManager.instance.beingDeveloped();
            }
        }

        private void _onMouseEvent(MouseEvent2D evt)
        {
            if (evt.type != TouchState.MOUSE_CLICK)
                return;
            // Only a click on the close button hides the window.
            if (evt.target == _btnClose)
                hide();
        }

        // 탭
        private void _onClickTab(MouseEvent2D evt)
        {
            Tab tab = evt.target as Tab;
            if (null == tab)
                return;

            // Every tab switch hides invitation rewards. Any EndlessScrollView2 is reset and
            // destroyed immediately, before the chosen tab adds its own scroll component.
            _invitationRewards.gameObject.SetActive(false);

            if (_scrollview.GetComponent<EndlessScrollView2>() != null)
            {
                _scrollview.GetComponent<EndlessScrollView2>().reset();
                DestroyImmediate(_scrollview.GetComponent<EndlessScrollView2>());
            }

            for (int i = 0; i < _btnTabs.Length; i++)
                _btnTabs[i].activate(false);
            _btnTabs[tab.index].activate(true);

            // The friend count is visible only on tab 1. It shows "-/-" until the scroll view
            // reports counts through _onLoadFriendListEvent.
            _txtFriendCount.gameObject.SetActive(false);
            switch (tab.index)
            {
                case 0: // 초대
                    _invitationRewards.show();
                    _invitationRewards.reqHttp();
                    break;
                case 1: // 친구
                    SocialFriendsScrollView socialFriendsScrollView = _scrollview.AddComponent<SocialFriendsScrollView>();
                    socialFriendsScrollView.itemOrigin = _originItems[0];
                    socialFriendsScrollView.empty = _empty;
                    socialFriendsScrollView.onLoadFriendListEvent += _onLoadFriendListEvent;

                    //친구 수.
                    _txtFriendCount.gameObject.SetActive(true);
                    _txtFriendCount.text = "-/-";

                    _empty.SetActive(false);
                    socialFriendsScrollView.SetUI();
                    break;
                case 2: // 받은요청
                    // Tabs 2 to 4 add their scroll component, pass in the template and the empty
                    // panel, set the empty text and start with the panel hidden.
                    _scrollview.AddComponent<SocialRequestedScrollview>().itemOrigin = _originItems[1];
                    _scrollview.GetComponent<SocialRequestedScrollview>().empty = _empty;
                    SetEmptyMsg("도착한 친구 요청 메시지가 없습니다.");
                    _empty.SetActive(false);
                    break;
                case 3: // 추천친구
                    _scrollview.AddComponent<SocialRecommendScrollView>().itemOrigin = _originItems[2];
                    _scrollview.GetComponent<SocialRecommendScrollView>().empty = _empty;
                    SetEmptyMsg("오늘은 더 이상 추천 친구가 없어요.\n내일 다시 시도해 주세요!");
                    _empty.SetActive(false);
                    break;

                case 4: // 커플
                    _scrollview.AddComponent<SocialCoupleScrollView>().itemOrigin = _originItems[3];
                    _scrollview.GetComponent<SocialCoupleScrollView>().empty = _empty;
                    SetEmptyMsg("커플 요청 메시지가 없습니다.");
                    _empty.SetActive(false);
                    break;
            }


            // Runs for every tab, including tab 0.
            _tipBar.updateUI(tab.index);
        }

        public void SetEmptyMsg(string strMsg)
        {
            _txtEmpty.text = strMsg;
        }

        /// <summary>
        /// 친구수 가져오기 넘겨주기
        /// </summary>
        private void _onLoadFriendListEvent(int currFriendCount, int maxFriendCount)
        {
            // Pads each count to at least two digits: 3 and 50 give "03/50", while 120 stays
            // "120".
            _txtFriendCount.text = string.Format("{0:00}/{1:00}", currFriendCount, maxFriendCount);
        }
    }
}
