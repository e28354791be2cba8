/*
 * Shows one player's profile from state shared with the base window: init clears _stGameFriend
 * when a "mid" param arrives, and _display then builds a DisplayInfo from the friend object if one
 * is left, else from _strMid. For the player's own mid the friend buttons are hidden. For anyone
 * else the friend data that DisplayInfo resolved must exist before the buttons are updated.
 * _refresh pushes the DisplayInfo values into the labels and both boxes, and a like response
 * reuses it after bumping the popularity.
 */
namespace Game {
	using Api;
	using Evrera;
	using Evrera.Net;
	using UnityEngine;
	using System;

	/// <summary>
	/// Profile window of the player or a friend, opened with param["mid"] or
	/// param["gameFriend"]: the name, the profile picture box and the character box (avatar,
	/// popularity, level, name, skill and grade stars), with the friend buttons for others.
	/// </summary>
	public class UIMiniProfile_Couple : UIBaseFriendInfo {
		private ButtonForNGUI _btnClose;
		private UILabel _txtTitle;
		private UILabel _txtName;
		private UILabel _txtStage;
		private CompoCharacterBox _characterBox;
		private CompoProfileBox _profileBox;

		private DisplayInfo _info;

		protected override void _onAwake() {
			base._onAwake();

			_txtTitle = Finder.findChild<UILabel>(transform, "spWindowTitleL/Label_Title");
			_txtTitle.text = Languages.instance.find("MINIPROFILE_TITLE");
			_txtName = Finder.findChild<UILabel>(transform, "txtName");
			_txtStage = Finder.findChild<UILabel>(transform, "txtStage");
			_characterBox = Finder.findChild<CompoCharacterBox>(transform, "characterBox");
			_profileBox = Finder.findChild<CompoProfileBox>(transform, "profileBox");
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "buttons/btnClose");
			_btnClose.onMouseClick = _onClickBtn;
		}

		/// <summary>
		/// Only the close button is wired to this handler, so any other target is ignored.
		/// </summary>
		private void _onClickBtn(MouseEvent2D evt) {
			if (evt.target == _btnClose) {
				hide();
			}
		}

		public override void init() {
			base.init();

			// A "mid" param replaces what a "gameFriend" param gave.
			if (null != param && null != param["mid"]) {
				_strMid = param["mid"].ToString();
				_stGameFriend = null;
			}

			// Both boxes are reset on every init, before _display fills them.
			_characterBox.initialize();
			_profileBox.initialize();
			_display();
			_initialized = true;
		}

		private void _display() {
			// A friend object takes priority over the mid; a mid that is not the player's own is
			// looked up in UserDB inside DisplayInfo.
			_info = (null != _stGameFriend) ? new DisplayInfo(_stGameFriend) : new DisplayInfo(_strMid);

			if (_info.isMineMid()) {
				_setActiveButtons(false);
			} else {
				// Keeps the friend that DisplayInfo resolved, so the friend-button code that
				// follows reads the looked-up data.
				_stGameFriend = _info.getStGameFriend();
				// A mid missing from UserDB leaves dashes and returns before _refresh, so both
				// boxes stay as initialize left them.
				if (null == _stGameFriend) {
					MonoConsole.error("friend data cannot be null");
					_txtName.text = "-";
					_txtStage.text = "-";
					_setActiveButtons(false);
					return;
				}
				_updateFriendButtons();
			}

			_refresh();
		}

		private void _refresh() {
			_txtName.text = _info.name;
			_txtStage.text = _info.activeStage.ToString();
			_characterBox.display(_info);
			_profileBox.display(this, _info);
		}

		/// <summary>
		/// A like sent from this window adds one to the popularity shown.
		/// </summary>
		protected override void _onLoadSocialLike(Response res) {
			base._onLoadSocialLike(res);

			if (null != _info) {
				// popularity is the only DisplayInfo value with a public setter, which allows this
				// local bump.
				_info.popularity += 1;
				_refresh();
			}
		}

