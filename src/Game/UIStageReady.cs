/*
 * Drives the window shown before a stage starts. init finds the child widgets and posts the stage
 * number to world/stageDetail. The reply fills shared ingame data, styles the window as a normal,
 * quest or boss stage, and shows the stage info, a friend ranking and any special reward. Pressing
 * start either begins a solo game, which may first save a pending result and then calls
 * game/start, or, on match stages, requests matchmaking and opens the PvP room. Most state passes
 * between steps through the SharedIngameData and SharedPVPJoinData singletons.
 */
using UnityEngine;
using System.Collections;
using Api;
using Evrera;
using Evrera.Net;

namespace Game
{
	public class UIStageReady : MonoWindow
	{
		private const string Normal_Title_Spr_Name = "im_title_blue";
		private const string Boss_Title_Spr_Name = "im_title_red";
		private const string Quest_Title_Spr_Name = "im_title_green";
		private const string Normal_Star_BG = "ic_star_result_empty";
		private const string Boss_Star_BG = "ic_star_result_boss";

		private StageInfoWindow _infoWindow;
		private StageItemWindow _itemWindow;

		private UIStageRank _ranking;
		/// <summary>
		/// Stage number read from param["stage"]. It is -1 until _reqStageDetail runs, and it is
		/// used for every later request and for the quest-range checks.
		/// </summary>
		int _nStageNum = -1;

		private ButtonForNGUI _btnClose;

		//Button
		private UILabel _txtSoloStatic;
		private ButtonForNGUI _btnSolo;
	
		//static boss stageIcon
		private Transform transBossStage = null;
		private Transform transQuestWorld = null;
		private Transform transBonusGameIcon = null;
		private UISprite sprTitle = null;
		private UILabel _txtStage;

		//3 Stars BG
		private UISprite sprStarBG1 = null;
		private UISprite sprStarBG2 = null;
		private UISprite sprStarBG3 = null;

		//Cooperation Mode
		private bool m_bStoredMatchStage;
		private bool m_bStoreUnlimitStage;

		//ClickSound
		private StoryWorldMenu _storyWorldMenu;

		/// <summary>
		/// Lets other windows read the unlimit flag of the last stage-detail reply. It is false
		/// until a reply with a playMap arrives.
		/// </summary>
		public bool StoreUnlimitStage { get{ return m_bStoreUnlimitStage; } }

		/// <summary>
		/// Widgets are looked up before the request is sent, because the reply handler writes to
		/// them.
		/// </summary>
		public override void init()
		{
			base.init();
			_initInstances();
			_reqStageDetail();

			m_bStoredMatchStage = false;
		}

		/// <summary>
		/// A pending game result passed in through param["resultParam"]. When present,
		/// SoloGameStart posts it to game/save before the new game starts.
		/// </summary>
		private STReqGameResult _reqGameResult;

		/// <summary>
		/// Both are cached from the stage-detail reply so that _onResponseGameStart can put them
		/// back into SharedIngameData after clearing it.
		/// </summary>
		private STPlayMap _playMap;
		private STBossStageInfo _bossStageInfo;

		/// <summary>
		/// Finds widgets by their paths under this window's transform, so the paths must match the
		/// prefab hierarchy. The close and start buttons also get their click handlers here.
		/// </summary>
		private void _initInstances()
		{
			_infoWindow = Finder.findChild<StageInfoWindow> (transform, "container_0/ContainerStageInfo");
			_itemWindow = Finder.findChild<StageItemWindow> (transform, "container_0/ContainerItem");

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "container_0/foundation/btnClose");
			_btnClose.onMouseClick = _onClickClose;

			_txtSoloStatic = Finder.findChild<UILabel>(transform, "container_0/BtnSolo/Label");
			_txtSoloStatic.text = Languages.instance.find("STAGE_READY_START_BTN");
			_btnSolo = Finder.findChild<ButtonForNGUI>(transform, "container_0/BtnSolo");
			// Sprite the start button shows while it is disabled.
			_btnSolo.spriteNameDisable = "btn_gray";
			_btnSolo.onMouseClick = _onClickStart;

