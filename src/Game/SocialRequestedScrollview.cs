/*
 * Lists pending friend requests sent to the player and lets them accept or deny each one. The
 * first 30 requests are fetched when the view wakes and turned into row models. A yes or no click
 * writes deny into the row's model and raises the row's mouse event with the row as the target;
 * the view then sends the accept call with that choice. On reply it shows the accept or deny
 * notice, caches an accepted friend in UserDB and removes the row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using Api;

namespace Game
{
    public class SocialRequestedScrollview : EndlessScrollView2
    {
        /// <summary>
        /// Row models, one per requesting user in server order, set by _onLoadList.
        /// </summary>
        List<BaseModel> _models;
        /// <summary>
        /// mid of the latest accept or deny, read by _onLoadAccept to find the row to drop.
        /// </summary>
        string _sMid;

        /// <summary>
        /// Whether the latest answer was a denial; it picks the notice and decides whether UserDB
        /// is updated.
        /// </summary>
        bool _isDeny;


        protected override void _onAwake()
        {
            base._onAwake();
            cellSpaceY = 126.0f;
            padding = 61.0f;
            itemType = typeof(GridItemRequested);
            // This list takes row actions through onMouseEventItem rather than callFromGridItem.
            onMouseEventItem = _onItemMouseEvent;

            _reqList();
        }

        void _onItemMouseEvent(MouseEvent2D evt)
        {
            // Only clicks act; every other touch state is ignored.
            if (evt.type != TouchState.MOUSE_CLICK)
                return;
            GridItemBase2 item = evt.target as GridItemBase2;
            // deny is only written by the yes or no button, so a row whose model has no deny value
            // yet does nothing. Rows with enable false are skipped too.
            if( true == item.enable && item.param["deny"] != null)
            	_reqAccept( item.param["mid"].ToString(), Convert.ToBoolean(item.param["deny"]) );
        }

        void _reqList()
        {
            // Asks for the first 30 requests only: start 0, count 30.
            Http http = new Http();
            http["start"] = 0;
            http["count"] = 30;
            http.send("social/friends/requested", "get", _onLoadList);
        }

        void _onLoadList(Response res)
        {
            _models = new List<BaseModel>();
            for (int i = 0; i < res.result.friendRequestedUsers.Length; i++)
            {
                _models.Add(new BaseModel());

                _models[i]["gamefriend"] = res.result.friendRequestedUsers[i];
                _models[i]["name"] = res.result.friendRequestedUsers[i].displayName;
                _models[i]["picUrl"] = res.result.friendRequestedUsers[i].pictureUrl;

                _models[i]["mid"] = res.result.friendRequestedUsers[i].mid;
                _models[i]["category"] = "requested";
                // accepted is always false here, so every row starts with its yes and no buttons
                // shown.
                _models[i]["accepted"] = false;
            }

            setModels(_models);
            display(0);
        }

        void _reqAccept(string sMid, bool isDeny)
        {
            // The mid and choice are kept in fields for _onLoadAccept. Each reply sets its own
            // request's values before reading them.
            _sMid = sMid;
            _isDeny = isDeny;

            Http http = new Http();
            http["inviterMid"] = sMid;
            http["deny"] = isDeny;
            http.send("social/friends/game/accept", "get", res => { _sMid = sMid; _isDeny = isDeny; _onLoadAccept(res); });
        }

        void _onLoadAccept(Response res)
        {
            WindowParam param = new WindowParam();
            // A denied request only shows the notice. An accepted one also adds the new friend
            // from the reply to UserDB.
            if (_isDeny)
            {
                param["msg"] = Languages.instance.find("DENY_FRIEND");
            }
            else
            {
                param["msg"] = Languages.instance.find("ACCEPT_FRIEND");
                UserDB.instance.add(res.result.acceptedGameFriend);
            }

            WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", param);

            // The handled request leaves the list either way: the first row with that mid is
            // removed and the list pushed back.
            for (int i = 0; i < _models.Count; i++)
            {
                if (_models[i]["mid"].ToString() == _sMid)
                {
                    _models.RemoveAt(i);
                    break;
                }
            }

            setModels(_models.ToArray());
            sync();
        }

        /// <summary>
        /// One recycled row of the request list. Yes and no are passed up to the view, and the
        /// profile click is handled here.
        /// </summary>
        internal class GridItemRequested : GridItemBase2
        {
            UILabel _txtName;
            UITexture _character_0;
            UITexture _profilePic;
            /// <summary>
            /// Guards _onAwake so its setup runs once.
            /// </summary>
            bool _initialized;
            bool _disabled;

            ButtonForNGUI _btnYes;
            ButtonForNGUI _btnNo;

            ButtonForNGUI _btnProfile;
            
            UISprite _spBG;
            Color _originBgColor;
            protected override void _onAwake()
            {
                if (_initialized)
                    return;

                base._onAwake();

                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _character_0 = Finder.findChild<UITexture>(transform, "character_0");
                _profilePic = Finder.findChild<UITexture>(transform, "profilePic");

                _btnYes = Finder.findChild<ButtonForNGUI>(transform, "btnYes");
                _btnNo = Finder.findChild<ButtonForNGUI>(transform, "btnNo");

                _btnProfile = Finder.findChild<ButtonForNGUI>(transform,"profilePic");
                _spBG = Finder.findChild<UISprite>(transform, "spBG");
            	_originBgColor = _spBG.color;

                // Yes and no listen to every mouse event and filter for clicks in the handler; the
                // profile button only gets clicks.
                _btnYes.onMouseEvent = _onBtnMouseEvent;
                _btnNo.onMouseEvent = _onBtnMouseEvent;
                _btnProfile.onMouseClick =_onBtnMouseEvent;

                _initialized = true;
            }

            void _onBtnMouseEvent(MouseEvent2D evt)
            {
                if (evt.type != TouchState.MOUSE_CLICK)
                    return;
                // With no listener set, no button acts, including the profile button.
                if (onMouseEvent != null)
                {
                    if (evt.target == _btnYes)
                    {
                        // Yes means deny false. The row then raises a click with itself as the
                        // target so the view can read mid and deny from its model.
                        param["deny"] = false;
                        onMouseEvent(new MouseEvent2D() { target = this, type = TouchState.MOUSE_CLICK });
                    }
                    else if (evt.target == _btnNo)
                    {
                        // No means deny true, passed up the same way.
                        param["deny"] = true;
                        onMouseEvent(new MouseEvent2D() { target = this, type = TouchState.MOUSE_CLICK });
                    }else if(evt.target == _btnProfile)
                    {
                        WindowsManager.instance.showMiniProfile(param["gamefriend"] as STGameFriend, null);
                    }
                }
            }

            protected override void _onSetModel()
            {

            }

            public override bool enable
            {
                // Setting enable shows or hides both answer buttons together.
                set 
                {
                    base.enable = value;
                    _btnYes.gameObject.SetActive( value );
                    _btnNo.gameObject.SetActive( value );
                }
            }

            public override void display()
            {
                if (param == null)
                    return;

                _txtName.text = param["name"].ToString();

                ProfileLoaderManager.instance.load( param["mid"].ToString(),param["picUrl"].ToString(), _profilePic );

                // MakePixelPerfect resizes the texture to its image, so the scale is saved and
                // restored around it.
                Vector3 scale = _character_0.transform.localScale;
                EnumCharacter[] characters = param["characters"] as EnumCharacter[];
                if (characters != null && 0 < characters.Length)
                {
                	_character_0.mainTexture = CharacterInspector.instance.getTexture(characters[0].ToString());
                    _character_0.MakePixelPerfect();
                    _character_0.transform.localScale = scale;

                }

                enable = !Convert.ToBoolean(param["accepted"]);

                // Even rows get the fixed tint and odd rows get back the colour captured in
                // _onAwake, because rows are reused.
                if (modelIndex % 2 == 0)
                {
                    _spBG.color = new Color(1.0F, 236/255.0F, 204/255.0F);
                }
                else
                {
                    _spBG.color = _originBgColor;
                }
            }
        }
    }
}
