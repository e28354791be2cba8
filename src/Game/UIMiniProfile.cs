/*
 * Shows a mini profile popup for the local player or a game friend. Awake finds the labels, close
 * button, picture and Spine object, and hides the score. init runs _display, which reads mid and
 * isVisibleScore from param and builds a DisplayInfo. For the local player's mid, DisplayInfo
 * reads Player and requests the profile from the server, which refreshes the VS text through
 * onLoadProfile. For a friend, it uses a given or looked-up STGameFriend. The window then fills
 * its labels, buttons, avatar and picture from it.
 */
namespace Game {
	using DG.Tweening;
	using Api;
	using ProtoBuf;
	using Evrera;
	using Evrera.Net;
	using UnityEngine;
	using System;

	public class UIMiniProfile : UIBaseFriendInfo {
		private ButtonForNGUI _btnClose;
		private UILabel _txtTitle;

		private UILabel _txtName;
		private GameObject _objScore;
		private UILabel _txtScore;
		private UILabel _txtVS;
		private UILabel _txtStar;
		private UILabel _txtStage;
		private UILabel _txtLevel;
		private UILabel _txtSkill;
		private UILabel _txtCharacterName;
		private UITexture _picProfile;
		private GameObject _pictureStarObj;
		private GameObject _spine;


		protected override void _onAwake() {
			base._onAwake();
			_txtTitle = Finder.findChild<UILabel>(transform, "spWindowTitleL/Label_Title");
			// If the title label is missing at the first path, the nested spBg path is tried, so
			// either layout works.
			if (_txtTitle == null) {
				_txtTitle = Finder.findChild<UILabel>(transform, "spWindowTitleL/spBg/Label_Title");
			}

			_txtTitle.text = Languages.instance.find("MINIPROFILE_TITLE");
			_txtName = Finder.findChild<UILabel>(transform, "txtName");
			_objScore = Finder.findChild(transform, "score").gameObject;
			_txtScore = Finder.findChild<UILabel>(transform, "score/txtScore");
			_txtVS = Finder.findChild<UILabel>(transform, "txtVS");
			_txtStar = Finder.findChild<UILabel>(transform, "txtStar");
			_txtStage = Finder.findChild<UILabel>(transform, "txtStage");
			_txtLevel = Finder.findChild<UILabel>(transform, "txtLevel");
			_txtSkill = Finder.findChild<UILabel>(transform, "txtSkill");
			_txtCharacterName = Finder.findChild<UILabel>(transform, "txtCharacterName");
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "buttons/btnClose");
			_picProfile = Finder.findChild<UITexture>(transform, "picProfile");
			_pictureStarObj = Finder.findChild(transform, "picture/star").gameObject;
			_spine = Finder.findChild(transform, "spine").gameObject;
			_btnClose.onMouseClick = _onClickBtn;

			_objScore.SetActive(false);
		}

		private void _onClickBtn(MouseEvent2D evt) {
			if (evt.target == _btnClose) {
				hide();
			}
		}

		public override void init() {
			base.init();
			_display();
			_initialized = true;
		}

		private void _display() {

			// When param has no mid, _strMid keeps its earlier value.
			if (param["mid"] != null) {
				_strMid = param["mid"].ToString();
			}

			// The avatar draws one above the panel's sorting order, so it appears over the panel.
			_spine.GetComponent<MeshRenderer>().sortingOrder = GetComponent<UIPanel>().sortingOrder + 1;
			_checkVisibleScore();

			var data = _createDisplayInfo();

			// For the local player the friend buttons are hidden, and the VS label is updated
			// later from the server reply.
			if (data.isMineMid()) {
				_setActiveButtons(false);
				data.onLoadProfile = _onLoadProfile;
			} else {
				_stGameFriend = data.getStGameFriend();
				// A friend missing from UserDB gets dash labels and hidden buttons, and the
				// remaining updates are skipped.
				if (_stGameFriend == null) {
					MonoConsole.error("friend data cannot be null");
					_settingIfNotData();
					return;
				}
			}

			_updateTxt(data);
			_updateBtn(data);
			_updateSpine(data);
			_updateProfile(data);
			_updateCharacterGrade(data);
		}

