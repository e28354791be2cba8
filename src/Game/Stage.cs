/*
 * Shows one stage marker on the world map: star sprites for the clear grade, a number label and
 * boss sprites. All of these are looked up by child name once on awake and start hidden. The grade
 * setter then toggles the stars and the matching icon, so it must not run before awake has filled
 * the arrays.
 */
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game {
	sealed class Stage : WorldMapObject {
		private bool				_initialized;
		private int					_nStageNumber;
		private TMPro.TextMeshPro	_txt;

		//공통 사용
		private SpriteRenderer[]			_stars;

		//보스 앞, 일반전 공통
		private SpriteRenderer[]			_icons;

		//보스 후
		private SpriteRenderer				_bossActive;
		private SpriteRenderer				_bossInactive;

		private int							_nGrade;

		public int stageNum {
			get {
				return _nStageNumber;
			}

			set {
				_nStageNumber = value;
			}
		}

		protected override void _onAwake() {
			// Stops a second awake from redoing the lookup, so the children found the first time
			// are kept.
			if (true == _initialized) {
				return;
			}
			base._onAwake();

			_stars = new SpriteRenderer[3];
			_icons = new SpriteRenderer[3];
			for (int i = 0; i < _stars.Length; i++) {
				_stars[i] = Finder.findChild<SpriteRenderer>(this.transform, "star_" + i);
				_stars[i].gameObject.SetActive(false);
			}
			_txt = Finder.findChild<TMPro.TextMeshPro>(this.transform, "txt");
			_bossActive = Finder.findChild<SpriteRenderer>(this.transform, "boss_active");
			_bossInactive = Finder.findChild<SpriteRenderer>(this.transform, "boss_inactive");

			_txt.text = string.Empty;
			_bossActive.gameObject.SetActive(false);
			_bossInactive.gameObject.SetActive(false);

			_initialized = true;
		}


		public int grade{
			get {
				return _nGrade;
			}

			set {
				_nGrade = value;

				// Grade 2 shows star_0 and star_1 and hides star_2; grade 0 hides all three, and
				// any value of 3 or more shows all of them.
				for (var i = 0; i < _stars.Length; i++) {
					if (i < value) {
						_stars[i].gameObject.SetActive(true);
					} else {
						_stars[i].gameObject.SetActive(false);
					}
				}

				// Only the icon whose index equals the grade is shown, and null slots are skipped.
				for (var i = 0; i < _icons.Length; i++) {
					if (null == _icons[i]) {
						continue;
					}
					if (i == value) {
						_icons[i].gameObject.SetActive(true);
					} else {
						_icons[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
