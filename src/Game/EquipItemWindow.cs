/*
 * Shows a purchase popup for one equip item offered as three product variants, passed in through
 * the param keys ITEM1, ITEM2 and ITEM3. init localizes the button labels, takes the title,
 * description and preview sprite from the item code of the ITEM1 product, and binds the three buy
 * buttons and the close button. A buy click stores the button's position in _purchaseIndex and
 * asks for confirmation. Only an "ok" answer sends a shop/purchase request for the matching
 * product id, and the response adds the goods to Inventory and shows a result dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;

namespace Game
{
    public class EquipItemWindow : MonoWindow
    {
        private const int ITEM_COUNT = 3;

        private ButtonForNGUI _btnClose;
        private UISprite _spReview;
        private UILabel _txtTitle;
        private UILabel _txtItemInfo;

        private ButtonForNGUI[] _btnItems = new ButtonForNGUI[ITEM_COUNT];
        private BuyProductViewer[] _buyViewer = new BuyProductViewer[ITEM_COUNT];

        private MCsvProduct _csvProduct;

        private List<string> _productId;
        /// <summary>
        /// Holds the position in _productId chosen by the last buy click. _itemPurchase reads it
        /// after the confirmation dialog closes, so it must be set before _btnItemBuyClick runs.
        /// </summary>
        private int _purchaseIndex;


        /// <summary>
        /// Empties the product id list and hides the window; init builds the list again on the next
        /// open.
        /// </summary>
        private void _destroy()
        {
            _productId.Clear();
            hide();
        }

        public EquipItemWindow()
        {

        }

        public override void init()
        {
            base.init();
            _labelInitialized();

            string productName = string.Empty;
            productName = param["ITEM1"].ToString();

            // The item row is reached through the product's itemcode, so ITEM1 must name a product
            // that ProductInspector knows.
            MCsvProduct tempProductCsv = ProductInspector.instance.findProductInfo(productName);
            MCsvItem tempItemCsv = ProductInspector.instance.findItemRow(tempProductCsv.itemcode);

            _txtTitle = Finder.findChild<UILabel>(transform, "Container_0/WindowBase/ContainerTitle/TxtTitle");
            _txtItemInfo = Finder.findChild<UILabel>(transform, "Container_0/ContainerPreView/labelItemInfo");

            _spReview = Finder.findChild<UISprite>(transform, "Container_0/ContainerPreView/SpReview");

            // Only the codes IT1002 to IT1005 set the title, description and preview sprite; any
            // other code leaves those widgets with the content they already had.
            if (tempItemCsv.code == "IT1002")
            {
                _txtTitle.text = Languages.instance.find("STAGE_LABEL_READY_ITEMEASYCOMBO");
                _txtItemInfo.text = Languages.instance.find("STAGE_LABEL_READY_ITEMPOP_EASYCOMBOTEXT");
                _spReview.spriteName = "review_easycombo";
            }
            else if (tempItemCsv.code == "IT1003")
            {
                _txtTitle.text = Languages.instance.find("STAGE_LABEL_READY_ITEMEASYMODE");
                _txtItemInfo.text = Languages.instance.find("STAGE_LABEL_READY_ITEMPOP_EASYMODETEXT");
                _spReview.spriteName = "review_easymode";
            }
            else if (tempItemCsv.code == "IT1004")
            {
                _txtTitle.text = Languages.instance.find("STAGE_LABEL_READY_ITEMADDTIME");
                _txtItemInfo.text = Languages.instance.find("STAGE_LABEL_READY_ITEMPOP_ADDTIMETEXT");
                _spReview.spriteName = "review_addtime";
            }
            else if (tempItemCsv.code == "IT1005")
            {
                _txtTitle.text = Languages.instance.find("STAGE_LABEL_READY_ITEMSCOREBOOST");
                _txtItemInfo.text = Languages.instance.find("STAGE_LABEL_READY_ITEMPOP_SCOREBOOSTTEXT");
                _spReview.spriteName = "review_scorebooster";
            }

            _productId = new List<string>();

            // The order matters: positions 0 to 2 match the buttons Btn1 to Btn3 and the values of
            // _purchaseIndex. ITEM1 therefore serves both as the header source and as the first
            // button's product.
            _productId.Add(param["ITEM1"].ToString());
            _productId.Add(param["ITEM2"].ToString());
            _productId.Add(param["ITEM3"].ToString());

            _csvProduct = ProductInspector.instance.findProductInfo(_productId[0]);

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/WindowBase/BtnClose");
            _btnClose.onMouseClick = _onBtnClick;

            for (int i = 0; i < ITEM_COUNT; ++i)
            {
                _btnItems[i] = Finder.findChild<ButtonForNGUI>(transform, string.Format("Container_0/ContainerButton/Btn{0}", i+1));
                _btnItems[i].onMouseClick = _onBtnClick;

                // Each button gets a BuyProductViewer, added at runtime, that shows the product at
                // the same index.
                _buyViewer[i] = _btnItems[i].gameObject.AddComponent<BuyProductViewer>();
                _buyViewer[i].showItem(_productId[i]);
            }


            _initialized = true;
        }

        /// <summary>
        /// Puts the same localized buy caption on all three button labels; init calls this before
        /// its other lookups.
        /// </summary>
        private void _labelInitialized()
        {
            UILabel[] tempLabels = new UILabel[ITEM_COUNT];
            for (int i = 0; i < ITEM_COUNT; ++i )
            {
                tempLabels [i] = Finder.findChild<UILabel>(transform, string.Format("Container_0/ContainerButton/Btn{0}/Label", i+1));
                tempLabels[i].text = Languages.instance.find("STAGE_LABEL_READY_ITEMBUY");
            }
        }

        #region UI Event Handler
        /// <summary>
        /// Handles MOUSE_CLICK only. The target is compared by reference with the close button and
        /// each item button; any other target falls through with no effect.
        /// </summary>
        private void _onBtnClick(MouseEvent2D evt)
        {
            switch (evt.type)
            {
                case TouchState.MOUSE_CLICK:
                    {
                        if (_btnClose == evt.target)
                        {
                            _destroy();
                            return;
                        }
                        else if (_btnItems[0] == evt.target)
                        {
                            _purchaseIndex = 0;
                            _btnItemBuyClick();
                            return;
                        }
                        else if (_btnItems[1] == evt.target)
                        {
                            _purchaseIndex = 1;
                            _btnItemBuyClick();
                            return;
                        }
                        else if (_btnItems[2] == evt.target)
                        {
                            _purchaseIndex = 2;
                            _btnItemBuyClick();
                            return;
                        }
                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Opens a yes/no dialog and defers the purchase itself to _dialogueReceive through
        /// onClose.
        /// </summary>
        private void _btnItemBuyClick()
        {
            WindowParam p = new WindowParam();

            p["msg"] = Languages.instance.find("PRODUCT_BUY");
            p.onClose = _dialogueReceive;
            p.aniType = WindowAniType.THREAD_DROP;

            WindowsManager.instance.ShowMsgAskDialog(p);
        }
        
        
        private void _dialogueReceive(Evrera.Net.BaseModel m)
        {
            // The dialog's result model carries an "ok" value that converts to bool; false
            // (cancel) ends the flow without sending anything.
            if (System.Convert.ToBoolean(m["ok"]))
            {
                _itemPurchase();
            }
        }

        private void _itemPurchase()
        {
            // Sends the selected product id as a GET to shop/purchase; the reply arrives later in
            // _onResponseShopReceive.
            Evrera.Net.Http http = new Evrera.Net.Http();
            Api.STProductReceive apiModel = new Api.STProductReceive();
            apiModel.productId = _productId[_purchaseIndex];
            http.addParam(apiModel);
            http.send("shop/purchase", "get", _onResponseShopReceive);
        }

        private void _onResponseShopReceive(Api.Response res)
        {
            // There are three outcomes. Code 200 with msg SUCCESS credits the goods and shows
            // BUY_SUCCESS. Any code other than 200 shows BUY_FAIL. Code 200 with any other msg
            // shows nothing.
            int resultCode = res.code;

            if (resultCode == 200)
            {
                if (res.msg == "SUCCESS")
                {
                    // Applies only the first entry of purchaseResults, adding its amount to the
                    // count of its goodsType.
                    Inventory.instance.updateCountPlus(res.result.purchaseResults[0].goodsType, res.result.purchaseResults[0].amount);

                    WindowParam p = new WindowParam();

                    p["msg"] = Languages.instance.find("BUY_SUCCESS");
                    p.aniType = WindowAniType.THREAD_DROP;

                    WindowsManager.instance.ShowMsgDialog(p);
                }
            }
            else
            {
                {
                    WindowParam p = new WindowParam();
                    p["msg"] = Languages.instance.find("BUY_FAIL");
                    p.aniType = WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(p);
                }
            }
        }

        /// <summary>
        /// Shows the heart-purchase success message, which is the same for every index.
        /// </summary>
        public void resultHeartBuy(int index)
        {
            WindowParam p = new WindowParam();

            p["msg"] = Languages.instance.find("BUY_HEART_SUCCESS");
            p.aniType = WindowAniType.THREAD_DROP;

            WindowsManager.instance.ShowMsgDialog(p);
        }
        
    }
}
