/*
 * Scrolling list of ranking reward tiers. On awake it sets the item type, hides the template row
 * and takes the spacing from the template's height. SetModelList copies the array into the model
 * list, hands it to the base view and displays from index 0. Each GridItem shows its rank range,
 * the first reward's icon and amount, and a background on alternate rows.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Api;
using Evrera.Net;

namespace Game
{
	public class UIBattleLeagueRewardListScroll : EndlessScrollView2
	{
        private List<BaseModel> _models = new List<BaseModel>();

        protected override void _onAwake()
        {
            base._onAwake();

            itemType = typeof(GridItem);
            itemOrigin = Finder.findChild(transform, "grid/itemOrigin");

            UIWidget widget = itemOrigin.GetComponent<UIWidget>();
            cellSpaceY = widget.height;
            // Rows are one template height apart, with half a row of padding.
            padding = widget.height / 2.0f;

            // The template stays hidden; it only serves as the pattern for the row items.
            itemOrigin.gameObject.SetActive(false);
        }
      
        public void SetModelList(STMatchRankingReward[] arrUserMatch)
        {
            // The same list is cleared and refilled on each call, so earlier tiers do not remain.
            _models.Clear();

            for (int i =0; i<arrUserMatch.Length; ++i)
            {
                _models.Add(arrUserMatch[i]);
            }
            setModels(_models);

            display(0);

        }

        #region inner class
        private class GridItem : GridItemBase2
		{
            private UILabel _txtGradeRange;
            private UILabel _txtItemCnt;
            private UISprite _spItemIcon;

            private UISprite _spBG;

            protected override void _onAwake()
            {
                base._onAwake();

                initInstance();
            }

            private void initInstance()
            {
                _txtGradeRange = Finder.findChild<UILabel>(transform, "txtGrade");
                _txtItemCnt = Finder.findChild<UILabel>(transform, "txtCnt");
                _spItemIcon = Finder.findChild<UISprite>(transform, "spItem");
                _spBG = Finder.findChild<UISprite>(transform, "spBG");


            }

            public override void display()
            {
                if (param == null)
                {
                    return;
                }

                STMatchRankingReward model = (param as STMatchRankingReward);
                // Equal bounds show a single rank, so 1–1 shows 1 and 4–10 shows 4~10.
                if(model.rangeMin == model.rangeMax)
                {
                    _txtGradeRange.text = model.rangeMin.ToString();
                }
                else
                {
                    _txtGradeRange.text = model.rangeMin.ToString() + "~" + model.rangeMax.ToString();
                }


                // Only the first reward of a tier is shown, with its icon taken from the item
                // row's imgcode.
                MCsvItem mitem = ProductInspector.instance.findItemRow(model.rewards[0].goodsType);
                _spItemIcon.spriteName = mitem.imgcode;
                _txtItemCnt.text = "x" + model.rewards[0].amount.ToString("N0");

                // Only even model indexes show the background, which stripes the rows.
                _spBG.enabled = modelIndex%2 == 0;
            }
            protected override void _onSetModel()
            {

            }
        }
        #endregion

    }
}