			transBossStage = Finder.findChild<Transform>(transform, "container_0/bossStage");
			transQuestWorld = Finder.findChild<Transform>(transform, "container_0/questStage");
			transBonusGameIcon = Finder.findChild<Transform>(transform, "container_0/ContainerStageInfo/ContainerMiniMap/SpMiniGame");
			sprTitle = Finder.findChild<UISprite>(transform, "container_0/foundation/frame/spWindowTitle/spBg");
			_txtStage = Finder.findChild<UILabel>(transform, "container_0/foundation/frame/spWindowTitle/spBg/Label_Stage");

			sprStarBG1 = Finder.findChild<UISprite>(transform, "container_0/ContainerStageInfo/ClearGradeIconsContainer/OriginClearGradeIcon_0/SpBG");
			sprStarBG2 = Finder.findChild<UISprite>(transform, "container_0/ContainerStageInfo/ClearGradeIconsContainer/OriginClearGradeIcon_1/SpBG");
			sprStarBG3 = Finder.findChild<UISprite>(transform, "container_0/ContainerStageInfo/ClearGradeIconsContainer/OriginClearGradeIcon_2/SpBG");

			int stageNum = System.Convert.ToInt32(param["stage"]);
		}

		/// <summary>
		/// Builds the title from a localized prefix and the stage number modulo 1000, so 12005
		/// shows as 5 and 37 stays 37. Quest stages use the quest prefix. Other stages use the
		/// stage prefix, with one outline color for boss stages and the quest color for the rest.
		/// </summary>
		private void SetTitle(int stageNum, bool isQuest, bool isBoss)
		{
			int _stageNo = stageNum % 1000;
			if (isQuest)
			{
				_txtStage.text = Languages.instance.find("QUEST_TITLE") + " " + _stageNo;
				_txtStage.effectColor = new Color(( 12f / 255f ), ( 104f / 255f ), ( 124f / 255f ), 1);
			}
			else
			{
				_txtStage.text = Languages.instance.find("STAGE_TITLE") + " " + _stageNo;

				if (isBoss)
				{
					_txtStage.effectColor = new Color(( 109f / 255f ), ( 21f / 255f ), ( 12f / 255f ), 1);
				}
				else
				{
					_txtStage.effectColor = new Color(( 12f / 255f ), ( 104f / 255f ), ( 124f / 255f ), 1);
				}
			}
		}


		/// <summary>
		/// Reads the stage number from param and posts it to world/stageDetail. The reply is
		/// handled by _onResponseStageDetail.
		/// </summary>
		private void _reqStageDetail()
		{
			_nStageNum = System.Convert.ToInt32(param["stage"]);
			if(param["retry"] != null )
			{
				if( (bool)param["retry"] )
				{
					if(param["stage"] != null)
						_nStageNum = System.Convert.ToInt32(param["stage"]);
				}
			}

			Http req = new Http();
			req.addParam( new STReqStageDetail(){ stageNum=_nStageNum , clientRandom="unity-dummy" } );
			req.send("world/stageDetail", "post", _onResponseStageDetail);
		}

