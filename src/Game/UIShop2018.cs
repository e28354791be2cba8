/*
 * Runs the shop window. It finds its widgets once, then asks the server for the regular product
 * lists and the special-sale list. When the regular list arrives, it opens a starting tab. Each
 * tab click goes through _onClickTab, which sets the notices, highlights the tab, shows or hides
 * the subscription panel and refills the shared EndlessScrollView2 with models whose "category"
 * field is stamped from the tab index. A grid item click picks a server or store purchase by that
 * category; a completed purchase ends in a dialog, and for daily deals and special sales it also
 * reloads the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using SelleDor.Unity;

namespace Game
{
    public class UIShop2018 : MonoWindow
    {
        /// <summary>
        /// Tab opened when the window gets no "state" param. Cast to int, it indexes _btnTabs, so
        /// its enum value must be a valid tab index.
        /// </summary>
        private UIShop.Category _StartCategory = UIShop.Category.DailyDeals;
        /// <summary>
        /// Localization keys for the five tab labels, in tab order; the first three are read as
        /// item names with findItemName, the last two as plain text keys.
        /// </summary>
        private string[] _TabTextKey = { "IT9001", "IT9002", "IT9003", "DAILY_TAB", "PACKAGE_TAB" };

        /// <summary>
        /// Five tabs, index 0 to 4. A tab's index is also cast to UIShop.Category, so tab order has
        /// to match the enum's numeric values.
        /// </summary>
        private Shop.UIShopTab[] _btnTabs;
        private ButtonForNGUI _btnClose;

        private EndlessScrollView2 _scrollview;

        private Transform _itemOrigin;

        private Transform _specialItemOrigin;

        private GameObject _objSubscription;
        private ButtonForNGUI _btnSubscriptionDetail;


        private UILabel _txtTime;
        private ButtonForNGUI _btnlaw;

        private ButtonForNGUI _btnADS;

        private UILabel _txtTitle;

        /// <summary>
        /// Special-sale models for tab 4, filled by the "shop/special" replies; stays null until a
        /// reply with specialSales arrives.
        /// </summary>
        private BaseModel[] SpecialShopList;

        /// <summary>
        /// End time of the daily deals sale, copied from ProductInspector; zero or less means no
        /// countdown text is written.
        /// </summary>
        private long _lSaleTime;

        /// <summary>
        /// Looks up every widget by path once and wires the click handlers. The two item objects
        /// are hidden because they serve only as templates handed to the scroll view as itemOrigin.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();
            _txtTitle = Finder.findChild<UILabel>(transform, "Container_0/etc/SpWindowTitleL/Label");
            _txtTitle.text = Languages.instance.find("SHOP_TITLE");

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            _btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(_onClickClose);

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "Container_0/scrollview");
            _itemOrigin = Finder.findChild(_scrollview.transform, "grid/itemOrigin");
            _itemOrigin.gameObject.SetActive(false);

            _specialItemOrigin = Finder.findChild(_scrollview.transform, "grid/specialitemOrigin");
            _specialItemOrigin.gameObject.SetActive(false);

            // The array length drives the loop, so it must match _TabTextKey and the tab_0 to
            // tab_4 children.
            _btnTabs = new Shop.UIShopTab[5];

            for (int i = 0; i < _btnTabs.Length; i++)
            {
                _btnTabs[i] = Finder.findChild<Shop.UIShopTab>(transform, "Container_0/tab_" + i);
                _btnTabs[i].index = i;
                _btnTabs[i].onMouseClick = new ButtonForNGUI.__onMouseEvent(_onClickTab);

                if (i == 3 || i == 4)
                {
                    _btnTabs[i].SetText(Languages.instance.find(_TabTextKey[i]));
                }
                else
                {
                    _btnTabs[i].SetText(Languages.instance.findItemName(_TabTextKey[i]));
                }

                if (i == 1)//没有金币标签 运行时停用
                {
                    _btnTabs[i].gameObject.active = false;
                }

                else  //调整增加标签后的布局
                {
                    // The resulting left-to-right order is tab 3 (-220), tab 0 (-73), tab 2 (77),
                    // tab 4 (225), each 180 wide, with tab 1 left out.
                    _btnTabs[i].transform.Find("bg").GetComponent<UISprite>().width = 180;
                    Vector3 sp = _btnTabs[i].transform.localPosition;
                    if (i == 0)
                        sp.x = -73f;
                    else if (i == 2)
                        sp.x = 77f;
                    else if (i == 3)
                        sp.x = -220f;
                    else if (i == 4)
                        sp.x = 225f;


                    _btnTabs[i].transform.localPosition = sp;
                }
            }

            _txtTime = Finder.findChild<UILabel>(transform, "Container_0/txtTime");

            _objSubscription = transform.Find("Container_0/etc/subscription").gameObject;
            _btnSubscriptionDetail = Finder.findChild<ButtonForNGUI>(_objSubscription, "btnQuestion");

            // Stays hidden until _checkSubscription turns it on for tab 2.
            _objSubscription.SetActive(false);

            _btnlaw = Finder.findChild<ButtonForNGUI>(transform, "Container_0/btnlaw");
            _btnlaw.onMouseClick = new ButtonForNGUI.__onMouseEvent(_onClickLawOpen);

            // Looked up from the window root rather than Container_0, and may be absent, hence the
            // null check; the video callback only logs.
            _btnADS = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
            if (_btnADS != null)
            {
                _btnADS.onMouseClick = (MouseEvent2D evt) => {
                    AdsMgr.Inst.ShowVideo(
                    (bool isShowed) => { onClickAds(isShowed); },
                    null
                    );
                };
            }
        }



        /// <summary>
        /// Sends both requests at once. The special-sale reply fills SpecialShopList in the
        /// background, while the regular shop list reply opens the first tab.
        /// </summary>
        public override void init()
        {
            base.init();

            _reqSpecialShopProductList();

            ProductInspector.instance.reqShopList(_onResponseShopList);
        }

        /// <summary>
        /// Reopens a tab named by param["state"] by faking a click on it. Only the four listed
        /// strings select a tab; any other value logs an error and leaves the current tab as it is.
        /// </summary>
        public override void refresh()
        {
            base.refresh();

            switch (param["state"].ToString())
            {
                case "heart": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[0] }); break;
                case "coin": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[1] }); break;
                case "diamond": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[2] }); break;
                case "dailydeals": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[3] }); break;
                default: MonoConsole.error("invaild type error"); break;
            }
        }

        void onClickAds(bool isShow)
        {
            MonoConsole.log(("rewardAd show"));
           
           
        }

        /// <summary>
        /// Runs when the regular product lists are loaded. It sets a default scroll view layout,
        /// which _updateScrollview later overrides per tab, then opens either _StartCategory or the
        /// tab named by param["state"].
        /// </summary>
        void _onResponseShopList()
        {
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.cellSpaceY = 130f;
            _scrollview.padding = 63f;
            _scrollview.itemType = typeof(Shop.UIShopGridItem);


            if (param["state"] == null)
            {
                _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)_StartCategory] });
            }
            else
            {
                switch (param["state"].ToString())
                {
                    case "heart": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[0] }); break;
                    case "coin": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[1] }); break;
                    case "diamond": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[2] }); break;
                    case "dailydeals": _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[3] }); break;
                    default: MonoConsole.error("invaild param value"); break;
                }
                _initialized = true;
            }
        }

        /// <summary>
        /// The subscription panel shows only on tab 2, and never while the app is in review.
        /// </summary>
        void _checkSubscription(int index)
        {
            if (Player.instance.appInReview)
            {
                _objSubscription.SetActive(false);
                return;
            }
            _objSubscription.SetActive(index == 2);
        }

        /// <summary>
        /// Stamps each product with its tab's category so _callFromGridItem can route the purchase.
        /// The stamp is written into the arrays held by ProductInspector itself. Null input returns
        /// null, which is passed straight on to setModels.
        /// </summary>
        List<BaseModel> _generateModels(int nIndex, Api.STProduct[] arrProc)
        {
            if (arrProc == null)
                return null;

            var list = new List<BaseModel>();
            for (var i = 0; i < arrProc.Length; i++)
            {
                arrProc[i]["category"] = (UIShop.Category)nIndex;
                list.Add(arrProc[i]);
            }
            return list;
        }

        /// <summary>
        /// Same stamping for special sales. For daily deals the array is a fresh ToArray copy of
        /// ProductInspector's list, but its elements are the same sale objects.
        /// </summary>
        List<BaseModel> _generateSpecialModels(int nIndex, Api.STSpecialSale[] arrProd)
        {
            if (arrProd == null)
                return null;

            var list = new List<BaseModel>();
            for (var i = 0; i < arrProd.Length; i++)
            {
                arrProd[i]["category"] = (UIShop.Category)nIndex;
                list.Add(arrProd[i]);
            }
            return list;
        }

        /// <summary>
        /// Maps a tab index to ProductInspector's regular product array. Daily deals, the package
        /// tab and any other index yield null, because their lists come from other requests.
        /// </summary>
        static Api.STProduct[] _getArrProducts(int nIndex)
        {
            if (nIndex == (int)UIShop.Category.Heart)
                return ProductInspector.instance.productsMapNomal.HEART;
            if (nIndex == (int)UIShop.Category.Coin)
                return ProductInspector.instance.productsMapNomal.COIN;
            if (nIndex == (int)UIShop.Category.Diamond)
                return ProductInspector.instance.productsMapNomal.DIAMOND;
            if (nIndex == (int)UIShop.Category.DailyDeals)
                return null;

            return null;
        }
        List<BaseModel> _generateModels(int nIndex)
        {
            return _generateModels(nIndex, _getArrProducts(nIndex));
        }

        /// <summary>
        /// Handles both real and simulated tab clicks; if the target is not a UIShopTab, nothing
        /// happens. Tabs 2 and 4 show the refund notice, plus the law button in Japanese only;
        /// every other tab hides the notice label.
        /// </summary>
        void _onClickTab(MouseEvent2D evt)
        {
            var btn = evt.target as Shop.UIShopTab;
            if (null == btn)
                return;

            _btnlaw.gameObject.SetActive(false);

            if (btn.index == 2)
            {
                if (Languages.instance.language == LanguageType.jp)
                {
                    _btnlaw.gameObject.SetActive(true);
                }

                _txtTime.gameObject.SetActive(true);
                _txtTime.text = Languages.instance.find("CRM_REFUND");
            }

            else if (btn.index == 4)
            {
                if (Languages.instance.language == LanguageType.jp)
                {
                    _btnlaw.gameObject.SetActive(true);
                }

                _txtTime.gameObject.SetActive(true);
                _txtTime.text = Languages.instance.find("CRM_REFUND");
            }
            else
            {
                _txtTime.gameObject.SetActive(false);
            }

            // Order is highlight, then subscription panel, then contents. _updateScrollview may
            // send a request whose reply fills the list later.
            _updateTab(btn);
            _checkSubscription(btn.index);
            _updateScrollview(btn);

        }

        /// <summary>
        /// Turns every tab off, then only the clicked one on, so exactly one tab stays active.
        /// </summary>
        void _updateTab(Shop.UIShopTab btn)
        {
            Shop.UIShopTab[] aTabs = _btnTabs;

            for (int i = 0; i < aTabs.Length; i++)
            {
                aTabs[i].activate(false);
            }

            aTabs[btn.index].activate(true);
        }

        /// <summary>
        /// Clears the list, then sets up the grid for the tab. Indexes up to DailyDeals use three
        /// cells per line built from _itemOrigin, and index 4 uses one per line built from
        /// _specialItemOrigin. Any higher index leaves the list empty.
        /// </summary>
        void _updateScrollview(Shop.UIShopTab btn)
        {
            _scrollview.reset();

            if (btn.index <= (int)UIShop.Category.DailyDeals)
            {
                UIWidget itemOriginWidget = _itemOrigin.GetComponent<UIWidget>();
                _scrollview.FixedScroll = true;
                _scrollview.itemNumsPerLine = 3;
                // Cell size comes from the template widget. For a 200 by 250 template, cellSpaceX
                // is 211, cellSpaceY is 252 and padding is 180 - 252 = -72.
                _scrollview.cellSpaceX = itemOriginWidget.width + 11;
                _scrollview.cellSpaceY = itemOriginWidget.height + 2;
                _scrollview.padding = 180 - _scrollview.cellSpaceY;

                _scrollview.callFromGridItem = new GridItemBase2.__callback(_callFromGridItem);

                
                if (btn.index == (int)UIShop.Category.DailyDeals)
                {
                    // Daily deals are fetched again on each visit to the tab; _onResDailyDeals
                    // fills the list when the reply arrives.
                    ProductInspector.instance.reqShopSpecialItemList("shop/product/daily", _onResDailyDeals);
                }
                else
                {
                    _scrollview.itemType = this._getScrollviewItemType(btn.index);
                    _scrollview.itemOrigin = _itemOrigin;
                    // A null from _generateModels, for a tab without a regular product array, goes
                    // straight to setModels.
                    _scrollview.setModels(_generateModels(btn.index));
                    _scrollview.display(0);
                }
            }
            else if (btn.index == 4)
            {
                UIWidget itemOriginWidget = _specialItemOrigin.GetComponent<UIWidget>();
                _scrollview.callFromGridItem = new GridItemBase2.__callback(_callFromSpecialItem);
                _scrollview.itemNumsPerLine = 1;
                _scrollview.FixedScroll = false;
                _scrollview.cellSpaceX = itemOriginWidget.width;
                _scrollview.cellSpaceY = itemOriginWidget.height;
                // For a special template 300 high, padding is 300 - 270 = 30.
                _scrollview.padding = _scrollview.cellSpaceY - 270;

                _scrollview.itemType = typeof(GridItemSpecialShop);
                _scrollview.itemOrigin = _specialItemOrigin;
                // Holds whatever the last "shop/special" reply contained, or null if no reply has
                // arrived yet.
                _scrollview.setModels(SpecialShopList);
                _scrollview.display(0);
            }
        }


        /// <summary>
        /// Fills the daily deals list from ProductInspector's special-sale list, then copies
        /// SaleTime so the reset countdown can be written.
        /// </summary>
        private void _onResDailyDeals()
        {
            int nIndex = (int)UIShop.Category.DailyDeals;
            _scrollview.itemType = this._getScrollviewItemType(nIndex);
            _scrollview.itemOrigin = _itemOrigin;
            _scrollview.setModels(_generateSpecialModels(nIndex, ProductInspector.instance._specialSale.ToArray()));
            _scrollview.display(0);

            _lSaleTime = ProductInspector.instance.SaleTime;
            this.setDailyDealsTime();

        }

        /// <summary>
        /// Writes the time left until daily deals reset. Hours and Minutes are TimeSpan components,
        /// so a gap of 1 day 2 hours 5 minutes is written with 2 and 5.
        /// </summary>
        private void setDailyDealsTime()
        {
            if (0 < _lSaleTime)
            {
                TimeSpan timeDiff = GlobalUtils.GetRemainTime(_lSaleTime, ProductInspector.instance.ServerTime);
                string strTime = Languages.instance.find("DAILY_RESETTIME");
                _txtTime.text = string.Format(strTime, timeDiff.Hours, timeDiff.Minutes);
            }
        }


        /// <summary>
        /// Only DailyDeals gets its own cell type; every other index uses UIShopGridItem2018.
        /// </summary>
        System.Type _getScrollviewItemType(int idx)
        {
            var category = (UIShop.Category)idx;
            switch (category)
            {
                case UIShop.Category.DailyDeals:
                    return typeof(Shop.UIShopGridDailyDeals);
                default:
                    return typeof(Shop.UIShopGridItem2018);
            }
        }

        void _onClickClose(MouseEvent2D evt)
        {
            hide();
        }

        void _onClickLawOpen(MouseEvent2D evt)
        {
            WindowsManager.instance.ShowLawMessageOpen();
        }


        /// <summary>
        /// Purchase entry for tabs 0 to 3. A special sale is unwrapped to its product, and the
        /// "category" on that product picks the purchase path, while the item name comes from the
        /// clicked model. A missing category logs an error and stops.
        /// </summary>
        void _callFromGridItem(BaseModel m)
        {
            var product = m as Api.STProduct;
            if (product == null)
            {
                var sale = m as Api.STSpecialSale;
                product = sale.product;
                
            }
            string strItemName = null;
            if (m["itemName"] != null)
                strItemName = m["itemName"].ToString();

            UIShop.Category? category = product["category"] as UIShop.Category?;

            if (category == null)
            {
                MonoConsole.error("invaild type");
                return;
            }

            switch (category.Value)
            {
                // Heart, coin and daily deals are bought through the server by product id sent as
                // text; diamond goes through the store.
                case UIShop.Category.Heart: _reqBuyHeart(product.productId + ""); break;
                case UIShop.Category.Coin: _reqBuyCoin(product.productId + ""); break;
                case UIShop.Category.Diamond: _reqBuyDiamond(product, strItemName); break;
                case UIShop.Category.DailyDeals: _reqBuyDailyDeals(product.productId + ""); break;
                default: MonoConsole.error("invaild type"); break;
            }
        }
        /// <summary>
        /// Asks the server for the special sales; the reply fills SpecialShopList but does not
        /// redraw the list.
        /// </summary>
        void _reqSpecialShopProductList()
        {
            MonoConsole.log("*********** _reqSpecialShopProductList ");
            var req = new Http();
            req.send("shop/special", "get", _onResponseSpecialSales);
        }
        /// <summary>
        /// Copies the sales into a new array; a null specialSales keeps the previous list.
        /// </summary>
        void _onResponseSpecialSales(Api.Response res)
        {
            if (res.result.specialSales != null)
            {
                SpecialShopList = new BaseModel[res.result.specialSales.Length];
                for (int i = 0; i < SpecialShopList.Length; i++)
                    SpecialShopList[i] = res.result.specialSales[i];
            }
        }

        /// <summary>
        /// Buys a special-sale item. A purchaseMethod of 1 goes through PMManager's in-app
        /// purchase, and any other value through the server's "shop/purchase". Both success paths
        /// reload the sale list through _reqSpecialItemPurchase; a cancel does nothing.
        /// </summary>
        void _callFromSpecialItem(BaseModel m)
        {
            Api.STSpecialSale item = m["SpecialSaleItem"] as Api.STSpecialSale;
            if (item.product.purchaseMethod != 1)
            {
                var req = new Http();
                req.addParam(new Api.STProductReceive() { productId = item.product.productId });
                req.send("shop/purchase", "get", onResponseSpecialItemPurchase);
            }
            else
            {
                BaseSingleton<PMManager>.Instance.OnPurchase(item.product, new PPEventHandler(
                          delegate (string msg) {
                              MonoConsole.log("PMManager start inapp, success callback");
                              _reqSpecialItemPurchase();
                          }
                          , delegate (string msg) {
                              //구매취소  
                          })
                          );
            }
        }
        /// <summary>
        /// The purchase reply is not read; only the follow-up reload matters.
        /// </summary>
        void onResponseSpecialItemPurchase(Api.Response res)
        {
            _reqSpecialItemPurchase();
        }
        private void _reqSpecialItemPurchase()
        {
            var req = new Http();
            req.send("shop/special", "get", onUpdateSpecialSales);
        }
        /// <summary>
        /// Replaces SpecialShopList, pushes it to the scroll view and syncs it, then shows the
        /// success dialog.
        /// </summary>
        private void onUpdateSpecialSales(Api.Response res)
        {

            _onResponseSpecialSales(res);
            _scrollview.setModels(SpecialShopList);
            _scrollview.sync();
            var param = new Evrera.WindowParam();
            param["msg"] = Languages.instance.find("BUY_SUCCESS");
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            param["attachEmergency"] = "use";
            WindowsManager.instance.ShowMsgDialog(param);
        }
        /// <summary>
        /// Store purchase for diamonds. Success shows the generic success dialog and a cancel shows
        /// nothing; strItemName is not used here.
        /// </summary>
        void _reqBuyDiamond(Api.STProduct product, string strItemName)
        {
            BaseSingleton<PMManager>.Instance.OnPurchase(product, new PPEventHandler(
                   delegate (string msg) {
                       _onLoadBuyDiamond(null);
                   }
                   , delegate (string msg) {
                   })
                   );
        }
        /// <summary>
        /// Shows the success message. The response argument is not read, so the callers pass null.
        /// </summary>
        void _onLoadBuyDiamond(Api.Response res)
        {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["attachEmergency"] = "use";
            param["msg"] = Languages.instance.find("BUY_SUCCESS");
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(param);
        }
        /// <summary>
        /// Opens the purchase result window, with one purchase result as its param.
        /// </summary>
        void showPopup(Api.STPurchaseResults result)
        {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["title"] = Languages.instance.find("BUY_COMP");
            param["attachEmergency"] = "use";
            param["purchase"] = result;
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<UIItemPurchaseResultWindow>("storyworld/ui_itemPurchaseResult", param, true, true);
        }
        /// <summary>
        /// Any completion, whatever the results hold, shows the generic success dialog.
        /// </summary>
        void _onCompletePurchase(Api.STPurchaseResults[] results)
        {
            _onLoadBuyDiamond(null);

        }

        /// <summary>
        /// Shows a generic failure message; err and code do not appear in it.
        /// </summary>
        void _onFailPurchase(string err, int code)
        {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["msg"] = Languages.instance.find("FAIL_PURCHASE");
            param["attachEmergency"] = "use";
            WindowsManager.instance.ShowMsgDialog(param);
        }
        /// <summary>
        /// Server purchase by product id; the reply opens the result popup.
        /// </summary>
        void _reqBuyHeart(string strPid)
        {
            Evrera.Net.Http req = new Http();
            req["productId"] = strPid;
            req.send("shop/purchase", "get", _onLoadBuyHeart);
        }
        /// <summary>
        /// Shows only the first purchase result.
        /// </summary>
        void _onLoadBuyHeart(Api.Response res)
        {
            showPopup(res.result.purchaseResults[0]);
        }


        void _reqBuyCoin(string strPid)
        {
            Evrera.Net.Http req = new Http();
            req["productId"] = strPid;
            req.send("shop/purchase", "get", _onLoadBuyCoin);
        }
        void _onLoadBuyCoin(Api.Response res)
        {
            showPopup(res.result.purchaseResults[0]);
        }

        void _reqBuyDailyDeals(string strPid)
        {
            Evrera.Net.Http req = new Http();
            req["productId"] = strPid;
            req.send("shop/purchase", "get", _onLoadDailyDeals);
        }

        /// <summary>
        /// Shows success first, then updates local state. The matching special sale gets
        /// oneFirstLimit set, and the bought amount is added to a character: the player's own one
        /// if found, else the catalog entry. In the catalog case, the story world menu's
        /// new-character marker is also turned on if that menu exists.
        /// </summary>
        void _onLoadDailyDeals(Api.Response res)
        {
            Evrera.WindowParam param = new Evrera.WindowParam();
            param["msg"] = Languages.instance.find("BUY_SUCCESS");
            param.aniType = Evrera.WindowAniType.THREAD_DROP;
            param["attachEmergency"] = "use";
            
            WindowsManager.instance.ShowMsgDialog(param);

            // Only the first result is read. A null entry skips the local update, but the list is
            // still rebuilt.
            Api.STPurchaseResults results = res.result.purchaseResults[0];
            if(results != null)
            {
                
                for(int i = 0; i < ProductInspector.instance._specialSale.Count; i++)
                {
                    if(ProductInspector.instance._specialSale[i].product.productId == results.productId)
                    {
                        ProductInspector.instance._specialSale[i].oneFirstLimit = true;
                        Api.STProduct product = ProductInspector.instance._specialSale[i].product;
                        // The product's character number is cast to EnumCharacter, and the enum's
                        // name is the key for the player's lookup.
                        Api.EnumCharacter eCharacter = (Api.EnumCharacter)product.character;
                        var stCharacter = Player.instance.GetFindCharacter(eCharacter.ToString());
                       
                        if (stCharacter != null)
                            stCharacter.addamount += results.amount;
                        else if (CharacterInspector.instance.findCharacter(eCharacter) != null)
                        {
                            var cCharacter = CharacterInspector.instance.findCharacter(eCharacter);
                            cCharacter.addamount += results.amount;
                            
                            var menu = Finder.find<StoryWorldMenu>("ui_storyMode2018(Clone)/ui/camera/worldMapMenu");
                            if(menu != null && menu._newGetCharacter != null)
                            {
                                 menu._newGetCharacter.SetActive(true);
                            }
                            
                        }
                    }
                }
                
            }
            
            // Rebuilds the daily deals list from the updated sales, so it reflects the changed
            // oneFirstLimit flags.
            int nIndex = (int)UIShop.Category.DailyDeals;
            _scrollview.setModels(_generateSpecialModels(nIndex, ProductInspector.instance._specialSale.ToArray()));
            _scrollview.sync();
        }

    }
}