		private DisplayInfo _createDisplayInfo() {
			// A friend object already held by the window wins over the mid, so no UserDB lookup
			// happens.
			if (_stGameFriend != null) {
				return new DisplayInfo(_stGameFriend);
			}

			return new DisplayInfo(_strMid);
		}

		private void _onLoadProfile(DisplayInfo display, STGameFriend gameFriend) {
			_txtVS.text = display.getTxtVS();
		}

		private void _checkVisibleScore() {
			// A missing flag keeps the score hidden. Otherwise the value is converted, e.g. "true"
			// or 1 shows it.
			if (param["isVisibleScore"] == null) {
				_objScore.SetActive(false);
				return;
			}
			_objScore.SetActive(Convert.ToBoolean(param["isVisibleScore"]));
		}

		private void _updateTxt(DisplayInfo display) {
			_txtName.text = display.name;
			_txtScore.text = display.score.ToString();
			_txtVS.text = display.getTxtVS();
			_txtStage.text = display.activeStage.ToString();
			_txtStar.text = display.star.ToString();
			_txtLevel.text = "Lv." + display.level.ToString();
			_txtCharacterName.text = display.charName;
			_txtSkill.text = display.skillName;
		}

		private void _updateBtn(DisplayInfo display) {
			// _display already hid the buttons for the local player.
			if (display.isMineMid()) {
				return;
			}

			_updateFriendButtons();
		}

		private void _updateSpine(DisplayInfo display) {
			Character.AvatarSystem.instance.change(_spine, display.getCharacter().ToString(), false);
			// Plays idle once, without looping.
			Character.AvatarSystem.instance.play(_spine, "idle", false, 1f);
		}

		private void _updateProfile(DisplayInfo display) {
			ProfileLoaderManager.instance.load(display.mid, display.getPictureUrl(), _picProfile);
		}

		private void _updateCharacterGrade(DisplayInfo display) {
			var characterGrade = display.getCharacterGrade();
		}

		private void _settingIfNotData() {
			_txtName.text = "-";
			_txtScore.text = "-";
			_txtStage.text = "-";
			_txtStar.text = "-";
			_txtLevel.text = "-";
			_setActiveButtons(false);
		}

		private class DisplayInfo {
			private readonly string _mid;
			private readonly STGameFriend _stGameFriend;

			public DisplayInfo(string mid) {
				_mid = mid;

				// Local player values come from Player and the active character. win and lose stay
				// 0, and VS shows a dash until the reply arrives.
				if (isMineMid()) {
					var myActive = CharacterInspector.instance.findOwnCharacter(Player.instance.m.activeCharacter.ToString());
					var find = CharacterInspector.instance.findCharacter(myActive.character);
					name = Player.instance.m.displayName;
					score = Player.instance.matchRankingScore;
					win = 0;
					lose = 0;
					strVS = "-";
					activeStage = Player.instance.m.activeStage;
					star = Player.instance.m.star;
					level = myActive.level;
					charName = find.name;
					skillName = _getSkillName(myActive);
					// onLoadProfile is assigned after construction, so it is called only if the
					// reply comes after _display sets it.
					_reqMyProfile();
				} else {
					_stGameFriend = UserDB.instance.findGameFriend(_mid);
					// For an unknown friend all values keep their defaults, and getStGameFriend
					// returns null.
					if (_stGameFriend == null) {
						return;
					}

					_initGameFriend();
				}
			}

			public DisplayInfo(STGameFriend gameFriend) {
				_stGameFriend = gameFriend;
				// A null friend also leaves mid null.
				if (_stGameFriend == null) {
					return;
				}

				_mid = gameFriend.mid;
				_initGameFriend();
			}

