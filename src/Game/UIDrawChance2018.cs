/*
 * Shows draw odds in a window with three tabs: index 0 for normal character draws, 1 for premium
 * character draws and 2 for item draws. _onAwake finds the close button, tabs, tab titles and row
 * templates by child path, and init then picks a starting tab by sending onClickTabs a synthetic
 * click. Each tab handler sets up the one shared EndlessScrollView2 with a template, cell height
 * and row type. It builds its model list on first use, caches it, and feeds the models to the
 * view. CharacterItemGrid and UIItemsGrid each render one row, and Tabs swaps its background
 * sprite to mark the active tab.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrera;

namespace Game
{
    public class UIDrawChance2018 : MonoWindow
    {
        private EndlessScrollView2 _scrollview;

        private List<Transform> _listTabTitle = new List<Transform>();
        private List<Tabs> _listTabs = new List<Tabs>();
        private List<Transform> _listGridItem = new List<Transform>();

        private List<stItemSpin> _listItem = new List<stItemSpin>();
        private List<stCharacterSummon> _listCharNormal = new List<stCharacterSummon>();
        private List<stCharacterSummon> _listCharPremium = new List<stCharacterSummon>();

        protected override void _onAwake()
        {
            base._onAwake();
            initInstances();
        }

        /// <summary>
        /// call when created completed.
        /// </summary>
        /// <returns>void</returns>
        public override void init()
        {
            base.init();


            // A "tab" parameter is parsed as a CharacterSummonType name, and Enum.Parse throws on
            // an unknown name. PREMIUM opens tab 1 and any other type opens tab 0; without the
            // parameter the item tab 2 opens.
            if (param != null && param["tab"] != null)
            {
                CharacterSummonType __tabType = (CharacterSummonType)System.Enum.Parse(typeof(CharacterSummonType), param["tab"].ToString());

                switch (__tabType)
                {
                    case CharacterSummonType.PREMIUM:
                        onClickTabs(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _listTabs[1] });
                        break;
                    default:
                        onClickTabs(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _listTabs[0] });
                        break;
                }

            }
            else
            {
                onClickTabs(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _listTabs[2] });
            }

            // Set only after the starting tab has been displayed.
            _initialized = true;
        }

        private void initInstances()
        {
            ButtonForNGUI __onClose = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            __onClose.onMouseClick = (evt) =>
            {
                this.hide();
            };


            GameObject gridtabs = Finder.findChild<UIGrid>(transform, "Container_0/grid_tab").gameObject;

            for (int i = 0; i < gridtabs.transform.childCount; i++)
            {
                // Tabs must be named tab_0, tab_1 and so on; the index stored here is the value
                // onClickTabs switches on.
                Tabs _tab = Finder.findChild<Tabs>(gridtabs.transform, "tab_" + i.ToString());
                _tab.index = i;
                _tab.onMouseClick = this.onClickTabs;
                _listTabs.Add(_tab);
            }


            GameObject tabTitle = Finder.findChild<Transform>(transform, "Container_0/tabTitle").gameObject;

            for (int i = 0; i < tabTitle.transform.childCount; i++)
            {
                // Titles are children named by number; onClickTabs only toggles entries 0 and 1.
                Transform _tabTitle = Finder.findChild<Transform>(tabTitle.transform, i.ToString());
                _listTabTitle.Add(_tabTitle);
            }

            GameObject gridItem = Finder.findChild<Transform>(transform, "Container_0/scrollview/grid").gameObject;

            for (int i = 0; i < gridItem.transform.childCount; i++)
            {
                // Templates named itemOrigin0, for character rows, and itemOrigin1, for item rows,
                // are hidden here; the scroll view uses them as origins for its rows.
                Transform _gridItem = Finder.findChild<Transform>(gridItem.transform, "itemOrigin" + i.ToString());
                _listGridItem.Add(_gridItem);
                _listGridItem[i].gameObject.SetActive(false);
            }

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "Container_0/scrollview");

        }

        public void onClickTabs(MouseEvent2D evt)
        {
            // A null event or target is ignored, so no tab state or scroll content changes.
            if (evt == null) return;
            if (evt.target == null) return;

            for (int i = 0; i < _listTabs.Count; i++)
            {
                // Only the tab whose index matches the clicked target is shown as active.
                _listTabs[i].SetActiveTab(evt.target.index == i);
            }

            // The view is reset before it gets new settings and models, because all three tabs
            // share it.
            _scrollview.reset();


            switch (evt.target.index)
            {
                case 0:
                    SetCharacterDrawNormal();
                    break;
                case 1:
                    SetCharacterDrawPremium();
                    break;
                case 2:
                    SetItemDraw();
                    break;
            }

            // Title 0 covers both character tabs and title 1 covers the item tab.
            _listTabTitle[0].gameObject.SetActive(evt.target.index < 2);
            _listTabTitle[1].gameObject.SetActive(evt.target.index == 2);

        }

        private void SetItemDraw()
        {
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.itemOrigin = _listGridItem[1].transform;
            UIWidget __widget = _listGridItem[1].GetComponent<UIWidget>();
            if (__widget != null)
            {
                // Row spacing follows the template widget's height and falls back to 70 when the
                // template has no UIWidget.
                _scrollview.cellSpaceY = __widget.height;
            }
            else
            {
                _scrollview.cellSpaceY = 70;
            }
            _scrollview.padding = 82;
            _scrollview.itemType = typeof(UIItemsGrid);

            // Models are built once from the item spin weights and reused on later visits. If
            // there are no weights, the list stays empty and the build is tried again on the next
            // visit.
            if (_listItem.Count == 0)
            {
                for (int i = 0; i < BaseSingleton<MetaInfoInspector>.Instance._itemSpinWeights.Count; i++)
                {
                    stItemSpin _itemDraw = new stItemSpin();
                    _itemDraw._prob = BaseSingleton<MetaInfoInspector>.Instance._itemSpinWeights[i];

                    _listItem.Add(_itemDraw);
                }
            }

            _scrollview.setModels(_listItem.ToArray());
            _scrollview.display();
            _scrollview.sync();
        }

        private void setCharacterScrollview()
        {
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.itemOrigin = _listGridItem[0].transform;
            UIWidget __widget = _listGridItem[0].GetComponent<UIWidget>();
            if (__widget != null)
            {
                _scrollview.cellSpaceY = __widget.height;
            }
            else
            {
                _scrollview.cellSpaceY = 70;
            }
            _scrollview.padding = 82;
            _scrollview.itemType = typeof(CharacterItemGrid);
        }

        private void SetCharacterDrawNormal()
        {
            setCharacterScrollview();

            if (_listCharNormal.Count == 0)
            {
                int _512Rate = 0;
                for (int i = 0; i < BaseSingleton<MetaInfoInspector>.Instance._characterSpinWeights.Count; i++)
                {
                    if ((int)BaseSingleton<MetaInfoInspector>.Instance._characterSpinWeights[i].characterSummonType == (int)CharacterSummonType.NORMAL)
                    {
                        _512Rate = i;
                        break;
                    }
                }

                // Rows come from the draw chance group keyed "nomal_draw", one stCharacterSummon
                // per entry, and are built only on the first visit.
                var charNormalDrawData = Game.DrawChanceList.instance.findGroup("nomal_draw");

                for (int i = 0; i < charNormalDrawData.Length; i++)
                {
                    stCharacterSummon charSummon = new stCharacterSummon();
                    charSummon._strKey = charNormalDrawData[i].code;
                    charSummon._strName = charNormalDrawData[i].name;
                    charSummon._strGrade = charNormalDrawData[i].grade;
                    charSummon._strChane = charNormalDrawData[i].chance;
                    charSummon._strCount = charNormalDrawData[i].count;
                    // The chance text is kept for display and is also parsed with float.Parse
                    // under the current culture, which throws on text that is not a number.
                    charSummon._rate = float.Parse(charNormalDrawData[i].chance);
                    _listCharNormal.Add(charSummon);
                }
            }

            _scrollview.setModels(_listCharNormal.ToArray());
            _scrollview.display();
            _scrollview.sync();

        }

        private void SetCharacterDrawPremium()
        {
            setCharacterScrollview();

            if (_listCharPremium.Count == 0)
            {
                int _512Rate = 0;
                for (int i = 0; i < BaseSingleton<MetaInfoInspector>.Instance._characterSpinWeights.Count; i++)
                {
                    if (BaseSingleton<MetaInfoInspector>.Instance._characterSpinWeights[i].characterSummonType == CharacterSummonType.PREMIUM)
                    {
                        _512Rate = i;
                        break;
                    }
                }

                // Rows come from the "premium_draw" group and are cached in their own list,
                // separate from the normal tab.
                var charPremiumDrawData = Game.DrawChanceList.instance.findGroup("premium_draw");

                for (int i = 0; i < charPremiumDrawData.Length; i++)
                {
                    stCharacterSummon charSummon = new stCharacterSummon();
                    charSummon._strKey = charPremiumDrawData[i].code;
                    charSummon._strName = charPremiumDrawData[i].name;
                    charSummon._strGrade = charPremiumDrawData[i].grade;
                    charSummon._strChane = charPremiumDrawData[i].chance;
                    charSummon._strCount = charPremiumDrawData[i].count;
                    charSummon._rate = float.Parse(charPremiumDrawData[i].chance);
                    _listCharPremium.Add(charSummon);
                }
            }

            _scrollview.setModels(_listCharPremium.ToArray());
            _scrollview.display();
            _scrollview.sync();
        }

        private class CharacterItemGrid : GridItemBase2
        {
            private UILabel _txtRate0;
            private UILabel _txtRate1;
            private UILabel _txtCnt;
            private UISprite _spStar;
            private UIGrid _grid;
            private UILabel _txtLevel;

            private float _fRate;
            private int _nGrade;
            private string _strCnt;

            /// <summary>
            /// Filled in _onSetModel; display reads it without a null check, so a model must be set
            /// before display runs.
            /// </summary>
            private stCharacterSummon _info;

            private List<GameObject> _listStar = new List<GameObject>();

            protected override void _onAwake()
            {
                base._onAwake();
                initInstances();
            }

            private void initInstances()
            {
                _txtRate0 = Finder.findChild<UILabel>(transform, "txtRate0");
                _txtRate1 = Finder.findChild<UILabel>(transform, "txtRate1");
                _txtCnt = Finder.findChild<UILabel>(transform, "txtCnt");
                _spStar = Finder.findChild<UISprite>(transform, "grid/star");
                _txtLevel = Finder.findChild<UILabel>(transform, "grid/lavelLevel");
                _grid = Finder.findChild<UIGrid>(transform, "grid");

                // The star template stays hidden; rows show only text.
                _spStar.gameObject.SetActive(false);
            }

            /// <summary>
            /// display model.
            /// </summary>
            public override void display()
            {

                _txtLevel.text = _info._strName;
                _txtRate0.text = _info._strGrade;
                // A percent sign is appended, so a chance of "2.5" shows as "2.5%".
                _txtRate1.text = _info._strChane + "%";
                _txtCnt.text = _info._strCount;

                if (_grid != null)
                {
                    // The grid is repositioned after the labels change so its children line up
                    // with the new text.
                    _grid.Reposition();
                }

            }

            /// <summary>
            /// call setModel.
            /// </summary>
            /// <returns>void</returns>
            protected override void _onSetModel()
            {
                // The as cast leaves _info null when the model is not an stCharacterSummon.
                _info = param as stCharacterSummon;
            }
        }

        private class UIItemsGrid : GridItemBase2
        {
            private UILabel _txtName;
            private UILabel _txtRate;
            private UISprite _spIcon;


            private stItemSpin _Info;

            protected override void _onAwake()
            {
                base._onAwake();
                initInstances();
            }

            private void initInstances()
            {
                _txtName = Finder.findChild<UILabel>(transform, "txtName");
                _txtRate = Finder.findChild<UILabel>(transform, "txtRate");
                _spIcon = Finder.findChild<UISprite>(transform, "spIcon");
            }

            /// <summary>
            /// display model.
            /// </summary>
            public override void display()
            {
                if (_Info == null) return;

                if (_txtName != null)
                {
                    // N0 formats the amount with group separators and no decimals, for example
                    // 1500 as "1,500" in an English culture.
                    _txtName.text = Languages.instance.findItemName(_Info._prob.goodsType) + " x" + _Info._prob.amount.ToString("N0");
                }

                if (_txtRate != null)
                {
                    // The integer part is subtracted to test for a fraction. 12.5 gives 12 and
                    // 0.5, so it shows "12.50%"; 30 gives a zero fraction and shows "30%".
                    int intRate = (int)_Info._prob.prob;
                    float intfloat = (float)_Info._prob.prob - intRate;
                    if (0f < intfloat)
                    {
                        _txtRate.text = _Info._prob.prob.ToString("N2") + "%";
                    }
                    else
                    {
                        _txtRate.text = _Info._prob.prob.ToString("N0") + "%";
                    }
                }

                if (_spIcon != null)
                {
                    _spIcon.spriteName = ProductInspector.instance.ItemIcon(_Info._prob.goodsType);
                }
            }

            /// <summary>
            /// call setModel.
            /// </summary>
            /// <returns>void</returns>
            protected override void _onSetModel()
            {
                // A null model returns early and leaves the previous _Info in place.
                if (param == null) return;

                _Info = param as stItemSpin;

            }

        }

        private class Tabs : ButtonForNGUI
        {
            private UISprite _spBg;
            public void SetActiveTab(bool isActive)
            {
                if (_spBg != null)
                {
                    if (isActive)
                    {
                        // "tab_01" marks the active tab and "tab_02" an inactive one.
                        _spBg.spriteName = "tab_01";
                    }
                    else
                    {
                        _spBg.spriteName = "tab_02";
                    }
                }
            }

            protected override void _onAwake()
            {
                base._onAwake();
                // The background is the tab's own UISprite; without one, SetActiveTab does
                // nothing.
                _spBg = this.GetComponent<UISprite>();
            }

        }

    }
}
