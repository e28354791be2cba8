/*
 * Shows a stage-rally rank result with the player's and the overtaken user's characters, driven by
 * the TweenPosition components on each character rather than by a coroutine. init hides the rank
 * container, poses both characters, writes the player's rank and plays a sound. When the other
 * character's tween finishes, its callback reveals the container and the player's info panel,
 * stops the player's tweens and plays a car sound. Both buttons only hide the window. _onDestroy
 * kills DOTween tweens on the two character transforms.
 */
using Evrera;
using Api;
using Character;
using UnityEngine;
using DG.Tweening;

namespace Game
{
	public class UIRankUpStageRally : MonoWindow
	{
		private GameUser _user_0;   	// 나.
		private GameUser _user_1;   	// 상대.
		private STRanking _ranking_0;  	// 나의 랭킹 정보.
		private STRanking _ranking_1;   // 이전 랭킹 정보.
		private TweenPosition _userMyTween;
		private TweenPosition _userOtherTween;

		private TweenPosition _userMyTween2;

		private Transform _transContainer;

		private UILabel _txtRank;
		private ButtonForNGUI _btnNotify;
		private ButtonForNGUI _btnClose;

		public UIRankUpStageRally() {
		}

		protected override void _onAwake() {
			base._onAwake();

			_transContainer = Finder.findChild<Transform>(transform, "container_0");
			_user_0 = Finder.findChild<GameUser>(transform, "char_My");
			_user_1 = Finder.findChild<GameUser>(transform, "char_Other");

			// The TweenPosition components must sit on the char_My and char_Other objects
			// themselves, since their onFinished events drive the reveal.
			_userMyTween = _user_0.GetComponent<TweenPosition>();
			_userOtherTween = _user_1.GetComponent<TweenPosition>();

			_userMyTween2 = Finder.findChild<TweenPosition>(transform, "char_My/char");  // 캐릭터

			// Both callbacks are added with NGUI's one-shot flag set, so each is removed after its
			// first call.
			EventDelegate.Add(_userMyTween.onFinished, onCompleteAnimateCharMy, true);
			EventDelegate.Add(_userOtherTween.onFinished, onCompleteAnimateCharOther, true);

			_txtRank = Finder.findChild<UILabel>(transform, "container_0/txtRank");
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "container_0/btnClose");
			_btnNotify = Finder.findChild<ButtonForNGUI>(transform, "container_0/btnNotify");

			_btnClose.onMouseClick = _btnNotify.onMouseClick = _onClickBtn;
		}

		public override void init() {
			base.init();

			// Rank text and buttons stay hidden until onCompleteAnimateCharOther runs.
			_transContainer.gameObject.SetActive(false);
			// 나 , 상대.
			_ranking_0 = param["mine"] as STRanking;
			_ranking_1 = param["other"] as STRanking;

			// Index 0 marks the player's character, which is sorted above the other one and starts
			// with its info panel hidden. Index 1 is the other user.
			_user_0.display(_ranking_0, "win", 0);
			_user_1.display(_ranking_1, "fail", 1);

			_txtRank.text = string.Empty;

			_displayRankingData(_ranking_0);

			_initialized = true;

			// 돈 소리
			SoundManager.instance.playSE("bgm_lastbonus_Back", _soundVol: 1f);
		}

		// 나의 캐릭터 탔을때.
		public void onCompleteAnimateCharMy() {
			Debug.Log("onCompleteAnimateCharMy");
		}

		// 상대의 캐릭터 탔을때.
		public void onCompleteAnimateCharOther() {
			// Reveals the rank container together with the player's info panel, which display hid
			// for index 0.
			_transContainer.gameObject.SetActive(true);

			_user_0.showUpsidePanel();

			_userMyTween.DOKill(false);
			// Setting the inner character tween to Once makes it stop after its current run
			// instead of repeating.
			_userMyTween2.style = UITweener.Style.Once;
			_userMyTween2.DOKill(false);

			// 자동차 소리
			SoundManager.instance.play("se_AFG1353_carstart", 0, 1, 1);

			Debug.Log("onCompleteAnimateCharOther");
		}

		protected override void _onDestroy() {
			base._onDestroy();
			_user_0.transform.DOKill(false);
			_user_1.transform.DOKill(false);
		}

		/// <summary>
		/// 클릭처리.
		/// </summary>
		private void _onClickBtn(MouseEvent2D evt) {
			if (evt.target == _btnClose) {
				hide();

			} else if (evt.target == _btnNotify) {
				// Notify does the same as close here and only hides the window.
				hide();
			}
		}

		/// <summary>
		/// 랭킹 데이터 표시.
		/// </summary>
		private void _displayRankingData(STRanking st) {
			// Writes the bare rank number, so rank 3 shows as "3".
			_txtRank.text = st.rank.ToString();
		}

