/*
 * Runs a skin shop window: products from param["list"] are wrapped in BaseModel entries with
 * "product", "selected" and "owned" keys and shown three per row in a vertical endless scroll
 * view. Clicking an item selects and previews it; SelectItem syncs the selection flags, shows the
 * buy button only for unowned skins and sends "SetSkin" to the window given as param["baseWin"].
 * Buying goes through a confirmation dialog and then a shop/purchase request; on success the skin
 * is marked owned. On hide, the last owned skin the player selected is written back into
 * param["skinCode"].
 */
using System;
using UnityEngine;

using Evrera;
using Evrera.Net;

using Api;

namespace Game
{
    public class UIMiniProfile_SkinShop : MonoWindow
    {
        GameObject BaseWindow;
        private Evrera.ButtonForNGUI _btnClose;
        private Evrera.ButtonForNGUI _btnBuy;

        /// <summary>
        /// One model per product, in the same order as the product list.
        /// </summary>
        BaseModel[] _SkinModel;
        /// <summary>
        /// SelectedModel is the highlighted and previewed product, owned or not; ValidSelectModel
        /// is the last selection the player owns and is what hide reports.
        /// </summary>
        Api.STProduct SelectedModel;
        Api.STProduct ValidSelectModel;
        SkinShopScrollView scrollview;

        protected override void _onAwake()
        {
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
            _btnClose.onMouseClick = _onClickBtn;
            _btnBuy = Finder.findChild<ButtonForNGUI>(transform, "btnSkinBuy");
            _btnBuy.onMouseClick = _onClickBtn;

            scrollview = Finder.findChild<SkinShopScrollView>(transform, "scrollview");
            // Layout settings for the grid: three cells per row, 165 by 155 apart, scrolling
            // vertically.
            scrollview.padding = -38.75f;
            scrollview.itemNumsPerLine = 3;
            scrollview.cellSpaceX = 165f;
            scrollview.cellSpaceY = 155f;
            scrollview.itemType = typeof(GridItem);
            scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            // itemOrigin is the template the scroll view builds items from, so it is hidden
            // itself.
            scrollview.itemOrigin = Finder.findChild(scrollview.transform, "grid/itemOrigin");
            scrollview.itemOrigin.gameObject.SetActive(false);
            scrollview.onMouseEventItem = _onMouseEventItem;
        }

        public override void init()
        {
            base.init();
            if (param["list"] != null)
            {
                // param["list"] is expected to hold an STProduct array.
                Api.STProduct[] skinList = param["list"] as Api.STProduct[];
                _SkinModel = new BaseModel[skinList.Length];


                for (int i = 0; i < skinList.Length; i++)
                {
                    _SkinModel[i] = new BaseModel();
                    _SkinModel[i]["product"] = skinList[i];

                    // Only the first entry starts as selected; SelectItem later resets the flags
                    // by goodsType.
                    if (i == 0)
                        _SkinModel[i]["selected"] = true;
                    else
                        _SkinModel[i]["selected"] = false;


                    if (IsOwnedSkin(skinList[i].goodsType))
                        _SkinModel[i]["owned"] = true;
                    else
                        _SkinModel[i]["owned"] = false;


                    // With no active skin the first product is selected and nothing counts as an
                    // owned choice; otherwise the product matching the active skin becomes both
                    // the selection and the owned choice.
                    if (String.IsNullOrEmpty(Player.instance.m.activeSkin))
                    {
                        SelectedModel = skinList[0];
                        ValidSelectModel = null;
                    }
                    else
                    {
                        if (Player.instance.m.activeSkin == skinList[i].goodsType)
                        {
                            SelectedModel = skinList[i];
                            ValidSelectModel = skinList[i];
                        }
                    }
                }

                // Covers an active skin that matches no product while SelectedModel is still null:
                // the first product is selected.
                if (SelectedModel == null && skinList.Length > 0)
                    SelectedModel = skinList[0];

                scrollview.setModels(_SkinModel);
            }

            // Reset on each init so a base window from an earlier opening is not reused.
            BaseWindow = null;

            if (param["baseWin"] != null)
                BaseWindow = param["baseWin"] as GameObject;

            scrollview.display(0);
            // SelectItem needs BaseWindow set, since it sends the preview message to it.
            if (SelectedModel != null)
                SelectItem(SelectedModel.goodsType);

            _initialized = true;
        }

