/*
 * Shows the league reward window with two tabs: tab 0 lists rewards per rank range and tab 1 lists
 * league grades. _onAwake wires the close button and tabs, hides both item templates and requests
 * "match/league/reward/view". The response fills both lists and the win and lose score labels,
 * opens tab 0 and starts a once-per-second countdown to the next league. Both tabs share one
 * scroll object. Switching destroys whatever EndlessScrollView2 is on it and adds a fresh scroll
 * of the tab's type, using that tab's template.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Api;
using Evrera;
using Evrera.Net;

namespace Game
{
	public class UIBattleReward : MonoWindow
	{
		private class Tab : ButtonForNGUI
		{
			/// <summary>
			/// Set by tabActive; onClickTab reads it to ignore clicks on the tab already shown.
			/// </summary>
			public bool IsActiveTab{ set; get; }

			private UISprite _spBg;

			protected override void _onAwake()
			{
				base._onAwake ();
				_spBg = this.GetComponent<UISprite> ();
			}

			public void tabActive(bool isActive)
			{
				IsActiveTab = isActive;

				if(isActive)
					GetComponent<UISprite> ().spriteName = "tab_01";
				else
					GetComponent<UISprite> ().spriteName = "tab_02";
			}
		}

		private class LeagueGradeScroll : EndlessScrollView2
		{
			protected override void _onAwake ()
			{ 
				base._onAwake ();

				this.itemType = typeof(LeagueGradeItem);
				// Grade rows use 512-unit spacing with a padding of -230.
				padding = -230;
				cellSpaceY = 512;
			}

			private class LeagueGradeItem : GridItemBase2
			{
				public override void display()
				{ }

				protected override void _onSetModel()
				{ }
			}
		}

		private class LeagueRewardItemScroll : EndlessScrollView2
		{
			protected override void _onAwake ()
			{ 
				base._onAwake ();

				this.itemType = typeof(LeagueRewardItem);
				// Reward rows are 58 units apart with a padding of 110.
				padding = 110;
				cellSpaceY = 58;
			}

			private class LeagueRewardItem : GridItemBase2
			{
				STMatchRankingReward _Info = new STMatchRankingReward();

				public override void display ()
				{
					STMatchRankingReward info = _Info;

					UILabel label = Finder.findChild<UILabel> (transform, "txtRank");
					// Shows a single rank when min equals max. A max of 2,100,000,000 or more
					// means an open-ended range, shown as "min ~ ". Otherwise the label reads "min
					// ~ max".
					if (info.rangeMin == info.rangeMax)
						label.text = GetRankString (info.rangeMin);
					else if (2100000000 <= info.rangeMax)
						label.text = GetRankString (info.rangeMin) + " ~ ";
					else
						label.text = GetRankString (info.rangeMin) + " ~ " + GetRankString (info.rangeMax);

					// Two fixed slots, "grid/spItem00" and "grid/spItem01"; rewards past the
					// second are not shown, and unused slots are hidden through SetUI(null).
					for (int i = 0; i < 2; i++) 
					{
						RewardItem rewardItem = Finder.findChild<RewardItem> (transform, "grid/spItem" + i.ToString("D2"));

						if (i < info.rewards.Length)
						{
							if(rewardItem != null)
								rewardItem.SetUI(info.rewards[i]);
						}
						else
							rewardItem.SetUI(null);
					}

					UIGrid grid = Finder.findChild<UIGrid> (transform, "grid");
					// Re-lays out the grid after the slots have changed visibility.
					grid.Reposition ();

					UISprite sp = Finder.findChild<UISprite> (transform, "spBG");
					// The background shows on odd rows only, giving alternating stripes: rows 1, 3
					// and 5 have it, rows 0, 2 and 4 do not.
					sp.enabled = modelIndex % 2 == 0 ? false : true;
				}

				/// <summary>
				/// Ranks of 0 or below give "-". Otherwise the last two digits choose the template:
				/// 1 to 3 use COMPETITION_RESULT_RANK1 to RANK3, and anything else uses RANK4, with
				/// the full rank filling {0}. For example, 102 gives 2 and RANK2, 11 gives RANK4,
				/// and 100 gives 0 and RANK4.
				/// </summary>
				string GetRankString(int nRank)
				{
					if(0 < nRank)
					{
						int lastNum = nRank % 100;

						if(0 < lastNum && lastNum < 4)
							return string.Format(Languages.instance.find("COMPETITION_RESULT_RANK" + lastNum.ToString()), nRank);
						else
							return string.Format(Languages.instance.find("COMPETITION_RESULT_RANK4"), nRank);
					}
					else
						return "-";
				}

				protected override void _onSetModel ()
				{ 
					// Stores the row's model for display; a param that is not an
					// STMatchRankingReward becomes null.
					_Info = param as STMatchRankingReward;
				}
			}

			protected class RewardItem : MonoObject
			{
				UISprite _spIcon;
				UILabel _txtCnt;

				protected override void _onAwake ()
				{
					base._onAwake ();

					_spIcon = this.GetComponent<UISprite> ();
					_txtCnt = Finder.findChild<UILabel> (this.transform, "txtCnt");
				}

				public void SetUI(STGoodsList goods)
				{
					// A null entry hides the slot, and any other entry shows it again, so a reused
					// row gets back a slot hidden earlier.
					if (goods == null)
					{
						this.gameObject.SetActive (false);
						return;
					}

					this.gameObject.SetActive (true);

					if (_spIcon != null)
						_spIcon.spriteName = ProductInspector.instance.ItemIcon (goods.goodsType);

					if (_txtCnt != null)
						_txtCnt.text = "x" + goods.amount.ToString("N0");
				}
			}
		}

		private ButtonForNGUI _btnClose;
		private GameObject _scrollview;
		Tab[] _arrTab = new Tab[2];
		/// <summary>
		/// Item templates per tab, indexed like _arrTab.
		/// </summary>
		GameObject[] _arrOrigin = new GameObject[2];
		private UILabel _txtRemainTime;

		private List<STMatchRankingReward> _listReward = new List<STMatchRankingReward>();
		private List<STLeagueGradeMeta> _listGrade = new List<STLeagueGradeMeta>();

		/// <summary>
		/// Seconds until the next league, counted down by setRemainTime.
		/// </summary>
		private long _lRemainTime = 0;

		protected override void _onAwake ()
		{
			base._onAwake ();

			_btnClose = Finder.findChild<ButtonForNGUI> (this.transform, "Container_0/foundation/btnClose");
			_btnClose.onMouseClick += (MouseEvent2D evt) =>
			{
				this.hide();
			};

			for (int i = 0; i < _arrTab.Length; i++) 
			{
				_arrTab[i] = Finder.findChild<Tab> (this.transform, "Container_0/tab_" + i.ToString());
				_arrTab[i].index = i;
				_arrTab[i].onMouseClick = _onClickTab;
			}

			for(int i = 0; i < _arrOrigin.Length; i++)
			{
				_arrOrigin [i] = Finder.findChild (this.transform, "Container_0/scrollview/grid/itemOrigin" + i.ToString()).gameObject;
				_arrOrigin [i].gameObject.SetActive (false);
			}

			_scrollview = Finder.findChild (this.transform, "Container_0/scrollview").gameObject;
			_txtRemainTime = Finder.findChild<UILabel> (this.transform, "Container_0/etc/txtRemainTime");
			_txtRemainTime.text = string.Empty;

			Http http = new Http();
			// The request goes out once, when the window awakes.
			http.send("match/league/reward/view", "get", _onLoadLeagueRewardView);
		}

		void _onClickTab(MouseEvent2D evt)
		{
			if(evt.target != null)
				onClickTab(evt.target.index);
		}

		void _onLoadLeagueRewardView(Response res)
		{
			_listReward.Clear ();

			for(int i = 0; i < res.result.leagueWeeklyRewards.Length; i++)
			{
				STMatchRankingReward reward = res.result.leagueWeeklyRewards[i];
				_listReward.Add(reward);
			}

			_listGrade.Clear ();
			// The grade tab gets one default-constructed entry, so it shows a single row.
			_listGrade.Add (new STLeagueGradeMeta ());

			UILabel txtWinScore = Finder.findChild<UILabel> (this.transform, "Container_0/spScoreBg/win/txtScore");
			txtWinScore.text = res.result.leagueWinScore.ToString ("N0");

			UILabel txtLoseScore = Finder.findChild<UILabel> (this.transform, "Container_0/spScoreBg/lose/txtScore");
			txtLoseScore.text = res.result.leagueLoseScore.ToString ("N0");

			// Opens the reward tab before the countdown starts; _initialized is set only after all
			// of this.
			onClickTab (0);

			_lRemainTime = res.result.nextLeagueRemainSec;
			setRemainTime ();

			this._initialized = true;
		}

		private void setRemainTime()
		{
			// A negative remaining time clears the label and stops rescheduling.
			if (this._lRemainTime < 0) {
				_txtRemainTime.text = string.Empty;
			} else {
				// The decrement comes before display, so the first text shows one second less than
				// the server sent. For example, 90061 becomes 90060 and shows as 1 day, 1 hour, 1
				// minute. At 0 the value drops to -1, whose TimeSpan has zero days, hours and
				// minutes, and the next call clears the label.
				--this._lRemainTime;

				string strTemplate = "RANKING_REMAINTIME_NORMAL";

				TimeSpan remainSpan = TimeSpan.FromSeconds (_lRemainTime);
				_txtRemainTime.text = string.Format (Languages.instance.find (strTemplate), remainSpan.Days, remainSpan.Hours, remainSpan.Minutes);

				// Invoke with the method name runs this again one second later, forming the
				// countdown loop.
				Invoke ("setRemainTime", 1);
			}
		}

		void onClickTab(int nIdx)
		{
			// Both tabs start with IsActiveTab false, so the first call from the response always
			// goes ahead.
			if (_arrTab [nIdx].IsActiveTab)
				return;

			for(int i = 0; i < _arrTab.Length; i++)
				_arrTab[i].tabActive (nIdx == _arrTab[i].index);

			// reset runs on the old scroll view, then DestroyImmediate removes it at once, so the
			// AddComponent and GetComponent calls below deal only with the new scroll.
			if (null != _scrollview.GetComponent<EndlessScrollView2>())
			{
				_scrollview.GetComponent<EndlessScrollView2>().reset();
				GameObject.DestroyImmediate (_scrollview.GetComponent<EndlessScrollView2>());
			}

			switch(nIdx)
			{
			case 0:
				{
					// On an active object, AddComponent runs the new component's Awake
					// immediately, so its item type and spacing are set before the template is
					// assigned.
					_scrollview.AddComponent<LeagueRewardItemScroll> ().itemOrigin = _arrOrigin[nIdx].transform;
					LeagueRewardItemScroll sv = _scrollview.GetComponent<LeagueRewardItemScroll> ();
					sv.setModels (_listReward.ToArray());
					sv.display (0);
					sv.sync ();
				}
				break;
			case 1:
				{
					_scrollview.AddComponent<LeagueGradeScroll> ().itemOrigin = _arrOrigin[nIdx].transform;
					LeagueGradeScroll sv = _scrollview.GetComponent<LeagueGradeScroll> ();
					sv.setModels (_listGrade.ToArray());
					sv.display (0);
					sv.sync ();
				}
				break;
			}
		}
	}
}
