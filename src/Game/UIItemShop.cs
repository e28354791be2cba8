/*
 * Runs an item shop window with a left column of item entries and a right panel (UIItemShopSub)
 * that shows the chosen item. init wires up the children and asks ProductInspector for the shop
 * list. When that list arrives, the item CSV is filtered by the column for the "usemode" param and
 * sorted with a mode-specific comparator. It then builds one BaseModel per item and marks either
 * the item named by "directCode" or the first item as selected. Clicking a row shows that item on
 * the right and rewrites the selection flags in the shared _models array before the scroll view
 * redraws.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using Evrera.Net;
using Evrera;
using Api;

namespace Game
{
    public class UIItemShop : MonoWindow
    {
        public enum ItemShopType
        {
            NORMAL,
            COMPETITON,
            BATTLE,
            QUEST,
            ALLSHOP,
            END
        }

        /// <summary>
        /// One row of the left list, drawn from the model keys "isSelected", "imgcode" and "code".
        /// </summary>
        class GridItem : GridItemBase2
        {
            UISprite _spItemIcon;
            UISprite _spSelect;
            protected override void _onAwake()
            {
                base._onAwake();

				_spItemIcon = Finder.findChild<UISprite>(transform, "spIcon");
                _spSelect = Finder.findChild<UISprite>(transform, "spSelect");

                onMouseClick = _onClickItem;

            }

            protected override void _onSetModel() { }

            public override void display()
            {
                // isSelected is stored as a bool, so ToString gives "True" or "False", which
                // bool.Parse reads back.
                _spSelect.gameObject.SetActive(bool.Parse(param["isSelected"].ToString()));
				_spItemIcon.spriteName = param["imgcode"].ToString();
            }

            void _onClickItem(MouseEvent2D evt) 
            {
                // Passes on only the item code, wrapped in a new model, to the scroll view's
                // callback, which ends up in _callFromGridItem.
                if (callFromGridItem != null) {
                    BaseModel m = new BaseModel();
                    m["code"] = param["code"].ToString();
                    callFromGridItem(m);
                }
            }
        }

        ItemShopType _menuState;
        ButtonForNGUI _btnClose;
        EndlessScrollView2 _scrollviewCategory;
        UIItemShopSub _uiShopItemSub;
        List<MCsvItem> _csvShowList;
        /// <summary>
        /// Index into both _csvShowList and _models of the selected item; it keeps its old value
        /// when "directCode" matches nothing.
        /// </summary>
        int _nSelectNum = 0;
        BaseModel[] _models;
        ButtonForNGUI _btnUp;
        ButtonForNGUI _btnDown;

        public override void init()
        {
            base.init();

            _initInstances();
            _reqItemList();
        }

        void _initInstances()
        {
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "foundation/btnClose");
            _btnClose.onMouseClick = _onClickBtn;

			_scrollviewCategory = Finder.findChild<EndlessScrollView2>(transform, "containerLeft/scrollview");
            _scrollviewCategory.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollviewCategory.itemType = typeof(GridItem);
            // The template row is hidden, and the scroll view builds its rows from it using
            // GridItem.
            _scrollviewCategory.itemOrigin = Finder.findChild(_scrollviewCategory.transform, "grid/itemOrigin");
            _scrollviewCategory.itemOrigin.gameObject.SetActive(false);
			_scrollviewCategory.cellSpaceY = 130.0f;
			_scrollviewCategory.padding = 49.0f;
            _scrollviewCategory.callFromGridItem = _callFromGridItem;


            _uiShopItemSub = Finder.findChild<UIItemShopSub>(transform, "containerRight");

            _btnUp = Finder.findChild<ButtonForNGUI>(transform, "containerLeft/btnUp");
            _btnDown = Finder.findChild<ButtonForNGUI>(transform, "containerLeft/btnDown");
            // All three buttons share _onClickBtn, which tells them apart by evt.target.
            _btnUp.onMouseClick = _btnDown.onMouseClick = _onClickBtn;
            _btnUp.gameObject.SetActive(false);
            _btnDown.gameObject.SetActive(false);

            LayerManager.ChangeLayers(transform, "UI");
        }

        /// <summary>
        /// Shows the item on the right first, then moves the highlight in the list.
        /// </summary>
        void _callFromGridItem(BaseModel m) {
            _updateItemShopSub(m["code"].ToString());
            _onSelectItemCategory(m["code"].ToString());
        }

        void _onSelectItemCategory(string strCode) {
            // Marks only the rows whose code equals strCode and clears the rest; sync then redraws
            // the rows from the changed models.
            for (int i = 0; i < _models.Length; i++)
            {
                if (strCode == _models[i]["code"].ToString())
                {
                    _models[i]["isSelected"] = true;
                }
                else {
                    _models[i]["isSelected"] = false;
                }
            }
            _scrollviewCategory.sync();
        }

        void _reqItemList()
        {
            ProductInspector.instance.reqShopItemList(_onLoadItemList);
		}

        void _onLoadItemList()
        {
            // The "usemode" param holds the enum's integer value; for example, "2" becomes BATTLE.
            _menuState = (ItemShopType)Int32.Parse(param["usemode"].ToString());
            CSVParser csvItem = ProductInspector.instance.csvItem;

            if (_csvShowList == null)
            {
                _csvShowList = new List<MCsvItem>();
            }
            _csvShowList.Clear();

            for (int i = 0; i < csvItem.list.Count; i++)
            {
                CSVRow r = csvItem.list[i];
                string strModeKey = string.Empty;
                // Picks the CSV column that holds this mode's item type for each row.
                switch (_menuState)
                {
                    case ItemShopType.NORMAL: strModeKey = "usemodeNormal"; break;
                    case ItemShopType.COMPETITON: strModeKey = "usemodeCompetiton"; break;
                    case ItemShopType.BATTLE: strModeKey = "usemodeBattle"; break;
                    case ItemShopType.QUEST: strModeKey = "usemodeQuest"; break;
                    case ItemShopType.ALLSHOP: strModeKey = "usemodeAllShop"; break;
                }

                // The column value is parsed as a ProductInspector.ItemType, so each row must hold
                // an integer in that column.
                ProductInspector.ItemType type = (ProductInspector.ItemType)Int32.Parse(r[strModeKey].ToString());

                //판매 아이템
                if(_menuState == UIItemShop.ItemShopType.NORMAL){
                    if (type == ProductInspector.ItemType.EQUIP || type == ProductInspector.ItemType.USE)
                    {
                        MCsvItem item = ProductInspector.instance.findItemRow(r["code"]);
                        _csvShowList.Add(item);
                    }
                }else {
                    if (type == ProductInspector.ItemType.USE)
                    {
                        MCsvItem item = ProductInspector.instance.findItemRow(r["code"]);
                        _csvShowList.Add(item);
                    }
                }
			}

			// Sorting happens before the models are built, so each model's "index" matches its
			// position in the sorted list.
			_sortCsvList();

            _models = new BaseModel[_csvShowList.Count];

            for (int i = 0; i < _models.Length; i++)
            {
                _models[i] = new BaseModel();
                _models[i]["code"] = _csvShowList[i].code;

                _models[i]["imgcode"] = _csvShowList[i].imgcode;
                int index = i;
                _models[i]["index"] = index;
                _models[i]["isSelected"] = false;

                // With a "directCode", only the matching item is selected. For example, if "IT12"
                // sorts to position 3, then _nSelectNum becomes 3. Without one, the first item is
                // selected.
                if (param["directCode"] != null)
                {
                    if (param["directCode"].ToString().Equals(_csvShowList[i].code))
                    {
                        _nSelectNum = i;
                        _models[i]["isSelected"] = true;
                    }
                    else {
                        _models[i]["isSelected"] = false;
                    }
                }
                else {
                    _models[i]["isSelected"] = i == 0 ? true : false;
                }
            }

            _scrollviewCategory.setModels(_models);
            // The scroll view starts at the selected row, so a direct jump lands on the chosen
            // item.
            _scrollviewCategory.display(_nSelectNum);

            // Needs at least one listed item, because it indexes _csvShowList at _nSelectNum.
            _updateItemShopSub(_csvShowList[_nSelectNum].code);

            //리스트 숫자가 적으면 화살표를 안띄운다
            if(_models.Length < 5){
                _btnUp.gameObject.SetActive(false);
                _btnDown.gameObject.SetActive(false);
            }

            _initialized = true;
        }

        void _updateItemShopSub(string strItemCode)
        {
			// Looks the item up by code; if no item matches, the right panel keeps what it showed
			// before.
			MCsvItem item = _csvShowList.Find((MCsvItem x) => { return x.code.Equals(strItemCode); });
            if (item != null)
            {
                _uiShopItemSub.show(item);
            }
        }

        void _onClickBtn(MouseEvent2D evt)
        {
            if (evt.target == _btnClose)
            {
                hide();
            }else if (evt.target == _btnUp) {
                // The arrows move the scroll view by one row from its current scrollIndex.
                _scrollviewCategory.scroll(_scrollviewCategory.scrollIndex - 1);
            }else if (evt.target == _btnDown) {
                _scrollviewCategory.scroll(_scrollviewCategory.scrollIndex + 1);
            }
        }

        void _sortCsvList()
        {
            switch(_menuState)
            {
                case ItemShopType.NORMAL :_csvShowList.Sort(_sortNormal);break;
                case ItemShopType.COMPETITON : _csvShowList.Sort(_sortCompetiton); break;
                case ItemShopType.BATTLE : _csvShowList.Sort(_sortBattle); break;
                case ItemShopType.QUEST : _csvShowList.Sort(_sortQuest); break;
                case ItemShopType.ALLSHOP: _csvShowList.Sort(_sortAllShop); break;
            }
        }

        /// <summary>
        /// Orders by the mode column value in ascending order, and breaks ties by the number left
        /// after "IT" is removed from the code. For example, mode 1 "IT7" vs mode 1 "IT12" gives 7
        /// &lt; 12, so it returns -1. Mode 2 vs mode 1 returns 1. Codes must be "IT" followed by
        /// digits for int.Parse to succeed.
        /// </summary>
        int sortItem(MCsvItem x, MCsvItem y, int modeX, int modeY)
        {

            if(modeX < modeY){
                return -1;
            }else if(modeX.Equals(modeY)){
                modeX = int.Parse(x.code.Replace("IT", string.Empty));
                modeY = int.Parse(y.code.Replace("IT", string.Empty));
                return modeX < modeY ? -1 : 1;
            }
            return 1;
        }

        int _sortAllShop(MCsvItem x, MCsvItem y)
        {
            // Each comparator below parses its own mode column as an integer and hands the work to
            // sortItem.
            int modeX = int.Parse(x.usemodeAllShop);
            int modeY = int.Parse(y.usemodeAllShop);
            return sortItem(x, y, modeX, modeY);
        }

        int _sortNormal(MCsvItem x, MCsvItem y)
        {
            int modeX = int.Parse(x.usemodeNormal);
            int modeY = int.Parse(y.usemodeNormal);
            return sortItem(x, y, modeX, modeY);
        }

        int _sortCompetiton(MCsvItem x, MCsvItem y)
        {
            int modeX = int.Parse(x.usemodeCompetition);
            int modeY = int.Parse(y.usemodeCompetition);
            return sortItem(x, y, modeX, modeY);
        }

        int _sortBattle(MCsvItem x, MCsvItem y)
        {
            int modeX = int.Parse(x.usemodeBattle);
            int modeY = int.Parse(y.usemodeBattle);
            return sortItem(x, y, modeX, modeY);
        }

        int _sortQuest(MCsvItem x, MCsvItem y)
        {
            int modeX = int.Parse(x.usemodeQuest);
            int modeY = int.Parse(y.usemodeQuest);
            return sortItem(x, y, modeX, modeY);
        }
    }
}
