/*
 * Shows a league info panel and starts league matches from it. Show stores the chosen league type
 * in SharedPVPJoinData, wires the child views and start buttons, then requests
 * match/league/detail. The response updates the player's ranking and win count, fills the reward
 * track and my-info views, stores the daily counts and sets the start-button prices. If the battle
 * tutorial is the current step, the response also requests a tutorial match at once. A start tap
 * checks the daily cap and the coin or heart balance, records a first-time event and requests
 * matchmaking. Both match paths end in _onLoadMatchMaking, which copies the join token into
 * SharedPVPJoinData and opens the PVP room window.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;
using Api;

namespace Game
{
	public class UIBattleLeagueInfo : MonoObject
	{
        private UIBattleLeagueMyInfo _myInfo;
        private UIBattleLeagueReward _rewards;
        /// <summary>
        /// Two start buttons: index 0 is priced in coins and index 1 in hearts, as set in
        /// reqLeagueInfo. initInstances deactivates index 0.
        /// </summary>
        private StartBtn[] _btnStart = new StartBtn[2];

        /// <summary>
        /// Set only inside the league-detail callback, so every initInstances call before the first
        /// response finds the children and assigns the handlers again.
        /// </summary>
        private bool _isInit;

		#region virtual function.
		protected override void _onAwake()
		{
			base._onAwake();
			initInstances();
		}

        #endregion

        #region public function.

        public void Show( MatchLeagueType select = MatchLeagueType.NORMAL)
        {
            // The league type must be stored before reqLeagueInfo, because the request reads it
            // from the shared data.
            SharedPVPJoinData.instance.CurMatchLeagueType = select;

            initInstances();
            reqLeagueInfo();
        }

        public void Hide()
        {
            // Runs only the guarded setup; it sends no request and changes no visibility.
            initInstances();
        }

        #endregion

        #region inner function.
        private void initInstances()
        {
            if(_isInit)
            {
                return;
            }

            _myInfo = Finder.findChild<UIBattleLeagueMyInfo>(transform, "myInfo");
            _rewards = Finder.findChild<UIBattleLeagueReward>(transform, "rewards");

            for(int i=0; i< _btnStart.Length; ++i)
            {
                _btnStart[i] = Finder.findChild<StartBtn>(transform, "btns/btnStart_" + i);
                _btnStart[i].index = i;
                // The handler reads the index stored on the clicked button, not the loop variable,
                // so each button reports its own slot.
                _btnStart[i].onMouseClick = delegate (MouseEvent2D evt) {
                    OnClickStart(evt.target.index);
                };

                UILabel txt = Finder.findChild<UILabel>(_btnStart[i].transform, "txt");
                txt.text = Languages.instance.find("BATTLE_LEAGUE_START");

                // Button 0 is deactivated and button 1 is moved to its parent's origin, so only
                // the heart button is visible.
                if (i == 0)
                {
                    _btnStart[i].gameObject.active = false;
                }
                else if (i == 1)
                {
                    _btnStart[i].gameObject.transform.localPosition = Vector3.zero;
                }
            }
        }

        private void OnClickStart(int nIdx)
        {
            // The entrance type is the button index plus one: 1 for the coin button, 2 for the
            // heart button.
            SharedPVPJoinData.instance._entranceType = nIdx + 1;

            if (SharedPVPJoinData.instance._entranceType == 1)
            {
                // The coin path checks the daily cap first: with max 5 and current 5 it shows
                // ERR_2050. The coin balance is checked only after that.
                if (SharedPVPJoinData.instance.normalLeagueMaxCount <= SharedPVPJoinData.instance.normalLeagueCurCount)
                {
                    string msg = Languages.instance.find("ERR_2050");
                    WindowsManager.instance.ShowMsgDialog(msg);
                    return;
                }

                // Price comes from SetPrice in the league-detail response and stays 0 until that
                // response arrives.
                if (Player.instance.m.totalCoin < _btnStart[nIdx].Price)
                {
                    string msg2 = Languages.instance.find("NOT_ENOUGH_COIN");
                    WindowsManager.instance.ShowMsgDialog(msg2);
                    return;
                }
            }
            else
            {
                // Every entrance type other than 1 is checked against the heart balance.
                if (Player.instance.m.totalHeart < _btnStart[nIdx].Price)
                {
                    string msg2 = Languages.instance.find("LACK_OF_HEART_STAY");
                    WindowsManager.instance.ShowMsgDialog(msg2);
                    return;
                }
            }


            // AdBrix
            if (nIdx == 0)
            {
                // Records a first-time play event for the tapped button before matchmaking starts.
                BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.play_battlecoin);
            }
            else if (nIdx == 1)
            {
                BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.play_battlesausage);
            }


            reqMatch();
        }

        private void reqLeagueInfo()
        {
            // The mini loader is turned off first thing in the callback below.
            PreLoader.instance.miniLoading(true);

            Http h = new Http();

            h["leagueType"] = SharedPVPJoinData.instance.CurMatchLeagueType;

            h.send("match/league/detail", "get", delegate (Response res)
            {
                PreLoader.instance.miniLoading(false);

                Result result = res.result;

                // 라그 정보 업데이트
                Player.instance.LeagueMyWeeklyRanking = result.leagueMyWeeklyRanking;

                // The win count is stored per league type before the reward track is filled,
                // because the reward grid items read it through GetLeagueWin when they display.
                Player.instance.SetLeagueWinCnt(SharedPVPJoinData.instance.CurMatchLeagueType, result.leagueWin);

                _rewards.SetReward(result.leagueWinRewards, result.leagueWin);
                _myInfo.SetUI(result.leagueMyWeeklyRanking, result.leagueMyRanking);

                // These counts drive the cap check in OnClickStart.
                SharedPVPJoinData.instance.normalLeagueMaxCount = result.maxTodayLeagueCount;
                SharedPVPJoinData.instance.normalLeagueCurCount = result.todayLeagueCount;

                _btnStart[0].SetPrice(result.leagueStartCoin);
                _btnStart[0].SetMaxCnt(result.maxTodayLeagueCount, result.todayLeagueCount);
                _btnStart[1].SetPrice(result.leagueStartHeart);



                // The score stays 0 when the player has no weekly ranking entry.
                int nScore = 0;

                if(result.leagueMyWeeklyRanking != null)
                {
                    // 주간 점수
                    nScore = result.leagueMyWeeklyRanking.matchRanking.score;
                }


                SetUI(nScore, result.heartMatch);

                // 1대n PVP 튜토리얼
                if (TutorialManager.instance.GetCurrentPlayingTutorial() == TutorialStep.BATTLE)
                {
                    reqTutoMatch();
                }

                // Marks setup done, so later Show and Hide calls skip initInstances.
                _isInit = true;

            });
        }

        /// <summary>
        /// Builds the count text, title and icon sprite name for the current league type. NORMAL
        /// uses the normal-league counts and PREMIUM uses the premium counts.
        /// </summary>
        private void SetUI(int nScore, int nHeart)
        {
            string strTittle = string.Empty;
            string strCoinPath = string.Empty;
            string strQTitle = string.Empty;
            string strCnt = string.Empty;
            switch (SharedPVPJoinData.instance.CurMatchLeagueType)
            {
                case MatchLeagueType.NORMAL:
                    strCnt = SharedPVPJoinData.instance.normalLeagueCurCount.ToString() + "/" + SharedPVPJoinData.instance.normalLeagueMaxCount.ToString();
                    strTittle = Languages.instance.find("BATTLE_LEAGUE_TYPE_NORMAL");
                    strCoinPath = "ic_gold";
                    break;
                case MatchLeagueType.PREMIUM:
                    strCnt = SharedPVPJoinData.instance.premiumLeagueCurCount.ToString() + "/" + SharedPVPJoinData.instance.premiumLeagueMaxCount.ToString();
                    strTittle = Languages.instance.find("BATTLE_LEAGUE_TYPE_PREMIUM");
                    strCoinPath = "ic_sausages";
                    break;
            }
        }

        private void reqMatch()
        {
            SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.ONE;

            Http h = new Http();

            // Matchmaking is always sent as EASY difficulty in mode 2, with the league type as its
            // enum name.
            h["difficulty"] = "EASY";
            h["mode"] = 2;
            h["leagueType"] = SharedPVPJoinData.instance.CurMatchLeagueType.ToString();

            h.send("match/matchMaking", "get", _onLoadMatchMaking);
        }

        private void reqTutoMatch()
        {
            SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.ONE;

            Http h = new Http();

            h["mode"] = 2;
            // The tutorial match uses mode 2 and sequence 1, and it shares the matchmaking
            // response handler.
            h["seq"] = 1;

            h.send("match/tutorial", "get", _onLoadMatchMaking);
        }

        private void _onLoadMatchMaking(Response res)
        {
            // The join token is copied before the room window opens, so the room can read it from
            // SharedPVPJoinData.
            _setMatchData(res.result.matchJoinToken);
            SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.ONE;
            PreLoader.instance.hide();
            _showPvPRoomWindow();
        }

        private void _setMatchData(STMatchJoinToken matchData)
        {
            MonoConsole.log("setMatchData : " + matchData.uri.ToString());

            SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
            SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
            SharedPVPJoinData.instance.joinToken.token = matchData.token;
            SharedPVPJoinData.instance.joinToken.key = matchData.key;
            SharedPVPJoinData.instance.joinToken.host = matchData.host;
            SharedPVPJoinData.instance.joinToken.equipItems = matchData.itemSlots;
            SharedPVPJoinData.instance.joinToken.matchType = matchData.matchType;
            SharedPVPJoinData.instance.joinToken.bossCooperation = matchData.bossCooperation;
            SharedPVPJoinData.instance.joinToken.stageNum = matchData.stageNum;
        }

        private void _showPvPRoomWindow()
        {
            // Closes the open windows and sets the scene and game type, then opens the room
            // window. The cancel key cannot close the room window.
            WindowsManager.instance.hide();

            SharedIngameData.instance.scene = SCENE.LEAGUE;
            SharedIngameData.instance.gameType = COOPCHECK.COOP;

            WindowParam prm = new WindowParam();
            prm.aniType = WindowAniType.NONE;
            prm.enableCloseViaCancelKey = false;
            prm["isUseDimned"] = false;

            WindowsManager.instance.show<PVPRoomWindow>("ui/ui_roomPVPWindow", prm, false, true);
        }


        #endregion

        #region inner class

        /// <summary>
        /// Start button that keeps its price for the balance check in OnClickStart and shows price
        /// and count labels.
        /// </summary>
        private class StartBtn : ButtonForNGUI
		{
            private UILabel _txtPrice;
            private UILabel _txtCnt;

            public int Price { get; set; }

			protected override void _onAwake()
			{
                base._onAwake();
                initInstances();
            }

            private void initInstances()
            {
                _txtPrice = Finder.findChild<UILabel>(transform, "txtPrice");
                _txtCnt = Finder.findChild<UILabel>(transform, "txtCnt");
            }

            public void SetPrice(int nCnt)
            {
                Price = nCnt;
                _txtPrice.text = Price.ToString("N0");
            }
            public void SetMaxCnt(int nMax, int nCur)
            {
                // Shows current over max with N0 formatting, for example 3/5.
                _txtCnt.text = nCur.ToString("N0") + "/" + nMax.ToString("N0");
            }
        }
		#endregion
	}
}
