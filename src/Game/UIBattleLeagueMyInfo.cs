/*
 * Shows the player's own league standing. On awake it finds its widgets and two MyScore rows,
 * wires _btnQ to open the battle reward window, and sets the name when a profile exists. SetUI
 * fills the weekly and league score rows, starts a coroutine that downloads the profile picture,
 * and sets the frame and grade badge sprites from the player's league grade.
 */
using System.Collections;
using UnityEngine;
using Evrera;
using Evrera.Net;

namespace Game
{
	public class UIBattleLeagueMyInfo : MonoObject
	{
        private ButtonForNGUI _btnQ;
        private UISprite _spProfile;
        private UITexture _texProfile;
        private UILabel _txtName;
        private UISprite _spGrade;
        private UILabel _txtRank;

        private MyScore _weekly;
        private MyScore _league;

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
            _btnQ = Finder.findChild<ButtonForNGUI>(transform, "btnQ");

            _btnQ.onMouseClick = delegate (MouseEvent2D evt )
            {
                showRewardPop();
            };

            _spProfile = Finder.findChild<UISprite>(transform, "spProfile");
			_texProfile = Finder.findChild<UITexture>(transform, "spProfile/texProfile");
            _txtName = Finder.findChild<UILabel>(transform, "txtName");
            _spGrade = Finder.findChild<UISprite>(transform, "league/spIcon");
			_txtRank = Finder.findChild<UILabel>(transform, "txtRank");

			_weekly = Finder.findChild<MyScore>(transform, "weekly");
			_league = Finder.findChild<MyScore>(transform, "league");

			// The name label is filled only when a profile is present.
			if (null != Player.instance.profile)
				_txtName.text = Player.instance.profile.name;
		}

		public void SetUI(Api.STUserMatch weekInfo, Api.STMatchRanking leagueInfo)
		{
			// With no weekly entry the row shows score 0 and rank 0, and MyScore turns rank 0 into
			// the out-of-ranking text.
			if (weekInfo != null)
				_weekly.SetUI(Languages.instance.find("BATTLE_WEEKLY_POINT"), weekInfo.matchRanking.score, weekInfo.matchRanking.ranking);
			else
				_weekly.SetUI(Languages.instance.find("BATTLE_WEEKLY_POINT"), 0, 0);
			_league.SetUI(Languages.instance.find("BATTLE_LEAGUE_POINT"), leagueInfo.score, leagueInfo.ranking);

			// The picture URL is unescaped first. An empty or null result skips the download.
			var url = UnityEngine.WWW.UnEscapeURL(Player.instance.pictureUrl);
			MonoConsole.log(url);
			if (!string.IsNullOrEmpty(url))
				StartCoroutine(loadTexture(url, (Texture2D)_texProfile.mainTexture));

			if (_spProfile != null)
				_spProfile.spriteName = ProductInspector.instance.GetProfileFrame(Player.instance.m.leagueGrade);

			if (_spGrade != null)
				_spGrade.spriteName = ProductInspector.instance.GetLeagueGradeBadge(Player.instance.m.leagueGrade);
		}

		public IEnumerator loadTexture(string strUrl, Texture2D tex)
		{
			// Spaces are removed from the URL before the request.
			strUrl = strUrl.Replace(" ", string.Empty);

			var www = new WWW(strUrl);

			// The coroutine waits here until the download finishes, then puts the downloaded
			// texture on the profile widget.
			yield return www;

			if (www.isDone)
			{
				_texProfile.mainTexture = www.texture;
			}
		}

		private void showRewardPop()
		{
			reqLeagueRewardView();
		}

		private void reqLeagueRewardView()
		{
			WindowParam prm = new WindowParam();
			WindowsManager.instance.show<UIBattleReward>("ui/ui_battlereward", prm, false, true);
		}

        #endregion

        #region inner class

        /// <summary>
        /// One score row: a title, a score formatted with N0, and a rank text.
        /// </summary>
        private class MyScore : MonoObject
		{
			private UILabel _txtRank;
			private UILabel _txtTitle;
			private UILabel _txtScore;


			protected override void _onAwake()
			{
				base._onAwake();
				_txtRank = Finder.findChild<UILabel>(transform, "txtRank");
				_txtTitle = Finder.findChild<UILabel>(transform, "txtTitle");
				_txtScore = Finder.findChild<UILabel>(transform, "txtScore");
			}

			public void SetUI(string strTitle, int nScore, int nRank)
			{
				_txtTitle.text = strTitle;
                _txtScore.text = nScore.ToString("N0");

                // Rank 0 means unranked and shows the rank-out text.
                if (nRank == 0)
                {
                    if(_txtRank != null)
                    {
                        _txtRank.text = Languages.instance.find("COMPETITION_RESULT_RANK_OUT");
                    }
                        
                }
                else
                {
                    // The key suffix is rank mod 100: 101 gives RANK1, 103 gives RANK3, 112 gives
                    // RANK4, and 200 gives remainder 0, which looks up RANK0.
                    if (nRank % 100 < 4)
                    {
                        int nTemp = nRank % 100;
                        _txtRank.text = string.Format(Languages.instance.find("COMPETITION_RESULT_RANK" + nTemp.ToString()), nRank);
                    }
                    else
                    {
                        _txtRank.text = string.Format(Languages.instance.find("COMPETITION_RESULT_RANK4"), nRank);
                    }
                }
               
                
            }
        }
		#endregion

	}
}