		/// <summary>
		/// What the window shows of one player. The player's own values come from Player and
		/// CharacterInspector, a friend's from STGameFriend; without friend data the fields keep
		/// their defaults.
		/// </summary>
		public class DisplayInfo {
			private readonly string _mid;
			private readonly STGameFriend _stGameFriend;

			public DisplayInfo(string mid) {
				_mid = mid;

				// isMineMid reads Player.instance.m, which must be set before either constructor
				// path runs.
				if (isMineMid()) {
					var myActive = CharacterInspector.instance.findOwnCharacter(Player.instance.m.activeCharacter.ToString());
					name = Player.instance.m.displayName;
					activeStage = Player.instance.m.activeStage;
					url = Player.instance.pictureUrl;
					_initCharacter(myActive);
				} else {
					_stGameFriend = UserDB.instance.findGameFriend(_mid);
					if (null == _stGameFriend) {
						return;
					}
					_initGameFriend();
				}
			}

			public DisplayInfo(STGameFriend gameFriend) {
				_stGameFriend = gameFriend;
				if (null == _stGameFriend) {
					return;
				}

				// _mid is set only for a non-null friend; a null friend leaves it null, and
				// isMineMid then compares the player's mid with null.
				_mid = gameFriend.mid;
				_initGameFriend();
			}

			public string name { get; private set; }
			public int activeStage { get; private set; }
			public string url { get; private set; }
			public int popularity { get; set; }
			public int level { get; private set; }
			public string charName { get; private set; }
			public string skillInfo { get; private set; }
			public int charGrade { get; private set; }

			public string mid {
				get { return _mid; }
			}

			private void _initGameFriend() {
				name = _stGameFriend.displayName;
				activeStage = _stGameFriend.activeStage;
				url = _stGameFriend.pictureUrl;
				popularity = _stGameFriend.popularity;
				_initCharacter(_stGameFriend.userCharacter);
			}

			/// <summary>
			/// The skill text is a format string whose {0} takes the first skill's levelFactor.
			/// </summary>
			private void _initCharacter(STUserCharacter userCharacter) {
				if (null == userCharacter) {
					// Without a character, level and charGrade keep their default 0.
					charName = "-";
					skillInfo = string.Empty;
					return;
				}

				string code = userCharacter.character.ToString();
				level = userCharacter.level;

				var find = CharacterInspector.instance.findCharacter(code);
				charName = (null == find) ? "-" : find.name;

				var meta = CharacterInspector.instance.findCharacterMeta(code);
				// A character without meta data shows grade 0.
				charGrade = (null == meta) ? 0 : meta.grade;

				var findSkill = CharacterInspector.instance.findSkill(code);
				var skillData = (null == findSkill) ? null : CharacterInspector.instance.findSkillData(findSkill.code);
				// Needs the skill data, the meta and at least one meta skill; for example, a desc
				// of "Power +{0}%" with levelFactor 5 gives "Power +5%".
				if (null != skillData && null != meta && null != meta.skills && 0 < meta.skills.Length) {
					skillInfo = string.Format(skillData.desc, meta.skills[0].levelFactor);
				} else {
					skillInfo = string.Empty;
				}
			}

			/// <summary>
			/// For the player's own mid, the active character is looked up again on each call
			/// instead of being stored.
			/// </summary>
			public EnumCharacter getCharacter() {
				if (isMineMid()) {
					var myActive = CharacterInspector.instance.findOwnCharacter(Player.instance.m.activeCharacter.ToString());
					return (null == myActive) ? EnumCharacter.NONE : myActive.character;
				}

				if (null == _stGameFriend || null == _stGameFriend.userCharacter) {
					return EnumCharacter.NONE;
				}
				return _stGameFriend.userCharacter.character;
			}

			public bool isMineMid() {
				return Player.instance.m.mid == _mid;
			}

			public STGameFriend getStGameFriend() {
				return _stGameFriend;
			}
		}
	}
}
