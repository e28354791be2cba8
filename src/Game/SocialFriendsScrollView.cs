/*
 * Shows the player's game friends in a recycled scroll list and handles each row's actions:
 * sending a heart, asking for a heart, removing the friend and opening a mini profile. SetUI
 * starts everything. Without a Facebook id it shows the login prompt; otherwise it requests the
 * first 30 friends, and the reply turns each friend into a BaseModel row and registers it in
 * UserDB. Send and remove clicks travel from a row through callFromGridItem into the view, which
 * calls the server and then edits _models and hands them back to the list. _strSelectedMid and
 * _strMid carry the chosen friend from each request to its reply handler, and
 * onLoadFriendListEvent reports the row count against the page size of 30.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Api;
using Evrera.Net;

namespace Game
{
    public class SocialFriendsScrollView : EndlessScrollView2
    {
        /// <summary>
        /// Row models in list order. Each holds the friend object plus the name, picUrl, mid,
        /// category and heart flags that GridItem.display reads. The list stays null until the
        /// first friend list reply with a gameFriends array arrives.
        /// </summary>
        List<BaseModel> _models;
        /// <summary>
        /// mid of the friend a heart was last sent to. _onLoadSendHeart reads it for the notice
        /// name, the row flag and the UserDB entry.
        /// </summary>
        string _strSelectedMid;
        /// <summary>
        /// mid of the friend being removed. It is set only once the confirm dialog returns ok, and
        /// _onLoadRemoveFriend reads it.
        /// </summary>
        string _strMid;

        public SocialFriendsScrollView() { }

        /// <summary>
        /// Raised with (rows in the list, 30) after a load or a removal. The 30 matches the count
        /// requested from the server, so loading 12 friends gives (12, 30) and removing one then
        /// gives (11, 30).
        /// </summary>
        public event Action<int, int> onLoadFriendListEvent;

        protected override void _onAwake()
        {
            base._onAwake();
            // Layout for this list: 61 units of padding, rows spaced 133 apart, and each row built
            // from the nested GridItem type.
            padding = 61.0f;
            cellSpaceY = 133.0f;
            itemType = typeof(GridItem);
        }

        public void SetUI()
        {
            // Rows route their send and remove clicks through this callback, so it has to be set
            // before those buttons can do anything.
            callFromGridItem = _callFromGridItem;
        
        	// A player with no facebookId gets the login prompt in the empty panel, and no friend
        	// request is sent.
        	if ( String.IsNullOrEmpty( Player.instance.m.facebookId ) )
        	{
        		_displayEmpty( true, Languages.instance.find("FB_FRIEND_REC_LOGIN") );
        	}
        	else
        	{
        		_reqFriendsList();
        	}
        }

        /// <summary>
        /// Dispatches a row action by the type key the row wrote just before calling. send and
        /// remove go to the server; any other type is ignored.
        /// </summary>
        void _callFromGridItem(BaseModel m)
        {
            string strMid = m["mid"] as string;

            switch (m["type"] as string)
            {
                case "send":
                    _reqSendHeart(strMid);
                    break;

                case "remove":
                    _reqRemoveFreind(strMid);
                    break;
            }
        }

        void _reqSendHeart(string sMid)
        {
            // Stored so the reply handler can find the row and the friend's name once the server
            // answers.
            _strSelectedMid = sMid;
            Http http = new Http();
            http["receiverMid"] = sMid;
            http.send("post/send/heart", "get", _onLoadSendHeart);

            // Marks the row as unable to send before the server replies, and only the first row
            // with a matching mid is changed. The edited models are then handed back to the list.
            for (int i=0; i<_models.Count; i++ )
            {
                if ( _models[i]["mid"].ToString() == _strSelectedMid )
                {
                    _models[i]["enableHeartSend"] = false;
                    break;
                }
            }

            setModels(_models);
            sync();
        }

        /// <summary>
        /// Removal goes through a yes/no dialog first. The mid rides in the dialog parameters and
        /// comes back in the model passed to _onCloseConfirmRemoveFriend.
        /// </summary>
        void _reqRemoveFreind( string sMid )
        {
        	WindowParam param = new WindowParam();
		    param["msg"] = "정말 삭제하시겠습니까?";
		    param["sMid"] = sMid;
		    param.onClose = _onCloseConfirmRemoveFriend;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgAskDialog( param );
        }

        void _onCloseConfirmRemoveFriend(BaseModel m)
        {
        	// Any answer other than ok ends here, leaving the friend and the list untouched.
        	if( !Convert.ToBoolean(m["ok"] ) )
        	return;
        
        	_strMid = m["sMid"] as string;
        	
        	Http http = new Http();	
        	http["friendMid"] = _strMid;
        	http.send("social/friends/remove", "get", _onLoadRemoveFriend);
        }

        /// <summary>
        /// Runs after the server answers the removal. It shows the notice naming the friend, drops
        /// the first matching row, pushes the shorter list back and reports the new count.
        /// </summary>
        void _onLoadRemoveFriend(Response res)
        {
        	_showWindowRemoveFriend( UserDB.instance.findSnsFriend( _strMid).displayName );

            for (int i = 0; i < _models.Count; i++)
            {
                if (_models[i]["mid"].ToString() == _strMid)
                {
                    _models.RemoveAt(i);
                    break;
                }
            }
            
	        setModels( _models.ToArray() );
	        sync();

            // Listeners get the remaining row count, not a server total.
            if (onLoadFriendListEvent != null)
                onLoadFriendListEvent(_models.Count, 30);
        }

        void _showWindowRemoveFriend(string strName)
        {
			WindowParam param = new WindowParam();
		    param["msg"] = Languages.instance.find("REMOVE_FRIEND",strName);
		    WindowsManager.instance.notify<UINotification>( "ui/ui_notifyWindow", param );
        }

        /// <summary>
        /// Shows the heart-sent notice naming the friend found in UserDB by mid, then turns off
        /// sending for that friend in both the row models and the UserDB entry.
        /// </summary>
        void _onLoadSendHeart(Response res)
        {
        	WindowParam param = new WindowParam();
		    param["msg"] = Languages.instance.find("HEART_SENT", UserDB.instance.findGameFriend(_strSelectedMid).displayName );
		    WindowsManager.instance.notify<UINotification>( "ui/ui_notifyWindow", param );

            // Unlike the loop in _reqSendHeart, this one does not stop at the first match, so
            // every row with that mid is updated.
            for (int i = 0; i < _models.Count; i++)
            {
                if (_models[i]["mid"].ToString() == _strSelectedMid)
                {
                    _models[i]["enableHeartSend"] = false;
                }
            }

            Api.STGameFriend gf = UserDB.instance.findGameFriend(_strSelectedMid);

            // If the friend is missing from UserDB, only the rows change.
            if (gf != null)
                gf.enableHeartSend = false;

            sync();
        }

        void _reqFriendsList()
        {
            // Always asks for the first page: start 0, count 30.
            Http http = new Http();
            http["start"] = 0;
            http["count"] = 30;
            http.send("social/friends/game", "get", _onLoadFriendsList);
        }

        /// <summary>
        /// Shows or hides the empty panel and sets its message. Nothing happens when the panel or
        /// its txt label is missing.
        /// </summary>
        void _displayEmpty(bool isEmpty, string strmsg)
        {
        	if ( empty != null)
            {
                UILabel label = Finder.findChild<UILabel>(empty, "txt");
                
                if ( label != null )
                {
                    empty.SetActive(isEmpty);
                    label.text = strmsg;	
                }
            }
        }

        void _onLoadFriendsList(Response res)
        {
            // A reply without a gameFriends array is logged and dropped, leaving _models and the
            // list as they were.
            if (res.result.gameFriends == null)
            {
                MonoConsole.warnning("404 not found, gameFriends");
                return;
            }
            
            // Rebuilds the models from scratch on each load, so model i always matches
            // gameFriends[i].
            _models = new List<BaseModel>();
            for (int i = 0; i < res.result.gameFriends.Length; i++)
            {
                _models.Add(new BaseModel());

                _models[i]["gamefriend"] = res.result.gameFriends[i];
                _models[i]["name"] = res.result.gameFriends[i].displayName;
				_models[i]["picUrl"] = res.result.gameFriends[i].pictureUrl;
				_models[i]["mid"] = res.result.gameFriends[i].mid;
				_models[i]["category"] = "game";
				_models[i]["enableHeartSend"] = res.result.gameFriends[i].enableHeartSend;
				_models[i]["enableHeartRequest"] = res.result.gameFriends[i].enableHeartRequest;

                // Each friend is cached in UserDB so the heart notice can later look up the name
                // by mid.
                UserDB.instance.add( res.result.gameFriends[i] );
            }
            
            // An empty reply shows the invite prompt instead of rows; a non-empty one hides the
            // panel.
            if ( _models.Count <= 0 )
            {
            	_displayEmpty( true, Languages.instance.find("FB_FRIEND_REC_INVITE") );
            }
            else
            {
                _displayEmpty( false, String.Empty );
            }
            

            setModels(_models);
            display(0);

            if (onLoadFriendListEvent != null)
                onLoadFriendListEvent(res.result.gameFriends.Length, 30);
        }

        /// <summary>
        /// One recycled row of the friends list. It reads its model from param, passes send and
        /// remove clicks up to the view, and handles profile and heart-request clicks itself.
        /// </summary>
        class GridItem : GridItemBase2
        {
            UILabel _txtName;
            UITexture _character_0;
            UITexture _profilePic;

            UISprite _spBG;
            /// <summary>
            /// Background colour as the row was built. It is restored on odd rows because rows are
            /// reused for different models.
            /// </summary>
            Color _originBgColor;

            ButtonForNGUI _btnProfile;
            ButtonForNGUI _btnSend;
            ButtonForNGUI _btnRemove;
            ButtonForNGUI _btnRequest;
            UISprite _spFrame;

            protected override void _onAwake()
            {
                base._onAwake();
                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _character_0 = Finder.findChild<UITexture>(transform, "character_0");
                _profilePic = Finder.findChild<UITexture>(transform, "profilePic");
                // The profile picture and its button are the same child, so tapping the picture
                // opens the mini profile.
                _btnProfile = Finder.findChild<ButtonForNGUI>(transform, "profilePic");
                _spBG = Finder.findChild<UISprite>(transform, "spBG");

                _btnSend = Finder.findChild<ButtonForNGUI>(transform, "btns/btnSend");
                _btnRemove = Finder.findChild<ButtonForNGUI>(transform, "btns/btnRemove");
                _btnRequest = Finder.findChild<ButtonForNGUI>(transform, "btns/btnRequest");
                _spFrame = Finder.findChild<UISprite>(transform, "profilePic/profileBox");

                // All four buttons share one handler, which tells them apart by the event target.
                _btnSend.onMouseClick = _onClickEvent;
                _btnRemove.onMouseClick = _onClickEvent;
                _btnProfile.onMouseClick = _onClickEvent;
                _btnRequest.onMouseClick = _onClickEvent;

                _originBgColor = _spBG.color;
            }

            void _onClickEvent(MouseEvent2D evt)
            {
                // Without a callback no button acts, including profile and request.
                if (callFromGridItem == null)
                    return;

                if (evt.target == _btnSend)
                {
                    // The action type is written into the row's own model before the model is
                    // passed up, so the view reads mid and type from the same object.
                    param["type"] = "send";
                    callFromGridItem(param);
                }
                else if (evt.target == _btnRemove)
                {
                    param["type"] = "remove";
                    callFromGridItem(param);
                }
                else if (evt.target == _btnProfile)
                {
                    WindowsManager.instance.showMiniProfile(param["mid"].ToString(), null);
                }
                else if (evt.target == _btnRequest)
                {
                    _reqHeartAsk();
                }
            }

            /// <summary>
            /// Asks the server to have this friend send a heart. The reply is handled in this row,
            /// not in the view.
            /// </summary>
            void _reqHeartAsk()
            {
                Http http = new Http();
                http["receiverMid"] = param["mid"];
                http.send("post/request/heart", "get", _onLoadHeartAsk);
            }

            void _onLoadHeartAsk(Response res)
            {
                // A 200 reply with msg SUCCESS shows a dialog naming the friend and greys out the
                // request button when that dialog closes. A 200 with any other msg shows nothing,
                // and any other code shows the network error dialog.
                if (res.code == 200)
                {
                    if (res.msg == "SUCCESS")
                    {
                        WindowParam okParam = new WindowParam();
                        okParam["msg"] = string.Format(Languages.instance.find("POST_REQ_NAME"), param["name"]);
                        okParam.aniType = WindowAniType.POP;
                        okParam.onClose = _onCloseHeartAsk;
                        WindowsManager.instance.ShowMsgDialog(okParam);
                    }
                }
                else
                {
                    WindowParam errParam = new WindowParam();
                    errParam["msg"] = Languages.instance.find("WIFI_ERROR");
                    errParam.aniType = WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(errParam);
                }
            }

            void _onCloseHeartAsk(BaseModel m)
            {
                // Greys out the request button so it cannot be pressed again on this row.
                _btnRequest.spriteNameDisable = "btn_gray";
                _btnRequest.enable = false;
            }

            protected override void _onSetModel()
            {

            }

            /// <summary>
            /// Setting enable to true shows the send button; setting it to false shows its disabled
            /// twin btnSendDis. Either way, one of the two is visible.
            /// </summary>
            public override bool enable
            {
                set
                {
                    base.enable = value;
                    Finder.findChild(transform, "btns/btnSend").gameObject.SetActive(value);
                    Finder.findChild(transform, "btns/btnSendDis").gameObject.SetActive(!value);
                }
            }

            public override void display()
            {
                if (param == null)
                    return;

                // The model's picture URL is unescaped before loading. If the friend has a
                // Facebook id, a second load for the same mid is started with the Facebook picture
                // URL.
                ProfileLoaderManager.instance.load( param["mid"].ToString(), WWW.UnEscapeURL(param["picUrl"].ToString()), _profilePic );
                _txtName.text = param["name"].ToString();

                STGameFriend gf = param["gamefriend"] as STGameFriend;
                if (gf != null && !String.IsNullOrEmpty(gf.facebookId))
                {
                    string fbPicUrl = BaseSingleton<FBManager>.Instance.GetPictureURL(gf.facebookId);
                    ProfileLoaderManager.instance.load( param["mid"].ToString(), fbPicUrl, _profilePic );
                }

                // MakePixelPerfect resizes the texture to its image, so the old scale is saved
                // first and put back afterwards.
                Vector3 scale = _character_0.transform.localScale;
                EnumCharacter[] characters = param["characters"] as EnumCharacter[];
                if (characters != null && 0 < characters.Length)
                {
                    _character_0.mainTexture = CharacterInspector.instance.getTexture(characters[0].ToString());
                    _character_0.MakePixelPerfect();
                    _character_0.transform.localScale = scale;
                }

                // Friends who can still receive a heart show btnSend; the others show btnSendDis.
                enable = Convert.ToBoolean(param["enableHeartSend"]);

                // Even rows (0, 2, 4 and so on) get the fixed tint RGB (255, 236, 204) written as
                // 0 to 1 floats, so 236/255 is about 0.925. Odd rows take back the original
                // colour.
                if (modelIndex % 2 == 0)
                {
                    _spBG.color = new Color(1.0F, 236 / 255.0F, 204 / 255.0F);
                }
                else
                {
                    _spBG.color = _originBgColor;
                }

                // The sprite names are set on every display because the row may come from a model
                // whose request button was greyed. enableHeartRequest then decides whether the
                // button can be pressed.
                _btnRequest.spriteNameDisable = "btn_gray";
                _btnRequest.spriteNameMouseUp = "btn_yellow";
                _btnRequest.enable = Convert.ToBoolean(param["enableHeartRequest"]);
            }
        }
    }
}
