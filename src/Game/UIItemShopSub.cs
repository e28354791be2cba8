/*
 * Shows one item's detail panel with its name, description, icon and owned count, and a vertical
 * list of the shop products whose goodsType equals the item code. show stores the item and reads
 * the owned count from Player.instance.ownGoods; in the puzzle scene it subtracts the uses
 * recorded by the current puzzle. It then calls _setData, which filters ProductInspector's product
 * list into BaseModel rows for the scroll view. Each nested GridItem row draws one product and
 * sends a shop/purchase request after the user confirms. The response replaces the player's goods
 * and calls back into _callFromGridItem, which runs show again on the stored item so the count and
 * the rows are redrawn. _onAwake must run before show, because the label and scroll view fields
 * are filled there.
 */
using Evrera;
using Evrera.Net;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Game
{
    public class UIItemShopSub : MonoObject
    {
        UILabel _txtName = null;
        UILabel _txtDesc = null;
        UILabel _txtAmount = null;
        UISprite _spIcon;

        EndlessScrollView2 _scrollView;

        /// <summary>
        /// Last non-null item passed to show, kept so a finished purchase can redraw the same item.
        /// It stays null until the first show call.
        /// </summary>
        MCsvItem _item;

        public UIItemShopSub() 
        {        
        }

        override protected void _onAwake()
        {
            base._onAwake();

            _initInstances();
        }

        void _initInstances()
        {
            _txtName = Finder.findChild<UILabel>(transform, "txtName");
            _txtDesc = Finder.findChild<UILabel>(transform, "txtDesc");
            _spIcon = Finder.findChild<UISprite>(transform, "spIcon");
            // The amount label is a child of the icon sprite, so it is searched under _spIcon and
            // not under the panel root.
            _txtAmount = Finder.findChild<UILabel>(_spIcon.transform, "txt");
            _scrollView = Finder.findChild<EndlessScrollView2>(transform, "scrollview");
            _scrollView.itemOrigin = Finder.findChild(_scrollView.transform, "grid/itemOrigin");
            // The template row is hidden, so only the rows the scroll view clones from it are
            // visible.
            _scrollView.itemOrigin.gameObject.SetActive(false);
            _scrollView.itemType = typeof(GridItem);
            _scrollView.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollView.cellSpaceY = 140;
            // Rows call this after a successful purchase, which links GridItem back to the panel.
            _scrollView.callFromGridItem = _callFromGridItem;
        }

        /// <summary>
        /// The model argument is ignored. The stored _item is shown again, which rereads the
        /// ownGoods that the purchase response has just replaced and rebuilds the product rows.
        /// </summary>
        void _callFromGridItem(BaseModel m)
        {
            show(_item);
        }        

        public void show(MCsvItem stItem)
        {
            // A null item leaves the previous item and all labels unchanged.
            if (stItem == null) return;

            _item = stItem;
            _txtName.text = Languages.instance.findItemName(_item.code);
            _txtDesc.text = Languages.instance.exchange(Languages.instance.findItemDesc(_item.code), _item.value);
            _spIcon.spriteName = _item.imgcode;
            // Stays 0 when ownGoods is null or has no entry whose goodsType equals the item code.
            int nCurCount = 0;
            if (Player.instance.ownGoods != null)
            {
                foreach (Api.STGoodsList stOwn in Player.instance.ownGoods)
                {
                    // Only the first matching entry counts, because the loop breaks after it.
                    if (_item.code.Equals(stOwn.goodsType))
                    {
                        // Inside the puzzle scene, the count shown is the owned amount minus the
                        // items already used in the current puzzle.
                        if (SceneChanger.currentSceneName == SCENE.PUZZLE.ToString())
                        {
                            // Every "IT" is removed from the code before parsing. For example,
                            // "IT12" gives "12", which parses to 12 and is cast to ItemType 12. If
                            // parsing fails, TryParse leaves nValue at 0.
                            string sName = _item.code.Replace("IT", string.Empty);
                            int nValue = 0;
                            int.TryParse(sName, out nValue);
                            ItemType enType = (ItemType)nValue;
                            int nUseCount = ScenePuzzle.Instance.GetUseItemCount(enType);
                            nCurCount = stOwn.amount - nUseCount;
                        }
                        else
                        {
                            nCurCount = stOwn.amount;
                        }
                        break;
                    }
                }
            }
            else
            {
                MonoConsole.log("player goods is null");
            }
            _txtAmount.text = nCurCount.ToString();

            _setData();
        }

        void _setData()
        {
            List<Api.STProduct> productList = ProductInspector.instance.productList;

            // With no product list loaded, the method returns before touching the scroll view, so
            // it keeps the rows it already had.
            if (productList == null || productList.Count < 1) return;

            List<Api.STProduct> arrProdiders = new List<Api.STProduct>();

            for (int i = 0; i < productList.Count; i++)
            {
                if (_item.code.Equals(productList[i].goodsType))
                {
                    arrProdiders.Add(productList[i]);
                }
            }

            // When no product matches, the rows are cleared by setting an empty model array and
            // syncing.
            if (arrProdiders.Count == 0)
            {
                _scrollView.setModels(new BaseModel[0]);
                _scrollView.sync();
                return;
            }

            // Each matching product is copied into a BaseModel under string keys. GridItem.display
            // reads productId, purchaseMethod, price, amount and bonusRate back from these keys
            // through param.
            BaseModel[] arrModelers = new BaseModel[arrProdiders.Count]; 

            for (int i = 0; i < arrModelers.Length; i++)
            {
                arrModelers[i] = new BaseModel();
                arrModelers[i]["productId"] = arrProdiders[i].productId;
                arrModelers[i]["purchaseMethod"] = arrProdiders[i].purchaseMethod;
                arrModelers[i]["price"] = arrProdiders[i].price;
                arrModelers[i]["bonusRate"] = arrProdiders[i].bonusRate;
                arrModelers[i]["bonusAmount"] = arrProdiders[i].bonusAmount;
                arrModelers[i]["goodsType"] = arrProdiders[i].goodsType;
                arrModelers[i]["amount"] = arrProdiders[i].amount;
            }

            _scrollView.setModels(arrModelers);
            _scrollView.display(0);
        }

        #region GridItem
        /// <summary>
        /// One product row in the scroll view. The scroll view creates it from the hidden template,
        /// and it reads its fields from the BaseModel given as param.
        /// </summary>
        class GridItem : GridItemBase2
        {
            /// <summary>
            /// These serialized references are overwritten by the lookups in _onAwake.
            /// </summary>
            [SerializeField]
            UILabel _txtSale = null;
            [SerializeField]
            UILabel _txtAmount = null;
            [SerializeField]
            UILabel _txtPrice = null;
            [SerializeField]
            UISprite _spItemIcon = null;
            [SerializeField]
            UISprite _iconSale = null;
            [SerializeField]
            UISprite _spBtnIcon = null;

            ButtonForNGUI _btnBuy;

            public GridItem()
            {
            }

            override protected void _onAwake()
            {
                base._onAwake();
                _iconSale = Finder.findChild<UISprite>(transform, "iconSale");
                _txtSale = Finder.findChild<UILabel>(_iconSale.transform, "txt");
                _txtAmount = Finder.findChild<UILabel>(transform, "txtAmount");
                _btnBuy = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
                // The price label and the button icon are searched under the buy button's
                // transform.
                _txtPrice = Finder.findChild<UILabel>(_btnBuy.transform, "txtPrice");
                _spBtnIcon = Finder.findChild<UISprite>(_btnBuy.transform, "spIcon");
                _spItemIcon = Finder.findChild<UISprite>(this.transform, "spIcon");

                _btnBuy.onMouseClick = _onClickPurchase;
            }

            override protected void _onSetModel()
            {
            }

            override public void display()
            {
                // The product id gives the product info, whose imgCode becomes the row icon.
                string strPd = param["productId"].ToString();
                MCsvProduct stProd = ProductInspector.instance.findProductInfo(strPd);
                _spItemIcon.spriteName = stProd.imgCode;
                // int.Parse throws if purchaseMethod is not an integer string. The value 2 selects
                // the "ic_cash" icon, and any other value selects "ic_gold".
                int nSaleMethod = int.Parse(param["purchaseMethod"].ToString());
                switch (nSaleMethod)
                {
                    case 2:
                        _spBtnIcon.spriteName = "ic_cash";
                        break;
                    default:
                        _spBtnIcon.spriteName = "ic_gold";
                        break;
                }

                int nPrice = int.Parse(param["price"].ToString());
                _txtPrice.text = nPrice.ToString();

                _txtAmount.text = "x " + param["amount"].ToString();
                // A positive bonusRate shows the sale badge, so 10 gives "+ 10%". A rate of 0 or
                // below hides the badge.
                int nSale = int.Parse(param["bonusRate"].ToString());
                if (nSale > 0)
                {
                    _iconSale.gameObject.SetActive(true);
                    _txtSale.text = "+ " + param["bonusRate"].ToString() + "%";
                }
                else
                {
                    _iconSale.gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// A click only opens a confirmation dialog. The request is sent later, from
            /// _onCloseAskPurchase.
            /// </summary>
            void _onClickPurchase(MouseEvent2D evt)
            {
                WindowParam stParam = new WindowParam();
                stParam["msg"] = Languages.instance.find("PRODUCT_BUY");
                stParam.onClose = _onCloseAskPurchase;
                stParam.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgAskDialog(stParam);
            }

            void _onCloseAskPurchase(BaseModel m)
            {
                // The dialog result's "ok" value is converted with Convert.ToBoolean. False or
                // cancel sends nothing.
                bool bClose = Convert.ToBoolean(m["ok"]);
                if (bClose)
                {
                    _reqShopPurchase();
                }
            }

            void _reqShopPurchase()
            {
                Http http = new Http();
                http["productId"] = param["productId"].ToString();
                // Sends the row's productId to shop/purchase as a GET request, and
                // _onLoadShopPurchase handles the response.
                http.send("shop/purchase", "get", _onLoadShopPurchase);
            }

            void _onLoadShopPurchase(Api.Response res)
            {
                // The player's goods are replaced with the server's list. Only the first purchase
                // result is added to the inventory count.
                Player.instance.ownGoods = res.result.ownGoods;
                Inventory.instance.updateCountPlus(res.result.purchaseResults[0].goodsType, res.result.purchaseResults[0].amount);

                WindowParam stParam = new WindowParam();
                stParam["msg"] = Languages.instance.find("BUY_SUCCESS");
                stParam.aniType = WindowAniType.THREAD_DROP;
                WindowsManager.instance.ShowMsgDialog(stParam);

                BaseModel m = new BaseModel();

                // Tells the owner panel to redraw when a callback was assigned. In UIItemShopSub
                // that callback is _callFromGridItem.
                if(callFromGridItem != null)
                {
                    callFromGridItem(m);
                }
            }
        }
        #endregion
    }
}
