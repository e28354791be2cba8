/*
 * Shows the end-of-match result window for PVP modes and routes the player to the next scene. init
 * posts the finished match to "match/save", and _onResponseResult fills one item per player
 * record, marks the local player's slot and win flag, and then shows item 0 in the best-player
 * panel. The home and close buttons go back to a scene chosen by pvpMode. Retry sends a rematch
 * over the socket and waits, while another match starts a server request whose success handlers
 * store the join token and change scene. SharedPVPJoinData.instance.pvpMode drives the item count,
 * request routing and target scenes, so it must already be set when _onAwake runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;

namespace Game {
	/// <summary>
	/// 최고점수 자랑하며 보상 받기 하는 윈도우
	/// </summary>

	public class UIBattleBestPlayer : MonoWindow {
		/// <summary>
		/// Records which new-game request was last started; _setMatchData copies the server slot
		/// position only when this is RETRY, which _newGameMatch sets (reached from the
		/// another-match button), while _newGameCreate sets ANOTHERMATCH.
		/// </summary>
		private enum State {
			NONE,
			RETRY,
			ANOTHERMATCH,
		}

		private Animator _animator;

		private Spine.Unity.SkeletonAnimation _skBestPlayerCharacter;
		private UILabel _txtBestPlayerName;
		private UILabel _txtBestPlayerWord;
		private UILabel _txtBestPlayerScore;
		private UISprite _txtBestPlayerRewardIcon;
		private UILabel _txtPoints;

		/// <summary>
		/// Collected from under Effect2/SubParticles; _initSortingOrder moves each one to the
		/// Window sorting layer, one above this window's order.
		/// </summary>
		private ParticleSystem[] _subParticles;

		/// <summary>
		/// Game key, remaining seconds and cleared flag come from the window param in init and are
		/// only forwarded into the save request.
		/// </summary>
		private string _sGameKey;
        private List<Api.STGoodsList> _usedGoods;
        private float _fRemainSeconds;
		private bool _cleared;

		private ButtonForNGUI _btnClose;
		private ButtonForNGUI _btnRetry;
		private ButtonForNGUI _btnAnotherMatch;
		private ButtonForNGUI _btnHome;
		/// <summary>
		/// One entry per player slot, sized by _getItemCount; record i of the save response is
		/// shown in item i, and item 0 is the one read as the best player.
		/// </summary>
		private UIBattleBestPlayerItem[] _items;

        /// <summary>
        /// Tutorial rewards from the save response, handed to the tutorial reward dialog in
        /// onEndAnimation.
        /// </summary>
        private Api.STGoodsList[] _tutorialReward;

        /// <summary>
        /// Set in _onResponseResult from the local player's winner flag; it picks which tutorial
        /// message onEndAnimation shows.
        /// </summary>
        private bool _WinIsMine;
		private State _state = State.NONE;
		/// <summary>
		/// Taken from the save response; in FOUR mode a value below 1 blocks both retry and another
		/// match in _onClickBtn.
		/// </summary>
		private int _match4pPlayCount;

		/// <summary>
		/// Resolves child widgets by fixed hierarchy paths, wires all four buttons to the single
		/// _onClickBtn handler (which tells them apart by evt.target), and builds the player items.
		/// The items must exist before the save response arrives, because _onResponseResult indexes
		/// them.
		/// </summary>
		protected override void _onAwake() {
			base._onAwake();

			_animator = GetComponent<Animator>();

			_skBestPlayerCharacter	= Finder.findChild<Spine.Unity.SkeletonAnimation>(transform, "character");
			_txtBestPlayerName		= Finder.findChild<UILabel>(transform, "name/Label");
			_txtBestPlayerWord		= Finder.findChild<UILabel>(transform, "Character_lines/txtBestWord");
			_txtBestPlayerScore		= Finder.findChild<UILabel>(transform, "popup/bestScore/score");
			_txtBestPlayerRewardIcon= Finder.findChild<UISprite>(transform, "popup/bestScore/icon");
			_txtPoints				= Finder.findChild<UILabel>(transform, "popup/bestScore/txtPoints");

			_subParticles = Finder.findChild(transform, "Effect2/SubParticles").GetComponentsInChildren<ParticleSystem>();

			_animator.enabled = false;

			_btnClose				= Finder.findChild<ButtonForNGUI>(transform, "btnClose");
			_btnRetry				= Finder.findChild<ButtonForNGUI>(transform, "popup/btnRetry");
			_btnAnotherMatch		= Finder.findChild<ButtonForNGUI>(transform, "popup/btnAnotherMatch");
			_btnHome				= Finder.findChild<ButtonForNGUI>(transform, "popup/btnHome");


			_btnClose.onMouseClick				= _onClickBtn;
			_btnRetry.onMouseClick				= _onClickBtn;
			_btnAnotherMatch.onMouseClick		= _onClickBtn;
			_btnHome.onMouseClick				= _onClickBtn;

			_items = new UIBattleBestPlayerItem[_getItemCount()];
			_generateItems(_items.Length);

			// Marks the shared in-game state as being in the result phase.
			SharedIngameData.instance.pvpResultState = PVPRESULT_STATE.RSULT;
 		}
		/// <summary>
		/// 생성할 아이템의 갯수를 구한다
		/// 2인,4인 pvp 인원에 따라 나눠줌
		/// </summary>
		/// <returns>The item count.</returns>
		private int _getItemCount() {
			// ONE and COOPERATION_ONEONONE give 2 slots; FOUR, TEAM and COOPERATION_TEAM give 4.
			switch( SharedPVPJoinData.instance.pvpMode ) {
				case SharedPVPJoinData.PVPMode.ONE :
				case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE :
				return 2;

				case SharedPVPJoinData.PVPMode.FOUR :
				case SharedPVPJoinData.PVPMode.TEAM :
				case SharedPVPJoinData.PVPMode.COOPERATION_TEAM :
				return 4;
			}

			// Any other mode returns 0, and _generateItems then logs an error and creates no
			// items.
			MonoConsole.error("invalid type pvpMode");
			return 0;
		}

		/// <summary>
		/// Sorting order is set first, so it applies even when the param is missing or lacks
		/// "gamekey"; in that case no save request is sent from here.
		/// </summary>
		public override void init() {
			base.init();
			_initSortingOrder();
			if ( null == param || null == param["gamekey"] ) {
				return;
			}

			_sGameKey = param["gamekey"].ToString();
            _usedGoods = param["usedGoods"] as List<Api.STGoodsList>;
            // If the param values are null, Convert yields 0 and false.
            _fRemainSeconds = Convert.ToSingle( param["remainSeconds"] );
			_cleared = Convert.ToBoolean( param["cleared"] );

            // Most fields are fixed constants; only the game key, remaining seconds, cleared flag,
            // combo counts from ScenePuzzle and used goods come from the finished match.
            Api.STPvpEnd data               = new Api.STPvpEnd();
			data.stageNUm                   = 0;
			data.gamekey                    = _sGameKey;
			data.remainSeconds              = _fRemainSeconds.ToString();
			data.cleared                    = _cleared;
			data.timeExtendItem10Used       = false;
			data.timeExtendItem20Used       = false;
			data.usedItemsStr               = string.Empty;
			data.fiveComboCount             = ScenePuzzle.Instance.FiveComboCount;
			data.tenComboCount              = ScenePuzzle.Instance.TenComboCount;
			data.clearedBlockPairCount      = 0;
			data.clearedMatchExpPairCount   = 0;
			data.timeExtend2Item10Used      = false;
			data.timeExtend2Item20Used      = false;
			// usedGoods is assigned only for a non-empty list, so a null or empty list leaves the
			// field at its default.
			if ( null != _usedGoods && 0 < _usedGoods.Count ) {
				data.usedGoods              = _usedGoods;
			}
			data.npcClearBlocks             = 0;
            
			Http http = new Http();
			http.addParam( data );
			// The reply goes to _onResponseResult, which fills the items and starts the animation.
			http.send( "match/save", "post", _onResponseResult );
		}
		/// <summary>
		/// 창이 파괴될때
		/// </summary>
		protected override void _onDestroy () {
			// Detaches the item handlers and three of the buttons, then leaves the socket room and
			// hides the socket client. This adds to the leave calls made in _goMain and in the
			// new-game success handlers.
			base._onDestroy ();

			for( int i = 0; i < _items.Length; i++ ) {
				if( null != _items[i].onMouseClick) {
					_items[i].onMouseClick -= _onClickItem;
				}
			}

			_btnClose.onMouseClick -= _onClickBtn;
			_btnRetry.onMouseClick -= _onClickBtn;
			_btnAnotherMatch.onMouseClick -= _onClickBtn;
			WebSocketClient.instance.sendLeave ();
			WebSocketClient.instance.hide();
		}

		/// <summary>
		/// 텍스트 초기화
		/// </summary>
		private void _labelInitialized() {
			UILabel lbl = Finder.findChild<UILabel>(transform, "container_1/btnAnotherMatch/Label");
			lbl.text = Languages.instance.find("BATTLE_LABEL_BATTLERESULT_FINDROOM");
		}

		/// <summary>
		/// Close callback of the rematch wait window: re-enables both buttons and shows a
		/// cancellation message whose close leads to _onRematchFailed and so to the main scene.
		/// </summary>
		private void _onInviteMessage(BaseModel m) {
			_btnRetry.enable = true;
			_btnAnotherMatch.enable = true;
			WindowParam param = new WindowParam ();
			param ["msg"] = Languages.instance.find( "PVP_RESULT_INVITE_CANCEL" );
			param.aniType = WindowAniType.THREAD_DROP;
            param.onClose = _onRematchFailed;
			WindowsManager.instance.ShowMsgDialog (param);
		}

		/// <summary>
		/// Ignores its model, so the home and close buttons can call it with null.
		/// </summary>
		private void _onRematchFailed(BaseModel m) {
            _goMain();
		}
		/// <summary>
		/// 한번 더!
		/// </summary>
		private void goAnotherMath() {
			// Maps pvpMode to a player count: ONE and COOPERATION_ONEONONE give 2, FOUR, TEAM and
			// COOPERATION_TEAM give 4, and any other mode leaves 0. The count is passed to
			// _newGameMatch, which uses the matchmaking endpoints and sets the state to RETRY.
			int mode = 0;
			if( SharedPVPJoinData.PVPMode.ONE == SharedPVPJoinData.instance.pvpMode) {
				mode = 2;
			} else if( SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR ) {
				mode = 4;
			} else if( SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.TEAM ) {
				mode = 4;
			} else if( SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_TEAM ) {
				mode = 4;
			} else if( SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE ) {
				mode = 2;
			}

			_newGameMatch(mode);
		}
		/// <summary>
		/// 재경기
		/// </summary>
		private void goRetry() {
            // The rematch goes over the socket, and the wait window opened next reports the
            // outcome through its close callback, _onInviteMessage.
            WebSocketClient.instance.sendRematch ();
			WindowParam param = new WindowParam ();
			param ["msg"] = Languages.instance.find( "PVP_RESULT_INVITE_WAIT" );
            param.onClose = _onInviteMessage;
			this.param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.dialogue<PVPResultInviteWaitWindow> ( "ui/ui_pvpResultInviteWaitWindow", param, true ) ;
		}
		/// <summary>
		/// 버튼 클릭
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void _onClickBtn( MouseEvent2D evt ) {
			// The checks run in order. Home and close exit regardless of hearts; then a heart
			// total of 0 or less stops everything; then FOUR mode needs _match4pPlayCount of at
			// least 1; only after that do retry or another match run. Example: FOUR mode, 3 hearts
			// and a count of 0 shows the daily-end message, and closing it goes to _goMain.
			if( _btnHome == evt.target ) {
				Player.instance.isContinuousPlay = false;
				_onRematchFailed(null);
				return;
			}

			if( _btnClose == evt.target ) {
				Player.instance.isContinuousPlay = false;
				_onRematchFailed( null );
				return;
			}

			if( Player.instance.m.totalHeart <= 0 ) {
				//하트 없는 경우 창닫기.
				string msg = Languages.instance.find( "LACK_OF_HEART_STAY" ) + "\n" + Languages.instance.find( "LACK_OF_HEART_GO" );
				WindowsManager.instance.ShowMsgAskDialog( msg, _paramCloseNoHeart, WindowAniType.THREAD_DROP );
				return;
			}

			// The daily limit applies only to FOUR mode; TEAM and the cooperation modes skip it.
			if( SharedPVPJoinData.PVPMode.FOUR == SharedPVPJoinData.instance.pvpMode ) {
				if( 1 > _match4pPlayCount )
				{
					string msg = Languages.instance.find( "EVERYDAY_MATCH_4P_END" ) + "\n" + Languages.instance.find( "LOBBY_GO" );
					WindowsManager.instance.ShowMsgDialog( msg, _paramClose, WindowAniType.THREAD_DROP );
					return;
				}
			}

			if( _btnAnotherMatch == evt.target ) {
				goAnotherMath();
			}

			if( _btnRetry == evt.target ) {
				goRetry();
			}
		}

		/// <summary>
		/// Reply of the no-heart ask dialog. A true "ok" opens the shop on its heart state, while
		/// anything else, including a missing value that converts to false, returns to the main
		/// scene.
		/// </summary>
		private void _paramCloseNoHeart( BaseModel m ) {
			bool ok = Convert.ToBoolean( m[ "ok" ] );
			if( ok ) {
				//상점이동
				WindowParam param = new WindowParam();
				param.aniType = WindowAniType.THREAD_DROP;
				param[ "state" ] = "heart" ;
				WindowsManager.instance.show<UIShop2018>( "ui/ui_shop_2018", param, true, true );
			} else {
				_goMain();
			}
		}

		private void _paramClose( BaseModel m ) {
			_goMain();
		}

		/// <summary>
		/// Re-enables the buttons, leaves the socket room and clears isContinue before changing
		/// scene. ONE goes to STORYWORLD while the CHARACTERSHOP tutorial is playing and to LEAGUE
		/// otherwise, and FOUR goes to EVERYDAY. For other modes this method changes no scene.
		/// </summary>
		private void _goMain() {
			_btnRetry.enable		= true;
			_btnAnotherMatch.enable = true;
			WebSocketClient.instance.sendLeave();
			WebSocketClient.instance.hide();
			SharedPVPJoinData.instance.isContinue = false;
			switch( SharedPVPJoinData.instance.pvpMode ) {
				case SharedPVPJoinData.PVPMode.ONE :
					if (TutorialManager.instance.GetCurrentPlayingTutorial() == TutorialStep.CHARACTERSHOP)
					{
						SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
					}
					else {
						SceneChanger.instance.change(SCENE.LEAGUE, true, false);
					}
				break;

				case SharedPVPJoinData.PVPMode.FOUR :
					SceneChanger.instance.change(SCENE.EVERYDAY, true, false);
				break;
			}
		}

		/// <summary>
		/// Sets ANOTHERMATCH so that _setMatchData keeps the current slot number. ONE and FOUR call
		/// "match/create"; team modes go through APIDelegator with a create flag of true, and
		/// one-on-one cooperation with false and 2 players.
		/// </summary>
		private void _newGameCreate( int num ) {
			_state = State.ANOTHERMATCH;
			Http http = new Http ();
			Api.STPvpMatch matchInfo = new Api.STPvpMatch ();
			matchInfo.difficulty = "EASY";
			matchInfo.mode = num;

			http.addParam ( matchInfo );

            switch ( SharedPVPJoinData.instance.pvpMode ) {
                case SharedPVPJoinData.PVPMode.ONE:
			        http.send( "match/create", "get", _onNewGameResponse );
				break;

				case SharedPVPJoinData.PVPMode.FOUR:
					http.send( "match/create", "get", _onNewGameResponse );
				break;

				case SharedPVPJoinData.PVPMode.TEAM:
					APIDelegator.RequestTeamCreateOrMaking( true, 4, _onNewGameResponse );
				break;

				case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
					APIDelegator.RequestTeamCooperationCreateOrMaking( true, 4, _onPVPTeamCooperationResponse );
				break;

				case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
					APIDelegator.RequestOneOnOneCooperationCreateOrMaking( false, 2, _onPVPOneOnOneCooperationResponse );
				break;
            }
		}

		/// <summary>
		/// Same routing as _newGameCreate, but it uses "match/matchMaking" and a create flag of
		/// false, and it sets RETRY so the slot position from the server is stored.
		/// </summary>
		private void _newGameMatch( int num ) {
			_state = State.RETRY;
			Http http = new Http ();
			Api.STPvpMatch matchInfo = new Api.STPvpMatch ();
			matchInfo.difficulty = "EASY";
			matchInfo.mode = num;

			http.addParam ( matchInfo );
			switch ( SharedPVPJoinData.instance.pvpMode ) {
				case SharedPVPJoinData.PVPMode.ONE:
					http.send( "match/matchMaking", "get", _onNewGameResponse );
				break;

				case SharedPVPJoinData.PVPMode.FOUR:
					http.send( "match/matchMaking", "get", _onNewGameResponse );
				break;

				case SharedPVPJoinData.PVPMode.TEAM:
					APIDelegator.RequestTeamCreateOrMaking( false, 4, _onNewGameResponse);
				break;

				case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
					APIDelegator.RequestTeamCooperationCreateOrMaking( false, 4, _onPVPTeamCooperationResponse );
				break;

				case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
					APIDelegator.RequestOneOnOneCooperationCreateOrMaking( false, 2, _onPVPOneOnOneCooperationResponse );
				break;
			}
		}

		/// <summary>
		/// Acts only when msg is "SUCCESS" and does not check the code; on any other reply nothing
		/// changes. On success it stores the token, sets isContinue, picks LEAGUE for ONE and
		/// BATTLEWORLD for every other mode, and leaves the socket before changing scene.
		/// </summary>
		private void _onNewGameResponse( Api.Response res) {
			if( res.msg == "SUCCESS" ) {
				_setMatchData (res.result.matchJoinToken);
				SharedPVPJoinData.instance.isContinue = true;

				switch( SharedPVPJoinData.instance.pvpMode ) {
					case SharedPVPJoinData.PVPMode.ONE :
						SharedIngameData.instance.scene = SCENE.LEAGUE;
					break;
					default :
						SharedIngameData.instance.scene = SCENE.BATTLEWORLD;
					break;
				}

				SharedIngameData.instance.gameType = COOPCHECK.COOP;
				WebSocketClient.instance.sendLeave ();
				WebSocketClient.instance.hide();
				SceneChanger.instance.change(SharedIngameData.instance.scene, true, false);
				_btnRetry.enable		= true;
				_btnAnotherMatch.enable = true;
			}
		}

		/// <summary>
		/// When the server returns stage infos, each map's blocks and pairs are converted to puzzle
		/// data and stored both in a local array for the stage-init request and in
		/// SharedPVPJoinData.pvpPlaymap. The scene change then waits for _onResponseCoopInitStage.
		/// Without stage infos it changes scene at once, without leaving the socket or setting
		/// isContinue.
		/// </summary>
		private void _onPVPTeamCooperationResponse( Api.Response res) {
			if( res.code == 200 && res.msg == "SUCCESS" ) {
				if ( null != res.result.stageInfos ) {
					List<Api.STPlayMap> stageMapList = res.result.stageInfos;
					Api.STPlayMap[] stageMapData = new Api.STPlayMap[ stageMapList.Count ];
					SharedPVPJoinData.instance.pvpPlaymap = new Api.STPlayMap[ stageMapList.Count ];

					for( int i = 0; i < stageMapList.Count; i++ ) {
						Api.STPlayMap map = stageMapList[ i ];
						map.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData( map.blocks, map.pairs );
						stageMapData[ i ] = map;
						SharedPVPJoinData.instance.pvpPlaymap[ i ] = map;
					}

					APIDelegator.RequestMatchStageInit( res.result.matchJoinToken.matchKey, stageMapData, _onResponseCoopInitStage );
					_setMatchData ( res.result.matchJoinToken );
				}
				else {
					_setMatchData (res.result.matchJoinToken);
					SharedIngameData.instance.gameType = COOPCHECK.COOP;
					SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
				}
			}
		}

		/// <summary>
		/// Same flow as the team cooperation handler, used for one-on-one cooperation.
		/// </summary>
		private void _onPVPOneOnOneCooperationResponse( Api.Response res) {
			if( res.code == 200 && res.msg == "SUCCESS" ) {
				if ( null != res.result.stageInfos ) {
					List<Api.STPlayMap> stageMapList = res.result.stageInfos;
					Api.STPlayMap[] stageMapData = new Api.STPlayMap[ stageMapList.Count ];
					SharedPVPJoinData.instance.pvpPlaymap = new Api.STPlayMap[ stageMapList.Count ];

					for( int i = 0; i < stageMapList.Count; i++ ) {
						Api.STPlayMap map = stageMapList[ i ];
						map.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData( map.blocks, map.pairs );
						stageMapData[ i ] = map;
						SharedPVPJoinData.instance.pvpPlaymap[ i ] = map;
					}

					APIDelegator.RequestMatchStageInit( res.result.matchJoinToken.matchKey, stageMapData, _onResponseCoopInitStage );
					_setMatchData ( res.result.matchJoinToken );
				}
				else {
					_setMatchData (res.result.matchJoinToken);
					SharedIngameData.instance.gameType = COOPCHECK.COOP;
					SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
				}
			}
		}

		/// <summary>
		/// Runs after the cooperation stage init succeeds, with code 200 and "SUCCESS"; only then
		/// is the continue flag set, the socket left and BATTLEWORLD loaded.
		/// </summary>
		private void _onResponseCoopInitStage( Api.Response res ) {
			if( res.code == 200 && res.msg == "SUCCESS" ) {
				SharedPVPJoinData.instance.isContinue = true;

				WebSocketClient.instance.sendLeave ();
				WebSocketClient.instance.hide();
				SharedIngameData.instance.gameType = COOPCHECK.COOP;
				SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
				_btnRetry.enable		= true;
				_btnAnotherMatch.enable = true;
			}
		}

		/// <summary>
		/// Copies each join-token field into the shared join token; slotNum is overwritten only in
		/// the RETRY state.
		/// </summary>
		private void _setMatchData( Api.STMatchJoinToken matchData ) {
			SharedPVPJoinData.instance.joinToken.matchKey	= matchData.matchKey;
			SharedPVPJoinData.instance.joinToken.uri		= matchData.uri;
			SharedPVPJoinData.instance.joinToken.token		= matchData.token;
			SharedPVPJoinData.instance.joinToken.key		= matchData.key;
			SharedPVPJoinData.instance.joinToken.host		= matchData.host;
			SharedPVPJoinData.instance.joinToken.equipItems	= matchData.itemSlots;

			if( State.RETRY == _state ) {
				SharedPVPJoinData.instance.slotNum			= matchData.position;
			}
		}

		/// <summary>
		/// 소팅 오더를 초기화한다
		/// </summary>
		private void _initSortingOrder() {
			// One above this window's order, for example window order 10 puts the character and
			// the sub particles at 11, so they draw over the window.
			_skBestPlayerCharacter.GetComponent<MeshRenderer>().sortingOrder = sortingOrder+1;
			//서브 파티클 소팅 오더 초기화
			for( int i = 0; i < _subParticles.Length; i++ ) {
				LayerManager.ChangeSortingLayer( _subParticles[i], LayerManager.SortingLayers.Window, sortingOrder+1 );
			}
		}

		/// <summary>
		/// A null or failed reply, or one without records, is logged and returns early, which
		/// leaves the animator disabled and the window uninitialized.
		/// </summary>
		private void _onResponseResult( Api.Response res ) {
			if( null == res || res.msg != "SUCCESS" ) {
				MonoConsole.error( "_onResponseResult Api Response cannot be null and must sucess" );
				return;
			}

			Api.STMatchResult matchResult	= res.result.matchResult;
			if( null == matchResult || null == matchResult.userMatchRecords ) {
				MonoConsole.error( "matchResult cannot be null" );
				return;
			}

			_match4pPlayCount	= res.result.matchResult.match4pPlayCount;
            _tutorialReward     = res.result.matchResult.tutorialRewards;

			for( int i = 0; i < matchResult.userMatchRecords.Length; i++ ) {
				// A record counts as the local player only when its gameFriend is present and its
				// mid matches the player's mid.
				bool isMe = matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend != null && matchResult.userMatchRecords[i].userMatch.matchRanking.gameFriend.mid == Player.instance.m.mid;

				if( isMe ) {
					if (matchResult.userMatchRecords[i].winner) {
						_WinIsMine = true;
						// The effect is loaded, parented under this window and renamed, and is
						// then found again by that name to play its particle system.
						GameObject wind = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/clearEffect"));
						wind.transform.parent = transform;
						wind.name = "clearEffect";
						ParticleSystem particle = Finder.findChild<ParticleSystem>(transform, "clearEffect");
						particle.Play();
					}
					else {
						_WinIsMine = false;
					}

					// Record i goes to item i, so the record count must not exceed the item count
					// from _getItemCount.
					_items[i]._setMyslot();
				}

				_items[i].bWinner				= matchResult.userMatchRecords[i].winner;
				_items[i].setLabelResultType();
				_items[i].userMatchRecord		= matchResult.userMatchRecords[i];
			}

			// Enabled only after items are filled, so the result animation never plays over empty
			// data, and before the best player is filled so its clips can be read.
			_animator.enabled = true;
			// A zero-time update applies the controller's entry state right away instead of on the
			// next frame.
			_animator.Update(0f);
			_initBestPlayer();
			_initialized = true;

			// The handler removes itself after the first "cancel" event.
			SingletonMonoDispatchObject<SocketPassage>.Instance.AddEventListener("cancel", onEventSocketPassage);
		}

		/// <summary>
		/// 베스트 플레이어 정보 갱신
		/// </summary>
		private void _initBestPlayer() {
			// Item 0 is the best player; its own GameObject was hidden in _generateItems, and this
			// panel shows it instead. Outside the FRIENDS league the score is shown with "N0"
			// grouping (for example 12345 becomes "12,345") next to the points label. In FRIENDS
			// the first reward amount and its icon are shown, so at least one reward is required.
			if( _items[0] == null || _items[0].userMatchRecord == null || _items[0].userMatchRecord.userMatch == null ||
				_items[0].userMatchRecord.userMatch.matchRanking == null ) {
				MonoConsole.error( "item and item data cannot be null" );
				return;
			}

			Api.STMatchRanking bestPlayer		= _items[0].userMatchRecord.userMatch.matchRanking;
			MCharacter bestPlayerCharacter		= CharacterInspector.instance.findCharacter( bestPlayer.character.character );

			if( null == bestPlayerCharacter ) {
				return;
			}

			Character.AvatarSystem.instance.change ( _skBestPlayerCharacter.gameObject, bestPlayerCharacter.code, false );
			Character.AvatarSystem.instance.play( _skBestPlayerCharacter.gameObject, "idle", true, 1f );
			_txtBestPlayerName.text				= bestPlayer.gameFriend == null ? string.Empty : bestPlayer.gameFriend.displayName;
			if( SharedPVPJoinData.PVPLeagueType.FRIENDS != SharedPVPJoinData.instance.CurMatchLeagueType ) {
				_txtBestPlayerScore.text				= _items[0].userMatchRecord.userMatch.matchRanking.score.ToString( "N0" );
				_txtBestPlayerRewardIcon.gameObject.SetActive( false );
				_txtPoints.gameObject.SetActive( true );
			}
			else {
				Api.STGoodsList[] rewards			= _items[0].userMatchRecord.rewards;
				_txtBestPlayerScore.text			= rewards[0].amount.ToString( "N0" );
				_txtBestPlayerRewardIcon.gameObject.SetActive( true );
				_txtPoints.gameObject.SetActive( false );
				_txtBestPlayerRewardIcon.spriteName	= ProductInspector.instance.ItemIcon( rewards[0].goodsType );
			}

			if (TutorialManager.instance.GetCurrentPlayingTutorial() == TutorialStep.BATTLE)
			{
				// In the BATTLE tutorial, each clip currently playing on layer 0 gets an event
				// 0.01 s before its end that calls onEndAnimation; for example, a 2.5 s clip fires
				// at 2.49 s. The tutorial moves to CHARACTERSHOP here, which later makes _goMain
				// choose STORYWORLD.
				AnimatorClipInfo[] clipInfo = _animator.GetCurrentAnimatorClipInfo(0);
				for(int i = 0; i < clipInfo.Length; i++)
				{
					
					AnimationEvent evt = new AnimationEvent();					
					TutorialManager.instance.complete(TutorialStep.BATTLE);
					TutorialManager.instance.StartTutorialStep(TutorialStep.CHARACTERSHOP);					
					evt.functionName = "onEndAnimation";
					evt.time = clipInfo[i].clip.length - 0.01f;
					clipInfo[i].clip.AddEvent(evt);
				}
				
			}
		}

		/// <summary>
		/// Called by the animation event added in _initBestPlayer. It shows message 1 of the BATTLE
		/// tutorial for a win and message 2 for a loss, together with the saved tutorial rewards.
		/// </summary>
		private void onEndAnimation()
		{
            WindowParam param = new WindowParam();
            if (_WinIsMine)
            {
                param["rewardmsg"] = TutorialManager.instance.findLanguage(1, TutorialStep.BATTLE);
            }
            else
            {
                param["rewardmsg"] = TutorialManager.instance.findLanguage(2, TutorialStep.BATTLE);
            }
            param["rewardItem"] = _tutorialReward;
			param.onClose = onClosedTutorialReward;
			WindowsManager.instance.dialogue<UITutorialReward>("tutorial/ui_TutoReward", param, true);
		}

		/// <summary>
		/// Sets the player's auto stage-ready flag before returning to the main scene.
		/// </summary>
		private void onClosedTutorialReward(BaseModel m)
		{
			Player.instance.autoUIStgaeReady = true;
			_goMain();
		}

		/// <summary>
		/// On a socket "cancel", it hides the retry button and moves the another-match button to x
		/// 0 while keeping its y. The listener is removed first, so it runs once per subscription.
		/// </summary>
		private void onEventSocketPassage(IEvent _event)
		{
			if (_event == null)
			{
				return;
			}

			Debug.Log(" EventSocket Massage ");

			IEventDispatcher dispatcher = _event.GetTarget() as IEventDispatcher;
			dispatcher.RemoveEventListener(_event.GetEventType(), onEventSocketPassage);
			_btnRetry.gameObject.SetActive(false);
			_btnAnotherMatch.transform.localPosition = new Vector2(0, _btnAnotherMatch.transform.localPosition.y);
		}

		/// <summary>
		/// 배틀 플레이어 아이템 초기화  
		/// </summary>
		/// <param name="length">갯수</param>
		private void _generateItems( int length ) {
			// The itemOrigin template gets the item component and is deactivated, so every clone
			// starts inactive and is activated here. Mask depth is sortingOrder + i + 1 to layer
			// the items in order. Item 0 is hidden after the loop.
			if( 0 == length ) {
				MonoConsole.error( "length cannot be zero" );
				return;
			}

			GameObject genItem = Finder.findChild( transform, "popup/ContainerPlayer/itemOrigin" ).gameObject;
			genItem.AddComponent<UIBattleBestPlayerItem> ();
			genItem.SetActive ( false );

			for ( int i = 0; i < length; i++ ) {
				UIBattleBestPlayerItem item = Instantiate( genItem ).GetComponent<UIBattleBestPlayerItem>();
				item.transform.parent		= genItem.transform.parent;
				item.transform.localPosition= _getGenerateItemPos( length, i ); 
				item.transform.localScale	= Vector3.one;
				item.name					= "item_" + i;
				item.index					= i;
				item.onMouseClick			= _onClickItem;
				item.effect					= BUTTON_EFFECT.NONE;
				item.pMask.depth			= sortingOrder + i + 1;
				item.gameObject.SetActive ( true );
				_items[i]					= item;
			}
			_items[0].gameObject.SetActive( false );
		}

		/// <summary>
		/// Two items sit at y 0 and -150; four items sit at 150, 0, -150 and -300.
		/// </summary>
		private Vector3 _getGenerateItemPos( int length, int index ) {
			if( 2 == length ) {
				return new Vector3( 0f, -150f *index , 0f );
			}
			return new Vector3( 0f, 150f + -150f *index, 0f );
		}

		/// <summary>
		/// Clicking an item only logs its entry and shows the being-developed notice.
		/// </summary>
		private void _onClickItem( MouseEvent2D evt ) {
			UIBattleBestPlayerItem item = evt.target as UIBattleBestPlayerItem;

			if( null == item ) {
				return;
			}

			MonoConsole.log( _items[item.index] );
			WindowsManager.instance.beingDeveloped();
		}
	}

}
