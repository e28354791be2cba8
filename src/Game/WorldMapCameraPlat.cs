/*
 * Scrolls a camera vertically through a stack of worlds, driven by drags, by decaying inertia or
 * by following a target's height. When the view passes the top or bottom bound, the shared world
 * head index in GameConfig shifts by one, y wraps back inside and a reached callback fires. At
 * either end of the world list it clamps and stops instead. Cloud children drift against the
 * scroll and fade in or out as the visible world number changes between even and odd.
 */
using Evrera;

using UnityEngine;

namespace Game {
	public class WorldMapCameraPlat : MonoObject {

		private float _fResistance = 0.8f;

		private float _fVelocity;
		private float _fCloudsVelocity;
		private bool _isReachedTop;
		private bool _isReachedBottom;
		private float _fWorldMaxY;
		private float _fWorldMinY;
		private FloatingCloud[] _movingClouds;
		private int _nPrevWorldNum = -1;

		private Transform _target;

		public delegate void __onReached();
		public __onReached onReachedTop;
		public __onReached onReachedBottom;

		public float velocity {
			set {
				_fVelocity = value;
				if (0 == value) {
					//마지막 드래깅인 경우
					_addCloudsVelocity(0);
				}
			}
		}

		protected override void _onAwake() {
			base._onAwake();

			var cloudsNode = Finder.findChild(this.transform, "clouds");
			_movingClouds = new FloatingCloud[cloudsNode.childCount];
			for (var i = 0; i < cloudsNode.childCount; i++) {
				_movingClouds[i] = cloudsNode.GetChild(i).gameObject.AddComponent<FloatingCloud>();
				_movingClouds[i].start();
				_movingClouds[i].gameObject.SetActive(GameConfig.showClouds);
			}

			// The bounds span the buffered worlds: with worldHeight 40, a buffer of 3 and 5
			// worlds, min is -5 - 10 = -15 and max is 5 + 10 + 40*2 = 95. Having fewer worlds than
			// the buffer shortens the range.
			_fWorldMinY = -5f + (-1 * (GameConfig.worldHeight/2 - 10));
			if (GameConfig.maxWorldNums < GameConfig.worldBgBufferNums) {
				_fWorldMaxY = 5f + (GameConfig.worldHeight/2 - 10) + GameConfig.worldHeight * (GameConfig.maxWorldNums - 1);
			} else {
				_fWorldMaxY = 5f + (GameConfig.worldHeight/2 - 10) + GameConfig.worldHeight * (GameConfig.worldBgBufferNums - 1);
			}
			_updateFadeClouds();
		}

		public Transform target {
			get {
				return _target;
			}
			set {
				_target = value;
			}
		}

		public void mouseDrag(float fDelta) {
			_fVelocity = 0;
			_fCloudsVelocity = fDelta;
			y += fDelta;
			_updateCoords();
			_addCloudsVelocity(_fCloudsVelocity);
			_updateFadeClouds();
		}

		private void _updateFadeClouds() {
			// Finds the world under the view: head 1, y 30 and height 40 give 1 + (int)(50/40) =
			// 2, which is even, so the clouds fade out. The starting value of -1 forces a fade on
			// the first call.
			var nWorldNum = GameConfig.worldHeadNum + (int)((y + GameConfig.worldHeight/2) / GameConfig.worldHeight);
			if (nWorldNum != _nPrevWorldNum) {
				//Cloud Switching이 필요한경우
				if (0 == nWorldNum%2) {
					_fadeClouds(false);
				} else {
					_fadeClouds(true);
				}
			}
			_nPrevWorldNum = nWorldNum;
		}

		private void _fadeClouds(bool bShow) {
			for (var i = 0; i < _movingClouds.Length; i++) {
				if (bShow) {
					_movingClouds[i].fadeIn();
				} else {
					_movingClouds[i].fadeOut();
				}
			}
		}

		//항상 스크롤 반대방향으로 구름 속력가산.
		private void _addCloudsVelocity(float fDelta) {
			for (var i = 0; i < _movingClouds.Length; i++) {
				_movingClouds[i].additionalForceY = -fDelta*1.5f;
			}
		}

		protected override void _onUpdate() {
			if (null != _target) {
				// Following a target overrides both inertia and the bounds checks.
				this.y = _target.position.y;
				return;
			}
			if (0 == _fVelocity) {
				return;
			}

			// Velocity falls by 20% each frame.
			_fVelocity *= _fResistance;
			y += _fVelocity;
			_updateCoords();
			_addCloudsVelocity(_fVelocity);
			_updateFadeClouds();
		}

		private void _updateCoords() {
			_isReachedTop = false;
			_isReachedBottom = false;

			if(_fWorldMinY > y) {
				//하단 끝에 도달한 경우 ( 다음 월드로 이동 해야함 )
				GameConfig.worldHeadNum--;
				if (0 > GameConfig.worldHeadNum) {
					GameConfig.worldHeadNum = 0;
					y = _fWorldMinY;
					_fVelocity = 0;
					_fCloudsVelocity = 0;
				} else {
					y = GameConfig.worldHeight/2 + 5 ;
					_isReachedBottom = true;
				}
			} else if (_fWorldMaxY < y) {
				//상단 끝에 도달한 경우 ( 다음 월드 불러와야함 )
				GameConfig.worldHeadNum++;
				if (GameConfig.worldHeadNum + GameConfig.worldBgBufferNums > GameConfig.maxWorldNums) {
					GameConfig.worldHeadNum = Mathf.Max(0, GameConfig.maxWorldNums - GameConfig.worldBgBufferNums);
					y = _fWorldMaxY;
					_fVelocity = 0;
					_fCloudsVelocity = 0;
				} else {
					y = _fWorldMaxY - GameConfig.worldHeight ;
					_isReachedTop = true;
				}
			}

			// At most one callback fires per call, and the bottom callback takes precedence.
			if (_isReachedBottom && null != onReachedBottom) {
				onReachedBottom();
			} else if (_isReachedTop && null != onReachedTop) {
				onReachedTop();
			}
		}
	}
}
