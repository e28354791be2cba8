/*
 * Runs the battle league main panel, which binds its child widgets once and asks the server for
 * league data each time it is shown. From it the player can switch between the normal and premium
 * ranking lists or open the info window for either league. The response handler stores daily entry
 * counts in SharedPVPJoinData and keeps each league's ranking in _listRank. It also writes the
 * score and entry-cost labels and sets the event end time. Update then advances a local copy of
 * the server time, so the reset countdown keeps moving between responses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera.Net;
using Evrera;
using Api;
using Game;

namespace Game
{
	public class UIBattleLeagueMain : MonoBehaviour 
	{
		/// <summary>
		/// Tab button whose look switches between the "tab_01" active sprite and the "tab_02"
		/// inactive sprite; its index, set in initInstances, picks the league.
		/// </summary>
		class Tab : ButtonForNGUI
		{
			private UILabel _txt;

			protected override void _onAwake ()
			{ 
				base._onAwake();
				initInstance ();
			}

			private void initInstance()
			{
				_txt = Finder.findChild<UILabel> (transform, "text");
			}

			public void activate(bool isActive)
			{
				if (isActive)
					GetComponent<UISprite> ().spriteName = "tab_01";
				else
					GetComponent<UISprite> ().spriteName = "tab_02";
			}
		}

		/// <summary>
		/// Makes initInstances do its lookups once, whichever of Show and Hide is called first.
		/// </summary>
		private bool _isInit = false; 
		private GameObject _objUI;
		private ButtonForNGUI _btnNormal;
		private ButtonForNGUI _btnPremium;
		private UILabel _txtBtnNormal;
		private UILabel _txtBtnPremium;
		private UILabel _txtLeagueTime;
		private UILabel _txtPricePremium;
		private UILabel _txtPriceNormal;

		private UIBattleLeagueRankScroll _scrollview;
		private const string STR_PATH_RANK = "rank/";

		private UIBattleLeague _battleLeague;
		/// <summary>
		/// Tab 0 maps to the normal league and tab 1 to the premium league through _onClickTab.
		/// </summary>
		Tab[] _btnTabs = new Tab[2];

		/// <summary>
		/// Rankings per league, rebuilt by setRankInfo on each response and read by setInfo when a
		/// tab is chosen.
		/// </summary>
		Dictionary<MatchLeagueType, List<STUserMatch>> _listRank = new Dictionary<MatchLeagueType, List<STUserMatch>> ();

		/// <summary>
		/// An _lEndTime of 0 or less turns the countdown off in Update; _lServerTime is advanced
		/// there in milliseconds.
		/// </summary>
		private long _lEndTime;
		private long _lServerTime;

		public bool IsActive
		{
			// Reads _objUI, which only initInstances sets, so Show or Hide must have run first.
			get { return _objUI.activeSelf; }
		}

		public void Show()
		{
			initInstances();
			_objUI.SetActive(true);

			// A new request goes out on every Show, so the lists and labels refresh each time the
			// panel opens.
			reqRanklist ();
		}

		public void Hide()
		{
			initInstances();
			_objUI.SetActive(false);
		}

		void initInstances()
		{
			if (_isInit)
				return;

			if(_objUI == null)
				_objUI = Finder.findChild(this.transform, "ui").gameObject;

			_battleLeague = gameObject.GetComponentInParent<UIBattleLeague> ();

			for (int i = 0; i < _btnTabs.Length; i++) 
			{
				_btnTabs [i] = Finder.findChild<Tab> (_objUI.transform, "rank/tabs/tab_" + i.ToString ());
				_btnTabs[i].index = i;
				// Both tabs share one click handler, which tells them apart by the index assigned
				// just above.
				_btnTabs[i].onMouseClick = _onClickTab;
			}

			_btnNormal = Finder.findChild<ButtonForNGUI> (_objUI.transform, "buttons/btn_normal");
			_btnPremium = Finder.findChild<ButtonForNGUI> (_objUI.transform, "buttons/btn_premium");
			_btnNormal.onMouseClick = _onClickLeagueButton;
			_btnPremium.onMouseClick = _onClickLeagueButton;

			_txtBtnNormal = Finder.findChild<UILabel> (_btnNormal.transform, "text");
			_txtBtnPremium = Finder.findChild<UILabel> (_btnPremium.transform, "text");

			_txtLeagueTime = Finder.findChild<UILabel> (_objUI.transform, "txtLeagueTime");

			_txtPricePremium = Finder.findChild<UILabel> (_btnPremium.transform,"sp_premium/txt");
			_txtPriceNormal = Finder.findChild<UILabel> (_btnNormal.transform, "sp_normal/txt");

			_scrollview = Finder.findChild<UIBattleLeagueRankScroll>(_objUI.transform, "rank/scrollview");

			_isInit = true;
		}

		void reqRanklist()
		{
			Http http = new Http();
			http.send("match/league", "get", _onResRankList);
		}

		void _onResRankList(Response res)
		{
			SharedPVPJoinData.instance.normalLeagueMaxCount = res.result.maxTodayLeagueNormalCount;
			SharedPVPJoinData.instance.normalLeagueCurCount = res.result.todayLeagueNormalCount;
			SharedPVPJoinData.instance.premiumLeagueMaxCount = res.result.maxTodayLeaguePremiumCount;
			SharedPVPJoinData.instance.premiumLeagueCurCount = res.result.todayLeaguePremiumCount;

			// Each league block runs only when its ranking array is present, and it then also
			// reads that league's my-ranking entry.
			if(res.result.normalLeagueRankings != null)
			{
				this.setRankInfo(MatchLeagueType.NORMAL, res.result.normalLeagueRankings);

				STMatchRanking myRank = res.result.normalLeagueMyRanking.matchRanking;

				string askStr = Languages.instance.find("BATTLE_LEAGUE_TYPE_NORMAL");
				string infoStr = Languages.instance.find("BATTLE_LEAGUE_INFO");
				// The BATTLE_LEAGUE_INFO template receives the league name as {0} and the score as
				// {1}; N0 formatting turns 12345 into "12,345" under comma grouping.
				this._txtBtnNormal.text = string.Format(infoStr, askStr, myRank.score.ToString("N0"));
				this._txtPriceNormal.text = "x" + res.result.leagueNormalStartCoin.ToString ("N0");
			}

			if(res.result.premiumLeagueRankings != null)
			{
				this.setRankInfo(MatchLeagueType.PREMIUM, res.result.premiumLeagueRankings);

				STMatchRanking myRank = res.result.premiumLeagueMyRanking.matchRanking;

				string askStr = Languages.instance.find("BATTLE_LEAGUE_TYPE_PREMIUM");
				string infoStr = Languages.instance.find("BATTLE_LEAGUE_INFO");
				this._txtBtnPremium.text = string.Format (infoStr, askStr, myRank.score.ToString("N0"));
				this._txtPricePremium.text = "x" + res.result.leaguePremiumStartHeart.ToString ("N0");
			}

			// The server timestamp from the response is the starting point that Update advances.
			this._lServerTime = res.lastUpdateDtm;

			if(res.result.normalLeagueEvent != null)
			{
				this._lEndTime = res.result.normalLeagueEvent.end;
			}
			else
			{
				// With no normal league event the end time is 0, which stops the countdown.
				this._lEndTime = 0;
			}

			// Each response resets the view to the normal tab and list.
			_btnTabs [0].activate(true);
			setInfo (MatchLeagueType.NORMAL);
		}

		void _setUpdateTime()
		{
			TimeSpan timeSpan = GlobalUtils.GetRemainTime(_lEndTime, _lServerTime);

			// Only days, hours and minutes reach the label, so passing seconds do not change the
			// text.
			string timeStr = string.Format(Languages.instance.find("BATTLE_RESETTIME"),timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);
			_txtLeagueTime.text = timeStr;
		}


		// Update is called once per frame
		void Update () 
		{
			if(0 < _lEndTime)
			{
				// deltaTime is in seconds, so a 0.016 s frame adds 16 ms; the cast truncates,
				// dropping fractions of a millisecond each frame.
				_lServerTime += (long)(Time.deltaTime * 1000);
				_setUpdateTime();
			}
		}

		void setRankInfo(MatchLeagueType leagueType, STUserMatch[] arrInfo)
		{
			// Reuses the existing list for a league, so later setInfo calls see only the latest
			// data; a null array leaves the list empty.
			if (_listRank.ContainsKey (leagueType))
				_listRank [leagueType].Clear ();
			else
				_listRank.Add (leagueType, new List<STUserMatch> ());

			if(arrInfo != null)
			{
				for(int i = 0; i < arrInfo.Length; i++)
				{
					_listRank [leagueType].Add (arrInfo [i]);
				}
			}
		}

		private void _onClickLeagueButton(MouseEvent2D evt)
		{
			// Hides the current window before the info popup is shown.
			WindowsManager.instance.hide ();

			WindowParam param = new WindowParam();

			// Any other target falls back to the normal league.
			MatchLeagueType sel = MatchLeagueType.NORMAL;
			if(evt.target == _btnNormal)
				sel = MatchLeagueType.NORMAL;
			else if(evt.target == _btnPremium)
				sel = MatchLeagueType.PREMIUM;

			// The popup receives the league as the enum's integer value under "selectLeague".
			param["selectLeague"] = (int)sel;
			param["isUseDimned"] = false;

			WindowsManager.instance.show<UIBattleLeagueInfoPop>("ui/ui_battleleague_info", param, false, true);
		}

		void _onClickTab(MouseEvent2D evt)
		{
			Tab clicked = evt.target as Tab;
			if (clicked == null)
				return;

			for (int i = 0; i < _btnTabs.Length; i++) 
			{
				_btnTabs [i].activate (false);
			}

			_btnTabs [clicked.index].activate (true);

			// Index plus one gives the league: tab 0 becomes the value 1 and tab 1 the value 2.
			MatchLeagueType matchLeagueType = (MatchLeagueType)(clicked.index + 1);
			setInfo (matchLeagueType);
		}

		void setInfo(MatchLeagueType type)
		{
			// A league with no received list leaves the scroll view as it was.
			if (_listRank.ContainsKey (type))
				_scrollview.SetModelList (_listRank [type].ToArray());
		}
	}
}
