/*
 * Builds the 3D world map once the server answers the stage request. The reply sets the reachable
 * stage, caps the active stage and picks the visible world range. The world prefab is then loaded
 * from an asset bundle, 15 stage markers are laid on a ring around it, and the shortcut menu is
 * filled. A coroutine places the view for the active stage and, after a clear, opens the next
 * stage's detail window. Horizontal drags turn an orbiting camera, and a buffer of recent drag
 * steps turns the release into a coasting speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using UnityEngine;
using DG.Tweening;
using Facebook.Unity;

namespace Game {
	public class WorldMap3D : MonoBehaviour {
		private bool _deadzone = false;

		/// <summary>
		/// Holds the last 20 horizontal drag steps, newest at index 0, and is read on release to
		/// get the coasting speed.
		/// </summary>
		private float[]					_deltaBuffer;
		private BaseActor				_actorMine;
		private WorldShortcut			_shortcut;
		private int						_nAvailableMaxStage;
		private UserStatusPanel			_userStatusPanel;
		private Stage[]					_stages;
		private Camera					_camera;
		private Vector2					_pivot;
		private GameObject				_world;
		private WorldMapCamera			_targetCamera;
		private int						_nWorldNum = -1;
		private float					_diffX;
		private float					_fPrevDelta;

		public void Start() {
			var http = new Http();
			http.send("world/stages", "get", _onLoadStageData);
			SoundManager.instance.play("bgm_0");
		}

		private void _setBillboards() {
			// Stage 0 is the marker already in the scene, and its z gives the ring radius. The
			// other 14 are copies placed under the same parent and on the same layer.
			this._stages = new Stage[15];
			float orbitRadius = 0;
			for (var i = 0; i < _stages.Length; i++) {
				if (i == 0) {
					_stages[i] = Finder.findChild<Stage>(this.transform, "stages/stageOrigin");
					orbitRadius = _stages[i].z;
				} else {
					_stages[i] = Instantiate(_stages[0]) as Stage;
					_stages[i].transform.parent = _stages[0].transform.parent;
					_stages[i].gameObject.layer = _stages[0].gameObject.layer;
				}
				_stages[i].name = "stage_" + i;
				_stages[i].stageNum = i;
				_stages[i].onMouseEvent = _onStageMouseEvent;
				_stages[i].billboardTarget = this._camera.transform;

				// Angles step by 2π/22 from π/2, so the 15 stages fill 15 of 22 slots. Stage 0
				// sits at (0, r), stage 11 at π/2 + π, i.e. (0, -r), and seven slots stay empty.
				double newX = orbitRadius * Math.Cos((Math.PI/2+(Math.PI*2)/(_stages.Length+1+6) * i));
				double newZ = orbitRadius * Math.Sin((Math.PI/2+(Math.PI*2)/(_stages.Length+1+6) * i));
				_stages[i].transform.position = new Vector3(Convert.ToSingle(newX), this._stages[0].y, Convert.ToSingle(newZ));

				// Labels are 1-based while stageNum is 0-based, which is why the click handler
				// adds one.
				Finder.findChild<TMPro.TextMeshPro>(_stages[i].transform, "txt").text = (i + 1) + string.Empty;
			}

			// Every child under the world's billboards node is also made to face the camera.
			var billBoardNode = Finder.findChild(this._world.transform, "billboards");
			WorldMapObject worldObject = null;
			for (var i = 0; i < billBoardNode.transform.childCount; i++) {
				worldObject = billBoardNode.transform.GetChild(i).gameObject.AddComponent<WorldMapObject>();
				worldObject.billboardTarget = this._camera.transform;
			}
		}

		private void _onStageMouseEvent(MouseEvent evt) {
			var stage = evt.target.GetComponent<Stage>();
			// Only clicks on an object carrying a Stage open a window; all other event types are
			// ignored.
			if (null == stage || evt.type != TouchState.MOUSE_CLICK) {
				return;
			}

			_showStageDetailWindow(stage.stageNum + 1);
		}

		private void _moveCamera(int nStageNum) {

		}

		private void _generateMenu() {
			this._shortcut = Finder.findChild<WorldShortcut>(this.transform, "ui/camera/shortcut");
			this._shortcut.updateItems(this._nAvailableMaxStage);
			this._shortcut.onItemMouseEvent = _onShortcutMouseEvent;
		}

		
		private void _loadWorld(int nWorldNum) {
			// A negative world number loads nothing.
			if (0 > nWorldNum) {
				return;
			}

			// Touch stays off while the old world is destroyed and the new world, its camera and
			// its markers are set up. The touch handler is attached here and touch is turned back
			// on at the end.
			MonoTouch.instance.enable = false;
			if (null != this._world) {
				Destroy(this._world);
			}
			var asset = AssetBundleManager.instance.loadFromFile("worldset/world_" + nWorldNum);
			this._world = Instantiate(asset) as GameObject;
			this._world.transform.parent = this.transform;

			this._camera = Finder.findChild<Camera>(this.transform, "camera3d");
			this._targetCamera = this._camera.gameObject.AddComponent<WorldMapCamera>();
			this._targetCamera.target = this._world.transform;
			this._setBillboards();

			MonoTouch.instance.setCamera(this._camera);
			MonoTouch.instance.onMouseEvent += _onMouseEvent;
			MonoTouch.instance.enable = true;
		}

		private void _generateWorld() {
			this._nWorldNum = 0;
			this._loadWorld(this._nWorldNum);
			_userStatusPanel = Finder.findChild<UserStatusPanel>(this.transform, "ui/camera/userStatusPanel");
		}

		private void _onShortcutMouseEvent(MouseEvent2D evt) {
			if (evt.type != TouchState.MOUSE_CLICK) {
				return;
			}
			var item = evt.target as GridItemBase2;
			if (null != item) {
				// Jumps to the first stage of the chosen world: worldNum 2 gives 2*15+1 = 31.
				var toStage = Convert.ToInt32(item.param["worldNum"]) * 15 + 1;
				_showStageDetailWindow(toStage);
			}
		}

		private void _onLoadStageData(Api.Response res) {
			_nAvailableMaxStage = res.result.availableMaxStage;
			// The stored active stage is capped at the reachable one, e.g. 40 becomes 35 when the
			// server allows 35.
			if (Player.instance.m.activeStage > res.result.availableMaxStage) {
				Player.instance.m.activeStage = res.result.availableMaxStage;
			}

			// Integer division counts full 15-stage worlds: 47 reachable stages give 3.
			GameConfig.maxWorldNums = res.result.availableMaxStage / 15;

			// For an active stage of 31 the head becomes 29/15 = 1 after a clear and 30/15 = 2
			// otherwise.
			if (Player.instance.firstClear) {
				GameConfig.worldHeadNum = (Player.instance.m.activeStage - 2) / 15;
			} else {
				GameConfig.worldHeadNum = (Player.instance.m.activeStage - 1) / 15;
			}

			// A head at or past the last world is pulled back so that the buffered run of worlds
			// ends at the last one, then floored at 0. For example, 3 worlds with a buffer of 3
			// give a head of 0.
			if (GameConfig.worldHeadNum >= GameConfig.maxWorldNums - 1) {
				GameConfig.worldHeadNum = GameConfig.maxWorldNums - GameConfig.worldBgBufferNums ;
			}
			if (GameConfig.worldHeadNum < 0) {
				GameConfig.worldHeadNum = 0;
			}
			Player.instance.clearGrades = res.result.clearGrades;
			StageIcons.stageClearRewards = res.result.stageClearRewards;


			_initWorldMap();
		}

		private void _initWorldMap() {
			// The buffer is created before the world load attaches the touch handler, which writes
			// into it.
			_deltaBuffer = new float[20];
			this._generateWorld();
			this._generateMenu();

			PreLoader.instance.hide();
			StopCoroutine(_threadNextStage());
			StartCoroutine(_threadNextStage());
		}


		private IEnumerator _threadNextWorld() {
			this._shortcut.updateItems(_nAvailableMaxStage);
			ButtonForNGUI.globalEnable = true;
			MonoTouch.instance.enable = true;
			yield return null;
		}

		private IEnumerator _threadNextStage() {
			// Input stays off for the whole sequence and is restored at the end.
			MonoTouch.instance.enable = false;

			if (Player.instance.firstClear) {			//스테이지를 클리어해서 넘어올때 
				// When the best cleared stage and the active stage differ, the view starts one
				// stage back and waits 1.5 s. The actor then jumps to the active stage, and after
				// the configured delay that stage's window opens. Otherwise the world gate path
				// runs.
				if (Player.instance.m.maxClearedStage != Player.instance.m.activeStage) {
					_moveCamera(Player.instance.m.activeStage - 1);
					_setMyActor(Player.instance.m.activeStage - 1);

					yield return new WaitForSeconds(1.5f);
				
					if (null != _actorMine) {
						_actorMine.jump(_getStagePos(Player.instance.m.activeStage));
					}
					yield return new WaitForSeconds(GameConfig.worldMapActorJumpDelay);

					_showStageDetailWindow(Player.instance.m.activeStage);
				}
				else {
					_moveCamera(Player.instance.m.activeStage);
					_setMyActor(Player.instance.m.activeStage);
					this._showWorldGateWindow(Player.instance.m.activeWorld);
					yield return new WaitForSeconds(1.5f);
				}
			} else {
				_moveCamera(Player.instance.m.activeStage);
				_setMyActor(Player.instance.m.activeStage);
			}

			// Both flags are cleared so that a later return to the map takes the plain branch.
			Player.instance.firstClear = false;
			Player.instance.isContinuousPlay = false;

			MonoTouch.instance.enable = true;
			yield return null;
		}

		private void _showWorldGateWindow(int nWorldNum) {
			var param = new WindowParam();
			param.aniType = WindowAniType.THREAD_DROP;
			param["worldnum"] = nWorldNum;
			param.onClose = _onCloseWorldGateWindow;
		}

		private void _showStageDetailWindow(int nStageNum) {
			var param = new WindowParam();
			// Stage numbers passed here are 1-based.
			param["stage"] = nStageNum;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<StageDetailWindow>("worldmap/stageDetailWindow", param);
		}

		private void _setMyActor(int nStageNum) {
		}

		private void _stopCameraMoving() {
			_targetCamera.velocity = 0;
		}

		private void _onMouseEvent(MouseEvent3D evt) {
			// Touches are ignored while a container is current.
			if (null != MonoContainerManager.instance.current()) {
				return;
			}

			switch (evt.type) {
				case TouchState.MOUSE_UP:
					// On release, the buffered drag change scaled by 1.1 becomes the camera's
					// coasting speed, and the camera decays it each frame. A press that never left
					// the dead zone stops the camera instead. The dead zone is set again for the
					// next press.
					_diffX = _getMouseDelta() * 1.1f;
					_targetCamera.velocity = _diffX;
					for (var i = _deltaBuffer.Length - 1; i > 0; i--) {
						_deltaBuffer[i] = 0;
					}

					if (_deadzone) {
						_stopCameraMoving();
					}

					_deadzone = true;
					break;

				case TouchState.STATIONARY:
					_stopCameraMoving();
					break;

				case TouchState.MOUSE_DOWN:
					// On press, any coasting stops and the finger position is recorded; the dead
					// zone holds until the finger moves.
					this._diffX = 0;
					_pivot = evt.coordsPixel;
					this._targetCamera.velocity = 0;
					_deadzone = true;
					break;

				case TouchState.TOUCH_AND_MOVED:
					// Moving more than 0.18 px from the pivot leaves the dead zone. After that,
					// each step of dx pixels turns the camera by dx*0.005, so 40 px gives 0.2. The
					// pivot follows the finger, which keeps each step incremental.
					if(0.18f < Math.Abs(evt.coordsPixel.x - _pivot.x)) {
						_deadzone = false;
					}

					if (!_deadzone) {
						_diffX = (evt.coordsPixel.x - _pivot.x) * 0.005f;
						_targetCamera.addDelta(_diffX);
						_insertMouseDelta(_diffX);
						_pivot = evt.coordsPixel;
					}
					break;
			}
		}

		private void _insertMouseDelta(float nPosY) {
			// Shifts each value one slot back, dropping the oldest, then stores the newest at
			// index 0.
			for (var i = _deltaBuffer.Length - 1; i > 0; i--) {
				_deltaBuffer[i] = this._deltaBuffer[i - 1];
			}
			_deltaBuffer[0] = nPosY;
		}

		private float _getMouseDelta() {
			// Returns the newest value minus the oldest over the 20 slots: 0.05 at [0] and 0.01 at
			// [19] give 0.04. With fewer than 20 steps the oldest slot is 0, so the result is just
			// the newest step. Slots 1 to 19 are then zeroed and index 0 is kept.
			var nDelta = -(_deltaBuffer[_deltaBuffer.Length - 1] - _deltaBuffer[0]);
			_deltaBuffer.Initialize();
			for (var i = _deltaBuffer.Length - 1; i > 0; i--) {
				_deltaBuffer[i] = 0;
			}
			return nDelta;
		}

		private void _onClickGate(MouseEvent evt) {
			if (null == evt.target) {
				return;
			}

			_showWorldGateWindow(Player.instance.m.activeWorld);
		}
		private void _onCloseWorldGateWindow(BaseModel m) {
			//현재 월드의 이동창이 닫힘.
			if (!Convert.ToBoolean(m["ok"])) {
				return;
			}

			_userStatusPanel.updateStatus();

			StopCoroutine(_threadNextWorld());
			StartCoroutine(_threadNextWorld());
		}

		private Vector3 _getStagePos(int nStageNum) {
			return Vector3.zero;
		}
	}
}
