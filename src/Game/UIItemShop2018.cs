/*
 * Item shop window that lists purchasable equip items in a scrolling grid under category tabs, of
 * which only the Boost tab currently exists. _onAwake binds the close button, the scroll view, the
 * hidden grid template and the tabs. init allocates an item list and a product list per category
 * and asks ProductInspector for the shop item list; the callback sorts items into categories,
 * collects their products and opens the starting tab. A tab click rebuilds the scroll view with
 * one UIItemShopGridItem per product of that category. When a cell's buy is confirmed it calls
 * back into the window, which sends shop/purchase, updates owned goods and inventory, and redraws
 * the current tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evrera;
using DG.Tweening;

namespace Game
{
    public class UIItemShop2018 : MonoWindow
    {
        /// <summary>
        /// Num is a count, not a category. Arrays sized by it get one slot per real category
        /// (currently only Boost), and tabs are looked up as tab_0 through tab_(Num-1).
        /// </summary>
        public enum Category
        {
            Boost = 0,
            Num,
        }

        /// <summary>
        /// Names the tab opened when param has no state; its default value is Boost (0).
        /// </summary>
        private Category _StartCategory;


        private ButtonForNGUI _btnClose;
        private EndlessScrollView2 _scrollview;
        private Transform _itemOrigin;

        private Shop.UIShopTab[] _btnTabs;
        private Shop.UIShopTab _currentTab;
        /// <summary>
        /// Both arrays are indexed by Category: _csvShowLists holds the item rows of each category
        /// and _ProductLists the server products gathered for those rows.
        /// </summary>
        private List<MCsvItem>[] _csvShowLists;
        private List<Api.STProduct>[] _ProductLists;

        protected override void _onAwake()
        {
            base._onAwake();
            _btnClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "Container_0/scrollview");
            _itemOrigin = Finder.findChild(_scrollview.transform, "grid/itemOrigin");
            // The template cell is hidden; it serves for its widget size and is passed to the
            // scroll view as itemOrigin.
            _itemOrigin.gameObject.SetActive(false);

            _btnTabs = new Shop.UIShopTab[(int)Category.Num];
            for (int i = 0; i < _btnTabs.Length; ++i)
            {
                _btnTabs[i] = Finder.findChild<Shop.UIShopTab>(transform, "Container_0/tab_"+i);
                // index ties each tab to its Category, and both _updateTab and _generateModels
                // rely on that link.
                _btnTabs[i].index = i;
                _btnTabs[i].onMouseClick = _onClickTab;
            }
        }

        public override void init()
        {
            base.init();

            LayerManager.ChangeLayers(transform, "UI");

            // The lists are recreated on every init, so a reopened window starts without products
            // from an earlier load.
            _csvShowLists = new List<MCsvItem>[(int)Category.Num];
            _ProductLists = new List<Api.STProduct>[(int)Category.Num];
            for (int i = 0; i < _csvShowLists.Length; i++)
            {
                _csvShowLists[i] = new List<MCsvItem>();
            }
            for (int i = 0; i < _ProductLists.Length; i++)
            {
                _ProductLists[i] = new List<Api.STProduct>();
            }

            // Loading is asynchronous, so the grid stays empty until _onLoadItemList runs.
            ProductInspector.instance.reqShopItemList(_onLoadItemList);
            
 
        }


        #region REQUEST
        /// <summary>
        /// Runs once the shop item list has arrived. The first pass walks the CSV item table and
        /// adds a row to the Boost list only when its usemodeNormal parses to EQUIP; rows with
        /// other modes are not added. The second pass appends, for each collected item in table
        /// order, every product whose goodsType equals the item code, so an item without products
        /// adds nothing.
        /// </summary>
        private void _onLoadItemList()
        {
            CSVParser itemTable = ProductInspector.instance.csvItem;

            for (int i = 0; i < itemTable.list.Count; ++i)
            {
                CSVRow aRow = itemTable.list[i];

                string normal = "usemodeNormal";
                string battle = "usemodeBattle";

                // Both columns must hold integers, because int.Parse throws on an empty or
                // non-numeric cell and that ends the loop.
                ProductInspector.ItemType normalItemType = (ProductInspector.ItemType)int.Parse(aRow[normal].ToString());
                ProductInspector.ItemType battleItemType = (ProductInspector.ItemType)int.Parse(aRow[battle].ToString());

                if (normalItemType == ProductInspector.ItemType.USE)
                {                    
                    MCsvItem item = ProductInspector.instance.findItemRow(aRow["code"]);                                        
                }
                else if (normalItemType == ProductInspector.ItemType.EQUIP)
                {
                    MCsvItem item = ProductInspector.instance.findItemRow(aRow["code"]);
                    _csvShowLists[(int)Category.Boost].Add(item);
                }
                else if (battleItemType == ProductInspector.ItemType.USE)
                {                    
                    MCsvItem item = ProductInspector.instance.findItemRow(aRow["code"]);                    
                }
            }

            for (int i = 0; i < _csvShowLists.Length; ++i)
            {
                List<MCsvItem> csvList = _csvShowLists[i];

                for (int j = 0; j < csvList.Count; j++)
                {
                    // Matches by exact string equality of goodsType with the item code; for
                    // example, item IT1003 picks up every product whose goodsType is IT1003.
                    List<Api.STProduct> products = ProductInspector.instance.productList.FindAll(product => product.goodsType == csvList[j].code);
                    if (products.Count == 0)
                    {
                        continue;
                    }

                    for (int k = 0; k < products.Count; k++)
                    {
                        _ProductLists[i].Add(products[k]);
                    }
                }
            }

            ResetUI();
        }
        #endregion
        /// <summary>
        /// Sets scroll defaults and opens the start tab. _updateScrollview, reached through
        /// _onClickTab, then overwrites cellSpaceY, padding and itemType with values taken from the
        /// template.
        /// </summary>
        private void ResetUI()
        {
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.cellSpaceY = 130;
            _scrollview.padding = 63;
            _scrollview.itemType = typeof(Shop.UIShopGridItem);

            // With no state, the _StartCategory tab opens. The states stage, battle and boost all
            // open Boost, and any other value logs an error and opens no tab.
            if (param["state"] == null)
            {
                // A synthetic click reuses the tab handler, so opening a tab from code follows the
                // same path as a user tap.
                _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)_StartCategory] });
                return;
            }

            switch (param["state"].ToString())
            {
                case "stage":
                    _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Boost] });
                    break;
                case "battle":
                    _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Boost] });
                    break;
                case "boost":
                    _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Boost] });
                    break;
                default:
                    MonoConsole.error("invaild param value");
                    break;
            }
         
            _initialized = true;
        }

        #region EventHandler
        /// <summary>
        /// Repeats the state-to-tab mapping of ResetUI whenever the window is refreshed;
        /// _btnTabs[0] is the Boost tab because Boost is 0.
        /// </summary>
        public override void refresh()
        {
            base.refresh();
            if (param["state"] == null)
            {
                _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)_StartCategory] });
                return;
            }

            switch (param["state"].ToString())
            {
                case "stage":
                    _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Boost] });
                    break;
                case "battle":
                    _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[(int)Category.Boost] });
                    break;
                case "boost":
                    _onClickTab(new MouseEvent2D() { type = TouchState.MOUSE_CLICK, target = _btnTabs[0] });
                    break;
                default:
                    MonoConsole.error("invaild type error");
                    break;
            }

            _initialized = true;
        }
        #endregion

        /// <summary>
        /// Ignores any event whose target is not a UIShopTab. Otherwise the tab becomes
        /// _currentTab, so a later purchase can redraw it, and is then highlighted before the grid
        /// is rebuilt.
        /// </summary>
        private void _onClickTab(MouseEvent2D evt)
        {
            Shop.UIShopTab btn = evt.target as Shop.UIShopTab;
            if (null == btn)
            {
                return;
            }
            _currentTab = btn;
            _updateTab(btn);
            _updateScrollview(btn);
        }

        private void _onClickClose(MouseEvent2D evt)
        {
            hide();
        }
        
        /// <summary>
        /// Rebuilds the grid with three cells per row and spacing taken from the template widget
        /// plus 11 across and 2 down. Padding is chosen so that padding plus one row height equals
        /// 180. Example: a 200x150 template gives cellSpaceX 211, cellSpaceY 152 and padding 28.
        /// </summary>
        private void _updateScrollview(Shop.UIShopTab btn)
        {
            _scrollview.reset();
            UIWidget w = _itemOrigin.GetComponent<UIWidget>();
            // callFromGridItem is the channel through which a grid cell reports a confirmed buy
            // back to this window.
            _scrollview.callFromGridItem = _callFromGridItem;
            _scrollview.itemNumsPerLine = 3;
            _scrollview.cellSpaceX = w.width + 11;
            _scrollview.cellSpaceY = w.height + 2;
            _scrollview.padding = 180 - _scrollview.cellSpaceY;
            _scrollview.itemType = typeof(UIItemShopGridItem);
            _scrollview.itemOrigin = _itemOrigin;
            _scrollview.setModels(_generateModels(btn.index));
            _scrollview.display(0);
        }

        /// <summary>
        /// Deactivates every tab, then activates only the one whose index matches the clicked tab.
        /// </summary>
        private void _updateTab(Shop.UIShopTab btn)
        {
            for (int i = 0; i < _btnTabs.Length; ++i)
            {
                _btnTabs[i].activate(false);
            }
            _btnTabs[btn.index].activate(true);
        }

        /// <summary>
        /// Returns the category's products as models, each tagged with a "category" key that holds
        /// the Category value. The tag is written onto the same STProduct objects that
        /// _ProductLists holds.
        /// </summary>
        private List<Evrera.Net.BaseModel> _generateModels(int nIndex)
        {            
            Api.STProduct[] arrShopList = _ProductLists[nIndex].ToArray();            
            if (arrShopList == null)
            {
                return null;
            }

            List<Evrera.Net.BaseModel> models = new List<Evrera.Net.BaseModel>();

            for (int i = 0; i < arrShopList.Length; i++)
            {               
                arrShopList[i]["category"] = (Category)nIndex;
                models.Add(arrShopList[i]);
            }           

            return models;
        }





        


        #region REQUEST

        /// <summary>
        /// Sends productId as a GET parameter to shop/purchase; the reply goes to
        /// _onLoadShopPurchase.
        /// </summary>
        private void _reqShopPurchase(string strPid)
        {
            Evrera.Net.Http http = new Evrera.Net.Http();
            http["productId"] = strPid;
            http.send("shop/purchase", "get", _onLoadShopPurchase);
            
        }

        /// <summary>
        /// Replaces the player's owned goods with the server copy and adds the first purchase
        /// result to Inventory. It then rebuilds the current tab so each cell redraws its owned
        /// count from the new ownGoods.
        /// </summary>
        private void _onLoadShopPurchase(Api.Response res)
        {
            Player.instance.ownGoods = res.result.ownGoods;
            Inventory.instance.updateCountPlus(res.result.purchaseResults[0].goodsType, res.result.purchaseResults[0].amount);
           
            if (_currentTab != null)
            {
                _updateScrollview(_currentTab);
            }

            WindowParam p = new WindowParam();
            p["msg"] = Languages.instance.find("BUY_SUCCESS");
            p.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(p);

            Evrera.Net.BaseModel shop = new Evrera.Net.BaseModel();

        }

        #endregion

        /// <summary>
        /// The model is the grid cell's own param, which _onSetModel cast to STProduct; its
        /// productId is the product that gets purchased.
        /// </summary>
        private void _callFromGridItem(Evrera.Net.BaseModel m)
        {
            Api.STProduct shopData = m as Api.STProduct;
            _reqShopPurchase(shopData.productId.ToString());
        }

        /// <summary>
        /// Grid cell for one STProduct. display draws the name, amount, icons, price and owned
        /// count. The buy button asks for confirmation before handing the product back through
        /// callFromGridItem.
        /// </summary>
        internal class UIItemShopGridItem : GridItemBase2
        {
            protected Api.STProduct _product;

            #region member
            private UILabel _txtName;
            private UISprite _spItemIcon;
            private UITexture _charIcon;
            private UILabel _txtAmount;
            private UILabel _txtPlayerAmount;
            private UISprite _spStar;
            private UIGrid _gridStar;

            private ButtonForNGUI _btnBuy;
            private UISprite _spBuyIcon;
            private UILabel _txtBuyCnt;

            private GameObject _check;


            #endregion



            protected override void _onAwake()
            {
                base._onAwake();
                initInstances();
            }

            /// <summary>
            /// The child paths must match the cell prefab, and the check mark starts hidden.
            /// </summary>
            private void initInstances()
            {
                #region parts
                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _spItemIcon = Finder.findChild<UISprite>(transform, "icon");
                _charIcon = Finder.findChild<UITexture>(transform, "icon_char");
                _txtAmount = Finder.findChild<UILabel>(transform, "txtItemCnt");
                _spStar = Finder.findChild<UISprite>(transform, "stars/star");
                _gridStar = Finder.findChild<UIGrid>(transform, "stars");
                _btnBuy = Finder.findChild<ButtonForNGUI>(transform, "btnBuy");
                _btnBuy.onMouseClick = _onClickBtnBuy;
                _spBuyIcon = Finder.findChild<UISprite>(transform, "btnBuy/Sprite");
                _txtBuyCnt = Finder.findChild<UILabel>(transform, "btnBuy/txtPrice");
                _check = Finder.findChild(transform, "check").gameObject;
                _check.gameObject.SetActive(false);
                _txtPlayerAmount = Finder.findChild<UILabel>(transform, "spPlayerAmount/txt");
                #endregion
            }

            public override void display()
            {
                // Reads only _product, so _onSetModel must have run first.
                Api.STProduct productData = _product;

                _spItemIcon.enabled = true;
                _charIcon.enabled = false;

                string strAmount = string.Empty;

                // An amount of 5 gives "x5", while zero or a negative amount gives an empty
                // suffix. The same suffix goes on both the name label and the amount label.
                if (0 < productData.amount)
                {
                    strAmount = "x" + productData.amount.ToString("D0");
                }
                else
                {
                    strAmount = string.Empty;
                }

                _txtName.text = Languages.instance.findItemName(productData.goodsType) + strAmount;
                _txtAmount.text = strAmount;                
                _spItemIcon.spriteName = ProductInspector.instance.ItemIcon(productData.goodsType);
                _gridStar.gameObject.SetActive(false);

                MCsvItem itemProduct = ProductInspector.instance.findItemRow(productData.goodsType.ToString());

                // The currency is lowercased before the buy icon is chosen; a null currency is
                // passed as an empty string.
                if (_product.currency != null)
                {
                    _spBuyIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(productData.purchaseMethod, _product.currency.ToLower());
                }
                else
                {
                    _spBuyIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(productData.purchaseMethod, string.Empty);
                }
                  
                
                _txtBuyCnt.text = productData.price.ToString();

                int count = 0;

                // The owned count comes from the first ownGoods entry with the same goodsType;
                // with no such entry, or no ownGoods at all, it shows 0.
                if (Player.instance.ownGoods != null)
                {
                    Api.STGoodsList[] ownGoods = Player.instance.ownGoods;

                    for (int i = 0; i < Player.instance.ownGoods.Length; ++i)
                    {
                        if (!productData.goodsType.Equals(ownGoods[i].goodsType)) continue;

                        // In the puzzle scene, items already in use are subtracted. For example,
                        // goodsType IT1004 becomes 1004 and is cast to ItemType; owning 5 with 2
                        // in use shows 3. If the code part does not parse, code stays 0.
                        if (SceneChanger.currentSceneName == SCENE.PUZZLE.ToString())
                        {
                            string itemCode = productData.goodsType.Replace("IT", string.Empty);
                            int code = 0;
                            int.TryParse(itemCode, out code);
                            ItemType itemType = (ItemType)code;                            

                            int usingCount = SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetUseItemCount(itemType);
                                
                            count = ownGoods[i].amount - usingCount;
                        }
                        else
                        {
                            count = ownGoods[i].amount ;
                        }
                        
                        break;
                    }
                }
                else
                {
                    MonoConsole.log("player goods is null");
                }

                _txtPlayerAmount.text = count.ToString();
            }

            protected virtual void _onClickBtnBuy(MouseEvent2D evt)
            {
                WindowParam p = new WindowParam();

                p["msg"] = _getBuyAskMsg();
                p.aniType = WindowAniType.POP;
                p.onClose = _onCloseAskBuy;
                WindowsManager.instance.ShowMsgAskDialog(p);
            }
            /// <summary>
            /// On ok, the cell stores itself under gridObject in its param and passes that param,
            /// which is its product model, to the window's callback.
            /// </summary>
            private void _onCloseAskBuy(Evrera.Net.BaseModel m)
            {
                if (System.Convert.ToBoolean(m["ok"]))
                {
                    if (callFromGridItem != null)
                    {

                        param["gridObject"] = this;
                        callFromGridItem(param);
                    }

                }
            }

            /// <summary>
            /// Builds the prompt from the item's exchange text, a blank line, and then SUIT_BUY
            /// formatted with the item name, which is also kept in param["itemName"].
            /// </summary>
            private string _getBuyAskMsg()
            {
                MCsvItem itemrow = ProductInspector.instance.findItemRow(_product.goodsType);
                param["itemName"] = Languages.instance.findItemName(itemrow.code);

                string msg = Languages.instance.exchangeItem(_product.goodsType, itemrow.value) + "\n\n";
                msg += string.Format(Languages.instance.find("SUIT_BUY"), param["itemName"]);
                return msg;
            }

            protected override void _onSetModel()
            {
                // The model must be an STProduct; as returns null otherwise, and display reads
                // _product directly.
                _product = param as Api.STProduct;
            }

        }
    }
}