		//////////////////////////////////////////////////////////////////////////////////////////
		private class GameUser : MonoObject
		{
			private GameObject _spine;

			// 플레이어 정보 위치 2개.
			private Transform _transUpside;
			private Transform _transUpside2;
			private UITexture _texProfilePic;
			private UILabel _labelRanking;
			private UILabel _labelStageScore;

			private UISprite _sprCar;
			private UILabel _labelUserName;
			// 자동차 스프라이트.
			private static string STR_CAR1 = "im_car_01";
			private static string STR_CAR2 = "im_car_02";
			private static string STR_CAR3 = "im_car_03";
			private static string STR_CAR4 = "im_car_04";
			
			public GameUser() {
			}

			protected override void _onAwake() {
				base._onAwake();

				_spine = Finder.findChild(transform, "char/Item_Char").gameObject;

				_transUpside = Finder.findChild<Transform>(transform, "char/upside");
				_transUpside2 = Finder.findChild<Transform>(transform, "char/upside2");
				_texProfilePic = Finder.findChild<UITexture>(transform, "char/upside/profilePic");
				_labelRanking = Finder.findChild<UILabel>(transform, "char/upside/spFrame_2/txtRank");
				_labelStageScore = Finder.findChild<UILabel>(transform, "char/upside/spFrame_2/txtScore");

				_labelUserName = Finder.findChild<UILabel>(transform, "char/upside2/txtName");
				_sprCar = Finder.findChild<UISprite>(transform, "char/upside2/spCar");
			}

			public void showUpsidePanel() {
				_transUpside.gameObject.SetActive(true);
			}

			/// <summary>
			/// 캐릭터 나타내기.
			/// </summary>
			public void display(STRanking st, string strAnimationName, int nIndexSort) {
				if (st == null) {
					return;
				}

				if( nIndexSort == 0)
				{
					_transUpside.gameObject.SetActive(false);
				}

				// 내꺼면 높이는 숫자 다르게
				if (nIndexSort == 0)
                {
					// Sorting example: with a mother panel at 10, the player's spine gets 13 and
					// its panels 14, while the opponent's spine gets 11 and its panels 12, so the
					// player's character and labels draw over the opponent's.
					_spine.GetComponent<MeshRenderer>().sortingOrder = mother.GetComponent<UIPanel>().sortingOrder + 3;
					_transUpside.GetComponent<UIPanel>().sortingOrder = _spine.GetComponent<MeshRenderer>().sortingOrder + 1;
					_transUpside2.GetComponent<UIPanel>().sortingOrder = _spine.GetComponent<MeshRenderer>().sortingOrder + 1;
				} else {
					_spine.GetComponent<MeshRenderer>().sortingOrder = mother.GetComponent<UIPanel>().sortingOrder + 1;
					_transUpside.GetComponent<UIPanel>().sortingOrder = _spine.GetComponent<MeshRenderer>().sortingOrder + 1;
					_transUpside2.GetComponent<UIPanel>().sortingOrder = _spine.GetComponent<MeshRenderer>().sortingOrder + 1;
				}
				AvatarSystem.instance.change(_spine, st.gameFriend.userCharacter.character.ToString(), false);

				//본인인 경우 나의 정보로(나의 파츠)표시.
				if (st.gameFriend.mid == Player.instance.m.mid) {
					// The player's own character wears the player's equipped parts. Others get no
					// parts and only play the named animation.
					AvatarSystem.instance.equipMyCharacterParts(_spine, st.gameFriend.userCharacter.character.ToString(), strAnimationName, true);
				} else {
					AvatarSystem.instance.equip(_spine, null);
					AvatarSystem.instance.play(_spine, strAnimationName, true);
				}


				_labelUserName.text = st.gameFriend.displayName;
				_labelStageScore.text = st.score.ToString();
				// Rank 2 shows as "2위".
				_labelRanking.text = string.Format("{0}위", st.rank);

				// Unlike UIRankUp, the picture URL is passed as stored, without un-escaping.
				ProfileLoaderManager.instance.load(st.gameFriend.mid, st.gameFriend.pictureUrl, _texProfilePic);

				// Example: rank 1 gives im_car_01, rank 7 gives im_car_04. Ranks 0 or below also
				// fall to the last case.
				if (st.rank == 1)
				{
					_sprCar.spriteName = STR_CAR1;
				}
				else if (st.rank == 2)
				{
					_sprCar.spriteName = STR_CAR2;
				}
				else if (st.rank == 3)
				{
					_sprCar.spriteName = STR_CAR3;
				}
				else
				{
					_sprCar.spriteName = STR_CAR4;
				} 
			}
		}
	}
}