		private void _onResponseStageDetail(Response res)
		{
			// Unless param["pause"] parses as true, the web socket session is left and shared
			// ingame and PvP join data are cleared before the new stage is applied.
			bool doesNotDisconnect = false;
			if(param["pause"] != null)
				bool.TryParse( param["pause"].ToString(), out doesNotDisconnect );

			if( !doesNotDisconnect )
			{
				WebSocketClient.instance.sendLeave();
				WebSocketClient.instance.hide();
				SharedIngameData.instance.usedEquipItemListInit();
				SharedIngameData.instance.clear();
				SharedPVPJoinData.instance.clear();
			}

			// Reset on each reply so that a result from an earlier open is not saved when no
			// resultParam was passed.
			_reqGameResult = null;

			if(param["resultParam"] != null)
			{
				_reqGameResult = param["resultParam"] as STReqGameResult;
			}

			// update goods
			Player.instance.ownGoods = res.result.ownGoods;

			int clearGrade = res.result.stageStatus.clearGrade;
			// These stay zero unless a map is present. A boss map, read after the play map,
			// overwrites the stage number and time limit. The turn limit comes only from the play
			// map.
			int _nTotalStageNum = 0;
			int _nTimeLimit = 0;
			int _nTurnLimit = 0;

			// Normal or quest stage: the map is stored in SharedIngameData, its limits and flags
			// are copied, the start button is centered horizontally, the boss decoration is
			// hidden, and the star backgrounds are reset to the normal sprite.
			if( res.result.playMap != null )
			{
				_playMap = res.result.playMap;

				SharedIngameData.instance.playmap = res.result.playMap;

				_nTotalStageNum = SharedIngameData.instance.playmap.stageNum;
				_nTimeLimit = SharedIngameData.instance.playmap.timeLimit;
				_nTurnLimit = SharedIngameData.instance.playmap.turnLimit;

				m_bStoredMatchStage = res.result.playMap.matchStage;
				m_bStoreUnlimitStage = res.result.playMap.unlimitStage;

				_btnSolo.transform.localPosition = new Vector3(0 , _btnSolo.transform.localPosition.y , _btnSolo.transform.localPosition.z);
				transBossStage.gameObject.SetActive(false);

				// Stage numbers 10001 to 14000 get the quest decoration and title. For example,
				// 10001 is a quest stage and 14001 is not.
				if (10000 < _nStageNum && _nStageNum < 14001)
				{
					transQuestWorld.gameObject.SetActive(true);
					sprTitle.spriteName = Quest_Title_Spr_Name;
				}
				else
				{
					transQuestWorld.gameObject.SetActive(false);
					sprTitle.spriteName = Normal_Title_Spr_Name;
				}

				sprStarBG1.spriteName = Normal_Star_BG;
				sprStarBG2.spriteName = Normal_Star_BG;
				sprStarBG3.spriteName = Normal_Star_BG;
				if ( res.result.playMap.miniGame )
				{
					transBonusGameIcon.gameObject.SetActive(true);
				}
				else
				{
					transBonusGameIcon.gameObject.SetActive(false);
				}
			}

			// A boss map overrides the play-map styling: the bonus-game icon and quest decoration
			// are hidden, and the boss decoration, boss title and boss star backgrounds are used.
			if( res.result.bossPlayMap != null )
			{
				transBonusGameIcon.gameObject.SetActive(false);

				SharedIngameData.instance.bossStageInfo = res.result.bossPlayMap;
				_bossStageInfo = SharedIngameData.instance.bossStageInfo;

				_nTotalStageNum = _bossStageInfo.stageNum;
				_nTimeLimit = _bossStageInfo.timeLimit;

				transBossStage.gameObject.SetActive(true);
				transQuestWorld.gameObject.SetActive(false);
				sprTitle.spriteName = Boss_Title_Spr_Name;

				sprStarBG1.spriteName = Boss_Star_BG;
				sprStarBG2.spriteName = Boss_Star_BG;
				sprStarBG3.spriteName = Boss_Star_BG;
			}

			int BossNum = 0;
			bool showBoss = false;
			// Reads SharedIngameData rather than the reply. The boss type comes from the first
			// entry of bossMetas, so that array must not be empty when boss info is set.
			if (SharedIngameData.instance.bossStageInfo != null)
			{
				showBoss = true;
				BossNum = (int)SharedIngameData.instance.bossStageInfo.bossMetas[0].boss;
			}

			int ropeCount = 0;
			int emergencyCount = 0;
			bool matchStage = false;
			bool showQuestIcon = false;
			bool unlimitStage = false;
			bool prisonStage = false;

			if (res.result.playMap != null)
			{
				// Rope and ghost block counts are halved with integer division, so 7 rope blocks
				// give a ropeCount of 3.
				if (res.result.playMap.ropeBlocks != 0)
				{
					ropeCount = res.result.playMap.ropeBlocks / 2;
				}

				if (res.result.playMap.ghostBlocks != 0)
				{
					emergencyCount = res.result.playMap.ghostBlocks / 2;
				}

				if (res.result.playMap.matchStage)
				{
					matchStage = true;
				}

				if (res.result.playMap.unlimitStage)
				{
					unlimitStage = true;
				}


				if (res.result.playMap.prison)
				{
					prisonStage = true;
				}
			}

			//Quest Stage
			if (10000 < _nStageNum && _nStageNum < 14001)
			{
				showBoss = false;
				matchStage = false;
				showQuestIcon = true;
			}

			// The title and info use the stage number from the returned map, not _nStageNum.
			SetTitle(_nTotalStageNum, showQuestIcon, showBoss);
			_infoWindow.show(_nTotalStageNum, _nTimeLimit, _nTurnLimit , clearGrade , showBoss , ropeCount , emergencyCount , matchStage , showQuestIcon , unlimitStage , BossNum , prisonStage );

			if ( !showQuestIcon )
			{
				// Friends from the rankings are added to UserDB before the ranking widget is built
				// from the same stage status.
				for(int jj = 0;jj<res.result.stageStatus.friendRankings.Length;jj++)
				{
					UserDB.instance.add( res.result.stageStatus.friendRankings[jj].gameFriend );
				}
				// The ranking prefab is placed under this window at its origin with unit scale.
				// Its panel sorting order is one above this window's, so it draws on top.
				_ranking = (UnityEngine.Object.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_miniRanking")) as GameObject).AddComponent<UIStageRank>();
				_ranking.transform.parent = transform;
				_ranking.transform.localPosition = Vector3.zero;
				_ranking.transform.localScale = Vector3.one;
				_ranking.localY = -437;
				_ranking.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder + 1 ;
				_ranking.init(res.result.stageStatus);
			}

			//Item Reward
			STStageReward reward = StageIcons.findStageReward(_nStageNum);
			if (reward == null)
				Finder.findChild(transform, "container_0/ContainerStageInfo/specialReward").gameObject.SetActive(false);
			else
			{
				MCsvItem csvData = ProductInspector.instance.findItemRow(reward.goodsType);
				if (csvData != null)
				{
					UISprite icon = Finder.findChild<UISprite>(transform, "container_0/ContainerStageInfo/specialReward/icon");
					icon.spriteName = csvData.imgcode;

					var label = Finder.findChild<UILabel>(transform, "container_0/ContainerStageInfo/specialReward/contentBg/Label");
					label.text = reward.amount.ToString();
				}

			}

			// The window is marked initialized only after the reply has been applied.
			_initialized = true;

			// When param["auto_firstplay"] is true, the game starts at once without a button press
			// and the tutorial first-time event is recorded.
			if(param["auto_firstplay"] != null)
			{
				bool b_firstplay = System.Convert.ToBoolean(param["auto_firstplay"]);
				if(b_firstplay)
				{
					SoloGameStart();
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_06_tutorial);
				}
			}
		}

