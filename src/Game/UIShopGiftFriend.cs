/*
 * Lets the player pick a game friend to receive a shop product as a gift. The window swaps any
 * EndlessScrollView2 on its scrollview object for a GiftFriendsScrollView and hands it the product
 * from param["product"]. That scroll view loads up to 30 friends and builds one row for each.
 * Pressing a row's send button asks for confirmation; on ok, the window stores ok and the friend's
 * mid in its own param and hides.
 */
#region Using Directives

using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using UnityEngine;

#endregion

namespace Game
{
    public class UIShopGiftFriend : MonoWindow
    {
        private ButtonForNGUI _btnClose;
        private Transform _originItems = null;
        private GameObject _scrollview = null;
        private Transform _emptyFriend = null;
        private Api.STProduct _storeProduct = null;

        /// <summary>
        /// Sets up the widgets before marking the window initialized.
        /// </summary>
        public override void init()
        {
            base.init();
            _initInstances();
            _initialized = true;
        }

        private void _initInstances()
        {
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
            _btnClose.onMouseEvent = _onMouseEvent;
            _scrollview = Finder.findChild(transform, "scrollview").gameObject;

            _originItems = Finder.findChild<Transform>(transform, "scrollview/grid/itemOriginFriends");
            _originItems.gameObject.SetActive(false);


            _emptyFriend = Finder.findChild<Transform>(transform, "BG/txtEmpty");

            // DestroyImmediate removes the old scroll view at once, so only the
            // GiftFriendsScrollView added next drives the grid.
            if (null != _scrollview.GetComponent<EndlessScrollView2>())
            {
                _scrollview.GetComponent<EndlessScrollView2>().reset();
                DestroyImmediate(_scrollview.GetComponent<EndlessScrollView2>());
            }

            _scrollview.AddComponent<GiftFriendsScrollView>().itemOrigin = _originItems;


            // The gifted product comes from the window param; the scroll view reads its goodsType
            // and amount for the confirmation text.
            _storeProduct = param["product"] as Api.STProduct;
            _scrollview.GetComponent<GiftFriendsScrollView>().SetSendGift(this, _storeProduct);
        }

        /// <summary>
        /// Shows the under-construction notice when an item whose category is "invite" is clicked;
        /// the rows built here are tagged "game".
        /// </summary>
        private void _onItemMouseEvent(MouseEvent2D evt)
        {
            if (evt.type != TouchState.MOUSE_CLICK)
                return;

            GridItemBase temp = evt.target as GridItemBase;
            if (null != evt.target as GridItemBase)
            {
                if (("invite" == temp.data["category"].ToString()))
                {
                    WindowsManager.instance.beingDeveloped();
                }
            }
        }

        private void _onMouseEvent(MouseEvent2D evt)
        {


            if (evt.type != TouchState.MOUSE_CLICK)
                return;

            if (evt.target == _btnClose)
            {
                hide();
            }

        }

        /// <summary>
        /// Reached only after the player confirms. The choice is left in this window's param, where
        /// it stays after hide.
        /// </summary>
        public void ReceiveScrollviewCom(string mid)
        {
            param["ok"] = true;
            param["mid"] = mid;

            hide();
        }

        /// <summary>
        /// True means friends exist and hides the empty notice; false shows it.
        /// </summary>
        public void DisplayEmptyFriend(bool bIs)
        {
            if (bIs)
                _emptyFriend.gameObject.SetActive(false);
            else
                _emptyFriend.gameObject.SetActive(true);
        }
    }



    public class GiftFriendsScrollView : EndlessScrollView2
    {
        List<BaseModel> _models;
        private string _strSelectedMid;
        private string _sMid;
        private Api.STProduct _storedSendGift;
        private UIShopGiftFriend _parent = null;

        /// <summary>
        /// Sets the row layout and sends the friends request as soon as the component starts.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();
            callFromGridItem = _callFromGridItem;
            padding = 65;
            cellSpaceY = 130;
            itemType = typeof(GiftFriendGridItem);
            _reqFriendsList();
        }

        public void SetSendGift(UIShopGiftFriend parent, Api.STProduct sendProduct)
        {
            _parent = parent;
            _storedSendGift = sendProduct;    
        }

        /// <summary>
        /// Only clicks tagged "send" ask for confirmation. The message fills in the friend name,
        /// item name and amount, and the answer goes to _onCloseGiftFriend.
        /// </summary>
        private void _callFromGridItem(BaseModel m)
        {
            var mid = m["type"];
            if ((mid as string) == "send")
            {
                var mid2 = m["whoName"];
                // Kept in a field because the confirmation answer arrives later, in a separate
                // callback.
                _sMid = m["whoMid"].ToString();

                MCsvItem itemData = ProductInspector.instance.findItemRow(_storedSendGift.goodsType);

                WindowParam param2 = new WindowParam();
                param2["msg"] = string.Format(Languages.instance.find("SHOP_GIFT_FRIEND"), mid2, itemData.name, _storedSendGift.amount);
                param2["useTextColor"] = true;
                param2.aniType = WindowAniType.POP;
                param2.onClose = _onCloseGiftFriend;
                WindowsManager.instance.ShowMsgAskDialog(param2);
            }
        }

