/*
 * Popup window that holds the league info panel. init parses the selectLeague param as an integer
 * into a league type and requests match/league/detail. The response updates the player's weekly
 * ranking and win count, then calls the panel's Show with the chosen league, which sends its own
 * detail request. Closing reopens the main battle league window and hides this one.
 */
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
	public class UIBattleLeagueInfoPop : MonoWindow
	{
		public const string PRM_SELECT_LEAGUE = "selectLeague";

		private UIBattleLeagueInfo _leagueInfo;
		private BattleItemInventory _inven;
		private MatchLeagueType _selectLeague;

        private ButtonForNGUI _btnClose;
		#region virtual function.
        protected override void _onAwake()
		{
			base._onAwake();
			initInstances();
		}
        #endregion

        #region inner function.
        protected void initInstances()
		{
            _btnClose = Finder.findChild<ButtonForNGUI>(transform,"foundation/btnClose");
            _btnClose.onMouseClick = _onClickClose;

			_inven = Finder.findChild<BattleItemInventory>(transform, "itemContainer00");
			_leagueInfo = Finder.findChild<UIBattleLeagueInfo>(transform, "league_info");

		}

        private void reqLeagueInfo()
        {
            PreLoader.instance.miniLoading(true);

            Http h = new Http();

            // The request uses the league type already in the shared data. _selectLeague is stored
            // there only later, when _leagueInfo.Show runs.
            h["leagueType"] = SharedPVPJoinData.instance.CurMatchLeagueType;

            h.send("match/league/detail", "get", _onResLeague);
        }

        private void _onResLeague(Api.Response res)
        {
            PreLoader.instance.miniLoading(false);

            Api.Result result = res.result;

            Player.instance.LeagueMyWeeklyRanking = result.leagueMyWeeklyRanking;

            Player.instance.SetLeagueWinCnt(SharedPVPJoinData.instance.CurMatchLeagueType, result.leagueWin);

            _leagueInfo.Show(_selectLeague);
           
            _initialized = true;

        }

        void _onClickClose(MouseEvent2D evt)
        {
            WindowParam prm = new WindowParam();
            prm.aniType = WindowAniType.POP;
            prm["isUseDimned"] = false;
            // The battle league window is opened before this popup hides.
            WindowsManager.instance.show<UIBattleLeague>("ui/ui_battleleague", prm, false, true);

            hide();
        }
        #endregion

        public override void init()
        {
            base.init();
          
			// The value is turned into text and parsed as an integer, so "1" becomes league 1.
			// Non-numeric text throws a FormatException.
			var league = int.Parse(param[PRM_SELECT_LEAGUE].ToString());
			_selectLeague = (MatchLeagueType)league;

			reqLeagueInfo();
		}

    }
}