		/// <summary>
		/// Marks the game as single with no PvP mode and records the current world scene. It turns
		/// off device input, which _puzzleScene turns back on, posts any pending result to
		/// game/save with no callback, and then requests game/start.
		/// </summary>
		public void SoloGameStart()
		{
			SharedIngameData.instance.gameType = COOPCHECK.SINGLE ;
			SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.NONE;

			// Only the story and quest world scenes are recorded. From any other scene, the shared
			// scene keeps its previous value.
			if (SceneChanger.currentSceneName == SCENE.STORYWORLD.ToString())
			{
				SharedIngameData.instance.scene = SCENE.STORYWORLD;
			}
			else if (SceneChanger.currentSceneName == SCENE.QUESTWORLD.ToString())
			{
				SharedIngameData.instance.scene = SCENE.QUESTWORLD;
			}

			DeviceInputManager.instance.enable = false;
			if(_reqGameResult!=null)
			{
				Http httpReqGameResult = new Http();
				httpReqGameResult.addParam(_reqGameResult);
				httpReqGameResult.send("game/save", "post", null);
			}
			_requestGameStart();
		}

	
		/// <summary>
		/// Only the start button reacts. On match stages it sets coop mode and requests matchmaking
		/// for the shared playmap's stage number instead of starting solo.
		/// </summary>
		private void _onClickStart(MouseEvent2D evt)
		{
			if ( ReferenceEquals(evt.target, _btnSolo) )
			{
				if (!m_bStoredMatchStage)
				{
					SoloGameStart();
				}
				else
				{
					SharedIngameData.instance.gameType = COOPCHECK.COOP;
					SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.NORMAL_MATCH;
					_reqPvpMatch( SharedIngameData.instance.playmap.stageNum );
				}
			}
		}