			public string name { get; private set; }
			public int score { get; private set; }
			public int activeStage { get; private set; }
			public int star { get; private set; }
			public int level { get; private set; }
			public string charName { get; private set; }
			public string skillName { get; private set; }
			public int win { get; set; }
			public int lose { get; set; }
			public string strVS { get; set; }

			public string mid {
				get { return _mid; }
			}

			private void _initGameFriend() {
				name = _stGameFriend.displayName;
				score = _stGameFriend.score;
				win = 0;
				lose = 0;
				strVS = _getTxtVS(win, lose);
				activeStage = _stGameFriend.activeStage;
				star = _stGameFriend.star;
				level = _stGameFriend.userCharacter.level;
				var find = CharacterInspector.instance.findCharacter(_stGameFriend.userCharacter.character.ToString());
				// A character missing from CharacterInspector shows a dash as its name.
				charName = find == null ? "-" : find.name;
				skillName = _getSkillName(_stGameFriend.userCharacter);
			}

			public EnumCharacter getCharacter() {
				if (isMineMid()) {
					var myActive = CharacterInspector.instance.findOwnCharacter(Player.instance.m.activeCharacter.ToString());
					return myActive.character;
				}

				// Without friend or character data this returns NONE, just as the grade falls back
				// to 0 and the picture URL to an empty string.
				if (_stGameFriend == null || _stGameFriend.userCharacter == null) {
					return EnumCharacter.NONE;
				}
				return _stGameFriend.userCharacter.character;
			}

			public int getCharacterGrade() {
				if (isMineMid()) {
					return CharacterInspector.instance.findCharacterMeta(Player.instance.m.activeCharacter.ToString()).grade;
				}

				if (_stGameFriend == null || _stGameFriend.userCharacter == null) {
					return 0;
				}

				return CharacterInspector.instance.findCharacterMeta(_stGameFriend.userCharacter.character.ToString()).grade;
			}

			public bool isMineMid() {
				// A null _mid matches only when the player's mid is null too.
				return Player.instance.m.mid == _mid;
			}

			public STGameFriend getStGameFriend() {
				return _stGameFriend;
			}

			/// <summary>
			/// The window sets this for the local player only, and it is called once a reply
			/// carries a profile.
			/// </summary>
			public System.Action<DisplayInfo, STGameFriend> onLoadProfile;

			public string getPictureUrl() {
				if (isMineMid()) {
					return Player.instance.pictureUrl;
				}

				if (_stGameFriend == null) {
					return string.Empty;
				}
				return _stGameFriend.pictureUrl;
			}

			private string _getSkillName(STUserCharacter activeCharacter) {
				var findSkill = CharacterInspector.instance.findSkill(activeCharacter.character.ToString());
				var find = CharacterInspector.instance.findSkillData(findSkill.code);
				var character = CharacterInspector.instance.findCharacterMeta(activeCharacter.character.ToString());
				// The skill description is a format string whose first placeholder takes the first
				// skill's levelFactor.
				return string.Format(find.desc, character.skills[0].levelFactor);
			}

			private void _reqMyProfile() {
				Http http = new Http();
				http["mid"] = Player.instance.m.mid;
				http.send("social/profile", "get", _onLoadMyProfile);
			}

			private void _onLoadMyProfile(Response res) {
				var gameFriend = res.result.gameFriendProfile;
				// A reply without a profile resets VS to a dash and skips the callback.
				if (gameFriend == null) {
					strVS = "-";
					return;
				}

				// win and lose are still 0 here, so VS becomes 0승0패.
				strVS = _getTxtVS(win, lose);
				if (onLoadProfile != null) {
					onLoadProfile(this, res.result.gameFriendProfile);
				}
			}

			/// <summary>
			/// Joins the counts with fixed suffixes, e.g. win 3 and lose 1 give 3승1패.
			/// </summary>
			private string _getTxtVS(int win, int lose) {
				return win + "승" + lose + "패";
			}

			public string getTxtVS() {
				return strVS;
			}
		}
	}
}
