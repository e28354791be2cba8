/*
 * Lists the special sales from "shop/special", one row each, and buys the sale a row sends up.
 * init lays out the scroll view from the hidden row template, hooks the rows to
 * _callFromSpecialItem and requests the list. _setSpecialSales turns each reply into row models.
 * After a purchase succeeds by either path, the list is requested again and refreshed in place
 * with a success dialog.
 */
using System;
using UnityEngine;
using Evrera;
using Evrera.Net;
using Api;
using SelleDor.Unity;

namespace Game
{
    /// <summary>
    /// Package shop of the story world: the special sales of "shop/special", one GridItemSpecialShop
    /// row each. A row's confirmed purchase goes through in-app payment when its purchaseMethod
    /// is 1 and through "shop/purchase" otherwise; the list is then fetched again.
    /// </summary>
    public class SpecialShop : MonoWindow
    {
        private EndlessScrollView2 _scrollview;
        private Transform _itemOrigin;
        private ButtonForNGUI _btnClose;
        private UILabel _txtTitle;
        private GameObject _empty;

        private BaseModel[] _specialShopList;

        protected override void _onAwake()
        {
            base._onAwake();

            _txtTitle = Finder.findChild<UILabel>(transform, "foundation/txtTitle");
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
            _itemOrigin = Finder.findChild(_scrollview.transform, "grid/specialitemOrigin");
            // The template only supplies the row size and the scroll view's itemOrigin, so it is
            // kept hidden.
            _itemOrigin.gameObject.SetActive(false);
            _empty = Finder.findChild(_scrollview.transform, "empty").gameObject;
            _empty.SetActive(false);
        }

        public override void init()
        {
            base.init();

            UIWidget itemOriginWidget = _itemOrigin.GetComponent<UIWidget>();
            _scrollview.callFromGridItem = new GridItemBase2.__callback(_callFromSpecialItem);
            _scrollview.itemNumsPerLine = 1;
            _scrollview.FixedScroll = false;
            _scrollview.cellSpaceX = itemOriginWidget.width;
            _scrollview.cellSpaceY = itemOriginWidget.height;
            // Padding follows the row height: a template 300 high gives 300 - 270 = 30.
            _scrollview.padding = _scrollview.cellSpaceY - 270;
            _scrollview.itemType = typeof(GridItemSpecialShop);
            _scrollview.itemOrigin = _itemOrigin;

            _reqSpecialShopProductList();

            _initialized = true;
        }

        void _reqSpecialShopProductList()
        {
            var req = new Http();
            req.send("shop/special", "get", _onResponseSpecialSales);
        }

        void _onResponseSpecialSales(Response res)
        {
            _setSpecialSales(res);
            _scrollview.setModels(_specialShopList);
            _scrollview.display(0);
        }

        /// <summary>
        /// A reply without specialSales leaves an empty list.
        /// </summary>
        void _setSpecialSales(Response res)
        {
            STSpecialSale[] sales = res.result.specialSales;
            // A null sales array gives a length of 0, so the loop reads no element; each sale is
            // stored directly as a row model.
            _specialShopList = new BaseModel[(null == sales) ? 0 : sales.Length];
            for (int i = 0; i < _specialShopList.Length; i++)
                _specialShopList[i] = sales[i];

            // The empty notice follows every reply, including the refresh after a purchase.
            _empty.SetActive(0 == _specialShopList.Length);
        }

        void _callFromSpecialItem(BaseModel m)
        {
            // Rows whose model holds no STSpecialSale under that key buy nothing.
            STSpecialSale item = m["SpecialSaleItem"] as STSpecialSale;
            if (null == item)
                return;

            // purchaseMethod 1 goes through the in-app payment manager; any other value is bought
            // from the server by product id.
            if (item.product.purchaseMethod != 1)
            {
                var req = new Http();
                req.addParam(new STProductReceive() { productId = item.product.productId });
                req.send("shop/purchase", "get", _onResponseSpecialItemPurchase);
            }
            else
            {
                // Only the success handler refreshes the list; a failed payment changes nothing
                // here.
                BaseSingleton<PMManager>.Instance.OnPurchase(item.product, new PPEventHandler(
                          delegate (string msg) {
                              _reqSpecialItemPurchase();
                          }
                          , delegate (string msg) {
                          })
                          );
            }
        }

        void _onResponseSpecialItemPurchase(Response res)
        {
            // Whatever the purchase reply holds, the list is fetched again, and that refresh shows
            // the success dialog.
            _reqSpecialItemPurchase();
        }

        void _reqSpecialItemPurchase()
        {
            var req = new Http();
            req.send("shop/special", "get", _onUpdateSpecialSales);
        }

        void _onUpdateSpecialSales(Response res)
        {
            _setSpecialSales(res);
            _scrollview.setModels(_specialShopList);
            // sync redraws the rows in place, where the first load used display(0).
            _scrollview.sync();

            var param = new WindowParam();
            param["msg"] = Languages.instance.find("BUY_SUCCESS");
            param.aniType = WindowAniType.THREAD_DROP;
            param["attachEmergency"] = "use";
            WindowsManager.instance.ShowMsgDialog(param);
        }

        void _onClickClose(MouseEvent2D evt)
        {
            hide();
        }
    }
}
