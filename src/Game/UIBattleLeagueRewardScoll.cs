/*
 * Grid of league win reward boxes, four per row, scrolling vertically. SetModelList loads the
 * tiers, displays from index 0 and syncs. Tapping a box claims it only when it is unclaimed and
 * the player's wins for the current league have reached its winCount. The match/league/reward
 * response replaces the matching tier in _arrModels, shows a UIReward popup with its first reward,
 * and syncs the grid. Each GridItem picks its box sprite by whether the tier is reached and shows
 * a claimed mark from rewarded.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Api;
using Evrera.Net;

namespace Game
{
    public class UIBattleLeagueRewardScoll : EndlessScrollView2
    {
       

        protected override void _onAwake()
        {
            base._onAwake();

            itemType = typeof(GridItem);
            itemOrigin = Finder.findChild(transform, "grid/itemOrigin");

            UIWidget widget = itemOrigin.GetComponent<UIWidget>();
            // Cells are spaced 6 units wider and 11 units taller than the template.
            cellSpaceX = widget.width + 6;
            cellSpaceY = widget.height + 11;
            itemNumsPerLine = 4;

            // Padding is minus half a cell height.
            padding = cellSpaceY / -2.0f;

            scrollType = EnumScrollType.VERTICAL;


            itemOrigin.gameObject.SetActive(false);

            onMouseEventItem = _onItemSelect;

            // The grid's parent is placed 220 units below its origin.
            itemOrigin.transform.parent.localPosition = new Vector3(0, -220,0);
        }

        #region callback connect
        private void _onItemSelect(MouseEvent2D evt)
        {
            // Only clicks on an actual item go further.
            if (null == evt.target || evt.type != TouchState.MOUSE_CLICK)
            {
                return;
            }

            STLeagueWinReward item = (evt.target as GridItemBase2).param as STLeagueWinReward;

            MatchLeagueType type = SharedPVPJoinData.instance.CurMatchLeagueType;
            int nCurWinCnt = Player.instance.GetLeagueWin[type];

            // An unclaimed tier that is not yet reached is ignored: a tier at 5 wins with only 3
            // wins does nothing.
            if(!item.rewarded && nCurWinCnt < item.winCount)
            {
                //보상 못받음
                return;
            }

            // A claimed tier sends no second request.
            if (item.rewarded)
            {
                // 받은 보상
                return;
            }


            Http h = new Http();

            h["leagueType"] = type;
            h["winCount"] = item.winCount;

            h.send("match/league/reward", "get", _onResBattleLeagueReward);
        }

        private void _onResBattleLeagueReward(Response res)
        {
            STLeagueWinReward item = res.result.leagueWinRewarded;
            if(item == null)
            {
                return;
            }

            // winCount identifies the tier: the first model with the same winCount is replaced by
            // the claimed one from the response.
            for(int i =0; i< _arrModels.Length; ++i)
            {
                STLeagueWinReward temp = _arrModels[i] as STLeagueWinReward;
                if(temp.winCount == item.winCount)
                {
                    _arrModels[i] = item;
                    break;
                }
            }

            WindowParam prm = new WindowParam();
            prm["reward"] = item.rewards[0];
            prm["title"] = Languages.instance.find("TITLE_REWARD");
            prm["body"] = Languages.instance.find("CONGRATURATIONS");
            prm.aniType = WindowAniType.POP;
            WindowsManager.instance.show<UIReward>("ui/ui_reward", prm, false, true);

            // sync runs after the model swap, so the claimed tier is now among the grid's models.
            sync();

        }
        #endregion

        public void SetModelList(STLeagueWinReward[] arr)
        {
           
            List<BaseModel> models = new List<BaseModel>();

            for (int i = 0; i < arr.Length; ++i)
            {
                models.Add(arr[i]);
            }
            setModels(models);

            display(0);
            sync();

        }

        #region inner class
        private class GridItem : GridItemBase2
		{
            private UISprite _spIcon;
            private UISprite _spGet;
            private UILabel _txtCntIcon;
            private UILabel _txtCntWin;
            private UISprite _spBG;

            private STLeagueWinReward _reward;
            protected override void _onAwake()
			{
                base._onAwake();

                initInstances();
            }

            private void initInstances()
            {
                // The background is the item's own sprite, not a child.
                _spBG = GetComponent<UISprite>();
                _spIcon = Finder.findChild<UISprite>(transform, "spIcon");
                _spGet = Finder.findChild<UISprite>(transform, "spGet");

                _txtCntIcon = Finder.findChild<UILabel>(transform, "txtCntIcon");
                _txtCntWin = Finder.findChild<UILabel>(transform, "txtCntWin");

                // The claimed mark starts hidden until display sets it.
                setGetUI(false);
            }


            private void setGetUI(bool isGet)
            {
                _spGet.gameObject.SetActive(isGet);
            }

            public override void display()
            {
                if(param== null)
                {
                    return;
                }

                _reward = param as STLeagueWinReward;

                MatchLeagueType type = SharedPVPJoinData.instance.CurMatchLeagueType;
                int nCurWinCnt = Player.instance.GetLeagueWin[type];

                // With 5 wins, a tier at 10 shows box_reward1 and a tier at 3 shows box_reward2.
                if(nCurWinCnt < _reward.winCount)
                {
                    _spBG.spriteName = "box_reward1";
                }
                else
                {
                    _spBG.spriteName = "box_reward2";
                }

                SetUI();
            }


            private void SetUI()
            {
               
                _spIcon.spriteName = ProductInspector.instance.ItemIcon(_reward.rewards[0].goodsType);
                _txtCntIcon.text = "x" + _reward.rewards[0].amount.ToString("N0");
                _txtCntWin.text = _reward.winCount.ToString("N0");

                // The claimed mark follows the rewarded flag of the tier.
                setGetUI(_reward.rewarded);
            }

            protected override void _onSetModel()
			{
			}
		}
		#endregion
	}
}