		/// <summary>
		/// Stores the current equip selection in SharedIngameData and opens the coop invite window
		/// with that selection and the stage number.
		/// </summary>
		private void _showUIInviteCoop()
		{
			SharedIngameData.instance.usedEquipItemList = _itemWindow.stEquipStateList;

			WindowParam wp = new WindowParam();

			wp.aniType = WindowAniType.THREAD_DROP;
			wp["stEquipStateList"] = _itemWindow.stEquipStateList;
			wp["stageNum"] = _nStageNum;

			WindowsManager.instance.show<UIInviteCoop>("ui/ui_inviteCoop" , wp);
		}

		private void _onCloseTutorial( BaseModel m )
		{
			_showUIInviteCoop();
		}

		/// <summary>
		/// Requests matchmaking with a GET carrying difficulty EASY, mode 2 and the stage number.
		/// The reply goes to _onLoadPvpMatch.
		/// </summary>
		private void _reqPvpMatch(int nStageNum)
		{
			Http httpPvp = new Http();
			httpPvp["difficulty"] = "EASY";

			httpPvp["mode"] = 2;
			httpPvp["stageNum"] = nStageNum;

			httpPvp.send("match/matchMaking", "get", _onLoadPvpMatch);
		}

		/// <summary>
		/// Records the last played stage and copies the match join token into SharedPVPJoinData,
		/// then opens the PvP room window.
		/// </summary>
		private void _onLoadPvpMatch(Response res)
		{
			Player.instance.lastPlayedStageNum = _nStageNum;
			_setMatchData(res.result.matchJoinToken);

			_showPvPRoomWindow();
		}


		/// <summary>
		/// Opens the PvP room window in coop game type. The scene is recorded only when the current
		/// scene is the story world.
		/// </summary>
		private void _showPvPRoomWindow()
		{

			if (SceneChanger.currentSceneName == SCENE.STORYWORLD.ToString())
			{ 
				SharedIngameData.instance.scene = SCENE.STORYWORLD;
			}

			SharedIngameData.instance.gameType = COOPCHECK.COOP;
			WindowParam wp = new WindowParam();

			wp.aniType = WindowAniType.THREAD_DROP;

			WindowsManager.instance.show<StagePVPRoomWindow>("ui/ui_roomPVPWindow", wp);
		}

	
		/// <summary>
		/// Asks the server to start the stage with the equip items chosen in the item window. The
		/// reply goes to _onResponseGameStart.
		/// </summary>
		private void _requestGameStart()
		{
			Http http = new Http();

			// This local param hides the window's param field for the rest of the method.
			STGameStart param = new STGameStart();
			param.stageNum = _nStageNum;
			param.clientRandom = "unity-dummy";
			param.usedGoods = _itemWindow.stEquipStateList;

			http.addParam(param);

			http.send("game/start", "get", _onResponseGameStart);
		}
	
		public override System.Collections.IEnumerator threadClose()
		{
			MonoConsole.log("threadClose");

			return base.threadClose();
		}

		/// <summary>
		/// Records first-time events for stages 1 to 5, 10 and 15, and retention events for stages
		/// 10001 and 11001. Other stage numbers record neither.
		/// </summary>
		private void _onResponseGameStart(Response response)
		{
			Player.instance.lastPlayedStageNum = _nStageNum;

			//Start firstExperience AdBrix
			switch (_nStageNum)
			{
				case 1:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_07_clear);

					break;
				case 2:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_09_stage2);

