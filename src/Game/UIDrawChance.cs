/*
 * Shows published draw rates in one scrolling list with three tabs: normal character draws,
 * premium character draws and item draws. Choosing a tab, by click or from init, highlights it,
 * reconfigures the shared EndlessScrollView2 with the matching row template and row type, and
 * feeds it models built from MetaInfoInspector weight tables. Each tab's model list is built on
 * its first visit and reused afterwards. The nested row classes turn a model into a row: character
 * rows show stars, a count and a rate, item rows a name with amount, a rate and an icon.
 */
using Api;
using Evrera;
using Evrera.Net;
using CALROTRO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    #region UIDrawChance
    public class UIDrawChance : MonoWindow
    {
        /// <summary>
        /// Tab button that only swaps its background sprite between the selected and unselected
        /// look; the index read by onClickTabs is set in initInstances.
        /// </summary>
        private class Tabs : ButtonForNGUI
        {
            private UISprite _spBg;
            protected override void _onAwake()
            {
                base._onAwake();
                
                _spBg = GetComponent<UISprite>();
            }

            public void SetActiveTab(bool isActive)
            {
                // Does nothing if awake has not yet found the sprite.
                if(null != _spBg)
                {
                    if(isActive)
                    {
                        _spBg.spriteName = "tab_01";
                    }
                    else
                    {
                        _spBg.spriteName = "tab_02";
                    }
                }
            }
        }

        private EndlessScrollView2 _scrollview;
        private List<Transform> _listTabTitle = new List<Transform>();
        private List<Tabs> _listTabs = new List<Tabs>();
        private List<Transform> _listGridItem = new List<Transform>();

        /// <summary>
        /// Cached row models per tab, filled on first display and not rebuilt while the window
        /// lives.
        /// </summary>
        private List<stItemSpin> _listItem = new List<stItemSpin>();
        private List<stCharacterSummon> _listCharNormal = new List<stCharacterSummon>();
        private List<stCharacterSummon> _listCharPremium = new List<stCharacterSummon>();

        protected override void _onAwake()
        {
            base._onAwake();
            initInstances();
        }


        /// <summary>
        /// A tab parameter selects tab 1 for PREMIUM and tab 0 for any other summon type; without
        /// one, the item tab 2 opens. The value must be a CharacterSummonType name, or Enum.Parse
        /// throws.
        /// </summary>
        public override void init()
        {
            base.init();

            if(null != param && null != param["tab"])
            {
                CharacterSummonType type = (CharacterSummonType)Enum.Parse(typeof(CharacterSummonType), param["tab"].ToString());
                if(type != CharacterSummonType.PREMIUM)
                {
                    onClickTabs(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _listTabs[0] });
                }
                else
                {
                    onClickTabs(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _listTabs[1] });
                }
            }
            else
            {
                onClickTabs(new MouseEvent2D { type = TouchState.MOUSE_CLICK, target = _listTabs[2] });
            }

            _initialized = true;
        }

        /// <summary>
        /// Children are found by naming convention: tab_0, tab_1 and so on under grid_tab, 0, 1 and
        /// so on under tabTitle, and itemOrigin0, itemOrigin1 and so on under the scroll grid, each
        /// count taken from the parent's childCount. The row templates are hidden; they serve only
        /// as itemOrigin for the scroll view.
        /// </summary>
        private void initInstances()
        {
            ButtonForNGUI closeBtn = Finder.findChild<ButtonForNGUI>(transform, "Container_0/foundation/btnClose");
            closeBtn.onMouseClick = delegate (MouseEvent2D evt)
            {
                hide();
            };

            GameObject gridTab = Finder.findChild<UIGrid>(transform, "Container_0/grid_tab").gameObject;

            for (int i = 0; i < gridTab.transform.childCount; i++)
            {
                Tabs tab = Finder.findChild<Tabs>(gridTab.transform, "tab_" + i);
                tab.index = i;
                tab.onMouseClick = onClickTabs;

                _listTabs.Add(tab);
            }

            GameObject title = Finder.findChild<Transform>(transform, "Container_0/tabTitle").gameObject;

            for (int i = 0; i < title.transform.childCount; i++)
            {
                Transform trans = Finder.findChild<Transform>(title.transform, i.ToString());
                _listTabTitle.Add(trans);
            }
            

            GameObject scrollviewGrid = Finder.findChild<Transform>(transform, "Container_0/scrollview/grid").gameObject;

            for(int i = 0; i < scrollviewGrid.transform.childCount; i++)
            {
                Transform trans = Finder.findChild<Transform>(scrollviewGrid.transform, "itemOrigin" + i);
                _listGridItem.Add(trans);
                _listGridItem[i].gameObject.SetActive(false);
            }

            _scrollview = Finder.findChild<EndlessScrollView2>(transform, "Container_0/scrollview");
        }

        /// <summary>
        /// Index 0, 1 and 2 select the normal, premium and item lists; title 0 shows for both
        /// character tabs and title 1 for the item tab. The scroll view is reset before the new
        /// template and models are set.
        /// </summary>
        public void onClickTabs(MouseEvent2D evt)
        {
            if (null == evt) return;
            if (null == evt.target) return;

            for (int i = 0; i < _listTabs.Count; i++)
            {
                _listTabs[i].SetActiveTab(evt.target.index == i);
            }

            _scrollview.reset();
            switch(evt.target.index)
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
            _listTabTitle[0].gameObject.SetActive(evt.target.index < 2);
            _listTabTitle[1].gameObject.SetActive(evt.target.index == 2);
        }
        
        private void SetItemDraw()
        {
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.itemOrigin = _listGridItem[1];

            // Row spacing follows the template's UIWidget height; 70 is used only when the
            // template has no widget.
            UIWidget wg = _listGridItem[1].GetComponent<UIWidget>();
            if(null != wg)
            {
                _scrollview.cellSpaceY = wg.height;
            }
            else
            {
                _scrollview.cellSpaceY = 70f;
            }
            _scrollview.padding = 82f;
            
            _scrollview.itemType = typeof(UIItemsGrid);
            

            // One stItemSpin per entry of the item spin weight list, in the same order; each row
            // later reads goods type, amount and prob from it.
            if(0 == _listItem.Count)
            {
                for (int i = 0; i < MetaInfoInspector.Instance._itemSpinWeights.Count; i++)
                {
                    stItemSpin spin = new stItemSpin();
                    spin._prob = MetaInfoInspector.Instance._itemSpinWeights[i];
                    _listItem.Add(spin);
                }
            }


            // setModels, display and sync run in this order in every tab setup.
            _scrollview.setModels(_listItem.ToArray());
            _scrollview.display(0);
            _scrollview.sync();
        }
        /// <summary>
        /// Shared scroll setup for both character tabs, using row template 0 and CharacterItemGrid
        /// rows.
        /// </summary>
        private void setCharacterScrollview()
        {
            _scrollview.scrollType = EndlessScrollView2.EnumScrollType.VERTICAL;
            _scrollview.itemOrigin = _listGridItem[0];
            UIWidget wg = _listGridItem[0].GetComponent<UIWidget>();
            if (null != wg)
            {
                _scrollview.cellSpaceY = wg.height;
            }
            else
            {
                _scrollview.cellSpaceY = 70f;
            }
            _scrollview.padding = 82f;
            _scrollview.itemType = typeof(CharacterItemGrid);
        }
        private void SetCharacterDrawNormal()
        {
            setCharacterScrollview();

            if (0 == _listCharNormal.Count)
            {
                // Uses the first weight entry whose type is NORMAL; if none matches, idx stays 0
                // and the first entry is used whatever its type.
                int idx = 0;
                for (int i=0; i<MetaInfoInspector.Instance._characterSpinWeights.Count; i++)
                {
                    if(MetaInfoInspector.Instance._characterSpinWeights[i].characterSummonType == CharacterSummonType.NORMAL)
                    {
                        idx = i;
                        break;
                    }
                }


                STProbData<String> weight = MetaInfoInspector.Instance._characterSpinWeights[idx];
                // Each weightMap pair becomes one row: the key, split later by CharacterItemGrid,
                // and its rate.
                foreach(KeyValuePair<string,float> pair in weight.weightMap)
                {
                    stCharacterSummon spin = new stCharacterSummon();
                    spin._strKey = pair.Key;
                    spin._rate = pair.Value;
                    _listCharNormal.Add(spin);
                }
            }

            _scrollview.setModels(_listCharNormal.ToArray());
            _scrollview.display(0);
            _scrollview.sync();
        }
        /// <summary>
        /// Same as the normal tab but for the PREMIUM entry, also logging each pair as it is added.
        /// </summary>
        private void SetCharacterDrawPremium()
        {
            setCharacterScrollview();
            

            if (0 == _listCharPremium.Count)
            {
                int idx = 0;
                for (int i=0; i < MetaInfoInspector.Instance._characterSpinWeights.Count; i++)
                {
                    if(MetaInfoInspector.Instance._characterSpinWeights[i].characterSummonType == CharacterSummonType.PREMIUM)
                    {
                        idx = i;
                        break;
                    }
                }

                STProbData<String> weight = MetaInfoInspector.Instance._characterSpinWeights[idx];
                foreach (KeyValuePair<string, float> pair in weight.weightMap)
                {
                    stCharacterSummon spin = new stCharacterSummon();
                    spin._strKey = pair.Key;
                    spin._rate = pair.Value;
                    MonoConsole.log("pair : " + pair.Key + " - " + pair.Value);
                    _listCharPremium.Add(spin);
                    MonoConsole.log("info : " + spin._strKey + " - " + spin._rate);
                }
            }

            _scrollview.setModels(_listCharPremium.ToArray());
            _scrollview.display(0);
            _scrollview.sync();
        }
        
        /// <summary>
        /// Row for a character draw rate: the model key gives a grade drawn as stars and a count,
        /// and the rate is shown as a percentage.
        /// </summary>
        private class CharacterItemGrid : GridItemBase2
        {
            private UILabel _txtRate;
            private UILabel _txtCnt;
            private UISprite _spStar;
            private UIGrid _grid;
            private List<GameObject> _listStar = new List<GameObject>();

            /// <summary>
            /// Filled by _onSetModel and read by display.
            /// </summary>
            private float _fRate;
            private int _nGrade;
            private string _strCnt;
            private stCharacterSummon _info;
            protected override void _onAwake()
            {
                base._onAwake();
                initInstances();
            }

            private void initInstances()
            {
                _txtRate = Finder.findChild<UILabel>(transform, "txtRate");
                _txtCnt = Finder.findChild<UILabel>(transform, "txtCnt");
                _spStar = Finder.findChild<UISprite>(transform, "grid/star");
                _grid = Finder.findChild<UIGrid>(transform, "grid");

                _spStar.gameObject.SetActive(false);
            }

            public override void display()
            {
                // Rates with a fractional part keep two decimals, whole rates none: 12.5 shows as
                // 12.50%, 3 as 3%; the N formats also add the culture's group separators.
                int nIntergerRate = (int)_fRate;
                float fValue = _fRate - nIntergerRate;

                if (0 < fValue)
                {
                    _txtRate.text = _fRate.ToString("N2") + "%";
                }
                else
                {
                    _txtRate.text = _fRate.ToString("N0") + "%";
                }
                
                _txtCnt.text = "x" + _strCnt;

                // Stars are pooled: existing ones are reactivated, missing ones cloned from the
                // hidden template star into the grid, and any beyond the grade hidden, so a row
                // going from 4 stars to 2 keeps 4 objects with 2 visible.
                for(int i = 0; i < _nGrade; i++)
                {
                    if(i < _listStar.Count)
                    {
                        _listStar[i].SetActive(true);
                    }
                    else
                    {
                        GameObject go = UnityEngine.GameObject.Instantiate<GameObject>(_spStar.gameObject);
                        go.transform.SetParent(_grid.transform);
                        go.transform.localScale = Vector3.one;
                        go.transform.localRotation = Quaternion.identity;
                        go.transform.localPosition = Vector3.zero;
                        go.SetActive(true);
                        _listStar.Add(go);
                    }
                }

                for(int i = _nGrade; i < _listStar.Count; i++)
                {
                    _listStar[i].SetActive(false);
                }

                if(null != _grid)
                {
                    _grid.Reposition();
                }
            }
            /// <summary>
            /// The key is split on ':' into grade and count; for example "hero:10" gives 3 stars
            /// and x10. The grade is matched after ToUpper, so case does not matter, and an
            /// unlisted grade leaves _nGrade unchanged.
            /// </summary>
            protected override void _onSetModel()
            {
                
                if (null == param) return;

                _info = param as stCharacterSummon;
                string strKey = _info._strKey;
                string[] strSplit = strKey.Split(':');
                switch(strSplit[0].ToUpper())
                {
                    case "NORMAL":
                        _nGrade = 1;
                        break;
                    case "RARE":
                        _nGrade = 2;
                        break;
                    case "HERO":
                        _nGrade = 3;
                        break;
                    case "LEGEND":
                        _nGrade = 4;
                        break;
                }
                _strCnt = strSplit[1];
                MonoConsole.log("_info._rate : " + _info._rate.ToString());
                _fRate = _info._rate;
                MonoConsole.log("_fRate : " + _fRate.ToString());

            }
        }
        /// <summary>
        /// Row for an item draw rate, showing localized name with amount, rate and icon from the
        /// STPrizeProb inside its stItemSpin model.
        /// </summary>
        private class UIItemsGrid : GridItemBase2
        {
            UILabel _txtName;
            UILabel _txtRate;
            UISprite _spIcon;

            stItemSpin _Info;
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
            /// Draws nothing before a model is set, and each widget is updated only if it was
            /// found. Rates are formatted as in CharacterItemGrid, so 0.25 shows as 0.25% and 5 as
            /// 5%; the N0 amount adds group separators, giving x1,500 in cultures that use commas.
            /// </summary>
            public override void display()
            {
                if (null == _Info) return;

                if(null != _txtName)
                {
                    _txtName.text = Languages.instance.findItemName(_Info._prob.goodsType) + " x" + _Info._prob.amount.ToString("N0");
                }

                if(null != _txtRate)
                {
                    int nIntergerRate = (int)_Info._prob.prob;
                    float fValue = (float)_Info._prob.prob - nIntergerRate;

                    if (0 < fValue)
                    {
                        _txtRate.text = _Info._prob.prob.ToString("N2") + "%";
                    }
                    else
                    {
                        _txtRate.text = _Info._prob.prob.ToString("N0") + "%";
                    }
                }

                if(null != _spIcon)
                {
                    _spIcon.spriteName = ProductInspector.instance.ItemIcon(_Info._prob.goodsType);
                }
            }
            /// <summary>
            /// A model that isn't an stItemSpin leaves _Info null, and display then draws nothing.
            /// </summary>
            protected override void _onSetModel()
            {
                if (null == param) return;

                _Info = param as stItemSpin;
            }
        }
    }
    #endregion
    /// <summary>
    /// Scroll-view model for one item draw row, wrapping its prize probability entry.
    /// </summary>
    internal class stItemSpin : BaseModel
    {
        public STPrizeProb _prob;
    }
    /// <summary>
    /// Scroll-view model for one character draw row; this file sets only _strKey, the grade:count
    /// key, and _rate, the percentage shown.
    /// </summary>
    internal class stCharacterSummon : BaseModel
    {
        public string _strKey;
        public string _strName;
        public string _strGrade;
        public string _strChane;
        public string _strCount;
        public float _rate;
    }
}