        private void _onMouseEventItem(Evrera.MouseEvent2D evt)
        {
            // Only clicks on an item go through; other touch states are ignored.
            if (null == evt.target || evt.type != TouchState.MOUSE_CLICK)
                return;

            GridItem gridItem = evt.target as GridItem;
            SelectedModel = gridItem.GetGridItemProductInfo();
            SelectItem(SelectedModel.goodsType);

            // Previewing an unowned skin leaves ValidSelectModel unchanged, so closing the window
            // reports only a skin the player owns.
            if (IsOwnedSkin(SelectedModel.goodsType))
                ValidSelectModel = SelectedModel;
        }

        private void _onClickBtn(Evrera.MouseEvent2D evt)
        {
            // Both buttons share this handler and are told apart by event target.
            if (evt.target == this._btnClose)
                this.hide();
            else if (evt.target == this._btnBuy)
                _btnItemBuyClick();
        }

        public override void hide()
        {
            // The owned choice is stored in param before base.hide runs, and only if one exists.
            if(ValidSelectModel != null)
                param["skinCode"] = ValidSelectModel.goodsType;

            base.hide();
        }

        //Button Event
        private void _btnItemBuyClick()
        {
            // The confirmation dialog shows the price and purchase method of the current selection
            // and reports back through _dialogueReceive.
            WindowParam msg = new WindowParam();
            msg["msg"] = Languages.instance.find("PRODUCT_BUY");
            msg["purchaseMethod"] = SelectedModel.purchaseMethod;
            msg["purchasePrice"] = SelectedModel.price;
            msg.onClose = _dialogueReceive;
            msg.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.dialogue<UIBuyWindow>("ui/ui_buyWindow", msg);
        }

        void _dialogueReceive(BaseModel m)
        {
            // Only a true "ok" starts the purchase; any other answer does nothing.
            if (Convert.ToBoolean(m["ok"]) == true)
                _itemPurchase();
        }

        private void _itemPurchase()
        {
            Http http = new Http();
            STProductReceive productReceive = new STProductReceive();
            // Requests one unit of the selected product.
            productReceive.productId = SelectedModel.productId;
            productReceive.amount = 1;
            http.addParam(productReceive);
            http.send("shop/purchase", "get", _onResponseShopReceive);
        }

        private void _onResponseShopReceive(Api.Response res)
        {
            // A 200 response whose msg is not "SUCCESS" shows no dialog; only non-200 codes show
            // the failure message.
            if (res.code == 200)
            {
                if (res.msg == "SUCCESS")
                {
                    // Only the first purchase result is added to the inventory count.
                    Inventory.instance.updateCountPlus(res.result.purchaseResults[0].goodsType, res.result.purchaseResults[0].amount);

                    WindowParam msgWindow = new WindowParam();
                    msgWindow["msg"] = Languages.instance.find("BUY_SUCCESS");
                    msgWindow.aniType = WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(msgWindow);

                    //구매 후 보유한 에셋에 추가해줌
                    scrollview.buy(SelectedModel.goodsType);
                    // Selecting again after buy hides the buy button, because the skin now counts
                    // as owned, and previews it; it also becomes the owned choice reported on
                    // hide.
                    SelectItem(SelectedModel.goodsType);
                    ValidSelectModel = SelectedModel;
                }
            }
            else
            {
                // 결제 실패!
                WindowParam msgWindow = new WindowParam();
                msgWindow["msg"] = Languages.instance.find("BUY_FAIL");
                msgWindow.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(msgWindow);
            }
        }

        /// <summary>
        /// Linear search over the player's owned skin codes; returns true on the first match.
        /// </summary>
        private bool IsOwnedSkin(string ItemID)
        {
            bool bResult = false;      
  
            for (int i = 0; i < Player.instance.m.ownSkins.Length; i++)
            {
                if (Player.instance.m.ownSkins[i] == ItemID)
                    return true;
            }

            return bResult;
        }

