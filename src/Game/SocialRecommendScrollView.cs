/*
 * Lists recommended players, popular ones first and then friend recommendations, and lets the
 * player send a friend invite from each row. The request goes out as soon as the view wakes. The
 * reply rebuilds _models, stores every user in UserDB and shows the list from the top. A row's
 * request click comes back through callFromGridItem and the invite is sent for that mid; on reply,
 * a notice is shown and the row is removed. _strSelectedMid links each invite to its reply.
 */
using UnityEngine;
using Evrera;
using System;
using System.Collections.Generic;
using Evrera.Net;
using Api;

namespace Game
{
    public class SocialRecommendScrollView : EndlessScrollView2
    {
        /// <summary>
        /// Row models. The list is created empty in _onAwake so that removeModel and _onLoadHttp
        /// can use it before any reply arrives.
        /// </summary>
        List<BaseModel> _models;
        string _strSelectedMid;

        protected override void _onAwake()
        {
            base._onAwake();
            
            padding = 61.0f;
            cellSpaceY = 133.0f;
            itemType = typeof(GridItem);
            // Rows call this with their own model when their request button is clicked.
            callFromGridItem = _onClickReqRequestFriendBtn;

            _models = new List<BaseModel>();
            // No setup call is needed, because the recommendation request is sent from _onAwake.
            _reqHttp();
        }

        void _onClickReqRequestFriendBtn(BaseModel m)
        {
            _reqRequestFriend(m["mid"].ToString());
        }

        void _reqRequestFriend(string sMid)
        {
            _strSelectedMid = sMid;
            Http http = new Http();
            http["inviteeMid"] = sMid;
            http.send("social/friends/game/invite", "get", _onLoadRequestFriend);
        }

        void _onLoadRequestFriend(Response res)
        {
            WindowParam param = new WindowParam();
            // The name is looked up in UserDB by mid, which finds the user because _addModels
            // stored each recommended user there.
            param["msg"] = Languages.instance.find("REQUEST_ADD_FRIEND" , UserDB.instance.findSnsFriend(_strSelectedMid).displayName );
            WindowsManager.instance.notify<UINotification>( "ui/ui_notifyWindow", param );
            removeModel(_strSelectedMid);
            _updateRequestTodayDestiny(_strSelectedMid);
        }

        /// <summary>
        /// Public, so other code can drop a recommended user. Only the first row with that mid is
        /// removed, and the list is pushed back even when nothing matched.
        /// </summary>
        public void removeModel(string mid)
        {
            for (int i = 0; i < _models.Count; i++)
            {
                if (_models[i]["mid"].ToString() == mid)
                {
                    _models.RemoveAt(i);
                    break;
                }
            }

            setModels(_models.ToArray());
            sync();
        }

        void _updateRequestTodayDestiny(string mid)
        {
        }

        void _reqHttp()
        {
            Http http = new Http();
            http.send("social/friends/recommend", "get", _onLoadHttp);
        }

        void _onLoadHttp(Response res)
        {

            // Entries are nulled and the list cleared, so the new reply fully replaces the old
            // rows.
            for (int i = 0; i < _models.Count; i++)
            {
                _models[i] = null;
            }

            _models.Clear();



            // The call order sets the list order: every popular user comes before every friend
            // recommendation.
            _setModelsByPopular(res.result.recommendPopular);
            _setModelsByFriends(res.result.recommendFriends);

            setModels(_models);
            display(0);
        }

        void _setModelsByPopular( STGameFriend[] recommendPopular )
        {
            _addModels(recommendPopular);
        }

        void _setModelsByFriends( STGameFriend[] recommendFriends )
        {
            _addModels(recommendFriends);
        }

        /// <summary>
        /// One row per user, who is also stored in UserDB, so the invite notice can find the name.
        /// </summary>
        void _addModels( STGameFriend[] users )
        {
            if (users == null)
                return;

            for (int i = 0; i < users.Length; i++)
            {
                BaseModel m = new BaseModel();
                m["gamefriend"] = users[i];
                m["name"] = users[i].displayName;
                m["picUrl"] = users[i].pictureUrl;
                m["mid"] = users[i].mid;
                // Only the user's one chosen character goes into the array that the row's display
                // reads.
                m["characters"] = new EnumCharacter[] { users[i].userCharacter.character };
                // Users already invited are stored as sent, which hides the row's request button.
                m["sent"] = users[i].invited;
                _models.Add(m);

                UserDB.instance.add(users[i]);
            }
        }

        class GridItem : GridItemBase2
        {
            UILabel _txtName;
            UITexture _character_0;
            UITexture _profilePic;
            /// <summary>
            /// Guards _onAwake so its lookups and handler wiring run once, even if it is called
            /// again.
            /// </summary>
            bool _initialized;
            bool _disabled;

            UISprite _spBG;
            Color _originBgColor;

            ButtonForNGUI _btnRequest;
            ButtonForNGUI _btnProfile;
            
            protected override void _onAwake()
            {
                if (_initialized)
                    return;

                base._onAwake();
                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _character_0 = Finder.findChild<UITexture>(transform, "character_0");
                _profilePic = Finder.findChild<UITexture>(transform, "profilePic");
                _btnProfile = Finder.findChild<ButtonForNGUI>(transform, "profilePic");

                _spBG = Finder.findChild<UISprite>(transform, "spBG");

                _btnRequest = Finder.findChild<ButtonForNGUI>(transform, "btnRequest");
                _originBgColor = _spBG.color;
                _btnRequest.onMouseClick = _onClickReqRequest;
                _btnProfile.onMouseClick = _onClickProfile;

                _initialized = true;
            }

            void _onClickProfile(MouseEvent2D evt)
            {
                // Opens the mini profile from the full user object rather than from the mid alone.
                WindowsManager.instance.showMiniProfile(param["gamefriend"] as STGameFriend, null);
            }

            void _onClickReqRequest(MouseEvent2D evt)
            {
                if (callFromGridItem != null)
                {
                    callFromGridItem(param);
                }
            }

            protected override void _onSetModel()
            {
                
            }

            /// <summary>
            /// Setting enable shows or hides the request button itself.
            /// </summary>
            public override bool enable
            {
                set
                {
                    base.enable = value;
                    Finder.findChild(transform, "btnRequest").gameObject.SetActive(value);
                }
            }

            public override void display()
            {
                if (param == null)
                    return;

                _txtName.text = param["name"].ToString();

                ProfileLoaderManager.instance.load( param["mid"].ToString(),param["picUrl"].ToString(), _profilePic );

                Vector3 scale = _character_0.transform.localScale;
                EnumCharacter[] characters = param["characters"] as EnumCharacter[];
                if (characters != null && 0 < characters.Length)
                {
                	_character_0.mainTexture = CharacterInspector.instance.getTexture(characters[0].ToString());
                    _character_0.MakePixelPerfect();
                    _character_0.transform.localScale = scale;

                }

                // Already-invited users show no request button.
                enable = !Convert.ToBoolean(param["sent"]);

                // Same striping as the friends list: even rows are tinted and odd rows get back
                // the original colour.
                if (modelIndex % 2 == 0)
                {
                    _spBG.color = new Color(1.0F, 236 / 255.0F, 204 / 255.0F);
                }
                else
                {
                    _spBG.color = _originBgColor;
                }
            }
        }

    }
}
