/*
 * Shows a stage's mini ranking as a horizontal endless scroll list with two tabs, global and
 * Facebook friends. init stores the stage status, which every later tab refresh reads, so it must
 * run before a tab is clicked. Each refresh packs up to four rows into fixed slots and puts the
 * player's own ranking in the last slot. GridItem renders each row. A Facebook login button links
 * the account through chained callbacks: login, friend list fetch and a post to the social
 * endpoint. The chain ends in a reward popup or a message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using Api;
using Facebook.Unity;

namespace Game
{
    public class UIStageRank : EndlessScrollView2
    {
		/// <summary>
		/// Values follow tab index order: 0 is GLOBAL and 1 is FACE_BOOK, matching the cast in
		/// _onClickTab.
		/// </summary>
		enum TabState
		{
			GLOBAL,
			FACE_BOOK,
		}
	
		Tabs _tabs;
		TabState _tabState;
		ButtonForNGUI _btnFB;
		GameObject _grid;
		/// <summary>
		/// Facebook user id from the last successful login. It is posted together with the friend
		/// list.
		/// </summary>
		string _strFBID = string.Empty;

		STStageStatus _stageStatus;
		private static int MAX_MINIRANKING_DISPLAY = 4;

		#region BASE
		/// <summary>
		/// Sets up two tabs, Facebook init and the login button, and hides the grid's itemOrigin
		/// template row. It lays cells out horizontally with 45 padding and 170 spacing and makes
		/// GridItem the row type.
		/// </summary>
		protected override void _onAwake()
        {
            base._onAwake();
		
			_tabState = TabState.GLOBAL;

			_tabs = new Tabs();
			_tabs.InitTab(transform, "tab_", 2, _onClickTab);

			FBManager.Instance.Init (delegate() {
				MonoConsole.log ("FBInit");
			});

			_btnFB = Finder.findChild<ButtonForNGUI> (transform, "fbbtn");
			_btnFB.onMouseClick += delegate(MouseEvent2D evt) {
				_onFBLogin();
			};

			_grid = Finder.findChild(transform,"grid").gameObject;
			itemOrigin = Finder.findChild(transform, "grid"+"/itemOrigin");
			itemOrigin.gameObject.SetActive (false);

			this.padding = 45f;
			this.cellSpaceX = 170f;
			this.scrollType = EnumScrollType.HORIZONTAL;

			// Label shown when there are no rows. It starts hidden and carries the no-one text.
			empty = Finder.findChild (transform, "empty").gameObject;
			if (empty != null) {
				UILabel uiEmpty = empty.GetComponent<UILabel>();
				if (uiEmpty != null) {
					uiEmpty.text = Languages.instance.find("MINIRANK_NOBODY");
				}
			
			}
			empty.SetActive (false);

			itemType = typeof(GridItem);
        }

        #endregion

        /// <summary>
        /// resetUI runs first, so the button, grid and empty label match the new tab before the
        /// rows are rebuilt.
        /// </summary>
        public void _onClickTab(int index)
        {
            _tabState = (TabState)index;
			resetUI ();
			UpdateTab ();
		}


		/// <summary>
		/// The global tab lists top3Rankings. The Facebook tab lists friendRankings only when the
		/// player has a Facebook id; otherwise it passes null, and no rows are set.
		/// </summary>
		void UpdateTab()
		{
			if(_tabState == TabState.GLOBAL)
			{
				UpdateGridItem(_stageStatus.top3Rankings);
			}
			else if(_tabState == TabState.FACE_BOOK)
			{
				//로그인 상태 확인 
				if(string.IsNullOrEmpty(Player.instance.m.facebookId))
				{
					UpdateGridItem(null);
				}
				else{
					UpdateGridItem(_stageStatus.friendRankings);
				}
			}
		}

		/// <summary>
		/// First step of the link chain: login, then _onLoginResult, then _onGetFBFriends, then
		/// _onCompleteConnectFB.
		/// </summary>
		void _onFBLogin() {
			FBManager.Instance.LoginFB (_onLoginResult);
		}

		/// <summary>
		/// A non-empty error is logged and stops the chain. On success the token's user id is also
		/// stored on the player, so later refreshes treat the Facebook tab as linked.
		/// </summary>
		void _onLoginResult(ILoginResult res) {
			if (!string.IsNullOrEmpty (res.Error)) {
				MonoConsole.log ("facebook login err : " + res.Error);
				return;
			}

			_strFBID = res.AccessToken.UserId;
			Player.instance.m.facebookId = _strFBID;

			FBManager.Instance.GetMyFriendList (_onGetFBFriends);
		}

		/// <summary>
		/// Posts the player's Facebook id together with the picture url and friend ids taken from
		/// the friend list model.
		/// </summary>
		void _onGetFBFriends(BaseModel m) {
			Http http = new Http ();
			http ["facebookId"] = _strFBID;
			http ["facebookPicUrl"] = m ["picUrl"];
			http ["facebookFriendIds"] = m ["friend"];
			http.send ("social/facebook/put", "post", _onCompleteConnectFB);
		}

		/// <summary>
		/// Only a 200 SUCCESS reply hides the login button. A reward list then opens the reward
		/// popup, and a null list shows the FACEBOOK_ALREADY message. Any other reply changes
		/// nothing.
		/// </summary>
		void _onCompleteConnectFB(Response res) {
			if (res.code == 200 && res.msg == "SUCCESS") {
				if (_btnFB != null) {
					_btnFB.gameObject.SetActive (false);
				}

				if (res.result.facebookLinkRewards != null) {
					WindowParam param = new WindowParam ();
					param ["msg"] = Languages.instance.find("FB_LOGIN_REWARD");
					param ["item"] = res.result.facebookLinkRewards;
					WindowsManager.instance.dialogue<UIFBRewadPop> ("ui/ui_fbRewadPopup", param,true);
				} else {
					WindowsManager.instance.ShowMsgDialog (Languages.instance.find("FACEBOOK_ALREADY"),null, WindowAniType.POP);
				}
			}
		}


		/// <summary>
		/// The login button and the grid are never shown together. On the Facebook tab without a
		/// linked id, the button shows, the grid hides and the empty label is blanked. In every
		/// other case the button hides, the grid shows and the no-one text is restored.
		/// </summary>
		void resetUI()
		{
			if(_tabState == TabState.FACE_BOOK && string.IsNullOrEmpty(Player.instance.m.facebookId))
			{
				if (_btnFB != null) {
					_btnFB.gameObject.SetActive(true);
				}
				if(_grid != null)
				{
					_grid.gameObject.SetActive(false);
				}
				if(empty != null)
				{
					UILabel uiEmpty = empty.GetComponent<UILabel>();
					if (uiEmpty != null) {
						uiEmpty.text = string.Empty;
					}
				}
			}else{
				if (_btnFB != null) {
					_btnFB.gameObject.SetActive(false);
				}
				if(_grid != null)
				{
					_grid.gameObject.SetActive(true);
				}

				if(empty != null)
				{
					UILabel uiEmpty = empty.GetComponent<UILabel>();
					if (uiEmpty != null) {
						uiEmpty.text = Languages.instance.find("MINIRANK_NOBODY");
					}
				}
			}
		
		}

		/// <summary>
		/// Stores the status that every later refresh reads, then shows the global top rankings.
		/// </summary>
		public void init(STStageStatus stageStatus) {
			_stageStatus = stageStatus;

			resetUI ();
			UpdateGridItem(_stageStatus.top3Rankings);
		}

		/// <summary>
		/// A null arr means no friends: models are set to null and display is not called. Otherwise
		/// four placeholder models are filled from arr in order, entries past four are dropped, and
		/// slot 3 is replaced by myRanking when present. For example, two entries plus myRanking
		/// give [a0, a1, placeholder, mine], and five entries plus myRanking give [a0, a1, a2,
		/// mine].
		/// </summary>
		private void UpdateGridItem(BaseModel[] arr) {
			reset ();
			if (arr == null) { // [친구] 아무도 없다
				setModels (arr);
				return;
			}

			List<BaseModel> l = new List<BaseModel> ();
			BaseModel modelMyRanking = null;
			for (int i = 0; i < 4; ++i) {
				l.Add (new BaseModel ());
			}	
			modelMyRanking = _stageStatus.myRanking;

			for (int i = 0; i < arr.Length; ++i) {
				if (i < l.Count)
					l [i] = arr [i];
			}

			if (modelMyRanking != null)
				l [3] = modelMyRanking;

			// An empty arr is passed through as it is, so neither the placeholders nor myRanking
			// are shown.
			if (arr.Length <= 0) { // [전체] 아무도 없다
				setModels (arr);
			} else {
				setModels (l.ToArray());
			}

			display (0);
		}
		

		/// <summary>
		/// Renders one ranking row. Index 0 of the three style arrays is the own-row look for slot
		/// 3, and index 1 is used for every other row.
		/// </summary>
		private class GridItem : GridItemBase2 {

			private string[] _BgName = new string[]{"box_round_01", "box_round_02"};
			private Color[] _NameColor = new Color[] { new Color (81f/255f, 37f/255f, 34f/255f), new Color (1f, 1f, 1f)};
			private Color[] _ScoreColor = new Color[] { new Color (81f/255f, 37f/255f, 34f/255f), new Color (248f/255f, 191f/255f, 67f/255f)};

			private UITexture _texture;
			private UISprite _spRank;
			private UILabel _txtName;
			private UILabel _txtRank;
			private UILabel _txtScore;
			private STRanking _stRanking;
			private UISprite _spBG;
			private Transform _nobody;
			private UISprite _profile;
	
			protected override void _onAwake()
			{
				base._onAwake ();
				_profile = Finder.findChild<UISprite>(base.transform, "profile");
				_texture = Finder.findChild<UITexture>(base.transform, "profile/texture");
				_spRank = Finder.findChild<UISprite>(base.transform, "spRank");
				_txtName = Finder.findChild<UILabel>(base.transform, "txtName");
				_txtRank = Finder.findChild<UILabel> (base.transform, "txtRank");
				_txtScore = Finder.findChild<UILabel>(base.transform, "txtScore");
				_spBG = Finder.findChild<UISprite> (base.transform, "bg");
				_nobody = Finder.findChild (base.transform, "nobody");
				if (null != _nobody) {
					_nobody.gameObject.SetActive (false);		
				}
			}

			protected override void _onSetModel()
			{
				// A model that is not an STRanking leaves _stRanking null, and display then shows
				// the nobody state.
				_stRanking = param as STRanking;
			}

			public void onSetModel() {
				_onSetModel ();
			}

			/// <summary>
			/// Strips spaces from the url, waits for the download, then puts the downloaded texture
			/// on the profile picture.
			/// </summary>
			public IEnumerator loadTexture(string strUrl, Texture2D tex) {
				strUrl = strUrl.Replace (" ", string.Empty);
				WWW www = new WWW(strUrl);
				yield return www;
				if (www.isDone)
				{
					_texture.mainTexture = www.texture;
				}
			}

			public override void display()
			{
				// Nobody state: shows the nobody marker, clears the texts, and hides the picture,
				// frame and rank sprite.
				if (_stRanking == null) {
					if (null != _nobody) {
						_nobody.gameObject.SetActive (true);
					}
					if (_txtRank != null) {
						_txtRank.text = string.Empty;
					}
					if (_txtName != null)
						_txtName.text = string.Empty;
                    
					if (_txtScore != null)
						_txtScore.text = string.Empty;

					if (_texture != null) {
						_texture.gameObject.SetActive (false);
					}

					if (_profile != null) {
						_profile.gameObject.SetActive (false);
					}

					if (_spRank != null) {
						_spRank.gameObject.SetActive (false);
					}
					return;
				}

				this.gameObject.SetActive(true);
				if (null != _nobody) {
					_nobody.gameObject.SetActive (false);
				}
				if (_texture != null) {
					_texture.gameObject.SetActive (true);
				}
				if (_profile != null) {
					_profile.gameObject.SetActive (true);
				}
				if (_spRank != null) {
					_spRank.gameObject.SetActive (true);
				}

				// A profile picture is loaded only for rows with a Facebook id that yields a
				// non-empty picture url.
				if (!string.IsNullOrEmpty (_stRanking.gameFriend.facebookId)) {
					string strFBURL = FBManager.Instance.GetPictureURL (_stRanking.gameFriend.facebookId);
					if (!string.IsNullOrEmpty (strFBURL) && _texture != null) {
						StartCoroutine (loadTexture (strFBURL, (Texture2D)_texture.mainTexture));
					}

				}

				if (_spRank != null) {
					_spRank.spriteName = "ic_rank_" + _stRanking.rank;
				}

				if (_txtName != null) {
					_txtName.text = GlobalUtils.shortDisplayName (_stRanking.gameFriend.displayName, 5);
				}

				if (_txtScore != null) {
					_txtScore.text = GlobalUtils.numberWithCommas(_stRanking.score);
				}
				if (_txtRank != null) {
					_txtRank.gameObject.SetActive (true);
					// Ranks 1 to 3 show only the ic_rank_ sprite with empty text. Higher ranks
					// also print the number; for example, rank 7 gives text 7 and sprite
					// ic_rank_7.
					if (3 < _stRanking.rank) {
						_txtRank.text = _stRanking.rank.ToString ();
					} else {
						_txtRank.text = string.Empty;
					}
				}

				// Is my ranking?
				if (modelIndex == 3 && _spRank != null) {
					_spRank.gameObject.SetActive(false);
				}

				if (_stRanking.gameFriend.mid == Player.instance.m.mid) {//나자신
				
					if(_spBG != null)
					{
						_spBG.spriteName = "box_round_01";
					}
				
					if(_txtName != null)
					{
						_txtName.color = new Color(57f/255f, 32f/255f, 0);
					}
					if(_txtScore != null)
					{
						_txtScore.color = new Color(57f/255f, 32f/255f, 0);
					}

				}
				if (_profile != null) {
					_profile.spriteName = "profile_frame_grade_" + _stRanking.clearGrade;
				}


				// The index is 0 only when this row's mid is the player's and the row sits in slot
				// 3. Index 0 picks box_round_01 with dark name and score colours; index 1 picks
				// box_round_02 with a white name and a yellow score. These assignments run after
				// the own-row block above, so they decide the final look.
				int index = (((_stRanking.mid == Player.instance.m.mid) && modelIndex == 3)) ? 0 : 1;
				if (_txtName != null) {
					_txtName.color = _NameColor [index];
				}

				if(_spBG != null)
				{
					_spBG.spriteName = _BgName [index];
				}

				if(_txtScore != null)
				{
					_txtScore.color = _ScoreColor [index];
				}
			}
	
		}
    }
}