        /// <summary>
        /// Passes the friend on only when the dialog returns ok as true.
        /// </summary>
        private void _onCloseGiftFriend(BaseModel m)
        {
            if (System.Convert.ToBoolean(m["ok"]) == true)
                _parent.ReceiveScrollviewCom(_sMid);
        }

        /// <summary>
        /// First page only: start 0, count 30.
        /// </summary>
        private void _reqFriendsList()
        {
            var req = new Http();
            req["start"] = 0;
            req["count"] = 30;
            req.send("social/friends/game", "get", _onLoadFriendsList);
        }

        /// <summary>
        /// A null list and an empty list both show the empty notice; only a null list stops before
        /// building rows.
        /// </summary>
        private void _onLoadFriendsList(Api.Response res)
        {
            if (res.result.gameFriends == null)
            {
                MonoConsole.warnning("404 not found, gameFriends");

                _parent.DisplayEmptyFriend(false);
                return;
            }

            if (res.result.gameFriends.Length == 0)
            {
                _parent.DisplayEmptyFriend(false);
            }
            else
            {
                _parent.DisplayEmptyFriend(true);
            }
            
            // Each friend becomes a model holding name, picture, mid, the "game" category and
            // whether a heart can be sent.
            _models = new List<BaseModel>();
            for (int i = 0; i < res.result.gameFriends.Length; i++)
            {
                _models.Add(new BaseModel());
                _models[i]["name"] = res.result.gameFriends[i].displayName;
                _models[i]["picUrl"] = res.result.gameFriends[i].pictureUrl;
                _models[i]["mid"] = res.result.gameFriends[i].mid;
                _models[i]["category"] = "game";
                _models[i]["enableHeartSend"] = res.result.gameFriends[i].enableHeartSend;
            }

            setModels(_models);
            display(0);
        }

        private class GiftFriendGridItem : GridItemBase2
        {
            UILabel _txtName;
            UITexture _character_0, _profilePic;
            UISprite _spBG;
            Color _originBgColor;
            ButtonForNGUI _btnSend;

            protected override void _onAwake()
            {
                base._onAwake();
                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _character_0 = Finder.findChild<UITexture>(transform, "character_0");
                _profilePic = Finder.findChild<UITexture>(transform, "profilePic");
                _spBG = Finder.findChild<UISprite>(transform, "spBG");

                _btnSend = Finder.findChild<ButtonForNGUI>(transform, "btnSend");
                _btnSend.onMouseClick = _onClickEvent;
                _originBgColor = _spBG.color;
            }

            /// <summary>
            /// Tags the row's own model as a send request, copying name and mid, then passes it up.
            /// If the target is not the send button, the model goes up untagged.
            /// </summary>
            private void _onClickEvent(MouseEvent2D evt)
            {
                if (callFromGridItem != null)
                {
                    if (evt.target == _btnSend)
                    {
                        param["type"] = "send";
                        param["whoName"] = param["name"].ToString();
                        param["whoMid"] = param["mid"].ToString();
                    }
                    callFromGridItem(param);
                }
            }

            protected override void _onSetModel()
            {
            }

            public override void display()
            {
                if (param == null)
                {
                    return;
                }
                _txtName.text = param["name"].ToString();
                ProfileLoaderManager.instance.load(param["mid"].ToString(), param["picUrl"].ToString(), _profilePic);

                // MakePixelPerfect changes the scale, so the saved scale is put back after the
                // texture is set.
                Vector3 tempScale = _character_0.transform.localScale;

                Api.EnumCharacter[] arrCharacters = param["characters"] as Api.EnumCharacter[];
                if (null != arrCharacters && 0 < arrCharacters.Length)
                {
                    _character_0.mainTexture = CharacterInspector.instance.getTexture(arrCharacters[0].ToString());
                    _character_0.MakePixelPerfect();
                    _character_0.transform.localScale = tempScale;
                }

                // enable follows enableHeartSend. Even rows get a fixed tint and odd rows the
                // colour saved in _onAwake, so rows 0, 2 and 4 are tinted.
                enable = System.Convert.ToBoolean(param["enableHeartSend"]);
                if ((modelIndex % 2) == 0)
                {
                    _spBG.color = new Color(1f, 0.921568632f, 0.800000011f);
                }
                else
                {
                    _spBG.color = _originBgColor;
                }
            }
        }
    }
}
