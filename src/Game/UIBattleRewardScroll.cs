/*
 * Scroll view with two row types. SetModels and ItemOrigin1 do nothing, while ItemOrigin0 writes a
 * rank or rank-range label from the "reward" entry of its param.
 */
using UnityEngine;
using Api;
using Evrera;

namespace Game
{
	public class UIBattleRewardScroll : EndlessScrollView2
	{
		protected override void _onAwake ()
		{
			base._onAwake ();

		}

		public void SetModels()
		{
		}

		private class ItemOrigin0 : GridItemBase2
		{
			private UILabel _txtGrade;
			private UISprite _spItem;
			private UILabel _txtCnt;

			protected override void _onAwake ()
			{
				base._onAwake ();

				_txtGrade = Finder.findChild<UILabel> (transform, "txtGrade");
				_spItem = Finder.findChild<UISprite> (transform, "spItem");
				_txtCnt = Finder.findChild<UILabel> (transform, "txtCnt");
			}

			public override void display ()
			{
				STMatchRankingReward reward = this.param ["reward"] as STMatchRankingReward;
				if(reward.rangeMin == reward.rangeMax)
					_txtGrade.text = getRankString(reward.rangeMin);
				else
					_txtGrade.text = getRankString(reward.rangeMin) + " ~ " + getRankString(reward.rangeMax);
			}

			string getRankString(int nRank)
			{
				int lastNum = nRank % 100;
				// Last two digits 0 to 3 select COMPETITION_RESULT_RANK0 to RANK3 and anything
				// higher selects RANK4, with nRank passed to the lookup; for example 100 gives 0
				// and RANK0, and 23 gives RANK4.
				if(lastNum < 4)
					return Languages.instance.find("COMPETITION_RESULT_RANK" + lastNum.ToString(), nRank);
				else
					return Languages.instance.find("COMPETITION_RESULT_RANK4", nRank);
			}
			protected override void _onSetModel ()
			{ }
		}

		private class ItemOrigin1 : GridItemBase2
		{
			protected override void _onAwake ()
			{
				base._onAwake ();
			}

			public override void display ()
			{ }
			protected override void _onSetModel ()
			{ }
		}
	}
}