        /// <summary>
        /// Keeps three things in step for one goodsType: the models' selected flags, the buy
        /// button's visibility and the base window's preview.
        /// </summary>
        private void SelectItem(string goodsType)
        {
            scrollview.select(goodsType);

            if (IsOwnedSkin(goodsType))
                _btnBuy.gameObject.SetActive(false);
            else
                _btnBuy.gameObject.SetActive(true);

            BaseWindow.SendMessage("SetSkin", goodsType);
        }

        //Scroll View
        private class SkinShopScrollView : EndlessScrollView2
        {
            protected override void _onAwake()
            {
                base._onAwake();
                _fResistance = 0.85f;
            }

            /// <summary>
            /// Exactly the entries whose product matches nItemID get selected true and all others
            /// false; entries without a product are left alone. sync then redraws the visible
            /// items.
            /// </summary>
            public void select(string nItemID)
            {
                for (int i = 0; i < _arrModels.Length; i++)
                {
                    if (_arrModels[i]["product"] != null)
                    {
                        var skinInfo = _arrModels[i]["product"] as Api.STProduct;

                        if (skinInfo.goodsType == nItemID)
                        {
                            _arrModels[i]["selected"] = true;
                        }
                        else
                        {
                            _arrModels[i]["selected"] = false;
                        }
                    }
                }

                sync();
            }

            /// <summary>
            /// Only sets owned to true for matching entries and never clears it.
            /// </summary>
            public void buy(string nItemID)
            {
                for (int i = 0; i < _arrModels.Length; i++)
                {
                    if (_arrModels[i]["product"] != null)
                    {
                        var skinInfo = _arrModels[i]["product"] as Api.STProduct;
                        if (skinInfo.goodsType == nItemID)
                        {
                            _arrModels[i]["owned"] = true;
                        }
                    }
                }

                sync();
            }
        }

        //Scroll View Item
        internal class GridItem : GridItemBase2
        {
            /// <summary>
            /// Grid cell for one product; display reads the product and its selected and owned
            /// flags from the item's model.
            /// </summary>
            UILabel txt_title;
            UITexture _uiTexture;

            Transform trans_Dis;
            UISprite sprDisItem;
            UILabel labelItemPrice;

            UISprite _sprSelectItem;

            Api.STProduct productItem;
            bool bIsSelect;
            bool bIsOwned;

            protected override void _onAwake()
            {
                txt_title = Finder.findChild<UILabel>(transform, "txt_title");
                _uiTexture = Finder.findChild<UITexture>(transform, "preview");

                trans_Dis = Finder.findChild<Transform>(transform, "Dis");
                sprDisItem = Finder.findChild<UISprite>(trans_Dis, "coin");
                labelItemPrice = Finder.findChild<UILabel>(trans_Dis, "price");
                _sprSelectItem = Finder.findChild<UISprite>(transform, "selectBox");
            }

            protected override void _onSetModel()
            {
            }

            public override void display()
            {
                productItem = param["product"] as Api.STProduct;
                // The flags are read through ToString and Convert.ToBoolean, so stored bools
                // round-trip as "True" or "False".
                bIsSelect = Convert.ToBoolean((param["selected"].ToString()));
                bIsOwned = Convert.ToBoolean((param["owned"].ToString()));                

                // The master item row gives the imgcode used for the preview texture path under
                // "ui/profileSkin/".
                var productMasterItem = ProductInspector.instance.findItemRow(productItem.goodsType);

                // The price block is shown only for skins the player does not own.
                if (bIsOwned == true)
                    trans_Dis.gameObject.SetActive(false);
                else
                    trans_Dis.gameObject.SetActive(true);

                txt_title.text = productItem.name;
                labelItemPrice.text = productItem.price.ToString();
                // The currency icon is picked from the product's purchase method.
                sprDisItem.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(productItem.purchaseMethod, string.Empty);
                //preview
                _uiTexture.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("ui/profileSkin/" + productMasterItem.imgcode);

                SelectedBox(bIsSelect);
            }

            public void SelectedBox(bool bSelect)
            {
                _sprSelectItem.gameObject.SetActive(bSelect);
            }

            public Api.STProduct GetGridItemProductInfo()
            {
                // Null until display has assigned a product.
                if (productItem == null)
                    return null;

                return productItem;
            }
        }
    }
}
