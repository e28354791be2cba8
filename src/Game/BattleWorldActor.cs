/*
 * A battle actor showing a user match. adjust writes the ranking, or a dash when it is zero or
 * below, then loads the friend's picture and character.
 */
namespace Game {
	using UnityEngine;
	using Evrera.Net;
	using Api;
	using TMPro;

	public class BattleWorldActor : BaseActor {
		private TextMeshPro _txt;
		private STUserMatch _m;

		public STUserMatch userMatch {
			get { return _m; }
			set { _m = value; }
		}

		public void adjust() {
			// Without a match or a ranking, the actor is left as it is.
			if (_m == null || _m.matchRanking == null) {
				return;
			}

			if (0 < _m.matchRanking.ranking) {
				_setTxt(_m.matchRanking.ranking.ToString());
			} else {
				_setTxt("-");
			}
			setPic(_m.matchRanking.gameFriend.mid, _m.matchRanking.gameFriend.pictureUrl);
			change(_m.matchRanking.character.character.ToString(), null);
		}

		protected override void _onAwake() {
			base._onAwake();
			type = "battle";
			_txt = Finder.findChild<TextMeshPro>(transform, "txt");
		}

		private void _setTxt(string str) {
			if (null != _txt) {
				_txt.text = str;
			}
		}
	}
}
