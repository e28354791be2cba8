/*
 * Runs a five-tab shop window. init requests the shop list, and its response sets up the scroll
 * view and the hidden row templates. It then opens the tab named by param "state", or DailyDeals
 * when no state is given. Each tab click updates the top time label, the tab highlights, the
 * subscription panel and the scroll view contents. The DailyDeals tab first fetches its list from
 * the server and fills the rows in _onResDailyDeals. Row clicks return through _callFromGridItem,
 * which reads the "category" stamped on each model and sends the matching purchase request. Tab
 * indexes equal Category values, so _btnTabs, _itemOrigins and _TabTextKey are all indexed by
 * Category.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using Evrera;
using Game.Shop;
using Evrera.Net;

using SelleDor;
using SelleDor.Unity;


namespace Game
{
    public class UIShop : MonoWindow
    {
        /// <summary>
        /// Five tabs whose array index equals their Category value. _updateTab and
        /// _updateScrollview depend on this to index by tab.index.
        /// </summary>
        UIShopTab[] _btnTabs = null;
        ButtonForNGUI _btnClose = null;
        EndlessScrollView2 _scrollview = null;
        /// <summary>
        /// One hidden row template per tab, found under grid/itemOrigin_0 to grid/itemOrigin_4. The
        /// active one is assigned to the scroll view when the tab changes.
        /// </summary>
        Transform[] _itemOrigins = null;

        GameObject _objSubscription = null;
        ButtonForNGUI _btnSubscriptionDetail = null;
        UILabel _txtTime = null;
        UILabel _txtSubsc = null;
        ButtonForNGUI _btnADS = null;

        /// <summary>
        /// Sale reset time copied from ProductInspector after the daily deals response.
        /// setDailyDealsTime shows the timer only when this value is positive.
        /// </summary>
        long _lSaleTime;

        /// <summary>
        /// The tab opened when the window has no "state" parameter.
        /// </summary>
        Category _StartCategory = Category.DailyDeals;

        /// <summary>
        /// Tabs 0 to 3 look up these keys as item names, so tab 3 is given the item name for an
        /// empty string. Tab 4 takes its text from find("DAILY_TAB").
        /// </summary>
        string[] _TabTextKey = { "IT9001", "IT9002", "IT9003", String.Empty, "DAILY_TAB" };

        protected override void _onAwake()
        {
            base._onAwake();

            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;

            // 탭 버튼 레이아웃, 이벤트 설정
            _btnTabs = new UIShopTab[5];
            for (int i = 0; i < _btnTabs.Length; i++)
            {
                _btnTabs[i] = Finder.findChild<UIShopTab>(transform, "Container_0/tab_" + i);
                // Stores the index on the tab, so _onClickTab can map a clicked tab back to its
                // Category.
                _btnTabs[i].index = i;
                _btnTabs[i].onMouseClick = _onClickTab;

                if (i < 4)
                    _btnTabs[i].SetText(Languages.instance.findItemName(_TabTextKey[i]));
                else
                    _btnTabs[i].SetText(Languages.instance.find("DAILY_TAB"));
            }

	     // 탭에 따라 맨 윗부분에 표시되던 remaining time -> 현재 subscription 항목에서만 적용.
	     _txtTime = Finder.findChild<UILabel>(transform, "Container_0/txtTime");

            // subscription
            _objSubscription = transform.Find("Container_0/etc/subscription").gameObject;
            _btnSubscriptionDetail = Finder.findChild<ButtonForNGUI>(_objSubscription, "btnQuestion");
            _btnSubscriptionDetail.onMouseClick = _onClickSub;
            // The subscription panel starts hidden. _checkSubscription shows it only on the
            // Diamond tab.
            _objSubscription.SetActive(false);

            _btnADS = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
            // The ad button is optional. It is wired only when a child named btnBuy exists, and
            // the ad's success flag is passed to onClickAds.
            if (_btnADS != null)
            {
                _btnADS.onMouseClick = (evt) =>
                {
                    AdsMgr.Inst.ShowVideo((bool onSuccess) =>
                    {
                        this.onClickAds(onSuccess);
                    }, null);
                };
            }
        }

        override public void init()
        {
            base.init();
            // All list setup waits for this response, so _scrollview and _itemOrigins stay null
            // until _onResponseShopList has run.
            ProductInspector.instance.reqShopList(_onResponseShopList);
        }

        override public void refresh()
        {
            base.refresh();

            // param "state" must not be null here, because ToString is called on it. The tab
            // switch reaches _updateScrollview, which needs the scroll view set up in
            // _onResponseShopList.
            switch (param["state"].ToString())
            {
                case "heart":
                    _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Heart] });
                    break;
                case "coin":
                    _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Coin] });
                    break;
                case "diamond":
                    _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Diamond] });
                    break;
                case "gift":
                    // "gift" opens the DailyDeals tab (index 3), while "dailydeals" opens the
                    // Special tab (index 4).
                    _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.DailyDeals] });
                    break;
                case "dailydeals":
                    _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Special] });
                    break;
                default:
                    MonoConsole.error("invaild type error");
                    break;
            }
        }

        void onClickAds(bool isShow)
        {
            
            MonoConsole.log("rewardAd show");
        }

        void _onResponseShopList()
        {
            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "Container_0/scrollview");
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.cellSpaceY = 130;
            // These values are the defaults. _updateScrollview replaces them on every tab change.
            _scrollview.padding = 63;
            _scrollview.itemType = typeof(UIShopGridItem);
            _scrollview.callFromGridItem = _callFromGridItem;

            _itemOrigins = new Transform[5];

            for (int i = 0; i < _itemOrigins.Length; i++ )
            {
                _itemOrigins[i] = Finder.findChild(_scrollview.transform, "grid/itemOrigin_" + i);
                _itemOrigins[i].gameObject.SetActive(false);
            }

            // With no state, the default category tab opens. _initialized is set only in the
            // branch where a state was given.
            if (param["state"] == null)
            {
                _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)_StartCategory] });
            }
            else
            {
                switch (param["state"].ToString())
                {
                    case "heart":
                        _onClickTab(new MouseEvent2D {type=TouchState.MOUSE_CLICK, target=_btnTabs[(int)Category.Heart]});
                        break;
                    case "coin":
                        _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Coin] });
                        break;
                    case "diamond":
                        _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Diamond] });
                        break;
                    case "gift":
                        _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.DailyDeals] });
                        break;
                    case "dailydeals":
                        _onClickTab(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Special] });
                        break;
                    default:
                        MonoConsole.error("invaild param value");
                        break;
                }

                _initialized = true;  
            }
        }

        void _checkSubscription(int index)
        {

            // While the app is in review mode, the subscription panel is hidden on every tab.
            if (Player.instance.appInReview)
            {
                _objSubscription.SetActive(false);
                return;
            }

            _objSubscription.SetActive(index == (int)Category.Diamond);

        }

        List<BaseModel> _generateModels(int nIndex)
        {
            return _generateModels(nIndex, _getArrProducts(nIndex));
        }

        List<BaseModel> _generateModels(int nIndex, Api.STProduct[] arrProc)
        {
            Api.STProduct[] arrProducts = arrProc;

            // Null for DailyDeals and Special, because _getArrProducts has no array for them. That
            // null reaches setModels when the Special tab is chosen.
            if (arrProducts == null) return null;

            List<BaseModel> arrModels = new List<BaseModel>();
            for(int i = 0; i < arrProducts.Length; i++)
            {
                // Writes the category into the product model itself and adds that same object to
                // the list. _callFromGridItem later reads this category to choose the purchase
                // request.
                arrProducts[i]["category"] = (Category)nIndex;
                arrModels.Add(arrProducts[i]);
            }

            return arrModels;
        }

        List<BaseModel> _generateSpecialModels(int nIndex, Api.STSpecialSale[] arrProd)
        {

            Api.STSpecialSale[] arrProducts = arrProd;

            if (arrProducts == null) return null;

            List<BaseModel> arrModels = new List<BaseModel>();
            

            for(int i = 0; i < arrProducts.Length; i++)
            {
                
                // Daily deals are stamped on the sale model, and the model added to the list is
                // the sale, not its inner product.
                arrProducts[i]["category"] = (Category)nIndex;
                arrModels.Add(arrProducts[i]);
            }

            return arrModels;
        }

        /// <summary>
        /// Only Heart, Coin and Diamond have product arrays in the inspector's normal map. Every
        /// other category returns null.
        /// </summary>
        static Api.STProduct[] _getArrProducts(int nIndex)
        {
            switch ((Category)nIndex)
            {
                case Category.Heart:
                    return ProductInspector.instance.productsMapNomal.HEART;
                case Category.Coin:
                    return ProductInspector.instance.productsMapNomal.COIN;
                case Category.Diamond:
                    return ProductInspector.instance.productsMapNomal.DIAMOND;
                case Category.DailyDeals:
                    return null;
                default:
                    return null;
            }
        }
   
        void _onClickTab(MouseEvent2D evt)
        {
            UIShopTab tab = evt.target as UIShopTab;

            if (null == tab)
            {
                return;
            }

            // On the Diamond tab the time label shows the refund notice. Other tabs hide it, and
            // DailyDeals turns it back on later with its reset timer.
            if (tab.index == (int)Category.Diamond)
            {
                _txtTime.gameObject.SetActive(true);
                _txtTime.text = Languages.instance.find("CRM_REFUND");
            }
            else
            {
                _txtTime.gameObject.SetActive(false);
            }
            // Highlights the tab first, then shows or hides the subscription panel, then rebuilds
            // the list.
            _updateTab(tab);
            _checkSubscription(tab.index);
            _updateScrollview(tab);
        }

        void _updateTab(UIShopTab btn)
        {
            for (int i = 0; i < _btnTabs.Length; i++)
            {
                _btnTabs[i].activate(false);
            }

            _btnTabs[btn.index].activate(true);
        }

        void _updateScrollview(UIShopTab btn)
        {
            // The scroll view is reset before its layout and models change, so rows from the
            // previous tab are not reused.
            _scrollview.reset();

            // 프리파팹 클론에 따라 scroll view 에 필요한 파라미터 변경됨.
            if (btn.index == (int)Category.DailyDeals)
            {
                // The DailyDeals grid is sized from its template widget, with three per line. For
                // example, a 180 by 120 template gives cellSpaceX 191 and cellSpaceY 122.
                UIWidget origin = _itemOrigins[btn.index].GetComponent<UIWidget>();

                _scrollview.itemNumsPerLine = 3;
                _scrollview.cellSpaceX = origin.width + 11;
                _scrollview.cellSpaceY = origin.height + 2;
                _scrollview.padding = -80;

                // The rows are filled in _onResDailyDeals when this request answers. Until then
                // the list stays reset.
                ProductInspector.instance.reqShopSpecialItemList("shop/product/daily", 
                                                                _onResDailyDeals);
            }
            else 
            {
                // Single-column layout with fixed spacing, used by every tab except DailyDeals.
                _scrollview.itemNumsPerLine = 1;
                _scrollview.cellSpaceX = 588;
                _scrollview.cellSpaceY = 135;
                _scrollview.padding = 63;

                // The row type and the template must be set for this tab before setModels, so that
                // the clones match the models.
                _scrollview.itemType = _getScrollviewItemType(btn.index);
                _scrollview.itemOrigin = _itemOrigins[btn.index]; 
                _scrollview.setModels(_generateModels(btn.index));
                _scrollview.display();
            }       
        }

        void _onResDailyDeals()
        {

            int nCategoryIndex = (int)Category.DailyDeals;

            _scrollview.itemType = _getScrollviewItemType(nCategoryIndex);
            _scrollview.itemOrigin = _itemOrigins[nCategoryIndex];
            // The inspector's special sale list is copied into an array, stamped with the
            // DailyDeals category and shown.
            _scrollview.setModels(_generateSpecialModels(nCategoryIndex, ProductInspector.instance._specialSale.ToArray()));
            _scrollview.display();

            _lSaleTime = ProductInspector.instance.SaleTime;
            setDailyDealsTime();
        }

        void setDailyDealsTime()
        {
            if (0 < _lSaleTime)
            {
                String sRemainTime = Languages.instance.find("DAILY_RESETTIME");
                // Only the Hours and Minutes parts of the span are formatted. A span of 1 day, 3
                // hours and 5 minutes therefore fills the text with 3 and 5.
                TimeSpan timeSp = GlobalUtils.GetRemainTime(_lSaleTime, ProductInspector.instance.ServerTime);
                string sTime = string.Format(sRemainTime, timeSp.Hours, timeSp.Minutes);
                _txtTime.gameObject.SetActive(true);
                _txtTime.text = sTime;
            }
        }

        /// <summary>
        /// Heart, Coin, Special and any other value use UIShopGridItem. Diamond and DailyDeals each
        /// have their own row type.
        /// </summary>
        Type _getScrollviewItemType(int idx)
        {
            switch ((Category)idx)
            {
                case Category.Heart:
                case Category.Coin:
                    return typeof(UIShopGridItem);
                case Category.Diamond:
                    return typeof(UIShopGridItemDiamond);
                case Category.DailyDeals:
                    return typeof(UIShopGridDailyDeals);
                default:
                    return typeof(UIShopGridItem);
            }
        }

        // close button click event.
        void _onClickClose(MouseEvent2D evt)
        {
            hide();
        }

        // subscription item detail info button click event.
        void _onClickSub(MouseEvent2D evt)
        {
        }

        /// <summary>
        /// Called by a row when it is clicked. Normal tabs pass an STProduct. Daily deal rows pass
        /// an STSpecialSale, and its inner product is used instead.
        /// </summary>
        void _callFromGridItem(BaseModel m)
        {
            Api.STProduct product = m as Api.STProduct;

            if (product == null)
            {
                Api.STSpecialSale productSpecialSale = m as Api.STSpecialSale;
                product = productSpecialSale.product;
            }


            string strItemName = null;
            // The optional item name is passed on only for diamond purchases.
            if (m["itemName"] != null)
            {
                strItemName = m["itemName"].ToString();
            }

            // The "as" cast gives null when the stored value is not a Category. In that case only
            // an error is logged and nothing is bought.
            Category? cate = product["category"] as Category?;
            if (cate.HasValue)
            {
                switch (cate.Value)
                {
                    case Category.Heart:
                        _reqBuyHeart(product.productId.ToString());
                        break;
                    case Category.Coin:
                        _reqBuyCoin(product.productId.ToString());
                        break;
                    case Category.Diamond:
                        _reqBuyDiamond(product, strItemName);
                        break;
                    case Category.DailyDeals:
                        _reqBuyDailyDeals(product.productId.ToString());
                        break;
                    default:
                        MonoConsole.error("invaild type");
                        break;
                }
            }
            else
            {
                MonoConsole.error("invaild type");
            }
        }
        #region ShopRequest
        /// <summary>
        /// Hands the product to the payment manager. The first handler shows the success dialog
        /// through _onLoadBuyDiamond, and the second returns without any message.
        /// </summary>
        void _reqBuyDiamond(Api.STProduct product, string strItemName)
        {          
            // Diamonds are bought through SelleDor in-app payment instead of shop/purchase.
            // Success shows the message. Failure shows nothing.
            PMManager.Instance.OnPurchase(product,
                                        new PPEventHandler(
                                        (msg) =>
                                        {
                                            this._onLoadBuyDiamond(null);
                                        },
                                        (msg) =>
                                        {
                                            return;
                                        }));

 
        }

        void _onLoadBuyDiamond(Api.Response res)
        {
            WindowParam stParam = new WindowParam();
            stParam["msg"] = Languages.instance.find("BUY_SUCCESS");
            stParam.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(stParam);
        }

        /// <summary>
        /// Opens the purchase result window with one purchase result as its "purchase" parameter.
        /// </summary>
        void showPopup(Api.STPurchaseResults result)
        {
            WindowParam stParam = new WindowParam();
            stParam["title"] = Languages.instance.find("BUY_COMP");
            stParam["purchase"] = result;
            stParam.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.show<UIItemPurchaseResultWindow>("storyworld/ui_itemPurchaseResult", stParam);
        }

        void _onCompletePurchase(Api.STPurchaseResults[] results)
        {
            _onLoadBuyDiamond(null);
        }

        /// <summary>
        /// Shows the generic failure message. The error text and code are not displayed.
        /// </summary>
        void _onFailPurchase(string err, int code)
        {
            WindowParam stParam = new WindowParam();
            stParam["msg"] = Languages.instance.find("FAIL_PURCHASE");
            WindowsManager.instance.ShowMsgDialog(stParam);
        }

        void _onSetProductsComplete()
        {
        }

        void _onSetProductsFail()
        {
        }

        
        /// <summary>
        /// Heart and coin purchases send the same shop/purchase request. Each response shows a
        /// result popup for the first purchase result.
        /// </summary>
        void _reqBuyHeart(string strPid)
        {
            Http http = new Http();
            http["productId"] = strPid;
            http.send("shop/purchase", "get", _onLoadBuyHeart);
        }

        void _onLoadBuyHeart(Api.Response res)
        {
            showPopup(res.result.purchaseResults[0]);
        }

        void _reqBuyCoin(string strPid)
        {
            Http http = new Http();
            http["productId"] = strPid;
            http.send("shop/purchase", "get", _onLoadBuyCoin);
        }

        void _onLoadBuyCoin(Api.Response res)
        {
            
            showPopup(res.result.purchaseResults[0]);
        }

        void _reqBuyDailyDeals(string strPid)
        {
            Http http = new Http();
            http["productId"] = strPid;
            http.send("shop/purchase", "get", _onLoadDailyDeals);
        }

        void _onLoadDailyDeals(Api.Response res)
        {
                  
            WindowParam stParam = new WindowParam();
            stParam["msg"] = Languages.instance.find("BUY_SUCCESS");
            stParam.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(stParam);

            // Only the first purchase result is checked. Every special sale whose product id
            // matches it gets oneFirstLimit set, and the daily deal rows are then rebuilt and
            // synced.
            Api.STPurchaseResults result = res.result.purchaseResults[0];

            if(result != null)
            {
                for (int i = 0; i < ProductInspector.instance._specialSale.Count; i++)
                {

                    if (ProductInspector.instance._specialSale[i].product.productId == result.productId)
                    {
                        ProductInspector.instance._specialSale[i].oneFirstLimit = true;
                    }
                    
                }
            }

            int nCategoryIndex = (int)Category.DailyDeals;

            _scrollview.setModels(_generateSpecialModels(nCategoryIndex, ProductInspector.instance._specialSale.ToArray()));
            _scrollview.sync();
        }
        #endregion ShopRequest

        /// <summary>
        /// These values double as indexes into the tab buttons, row templates and tab text keys for
        /// 0 through 4. None and Num fall outside that range.
        /// </summary>
        public enum Category
        {
            None = -1,
            Heart = 0,
            Coin = 1,
            Diamond = 2,
            DailyDeals = 3,
            Special = 4,
            Num = 5,
        }
    }
}
