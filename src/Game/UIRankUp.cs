/*
 * Plays a rank-overtake scene after a stage: init reads the player's ranking ("mine") and the
 * overtaken friend's ("other") from the window parameters and poses both characters. It then
 * starts a coroutine that drops the player's character onto the friend's, knocks the friend off
 * screen, swaps the bottom panel from the friend's data to the player's and finally reveals the
 * new rank. The close button hides the window. The notify button sends an HTTP request, and when
 * the reply arrives it shows a message dialog whose closing also hides the window. _onDestroy
 * kills DOTween tweens on both character transforms so none keep running on a destroyed window.
 */
using Evrera;
using Evrera.Net;
using Api;
using Character;
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Game
{
	public class UIRankUp : MonoWindow
	{
		private GameUser _user_0;
		private GameUser _user_1;
		private STRanking _ranking_0;
		private STRanking _ranking_1;
		private Transform _outPoint;
		private UILabel _txtRank;
		private UILabel _txtName;
		private UILabel _txtScore;
		private UISprite _spRankingBG;
		private UITexture _textureProfile;
		private ButtonForNGUI _btnNotify;
		private ButtonForNGUI _btnClose;
		/// <summary>
		/// Effect objects that the animation coroutine switches on by fixed index, so the order of
		/// the array built in _onAwake must match the indices used in _threadAnimate.
		/// </summary>
		private GameObject[] _animations;
		private UILabel _txtStageNum;

		public UIRankUp() {
		}

		protected override void _onAwake() {
			base._onAwake();

			_user_0 = Finder.findChild<GameUser>(transform, "user_0");
			_user_1 = Finder.findChild<GameUser>(transform, "bg/bottomStage/user_1");
			_txtRank = Finder.findChild<UILabel>(transform, "txtRank");
			_txtName = Finder.findChild<UILabel>(transform, "bg/bottomStage/txtName");
			_txtScore = Finder.findChild<UILabel>(transform, "bg/bottomStage/txtScore");
			_txtStageNum = Finder.findChild<UILabel>(transform, "container_0/txtStageNum");
			_textureProfile = Finder.findChild<UITexture>(transform, "bg/bottomStage/textureProfile");
			_outPoint = Finder.findChild(transform, "outPoint");
			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
			_btnNotify = Finder.findChild<ButtonForNGUI>(transform, "btnNotify");
			// Index order matters: 0 to 2 appear at the start, 3 at the hit, and 4 to 6 when the
			// lights come on.
			_animations = new GameObject[] {
				Finder.findChild(transform, "bg/topLeft").gameObject,
				Finder.findChild(transform, "bg/topRight").gameObject,
				Finder.findChild(transform, "bg/bottomStage").gameObject,
				Finder.findChild(transform, "hit").gameObject,
				Finder.findChild(transform, "bg/topLight").gameObject,
				Finder.findChild(transform, "bg/arrowBg").gameObject,
				Finder.findChild(transform, "effectLight").gameObject,
			};
			_spRankingBG = Finder.findChild<UISprite>(transform, "bg/bottomStage/spRankingBG");

			// Every effect starts hidden so that the coroutine alone decides when each one
			// appears.
			foreach (GameObject animation in _animations) {
				animation.SetActive(false);
			}
			// Both buttons share one handler, which tells them apart by evt.target.
			_btnClose.onMouseClick = _btnNotify.onMouseClick = _onClickBtn;
		}

		public override void init() {
			base.init();

			// The as casts give null for a missing or wrongly typed entry, and GameUser.display
			// returns early on null.
			_ranking_0 = param["mine"] as STRanking;
			_ranking_1 = param["other"] as STRanking;

			_user_0.display(_ranking_0, "win");
			_user_1.display(_ranking_1, "fail");

			_txtRank.text = string.Empty;
			_txtRank.gameObject.SetActive(false);

			_txtStageNum.text = "STAGE " + Player.instance.lastPlayedStageNum;
			// The bottom panel shows the friend being overtaken first and is switched to the
			// player's data at the moment of the hit.
			_displayRankingData(_ranking_1);

			_initialized = true;

			// Started only after _initialized is set. The rank label stays empty and hidden until
			// the coroutine's last step.
			StartCoroutine(_threadAnimate());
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
			// Close only hides the window, while notify goes through the share request and its
			// result dialog before hiding.
			if (evt.target == _btnClose) {
				hide();
			} else if (evt.target == _btnNotify) {
				_reqSocialShareRankChange();
			}
		}

		private void _reqSocialShareRankChange() {
			Http http = new Http();
			// Names the overtaken friend as the recipient through their mid.
			http["pushMid"] = _ranking_1.gameFriend.mid;
			http.send("social/share/rankChange", "get", _onLoadSocialShareRankChange);
		}

		/// <summary>
		/// Ignores the response contents and goes straight to the success dialog.
		/// </summary>
		private void _onLoadSocialShareRankChange(Response res) {
			_onSuccessNotify();
		}

		/// <summary>
		/// 등수 변경 애니메이션 스레드.
		/// </summary>
		private IEnumerator _threadAnimate() {
			//하이라이트 , 화면조각남, 왼쪽 내려옴, 오른쪽 올라옴, 왼쪽 튕김.
			SoundManager.instance.playSE("bgm_lastbonus_Back", _soundVol: 1f);

			// Timeline from start: 0s panels appear, 1s the drop begins, 1.3s hit and data swap,
			// 1.6s lights appear, 2.6s the rank label scales in.
			_animations[0].SetActive(true);
			_animations[1].SetActive(true);
			_animations[2].SetActive(true);

			yield return new WaitForSeconds(1);

			// Drops the player's character to the friend's y position over one second with a
			// bounce ease. The hit comes 0.3s into this drop, not after it ends.
			_user_0.transform.DOMoveY(_user_1.y, 1f).SetEase(Ease.OutBounce);
			yield return new WaitForSeconds(.3f);

			SoundManager.instance.playSE("se_boss_hit", _soundVol: 1f);
			_animations[3].SetActive(true);
			// From here the bottom panel and its background and text colors switch to the player's
			// own entry.
			_displayRankingData(_ranking_0);
			_spRankingBG.spriteName = "box_round_01";
			_txtName.color = new Color(57 / 255f, 32 / 255f, 0 / 255f);
			_txtScore.color = new Color(57 / 255f, 32 / 255f, 0 / 255f);

			// Over the same 0.3s the friend moves to outPoint while spinning two full turns.
			// FastBeyond360 keeps the 720 degrees instead of reducing them to the shortest path.
			_user_1.transform.DOMove(_outPoint.transform.position, 0.3f);
			_user_1.transform.DOLocalRotate(new Vector3(0f, 0f, 720f), .3f, RotateMode.FastBeyond360);
			yield return new WaitForSeconds(.3f);

			SoundManager.instance.playSE("se_10combo_voice", _soundVol: 1f);
			SoundManager.instance.playSE("se_clear_end", _soundVol: 1f);
			_animations[4].SetActive(true);
			_animations[5].SetActive(true);
			_animations[6].SetActive(true);

			yield return new WaitForSeconds(1);

			_txtRank.text = _ranking_0.rank.ToString();
			_txtRank.gameObject.SetActive(true);
			// The label starts at five times its size and shrinks to normal over 0.3s.
			_txtRank.transform.localScale = Vector3.one * 5;
			_txtRank.transform.DOScale(Vector3.one, .3f);
		}

		/// <summary>
		/// 랭킹 데이터 표시.
		/// </summary>
		private void _displayRankingData(STRanking st) {
			// The display name is passed through shortDisplayName with a limit of 5, and the score
			// is formatted with thousands separators.
			_txtName.text = GlobalUtils.shortDisplayName(st.gameFriend.displayName, 5);
			_txtScore.text = GlobalUtils.numberWithCommas(st.score);

			// For the player's own entry, the picture comes from Player.instance rather than from
			// the ranking entry. Either URL is un-escaped before loading into the shared profile
			// texture.
			if (st.gameFriend.mid == Player.instance.m.mid) {
				ProfileLoaderManager.instance.load(Player.instance.m.mid, UnityEngine.WWW.UnEscapeURL(Player.instance.pictureUrl), _textureProfile);
			} else {
				ProfileLoaderManager.instance.load(st.gameFriend.mid, UnityEngine.WWW.UnEscapeURL(st.gameFriend.pictureUrl), _textureProfile);
			}
		}

		private void _onSuccessNotify() {
			WindowParam param = new WindowParam();
			// The message names the friend and mentions a coin reward. Closing it runs
			// _onCloseSendNotify, which hides this window.
			param["msg"] = _ranking_1.gameFriend.displayName + "님께 알림을 보냈습니다.\n+30 코인 획득!!";
			param.onClose = _onCloseSendNotify;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgDialog(param);
		}

		private void _onCloseSendNotify(BaseModel m) {
			hide();
		}

		//////////////////////////////////////////////////////////////////////////////////////////
		private class GameUser : MonoObject
		{
			private GameObject _spine;

			public GameUser() {
			}

			protected override void _onAwake() {
				base._onAwake();

				_spine = Finder.findChild(transform, "spine").gameObject;
			}

			/// <summary>
			/// 캐릭터 나타내기.
			/// </summary>
			public void display(STRanking st, string strAnimationName) {
				if (st == null) {
					return;
				}
				// Puts the spine mesh one sorting step above the UIPanel of mother so that it
				// draws over that panel's widgets.
				_spine.GetComponent<MeshRenderer>().sortingOrder = mother.GetComponent<UIPanel>().sortingOrder + 1;
				AvatarSystem.instance.change(_spine, st.gameFriend.userCharacter.character.ToString(), false);

				//본인인 경우 나의 정보로(나의 파츠)표시.
				if (st.gameFriend.mid == Player.instance.m.mid) {
					// The player's own character is dressed in the player's equipped parts. Other
					// users get no parts, only the base character playing the named animation.
					AvatarSystem.instance.equipMyCharacterParts(_spine, st.gameFriend.userCharacter.character.ToString(), strAnimationName, true);
				} else {
					AvatarSystem.instance.equip(_spine, null);
					AvatarSystem.instance.play(_spine, strAnimationName, true);
				}
			}
		}
	}
}
