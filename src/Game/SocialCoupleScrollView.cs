/*
 * Shows the couple requests sent to the player as rows and sends the player's answer to each one.
 * On awake the view asks "social/couple/requested" and turns each ring request into a row model. A
 * row's Yes or No button writes a deny flag into the row's model and passes a click up to the
 * view, which then sends "social/couple/accept". The mid and answer of the last sent request are
 * kept in fields until its reply arrives. At that point the player's couple info is replaced, a
 * notice is shown and the first row with that mid is dropped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using Api;

namespace Game
{
    /// <summary>
    /// Lists the couple requests (rings) sent to the player. Yes and No send the answer, and the
    /// row is then removed whatever the answer was.
    /// </summary>
    public class SocialCoupleScrollView : EndlessScrollView2
    {
        List<BaseModel> _models;
        string _sMid;

        /// <summary>
        /// The answer of the request in flight; it picks the notice text once the reply comes back.
        /// </summary>
        bool _isDeny;

        protected override void _onAwake()
        {
            base._onAwake();
            cellSpaceY = 126.0f;
            padding = 61.0f;
            itemType = typeof(GridItemCouple);
            onMouseEventItem = _onItemMouseEvent;

            // The list is requested once per awake; rows appear only when the reply reaches
            // _onLoadList.
            _reqList();
        }

        void _onItemMouseEvent(MouseEvent2D evt)
        {
            if (evt.type != TouchState.MOUSE_CLICK)
                return;
            GridItemBase2 item = evt.target as GridItemBase2;
            // Only clicks that carry a deny value send an answer. The row's Yes and No buttons set
            // that value before passing the click on, so a click with no deny value set sends
            // nothing.
            if (null != item && true == item.enable && item.param["deny"] != null)
                _reqAccept(item.param["mid"].ToString(), Convert.ToBoolean(item.param["deny"]));
        }

        void _reqList()
        {
            Http http = new Http();
            http.send("social/couple/requested", "get", _onLoadList);
        }

        void _onLoadList(Response res)
        {
            _models = new List<BaseModel>();
            STRingRequest[] requests = res.result.ringRequests;
            if (null != requests)
            {
                for (int i = 0; i < requests.Length; i++)
                {
                    BaseModel m = new BaseModel();
                    m["gamefriend"] = requests[i].gameFriend;
                    m["mid"] = requests[i].mid;
                    m["goodsType"] = requests[i].goodsType;
                    // A request without a game friend still gets a row, with an empty name and
                    // picture url, so display can call ToString on them.
                    m["name"] = (null == requests[i].gameFriend) ? string.Empty : requests[i].gameFriend.displayName;
                    m["picUrl"] = (null == requests[i].gameFriend) ? string.Empty : requests[i].gameFriend.pictureUrl;
                    m["category"] = "couple";
                    // Every loaded row starts unanswered, which keeps its Yes and No buttons shown
                    // in display.
                    m["accepted"] = false;
                    _models.Add(m);
                }
            }

            // The empty notice, when the view has one, shows exactly when no request came back,
            // including when the request array is null.
            if (null != empty)
            {
                empty.SetActive(0 == _models.Count);
            }

            setModels(_models);
            display(0);
        }

        void _reqAccept(string sMid, bool isDeny)
        {
            // Stored for _onLoadAccept, which gets only the response; a second answer sent before
            // the first reply arrives overwrites both fields.
            _sMid = sMid;
            _isDeny = isDeny;

            Http http = new Http();
            http["requesterMid"] = sMid;
            http["deny"] = isDeny;
            http.send("social/couple/accept", "get", _onLoadAccept);
        }

        void _onLoadAccept(Response res)
        {
            // The reply's couple replaces the player's couple info for both answers.
            Player.instance.coupleInfo = res.result.couple;
            WindowParam param = new WindowParam();
            param["msg"] = Languages.instance.find(_isDeny ? "DENY_FRIEND" : "ACCEPT_FRIEND");
            WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", param);

            // Only the first row with the answered mid is removed; with mid A answered, rows [A,
            // B] become [B].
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

        internal class GridItemCouple : GridItemBase2
        {
            UILabel _txtName;
            UITexture _profilePic;
            UISprite _spRing;
            bool _initialized;

            ButtonForNGUI _btnYes;
            ButtonForNGUI _btnNo;
            ButtonForNGUI _btnProfile;

            UISprite _spBG;
            Color _originBgColor;

            protected override void _onAwake()
            {
                // Stops the child lookups and handler hooks from running a second time.
                if (_initialized)
                    return;

                base._onAwake();

                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _profilePic = Finder.findChild<UITexture>(transform, "profilePic");
                _spRing = Finder.findChild<UISprite>(transform, "spRing");

                _btnYes = Finder.findChild<ButtonForNGUI>(transform, "btnYes");
                _btnNo = Finder.findChild<ButtonForNGUI>(transform, "btnNo");
                // The profile button is looked up at the same child path as the picture texture.
                _btnProfile = Finder.findChild<ButtonForNGUI>(transform, "profilePic");
                _spBG = Finder.findChild<UISprite>(transform, "spBG");
                _originBgColor = _spBG.color;

                _btnYes.onMouseEvent = _onBtnMouseEvent;
                _btnNo.onMouseEvent = _onBtnMouseEvent;
                _btnProfile.onMouseClick = _onBtnMouseEvent;

                _initialized = true;
            }

            void _onBtnMouseEvent(MouseEvent2D evt)
            {
                if (evt.type != TouchState.MOUSE_CLICK)
                    return;
                if (onMouseEvent != null)
                {
                    // The row passes on a plain click with itself as the target, and the view
                    // reads the answer through item.param.
                    if (evt.target == _btnYes)
                    {
                        param["deny"] = false;
                        onMouseEvent(new MouseEvent2D() { target = this, type = TouchState.MOUSE_CLICK });
                    }
                    else if (evt.target == _btnNo)
                    {
                        param["deny"] = true;
                        onMouseEvent(new MouseEvent2D() { target = this, type = TouchState.MOUSE_CLICK });
                    }
                    else if (evt.target == _btnProfile)
                    {
                        // The profile opens here without going through the view, but only while
                        // the view has hooked this row.
                        WindowsManager.instance.showMiniProfile(param["gamefriend"] as STGameFriend, null);
                    }
                }
            }

            protected override void _onSetModel()
            {
            }

            public override bool enable
            {
                set
                {
                    base.enable = value;
                    // Disabling a row hides its answer buttons.
                    _btnYes.gameObject.SetActive(value);
                    _btnNo.gameObject.SetActive(value);
                }
            }

            public override void display()
            {
                if (param == null)
                    return;

                _txtName.text = param["name"].ToString();
                ProfileLoaderManager.instance.load(param["mid"].ToString(), param["picUrl"].ToString(), _profilePic);

                // An unknown goods type leaves the ring sprite as it was.
                if (null != param["goodsType"])
                {
                    MCsvItem item = ProductInspector.instance.findItemRow(param["goodsType"].ToString());
                    if (null != item)
                    {
                        _spRing.spriteName = item.imgcode;
                    }
                }

                enable = !Convert.ToBoolean(param["accepted"]);

                // Even model indices get a fixed tinted background and odd ones the template's
                // colour, so rows alternate: index 0 is tinted, index 1 is plain.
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