					break;
				case 3:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_10_stage3);

					break;
				case 4:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_11_stage4);

					break;
				case 5:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_12_stage5);

					break;
				case 10:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_13_stage10);

					break;
				case 15:
					BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_14_stage15);

					break;
			}

			if (10001 == _nStageNum)
			{
				BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.battle_coin);
			}
			else if (11001 == _nStageNum)
			{
				BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.battle_sausage);
			}
			//End firstExperience AdBrix



			//----------------------------------------------------------------Sound and Scene
			ButtonForNGUI.globalEnable = false;

			// pvpMode is saved before the clear calls and written back afterwards. The play map
			// and boss info cached on this window are restored the same way.
			SharedPVPJoinData.PVPMode pvpMode = SharedPVPJoinData.instance.pvpMode;

			SharedIngameData.instance.usedEquipItemListInit();
			SharedIngameData.instance.clear();
			SharedPVPJoinData.instance.clear();
			SharedIngameData.instance.playmap = _playMap;
			SharedIngameData.instance.bossStageInfo = _bossStageInfo;
			// The game key, treasure-box key, freeze seconds and block exp all come from the
			// game/start reply.
			SharedIngameData.instance.gameKey = response.result.gameStartResult.gameKey;

			SharedIngameData.instance.m_bIsTreasureKey = response.result.gameStartResult.treasureBoxKey;
			SharedIngameData.instance.timeFreezeSeconds = response.result.gameStartResult.timeFreezeSeconds;
			SharedIngameData.instance.characterBlockExp = response.result.gameStartResult.characterBlockExp;
			SharedPVPJoinData.instance.pvpMode = pvpMode;
			SharedIngameData.instance.usedEquipItemList = _itemWindow.stEquipStateList;

			// The start effect is placed under this window, 200 panel depths above it, on the same
			// layer and at a fixed offset below center.
			GameObject singleEff = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("storyworld/singleHeartEff")) as GameObject;
			singleEff.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 200;
			singleEff.transform.parent = transform;
			singleEff.transform.localPosition = new Vector3(0, -330, 0);
			singleEff.transform.localRotation = Quaternion.identity;
			singleEff.transform.localScale = Vector3.one;

			SoundManager.instance.playSE("se_game_start");
			singleEff.gameObject.layer = gameObject.layer;
			
			StopCoroutine(_puzzleScene());
			StartCoroutine(_puzzleScene());

			StopCoroutine(_startButtonAniPlay());
			StartCoroutine(_startButtonAniPlay());
		}

		IEnumerator _startButtonAniPlay()
		{
			yield return new WaitForSeconds(0.3f);
		}
		
		/// <summary>
		/// Waits 1.5 seconds, then turns device input back on after SoloGameStart turned it off,
		/// and switches to the puzzle scene.
		/// </summary>
		IEnumerator _puzzleScene()
		{

			yield return new WaitForSeconds(1.5f);
			DeviceInputManager.instance.enable = true;
			
			SceneChanger.instance.change(SCENE.PUZZLE, true, false);        //씬 변경..

		}


		/// <summary>
		/// Handles a cooperation matchmaking reply by storing the join token first. The host
		/// converts the stage blocks to puzzle data, serializes the one-element map array to JSON
		/// and posts it with the match key to match/stage/init. A guest stores the map unconverted
		/// and opens the cooperation window at once.
		/// </summary>
		private void _onLoadCooperationMaking(Response res)
		{
			Player.instance.lastPlayedStageNum = _nStageNum;
			SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.COOPERATION_NORMAL;
			_setMatchData(res.result.matchJoinToken);

			STPlayMap convertPlayMap = res.result.stageInfo;

			if (SharedPVPJoinData.instance.joinToken.host)
			{
				convertPlayMap.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(convertPlayMap.blocks, convertPlayMap.pairs);
				SharedPVPJoinData.instance.pvpPlaymap = new STPlayMap[] { convertPlayMap };
				string jsonPvpPlaymap = JsonFx.Json.JsonWriter.Serialize(SharedPVPJoinData.instance.pvpPlaymap);

				STCoopStageInit sciObj = new STCoopStageInit();
				sciObj.matchKey = SharedPVPJoinData.instance.joinToken.matchKey;
				sciObj.stageInfos = jsonPvpPlaymap;

				Http http = new Http();
				http.addParam(sciObj);
				http.send("match/stage/init", "post", _onResponseCoopInitStage);
			}
			else
			{
				SharedPVPJoinData.instance.pvpPlaymap = new STPlayMap[] { convertPlayMap };
				_createCooperationWindow();
			}
		}


		/// <summary>
		/// Stores the equip selection in SharedIngameData and opens the cooperation room with it,
		/// with _onCooperationCancel as the close handler.
		/// </summary>
		private void _createCooperationWindow()
		{
			SharedIngameData.instance.usedEquipItemList = _itemWindow.stEquipStateList;

			WindowParam wp = new WindowParam();
			wp.onClose = _onCooperationCancel;
			wp["equipItem"] = SharedIngameData.instance.usedEquipItemList;
			wp.aniType = WindowAniType.THREAD_DROP;
			wp.autoCloseViaCancelKey = false;

			WindowsManager.instance.show<CooperationWindow>("ui/ui_roomCooperationWindow", wp);
		}

		private void _onCooperationCancel(BaseModel m)
		{
		}

		/// <summary>
		/// The cooperation window opens only for code 200 with msg SUCCESS. Any other outcome goes
		/// to _resetCooperationMakingData.
		/// </summary>
		private void _onResponseCoopInitStage(Response response)
		{
			if (response.code == 200)
			{
				switch (response.msg)
				{
					case "SUCCESS":
						_createCooperationWindow();
						// 쿼리 끝났을 때 룸 윈도우를 닫진 않는다.
						break;
					default:
						_resetCooperationMakingData();
						break;
				}
			}
			else
			{
				_resetCooperationMakingData();
			}
		}
		private void _resetCooperationMakingData()
		{
		}
		 

		/// <summary>
		/// Copies each join-token field from the match reply into SharedPVPJoinData.joinToken,
		/// which must already exist.
		/// </summary>
		private void _setMatchData(STMatchJoinToken matchData)
		{
			SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
			SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
			SharedPVPJoinData.instance.joinToken.token = matchData.token;
			SharedPVPJoinData.instance.joinToken.key = matchData.key;
			SharedPVPJoinData.instance.joinToken.host = matchData.host;
			SharedPVPJoinData.instance.joinToken.matchType = matchData.matchType;//contentType -> matchType, false : DUAL , true : COOP
			SharedPVPJoinData.instance.joinToken.bossCooperation = matchData.bossCooperation;
			SharedPVPJoinData.instance.joinToken.stageNum = matchData.stageNum;
		}
	

		/// <summary>
		/// When param["pause"] is present and false, returns to the quest world for shared stage
		/// numbers 10001 to 14000. Otherwise it returns to the story world, including when no play
		/// map is shared. When pause is true or absent, no scene change happens here.
		/// </summary>
		private void _onClickClose(MouseEvent2D evt)
		{
			if(param["pause"] != null) 
			{
				if( (bool)param["pause"] ); //nothing.
				else
				{
					if(SharedIngameData.instance.playmap != null)
					{
						if (10000 < SharedIngameData.instance.playmap.stageNum && SharedIngameData.instance.playmap.stageNum < 14001)
							SceneChanger.instance.change(SCENE.QUESTWORLD, true, false);
						else
							SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
					}
					else
						SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
				}
			}

			// A single-player game opened with a web socket client leaves the socket session when
			// the window closes.
			if (param["isWebSocketClient"] != null )
			{
				if ((bool)param["isWebSocketClient"])
				{
					if (SharedIngameData.instance.gameType == COOPCHECK.SINGLE)
					{
						WebSocketClient.instance.sendLeave();
						WebSocketClient.instance.hide();
					}
				}
			}

			// lobbyCharacter is written into param before hide. It is false only when the window
			// was opened from the worldShortcut panel.
			string panelpos = System.Convert.ToString(param["panelpos"]);
			if ("worldShortcut" == panelpos)
			{
				param["lobbyCharacter"] = false;
			}
			else
			{
				param["lobbyCharacter"] = true;
			}

			hide();
		}
	}
}
