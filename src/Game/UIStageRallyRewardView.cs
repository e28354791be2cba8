/*
 * Shows the current season's rank-reward table and a live countdown to the season's end. init
 * calls SetComponent, which reads "time" as TimeSpan ticks and "reward" as an array of
 * STMatchRankingReward. Entries 0 to 2 fill three fixed icon slots, entry 3 fills the first range
 * row, and every later entry writes the second range row. updateStageRallyTime then starts a
 * coroutine that subtracts one second from _remainTime once per second and rewrites the label,
 * switching to END when the time runs out.
 */
using UnityEngine;
using Evrera;
using System.Collections;
using System;

namespace Game
{
	public class UIStageRallyRewardView : MonoWindow
	{
		//보상 닫기 버튼
		private ButtonForNGUI _btnClose;
		private UILabel _labelRemainTime;
		/// <summary>
		/// Set in SetComponent and counted down in place by _timerStageRally, so both methods share
		/// this value.
		/// </summary>
		private System.TimeSpan _remainTime;

		private UISprite[] sprReward;
		private UILabel[] labelRewardAmount;
		private UILabel _labelRank4To7;
		private UILabel _labelRank8To10;
		private UILabel _labelReward4To7;
		private UILabel _labelReward8To10;

		//화면상에 표시되는 시즌에 부여된 보상 데이터
		private Api.STMatchRankingReward [] _reward;

		protected override void _onAwake()
		{
			base._onAwake ();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");

			_labelRemainTime = Finder.findChild<UILabel>(transform, "txtRemainTime");

			// There are exactly three slots, matching the i < 3 branch in SetComponent.
			sprReward = new UISprite[3];
			labelRewardAmount = new UILabel[3];
			for (int i = 0; i < 3; i++)
			{
				//위치와 아이콘이 고정되어있으므로..	
				string sprPath = string.Format("itemobject{0}/Sprite", i + 1);
				string labelPath = string.Format("itemobject{0}/countLabel", i + 1);

				sprReward[i] = Finder.findChild<UISprite>(transform, sprPath);
				labelRewardAmount[i] = Finder.findChild<UILabel>(transform, labelPath);
			}

			_labelRank4To7 = Finder.findChild<UILabel>(transform, "box/rankLabel");
			_labelRank8To10 = Finder.findChild<UILabel>(transform, "box/rankLabel2");
			_labelReward4To7 = Finder.findChild<UILabel>(transform, "box/rewardLabel");
			_labelReward8To10 = Finder.findChild<UILabel>(transform, "box/rewardLabel2");

			_btnClose.onMouseClick = _onClickCloseBtn;
		}

		public override void init()
		{
			base.init ();

			SetComponent ();

			_initialized = true;
		}

		private void SetComponent()
		{
			// The value is taken as TimeSpan ticks of 100 ns each, so one hour arrives as
			// 36,000,000,000.
			long left = Convert.ToInt64(param["time"]);

			_remainTime = new TimeSpan(left);

			_reward = param["reward"] as Api.STMatchRankingReward[];

			// The index decides the layout: 0 to 2 go to the icon slots, 3 to the first range row,
			// and 4 or higher to the second range row. With six entries, index 5 overwrites what
			// index 4 wrote.
			for (int i = 0; i < _reward.Length; ++i)
			{
				if (i < 3)
				{
					MCsvItem m = ProductInspector.instance.findItemRow(_reward[i].rewards[0].goodsType);

					if (i == 0) {
						sprReward[i].spriteName = string.Format("{0}", m.imgcode);
					} else {
						sprReward[i].spriteName = m.imgcode;
					}
					sprReward[i].MakePixelPerfect ();
					labelRewardAmount[i].text = string.Format("x{0}",(_reward[i].rewards[0].amount));
				}
				else if (i == 3)
				{
					// The range row shows rangeMin and rangeMax, for example 4 and 7, followed by
					// the name and amount of that entry's first reward.
					_labelRank4To7.text = string.Format("{0}위~{1}위 :", _reward[i].rangeMin, _reward[i].rangeMax);

					MCsvItem m = ProductInspector.instance.findItemRow(_reward[i].rewards[0].goodsType);

					_labelReward4To7.text = string.Format("{0}", m.name)+ string.Format(" {0}개",(_reward[i].rewards[0].amount));
				}
				else
				{
					_labelRank8To10.text = string.Format("{0}위~{1}위 :", _reward[i].rangeMin, _reward[i].rangeMax);

					MCsvItem m = ProductInspector.instance.findItemRow(_reward[i].rewards[0].goodsType);

					_labelReward8To10.text = string.Format("{0}", m.name)+ string.Format(" {0}개",(_reward[i].rewards[0].amount));
				}
			}
			updateStageRallyTime ();
		}
		public void updateStageRallyTime()
		{
			StopCoroutine (_timerStageRally ());
			StartCoroutine (_timerStageRally ());
		}
		private IEnumerator _timerStageRally()
		{	
			// The check runs before each step, so a starting value of zero or less goes straight
			// to END. With 90 seconds left, the first step shows 0:1:29.
			while (0 < _remainTime.TotalSeconds)
			{
				_remainTime = _remainTime.Add(new TimeSpan(0,0,-1));
				// Days are folded into the hour count, so 1 day and 2 hours shows as 26. Minutes
				// and seconds are not zero-padded.
				_labelRemainTime.text = "남은시간: " + (_remainTime.Days * 24 + _remainTime.Hours) + ":" + _remainTime.Minutes + ":" + _remainTime.Seconds;
				yield return new WaitForSeconds(1f);
			}

			// After the loop ends, the label switches to END one frame later.
			yield return null;

			_labelRemainTime.text = "END";

		}

		private void _onClickCloseBtn(MouseEvent2D evt)
		{
			hide();
		}
	}
}
