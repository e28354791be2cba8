/*
 * Shows progress toward the league win rewards. SetReward passes the reward array to the scroll
 * grid and sets the slider and label to current wins over the last reward's winCount.
 */
using Evrera;
using Evrera.Net;
using System.Collections.Generic;
using UnityEngine;
using Api;

namespace Game
{
	public class UIBattleLeagueReward : MonoObject
	{
		private UIBattleLeagueRewardScoll _rewardScroll;
		private UISlider _slider;
        private UILabel _txtSlider;
        private List<STMatchRankingReward> _listRewad = new List<STMatchRankingReward>();

        #region virtual function.
        protected override void _onAwake()
		{
			base._onAwake();
            initInstances();
        }
        #endregion

        #region inner function.
        private void initInstances()
        {
			_rewardScroll = Finder.findChild<UIBattleLeagueRewardScoll>(transform, "reward_scrollview");
			_slider = Finder.findChild<UISlider>(transform, "progress");
            _txtSlider = Finder.findChild<UILabel>(transform, "progress/txt");
        }

		public void SetReward(STLeagueWinReward[] arrRewards, float fCurReward)
        {
			_rewardScroll.SetModelList(arrRewards);
			// The last entry's winCount is the goal: 7 wins against a last tier of 10 sets the
			// slider to 0.7 and the label to 7/10.
			var nMax = arrRewards[arrRewards.Length - 1].winCount;
			float nMyReward = fCurReward / (float)nMax;
			_slider.value = nMyReward;
            _txtSlider.text = fCurReward.ToString("N0") + "/" + nMax.ToString("N0");
        }
        #endregion
    }
}
