//-----------------------------------------------------------------------------
// summary : 무한스크롤뷰
//-----------------------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using Evrera.Net;
using Evrera;

namespace Game
{
    public class UIEnterCompetitionScroll : EndlessScrollView2
    {
        /// <summary>
        /// One row of the reward list, which shows a rank label, the first reward's icon and
        /// amount, and a background that alternates by row.
        /// </summary>
        private class RankReward : GridItemBase2
        {
            private UISprite _spBG = null;
            private UISprite _spIcon = null;
            private UILabel _txtAmount = null;
            private UILabel _txtRank = null;
            private Api.STMatchRankingReward _reward;
            
            protected override void _onAwake()
            {
                base._onAwake();

                _spBG = Finder.findChild<UISprite>(transform, "spBG");
                _spIcon = Finder.findChild<UISprite>(transform, "spIcon");
                _txtAmount = Finder.findChild<UILabel>(transform, "txtAmount");
                _txtRank = Finder.findChild<UILabel>(transform, "txtRank");
            }

            public override void display()
            {
                Api.STMatchRankingReward reward = param as Api.STMatchRankingReward;
                init(reward);
            }


            protected override void _onSetModel()
            {
            }

            public void init(Api.STMatchRankingReward reward)
            {
                _reward = reward;

                // For a single rank, ranks 4 and up all use the RANK4 text with the number filled
                // in, and ranks 1 to 3 each use their own key.
                if (_reward.rangeMin == _reward.rangeMax )
                {
                    string strTxt = string.Empty;

                    // rangeMin이 RANK4보다 크거나 같으면,,,
                    // "COMPETITION_RESULT_RANK4" 로 표시(4등부터 30등까지는.. 동급으로제공할수밖에 없으니...)
                    if (_reward.rangeMin >= 4)
                        strTxt = string.Format(Languages.instance.find("COMPETITION_RESULT_RANK4"), _reward.rangeMin.ToString());
                    else
                        strTxt = string.Format(Languages.instance.find("COMPETITION_RESULT_RANK" + _reward.rangeMin.ToString()), _reward.rangeMin.ToString());

                    _txtRank.text = strTxt;
                }
                else
                {
                    // For a range, the RANK4 text is formatted once per end and joined with "~",
                    // so ranks 4 to 10 show the formatted 4, then "~", then the formatted 10.
                    string strTxt = Languages.instance.find("COMPETITION_RESULT_RANK4");
                    _txtRank.text = string.Format(strTxt, _reward.rangeMin) + "~" + string.Format(strTxt, _reward.rangeMax);
                }

                // Only the first reward in the entry is shown; the icon is left unchanged when no
                // item row matches its goods type.
                MCsvItem item = ProductInspector.instance.findItemRow(_reward.rewards[0].goodsType);
                
                if(item != null)
                {
                    _spIcon.spriteName = item.imgcode;
                }

                _txtAmount.text = GlobalUtils.prettyPrizeAmount(_reward.rewards[0].amount);

                // Even model indexes get the lighter background, so rows alternate colour.
                if (modelIndex % 2 == 0)
                {
                    _spBG.color = new Color32(0xFF, 0xEB, 0xCC, 0xFF);
                }
                else
                {
                    _spBG.color = new Color32(0xFF, 0xE2, 0xA0, 0xFF);
                }
            }

        }

        private List<BaseModel> _models = new List<BaseModel>();

        protected override void _onAwake()
        {
            base._onAwake();

            // Rows are created from the hidden "itemOrigin" template, with row spacing and padding
            // both taken from the template's height.
            itemType = typeof(RankReward);
            itemOrigin = Finder.findChild(transform, "grid/itemOrigin");
            cellSpaceY = itemOrigin.GetComponent<UIWidget>().height;
            padding = cellSpaceY;
            itemOrigin.gameObject.SetActive(false);
        }

        public void SetModelList(Api.STMatchRankingReward[] arr)
        {
            // The same list is cleared and refilled on each call, so the view only holds the
            // newest rewards. It is then handed over, synced and drawn from index 0.
            _models.Clear();

            for (int i = 0; i < arr.Length; ++i)
            {
                _models.Add(arr[i]);
            }

            setModels(_models);
            sync();
            display(0);
        }

    }
}
