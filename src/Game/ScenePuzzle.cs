/*
 * Runs one puzzle match in the puzzle scene. It picks a game type from the shared stage or match
 * data, builds the board through BoardManager, and walks the match through the GameState property,
 * whose setter runs each phase: Initialize, Tutorial, MissionExplain, Ready, Start, Game, then
 * Success or Failed and finally Exit. _onUpdate counts the time limit down each frame, spending
 * any freeze buffer first, and watches network reachability in online modes. Item use, skill hits,
 * board resets and server results arrive as events from PuzzleUI, BoardManager and SocketPassage.
 * At the end a result request is built and posted, and the result, extension and retry windows
 * feed their close callbacks back into State.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Evrera.Net;
using Evrera;
using DG.Tweening;

namespace Game
{
	public class ScenePuzzle : SingletonMonoDispatchObject<ScenePuzzle>
	{
		/// <summary>
		/// Compared with Api.Response.msg in the HTTP callbacks. Only an exact match is treated as
		/// success.
		/// </summary>
		private const string RESPONSE_MSG_SUCCESS = "SUCCESS";
		// Disconnect 중일 경우 WebSocket에서 제일 먼저 감지 연결은 Unity WWW이 Disconnect 감지 60초 는 좀 애매 해서 60초로 고정
		private const float const_DisconnectTime = 60.0f;			
		private const float const_TIME_EQUIPED_WINMDOW_POP = 3f;
		/// <summary>
		/// Seconds MissionExplainToGame waits before it hides the mission window itself, if that
		/// window is still on top.
		/// </summary>
		private const float const_TIME_MISSION_WINMDOW_POP = 3f;
		/// <summary>
		/// Paid uses of each of hammer, hint, shuffle and bomb after which onUseItem locks that
		/// item's button. With 2, the second paid use locks it.
		/// </summary>
		private const int LIMIT_ITEM_USE = 2;

        /// <summary>
        /// Filled by setContributionResult from the total block count and this user's removed
        /// count. The other players' share is the remainder.
        /// </summary>
        private ContributionData resultContribution = new ContributionData();

        /// <summary>
        /// True while a cooperation board swap started by onResetBoard's fallback branch is
        /// running. It is cleared by onInitializeByResetBoardManager and onChangeNextStage, and
        /// IsChangeBlocks reports it only for cooperation types.
        /// </summary>
        private bool m_isChangeBlocks;
        /// <summary>
        /// Starts at -1 so that the first increment in setNextBoard gives 0. Used as an index into
        /// pvpPlaymap or the boss stageInfos list.
        /// </summary>
        private short m_currentStageIndex;
        /// <summary>
        /// Set only for Competition, from Match.numUser in processStateByInitialize. It is the
        /// denominator of the remaining-users display.
        /// </summary>
        private int m_totalUserCount;
        /// <summary>
        /// Sum of matchRemovableBlocks over the maps of the match. onSocket divides each player's
        /// removed count by it to place their progress marker.
        /// </summary>
        private int m_totalBlockCount;
        /// <summary>
        /// Seconds allowed for the match. It is set in initInGameType and raised by
        /// TimePlusEffectEnd by the equipped time-plus value.
        /// </summary>
        private float m_timeLimit;
        /// <summary>
        /// Seconds left. _onUpdate lowers it while the timer runs. Time-extension windows and other
        /// players' time skills raise it.
        /// </summary>
        private float m_remainTimePerSec;
        /// <summary>
        /// Added to m_remainTimePerSec wherever the total time left or the clear time is computed.
        /// </summary>
        private float m_extraTimePerSec;
        /// <summary>
        /// Code of the BGM now playing. playBGM restarts music only when the requested code
        /// differs, so repeated calls with the same flag do nothing.
        /// </summary>
        private string m_currentBGMCode;

        private GameType m_gameType;
        private StageIngameType m_gameTypeSub;
        private GameState m_state;
        private Camera m_camera;
        private PuzzleUI m_puzzleUI;
        /// <summary>
        /// Raw block grid of the current map. setNextBoard writes it; processStateByInitialize and
        /// onResetBoard convert it into PuzzleData for BoardManager.
        /// </summary>
        private PuzzleGroupData m_puzzleRowData;
        private WarningPanel m_warningPanel;
        /// <summary>
        /// Maps bottom-bar slots 0 to 3 to the item each holds and its remaining count. onUseItem
        /// removes a slot when its count reaches 0.
        /// </summary>
        private Dictionary<int, ItemInfo> m_equipItemInfoList;
        /// <summary>
        /// Maps keys 0 to 3 to the EasyMode, TimePlus, ScoreBooster and EasyCombo equipment. The
        /// keys are contiguous, which lets the code loop over them with a plain index.
        /// </summary>
        private Dictionary<int, EquipItemInfo> m_equipTypeIteminfoList;
        /// <summary>
        /// Use tally with one entry per ItemType. GetUsedItemList turns it into the usedGoods list
        /// sent with the result.
        /// </summary>
        private List<ItemInfo> m_usedItemCountList;
        /// <summary>
        /// Copied from m_fEquipAddTimeValue when Ready is entered. When it is 0, DoPlayTimePlus
        /// skips the time-extend effect.
        /// </summary>
        private float m_fTimePlus;
        /// <summary>
        /// Freeze length in seconds taken from the shared match data on Ready.
        /// m_remainTimePerSecFreeze counts it down; while that remainder is above 0, _onUpdate
        /// spends it instead of the main timer.
        /// </summary>
        private float m_fTimeFreeze;
        private float m_remainTimePerSecFreeze;
        /// <summary>
        /// Camera pixel height divided by the UI root's active height. For example, 1920 pixels
        /// over 1280 gives 1.5.
        /// </summary>
        private float m_resolutionRatio;
        /// <summary>
        /// False from the first frame without reachability until it returns. It keeps the connect
        /// and disconnect branches in _onUpdate from repeating every frame.
        /// </summary>
        private bool m_bReachableNetwork;
        private bool m_bCheckDisconnectTime;
        private float m_fAccumDisconnectTime;
        /// <summary>
        /// Length of the last background pause. It is measured in OnApplicationPause and consumed
        /// by the next timer tick in _onUpdate.
        /// </summary>
        private float m_fAppPauseTime;
        private float m_fAppPauseCheckTime;
        /// <summary>
        /// Reachability seen on the previous check. A change from it is logged, and a move from
        /// carrier data to local network triggers a reconnect.
        /// </summary>
        private NetworkReachability PrevnetworkCheck;
        private float m_fEquipEasyModeValue;
        private float m_fEquipAddTimeValue;
        private float m_fEquipEasyComboValue;
        private int m_nEquipScoreBoosterValue;
        /// <summary>
        /// One STGoodsList with amount 1 per equipped item, built in setEquipTypeItemInfoList.
        /// EffectRoutine reads it for Normal and Boss.
        /// </summary>
        private List<Api.STGoodsList> m_listEquipedItemList;
        /// <summary>
        /// Cooldown reduction fraction per ItemType, filled from the active character's passive
        /// skills. For example, a levelFactor of 20 is stored as 0.2.
        /// </summary>
        private Dictionary<ItemType, float> m_dicSkillCoolTimeDec;

        /// <summary>
        /// Tutorial chosen by GetTutorialStep during Normal or Boss initialization. The Tutorial
        /// state runs it unless it is NONE.
        /// </summary>
        public TutorialStep m_eTutorialStep = TutorialStep.NONE;
        private int m_nFiveComboCount;
        private int m_nTenComboCount;
        private MonoAudio m_audioFastBgm;
        private MonoAudio m_audioBgm;
        /// <summary>
        /// When true, timeToFastOrFailedCheck returns at once. The PvP warning set by
        /// checkPVPWarning then stays as it is, and the time-out check is skipped as well.
        /// </summary>
        bool m_isSendWarning;
        /// <summary>
        /// Slot index of the player with the most removed blocks in the last count update. It is -1
        /// until the first update.
        /// </summary>
        private int m_iPVPFirstSlot;
        /// <summary>
        /// Failed pairings allowed on a stage without a time limit. It is set from
        /// playmap.turnLimit and raised by turn extensions.
        /// </summary>
        int m_nTotalFailAllowedNum;
        /// <summary>
        /// Paid hammer uses this match. The counters for shuffle, hint and bomb below work the same
        /// way and are compared with LIMIT_ITEM_USE.
        /// </summary>
        private int m_nUsedHammerItem;
        private int m_nUsedShuffleItem;
        private int m_nUsedHintItem;
        private int m_nUsedBombItem;
        /// <summary>
        /// Seconds of a chosen time extension, held until the countdown window closes and
        /// _onCloseTimeExtendResultWindow applies them.
        /// </summary>
        private float m_fStoredExtendTime;
        /// <summary>
        /// Turns of a chosen turn extension, held and applied the same way as the stored time.
        /// </summary>
        private int m_nStoredExtendTurn;
        /// <summary>
        /// When non-zero, GetGameResultParam reports the shared characterBlockExp; when zero, it
        /// reports 0.
        /// </summary>
        private int m_nCharacteBlockCleared;
        /// <summary>
        /// Raised each time a time or turn extension offer is shown and passed to the window as
        /// "count". For example, the second failure shows 2.
        /// </summary>
        private int m_nExtendCount;
        private bool m_bBossEndSlow;      //보스전 막판 제한시간 ??초 남았을 경우 시간이 너무 빨라서.. 천천히 가게
        /// <summary>
        /// firstClear from the stage-clear save response. onClosedExit reads it when it picks the
        /// next scene.
        /// </summary>
        private bool m_isFirstClear;
        /// <summary>
        /// Set from outside through socketCooperResult. res_Clear makes onEndBySocketPassage count
        /// a cooperation match as a success even when tiles or boss HP remain.
        /// </summary>
        SocketCoopResult _socketCoopResult;

        /// <summary>
        /// Tween ids for the timers of hit effects, so that DOTween.Kill can stop a boss hit, a
        /// freeze hit or a blind hit on its own.
        /// </summary>
        private const int HITTED_SKILL_TWEEN_ID = 123321;
        private const int HITTED_SKILL_TWEEN_ID_003 = 123321003;
        private const int HITTED_SKILL_TWEEN_ID_011 = 123321011;
        /// <summary>
        /// Exclusive upper bound of the roll in IsPassiveSkillActiveByProbability. A levelFactor of
        /// 30 wins on 30 of the 100 possible rolls.
        /// </summary>
        private const int SKILL_GAUGE_MAX_VALUE = 100;
        private const float SKILL_HIT_ALERT_TIME = 3f;
        private const float SKILL_HIT_ICING_BLOCK_TIME = 2f;
        private const string SKILL_SUCCESS = "SKILL_SUCCESS";
        private const string SKILL_FAILED = "SKILL_FAILED";
        private const string SKILL_HITTED_ALERT = "SKILL_HITTED_ALERT";
        private const string SKILL_HITTED = "SKILL_HITTED";
        /// <summary>
        /// True while a freeze hit blocks input. onOpenTile enables the board only when it is
        /// false.
        /// </summary>
        private bool m_isHittedSkill;
        /// <summary>
        /// Skill hits from other players that are still running. An entry is removed when its timer
        /// ends, or all are cleared by a skill cancel.
        /// </summary>
        private List<SkillData> m_listHittedSkillData;
        private SkillData m_hittedSkillData;
        private List<string> m_activeSkillCodeList;
        /// <summary>
        /// Last boss skill that hit. The boss-hit continuation and completion handlers switch on
        /// it.
        /// </summary>
        private Api.BossSkill m_HittedBossSkill;
        private static readonly int OPEN_OPINIONWINDOW_STAGE_NUM = 330;

        public bool BossEndSlow
        {
            get { return m_bBossEndSlow; }
            set { m_bBossEndSlow = value; }
        }
        public int CharacterBlockCleared
        {
            get { return m_nCharacteBlockCleared; }
            set
            {
                m_nCharacteBlockCleared = value;
            }
        }
        public int FiveComboCount
        {
            get { return m_nFiveComboCount; }
            set { m_nFiveComboCount = value; }
        }
        public int TenComboCount
        {
            get { return m_nTenComboCount; }
            set { m_nTenComboCount = value; }
        }
        public string CurrentBGMCode
        {
            get { return m_currentBGMCode; }
        }
		public int TotalFailAllowedNum
		{
			get { return m_nTotalFailAllowedNum; }
		}
        /// <summary>
        /// Read by onEndBySocketPassage when a cooperation match closes.
        /// </summary>
        public SocketCoopResult socketCooperResult
        {
            get { return _socketCoopResult; }
            set
            {
                _socketCoopResult = value;
            }
        }

		public PuzzleUI GetPuzzleUI ()
		{
			return m_puzzleUI;
		}

		/// <summary>
		/// Unity calls this with true when the app goes to the background and false when it
		/// returns. Going out opens the pause menu and stamps the time. Coming back measures the
		/// time away and sends a heartbeat request.
		/// </summary>
		void OnApplicationPause(bool _pause)
		{
			if (_pause == true)
			{
				m_puzzleUI.ShowPauseMenu();
				m_fAppPauseCheckTime = Time.realtimeSinceStartup;
			}
			else
			{
				// The new pause length is stored only when _onUpdate has already consumed the
				// previous one. For example, 12 seconds away stores 12, which is later taken off
				// the timer in online modes.
				if (0 == m_fAppPauseTime)
				{
					m_fAppPauseTime = Time.realtimeSinceStartup - m_fAppPauseCheckTime;
				}

				// 2016.09.12 사용자가 어플을 끄는 상황에서 HTTP Disconnect가 되면 PVP Rematch 처리시 문제가 남
				// 호출식을 추가해서 Process 죽이지 말고 원복
				Http _http = new Http();
				_http.send("service/heart", "get", null, false, true);
			}
		}

		/// <summary>
		/// Resets every field and finds the scene objects by path. It runs before _onStart, so
		/// initialize can rely on the camera, PuzzleUI and warning panel being found.
		/// </summary>
		protected override void _onAwake ()
		{
			base._onAwake ();

			m_isChangeBlocks = false;
			m_totalBlockCount = 0;
			m_totalUserCount = 0;
			// -1 so that the first increment in setNextBoard yields stage index 0.
			m_currentStageIndex = -1;
			m_currentBGMCode = string.Empty;
			
			// The UI camera stays disabled until initialize has built the match.
			m_camera = Finder.find <Camera> ("UI/Camera");
			
			m_state = GameState.Empty;
			m_gameType = GameType.Empty;
			m_gameTypeSub = StageIngameType.Type_Normal;
			
			m_puzzleUI = Finder.find <PuzzleUI> ("UI/Camera/puzzleUI");
			
			// Empty 11 by 13 grid. setNextBoard replaces its data with the first map.
			m_puzzleRowData = new PuzzleGroupData (11, 13);
			
			m_warningPanel = Finder.find <WarningPanel> ("UI/Camera/BoardPanel/WarningPanel");
			
			m_equipItemInfoList = new Dictionary <int, ItemInfo> ();
			m_equipTypeIteminfoList = new Dictionary <int, EquipItemInfo> ();
			m_usedItemCountList = new List <ItemInfo> ();
			
			m_camera.enabled = false;
			m_bReachableNetwork = true;
			m_bCheckDisconnectTime = false;
			m_fAccumDisconnectTime = 0;
			m_nFiveComboCount = 0;
			m_nTenComboCount = 0;
			m_fAppPauseTime = 0.0f;
			m_fAppPauseCheckTime = 0.0f;
			
			m_isSendWarning = false;
			
			m_nUsedHammerItem = 0;
			m_nUsedShuffleItem = 0;
			m_nUsedHintItem = 0;
			m_nUsedBombItem = 0;
			m_fStoredExtendTime = 0;
			m_nStoredExtendTurn = 0;
			m_nTotalFailAllowedNum = 0;

			m_eTutorialStep = TutorialStep.NONE;


			UIRoot _root = Finder.find<UIRoot> ("UI");
			
			// Both values are read once here. With a 1080-pixel camera and an active height of
			// 720, the ratio is 1.5.
			m_resolutionRatio = (float)m_camera.pixelHeight / (float)_root.activeHeight;
			
			m_listEquipedItemList = new List<Api.STGoodsList>();
            _socketCoopResult = SocketCoopResult.res_None;

            m_nExtendCount = 0;

            // Drops any delayed delegates still queued before this scene sets itself up.
            DelayedDelegates.RemoveAll();
            GameSystem.instance.localizeAtlas.ApplyLocalize();
		}

		/// <summary>
		/// Starts the match setup only after _onAwake has found all the scene objects.
		/// </summary>
		protected override void _onStart ()
		{
			base._onStart ();

			initialize ();
		}
		
		/// <summary>
		/// Each frame, runs the match timer and, in online modes, reachability tracking and the
		/// disconnect timeout.
		/// </summary>
		protected override void _onUpdate ()
		{
			base._onUpdate ();

            // The clock runs only in states and modes that isValidTimeCheck accepts, and never
            // while BossEndSlow is set.
            bool _ok = isValidTimeCheck() && !BossEndSlow;

            if (_ok == true)
            {
                // A freeze left over from equipment or match data is used up before the main timer
                // moves. During that time only the freeze UI and tile counts update.
                if (m_remainTimePerSecFreeze <= 0)
                {
                    // 시간 감소
                    m_remainTimePerSec -= Time.deltaTime;

                    // In online modes the time spent in the background also counts against the
                    // limit; in Normal and Boss it is dropped. For example, 8 seconds away in PvP
                    // removes 8 seconds at once.
                    if (this.GameType != GameType.Normal && this.GameType != GameType.Boss)
                    {
                        m_remainTimePerSec -= m_fAppPauseTime;
                        m_fAppPauseTime = 0;
                    }
                    else
                    {
                        m_fAppPauseTime = 0;
                    }

                    // The check runs after the decrement, so a timer that crosses zero fails in
                    // the same frame.
                    timeToFastOrFailedCheck();

                    setPuzzleUiTilesCount();
                    setPuzzleUiTime();

                    m_puzzleUI.HideTimeExtendEffect();
                }
                else
                {
                    // 시간 감소 프리즈 
                    m_remainTimePerSecFreeze -= Time.deltaTime;

                    m_puzzleUI.UpdateFreezeState(m_remainTimePerSecFreeze, m_fTimeFreeze);

                    timeToFastOrFailedCheck();

                    setPuzzleUiTilesCount();
                }
            }
            else if (GameType == GameType.Normal && GameTypeSub == StageIngameType.Type_InfinityTime)
            {
                setPuzzleUiTilesCount();
            }

            // Defaults to reachable, so modes without a server never enter the disconnect branch.
            bool CurrentNetWorkCheck = true;
            NetworkReachability networkCheck = NetworkReachability.NotReachable;
            switch (GameType)
            {
                case GameType.CooperationNormal:
                case GameType.CooperationBoss:
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
                case GameType.PvP:
                case GameType.Team:
                case GameType.Competition:
                case GameType.StageMatch:
                    // Reachability is read only during Game or Pause. Other states keep the
                    // default of reachable.
                    if (State.Equals(GameState.Game) || State.Equals(GameState.Pause))
                    {
                        networkCheck = Application.internetReachability;
                        if (networkCheck != PrevnetworkCheck)
                        {
                            Debug.Log(" Network State        NetworkChange ===== PrevnetworkCheck " + PrevnetworkCheck.ToString() + "    networkCheck " + networkCheck.ToString());
                            // Moving from carrier data to local network keeps reachability but can
                            // drop the socket, so a reconnect is scheduled anyway.
                            if (PrevnetworkCheck == NetworkReachability.ReachableViaCarrierDataNetwork && networkCheck == NetworkReachability.ReachableViaLocalAreaNetwork)
                            {
                                Invoke("DelayedReconnectNetwork", 1.0f);
                            }
                            PrevnetworkCheck = networkCheck;
                        }

                        // With no network, the socket is closed at once so that no half-open
                        // connection is left.
                        if (networkCheck == NetworkReachability.NotReachable)
                        {
                            CurrentNetWorkCheck = false;

                            // Connect 중일 수 있으니 해제
                            WebSocketClient.instance.SetSocketClose();
                        }
                        else
                        {
                            CurrentNetWorkCheck = true;
                        }
                    }
                    break;
                default:
                    break;
            }

            if (CurrentNetWorkCheck)
            {
                // Reconnect 상황
                if (!m_bReachableNetwork)
                {
                    m_bReachableNetwork = CurrentNetWorkCheck;
                    m_bCheckDisconnectTime = false;
                    m_fAccumDisconnectTime = 0;
                    Debug.Log(" Network State        Reconnect ===== " + networkCheck.ToString());

                    Invoke("DelayedReconnectNetwork", 1.0f);
                }
            }
            else
            {                // Disconnect 상황

                // Runs on the first unreachable frame only. It starts the timeout count, and
                // cooperation modes also show the searching indicator.
                if (m_bReachableNetwork)
                {
                    if (GameType == GameType.CooperationNormal ||
                        GameType == GameType.CooperationBoss ||
                        GameType == GameType.CooperationTeam ||
                        GameType == GameType.CooperationOneOnOne)
                    {
                        WindowsManager.instance.NetworkSearching(true, Languages.instance.find("NETWORK_SEARCHING"));
                    }


                    m_bReachableNetwork = CurrentNetWorkCheck;
                    m_bCheckDisconnectTime = true;
                    Debug.Log(" Network State        DisConnect ===== " + networkCheck.ToString());
                }
            }

            // Disconnect 된 상황 TimeOut 계산
            if (m_bCheckDisconnectTime)
            {
                // Frame time adds up while disconnected. Past 60 seconds the searching indicator
                // is hidden and a timed-out dialog is shown; its close handler goes to login.
                m_fAccumDisconnectTime += Time.deltaTime;
                if (m_fAccumDisconnectTime > const_DisconnectTime)
                {
                    if (GameType == GameType.CooperationNormal ||
                        GameType == GameType.CooperationBoss ||
                        GameType == GameType.CooperationTeam ||
                        GameType == GameType.CooperationOneOnOne)
                    {
                        WindowsManager.instance.NetworkSearching(false, string.Empty);
                    }

                    WindowParam _param = new WindowParam();
                    _param["msg"] = Languages.instance.find("TIMED_OUT");
                    _param.onClose = _onCloseTimedOutWindow;
                    _param.aniType = WindowAniType.THREAD_DROP;
                    WindowsManager.instance.ShowMsgDialog(_param);
                    m_bCheckDisconnectTime = false;
                }
            }
        }

		/// <summary>
		/// Stops the named looping sound and returns to the login scene after a disconnect timeout.
		/// </summary>
		void _onCloseTimedOutWindow(BaseModel m)
		{
			SoundManager.instance.stopByCode("se_CG10109");
			SceneChanger.instance.change(SCENE.LOGIN, true, false);
		}
			
		/// <summary>
		/// Runs 1 second after reachability returns. When the join token has a uri, it rejoins that
		/// socket, resets the message listeners and sends the cooperation reconnect half a second
		/// later.
		/// </summary>
		void DelayedReconnectNetwork()
		{
            if (GameType == GameType.CooperationNormal ||
                GameType == GameType.CooperationBoss ||
                GameType == GameType.CooperationTeam ||
                GameType == GameType.CooperationOneOnOne)
            {
                WindowsManager.instance.NetworkSearching(false, string.Empty);
            }

            if (SharedPVPJoinData.instance.joinToken.uri != null)
            {
                WebSocketClient.instance.joinWebSocket(SharedPVPJoinData.instance.joinToken.uri);
                SingletonMonoDispatchObject<SocketPassage>.Instance.ReSetReceiveMsgListener();
                Invoke("DelayedSendReconnectByCoop", 0.5f);
            }
        }

		/// <summary>
		/// Sends the cooperation reconnect for the four cooperation types. For CooperationNormal it
		/// first checks whether the board is finished, and only logs the result.
		/// </summary>
		void DelayedSendReconnectByCoop()
		{
            bool isMyGameOver = false;

            if (GameType == GameType.CooperationNormal)
            {
                isMyGameOver = BoardManager.instance.CheckFinishTileRemove();

                if (isMyGameOver)
                {
                    Debug.Log("재접됐지만 게임 오버 상황입니다...");
                }
            }

            if (GameType == GameType.CooperationNormal ||
                 GameType == GameType.CooperationBoss ||
                 GameType == GameType.CooperationTeam ||
                 GameType == GameType.CooperationOneOnOne)
            {
                SingletonMonoDispatchObject<SocketPassage>.Instance.SendReconnectByCoop();
            }
        }
		/// <summary>
		/// Normal and Boss run the clock only during Game. Online modes also run it during Pause,
		/// so pausing online does not stop time. Stages without a time limit, and any unlisted
		/// type, never run it.
		/// </summary>
		bool isValidTimeCheck()
		{
			bool result = false;
			switch(GameType)
			{
			case GameType.Normal:
			case GameType.Boss:
				if(State.Equals(GameState.Game)==true)
					result = true;
				break;
			case GameType.CooperationNormal:
			case GameType.CooperationBoss:
			case GameType.CooperationTeam:
            case GameType.CooperationOneOnOne:
			case GameType.PvP:
			case GameType.Team:
			case GameType.Competition:
			case GameType.StageMatch:
				if(State.Equals (GameState.Game) == true || State.Equals (GameState.Pause) == true)
					result = true;
				break;
			default:
				break;
			}
            if (GameTypeSub == StageIngameType.Type_InfinityTime)    // 제한 시간이 없는 스테이지
            {
                result = false;
            }
            return result;
		}
			
		/// <summary>
		/// Uses remaining plus extra time. A total from 0 up to but not including 7 shows the
		/// warning and asks for fast music. A negative total clamps both values to 0 and fails only
		/// Normal and Boss, since online matches end through the server. For example, 5.2 warns and
		/// -0.01 fails.
		/// </summary>
		void timeToFastOrFailedCheck ()
		{
			if (m_isSendWarning)
				return;
			
			bool _isFast = false;
			
			if (0 <= m_remainTimePerSec + m_extraTimePerSec && m_remainTimePerSec + m_extraTimePerSec < 7f)
			{
				_isFast = true;
				ShowWarning ();
			}
			else if (m_remainTimePerSec + m_extraTimePerSec <= 0)
			{
				m_remainTimePerSec = 0;
				m_extraTimePerSec = 0;
				
				if (this.GameType == GameType.Boss || this.GameType == GameType.Normal)
				{
					this.State = GameState.Failed;
				}
			}
			
			if (!State.Equals(GameState.Failed))
			{
                playBGM(_isFast);
			}
		}
		
		/// <summary>
		/// Both counts come from getters that return 0 outside the states they accept.
		/// </summary>
		public void setPuzzleUiTilesCount ()
		{
			m_puzzleUI.SetRemainTileCount (GetRemainTilesCount ());
			m_puzzleUI.SetPairedTilesCount (GetPairedTilesCount ());
		}

		/// <summary>
		/// Passes the total block count along with this user's removed count and the remaining
		/// count to the one-on-one possession bar.
		/// </summary>
		public void SetOneOnOneBlockPossession (int nUserRemove, int nRemain)
		{
            m_puzzleUI.SetOneOnOneModePossession(nUserRemove, nRemain, GetTotalBlockCount());
		}

        /// <summary>
        /// The other players' share is the total minus this user's count. For example, 120 total
        /// and 45 removed by this user gives 75.
        /// </summary>
        void setContributionResult()
        {
            this.resultContribution.totalBlock = ScenePuzzle.instance.GetTotalBlockCount();
            this.resultContribution.myRemovedBlock = SocketPassage.instance.GetUserRemovedCount();
            this.resultContribution.otherRemovedBlock = resultContribution.totalBlock - resultContribution.myRemovedBlock;
        }

		/// <summary>
		/// The display is clamped at 0, so a timer that has gone slightly negative shows zero.
		/// </summary>
		private void setPuzzleUiTime ()
		{
			float _time = m_remainTimePerSec;
			if (_time < 0)
			{
				_time = 0;
			}
			
			m_puzzleUI.SetTime (_time, m_timeLimit, true);
		}
		
		protected override void _onDestroy ()
		{
			m_camera = null;
			
			base._onDestroy ();
		}
		
		/// <summary>
		/// Started by the Ready state. It pauses the board, plays the time-plus and freeze effects,
		/// waits half a second, plays the Ready indicator, then after 1.3 seconds moves to Start
		/// and begins the normal music.
		/// </summary>
		IEnumerator readyToGame ()
		{
			SingletonMonoDispatchObject<BoardManager>.Instance.Pause();
        
			DoPlayTimePlus();
			
			DoPlayTimeFreeze ();
			
			yield return new WaitForSeconds (0.5f);
			
			SoundManager.instance.play("se_12", 0f, 1, 1f, -1f);
			
			// onShowIndicator removes itself on the first "show", so the indicator is hidden once.
			m_puzzleUI.AddEventListener ("show", this.onShowIndicator);
			m_puzzleUI.ShowIndicator (IndicatorType.Ready);
			
			yield return new WaitForSeconds (1.3f);
			
			onAfterReadyGo ();
			
            playBGM (false);
		}
		
		/// <summary>
		/// Skipped when there is no time bonus or when the stage has no time limit. After the UI
		/// effect's own length, TimePlusEffectEnd raises the limit.
		/// </summary>
		void DoPlayTimePlus ()
		{
			if (m_fTimePlus == 0)
				return;
			
			if (GameTypeSub == StageIngameType.Type_InfinityTime)    // 제한 시간이 없는 스테이지
				return;
			
			m_puzzleUI.PlayTimeExtendEffect (true, false, 0);
			
			Invoke ("TimePlusEffectEnd", m_puzzleUI.GetTimeTimePlus());
			
			Debug.Log (" ========= 타임 추가 시간 : " + m_fTimePlus);
		}

		/// <summary>
		/// Recomputes the time limit including the equipped time-plus value and refills the
		/// remaining time to it. For example, a boss limit of 90 with a bonus of 10 gives 100
		/// seconds. Without stage data, the limit is 999 with star limits of 2 and 5. Unlisted
		/// types are left unchanged.
		/// </summary>
		public void TimePlusEffectEnd ()
		{
			switch (this.GameType)
			{
                case GameType.Boss:
                case GameType.CooperationBoss:
				{
					float _fBossTimeLimit = 999f;
					float _fBossTimeLimit_2star = 2f;
					float _fBossTimeLimit_3star = 5f;
					if (SharedIngameData.instance.bossStageInfo != null)
					{
                        _fBossTimeLimit = SharedIngameData.instance.bossStageInfo.timeLimit + m_fEquipAddTimeValue;
                        _fBossTimeLimit_2star = SharedIngameData.instance.bossStageInfo.twoStarTimeLimit;
                        _fBossTimeLimit_3star = SharedIngameData.instance.bossStageInfo.threeStarTimeLimit;
					}   
					else
					{
						Debug.LogWarning("SharedIngameData.instance.bossStageInfo == null");
					}
					m_timeLimit = _fBossTimeLimit;
					m_remainTimePerSec = m_timeLimit;
					
					m_puzzleUI.SetStarsPosBoss(m_timeLimit, _fBossTimeLimit_2star, _fBossTimeLimit_3star);
					setPuzzleUiTime();
					break;
				}
                case GameType.CooperationNormal:
				{
					float _fCoop_TimeLimit = 999f;
					float _fCoop_TimeLimit_2star = 2f;
					float _fCoop_TimeLimit_3star = 5f;
                    if (SharedPVPJoinData.instance.pvpPlaymap != null)
					{
                        // Cooperation matches take their limits and block total from the first map
                        // only.
                        _fCoop_TimeLimit = SharedPVPJoinData.instance.pvpPlaymap[0].timeLimit + m_fEquipAddTimeValue;
                        _fCoop_TimeLimit_2star = SharedPVPJoinData.instance.pvpPlaymap[0].twoStarTimeLimit;
                        _fCoop_TimeLimit_3star = SharedPVPJoinData.instance.pvpPlaymap[0].threeStarTimeLimit;
                        m_totalBlockCount = SharedPVPJoinData.instance.pvpPlaymap[0].matchRemovableBlocks;
                    }
					m_timeLimit = _fCoop_TimeLimit;
					m_remainTimePerSec = m_timeLimit;
					
					m_puzzleUI.SetStarsPos(m_timeLimit, _fCoop_TimeLimit_2star, _fCoop_TimeLimit_3star);
					setPuzzleUiTime();
					break;
				}
                case GameType.Normal:
				{
					float _fNormalTimeLimit = 999f;
					float _fNormalTimeLimit_2star = 2f;
					float _fNormalTimeLimit_3star = 5f;
					if (SharedIngameData.instance.playmap != null)
					{
                        _fNormalTimeLimit = SharedIngameData.instance.playmap.timeLimit + m_fEquipAddTimeValue;
                        _fNormalTimeLimit_2star = SharedIngameData.instance.playmap.twoStarTimeLimit;
                        _fNormalTimeLimit_3star = SharedIngameData.instance.playmap.threeStarTimeLimit;
                    }
					m_timeLimit = _fNormalTimeLimit;
					
					m_remainTimePerSec = m_timeLimit;
                    m_puzzleUI.SetStarsPos(m_timeLimit, _fNormalTimeLimit_2star, _fNormalTimeLimit_3star);
					setPuzzleUiTime();
					Debug.Log("================case GameType.Normal: " + m_timeLimit);
					break;
				}
			}
		}
        
		/// <summary>
		/// Only starts the UI effect. The freeze seconds that the timer actually spends are set
		/// when Ready is entered.
		/// </summary>
		void DoPlayTimeFreeze()
		{
			if(m_fTimeFreeze == 0)
				return;
			
			if (GameTypeSub == StageIngameType.Type_InfinityTime)    // 제한 시간이 없는 스테이지
				return;
			
			m_puzzleUI.PlayTimeExtendEffect (false, true, m_fTimeFreeze);
		}
		
		/// <summary>
		/// Builds the mission window's parameters. "type" is Rope, Turn, Normal or Boss; "limit"
		/// holds seconds, or the allowed failed turns for Turn. Types other than normal, boss and
		/// their cooperation forms return null.
		/// </summary>
		WindowParam MakeMissionExplainParam(GameType type, StageIngameType subType)
		{
			WindowParam param = new WindowParam();
			param.onClose = onCloseMissionExplainWindow;
			param.aniType = WindowAniType.THREAD_DROP;
            if (type == GameType.Normal || type == GameType.CooperationNormal)
            {
                if (subType == StageIngameType.Type_GetRope)
                {
                    param["type"] = "Rope";
                    param["limit"] = m_timeLimit;

                    param["prison"] = (SharedIngameData.instance.playmap != null) ? SharedIngameData.instance.playmap.prison : false;
                }
                else if (subType == StageIngameType.Type_InfinityTime)
                {
                    param["type"] = "Turn";
                    param["limit"] = m_nTotalFailAllowedNum;

                    param["prison"] = (SharedIngameData.instance.playmap != null) ? SharedIngameData.instance.playmap.prison : false;
                }
                else
                {
                    param["type"] = "Normal";
                    param["limit"] = m_timeLimit;

                    param["prison"] = (SharedIngameData.instance.playmap != null) ? SharedIngameData.instance.playmap.prison : false;
                }
            }
            else if (type == GameType.Boss || type == GameType.CooperationBoss)
            {
                param["type"] = "Boss";
                param["limit"] = m_timeLimit;
                // Boss missions show the HP of the first boss in the shared boss stage data.
                param["bossHP"] = SharedIngameData.instance.bossStageInfo.bossMetas[0].hp;
            }
			else
			{
				return null;
			}
			return param;
		}
		
		/// <summary>
		/// Closing the mission window, by the player or by the auto-hide, moves on to the ready
		/// step.
		/// </summary>
		void onCloseMissionExplainWindow(BaseModel m)
		{
			StopCoroutine(this.MissionExplainToGame());

			GoToEquipedItemState();
		}
		
		/// <summary>
		/// Shows the mission window and hides it after 3 seconds if it is still the current window.
		/// Hiding it runs onCloseMissionExplainWindow.
		/// </summary>
		IEnumerator MissionExplainToGame()
		{
			WindowParam param = MakeMissionExplainParam(this.GameType, this.GameTypeSub);
	        WindowsManager.instance.dialogue<MissionExplainWindow> ("ui/ui_missionExplainWindow", param, true);
			yield return new WaitForSeconds(const_TIME_MISSION_WINMDOW_POP);
			
			if(WindowsManager.instance.current () != null && WindowsManager.instance.current ().GetType () == typeof(MissionExplainWindow))
			{
				WindowsManager.instance.current ().hide ();
			}
		}
		
		/// <summary>
		/// Goes straight to the ready step through SetStateGameReady.
		/// </summary>
		void GoToEquipedItemState()
		{
            SetStateGameReady();
		}

        /// <summary>
        /// Started when State becomes ReturnGameNotice after the player buys an extension. It shows
        /// the countdown window as time or turn (turn wins if both are set), counts 3, 3, 2 and 1 a
        /// second apart, hides the window and resumes the music. Closing the window applies the
        /// extension.
        /// </summary>
        IEnumerator ReturnToGameNotice()
        {
            MonoConsole.log("시간 연장해서 게임을 다시 시작해요!! ");
            
            WindowParam param = new WindowParam ();
            param.aniType = WindowAniType.NONE;
            param.onClose = _onCloseTimeExtendResultWindow;
            
            if (m_fStoredExtendTime != 0)
                param["type"] = "time";
            if (m_nStoredExtendTurn != 0)
                param["type"] = "turn";
            
            WindowsManager.instance.show <TimeExtendResultWindow> ("ui/ui_timeExtendResultWindow", param, true, true);
            
            TimeExtendResultWindow TempWin = null;
            if (WindowsManager.instance.current () != null && WindowsManager.instance.current ().GetType () == typeof(TimeExtendResultWindow)) {
                TempWin = WindowsManager.instance.current () as TimeExtendResultWindow;
            }
            
            if (null == TempWin) {
                Debug.Log ("Error ================== TimeExtendResultWindow is null");
            }

            TempWin.SetTime(3);

            yield return new WaitForSeconds(1f);
            
            Debug.Log (" 3 ");
            TempWin.SetTime (3);
            yield return new WaitForSeconds (1f);
            
            Debug.Log (" 2 ");
            TempWin.SetTime (2);
            yield return new WaitForSeconds (1f);


            Debug.Log (" 1 ");
            TempWin.SetTime (1);
            yield return new WaitForSeconds (1f);
            if(WindowsManager.instance.current() != null && WindowsManager.instance.current ().GetType () == typeof(TimeExtendResultWindow))
            {
                WindowsManager.instance.current ().hide ();
            }
            // 일시 중지 해제
            SoundManager.instance.resumeBgm ();
        }
        /// <summary>
        /// One-shot handler that hides the Ready indicator once it has been shown.
        /// </summary>
        void onShowIndicator (IEvent _event)
		{
			m_puzzleUI.RemoveEventListener ("show", this.onShowIndicator);
			m_puzzleUI.HideActiveIndicator ();
		}
		
		/// <summary>
		/// Picks the BGM code from the game type and the fast flag. Prison maps outside match modes
		/// override it with their own pair. Nothing restarts when the code equals the current one.
		/// For example, PvP with the fast flag gives bgm_6, with se_82 played alongside.
		/// </summary>
		void playBGM (bool _isFast = false)
		{
			string _bgmCode = "bgm_1";
			
			switch (this.GameType)
			{
                case GameType.PvP:
                case GameType.Competition:
                case GameType.StageMatch:
				{
					if (_isFast == true)
					{
						_bgmCode = "bgm_6";
					}        
					else
					{
						_bgmCode = "bgm_5";
					}
					break;
				}
                case GameType.Boss:
                case GameType.CooperationBoss:
				{
					if (_isFast == true)
					{
						_bgmCode = "bgm_18";
					}
					else
					{
						_bgmCode = "bgm_17";
					}
					break;
				}
				default:
				{
					if (_isFast == true)
					{
						_bgmCode = "bgm_3";
					}
					break;
				}
			}

            //대전 모드가 아니고 감옥 맵인경우 다르게 처리
            if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NONE)
            {
                if (SharedIngameData.instance.playmap != null)
                {
                    if (SharedIngameData.instance.playmap.prison)
                    {
                        if (_isFast == true)
                        {
                            _bgmCode = "bgm_22";
                        }
                        else
                        {
                            _bgmCode = "bgm_21";
                        }
                    }
                }
			}

            // 현재 BGM과 재생요청 BGM이 다른 경우
			if (m_currentBGMCode.Equals(_bgmCode) == false)
			{
                //이전 BGM종료
                if (string.IsNullOrEmpty(m_currentBGMCode) == false)
                {
                    SoundManager.instance.stopByCode(m_currentBGMCode);
                }

                m_currentBGMCode = _bgmCode;
                // The clips preloaded in initialize are used when available. When no clip was
                // preloaded, the sound is played by its code.
                if (_isFast && m_audioFastBgm != null)
                {
                    SoundManager.instance.play(m_audioFastBgm);
                    SoundManager.instance.play("se_82", 0F, 1, 1F, -1F);
                }
                else
                {
                    if (m_audioBgm != null)
                    {
                        SoundManager.instance.play(m_audioBgm);
                    }
                    else
                    {
                        SoundManager.instance.play(m_currentBGMCode, 0f, 1, 1f, -1f);
                    }
					if (_isFast == true)
						SoundManager.instance.play("se_82", 0f, 1, 1f, -1f);
					
                }
			}
		}
		
		/// <summary>
		/// Moves to the next map and copies its grid into m_puzzleRowData. It returns true only
		/// when a new grid was loaded. Cooperation types only raise the index and return false,
		/// which sends onResetBoard to its cooperation branch.
		/// </summary>
		bool setNextBoard()
		{
			bool result = false;
			int[,] array = new int[13, 11];
			
			switch (this.GameType)
			{
                case GameType.CooperationNormal:
				case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
				{
					m_currentStageIndex++;
					break;
				}
                case GameType.Normal:
				{
					if (SharedIngameData.instance.playmap != null)
					{
						array = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedIngameData.instance.playmap.blocks);
						result = true;
					}
					else
					{
						Debug.LogWarning("Don't Come Here : Dummy Loading!!!!!!");
					}
					break;
				}
                case GameType.Boss:
                case GameType.CooperationBoss:
				{
					if (SharedIngameData.instance.bossStageInfo != null)
					{
						m_currentStageIndex ++;

						// Boss stages cycle: after the last stage info the index wraps to 0.
						if (SharedIngameData.instance.bossStageInfo.stageInfos.Count <= m_currentStageIndex)
						{
							m_currentStageIndex = 0;
						}
						
						array = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedIngameData.instance.bossStageInfo.stageInfos[m_currentStageIndex].blocks);
						result = true;
					}
					else
					{
						Debug.LogWarning("Don't Come Here : Dummy Loading!!!!!!");
					}
					break;
				}
                case GameType.PvP:
                case GameType.Team:
                case GameType.Competition:
                case GameType.StageMatch:
				{
					// PvP-style matches end once the maps run out. For example, with 3 maps and
					// index 2, 2 + 1 >= 3 finishes the game.
					if (SharedPVPJoinData.instance.pvpPlaymap.Length <= m_currentStageIndex + 1)
					{
						onFinishGameOnSocket(null);
						break;
					}
					else
					{
						m_currentStageIndex++;
						array = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[m_currentStageIndex].blocks);
						result = true;
					}
					break;
				}
			}
			
			if (result == true)
			{
				m_puzzleRowData.Clear();
				m_puzzleRowData.Data = array;
			}
			
			return result;
		}
		
		/// <summary>
		/// Order matters. The game type must be known before the item slots and bottom UI are
		/// built, the time limit and first grid must exist before State becomes Initialize, and
		/// listeners are added before the board can raise events.
		/// </summary>
		private void initialize ()
		{			
			// 1. 게임타입 설정.
            BossEndSlow = false;
			setInGameType ();
			
			// 2. equipItemInfoList 리스트 조합정리.
			itemListsClear ();
			
			// 3. 인게임 퍼즐UI 세팅.
			m_puzzleUI.Initialize ();
            initializeSkill();

			// 4. 게임타입이 기획에 따라 설정.
			initInGameType ();
			
			if ((this.GameType == GameType.CooperationTeam) || 
	    		(this.GameType == GameType.Team) ||
	   			(this.GameType == GameType.PvP) ||
                (this.GameType == GameType.CooperationOneOnOne) ||
				(this.GameType == GameType.StageMatch))
			{
				m_puzzleUI.InitializeBottomUI_PVP(m_equipItemInfoList);
			}
			else
			{
				m_puzzleUI.InitializeBottomUI(m_equipItemInfoList);
			}
			
			// 5. 시작 보드판 데이터 GET!!
			setNextBoard ();
			
			addEventListeners ();
			
			m_camera.enabled = true;
			// Runs processStateByInitialize, which builds the board from m_puzzleRowData and
			// resets the timer to m_timeLimit.
			State = GameState.Initialize;
			
			// No leader is known until the first removed-count update arrives.
			m_iPVPFirstSlot = -1;

			string _fastBgmCode = string.Empty;
			string _bgmCode = string.Empty;
			switch(this.GameType)
			{
                case GameType.PvP:
                case GameType.Competition:
				case GameType.StageMatch:
				{
					_fastBgmCode = "bgm_6";
					_bgmCode = "bgm_5";
					break;
				}
                case GameType.Boss:
                case GameType.CooperationBoss:
				{
					_fastBgmCode = "bgm_18";
					_bgmCode = "bgm_17";
					break;
				}
				default:
				{
					_fastBgmCode = "bgm_3";
					_bgmCode = "bgm_1";
					break;
				}
			}

            // Only these five types listen for the socket closing or reloading. Team,
            // CooperationTeam and CooperationOneOnOne do not.
            switch (this.GameType)
            {
                case GameType.CooperationNormal:
                case GameType.CooperationBoss:
                case GameType.PvP:
                case GameType.Competition:
                case GameType.StageMatch:
                    {
                        // 연결이 끊키거나 (has To Do lost Connection ...  END UI) , 끝나거나(has Result UI ...)
                        SocketPassage.instance.AddEventListener("close", this.onEndBySocketPassage);
                        SocketPassage.instance.AddEventListener("loading", this.onEndBySocketPassage);		// 재시작
                        break;
                    }
            }

            //대전 모드가 아니고 감옥 맵인경우 다르게 처리
            if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NONE)
            {
                if (SharedIngameData.instance.playmap != null)
                {
                    if (SharedIngameData.instance.playmap.prison)
                    {
                        _fastBgmCode = "bgm_22";
                        _bgmCode = "bgm_21";
                    }
                }
            }

			// Both clips are preloaded here so that playBGM can switch instantly when time runs
			// low.
			m_audioFastBgm = SoundManager.instance.Load (_fastBgmCode, 0f, 1, -1f);
			m_audioBgm = SoundManager.instance.Load (_bgmCode, 0f, 1, -1f);
		}
		
		/// <summary>
		/// Listens for the pause button, item buttons and paired tiles. The matching removals
		/// happen in onClosedExit and the handlers themselves.
		/// </summary>
		void addEventListeners ()
		{
			this.m_puzzleUI.AddEventListener ("pause", this.onPauseByUI);
			this.m_puzzleUI.AddEventListener ("item use", onUseItem);
			SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener (GameEvent.TILE_PAIRED, onPairedTile);
		}
		
		/// <summary>
		/// Chooses the game type in priority order: a PvP map list, then cooperation boss data,
		/// then a stage map, then boss stage data, and otherwise Normal. For stage maps, the later
		/// flag checks overwrite earlier ones, so a stage without a time limit wins over ghost, and
		/// ghost over rope.
		/// </summary>
		void setInGameType ()
		{
			GameType _type = GameType.Empty;
            if (SharedPVPJoinData.instance.pvpPlaymap != null)
			{
				switch (SharedPVPJoinData.instance.pvpMode)
				{
				case SharedPVPJoinData.PVPMode.ONE:
                case SharedPVPJoinData.PVPMode.FOUR:
					_type = GameType.PvP;
					break;
				case SharedPVPJoinData.PVPMode.TEAM:
					_type = GameType.Team;
					break;
                case SharedPVPJoinData.PVPMode.COOPERATION_TEAM:
                    _type = GameType.CooperationTeam;
					break;
                case SharedPVPJoinData.PVPMode.COOPERATION_NORMAL:
                    _type = GameType.CooperationNormal;
					break;
                case SharedPVPJoinData.PVPMode.COOPERATION_BOSS:
                    _type = GameType.CooperationBoss;
                    break;
                case SharedPVPJoinData.PVPMode.COMPETITION:
                    _type = GameType.Competition;
                    break;
                case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE:
                    _type = GameType.CooperationOneOnOne;
                    break;
                case SharedPVPJoinData.PVPMode.NORMAL_MATCH:
                    _type = GameType.StageMatch;
                    break;

				// A PvP map list with an unlisted mode plays as Normal.
				default:
					_type = GameType.Normal;
					break;
				}
			}
			else if (SharedPVPJoinData.instance.bossStageInfo != null && SharedPVPJoinData.instance.pvpMode.Equals (SharedPVPJoinData.PVPMode.COOPERATION_BOSS))
			{
                _type = GameType.CooperationBoss;
			}
            else if (SharedIngameData.instance.playmap != null)
            {
                _type = GameType.Normal;
                if (SharedIngameData.instance.playmap.ropeBlocks != 0)
                {
                    GameTypeSub = StageIngameType.Type_GetRope;
                }
                if (SharedIngameData.instance.playmap.ghostBlocks != 0)//귀신 잡기. 
                {
                    GameTypeSub = StageIngameType.Type_CatchGhost;
                }
                if (SharedIngameData.instance.playmap.unlimitStage)    // 제한 시간이 없는 스테이지
                {
                    GameTypeSub = StageIngameType.Type_InfinityTime;
                    // On stages without a time limit, the turn limit replaces the clock.
                    // MakeMissionExplainParam and GetGameResultParam read it.
                    m_nTotalFailAllowedNum = SharedIngameData.instance.playmap.turnLimit;
                }
            }
			else if (SharedIngameData.instance.bossStageInfo != null)
			{
				_type = GameType.Boss;
			}
			else
			{
				_type = GameType.Normal;
			}
			
            Debug.Log (">>>>> ScenePuzzle : gametype - " + _type);
			
			GameType = _type;
		}

        /// <summary>
        /// Scans the stage map for the three block codes and returns each found code once, in a
        /// fixed ascending order. For example, a map holding 6303 twice and 6301 once returns
        /// [6301, 6303]. A stage map must be loaded.
        /// </summary>
        public int[] GetMissionRopeBlock()
        {
            int setCount = 0;
            bool isRopeBlock1 = false;
            bool isRopeBlock2 = false;
            bool isRopeBlock3 = false;
            for (int i = 0; i < SharedIngameData.instance.playmap.blocks.GetLength(0); i++)
            {
                for (int j = 0; j < SharedIngameData.instance.playmap.blocks[i].GetLength(0); j++)
                {
                    if (SharedIngameData.instance.playmap.blocks[i][j] == 6301)
                    {
                        if (!isRopeBlock1)
                        {
                            setCount++;
                            isRopeBlock1 = true;
                        }
                    }
                    else if (SharedIngameData.instance.playmap.blocks[i][j] == 6302)
                    {
                        if (!isRopeBlock2)
                        {
                            setCount++;
                            isRopeBlock2 = true;
                        }
                    }
                    else if (SharedIngameData.instance.playmap.blocks[i][j] == 6303)
                    {
                        if (!isRopeBlock3)
                        {
                            setCount++;
                            isRopeBlock3 = true;
                        }
                    }
                }
            }

            int[] array = new int[setCount];
            int arrayInex = 0;
            if (isRopeBlock1)
            {
                array[arrayInex] = 6301;
                arrayInex++;
            }
            if (isRopeBlock2)
            {
                array[arrayInex] = 6302;
                arrayInex++;
            }
            if (isRopeBlock3)
            {
                array[arrayInex] = 6303;
                arrayInex++;
            }

            return array;
        }

		/// <summary>
		/// Must run before setEquipTypeItemInfoList, which adds fixed keys 0 to 3 with
		/// Dictionary.Add and would throw on keys already present.
		/// </summary>
		void itemListsClear ()
		{
			m_equipItemInfoList.Clear ();
			m_equipTypeIteminfoList.Clear ();
			m_usedItemCountList.Clear ();
		}
		
		/// <summary>
		/// Resets the four equipment values and then reads them from the equipped entries. In
		/// cooperation boss and normal matches, the shared buff items and then the equipped items
		/// overwrite them, so the last matching code wins.
		/// </summary>
		void equipValueInitialize ()
		{
			m_fEquipEasyModeValue = 0.0f;
			m_fEquipAddTimeValue = 0.0f;
			m_fEquipEasyComboValue = 0.0f;
			m_nEquipScoreBoosterValue = 0;

			for (int i = 0; i < m_equipTypeIteminfoList.Count; ++i)
			{
				if (true == m_equipTypeIteminfoList[i].isEquip)
				{
					switch (m_equipTypeIteminfoList[i].Type)
					{
						case ItemEquipType.EasyMode:
							m_fEquipEasyModeValue = ProductInspector.instance.findItemValue(m_equipTypeIteminfoList[i].itemCode);
						break;
						case ItemEquipType.EasyCombo:
							m_fEquipEasyComboValue = ProductInspector.instance.findItemValue(m_equipTypeIteminfoList[i].itemCode);
						break;
						case ItemEquipType.ScoreBooster:
							m_nEquipScoreBoosterValue = ProductInspector.instance.findItemValue(m_equipTypeIteminfoList[i].itemCode);
						break;
						case ItemEquipType.TimePlus:
							m_fEquipAddTimeValue = ProductInspector.instance.findItemValue(m_equipTypeIteminfoList[i].itemCode);
						break;
						default:
						break;
					}
				}
			}
            // Coop 보스전과 협동일 경우 체크시 상대의 장비 값을 넘겨온다
            if(this.GameType == GameType.CooperationBoss || this.GameType == GameType.CooperationNormal)
            {
                if (SharedPVPJoinData.instance.buffItem != null)
                {
                    for (int i = 0; i < SharedPVPJoinData.instance.buffItem.Length; ++i)
                    {
                        switch (SharedPVPJoinData.instance.buffItem[i].goodsType)
                        {
                            case "IT1003":	// 이지 모드
                                m_fEquipEasyModeValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.buffItem[i].goodsType);
                                break;
                            case "IT1002":	// 이지 콤보
                                m_fEquipEasyComboValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.buffItem[i].goodsType);
                                break;
                            case "IT1005":	// 스코어 부스터
                                m_nEquipScoreBoosterValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.buffItem[i].goodsType);
                                break;
                            case "IT1004":	// 타임 플러스
                                m_fEquipAddTimeValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.buffItem[i].goodsType);
                                break;
                            default:
                                break;
                        }
                    }
                }

                if (SharedPVPJoinData.instance.equipedItem != null)
                {
                    for (int i = 0; i < SharedPVPJoinData.instance.equipedItem.Length; ++i)
                    {
                        switch (SharedPVPJoinData.instance.equipedItem[i].goodsType)
                        {
                            case "IT1003":	// 이지 모드
                                m_fEquipEasyModeValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.equipedItem[i].goodsType);
                                break;
                            case "IT1002":	// 이지 콤보
                                m_fEquipEasyComboValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.equipedItem[i].goodsType);
                                break;
                            case "IT1005":	// 스코어 부스터
                                m_nEquipScoreBoosterValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.equipedItem[i].goodsType);
                                break;
                            case "IT1004":	// 타임 플러스
                                m_fEquipAddTimeValue = ProductInspector.instance.findItemValue(SharedPVPJoinData.instance.equipedItem[i].goodsType);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

		public float getEquipEasyModeValue ()
		{
			return m_fEquipEasyModeValue;
		}

		public float getEquipEasyComboValue ()
		{
			return m_fEquipEasyComboValue;
		}

		public float getEquipAddTimeValue ()
		{
			return m_fEquipAddTimeValue;
		}

		public int getEquipScoreBoosterValue ()
		{
			return m_nEquipScoreBoosterValue;
		}

		/// <summary>
		/// Reads owned counts per item code; with duplicate codes, the last amount wins. A null
		/// list gives 100 each of bomb, hint, shuffle and hammer and leaves the rest at their
		/// defaults.
		/// </summary>
		public ItemCounts setItemCount(Api.STGoodsList[] goodsLists)
		{     
            ItemCounts itemCounts = new ItemCounts();
			if(null != goodsLists)
            {
                for(int i=0; i<goodsLists.Length; ++i)
                {
					switch(goodsLists[i].goodsType)
					{
						case "IT0001" : itemCounts.hintCount = goodsLists[i].amount; break;
						case "IT0002" : itemCounts.shuffleCount = goodsLists[i].amount; break;
						case "IT0003" : itemCounts.hammerCount = goodsLists[i].amount; break;
						case "IT0004" : itemCounts.bombCount = goodsLists[i].amount; break;
						case "IT0005" : itemCounts.freezeCount = goodsLists[i].amount; break;
						case "IT0006" : itemCounts.blindCount = goodsLists[i].amount; break;
						case "IT0007" : itemCounts.skillCancelCount = goodsLists[i].amount; break;
					}
                }
			}
			else
			{
				itemCounts.bombCount = 100;
				itemCounts.hintCount = 100;
				itemCounts.shuffleCount = 100;
				itemCounts.hammerCount = 100;
			}
            return itemCounts;
		}
        
		/// <summary>
		/// Marks each of the four equipment kinds whose code appears in the list. Unknown codes are
		/// ignored.
		/// </summary>
		private ItemEquips setEquipItem(List<Api.STGoodsList> goodsLists)
		{
            ItemEquips items = new ItemEquips ();

			// apiEquipedItemTypePlay 반영.
			if (null != goodsLists)
            {
                for(int i=0; i<goodsLists.Count; ++i)
				{
					switch(goodsLists[i].goodsType)
					{
                        case "IT1002" : items.EasyCombo.sItemCode = goodsLists[i].goodsType; items.EasyCombo.isEquip =  true; break;
                        case "IT1003" : items.EasyMode.sItemCode = goodsLists[i].goodsType; items.EasyMode.isEquip =  true; break;
                        case "IT1004" : items.TimePlus.sItemCode = goodsLists[i].goodsType; items.TimePlus.isEquip =  true; break;
                        case "IT1005" : items.ScoreBooster.sItemCode = goodsLists[i].goodsType; items.ScoreBooster.isEquip =  true; break;
					}
				}
            }

            return items;
        }
        
        
        /// <summary>
        /// Adds all four equipment kinds under keys 0 to 3 whether equipped or not. Each equipped
        /// one is also appended to m_listEquipedItemList with amount 1.
        /// </summary>
        private void setEquipTypeItemInfoList(ItemEquips isEquipItems)
		{
            // 인게임 쓰는 아이템 리스트 저장.
            m_equipTypeIteminfoList.Add(0, new EquipItemInfo(ItemEquipType.EasyMode, isEquipItems.EasyMode.sItemCode, isEquipItems.EasyMode.isEquip));
            if (true == isEquipItems.EasyMode.isEquip)
            {
                Api.STGoodsList goodsList = new Api.STGoodsList();
                goodsList.goodsType = isEquipItems.EasyMode.sItemCode;
                goodsList.amount = 1;
                m_listEquipedItemList.Add(goodsList);
            }

            m_equipTypeIteminfoList.Add(1, new EquipItemInfo(ItemEquipType.TimePlus, isEquipItems.TimePlus.sItemCode, isEquipItems.TimePlus.isEquip));
            if (true == isEquipItems.TimePlus.isEquip)
            {
                Api.STGoodsList goodsList = new Api.STGoodsList();
                goodsList.goodsType = isEquipItems.TimePlus.sItemCode;
                goodsList.amount = 1;
                m_listEquipedItemList.Add(goodsList);
            }

            m_equipTypeIteminfoList.Add(2, new EquipItemInfo(ItemEquipType.ScoreBooster, isEquipItems.ScoreBooster.sItemCode, isEquipItems.ScoreBooster.isEquip));
            if (true == isEquipItems.ScoreBooster.isEquip)
            {
                Api.STGoodsList goodsList = new Api.STGoodsList();
                goodsList.goodsType = isEquipItems.ScoreBooster.sItemCode;
                goodsList.amount = 1;
                m_listEquipedItemList.Add(goodsList);
            }

            m_equipTypeIteminfoList.Add(3, new EquipItemInfo(ItemEquipType.EasyCombo, isEquipItems.EasyCombo.sItemCode, isEquipItems.EasyCombo.isEquip));
            if (true == isEquipItems.EasyCombo.isEquip)
            {
                Api.STGoodsList goodsList = new Api.STGoodsList();
                goodsList.goodsType = isEquipItems.EasyCombo.sItemCode;
                goodsList.amount = 1;
                m_listEquipedItemList.Add(goodsList);
            }
        }

		/// <summary>
		/// Converts the goods list to counts and refills the four item slots.
		/// </summary>
		public void setEquipItemInfoList(Api.STGoodsList[] arr)
		{
			setEquipItemInfoList (setItemCount (arr));
		}

        /// <summary>
        /// PvP, Team, CooperationTeam, CooperationOneOnOne and StageMatch get bomb, blind, freeze
        /// and skill cancel. Every other type gets hammer, hint, shuffle and bomb.
        /// </summary>
        private void setEquipItemInfoList(ItemCounts itemCounts)
		{
			if(this.GameType == GameType.PvP || this.GameType == GameType.Team || this.GameType == GameType.CooperationTeam
                || this.GameType == GameType.CooperationOneOnOne|| this.GameType == GameType.StageMatch)
			{
               	setEquipItemInfoList (0, new ItemInfo ("IT0004", ItemType.Bomb, itemCounts.bombCount));
				setEquipItemInfoList (1, new ItemInfo ("IT0006", ItemType.Blind, itemCounts.blindCount));
				setEquipItemInfoList (2, new ItemInfo ("IT0005", ItemType.Freeze, itemCounts.freezeCount));
				setEquipItemInfoList (3, new ItemInfo ("IT0007", ItemType.SkillCancel, itemCounts.skillCancelCount));
            }
            else
			{
	            setEquipItemInfoList (0, new ItemInfo ("IT0003", ItemType.Hammer, itemCounts.hammerCount));
	            setEquipItemInfoList (1, new ItemInfo ("IT0001", ItemType.Hint, itemCounts.hintCount));
	            setEquipItemInfoList (2, new ItemInfo ("IT0002", ItemType.Shuffle, itemCounts.shuffleCount));
	            setEquipItemInfoList (3, new ItemInfo ("IT0004", ItemType.Bomb, itemCounts.bombCount));
			}
		}
        
		/// <summary>
		/// Overwrites the slot if it exists, otherwise adds it.
		/// </summary>
		private void setEquipItemInfoList(int nIdx, ItemInfo info)
		{
			if (true == m_equipItemInfoList.ContainsKey(nIdx))
			{
				m_equipItemInfoList[nIdx] = info;
			}
			else
			{
				m_equipItemInfoList.Add(nIdx, info);
			}
		}
        
        /// <summary>
        /// Fills the item slots, equipment and equipment values, then sets the time limit and block
        /// total for the game type. Boss and Normal limits here leave out the equipped time bonus,
        /// which TimePlusEffectEnd adds later.
        /// </summary>
        private void initInGameType()
        {
			setEquipItemInfoList(this.setItemCount(Player.instance.ownGoods));
			setEquipTypeItemInfoList(this.setEquipItem(SharedIngameData.instance.usedEquipItemList));
			equipValueInitialize();
			
			m_totalBlockCount = 0;
			
			// 들어온 유저 수 만큼 설정 (PVP, PVE, COOP)
			if (GameType == GameType.CooperationNormal ||
                GameType == GameType.CooperationTeam ||
                GameType == GameType.CooperationOneOnOne)
			{
				// The first NPC on this user's team sets up CoopNPCManager with its clear count,
				// play time and speed factors.
				for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
				{
					MPVPPlayer temp = SharedPVPJoinData.instance.MatchState.players[i];
					
					if (temp.npc && SocketPassage.instance.IsCoopSameTeam(temp.position))
					{
                        List<float> speed = new List<float>();
                        for (int cnt = 0; cnt < temp.npcSpeedFactor.Length; cnt++)
                        {
                            speed.Add(temp.npcSpeedFactor[cnt]);
                        }
                        CoopNPCManager.instance.Initialize(temp.npcTotalClearBlocks, temp.npcPlayTime, speed);
						break;
					}
				}
			}

            switch (this.GameType)
			{
                case GameType.CooperationTeam:      // 협동 PVPPVE
                case GameType.CooperationOneOnOne:
				case GameType.PvP:
				case GameType.Team:
                case GameType.StageMatch:
				{
					m_currentStageIndex = -1;
					// The total is summed over every map, so progress markers measure the whole
					// match.
					for (int i = 0; i < SharedPVPJoinData.instance.pvpPlaymap.Length; i++)
					{ 
						m_totalBlockCount += SharedPVPJoinData.instance.pvpPlaymap[i].matchRemovableBlocks;
					}
					MonoConsole.log(">>>>> total block : " + m_totalBlockCount);
					MonoConsole.log("GameType : "+this.GameType.ToString());
					m_timeLimit = SharedPVPJoinData.instance.Match.timeLimit;
					m_puzzleUI.SetPlayersInfo (SharedPVPJoinData.instance.MatchState.players, SharedPVPJoinData.instance.joinToken.key);
					break;
				}
                case GameType.Competition:      // 대회 PvP
				{
					float _fBossTimeLimit = 999f;
					if (SharedPVPJoinData.instance.Match != null)
					{
						_fBossTimeLimit = SharedPVPJoinData.instance.Match.timeLimit;
					}
					m_timeLimit = _fBossTimeLimit;
					m_puzzleUI.SetStarsPos(m_timeLimit, 0, 0);

					m_currentStageIndex = -1;

					for(int i = 0; i<SharedPVPJoinData.instance.pvpPlaymap.Length; ++i)
					{
						m_totalBlockCount += SharedPVPJoinData.instance.pvpPlaymap[i].matchRemovableBlocks;
					}
					
					break;
				}
				
				case GameType.Boss:
                case GameType.CooperationBoss:
				{
                    float _fBossTimeLimit = 999f;
                    float _fBossTimeLimit_2star = 2f;
                    float _fBossTimeLimit_3star = 5f;
                    if (SharedIngameData.instance.bossStageInfo != null)
                    {
                        _fBossTimeLimit = SharedIngameData.instance.bossStageInfo.timeLimit; 
                        _fBossTimeLimit_2star = SharedIngameData.instance.bossStageInfo.twoStarTimeLimit;
                        _fBossTimeLimit_3star = SharedIngameData.instance.bossStageInfo.threeStarTimeLimit;
                        MonoConsole.log("############3 initInGameType Boss : " + SharedIngameData.instance.bossStageInfo.timeLimit +"   " +  m_fEquipAddTimeValue);
                    }   
                    else
                    {
                        MonoConsole.log("SharedIngameData.instance.bossStageInfo == null");
                    }
                    m_timeLimit = _fBossTimeLimit;
					
					m_puzzleUI.SetStarsPosBoss(m_timeLimit, _fBossTimeLimit_2star, _fBossTimeLimit_3star);
					BossStageManager.instance.SetPuzzleUI (m_puzzleUI);
					break;
				}

                case GameType.CooperationNormal:
				{
                    // 시간
                    float _fCoop_TimeLimit = 999f;
                    float _fCoop_TimeLimit_2star = 2f;
                    float _fCoop_TimeLimit_3star = 5f;
                    if (SharedPVPJoinData.instance.pvpPlaymap != null)
					{
                        _fCoop_TimeLimit = SharedPVPJoinData.instance.pvpPlaymap[0].timeLimit;
                        _fCoop_TimeLimit_2star = SharedPVPJoinData.instance.pvpPlaymap[0].twoStarTimeLimit;
                        _fCoop_TimeLimit_3star = SharedPVPJoinData.instance.pvpPlaymap[0].threeStarTimeLimit;
                        m_totalBlockCount = SharedPVPJoinData.instance.pvpPlaymap[0].matchRemovableBlocks;
                    }
                    m_timeLimit = _fCoop_TimeLimit;
					
					m_puzzleUI.SetStarsPos(m_timeLimit, _fCoop_TimeLimit_2star, _fCoop_TimeLimit_3star);
                    
                    MonoConsole.log("########## : " + SharedPVPJoinData.instance.pvpPlaymap[0].timeLimit + "    " + m_fEquipAddTimeValue + "   " + SharedPVPJoinData.instance.timeFreezeSeconds);
                    // 총 블럭
                    m_totalBlockCount = SharedPVPJoinData.instance.pvpPlaymap[0].matchRemovableBlocks;
                    break;
				}
                case GameType.Normal:
				{
					float _fNormalTimeLimit = 999f;
					float _fNormalTimeLimit_2star = 2f;
					float _fNormalTimeLimit_3star = 5f;

					if (SharedIngameData.instance.playmap != null)
					{
						_fNormalTimeLimit = SharedIngameData.instance.playmap.timeLimit;
						_fNormalTimeLimit_2star = SharedIngameData.instance.playmap.twoStarTimeLimit;
						_fNormalTimeLimit_3star = SharedIngameData.instance.playmap.threeStarTimeLimit;
						m_totalBlockCount = SharedIngameData.instance.playmap.matchRemovableBlocks;
					}
					m_timeLimit = _fNormalTimeLimit;
                
					m_puzzleUI.SetStarsPos(m_timeLimit, _fNormalTimeLimit_2star, _fNormalTimeLimit_3star);
					break;
				}
			}
        }
        
		/// <summary>
		/// Started by both Success and Failed. It disables UI and board, stops music and the
		/// looping effect, unsets the board, and after half a second shows the finish indicator.
		/// </summary>
		IEnumerator result ()
		{
			m_puzzleUI.Enable = false;
			
            if(SingletonMonoDispatchObject<EffectManager>.Instance.IsEnableBonusEffect ())
            {
				SingletonMonoDispatchObject<EffectManager>.Instance.SetEnableBonusEffect(false);
            }
			HideWarning ();
			SoundManager.instance.stop ("bgm");
			SoundManager.instance.stopByCode("se_CG10109");
			
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
			
			SingletonMonoDispatchObject<BoardManager>.Instance.UnsetBoard ();
			yield return new WaitForSeconds (0.5f);

			processGameFinishIndicator ();
		}
		
		/// <summary>
		/// Chooses the finish indicator and sound. PvP-style modes show Finish, and a failed timer
		/// shows TimeOver with no sound. A failed StageMatch skips the indicator and goes straight
		/// to onCompleteResultPresent with a null event.
		/// </summary>
		void processGameFinishIndicator ()
		{
			if (SingletonMonoDispatchObject<BoardManager>.Instance.IsPause ())
			{
				WindowsManager.instance.hide ();
			}
			
			string _finishSE = "se_26";
			IndicatorType _type = IndicatorType.StageClear;

			switch(this.GameType)
			{
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
				case GameType.PvP:
				case GameType.Team:
                case GameType.Competition:
				{
					_type = IndicatorType.Finish;
					_finishSE = "se_37";
					break;
				}
                case GameType.StageMatch:
                {
                    if (State.Equals(GameState.Failed))
                    {
                        _type = IndicatorType.TimeOver;
                        _finishSE = string.Empty;
                    }
                    break;
                }
                default:
				{
					if (State.Equals (GameState.Failed))
					{
						_type = IndicatorType.TimeOver;
						_finishSE = string.Empty;
					}
					break;
				}
            }
            BoardManager.instance.DoUnselectTiles();
            if (this.GameType == GameType.Boss || this.GameType == GameType.CooperationBoss)
            {
                m_puzzleUI.SetGamePauseBoss(true);           
            }
            // The null event tells onCompleteResultPresent there is no indicator listener to
            // remove.
            if (this.GameType == GameType.StageMatch && State.Equals(GameState.Failed))
            {
                onCompleteResultPresent(null);
            }
            else
            {
                if (false == string.IsNullOrEmpty(_finishSE))
                {
                    SoundManager.instance.play(_finishSE, 0f, 1, 1f, -1f);
                }

                m_puzzleUI.AddEventListener("show", this.onCompleteResultPresent);
                m_puzzleUI.ShowIndicator(_type);
            }
		}
		
		/// <summary>
		/// A success requests the result. A failure offers a time extension on timed Normal and
		/// Boss stages and a turn extension on untimed Normal stages. Other non-StageMatch modes
		/// play a 3-second hint before the result, and StageMatch goes straight to the result.
		/// </summary>
		void onCompleteResultPresent(IEvent _event)
		{
            if (_event != null)
			{
				m_puzzleUI.RemoveEventListener (_event.GetEventType (), this.onCompleteResultPresent);
				m_puzzleUI.HideActiveIndicator ();
			}
            SoundManager.instance.stop ("bgm");
            SoundManager.instance.stopByCode("se_CG10109");
			if (State.Equals (GameState.Success) == true)
			{
				requestResult ();
			}
			else
			{
                Debug.Log("onCompleteResultPresent ==== " + State);

                if ((this.GameType == GameType.Normal || this.GameType == GameType.Boss) && (this.GameTypeSub != StageIngameType.Type_InfinityTime))  // 제한 시간이 없는 스테이지
                {
                    // Each offer raises the count. For example, the third failure of a match shows
                    // 3.
                    m_nExtendCount ++;
                    WindowParam param = new WindowParam ();
                    if (this.GameType == GameType.Normal)
                        param ["stageNum"] = SharedIngameData.instance.playmap.stageNum.ToString();
                    else if (this.GameType == GameType.Boss)
                        param ["stageNum"] = SharedIngameData.instance.bossStageInfo.stageNum.ToString();
                    
                    param ["count"] = m_nExtendCount.ToString();
                    param.aniType = WindowAniType.THREAD_DROP;
                    param.onClose = _onCloseTimeExtendChanceWindow;
                    
                    WindowsManager.instance.show <TimeExtendChanceWindow> ("ui/ui_timeExtensionWindow", param, true, true);    
                    
                    SoundManager.instance.play ("se_79", 0f, 1, 1f, -1f);
                }
                // 제한 시간이 없는 스테이지
                else if (this.GameType == GameType.Normal && this.GameTypeSub == StageIngameType.Type_InfinityTime)
                {
                    m_nExtendCount ++;
                    WindowParam param = new WindowParam ();
                    
                    if (this.GameType == GameType.Normal)
                        param ["stageNum"] = SharedIngameData.instance.playmap.stageNum.ToString();
                    else if (this.GameType == GameType.Boss)
                        param ["stageNum"] = SharedIngameData.instance.bossStageInfo.stageNum.ToString();
                    
                    param ["count"] = m_nExtendCount.ToString();
                    param.aniType = WindowAniType.THREAD_DROP;
                    param.onClose = _onCloseTurnExtendChanceWindow;
                    
                    WindowsManager.instance.show <TurnExtendChanceWindow> ("ui/ui_turnExtensionWindow", param, true, true);
                    
                    SoundManager.instance.play ("se_79", 0f, 1, 1f, -1f);
                }
                else if (this.GameType != GameType.StageMatch)
                {
                    // If no pair can be hinted, the result is requested at once. Otherwise the
                    // hint plays for 3 seconds and "confirm" leads to requestResult.
                    if (false == SingletonMonoDispatchObject<BoardManager>.Instance.IsEnableHint ())
                    {
                        requestResult ();
                        Debug.LogWarning(" Don't Come Here !!! Logic is wrong!!! ");
                    }
					else
					{
						HideWarning ();
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("confirm", this.onShowHintByFailed);
						SingletonMonoDispatchObject<BoardManager>.Instance.HintAuto (3f);
					}
				}
				else
				{
					requestResult ();
				}
			}
		}

		/// <summary>
		/// A null model is ignored. A missing closeType, "Close" or any unknown value declines and
		/// shows the failure hint. "10SecAdd" and "20SecAdd" record the use, store 10 or 20 seconds
		/// and move to ReturnGameNotice.
		/// </summary>
		void _onCloseTimeExtendChanceWindow (BaseModel m)
		{
			if (m == null)  
				return;
			
			if (m ["closeType"] == null)  
			{
				SoundManager.instance.play ("se_81", 0f, 1, 1f, -1f);

				if (false == SingletonMonoDispatchObject<BoardManager>.Instance.IsEnableHint ())
				{
					requestResult ();
					Debug.LogWarning(" Don't Come Here !!! Logic is wrong!!! ");
				}
				else
				{
					HideWarning ();
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("confirm", this.onShowHintByFailed);
					SingletonMonoDispatchObject<BoardManager>.Instance.HintAuto (3f);
				}
			}
			else
			{
				if ("Close" == m ["closeType"].ToString ())
				{
					SoundManager.instance.play ("se_81", 0f, 1, 1f, -1f);

					if (false == SingletonMonoDispatchObject <BoardManager>.Instance.IsEnableHint ())
					{
						requestResult ();
						Debug.LogWarning(" Don't Come Here !!! Logic is wrong!!! ");
					}
					else
					{
						HideWarning ();
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("confirm", this.onShowHintByFailed);
						SingletonMonoDispatchObject<BoardManager>.Instance.HintAuto (3f);
					}
				}
				else if ("10SecAdd" == m ["closeType"].ToString ())
				{
					useItemCountingExtendChance (m);
					m_fStoredExtendTime = 10.0f;
					State = GameState.ReturnGameNotice;

					SoundManager.instance.play ("se_80", 0f, 1, 1f, -1f);
				}
				else if ("20SecAdd" == m ["closeType"].ToString ())
				{
					useItemCountingExtendChance (m);
					m_fStoredExtendTime = 20.0f;
					State = GameState.ReturnGameNotice;
					
					SoundManager.instance.play ("se_80", 0f, 1, 1f, -1f);
				}
				else
				{
					SoundManager.instance.play ("se_81", 0f, 1, 1f, -1f);

					if (false == SingletonMonoDispatchObject <BoardManager>.Instance.IsEnableHint ())
					{
						requestResult ();
                        Debug.LogWarning(" Don't Come Here !!! Logic is wrong!!! ");
                    }
                    else
                    {
                        HideWarning ();
                        SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("confirm", this.onShowHintByFailed);
						SingletonMonoDispatchObject<BoardManager>.Instance.HintAuto (3f);
					}
				}
			}
		}

		// 아이템 사용이라고 볼수 없음
		void useItemCountingExtendChance(BaseModel m)
		{
			// Finds the tally entry for the item type, removes it if its count is above 0, adds
			// one and appends it again. A new entry starts at 0, so nothing is removed the first
			// time. For example, a second 10-second coupon turns 1 into 2.
			MonoConsole.log ("useItemCountingExtendChance");
			ItemInfo useItemInfo = _getExtendChanceUsedItemInfo(m);
			
			for (int i = 0 ; i < m_usedItemCountList.Count ;++i )
			{
				if (m_usedItemCountList[i].Type.Equals(useItemInfo.Type))
				{
					useItemInfo = m_usedItemCountList[i];
					break;
				}
			}
			
			if(0 < useItemInfo.Count)
			{
				m_usedItemCountList.Remove(useItemInfo);
			}
			useItemInfo.Count += 1;
			m_usedItemCountList.Add(useItemInfo);

			MonoConsole.log ("usedItemInfo", m["closeType"] as string, m["useCoupon"], useItemInfo.ItemCode, useItemInfo.Count);
		}

		/// <summary>
		/// A missing model, coupon flag or closeType gives an Empty item. Otherwise the coupon flag
		/// chooses between coupon and purchase codes for the same closeType.
		/// </summary>
		ItemInfo _getExtendChanceUsedItemInfo(BaseModel m)
		{
			if (m == null || m["useCoupon"] == null || m["closeType"] == null)
			{
				return new ItemInfo (string.Empty, ItemType.Empty, 0);
			}

			ItemType itemType;
			string itemCode;

			if (System.Convert.ToBoolean (m["useCoupon"]) == true)
			{
				_getExtendChanceItemInfoCoupon (m["closeType"] as string, out itemType, out itemCode);
			}
			else
			{
				_getExtendChanceItemInfoBuy (m["closeType"] as string, out itemType, out itemCode);
			}

			return new ItemInfo (itemCode, itemType, 0);
		}

		/// <summary>
		/// Maps the extension choice to its purchase item code and type. An unknown choice logs an
		/// error and returns false with Empty.
		/// </summary>
		bool _getExtendChanceItemInfoBuy(string type, out ItemType itemType, out string itemCode)
		{
			switch(type)
			{
				case "10SecAdd" :
				{
					itemCode = "IT3002";
					itemType = ItemType.Buy_NormalTimeExtend;
					return true;
				}
				case  "20SecAdd" :
				{
					itemCode = "IT3004";
					itemType = ItemType.Buy_PremiumTimeExtend;
					return true;
				}
				case "1TurnAdd" :
				{
					itemCode = "IT3006";
					itemType = ItemType.Buy_NormalTurnExtend;
					return true;
				}
				case "2TurnAdd" :
				{
					itemCode = "IT3008";
					itemType = ItemType.Buy_PremiumTurnExtend;
					return true;
				}
				default :
				{
					MonoConsole.error("invaild closeType");
					itemCode = string.Empty;
					itemType = ItemType.Empty;
					return false;
				}
			}
		}

		/// <summary>
		/// Same mapping as the purchase version, but with the coupon item codes and types.
		/// </summary>
		bool _getExtendChanceItemInfoCoupon(string type, out ItemType itemType, out string itemCode)
		{
			switch(type)
			{
				case "10SecAdd" :
				{
					itemCode = "IT3001";
					itemType = ItemType.Coupon_NormalTimeExtend;
					return true;
				}
				case  "20SecAdd" :
				{
					itemCode = "IT3003";
					itemType = ItemType.Coupon_PremiumTimeExtend;
					return true;
				}
				case "1TurnAdd" :
				{
					itemCode = "IT3005";
					itemType = ItemType.Coupon_NormalTurnExtend;
					return true;
				}
				case "2TurnAdd" :
				{
					itemCode = "IT3007";
					itemType = ItemType.Coupon_PremiumTurnExtend;
					return true;
				}
				default :
				{
					MonoConsole.error("invaild closeType");
					itemCode = string.Empty;
					itemType = ItemType.Empty;
					return false;
				}
			}
		}

		/// <summary>
		/// A null model or missing closeType only logs. "1TurnAdd" and "2TurnAdd" store 1 or 2
		/// turns and move to ReturnGameNotice. Any other choice declines and shows the failure
		/// hint.
		/// </summary>
		void _onCloseTurnExtendChanceWindow (BaseModel m)
		{
			if (m == null || m ["closeType"] == null)
			{
				MonoConsole.warnning("_onCloseTurnExtendChanceWindow param is null or m['closeType'] is null");
				return;
			}
			
			if ("Close" == m ["closeType"].ToString ())
			{
				SoundManager.instance.play ("se_81", 0f, 1, 1f, -1f);

				// 턴 연장기회가 닫혔으니 힌트
				if (false == SingletonMonoDispatchObject<BoardManager>.Instance.IsEnableHint ())
				{
					requestResult ();
					Debug.LogWarning(" Don't Come Here !!! Logic is wrong!!! ");
				}
				else
				{
					HideWarning ();
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("confirm", this.onShowHintByFailed);
					SingletonMonoDispatchObject<BoardManager>.Instance.HintAuto (3f);
				}
			}
			else if ("1TurnAdd" == m ["closeType"].ToString ())
			{
				useItemCountingExtendChance (m);

				m_nStoredExtendTurn = 1;
				State = GameState.ReturnGameNotice;
				
				SoundManager.instance.play ("se_80", 0f, 1, 1f, -1f);
			}
			else if ("2TurnAdd" == m ["closeType"].ToString ())
			{
				useItemCountingExtendChance (m);

				m_nStoredExtendTurn = 2;
				State = GameState.ReturnGameNotice;
				
				SoundManager.instance.play ("se_80", 0f, 1, 1f, -1f);
			}
			else
			{
				SoundManager.instance.play ("se_81", 0f, 1, 1f, -1f);

				// 턴 연장기회가 닫혔으니 힌트
				if (false == SingletonMonoDispatchObject <BoardManager>.Instance.IsEnableHint ())
				{
					requestResult ();
					Debug.LogWarning(" Don't Come Here !!! Logic is wrong!!! ");
				}
				else
				{
					HideWarning ();
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("confirm", this.onShowHintByFailed);
					SingletonMonoDispatchObject<BoardManager>.Instance.HintAuto (3f);
				}
			}
		}

		/// <summary>
		/// Applies the stored extension after the countdown. The failure had clamped the timer to
		/// 0, so a 10-second extension leaves 11 seconds. Turns raise the allowed failures and
		/// refresh the counter. Game resumes, input is enabled again and both stored values are
		/// cleared.
		/// </summary>
		void _onCloseTimeExtendResultWindow (BaseModel m)
		{
			if (m_fStoredExtendTime != 0)
				m_remainTimePerSec += m_fStoredExtendTime + 1; // 게임 실패 처리 디스플레이 어차피 0 초되지 않음;
			
			if (m_nStoredExtendTurn != 0)
			{
				m_nTotalFailAllowedNum += m_nStoredExtendTurn;
				m_puzzleUI.SetInfinityTimeGameRemainCount(BoardManager.instance.FailPairedCount);
			}
			State = GameState.Game;
			
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (true);
			
			// 보스전 버튼 액션 처리 (보스가 죽으면 막아놨던 버튼 액션 초기화.)
			if (this.GameType == GameType.Boss || this.GameType == GameType.CooperationBoss)
				m_puzzleUI.SetGamePauseBoss(false);

			// 블록 액션을 활장기회가 없다. 와 다르게 다시 활성화.
			m_puzzleUI.Enable = true;

			m_fStoredExtendTime = 0f;
			m_nStoredExtendTurn = 0;
		}
		
		/// <summary>
		/// Pauses the board and reports the result by game type. With no network, it moves to
		/// NetworkError instead. The "remainSeconds" entry holds elapsed time, the limit minus what
		/// is left; for example, 120 - 35 = 85.
		/// </summary>
		private void requestResult ()
		{
			// Regardless of Clear Result
			SingletonMonoDispatchObject<BoardManager>.Instance.Pause ();
			
			// Regardless of Clear Result
			List<Api.STGoodsList> usedItemList = this.GetUsedItemList ();
			
			if (!Application.internetReachability.Equals(NetworkReachability.NotReachable))
			{
				WindowParam usedParam = new WindowParam();
				usedParam["gamekey"] = SharedPVPJoinData.instance.joinToken.matchKey;
				usedParam["usedGoods"] = usedItemList;
				usedParam["remainSeconds"] = m_timeLimit - m_remainTimePerSec;
				usedParam["cleared"] = m_state.Equals(GameState.Success);
				usedParam.onClose = _paramCallback;
				usedParam.aniType = WindowAniType.THREAD_DROP;
				
				// SEND
				switch (this.GameType)
				{
                    case GameType.CooperationTeam:      // 팀 협동
                    case GameType.PvP:         // PVP 결과 표시
					case GameType.Team:
					{
                        WindowsManager.instance.show<UIBattleBestPlayer>("ingame/bestPlayer/ui_battleBestPlayer", usedParam, false, true);    
						break;
					}
                    case GameType.CooperationOneOnOne:
					{
                        WindowsManager.instance.show<ResultWindowCoopDestroy>("ui/ui_resultCoopDestroyWindow", usedParam, false, true);
						break;
					}
                    case GameType.Competition:      // 대회 결과 표시
					{
						requestCompetitionData (usedItemList);
						break;
					}
					case GameType.StageMatch:
					{
                        // 결과 표시
                        Debug.Log("requestResult() ============== " + this.GameType + "   " + m_state);
                        requestResultDataInStageMatch(m_state.Equals(GameState.Success), usedItemList);
                            
						break;
					}
					default:
					{
                        if (SharedIngameData.instance.playmap != null)
                        {
                            if (SharedIngameData.instance.playmap.miniGame == true)
                            {
                                if (m_state.Equals(GameState.Success))
                                {
                                    // A successful mini-game stage first plays the plus-minus
                                    // bonus indicator. Its "hide" event, raised on this object,
                                    // then sends the result.
                                    AddEventListener("hide", _onHidePlusMinusMinigame);
                                    ShowPlusMinusBonusIndicator();
                                }
                                else
                                {
                                    _reqResultData(m_state.Equals(GameState.Success), usedItemList);
                                }
                            }
                            else
                            {
                                _reqResultData(m_state.Equals(GameState.Success), usedItemList);
                            }
                        }
                        else
                        {
                            _reqResultData(m_state.Equals(GameState.Success), usedItemList);
                        }
						
						break;
					}
				}
			}
			else
			{
				this.State = GameState.NetworkError;
			}
		}

        /// <summary>
        /// Clears the dim layer, unhooks itself and sends the stage result after the bonus
        /// indicator.
        /// </summary>
        void _onHidePlusMinusMinigame(IEvent _event)
        {
            WindowsManager.instance.onActiveDimned();
            RemoveEventListener("hide", _onHidePlusMinusMinigame);

            List<Api.STGoodsList> usedItemList = this.GetUsedItemList();
            _reqResultData(m_state.Equals(GameState.Success), usedItemList);
        }

		/// <summary>
		/// Returns the count of the last tally entry of that type, or 0 when there is none.
		/// </summary>
		public int GetUseItemCount(ItemType type)
		{
			int nCount = 0;
			for (int i = 0 ; i < m_usedItemCountList.Count ; ++i)
			{
				if (type == m_usedItemCountList[i].Type)
				{
					nCount = m_usedItemCountList[i].Count;
				}
			}
			return nCount;
		}
        
		/// <summary>
		/// Converts the use tally into goods entries by item code. Entries with a zero count, or
		/// types with no code, are left out.
		/// </summary>
		public List<Api.STGoodsList> GetUsedItemList()
		{
			List<Api.STGoodsList> usedList = new List<Api.STGoodsList>();
			if( 0 < m_usedItemCountList.Count )
			{
				for(int i=0; i<m_usedItemCountList.Count; ++ i)
				{
					var itemInfo = m_usedItemCountList[i];
					if(0 < itemInfo.Count)
					{
						string sItemCode = string.Empty;
						switch(itemInfo.Type)
						{
                        case ItemType.Bomb: sItemCode = "IT0004"; break;
                        case ItemType.Hammer: sItemCode = "IT0003"; break;
                        case ItemType.Shuffle: sItemCode = "IT0002"; break;
                        case ItemType.Hint: sItemCode = "IT0001"; break;
                        case ItemType.Freeze: sItemCode = "IT0005"; break;
                        case ItemType.Blind: sItemCode = "IT0006"; break;
						case ItemType.SkillCancel: sItemCode = "IT0007"; break;
								
		                    case ItemType.Buy_NormalTimeExtend: sItemCode = "IT3002"; break;
							case ItemType.Buy_PremiumTimeExtend: sItemCode = "IT3004"; break;
							case ItemType.Buy_NormalTurnExtend: sItemCode = "IT3006"; break;
							case ItemType.Buy_PremiumTurnExtend: sItemCode = "IT3008"; break;

							case ItemType.Coupon_NormalTimeExtend: sItemCode = "IT3001"; break;
							case ItemType.Coupon_PremiumTimeExtend: sItemCode = "IT3003"; break;
							case ItemType.Coupon_NormalTurnExtend: sItemCode = "IT3005"; break;
							case ItemType.Coupon_PremiumTurnExtend: sItemCode = "IT3007"; break;
						default: sItemCode = string.Empty; break;
						}
						
                        if (string.IsNullOrEmpty(sItemCode) == false)
						{
							Api.STGoodsList goods = new Api.STGoodsList();
							goods.goodsType = sItemCode;
							goods.amount = itemInfo.Count;
							usedList.Add(goods);
						}
					}
				}
			}
			
			return usedList;
		}
		
		/// <summary>
		/// PVP의 스테이지 클리어 카운팅을 위한 함수!!
		/// </summary>
		/// <param name="_isClear">If set to <c>true</c> _is clear.</param>
		/// <param name="_usedItemList">_used item list.</param>

		void requestResultDataInStageMatch(bool _isClear, 
		 List<Api.STGoodsList> _usedItemList = null)
		{
			Api.STReqGameResult _result = GetGameResultParam(_isClear, _usedItemList);

			WindowParam _wParam = new WindowParam();
			_wParam["resultParam"] = _result;
			_wParam["clearTime"] = (m_timeLimit - (m_remainTimePerSec + m_extraTimePerSec));
			_wParam.aniType = WindowAniType.THREAD_DROP;
			_wParam.onClose = _paramCallback;
			
			if (m_state == GameState.Success)
			{
				if(this.GameType == GameType.StageMatch)
				{
					RequestResultStageClearData(_result);
				}
			}
			else if (m_state == GameState.Failed)
			{
				WindowsManager.instance.show<ResultStageFailedWindow>("ui/ui_resultFailWindow", _wParam, false, true);
			}
		}
		/// <summary>
		/// Cooperation successes save with match type 3. Normal and Boss successes save as stage
		/// clears, and Boss also ends the boss UI. A failure shows the fail window and updates the
		/// player's last failed stage.
		/// </summary>
		void _reqResultData (bool _isClear, List<Api.STGoodsList> _usedItemList = null)
		{
			Api.STReqGameResult _result = GetGameResultParam(_isClear, _usedItemList);

			WindowParam _wParam = new WindowParam();
			_wParam["resultParam"] = _result;
			_wParam["clearTime"] = (m_timeLimit - (m_remainTimePerSec + m_extraTimePerSec));
			_wParam.aniType = WindowAniType.THREAD_DROP;
			_wParam.onClose = _paramCallback;
			
			if (m_state == GameState.Success)
			{
				if (this.GameType == GameType.CooperationNormal ||
				    this.GameType == GameType.CooperationBoss)
				{
					_reqGameSave (_result);
				}
				else if (this.GameType == GameType.Normal || this.GameType == GameType.Boss)
				{
					if (this.GameType == GameType.Boss)
					{
						m_puzzleUI.SetGameEndBoss();
					}
					RequestResultStageClearData(_result);
				}
			}
			else if (m_state == GameState.Failed)
			{
				WindowsManager.instance.show<ResultStageFailedWindow>("ui/ui_resultFailWindow", _wParam, false, true);
				
				if (SharedIngameData.instance.playmap != null)
                {
                    int _currentStageNum = SharedIngameData.instance.playmap.stageNum;
                    // Only plain cooperation-flagged maps count, with no rope, ghost, match or
                    // time-free stage. Failing a different stage restarts the continuous-failure
                    // count at 1.
                    if (SharedIngameData.instance.playmap.ropeBlocks == 0 &&
                        SharedIngameData.instance.playmap.ghostBlocks == 0 &&
                        SharedIngameData.instance.playmap.matchStage == false &&
                        SharedIngameData.instance.playmap.unlimitStage == false &&
                        SharedIngameData.instance.playmap.cooperation == true)
                    {
                        if (Player.instance.LastFailedStageNum != _currentStageNum)
                        {
                            Player.instance.LastFailedStageNum = _currentStageNum;
                            Player.instance.ContinuousFailedCount = 1;
                        }
                    }
				}

                if (SharedIngameData.instance.bossStageInfo != null)
                {
                    Api.STBossStageInfo _tempBossStageInfo = SharedIngameData.instance.bossStageInfo;
                    int _currentStageNum = _tempBossStageInfo.stageNum;
                    if (SharedIngameData.instance.bossStageInfo.cooperation == true)
                    {
                        if (Player.instance.LastFailedStageNum != _currentStageNum)
                        {
                            Player.instance.LastFailedStageNum = _currentStageNum;
                            Player.instance.ContinuousFailedCount = 1;
                        }
                    }
				}
			}
		}

		// GameSave 결과는 FIVE COMBO, TEN COMBO, CLEARED PAIR COUNT 를보냄.
		public Api.STReqGameResult GetGameResultParam (bool _isClear, List<Api.STGoodsList> _usedItemList = null)
		{
			int stageNum = 0;
			string _fRemainSeconds = Mathf.FloorToInt (m_remainTimePerSec).ToString();
			string _sGameKey = string.Empty;
			int _nRemainNUserRemoveMatchPair = 0;
			
            switch (this.GameType)
			{
				case GameType.Normal:
				case GameType.Boss:
				{
					if (this.GameType.Equals (GameType.Boss))
					{
						stageNum = SharedIngameData.instance.bossStageInfo.stageNum;
					}
					else
					{
						stageNum = SharedIngameData.instance.playmap.stageNum;
					}
					_sGameKey = SharedIngameData.instance.gameKey;
					break;
				}
                case GameType.CooperationNormal:
				{
					stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
					_sGameKey = SharedPVPJoinData.instance.joinToken.matchKey;
					
					// npcClearBlocks is the NPC's removed count when any player in the match is an
					// NPC, and 0 otherwise.
					bool _isNPC = false;
					for(int i=0; i<SharedPVPJoinData.instance.MatchState.players.Length; ++i)
					{
						if(SharedPVPJoinData.instance.MatchState.players[i].npc)
						{
							_isNPC = true;
							break;
						}
					}
					
					if(_isNPC)
					{
						_nRemainNUserRemoveMatchPair = SocketPassage.instance.NPCRemoveBlocks;
					}
					else
					{
						_nRemainNUserRemoveMatchPair = 0;
					}
					break;
				}
				case GameType.StageMatch:
				{
					stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
					_sGameKey = SharedPVPJoinData.instance.joinToken.matchKey;
					
					bool _isNPC = false;
					for(int i=0; i<SharedPVPJoinData.instance.MatchState.players.Length; ++i)
					{
						if(SharedPVPJoinData.instance.MatchState.players[i].npc)
						{
							_isNPC = true;
							break;
						}
					}
					
					if(_isNPC)
					{
						_nRemainNUserRemoveMatchPair = SocketPassage.instance.NPCRemoveBlocks;
					}
					else
					{
						_nRemainNUserRemoveMatchPair = 0;
					}
					break;
				}
				
				case GameType.CooperationBoss:
				{
					stageNum = SharedPVPJoinData.instance.bossStageInfo.stageNum;
					// A stage number of 0 in the shared boss data falls back to the join token's
					// stage number.
					if (stageNum == 0)
					{
						stageNum = SharedPVPJoinData.instance.joinToken.stageNum;
					}
					_sGameKey = SharedPVPJoinData.instance.joinToken.matchKey;
					
					bool _isNPC = false;
					for(int i=0; i<SharedPVPJoinData.instance.MatchState.players.Length; ++i)
					{
						if(SharedPVPJoinData.instance.MatchState.players[i].npc)
						{
							_isNPC = true;
							break;
						}
					}
				
					if(_isNPC)
					{
						_nRemainNUserRemoveMatchPair = SocketPassage.instance.NPCRemoveBlocks;
					}
					else
					{
						_nRemainNUserRemoveMatchPair = 0;
					}
					break;
				}
			}

			Api.STReqGameResult reqGameResult = new Api.STReqGameResult ();
			reqGameResult.stageNum = stageNum;	// STSTAGEID
			reqGameResult.gamekey = _sGameKey;
			reqGameResult.checksum = "dummy";
			reqGameResult.remainSeconds = _fRemainSeconds;
			reqGameResult.cleared = _isClear;
			reqGameResult.timeExtendItem10Used = false;
            reqGameResult.timeExtendItem20Used = false;
            reqGameResult.usedItemsStr 	= string.Empty;
			reqGameResult.fiveComboCount = this.FiveComboCount;
			reqGameResult.tenComboCount = this.TenComboCount;
			reqGameResult.clearedBlockPairCount = 0;
			reqGameResult.clearedMatchExpPairCount = 0;
            reqGameResult.timeExtend2Item10Used = false;
            reqGameResult.timeExtend2Item20Used = false;
			reqGameResult.treasureBoxKey = SharedIngameData.instance.m_bIsTreasureKey;
			if(CharacterBlockCleared == 0)
			{
				reqGameResult.characterBlockCount = 0;
			}
			else
			{
				reqGameResult.characterBlockCount = SharedIngameData.instance.characterBlockExp;
			}
			
			// 서버 확인결과 invalid query param 발생시키므로 사용한 아이템이 없으면 빈 리스트 전송하지 않도록 변경
			if (null != _usedItemList && 0 < _usedItemList.Count)
				reqGameResult.usedGoods = _usedItemList;
			
			reqGameResult.goldBlockCount = 0;
			reqGameResult.npcClearBlocks = _nRemainNUserRemoveMatchPair;
			
			// boosterItemUsed follows whether the ScoreBooster equipment is equipped.
			for (int i = 0 ; i < m_equipTypeIteminfoList.Count ; ++i)
			{
				if(m_equipTypeIteminfoList[i].Type == ItemEquipType.ScoreBooster)
				{
					reqGameResult.boosterItemUsed = m_equipTypeIteminfoList[i].isEquip;
				}
			}
			
			// With a turn limit, the remaining turns are allowed minus failed pairings, for
			// example 15 - 4 = 11. Without one, 0 is sent.
			if(m_nTotalFailAllowedNum != 0)     // 턴 제한 요소 
			{
				reqGameResult.remainTurn = m_nTotalFailAllowedNum - BoardManager.instance.FailPairedCount;
			}
			else
			{
				reqGameResult.remainTurn = 0;
			}
			return reqGameResult;
		}
		
		/// <summary>
		/// Sends the competition end with the match key and used goods.
		/// onResponseCompetitionResultData handles the reply.
		/// </summary>
		private void requestCompetitionData (List<Api.STGoodsList> _usedItemList = null)
		{
			APIDelegator.RequestCompetitionEnd (SharedPVPJoinData.instance.joinToken.matchKey, _usedItemList, this.onResponseCompetitionResultData);
		}
			
		/// <summary>
		/// Only Competition shows a window here, after 0.2 seconds. The other PvP-style types show
		/// nothing.
		/// </summary>
		private IEnumerator showResultWindow (bool _isSuccess, WindowParam _param)
		{
            _param.aniType = WindowAniType.THREAD_DROP;
            
			switch (this.GameType)
			{
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
				case GameType.PvP:
				case GameType.Team:
				{
					break;
				}
                case GameType.Competition:      // 대회 결과 표시
				{
					yield return new WaitForSeconds(0.2f);
					WindowsManager.instance.show <CompetitionResultWindow>("ui/ui_resultCompetitionWindow", _param, true, true);
				
					break;
				}
            }
        }
        
		/// <summary>
		/// StageMatch saves with match type 8 and the first PvP map's stage number; every other
		/// caller uses 0. The save is never marked aborted, and it is posted to game/save.
		/// </summary>
		private void RequestResultStageClearData(Api.STReqGameResult result)
		{
			if (this.GameType == GameType.StageMatch)
			{
				result.stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
				result.matchTypeCode = 8;
			}
			else
			{
				result.matchTypeCode = 0;
			}
			result.aborted = false;
			
			Http http = new Http();
			http.addParam(result);
			http.send("game/save","post",_onResponseResultStageClearData);
		}
        
        /// <summary>
        /// Handles a stage-clear save. It records firstClear, reports the max cleared stage to the
        /// plugin for the login platform, logs first-time milestones for listed stages, shows
        /// treasure and top-rank popups, and opens the clear window with the failed-turn count or
        /// the clear time.
        /// </summary>
        private void _onResponseResultStageClearData(Api.Response _response)
		{
			m_puzzleUI.HideActiveIndicator();
			
            m_isFirstClear = _response.result.gameResult.firstClear;

			if (Player.instance.loginType == LoginType.GOOGLE)
			{
				AndroidPlugins.Inst.SetAchivement (_response.result.user.maxClearedStage);
			}
			else if (Player.instance.loginType == LoginType.GAMECENTER)
			{
				IOSPlugins.Inst.SetAchivement (_response.result.user.maxClearedStage);
			}

			switch(Player.instance.lastPlayedStageNum)
			{
                case 1:
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_07_clear); break;
                case 2:
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_09_stage2); break;
                case 3:
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_10_stage3); break;
                case 4:
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_11_stage4); break;
                case 5:
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_12_stage5); break;
                case 10:
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_13_stage10); break;
                case 15:       // 15 stage스테이지는 이전 스테이지 클리어 할 경우에만 허용된다
                    BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_14_stage15); break;
            }

			// 발생할 확률이 적은 보물상자는 클리어시 체크하여 팝업처리.
			checkTreasureBox (_response);
			
			// 1위 등수에 들었을 경우 팝업 처리.
			CheckBecomeTopRanker (_response);
			
            BaseSingleton<CRMInspector>.Instance.Show(_response.result.gameResult.crmItem);

			Evrera.WindowParam param = new Evrera.WindowParam();
            if (this.GameTypeSub == StageIngameType.Type_InfinityTime)    // 제한 시간이 없는 스테이지
            {
                param["clearTurn"] = BoardManager.instance.FailPairedCount;
            }
            else
            {
                param["clearTime"] = (m_timeLimit - (m_remainTimePerSec + m_extraTimePerSec));
            }
			param["response"] = _response;
			param.aniType = WindowAniType.THREAD_DROP;
			param.onClose = _paramCallback;
			WindowsManager.instance.show<ResultStageClearWindow>("ui/ui_resultClearWindow", param, false, true);
        }
        
		/// <summary>
		/// Cooperation saves reuse the game key as the match key and use match type 3.
		/// </summary>
		private void _reqGameSave (Api.STReqGameResult result)
		{
			result.matchKey = result.gamekey;
			result.matchTypeCode = 3;
            result.aborted = false;
			
			Http http = new Http ();
			http.addParam (result);
			http.send ("game/save", "post", this._onLoadGameSave);
		}

		/// <summary>
		/// Only a SUCCESS reply opens the cooperation clear window. Any other reply shows nothing.
		/// </summary>
		private void _onLoadGameSave (Api.Response res)
		{
			if (res.msg == RESPONSE_MSG_SUCCESS)
			{
				this.m_puzzleUI.HideActiveIndicator ();
				
				WindowParam wParam = new WindowParam ();
				wParam ["clearTime"] = (this.m_timeLimit - (this.m_remainTimePerSec + this.m_extraTimePerSec));
				wParam ["response"] = res;
				wParam.aniType = WindowAniType.THREAD_DROP;
				wParam.onClose = this._paramCallback;
				WindowsManager.instance.show<ResultStageClearCoopWindow>("ui/ui_resultClearCooperationWindow", wParam, false, true);
			}
		}

		/// <summary>
		/// Shows the treasure window only when the save reply carries a random box.
		/// </summary>
		private void checkTreasureBox (Api.Response _resp)
		{
			if (_resp.result.gameResult.treasureRandomBox != null)
			{
				WindowParam _param = new WindowParam();
				_param["goods"] = _resp.result.gameResult.treasureRandomBox;
				WindowsManager.instance.show<UITreasureWindow> ("ui/ui_treasureWindow", _param, false, true);
			}
		}

		/// <summary>
		/// Shows the ranking prize popup only when the reply says this clear made the player top
		/// ranker.
		/// </summary>
		private void CheckBecomeTopRanker (Api.Response _response)
		{
			if (_response.result.gameResult.becameTopRanker)
			{
				WindowParam _param = new WindowParam ();
				_param["prize"] = _response.result.gameResult.topRankPrize;
				_param["title"] = Languages.instance.find ("REWARD_RANKING_LABEL");
				_param["body"] = Languages.instance.find ("REWARD_WORLDCELAR_LABEL");
				_param.aniType = WindowAniType.POP;
				WindowsManager.instance.show<UIPrize>("ui/ui_prize", _param, false, true);
			}
		}
		
		/// <summary>
		/// "nextstep" carries "null" or "retry", so the opinion window's close knows whether to
		/// open the stage-ready window.
		/// </summary>
		void ShowUserOpinionWindow (string next)
		{
			WindowParam param = new WindowParam();
			param["nextstep"] = next;
			param.aniType = WindowAniType.NONE;
			param.onClose = _onCloseOpinionWindow;
			WindowsManager.instance.show<UIUserOpinionSelect>("ui/ui_userOpinionSelect", param, false, true);
		}

		/// <summary>
		/// Opens the stage-ready window for a retry of the current stage, and sets the continue
		/// type from the game type. Cooperation types take the stage from the join token and mark
		/// the window as socket-based. Any other type, or a stage number of 0, shows the
		/// not-available notice.
		/// </summary>
		void SetStageReadyWindow ()
		{
			int _nRetryStageNum = 0;
			
			WindowParam _wParam = new WindowParam ();
			_wParam.aniType = WindowAniType.THREAD_DROP;
			_wParam ["retry"] = true;
			
			switch (ScenePuzzle.instance.GameType)
			{
                case GameType.Normal: _nRetryStageNum = SharedIngameData.instance.playmap.stageNum; Player.instance.isContinueType = Player.ContinuePlayType.NOMAL; break;
                case GameType.Boss: _nRetryStageNum = SharedIngameData.instance.bossStageInfo.stageNum; Player.instance.isContinueType = Player.ContinuePlayType.NOMAL; break;
                case GameType.CooperationNormal: _nRetryStageNum = SharedPVPJoinData.instance.joinToken.stageNum; Player.instance.isContinueType = Player.ContinuePlayType.COOERATION; _wParam ["isWebSocketClient"] = true; break;
                case GameType.CooperationBoss: _nRetryStageNum = SharedPVPJoinData.instance.joinToken.stageNum; Player.instance.isContinueType = Player.ContinuePlayType.COOERATION; _wParam ["isWebSocketClient"] = true; break;
                default: break;
            }
            
			if (0 < _nRetryStageNum)
			{
                if (this.GameType == GameType.CooperationNormal || this.GameType == GameType.CooperationBoss)
				{
					_wParam ["isWebSocketClient"] = true;
				}
				_wParam ["stage"] = _nRetryStageNum;
				_wParam ["pause"] = true;
				_wParam.onClose = this._onCloseStageReadyWindow;
				WindowsManager.instance.show<UIStageReady>("ui/ui_stageReady", _wParam, false, true);
			}
			else
			{
				WindowsManager.instance.beingDeveloped ();
			}
		}
		
		/// <summary>
		/// Entered when the ready countdown ends; Start then sets up the board listeners.
		/// </summary>
		void onAfterReadyGo ()
		{
			GameState _state = GameState.Empty;
            _state = GameState.Start;
			this.State = _state;
            
			m_puzzleUI.ShowMiddleUI ();
		}

		/// <summary>
		/// Handles an item button. Hammer, bomb and shuffle are ignored when only locked tiles
		/// remain. The first slot of that type with stock is charged, the use is tallied, the
		/// effect runs and paid uses are counted toward the lock.
		/// </summary>
		void onUseItem (IEvent _event)
		{
			if (_event is IngameItemEvent)
			{
				IngameItemEvent _item = _event as IngameItemEvent;
				
				if (_item.ItemType == ItemType.Bomb || _item.ItemType == ItemType.Hammer || _item.ItemType == ItemType.Shuffle)
				{
					if (SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCountExceptLocker() == 0)
					{
						return;
					}
				}
				
				int _idx = -1;
				foreach (var _value in m_equipItemInfoList)
				{
					// 아이템 Type 으로 아이템 인덱스를 체크한다.
					if (_value.Value.Type.Equals (_item.ItemType))
					{
                        //	보유량 확인 수정.
						if (0 < _value.Value.Count)
						{
						    _idx = _value.Key;
						    break;
						}
					}
				}
				
				int _itemValue = 0;
				
				if (0 <= _idx && m_equipItemInfoList.ContainsKey (_idx))
				{
					ItemInfo info = m_equipItemInfoList [_idx];
                    //	아이템 값 추가.
					_itemValue = ProductInspector.instance.findItemValue (info.ItemCode);
					
					if (CheckForFreeUsingItem(_item.ItemType) == 0) // 무료 이용기회 없을 시
					{
						//	보유량 차감.
						m_equipItemInfoList.Remove (_idx);
						info.Count -= _item.ItemCount;
						if (0 < info.Count)
						{
							m_equipItemInfoList.Add (_idx, info);
						}

						ItemInfo tmpUseItemInfo = new ItemInfo (info.ItemCode, info.Type, 0);
						for (int i = 0 ; i < m_usedItemCountList.Count ; ++i)
						{
							if (m_usedItemCountList[i].Type.Equals(info.Type))
							{
								tmpUseItemInfo = m_usedItemCountList[i];
								break;
							}
						}
						
						if(0 < tmpUseItemInfo.Count)
						{
							m_usedItemCountList.Remove (tmpUseItemInfo);
						}
						// Uses are tallied the same way as extension coupons: the entry is removed
						// when it has a count, increased by the used amount and appended again.
						tmpUseItemInfo.Count += _item.ItemCount;
                        MonoConsole.log("UseItem******");
						m_usedItemCountList.Add (tmpUseItemInfo);
						
						m_puzzleUI.SetItemCountByItemType(info.Type, info.Count);
					}
					
					switch (_item.ItemType)
					{
						case ItemType.Bomb :
							SingletonMonoDispatchObject<BoardManager>.Instance.Bomb (_itemValue);
							if (CheckForFreeUsingItem(_item.ItemType) == 0) // 무료 이용기회 없을 시
							{
								m_nUsedBombItem++;
								if (m_nUsedBombItem >= LIMIT_ITEM_USE)
								{
									m_puzzleUI.SetItemUseLock(_item.ItemType);
								}
							}
							break;
						case ItemType.Hint :
							SingletonMonoDispatchObject<BoardManager>.Instance.Hint (3f);
							if (CheckForFreeUsingItem(_item.ItemType) == 0) // 무료 이용기회 없을 시
							{
								m_nUsedHintItem++;
								if (m_nUsedHintItem >= LIMIT_ITEM_USE)
								{
									m_puzzleUI.SetItemUseLock(_item.ItemType);
								}
							}
							break;
						case ItemType.Shuffle :
							switch(this.GameType)
							{
							case GameType.CooperationNormal:
							case GameType.CooperationTeam:
								SocketPassage.instance.SendUseItem(_item.ItemType);
								SingletonMonoDispatchObject<BoardManager>.Instance.ShuffleForCoopPlay_EX();
								break;
							default:
								SingletonMonoDispatchObject<BoardManager>.Instance.Shuffle ();
								break;
							}
							if (CheckForFreeUsingItem(_item.ItemType) == 0) // 무료 이용기회 없을 시
							{
								m_nUsedShuffleItem++;
								if (m_nUsedShuffleItem >= LIMIT_ITEM_USE)
								{
									m_puzzleUI.SetItemUseLock(_item.ItemType);
								}
							}
							break;
						case ItemType.Hammer :
							SingletonMonoDispatchObject<BoardManager>.Instance.HammerByItem ();
							if (CheckForFreeUsingItem(_item.ItemType) == 0) // 무료 이용기회 없을 시
							{
								m_nUsedHammerItem++;
								if (m_nUsedHammerItem >= LIMIT_ITEM_USE)
								{
									m_puzzleUI.SetItemUseLock(_item.ItemType);
								}
							}
							break;
						// Freeze, blind and skill cancel are sent as skills with durations of 3, 5
						// and 0 seconds.
						case ItemType.Freeze:
							UsingItemSkill("SK100", 3.0f, false);
							break;
						case ItemType.Blind:
							UsingItemSkill("SK101", 5.0f, false);
							break;
						case ItemType.SkillCancel:
							UsingItemSkill("SK102", 0f, false);
							break;
						default :
							break;
					}
				}
			}
		}

		/// <summary>
		/// BoardManager finished building the first board; the loader hides and the tutorial step
		/// runs.
		/// </summary>
		private void onInitialIzeBoardManager(IEvent _event)
		{
			SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("initialize", this.onInitialIzeBoardManager);
			
			PreLoader.instance.hide ();

			State = GameState.Tutorial;
		}

		/// <summary>
		/// Normal and Boss enter Ready at once. Online modes show the waiting indicator and send
		/// ready; they reach Ready through onInitializeSocketPassage.
		/// </summary>
		void SetStateGameReady ()
		{
            switch (this.GameType)
			{
                case GameType.Normal:
                case GameType.Boss:
				{
					State = GameState.Ready;
					break;
				}
                case GameType.CooperationNormal:
                case GameType.CooperationBoss:
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
                case GameType.PvP:
                case GameType.Team:
                case GameType.Competition:
                case GameType.StageMatch:
				{
					WindowsManager.instance.NetworkSearching(true, Languages.instance.find("INGAME_USERWAIT_LOADING"));
					SocketPassage.instance.SendSetReady();
					break;
				}
			}
		}

		void onInitializeSocketPassage (IEvent _event)
		{
			SocketPassage.instance.RemoveEventListener ("initialize", this.onInitializeSocketPassage);
			State = GameState.Ready;
		}

		/// <summary>
		/// Runs after a board reset finishes. It clears the swap flag and re-enables input. Team
		/// cooperation then reports the stage complete and waits for "change", while other types go
		/// to Start.
		/// </summary>
		void onInitializeByResetBoardManager (IEvent _event)
		{
            Debug.Log("onInitializeByResetBoardManager =========================== : ");
            
			SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("initialize", this.onInitializeByResetBoardManager);
			
			m_isChangeBlocks = false;
			
			m_puzzleUI.Enable = true;
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (true);
			
			switch (this.GameType)
			{
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
				{
					// WaitPage처리 (아이템 받는 조건으로 되어있음.)
					SocketPassage.instance.AddEventListener ("change", this.onChangeNextStage);
					SocketPassage.instance.SendCompleteCurrentStageByCoop ();
					break;
				}
				default:
				{
					State = GameState.Start;
					break;
				}
			}
		}

		/// <summary>
		/// Runs once the failure hint is confirmed and sends the result.
		/// </summary>
		void onShowHintByFailed (IEvent _event)
		{
            Debug.Log ("fail hint finish");
			SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("confirm", this.onShowHintByFailed);
			requestResult ();
		}

		/// <summary>
		/// Pausing works only from Game. Pause stops board, boss and warning panel, and the pause
		/// window's close decides what comes next.
		/// </summary>
		void onPauseByUI (IEvent _event)
		{
			if (this.State.Equals (GameState.Game))
			{
				this.State = GameState.Pause;
				
				SoundManager.instance.pause (this.CurrentBGMCode);
				SoundManager.instance.pause ("se_CG10109");
				
				WindowParam _param = new WindowParam ();
				_param.onClose = this._onClosePauseWindow;
				_param.aniType = WindowAniType.THREAD_DROP;
				WindowsManager.instance.show<PauseWindow> ("ui/ui_pauseWindow", _param, false, true);
			}
		}
		/// <summary>
		/// An already-ended game just unpauses and resumes. A null model, missing closeType or
		/// "resume" resumes play. "restart" and "home" build an aborted save. "home" posts it,
		/// leaves the socket in online modes and changes scene; "restart" opens the stage-ready
		/// window for Normal and Boss, and otherwise only posts the save.
		/// </summary>
		void _onClosePauseWindow (BaseModel m)
		{
			if (State == GameState.Success || State == GameState.Failed || State == GameState.Exit)
			{
				SoundManager.instance.unpause (this.CurrentBGMCode);
				SoundManager.instance.unpause ("se_CG10109");
				onPauseResumeBoard ();
				return;
			}
			
			bool _isResume = false;
			
			if (m == null || m ["closeType"] == null || "resume" == m ["closeType"].ToString())
			{
				SoundManager.instance.unpause (this.CurrentBGMCode);
				SoundManager.instance.unpause ("se_CG10109");
				_isResume = true;
			}
			else
			{
				// SAVE
				List<Api.STGoodsList> list = this.GetUsedItemList ();
				Api.STReqGameResult useItemInfo = this.GetGameResultParam (false, list);
				switch (ScenePuzzle.instance.GameType) 
				{
                        case GameType.StageMatch:
						{
							useItemInfo.stageNum = SharedPVPJoinData.instance.pvpPlaymap[0].stageNum;
                        
							useItemInfo.matchTypeCode = 8;
							break;
						}
					case GameType.CooperationNormal:
					case GameType.CooperationBoss:
						{
							useItemInfo.matchKey = useItemInfo.gamekey;
							useItemInfo.matchTypeCode = 3;
							break;
						}
					default:
						{
							useItemInfo.matchTypeCode = 0;
							break;
						}
				}
                
				useItemInfo.aborted = true;
 
				if ("restart" == m ["closeType"].ToString ())
				{
					int stageNum = 0;

					switch (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType) 
					{
						case GameType.Normal: stageNum = SharedIngameData.instance.playmap.stageNum; break;
						case GameType.Boss: stageNum = SharedIngameData.instance.bossStageInfo.stageNum; break;
					}

					if (0 < stageNum)
					{
						WindowParam _param = new WindowParam ();
						_param ["stage"] = stageNum;
						_param ["retry"] = true;
						_param ["pause"] = true;	// coop 버튼에서의 준비 버튼 사용을 막으려면 pause
                        _param["resultParam"] = useItemInfo;
						_param.onClose = this._onCloseStageReadyWindow;
						_param.aniType = WindowAniType.THREAD_DROP;
						WindowsManager.instance.show<UIStageReady> ("ui/ui_stageReady", _param, true, true);
					}
					else
					{
						Http http = new Http ();
						http.addParam (useItemInfo);
						http.send ("game/save", "post", null);
					}
				}
				else if ("home" == m ["closeType"].ToString ())
				{
					// SAVE
					Http http = new Http ();
					http.addParam (useItemInfo);
					http.send ("game/save", "post", null);

					switch (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType) 
					{
						case GameType.Normal:
						case GameType.Boss:
							break;
						default:
							WebSocketClient.instance.sendLeave ();
							WebSocketClient.instance.hide ();
							break;
					}

					// 효과음이 남아있어서 강제 정리 처리.
					SoundManager.instance.stop ("se");

                    // Leaving from the battle world goes to the story world; otherwise the scene
                    // stored in the shared data is used.
                    if (SharedIngameData.instance.scene == SCENE.BATTLEWORLD)
                    {
                        SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
                    }
                    else
                    {
					SceneChanger.instance.change (SharedIngameData.instance.scene, true, false);
                    }
				}
				else
				{
					SoundManager.instance.unpause (this.CurrentBGMCode);
					SoundManager.instance.unpause ("se_CG10109");
					_isResume = true;
				}
			}
			
			if (_isResume)
			{
				onPauseResumeBoard ();
			}
		}

		/// <summary>
		/// From Pause, the board, boss and warning resume and the next "open" returns to Game. From
		/// Failed, the same happens without a state change. From Success, only the board resumes
		/// and "open" shows the finish indicator.
		/// </summary>
		void onPauseResumeBoard ()
		{
			if (false == this.State.Equals (GameState.Pause))
			{
				if (this.State.Equals (GameState.Failed))
				{
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener("open", this.onOpenTile);
					
					SingletonMonoDispatchObject<BoardManager>.Instance.Resume();
					SingletonMonoDispatchObject<BossStageManager>.Instance.Resume();
					m_warningPanel.Resume();
				}
				
				if (this.State.Equals (GameState.Success))
				{
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener("open", this.onOpenTileByFinish);
					
					SingletonMonoDispatchObject<BoardManager>.Instance.Resume();
				}
			}
			else
			{
				SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener("open", this.onOpenTile);
				
				SingletonMonoDispatchObject<BoardManager>.Instance.Resume();
				SingletonMonoDispatchObject<BossStageManager>.Instance.Resume();
				m_warningPanel.Resume();
			}
		}

		/// <summary>
		/// A 200 SUCCESS reply stores the new game key, treasure, freeze and experience data and
		/// reloads the puzzle scene. Any other message resumes play, and a non-200 code does
		/// nothing.
		/// </summary>
		void onResponseRestartGame (Api.Response _res)
		{
			if (_res.code == 200)
			{
				if (_res.msg == RESPONSE_MSG_SUCCESS)
				{
					SharedIngameData.instance.gameKey = _res.result.gameStartResult.gameKey;
					SharedIngameData.instance.m_bIsTreasureKey = _res.result.gameStartResult.treasureBoxKey;
					SharedIngameData.instance.timeFreezeSeconds = _res.result.gameStartResult.timeFreezeSeconds;
					SharedIngameData.instance.characterBlockExp = _res.result.gameStartResult.characterBlockExp;
				
					SoundManager.instance.stopByCode ("se_CG10109");
					SoundManager.instance.resumeBgm ();
                    
					SceneChanger.instance.change (SCENE.PUZZLE, true, false);
				}
				else
				{
					onPauseResumeBoard ();
				}
			}
		}

		/// <summary>
		/// One-shot handler: once the board reopens after a pause during Success, the finish
		/// indicator is shown.
		/// </summary>
		void onOpenTileByFinish (IEvent _event)
		{
			SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener("open", this.onOpenTileByFinish);
			
			processGameFinishIndicator ();
		}

		/// <summary>
		/// Team cooperation's next map is ready; the swap flag clears and Start registers listeners
		/// again.
		/// </summary>
		void onChangeNextStage (IEvent _event)
		{
			SocketPassage.instance.RemoveEventListener ("change", this.onChangeNextStage);
			
			m_puzzleUI.Enable = true;
			m_isChangeBlocks = false;
			State = GameState.Start;
        
			Debug.Log ("협동모드에서 맵넘어가기 완료 시점 ===================================");
		}

		/// <summary>
		/// Runs when the board reopens. On the first stage from Start it enters Game. Otherwise it
		/// enters Game unless the match has ended, and goes back to Pause if the pause window is
		/// still on top. The UI stays off during a hammer item, and the board stays off while a
		/// freeze hit lasts.
		/// </summary>
		void onOpenTile (IEvent _event)
		{
            GameState _state = this.State;

			if (GetCurrentStageIndex () == 0 && _state == GameState.Start)
			{
				if (false == this.State.Equals (GameState.Failed))
				{
					// 보스전 마지막 스테이지는 맞은 후에도 게임 종료 체크하지 않음.
					if (this.GameType == GameType.Boss || this.GameType == GameType.CooperationBoss) 
					{
						if (this.State.Equals (GameState.Failed) || this.State.Equals (GameState.Success))
						{
							return;
						}
					}

					this.State = GameState.Game;
				}
				
				if(SingletonMonoDispatchObject<BoardManager>.Instance.IsHammeringItem) 
				{
					m_puzzleUI.Enable = false;
				}
				else
				{
					m_puzzleUI.Enable = true;
				}
				SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (!m_isHittedSkill);
			}
			else
			{
				if (false == this.State.Equals (GameState.Failed))
				{
					if (false == this.State.Equals (GameState.Success))
					{
						// 보스전 마지막 스테이지는 맞은 후에도 게임 종료 체크하지 않음.
						if (this.GameType == GameType.Boss || this.GameType == GameType.CooperationBoss) 
						{
							if (this.State.Equals (GameState.Failed) || this.State.Equals (GameState.Success))
							{
								return;
							}
						}
						
						this.State = GameState.Game;
					}
				}

				if(SingletonMonoDispatchObject<BoardManager>.Instance.IsHammeringItem) 
				{
					m_puzzleUI.Enable = false;
				}
				else
				{
					m_puzzleUI.Enable = true;
				}
				SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (!m_isHittedSkill);
				
				if (WindowsManager.instance.current () != null && WindowsManager.instance.current ().GetType () == typeof (PauseWindow))
                {
                    Debug.Log ("##########******************* 다시 퍼즈 상태로 *****************###############33");
					this.State = GameState.Pause;
					
					SingletonMonoDispatchObject<BoardManager>.Instance.Pause ();
					SingletonMonoDispatchObject<BossStageManager>.Instance.Pause ();
					m_warningPanel.Pause ();
				}
			}
		}
        
		/// <summary>
		/// Reports cleared pairs to the server. Cooperation normal sends grids with stage 0, team
		/// cooperation sends them with the current stage index, and PvP-style modes send only the
		/// pair count.
		/// </summary>
		void onPairedTile (IEvent _event)
		{
			if (_event is GameEvent)
			{
				GameEvent _tempGameEvent = _event as GameEvent;
				switch (this.GameType)
				{
                    case GameType.CooperationNormal:
					{
						if(0 < _tempGameEvent.DicPairedTileInfo.Count)
						{
							SocketPassage.instance.SendRemoveGridList(_tempGameEvent.DicPairedTileInfo, 0, 0);
						}
						break;
                    }
                    case GameType.CooperationTeam:
                    case GameType.CooperationOneOnOne:
                    {
                        if(0 < _tempGameEvent.DicPairedTileInfo.Count)
                        {
                            SocketPassage.instance.SendRemoveGridList(_tempGameEvent.DicPairedTileInfo, ScenePuzzle.instance.GetCurrentStageIndex(), 0);
                        }
                        break;
                    }
                    case GameType.PvP:
                    case GameType.Team:
                    case GameType.Competition:
                    case GameType.StageMatch:
					{
						if(0 < _tempGameEvent.PairedGridList.Count)
						{
							SocketPassage.instance.SendRemovedBlockCount(_tempGameEvent.PairedGridList.Count);
						}
						break;
                    }
                    default:
                        break;
				}
			}
		}

		/// <summary>
		/// Disables the camera and item listener, stores the stage number for the story scene and
		/// changes scene. Stages above 10000 and below 14001 go to the quest world; the rest go to
		/// the story world.
		/// </summary>
		void onClosedExit ()
		{
			if (m_camera != null)
			{
				m_camera.enabled = false;
			}
			
			this.m_puzzleUI.RemoveEventListener ("item use", onUseItem);
			
			int _stageNum = -1;
			if (SharedIngameData.instance.playmap != null)
			{
				_stageNum = SharedIngameData.instance.playmap.stageNum;
			}
			else if (SharedIngameData.instance.bossStageInfo != null)
			{
				_stageNum = SharedIngameData.instance.bossStageInfo.stageNum;
			}
			SceneEventCut.stageNum = _stageNum;
            if (SharedIngameData.instance.playmap != null)
			{
                if ((SharedIngameData.instance.playmap.stageNum > 10000) && (SharedIngameData.instance.playmap.stageNum < 14001))	//	QuestWorld
                {
                    SceneChanger.instance.change (SCENE.QUESTWORLD, true, false);
				}
                else
                {
					if (m_isFirstClear == true && (_stageNum != 12 && GlobalUtils.hasEventCutResource(_stageNum) == true))
						SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
                    else
						SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
                }
            }
            else
            {
                if (m_isFirstClear == true && (_stageNum != 12 && GlobalUtils.hasEventCutResource(_stageNum) == true))
                    SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
               else
                    SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
            }
		}

		/// <summary>
		/// Runs when a board is cleared. If setNextBoard loaded another map, it is converted with
		/// that mode's pair count and the board is reset. Boss stops once the boss stage ended or
		/// State is Success. Cooperation modes take the second branch with their own block data.
		/// </summary>
		void onResetBoard (IEvent _event)
		{
            Debug.Log(" ============== ScenePuzzle : onResetBoard ==============: 만약 여러개의 맵이라면 맵 변경의 시작. ");
			bool _canChange = false;
			if (setNextBoard () == true)
			{
				PuzzleData _changedData = new PuzzleData (11, 13);
				
				switch (this.GameType)
				{
                case GameType.Normal:
						
						_changedData = PuzzleUtility.ConvertRowArrayToPuzzleData(m_puzzleRowData.Data , 0);
						_canChange = true;
					
					break;
				case GameType.PvP:
				case GameType.Team:
                case GameType.Competition:
                case GameType.StageMatch:
					
					_changedData = PuzzleUtility.ConvertRowArrayToPuzzleData(m_puzzleRowData.Data, SharedPVPJoinData.instance.pvpPlaymap[m_currentStageIndex].pairs);
					_canChange = true;
					
					break;
				case GameType.Boss:
                case GameType.CooperationBoss:
					if(false == BossStageManager.instance.BossStageEnd)
					{
						_changedData = PuzzleUtility.ConvertRowArrayToPuzzleData(m_puzzleRowData.Data, SharedIngameData.instance.bossStageInfo.stageInfos[0].pairs);
						_canChange = true;
					}
					break;
					
				default:
					
					break;
				}
				
                if (this.GameType == GameType.Boss && this.State == GameState.Success)
                {
                    Debug.Log ("게임은 이미 종료 되었습니다~~~~~~~ 리터터터턴");
                    return;
                }
                
                
				if (_canChange)
				{
					this.m_puzzleUI.Enable = false;
					
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("initialize", this.onInitializeByResetBoardManager);
					SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
					SingletonMonoDispatchObject<BoardManager>.Instance.ResetBoard (_changedData, true);
				}
			}
			else
			{
				PuzzleData _changedData = new PuzzleData (11, 13);
				
				switch (this.GameType)
				{
                    case GameType.CooperationNormal:
                        Debug.Log("여기 들어올리가 없는데.... 들어오면 안될거 같은데....");
						_canChange = true;
					break;
                    case GameType.CooperationTeam:
                        // The current index must still be inside the map list; otherwise no swap
                        // happens.
                        if(m_currentStageIndex < SharedPVPJoinData.instance.pvpPlaymap.Length)
						{
							int[,] _blocksArray = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[m_currentStageIndex].blocks);
							int[,] _convertBlocksArray = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[m_currentStageIndex].convertBlocks);
							_changedData = PuzzleUtility.ConvertArrayToPuzzleDataByCooperation(_blocksArray, _convertBlocksArray);
							_canChange = true;
						}
					break;
				}
				
				if (_canChange)
				{
					m_isChangeBlocks = true;
					
					this.m_puzzleUI.Enable = false;
					
					SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("initialize", this.onInitializeByResetBoardManager);
					SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
					SingletonMonoDispatchObject<BoardManager>.Instance.ResetBoard (_changedData, true);
				}
			}
		}
			
		public void ChangeGridGroupHiddenOnceToNormal (Grid grid)
		{
			m_puzzleRowData.ChangeGridGroupHiddenOnceToNormal(grid);
		}
		
		/// <summary>
		/// Handles socket updates. Each player's marker moves to removed over total; for example,
		/// 30 of 120 gives 0.25. The top remover becomes the leader, and a tie keeps the first one
		/// seen. Boss updates sum everyone's removals into damage.
		/// </summary>
		void onSocket (IEvent _event)
		{
			if (_event is SocketEvent)
			{
				SocketEvent _socket = _event as SocketEvent;
				switch (_socket.SocketType)
				{
				case SocketType.RECEIVE_REMOVE_BLOCKS_COUNT:
					int nMaxUserRemove = 0;
					foreach (KeyValuePair<int, int> item in _socket.RemovedBlockCountList)
					{
						m_puzzleUI.MovePlayerNormalizePosByIndex(item.Key, (float)item.Value / (float)m_totalBlockCount);
						if( item.Value > nMaxUserRemove)
						{
							nMaxUserRemove = item.Value;
							m_iPVPFirstSlot = item.Key;
						}
					}
					// Passes the blocks the leader still needs to clear to the warning check.
					checkPVPWarning(m_totalBlockCount-nMaxUserRemove);
					
					break;
				case SocketType.RECEIVE_REMOVE_BLOCKS_COUNT_BOSS:
					int nTotalRemoveBlocks = 0;
					foreach (KeyValuePair<int, int> item in _socket.RemovedBlockCountList)
					{
						nTotalRemoveBlocks += item.Value;
					}
                    
                    Debug.Log ("=========== 보스전 변경중~~~~~~~" + nTotalRemoveBlocks);
					m_puzzleUI.SetBossDamageOtherUser (nTotalRemoveBlocks);
					break;
				case SocketType.RECEIVE_REMAIN_USERS:
					m_puzzleUI.SetRemainUserCount (_socket.RemainUsers, m_totalUserCount);
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// The threshold is 30 percent of the total, truncated; for example, 120 gives 36. Once the
		/// leader needs fewer than that, a leader who is this user, or on this user's team in Team
		/// mode, clears the warning. Otherwise the warning and fast music start, and
		/// m_isSendWarning keeps the timer check from changing them.
		/// </summary>
		void checkPVPWarning(int _remainBlockCount)
		{
			bool isPVP = false;
			
			switch (ScenePuzzle.instance.GameType)
			{
				case GameType.CooperationTeam:
				case GameType.CooperationOneOnOne:
				case GameType.PvP:
				case GameType.Team:
                case GameType.StageMatch:
					isPVP = true;
					break;
				default:
					isPVP = false;
					break;
			}
			
			int nWarningBlockCount = (int)(ScenePuzzle.instance.GetTotalBlockCount () * 0.3f);
			
			if(this.GameType == GameType.PvP || this.GameType == GameType.StageMatch)
			{
				if(isPVP == true && _remainBlockCount < nWarningBlockCount)
				{
					if(m_iPVPFirstSlot == SocketPassage.instance.UserIndex)
					{
						m_isSendWarning = false;
						if(m_warningPanel.IsWarning)
						{
							HideWarning ();
							if (!State.Equals(GameState.Failed))
								playBGM();
						}
					}
					else
					{
						m_isSendWarning = true;
						if(m_warningPanel.IsWarning == false)
						{
							ShowWarning();
							if (!State.Equals(GameState.Failed))
								playBGM(true);
						}
					}
				}
			}
			else if(this.GameType == GameType.Team)
			{
				if(isPVP == true && _remainBlockCount < nWarningBlockCount)
				{
					if(SocketPassage.instance.isTeamPVPOrPVPSameTeamByMessageUserIndex(m_iPVPFirstSlot))
					{
						m_isSendWarning = false;
						if(m_warningPanel.IsWarning)
						{
							HideWarning ();
							if (!State.Equals(GameState.Failed))
								playBGM();
						}
					}
					else
					{
						m_isSendWarning = true;
						if(m_warningPanel.IsWarning == false)
						{
							ShowWarning();
							if (!State.Equals(GameState.Failed))
								playBGM(true);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Places the player's marker at the finish, the normalized position 1.
		/// </summary>
		public void SetForcedLastCharacterMove(int nIndex)
		{
			m_puzzleUI.MovePlayerNormalizePosByIndex (nIndex, 1f);
		}
        
		public void SocketSetSendPlayerSkillItemByIndex (int _index, List<int> _nRecindex, string nSkillCode)
		{
			m_puzzleUI.SetSendPlayerSkillItemByIndex (_index, _nRecindex, nSkillCode);
		}

		public void SocketSetReceivePlayerSkillItemByIndex (int _index, int _nSendindex, string nSkillCode)
		{
			m_puzzleUI.SetReceivePlayerSkillItemByIndex (_index,nSkillCode);
		}

		/// <summary>
		/// The cooperation socket is gone. The board stops, and closing the notice ends the game
		/// through onFinishGameOnSocket.
		/// </summary>
		void onDestroySocketPassage (IEvent _event)
		{
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
			
			WindowParam param = new WindowParam ();
			param ["msg"] = Languages.instance.find ("INVALID_COOPERATION");
			param.onClose = this.onCloseDialog;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.dialogue<DialogueBaseWindow> (AssetBundleName.windows+"/dialogueBaseWindow", param, true);
		}

		void onCloseDialog (BaseModel _model)
		{
			onFinishGameOnSocket (null);
		}

		/// <summary>
		/// Cooperation normal board finished; sends the progress end with the tiles left.
		/// </summary>
		void onFinishGame (IEvent _event)
		{
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(false);
			
			Debug.Log ("이벤트 종료 일반스테이지 함께하기 일경우 : 끝내기 보낸다...");
			SocketPassage.instance.SendSetProgressCheckEnd (SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount());
		}
        
		/// <summary>
		/// Stops socket and board listeners, each removed only if present, and disables input. In
		/// cooperation matches it stops NPC removal. Competition has no close event from the socket
		/// here, so it calls the close handling itself.
		/// </summary>
		void onFinishGameOnSocket (IEvent _event)
		{
			Debug.Log ("####################### onFinishGameOnSocket ######################## ");
			if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard))
			{
				SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onResetBoard);
			}

			if (SocketPassage.instance.HasEventListener ("socket", this.onSocket))
			{
				SocketPassage.instance.RemoveEventListener ("socket", this.onSocket);
			}

			if (SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
			{
				SocketPassage.instance.RemoveEventListener ("finish", this.onFinishGameOnSocket);
			}
			
			if (SocketPassage.instance.HasEventListener ("destroy", this.onDestroySocketPassage))
			{
				SocketPassage.instance.RemoveEventListener ("destroy", this.onDestroySocketPassage);
			}
			if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onFinishGame))
			{
				SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onFinishGame);
			}
			
			
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
			
			m_puzzleUI.Enable = false;

			// NPC 피니쉬 처리 
			if(this.GameType == GameType.CooperationNormal || 
			   this.GameType == GameType.CooperationTeam ||
               this.GameType == GameType.CooperationOneOnOne)
			{
				for(int i=0; i<SharedPVPJoinData.instance.MatchState.players.Length; ++i)
				{
					MPVPPlayer temp = SharedPVPJoinData.instance.MatchState.players[i];
					
					if(true == temp.npc)
					{
						CoopNPCManager.instance.EndNPCBlockRemove();
						break;
					}
				}
			}

			if (this.GameType.Equals(GameType.Competition))
			{
				Debug.Log(">>>>> Competition Finish");
				onEndBySocketPassage(new BaseEvent("close", this));
			}
		}
		
		/// <summary>
		/// Only events raised by SocketPassage remove this listener; the one made in
		/// onFinishGameOnSocket does not. "close" decides Success or Failed: cooperation boss by
		/// boss HP 0 or a clear result, cooperation normal by no tiles left or a clear result, and
		/// other modes by no tiles left. "loading" asks the server for a rematch key.
		/// </summary>
		void onEndBySocketPassage (IEvent _event)
		{
			if (_event != null && _event.GetTarget() is SocketPassage)
			{
				SocketPassage.instance.RemoveEventListener (_event.GetEventType (), onEndBySocketPassage);
			}
			
			switch (_event.GetEventType())
			{
				case "close":
					switch (this.GameType)
					{
                        case GameType.CooperationBoss:
						{
							MonoConsole.highlight(_socketCoopResult);
							int nBossHP = BossStageManager.instance.RemainBossHP;
							if(nBossHP.Equals(0) || _socketCoopResult == SocketCoopResult.res_Clear)
							{
								State = GameState.Success;
								Debug.Log("State Coop Boss: Success");
							}
							else
							{
								State = GameState.Failed;
								Debug.Log("State Coop Boss: Failed" + BossStageManager.instance.RemainBossHP);
							}
							m_puzzleUI.SetGameEndBoss();
							break;
						}
                        case GameType.CooperationNormal:
						{
							int nRemainBlocks = SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount ();
							if (nRemainBlocks.Equals (0) || _socketCoopResult == SocketCoopResult.res_Clear)
							{
								State = GameState.Success;
								Debug.Log ("State : Success");
							}
							else
							{
								State = GameState.Failed;
								Debug.Log ("State : Failde" + SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount ());
							}
							break;
						}
						default:
						{
							// 대회 결과 UI가 Indicator 띄우면서 처리
							if (this.GameType.Equals(GameType.Competition))
							{
								Debug.Log(">>>>> Competition Finish and Show UI");
							}
							
							int nRemainBlocks = SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount ();
							if (nRemainBlocks.Equals (0))
							{
								State = GameState.Success;
								Debug.Log ("State : Success");
							}
							else
							{
								State = GameState.Failed;
								Debug.Log ("State : Failde" + SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount ());
							}
							break;
						}
					}
					break;
				case "loading":
				{
					// rematch 기획 변경으로 인한 수정.
					// match key 유지가 아닌, 서버에서 새롭게 기존 match key 삭제 및 새로운 match key 제공으로 인한 변경 처리.
					Api.STPvpMatchKey _stMatchKey = new Api.STPvpMatchKey();
					_stMatchKey.matchKey = SharedPVPJoinData.instance.joinToken.matchKey;

					Http http = new Http();
					http.addParam(_stMatchKey);
					http.send ("match/rematch", "get", this.onResponsePVPRematch);
				}
				break;
			}
		}

		/// <summary>
		/// Copies the new join token and marks the match as continued. A team cooperation host
		/// converts the stage list into board data and asks the server to initialize it. Others go
		/// straight to the battle lobby.
		/// </summary>
		void onResponsePVPRematch(Api.Response _res)
		{
			SharedPVPJoinData.instance.joinToken.matchKey = _res.result.matchJoinToken.matchKey;
			SharedPVPJoinData.instance.joinToken.uri = _res.result.matchJoinToken.uri;
			SharedPVPJoinData.instance.joinToken.token = _res.result.matchJoinToken.token;
			SharedPVPJoinData.instance.joinToken.key = _res.result.matchJoinToken.key;
			SharedPVPJoinData.instance.joinToken.host = _res.result.matchJoinToken.host;
			SharedPVPJoinData.instance.isContinue = true;
			
			// 방장이면 스테이지 초기화 요청. 방장이면 response에 스테이지 정보가 있어야함.
			if ((ScenePuzzle.instance.GameType.Equals (GameType.CooperationTeam) || ScenePuzzle.instance.GameType.Equals (GameType.CooperationOneOnOne))
				&& SharedPVPJoinData.instance.joinToken.host == true)
			{
				// 스테이지 정보가 있음.
				if(null != _res.result.stageInfos )
				{
					List<Api.STPlayMap> stageInfoList = _res.result.stageInfos;
					Api.STPlayMap[] pvpInitStage = new Api.STPlayMap[stageInfoList.Count];
					SharedPVPJoinData.instance.pvpPlaymap = new Api.STPlayMap[stageInfoList.Count];
					
					for(int i=0; i<stageInfoList.Count; ++i)
					{
						Api.STPlayMap temp = stageInfoList[i];
						// 3. 보드판 주사위 및 데이타 구조 설정.
						temp.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(temp.blocks, temp.pairs);
						
						pvpInitStage[i] = temp;
						SharedPVPJoinData.instance.pvpPlaymap[i] = temp;
					}
				
					APIDelegator.RequestMatchStageInit(SharedPVPJoinData.instance.joinToken.matchKey, pvpInitStage,_onResponseCoopInitStage);
				}
				else
				{
					_netError();
				}
			}
			else
			{
				changeSceneToLobbyPVP();
			}
		}
		
		/// <summary>
		/// Goes to the lobby only on a 200 SUCCESS reply; anything else shows the network error.
		/// </summary>
		void _onResponseCoopInitStage(Api.Response res)
		{
			if (res.code == 200 &&
				res.msg == RESPONSE_MSG_SUCCESS)
			{
				changeSceneToLobbyPVP();
			}
			else
			{
				_netError();
			}
		}

		/// <summary>
		/// Marks the next scene as the battle world in cooperation mode before the scene changes.
		/// </summary>
		void changeSceneToLobbyPVP()
		{
			SharedIngameData.instance.scene = SCENE.BATTLEWORLD;
			SharedIngameData.instance.gameType = COOPCHECK.COOP;
			SceneChanger.instance.change (SCENE.BATTLEWORLD, true, false);
		}
		
		/// <summary>
		/// Board finished. Input stops in every mode, but cooperation boss waits for the socket
		/// close to decide the outcome, while other modes succeed here.
		/// </summary>
		void onSuccessGame (IEvent _event)
		{
			SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
			m_puzzleUI.Enable = false;
            if (this.GameType.Equals(GameType.CooperationBoss))
            {
            }
            else
            {
				State = GameState.Success;

				if (this.GameType.Equals(GameType.Boss))
				{
					Debug.Log ("보스전 onSuccessGame");
					m_puzzleUI.SetGameEndBoss();
				}
			}
		}

		/// <summary>
		/// A SUCCESS reply shows the competition result with elapsed seconds; anything else moves
		/// to NetworkError.
		/// </summary>
		void onResponseCompetitionResultData(Api.Response _response)
		{
			if(_response.msg.Equals(RESPONSE_MSG_SUCCESS))
			{
                Debug.Log (_response.result.bingoResult.ToString ());
				WindowParam param = new WindowParam();
				param["competitionResult"] = _response.result.bingoResult;
				param["resultTime"] = m_timeLimit - m_remainTimePerSec;
				param.onClose = onCloseCompetitionResultWindow;
				StartCoroutine(showResultWindow(State.Equals(GameState.Success),param));
			}
			else
			{
				State = GameState.NetworkError;
			}
		}

		/// <summary>
		/// Reads "WindowsClose" from a result window. A missing value exits. "retry" opens the
		/// stage-ready window, and the opinion values open the opinion window with its next step. A
		/// null model does nothing.
		/// </summary>
		void _paramCallback (BaseModel m)
		{
			if (m != null)
			{
				if (m ["WindowsClose"] == null)
				{
					State = GameState.Exit;
				}
				else if (m ["WindowsClose"].ToString () == "retry")
				{
					int _nRetryStageNum = 0;
					if (GameType == GameType.Normal)
					{
						_nRetryStageNum = SharedIngameData.instance.playmap.stageNum;
					}
					if (GameType == GameType.Boss)
					{
						_nRetryStageNum = SharedIngameData.instance.bossStageInfo.stageNum;
					}
					
					SetStageReadyWindow ();
				}
				else if (m ["WindowsClose"].ToString () == "opinionTonull")
				{
					ShowUserOpinionWindow ("null");
				}
				else if (m ["WindowsClose"].ToString () == "opinionToretry")
				{
					ShowUserOpinionWindow ("retry");
				}
			}
		}

		/// <summary>
		/// Closing the opinion window without a value exits; any value opens the stage-ready
		/// window.
		/// </summary>
		void _onCloseOpinionWindow (BaseModel m)
		{
			if (m != null)
			{
				if (m ["WindowsClose"] == null)
				{
					State = GameState.Exit;
				}
				else
				{
					SetStageReadyWindow ();
				}
			}
		}

		/// <summary>
		/// Leaves and hides the socket client, then exits only if the puzzle scene is still
		/// current.
		/// </summary>
		void _onCloseStageReadyWindow (BaseModel m)
		{
			WebSocketClient.instance.sendLeave ();
			WebSocketClient.instance.hide ();
			
			if (SceneChanger.currentSceneName == SCENE.PUZZLE.ToString ())
			{
				State = GameState.Exit;
			}
		}

		void onCloseCompetitionResultWindow(BaseModel m)
		{
			if (SceneChanger.currentSceneName == SCENE.PUZZLE.ToString ())
			{
				State = GameState.Exit;
			}
		}

		void onNetErrorClose (BaseModel m)
		{
			SceneChanger.instance.change (SCENE.LOGIN, true, false);
		}

		/// <summary>
		/// Hides the searching indicator and shows a network error whose close returns to login.
		/// </summary>
		void _netError ()
		{
			WindowsManager.instance.NetworkSearching(false, string.Empty);
			
			WindowParam _param = new WindowParam ();
			_param ["msg"] = Languages.instance.find ("NETWORK_ERROR");
			_param.onClose = this.onNetErrorClose;
			_param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgDialog (_param);
			Debug.LogWarning ("Network is Unstable!! : NETWORK_ERROR");
		}
		#region GameSkill
		// 인게임 상시적 스킬에 대한 감지 여부
		public Api.STSkillInfo IsPassiveSkill(IngameSkillType skillType)
		{
			string skillCode = string.Empty;

			switch(skillType)
			{
				case IngameSkillType.Ingame_Skill_HintCoolTime: skillCode = "SK019"; break;
				case IngameSkillType.Ingame_Skill_ShuffleCoolTime: skillCode = "SK020"; break;
				case IngameSkillType.Ingame_Skill_HammerCoolTime: skillCode = "SK021"; break;
				case IngameSkillType.Ingame_Skill_BombCoolTime: skillCode = "SK022"; break;
				case IngameSkillType.Ingame_Skill_FreezeCoolTime: skillCode = "SK023"; break;
				case IngameSkillType.Ingame_Skill_BlindCoolTime: skillCode = "SK024"; break;
				case IngameSkillType.Ingame_Skill_DefenceCoolTime: skillCode = "SK025"; break;
				case IngameSkillType.Ingame_Skill_Broken_Hint: skillCode = "SK029"; break;
				case IngameSkillType.Ingame_Skill_Broken_Hammer: skillCode = "SK030"; break;
				case IngameSkillType.Ingame_Skill_Broken_Bomb: skillCode = "SK031"; break;
				case IngameSkillType.Ingame_Skill_Combo_Freeze: skillCode = "SK100"; break;
				case IngameSkillType.Ingame_Skill_Combo_Blind: skillCode = "SK101"; break;
			}

			if (skillCode != string.Empty)
			{
				Api.STUserCharacter character = Player.instance.GetActiveCharacter();
                if (character == null)
                {
                    return null;
                }
				Api.STSkillInfo skillInfo = CharacterInspector.instance.findSkillInfo(character.character);
				
				if (skillInfo.skill == skillCode)
				{
					skillInfo.levelFactor = Player.instance.GetCharacterSkillFactor(character.character.ToString());
				 	return skillInfo;
				}
			}
			return null;
		}

        public bool IsPassiveSkillActiveByProbability(IngameSkillType skillType)
        {
            // Types before the combo exchange entry in enum order always return false. Otherwise
            // the chance is levelFactor out of 100. For example, 30 succeeds on rolls 0 to 29, 100
            // or more always succeeds, and 0 or less never does.
            if(skillType < IngameSkillType.Ingame_Skill_Combo_ExchangeCoolTime)
                return false;

            Api.STSkillInfo skillInfo = IsPassiveSkill(skillType);
            if (skillInfo != null)
            {
                int iProb = (int)skillInfo.levelFactor;
                int iRand = Random.Range(0, SKILL_GAUGE_MAX_VALUE);

                if (iProb > iRand)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The skill's base value, e.g. the seconds of an auto hint or of a freeze sent to the
        /// others. 0 when the active character does not have the skill.
        /// </summary>
        public float GetSkillValueInIngame(IngameSkillType skillType)
        {
            Api.STSkillInfo skillInfo = IsPassiveSkill(skillType);
            if (skillInfo != null)
            {
                return skillInfo.baseFactor;
            }
            return 0f;
        }

        /// <summary>
        /// Shakes board and UI for 0.1 seconds. When the board shake ends, both tweens are killed
        /// and both positions reset to zero.
        /// </summary>
        public void BossAttackShake()
        {
            Tween _tempShakeBoardTween = BoardManager.instance.transform.DOShakePosition (0.1f, new Vector3 (7f, 7f, 0), 7, 90f, false);
            Tween _tempShakePuzzleUITween = m_puzzleUI.transform.DOShakePosition (0.1f, new Vector3 (7f, 7f, 0), 7, 90f, false);
            
            _tempShakeBoardTween.OnComplete(onCompleteShake);
        }

        private void onCompleteShake()
        {
            BoardManager.instance.transform.DOKill(false);
            m_puzzleUI.transform.DOKill(false);
            
            BoardManager.instance.transform.localPosition = Vector3.zero;
            m_puzzleUI.transform.localPosition = Vector3.zero;
        }

        public int CheckForFreeUsingItem(ItemType Type)
        {
            int iTodayClear = 0;
			if (this.GameType == GameType.Normal)
			{
				iTodayClear = SharedIngameData.instance.playmap.stageNum;
			}
			if (this.GameType == GameType.Boss)
			{
				iTodayClear = SharedIngameData.instance.bossStageInfo.stageNum;
			}

            return 0;
		}
		
		#endregion
		#region Property

		/// <summary>
		/// The setter does nothing when the value is unchanged, so setting the current state never
		/// reruns its actions. Otherwise it stores the new state first and then runs its entry
		/// actions, some of which set State again.
		/// </summary>
		public GameState State
		{
			get { return m_state; }
			set
			{
				MonoConsole.highlight ("!!!!!!!!!!!!!!!", m_state, value);
				if (m_state != value)
				{
					GameState prev_state = m_state;

					m_state = value;

					MonoConsole.highlight (" ######## GameState : ========= : " + m_state);
					switch (m_state)
					{
						case GameState.Initialize :
						{
							processStateByInitialize ();
							setPuzzleUiTime();
							break;
						}
						case GameState.Ready :
                            // Freeze seconds come from ingame data for Normal and Boss and from
                            // the PvP data in cooperation. Other types keep their previous value.
                            if(ScenePuzzle.instance.GameType == GameType.Boss || ScenePuzzle.instance.GameType == GameType.Normal)
                            {
                                m_fTimeFreeze = SharedIngameData.instance.timeFreezeSeconds;
                                m_remainTimePerSecFreeze = m_fTimeFreeze;
                            }
                            else if (ScenePuzzle.instance.GameType == GameType.CooperationBoss || ScenePuzzle.instance.GameType == GameType.CooperationNormal)
                            {        // 협동일때는 패치 되지 않았기 때문에 variation의 값을 바로 체크
                                m_fTimeFreeze = SharedPVPJoinData.instance.timeFreezeSeconds;
                                m_remainTimePerSecFreeze = m_fTimeFreeze;
                            }

							m_fTimePlus = m_fEquipAddTimeValue;
							WindowsManager.instance.NetworkSearching(false, string.Empty);
							StartCoroutine (this.readyToGame ());
							break;
						
						case GameState.Tutorial :
						{
							if (TutorialStep.NONE != m_eTutorialStep)
							{
								bool bSimpleTutorial = TutorialManager.instance.isSimpleTutorial(m_eTutorialStep);
								// When a tutorial runs, the state stays Tutorial; _onCloseTutorial
								// later moves on to MissionExplain.
								if (TutorialManager.instance.tryTutorial(m_eTutorialStep, _onCloseTutorial, bSimpleTutorial))
								{
									return;
								}
							}
							State = GameState.MissionExplain;
							break;
						}
						
						case GameState.MissionExplain :
						{
							// 2015.08.29 플레이 장비 연출이 2개 연속으로 나오는 이슈로 확인하니, 미션 스탬프에서 터치를해도 연출이 진행됨에따라 일단 막음.
							m_puzzleUI.FadeInStartDimned();
							// Only the stage and boss modes and their cooperation forms show the
							// mission window; other modes go straight to the ready step.
							if (ScenePuzzle.instance.GameType == GameType.CooperationBoss || ScenePuzzle.instance.GameType == GameType.CooperationNormal ||ScenePuzzle.instance.GameType == GameType.Boss || ScenePuzzle.instance.GameType == GameType.Normal)
							{
								StartCoroutine(MissionExplainToGame());
							}
							else
							{
								GoToEquipedItemState();
							}
							break;
						}
						
						case GameState.EquipedItem :
							break;
						
						case GameState.Start :

							m_puzzleUI.FadeOutStartDimned();
							
							processStateByStart ();
							
							// On the first stage only, the cooperation NPC starts removing blocks
							// and the boss UI starts.
							if (m_currentStageIndex == 0)
							{
								if(this.GameType == GameType.CooperationNormal || 
								   this.GameType == GameType.CooperationTeam ||
                                   this.GameType == GameType.CooperationOneOnOne)
								{
									for(int i=0; i<SharedPVPJoinData.instance.MatchState.players.Length; ++i)
									{
										MPVPPlayer temp = SharedPVPJoinData.instance.MatchState.players[i];
										
										if(true == temp.npc)
										{
											CoopNPCManager.instance.StartNPCBlockRemove();
											break;
										}
									}
								}


								if (this.GameType == GameType.CooperationBoss || this.GameType == GameType.Boss)
								{
									m_puzzleUI.SetGameStartBoss();
								}
							}
							
							if (ScenePuzzle.instance.GameType == GameType.CooperationBoss || ScenePuzzle.instance.GameType == GameType.CooperationNormal ||ScenePuzzle.instance.GameType == GameType.Boss || ScenePuzzle.instance.GameType == GameType.Normal)
							{
                                if (SharedIngameData.instance.playmap != null && SharedIngameData.instance.playmap.beginner == true)    // 초보 이용자
                                {
                                    BoardManager.instance.UnbrokenHinFlag = true;
                                }
                                
								BoardManager.instance.PlayBoardEdgeAni ();
								
								// Start effects play only when Start is not a return from Pause
								// and the stage index is 0 or less.
								if (prev_state != GameState.Pause)
								{
									if (m_currentStageIndex <= 0)
									{
										ShowEffectStart ();
									}
								}
							}
							break;
						
						case GameState.Game :
							break;
						
						case GameState.ReturnGameNotice :
							StartCoroutine(ReturnToGameNotice());
							break;
						

						case GameState.Pause :
							BoardManager.instance.Pause ();
							BossStageManager.instance.Pause ();
							m_warningPanel.Pause ();
							break;
						
						case GameState.Success :
							SoundManager.instance.stopByCode ("se_CG10109");
							StartCoroutine (this.result ());
							if (ScenePuzzle.instance.GameType == GameType.CooperationBoss || ScenePuzzle.instance.GameType == GameType.CooperationNormal ||ScenePuzzle.instance.GameType == GameType.Boss || ScenePuzzle.instance.GameType == GameType.Normal)
							{
								BoardManager.instance.UnbrokenHinFlag = false;
							}
							break;
						
						case GameState.Failed :
							SoundManager.instance.stopByCode ("se_CG10109");
							StartCoroutine (this.result ());
							
							if (ScenePuzzle.instance.GameType == GameType.CooperationBoss || ScenePuzzle.instance.GameType == GameType.CooperationNormal ||ScenePuzzle.instance.GameType == GameType.Boss || ScenePuzzle.instance.GameType == GameType.Normal)
							{
								BoardManager.instance.UnbrokenHinFlag = false;
							}
							break;
						
						// Disables input and leaves the scene through onClosedExit.
						case GameState.Exit :
							m_puzzleUI.Enable = false;
                            // 2015.08.29 이슈 수정 - 결과창 뜨고 뒤로가기 한번 추가 같이 끝난다.
							onClosedExit ();
							m_puzzleUI.HideMiddleUI ();
							break;
						
						// Stops all input before the network error dialog, whose close returns to
						// login.
						case GameState.NetworkError :
							m_puzzleUI.Enable = false;
							SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable (false);
							
							_netError ();
							break;
						
						default :
							break;
					}
				}
			}
		}

		/// <summary>
		/// 현재 게임 타입
		/// 일반 Normal
		/// 협동 COOPERATION
		/// 대전 PVP
		/// 보스전 BOSS
		/// </summary>
		public GameType GameType
		{
			get { return m_gameType; }
			set
			{
				if (m_gameType.Equals (value) == false)
				{
					m_gameType = value;
				}
			}
		}

        public StageIngameType GameTypeSub
        {
            get { return m_gameTypeSub; }
            set
            {
                if (m_gameTypeSub.Equals(value) == false)
                {
                    m_gameTypeSub = value;
                }
            }
        }

		public float ResolutionRatio
		{
			get {return m_resolutionRatio;}
			private set {}
		}
        
		/**
		 * 협동 완성된 보드에 옆에 있던 다른 블록의 보드판 전환에 대한  예외처리.
		 */
		public bool IsChangeBlocks
		{
			// Outside cooperation modes this is always false, whatever the field holds.
			get
			{
				bool result = false;
				if (this.GameType.Equals (GameType.CooperationBoss) ||
				    this.GameType.Equals (GameType.CooperationNormal) ||
                    this.GameType.Equals (GameType.CooperationTeam) ||
                    this.GameType.Equals (GameType.CooperationOneOnOne))
				{
					result = m_isChangeBlocks;
				}
				return result;
			}
		}
		#endregion
		
		#region GET, SET function

		public int GetTotalBlockCount ()
		{
			return m_totalBlockCount;
		}

		public float GetTimeLimitPerSec ()
		{
			return m_timeLimit;
		}
		
		public float GetRemainTimePerSec ()
		{
			return m_remainTimePerSec;
		}

		/// <summary>
		/// The board is asked only in Start, Game, Pause or Failed; any other state reports 0.
		/// </summary>
		public int GetRemainTilesCount ()
		{
			// BoardManager 에 있는 함수 호출로 반환해 오기.
			int remainCount = 0;
			if (this.State.Equals (GameState.Start) || this.State.Equals (GameState.Game) || this.State.Equals (GameState.Pause) || this.State.Equals (GameState.Failed))
			{
				remainCount = SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount ();
			}
			return remainCount;
		}

		/// <summary>
		/// Counted only in Game or Failed; otherwise 0.
		/// </summary>
		public int GetPairedTilesCount ()
		{
			int iPaired = 0;
			if (this.State.Equals (GameState.Game) || this.State.Equals (GameState.Failed))
			{
				// BoardManager 에 있는 함수 호출로 반환해 오기.
				iPaired = SingletonMonoDispatchObject<BoardManager>.Instance.GetPairedTilesCount ();
			}
			return iPaired;
		}

		public int GetCurrentStageIndex ()
		{
			return m_currentStageIndex;
		}

		/// <summary>
		/// Lets the cooperation socket logic set the stage index from the server.
		/// </summary>
		public void SetCurrentStageIndexByCoop (short nCurrentStage)
		{
			m_currentStageIndex = nCurrentStage;
		}

		/// <summary>
		/// Guarded by IsWarning, so calls made every frame while time is low start the panel once.
		/// </summary>
		public void ShowWarning ()
		{
			if (m_warningPanel.IsWarning.Equals (false))
			{
				m_warningPanel.IsWarning = true;
				m_warningPanel.Show (1f);
				m_warningPanel.ShowWarningCharacter ();
			}
		}

		public void HideWarning ()
		{
			m_warningPanel.Stop ();
		}

	    /// <summary>
	    /// Adds a highlight effect beside each character tile and each golden key tile, offset by
	    /// -7.5 and 9.5 from the tile within the same parent. Then the equipment effects start.
	    /// </summary>
	    private void ShowEffectStart()
	    {
			List<TileObject> tempList = BoardManager.instance.GetTileObjectCharacterBlockInUsedTileObjList ();
			List<TileObject> tempList2 = BoardManager.instance.GetTileObjectGoldenKeyBlockInUsedTileObjList ();

            for (int i = 0; i < tempList.Count; ++i)
            {
                TileObject temp = tempList[i];
                GameObject effectPre = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/specialBlockEffect"));
                effectPre.transform.parent = temp.transform.parent;
                effectPre.transform.localScale = Vector3.one;

                const float x = 75f / 10.0f;
				const float y = 95f / 10.0f;
				effectPre.transform.localPosition = temp.transform.localPosition + new Vector3(-x, y, 0);
                effectPre.gameObject.SetActive(true);
            }

			for (int i = 0; i<tempList2.Count; i++)
			{
				TileObject temp = tempList2[i];
				GameObject effectPre = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/specialBlockEffect"));
				effectPre.transform.parent = temp.transform.parent;
				effectPre.transform.localScale = Vector3.one;

				const float x = 75f / 10.0f;
				const float y = 95f / 10.0f;
				effectPre.transform.localPosition = temp.transform.localPosition + new Vector3(-x, y, 0);
				effectPre.gameObject.SetActive(true);
			}

            StartCoroutine(EffectRoutine());
	    }

		/// <summary>
		/// Plays one fly-in effect per equipped item, 0.3 seconds apart. Cooperation uses the
		/// shared equipped and buff lists, while Normal and Boss use m_listEquipedItemList. The
		/// time-plus item is left out because DoPlayTimePlus shows its own effect.
		/// </summary>
		IEnumerator EffectRoutine()
		{
			// 장비를 사용한 내장비일 경우, 보유 중인 장비 연출
			if ((this.GameType == GameType.CooperationBoss || this.GameType == GameType.CooperationNormal ) && 
                (SharedPVPJoinData.instance.equipedItem != null || SharedPVPJoinData.instance.buffItem != null))
			{
				int nCount = 0;
				if (SharedPVPJoinData.instance.equipedItem != null)
				{
					for (int i = 0 ; i < SharedPVPJoinData.instance.equipedItem.Length ; ++ i)
					{
						// 타임플러스는 따로 연출
						if (SharedPVPJoinData.instance.equipedItem[i].goodsType != "IT1004")
						{
							MakeEquipedItemEffect(SharedPVPJoinData.instance.equipedItem[i].goodsType, nCount);
							nCount ++;
							
							yield return new WaitForSeconds(0.3f);
						}
					}
				}
				
				if (SharedPVPJoinData.instance.buffItem != null)
				{
					for (int i = 0 ; i < SharedPVPJoinData.instance.buffItem.Length ; ++ i)
					{
						// 타임플러스는 따로 연출
						if (SharedPVPJoinData.instance.buffItem [i].goodsType != "IT1004")
						{
							MakeEquipedItemEffect (SharedPVPJoinData.instance.buffItem [i].goodsType, nCount);
							nCount ++;
							
							yield return new WaitForSeconds (0.3f);
						}
					}
				}
			}
			else if (this.GameType == GameType.Boss || this.GameType == GameType.Normal)
			{
				int nCount = 0;
				if (null != m_listEquipedItemList)
				{
					for (int i = 0 ; i < m_listEquipedItemList.Count ; ++ i)
					{
						// 타임플러스는 따로 연출
						if (m_listEquipedItemList[i].goodsType != "IT1004")
						{
							MakeEquipedItemEffect(m_listEquipedItemList[i].goodsType, nCount);
							nCount ++;
							
							yield return new WaitForSeconds(0.3f);
						}
					}
				}
			}
			yield return null;
		}

		/// <summary>
		/// The slot index sets the x position as -150 + 150 × index, so index 2 sits at 150. The
		/// effect moves from y 480 to 530 in 1.5 seconds. Unlisted codes show nothing.
		/// </summary>
		void MakeEquipedItemEffect(string ItemCode, int nIndex)
		{
			string sPre = string.Empty;
			if (ItemCode == "IT1002")
			{
				sPre = "ingame/gameMatch_EasyComboEffect";
			}
			else if (ItemCode == "IT1003")
			{
				sPre = "ingame/gameMatch_EasyEffect";
			}
			else if (ItemCode == "IT1005")
			{
				sPre = "ingame/gameMatch_ScoreEffect";
			}

			if (sPre != string.Empty)
			{
				GameObject effectPre = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>(sPre));
				effectPre.transform.parent = m_puzzleUI.transform;
				effectPre.transform.localScale = Vector3.one;
				effectPre.SetActive(true);
				
				MoveEffect effect = effectPre.GetComponent<MoveEffect>();
				effect.moveEndObj = new MoveEffect.MoveEndObj(BuffEffectMoveEnd);
				effect.moveType = MoveEffect.MoveType.Linear;	
				effect.moveTime = 1.5f;
				effect.effectMove(new Vector3(-150 + nIndex * 150, 480, 0f), new Vector3(-150 + nIndex * 150, 530, 0f));
				effect.play();
			}
		}

        /// <summary>
        /// Plays the arrival sound and destroys the effect object when its move ends.
        /// </summary>
        void BuffEffectMoveEnd(GameObject _obj)
        {
            SoundManager.instance.play("se_47", 0f, 1, 1f, -1f);
            Destroy(_obj);
        }
        
		public void ShowPlusMinusBonusIndicator()
        {
            m_puzzleUI.AddEventListener("show", _onCompletePlusMinusBonusPresent);
            m_puzzleUI.ShowIndicatorByPlusMinusBonus();
        }

        /// <summary>
        /// Raises "hide" on this object, which requestResult's mini-game path listens for.
        /// </summary>
        private void _onCompletePlusMinusBonusPresent(IEvent _event)
        {
            Debug.Log("onCompletePlusMinusBonusPresent ================ ");
            
            m_puzzleUI.RemoveEventListener("show", _onCompletePlusMinusBonusPresent);
            DispatchEvent(new BaseEvent("hide", this));
        }

		void _onCloseTutorial (BaseModel m)
		{
			State = GameState.MissionExplain;
		}

		/// <summary>
		/// Only freeze and ink attacks are handled. The effect is shown first, and
		/// onContinueHittedByBoss runs when the UI raises SkillEffectEvent.
		/// </summary>
		public void HittedBossSkill (Api.BossSkill _code, float _value = 0f)
		{
			m_HittedBossSkill = _code;
			
			bool isProcess = false;
			
			switch (_code)
			{
                case Api.BossSkill.FREEZE_ATTACK:
				{
					isProcess = true;
					break;
				}
                case Api.BossSkill.INK_ATTACK:
				{
					isProcess = true;
					break;
				}
			}
			
			if(isProcess)
			{
				m_puzzleUI.AddEventListener("SkillEffectEvent", onContinueHittedByBoss);
				m_puzzleUI.ShowBossSkillEffect(m_HittedBossSkill, null);
			}
		}

		/// <summary>
		/// Takes the hit's duration from the event's skill data. A freeze blocks UI and board, and
		/// an ink hit only plays its sound. A tween over that duration acts as a timer, and its end
		/// runs onCompleteHittedBossSkill.
		/// </summary>
		void onContinueHittedByBoss(IEvent _event)
		{
			m_puzzleUI.RemoveEventListener(_event.GetEventType(), onContinueHittedByBoss);
			bool isProcess = false;
			
			float _fValue = 0f;
			
			switch (m_HittedBossSkill)
			{
                case Api.BossSkill.FREEZE_ATTACK:
                case Api.BossSkill.INK_ATTACK:
				{
					isProcess = true;
					break;
				}
			}
			
			SkillEffectEvent event_temp = _event as SkillEffectEvent;

			if (isProcess)
			{
				string _effectSE = string.Empty;
				switch (m_HittedBossSkill)
				{
                    case Api.BossSkill.FREEZE_ATTACK:
                    {
                        m_isHittedSkill = true;
                        m_puzzleUI.Enable = false;
                        SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(false);
                        _effectSE = "se_39";

                        _fValue = event_temp.pSkillData.minValue;

                        break;
                    }
                    case Api.BossSkill.INK_ATTACK:
                    {
                        _effectSE = "se_45";
                        _fValue = event_temp.pSkillData.minValue;
                        break;
                    }
				}
				if (!string.IsNullOrEmpty(_effectSE))
				{
					SoundManager.instance.play(_effectSE, 0f, 1, 1f, -1f);
				}
				
				Tween tempTween = DOTween.To(onUpdateDummyTween, 0f, 1f, _fValue);
				tempTween.SetId(HITTED_SKILL_TWEEN_ID);
				tempTween.OnComplete(onCompleteHittedBossSkill);
			}
		}

		/// <summary>
		/// Ends a boss hit. A freeze re-enables input, and either hit stops its effect and timer.
		/// </summary>
		void onCompleteHittedBossSkill()
		{
			switch (m_HittedBossSkill)
			{
                case Api.BossSkill.FREEZE_ATTACK:
                {
                    m_isHittedSkill = false;
                    m_puzzleUI.Enable = true;
                    SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(true);
                    break;
                }
                case Api.BossSkill.INK_ATTACK:
                {
                    break;
                }
			}
			
			DOTween.Kill(HITTED_SKILL_TWEEN_ID);
			m_puzzleUI.StopBossSkillEffect(m_HittedBossSkill);
		}

		/// <summary>
		/// Freeze and blind hits from other players are queued and shown. Time skills instead add
		/// _value seconds straight to the timer. A repeated freeze or blind first stops the running
		/// effect and timer of that kind; the older entry stays in the list.
		/// </summary>
		public void HittedOtherUserActiveSkill(string _code, float _value = 0)
		{
			Debug.Log(">>>>> Hitted Other User Active Skill : " + _code + " / value(" + _value + ")");
			bool isProcess = false;

			switch (_code)
			{
				case "SK100": isProcess = true; break;
				case "SK101": isProcess = true; break;
				case "SK002": // timeAdd
				case "SK014": // timeplus
                {
                    isProcess = false;
                    m_remainTimePerSec += _value;
					break;
				}
			}
			
			if(isProcess)
			{
                SkillData skillData = new SkillData(_code, _value, 0f, 1f);
                if (IsHittedSkill(_code))
                {
                    if (_code == "SK100")
                    {
                        m_puzzleUI.StopSkillEffectByCodeExceptionSK100();
                        DOTween.Kill(HITTED_SKILL_TWEEN_ID_003);
                    }
                    else
                    {
                        m_puzzleUI.StopSkillEffectByCode(_code);
                        DOTween.Kill(HITTED_SKILL_TWEEN_ID_011);
                    }
                }
                
                m_listHittedSkillData.Add(skillData);
                
				m_puzzleUI.AddEventListener("SkillEffectEvent", onContinueHitted);
				m_puzzleUI.ShowSkillEffectByCode(_code, null);

				Debug.Log("스킬을 당했다################################### " + _code);
			}
		}

		/// <summary>
		/// True when any queued hit has that code.
		/// </summary>
		public bool IsHittedSkill(string _code)
		{
			for (int i = 0; i<m_listHittedSkillData.Count; i++)
			{
				if (m_listHittedSkillData[i].code.Equals(_code))
				{
					return true;
				}
			}
			
			return false;
		}
		
		public bool IsHittedSkill()
		{
			return m_isHittedSkill;
		}
		
		/// <summary>
		/// Clears all hit state and sets the cooldown reduction of item types 0 to 15 to zero. Then
		/// it applies the character's passive skills.
		/// </summary>
		void initializeSkill(string _dummyCharCode = "")
		{
			m_isHittedSkill = false;
			m_hittedSkillData = new SkillData(string.Empty, 0f, 0f, 1f);
			m_activeSkillCodeList = new List<string>();
			m_listHittedSkillData = new List<SkillData>();

			m_dicSkillCoolTimeDec = new Dictionary<ItemType, float>();
			
			for (int i = 0; i < 16; i++)
			{
				m_dicSkillCoolTimeDec.Add((ItemType)i, 0f);
			}

			m_puzzleUI.SetCharacter();
			// 기존 키 다운 사용 처리로 초기화 임시 대체 처리.
			m_listHittedSkillData.Clear();
            SetSkillCoolTimeFactor_new();
		}
		
        /// <summary>
        /// Each passive skill's levelFactor is stored as a fraction; for example, 25 becomes 0.25.
        /// </summary>
        void SetSkillCoolTimeFactor_new()
        {
			Api.STSkillInfo skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_HintCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.Hint] = (float)(skillInfo.levelFactor) / 100;
			}

			skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_ShuffleCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.Shuffle] =  (float)(skillInfo.levelFactor) / 100;
			}

			skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_HammerCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.Hammer] = (float)(skillInfo.levelFactor) / 100;
			}

			skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_BombCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.Bomb] = (float)(skillInfo.levelFactor) / 100;
			}

			skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_FreezeCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.Freeze] = (float)(skillInfo.levelFactor) / 100;
			}

			skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_BlindCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.Blind] = (float)(skillInfo.levelFactor) / 100;
			}

			skillInfo = IsPassiveSkill(IngameSkillType.Ingame_Skill_HintCoolTime);
			if (skillInfo != null)
			{
				m_dicSkillCoolTimeDec[ItemType.SkillCancel] = (float)(skillInfo.levelFactor) / 100;
			}
        }

        /// <summary>
        /// Returns the stored reduction for the item type, or 0 when there is none.
        /// </summary>
        public float GetDictionaryPassiveSkillFactor(ItemType itemType)
        {
            if (m_dicSkillCoolTimeDec.ContainsKey(itemType))
            {
                return m_dicSkillCoolTimeDec[itemType];
            }

            return 0f;
        }

		/// <summary>
		/// Freeze and blind are sent to the server with their duration and play a sound. Skill
		/// cancel clears every queued hit at once, re-enables the board unless the game has ended,
		/// and shows a shield effect over the UI.
		/// </summary>
		public void UsingItemSkill(string skillCode, float skillValue, bool bInsteadNPC)
		{
			string _effectSE = string.Empty;

			switch (skillCode)
			{
				case "SK100":
				{
					SocketPassage.instance.SendUseActiveSkill(skillCode, skillValue, bInsteadNPC);
					_effectSE = "se_38";
					SoundManager.instance.play(_effectSE, 0f, 1, 1f, -1f);
					break;
				}
				case "SK101":
				{
					SocketPassage.instance.SendUseActiveSkill(skillCode, skillValue, bInsteadNPC);
					_effectSE = "se_44";
					SoundManager.instance.play(_effectSE, 0f, 1, 1f, -1f);
					break;
				}
				case "SK102":
				{
					for (int i = 0; i < m_listHittedSkillData.Count; i++)
					{
						m_isHittedSkill = false;
						m_puzzleUI.Enable = true;
						m_puzzleUI.StopSkillEffectByCode(m_listHittedSkillData[i].code);
						DOTween.Kill(HITTED_SKILL_TWEEN_ID_011);
						DOTween.Kill(HITTED_SKILL_TWEEN_ID_003);

						if (false == State.Equals(GameState.Success) && false == State.Equals(GameState.Failed))
						{
							SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(true);
						}

						m_hittedSkillData = new SkillData(string.Empty, 0f, 0f, 1f);
					}
					m_listHittedSkillData.Clear();

					_effectSE = "se_40";
					SoundManager.instance.play(_effectSE, 0f, 1, 1f, -1f);

					GameObject shieldEffect = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/shield"));
					shieldEffect.transform.parent = m_puzzleUI.transform;
					shieldEffect.transform.localScale = Vector3.one;
					shieldEffect.transform.localPosition = Vector3.zero;
					break;
				}
			}
		}

		/// <summary>
		/// Starts a timer for each queued freeze or blind entry. A freeze blocks input and enables
		/// the skill-cancel button.
		/// </summary>
		void onContinueHitted(IEvent _event)
		{
			Debug.Log("onContinueHitted #############################3333");
			m_puzzleUI.RemoveEventListener(_event.GetEventType(), onContinueHitted);

			for (int i = 0; i < m_listHittedSkillData.Count; i++)
			{
				bool isProcess = false;

				switch (m_listHittedSkillData[i].code)
				{
					case "SK100":
					case "SK101":
						isProcess = true;
						break;
				}

				if (isProcess)
				{
					string _effectSE = string.Empty;
					switch (m_listHittedSkillData[i].code)
					{
						case "SK100":
						{
							m_isHittedSkill = true;
							m_puzzleUI.Enable = false;
							SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(false);
							m_puzzleUI.SetSkillCancelActivateExceptPVPInPuzzleUI();
							_effectSE = "se_39";

							Tween freezeTween = DOTween.To(onUpdateDummyTween, 0f, 1f, m_listHittedSkillData[i].minValue);
							freezeTween.SetId(HITTED_SKILL_TWEEN_ID_003);
							freezeTween.OnComplete(onCompleteHittedSkill003);
							break;
						}
						case "SK101":
						{
							_effectSE = "se_45";

							Tween blindTween = DOTween.To(onUpdateDummyTween, 0f, 1f, m_listHittedSkillData[i].minValue);
							blindTween.SetId(HITTED_SKILL_TWEEN_ID_011);
							blindTween.OnComplete(onCompleteHittedSkill011);
							break;
						}
					}

					if (!string.IsNullOrEmpty(_effectSE))
					{
						SoundManager.instance.play(_effectSE, 0f, 1, 1f, -1f);
					}
				}
			}
		}

		/// <summary>
		/// Empty on purpose: the hit tweens serve only as timers.
		/// </summary>
		void onUpdateDummyTween(float _value)
		{
		}

		/// <summary>
		/// Returns the skill's display name, or an empty string when no skill data exists for the
		/// code.
		/// </summary>
		string getSkillNameByCode(string _code)
		{
			string skillName = string.Empty;
			Api.STSkillData skillData = CharacterInspector.instance.findSkillData(_code);
			if (skillData != null)
			{
				skillName = skillData.skill_name;
			}
			return skillName;
		}

		/// <summary>
		/// Removes the first freeze entry, restores input and stops its effect.
		/// </summary>
		void onCompleteHittedSkill003()
		{
			for (int i = 0; i < m_listHittedSkillData.Count; i++)
			{
				if (m_listHittedSkillData[i].code == "SK100")
				{
					m_isHittedSkill = false;
					m_puzzleUI.Enable = true;
					SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(true);
					m_puzzleUI.StopSkillEffectByCode(m_listHittedSkillData[i].code);
					m_listHittedSkillData.Remove(m_listHittedSkillData[i]);
					break;
				}
			}

			m_hittedSkillData = new SkillData(string.Empty, 0f, 0f, 1f);
		}

		/// <summary>
		/// Removes the first blind entry, restores input and stops its effect.
		/// </summary>
		void onCompleteHittedSkill011()
		{
			for (int i = 0; i < m_listHittedSkillData.Count; i++)
			{
				if (m_listHittedSkillData[i].code == "SK101")
				{
					m_isHittedSkill = false;
					m_puzzleUI.Enable = true;
					SingletonMonoDispatchObject<BoardManager>.Instance.SetEnable(true);
					m_puzzleUI.StopSkillEffectByCode(m_listHittedSkillData[i].code);
					m_listHittedSkillData.Remove(m_listHittedSkillData[i]);
					break;
				}
			}

			m_hittedSkillData = new SkillData(string.Empty, 0f, 0f, 1f);
		}

		/// <summary>
		/// Returns the first feature tutorial not yet completed, in the order listed. The golden
		/// key tutorial is chosen only when none of the others apply. The boss tutorial for boss
		/// stage 15 overrides any stage choice.
		/// </summary>
		private TutorialStep GetTutorialStep()
		{
			TutorialStep _tutorialStep = TutorialStep.NONE;

			if (null != SharedIngameData.instance.playmap)
			{
				//튜토리얼 맨첫맵
				if (1 == SharedIngameData.instance.playmap.stageNum && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_BASIC))
				{
					_tutorialStep = TutorialStep.INGAME_BASIC;
				}
				//로프있으면 로프튜토리얼
				else if (0 != SharedIngameData.instance.playmap.ropeBlocks && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_ROPE))
				{
					_tutorialStep = TutorialStep.INGAME_ROPE;
				}
				//무한모드
				else if (true == SharedIngameData.instance.playmap.unlimitStage && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_TURN))
				{
					_tutorialStep = TutorialStep.INGAME_TURN;
				}
				//감옥
				else if (true == SharedIngameData.instance.playmap.prison && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_PRISON))
				{
					_tutorialStep = TutorialStep.INGAME_PRISON;
				}
				//키블럭
				else if (0 != SharedIngameData.instance.playmap.keyBlocks && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_KEYBLOCK))
				{
					_tutorialStep = TutorialStep.INGAME_KEYBLOCK;
				}
				//물음표
				else if (0 != SharedIngameData.instance.playmap.questionBlocks && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_QUESTION))
				{
					_tutorialStep = TutorialStep.INGAME_QUESTION;
				}
				//숫자
				else if (0 != SharedIngameData.instance.playmap.numberBlocks && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_NUMBLOCK))
				{
					_tutorialStep = TutorialStep.INGAME_NUMBLOCK;
				}
				//깜박
				else if (0 != SharedIngameData.instance.playmap.blinkingBlocks && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_BLINKBLOCK))
				{
					_tutorialStep = TutorialStep.INGAME_BLINKBLOCK;
				}
				//돌벽
				else if (true == SharedIngameData.instance.playmap.bushed && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_STONEWALL))
				{
					_tutorialStep = TutorialStep.INGAME_STONEWALL;
				}
				
				if (TutorialStep.NONE == _tutorialStep)
				{
					//황금열쇠
					if (true == SharedIngameData.instance.m_bIsTreasureKey && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_GOLDENKEY))
					{
						_tutorialStep = TutorialStep.INGAME_GOLDENKEY;
					}
				}
			}
			if (null != SharedIngameData.instance.bossStageInfo)
			{
				if (SharedIngameData.instance.bossStageInfo.stageNum == 15 && false == TutorialManager.instance.isComplete(TutorialStep.INGAME_BOSS))
				{
					_tutorialStep = TutorialStep.INGAME_BOSS;
				}
			}
			
			return _tutorialStep;
		}
        /// <summary>
        /// Converts the grid again and again until at least one matching pair exists. The loop has
        /// no retry limit.
        /// </summary>
        private PuzzleData GetCertainPuzzleData(int[,] _rowArray, int nPairsNum)
        {
            PuzzleData _puzzleData = new PuzzleData(11, 13);
            
            for (;;)
            {
                _puzzleData = PuzzleUtility.ConvertRowArrayToPuzzleData(_rowArray, nPairsNum);
                
                if (0 != checkPairingTiles(_puzzleData).Count)
                {
                    break;
                }
                else
                {
                    Debug.Log("패를 섞었지만 맞는 짝이 없어서 다시 섞는다.");
                }
            }

            return _puzzleData;
        }
		
		// 놓을 수 있는 페어 리스트 생성.
		private Dictionary<Grid, Grid> checkPairingTiles (PuzzleData m_puzzleData)
		{
			// 매칭할 수 있는 From, To Grid 쌍이 들어가 있는 Dictionary.
			Dictionary<Grid, Grid> returnDic = new Dictionary<Grid, Grid>();
			
			// Tile 의 Grid 2차원 배열 데이터.
			int[,] gridArray = m_puzzleData.Data;
			
			// Grid 로 Tile Info 를 찾는다.
			foreach (KeyValuePair<Grid, TileInfo> _pair in m_puzzleData.GetDataByDictionary())
			{
				// Blocks and locked tiles cannot be paired.
				if(_pair.Value.Type.Equals (TileType.Block))
				{
					continue;
				}
				
				if(_pair.Value.Type.Equals (TileType.BlockByLocker))
				{
					continue;
				}
				
				if (returnDic.ContainsKey (_pair.Key) || returnDic.ContainsValue (_pair.Key))
				{
					continue;
				}
				
				// The face group is the FaceID rounded down to hundreds; for example, 5347 gives
				// 5300. A tile in that group is skipped while any tile with a FaceID one lower is
				// still on the board.
				int faceGroup = Mathf.FloorToInt (_pair.Value.FaceID / 100f) * 100;
				
				if (faceGroup.Equals (5300))
				{
					if (false == (m_puzzleData.GetGridListByFaceID (_pair.Value.FaceID - 1).Count).Equals (0))
					{
						continue;
					}
				}

				FindMapData dataMap = new FindMapData (gridArray, _pair.Value.FaceID, _pair.Key, Grid.Invalid);
				
				dataMap.FindingPath ();
		
				Grid grid2 = dataMap.GetTargetGrid ();

				if (false == grid2.Equals(Grid.Invalid) && m_puzzleData.HasTileByGrid (grid2))
				{
					if (returnDic.ContainsKey (grid2) || returnDic.ContainsValue (grid2))
					{
						continue;
					}
					returnDic.Add (_pair.Key, grid2);
				}
			}
			
			return returnDic;
		}
		#endregion
		
		#region Event handler

		/// <summary>
		/// Resets the timer and warning, removes listeners from an earlier run, and builds the
		/// starting board data for the game type. Online modes then start SocketPassage. The
		/// board's "initialize" event leads on to Tutorial.
		/// </summary>
		void processStateByInitialize ()
		{
			m_warningPanel.IsWarning = false;
			// 타이머 세팅.
			m_remainTimePerSec = m_timeLimit;
			m_extraTimePerSec = 0f;
			
			PuzzleData _originData = new PuzzleData(11, 13);
			
			switch (this.GameType)
			{
                case GameType.CooperationNormal:
				{
					if (SocketPassage.instance.HasEventListener ("socket", this.onSocket))
					{
						SocketPassage.instance.RemoveEventListener ("socket", this.onSocket);
					}

					if (SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
					{
						SocketPassage.instance.RemoveEventListener ("finish", this.onFinishGameOnSocket);
					}
					
					if (SocketPassage.instance.HasEventListener ("destroy", this.onDestroySocketPassage))
					{
						SocketPassage.instance.RemoveEventListener ("destroy", this.onDestroySocketPassage);
					}
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onFinishGame))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onFinishGame);
					}
					
					if( null != SharedPVPJoinData.instance.pvpPlaymap)             // 우리 코드 상에서 해당 맵 호출하는 부분 없으므로 이부분 필요함
					{
						// The cooperation index is 0 here, because setNextBoard already raised it
						// from -1 during initialize.
						int nIndex = m_currentStageIndex;
						// 3. 보드판 주사위 및 데이타 구조 설정.
						int[,] blocksArray = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[nIndex].blocks);
						int[,] convertBlocksArray = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[nIndex].convertBlocks);
						
						_originData = PuzzleUtility.ConvertArrayToPuzzleDataByCooperation(blocksArray, convertBlocksArray);
					}
					break;
				}
                case GameType.CooperationTeam :
                case GameType.CooperationOneOnOne :
				{
					if (SocketPassage.instance.HasEventListener ("socket", this.onSocket))
					{
						SocketPassage.instance.RemoveEventListener ("socket", this.onSocket);
					}

					if (SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
					{
						SocketPassage.instance.RemoveEventListener ("finish", this.onFinishGameOnSocket);
					}
					
					if (SocketPassage.instance.HasEventListener ("destroy", this.onDestroySocketPassage))
					{
						SocketPassage.instance.RemoveEventListener ("destroy", this.onDestroySocketPassage);
					}
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onResetBoard);
					}
					if (SingletonMonoDispatchObject<BossStageManager>.Instance != null)
					{
						if (SingletonMonoDispatchObject<BossStageManager>.Instance.HasEventListener ("close", this.onSuccessGame))
						{
							SingletonMonoDispatchObject<BossStageManager>.Instance.RemoveEventListener ("close", this.onSuccessGame);
						}
					}

					if (this.GameType.Equals (GameType.CooperationTeam) || this.GameType.Equals (GameType.CooperationOneOnOne))
					{
						if(null != SharedPVPJoinData.instance.pvpPlaymap)            // 우리 코드 상에서 해당 맵 호출하는 부분 없으므로 이부분 필요함
						{
							int nIndex = m_currentStageIndex;
							// 3. 보드판 주사위 및 데이타 구조 설정.
							int[,] blocksArray = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[nIndex].blocks);
							int[,] convertBlocksArray = PuzzleUtility.ConvertJaggedArrayToDimArray(SharedPVPJoinData.instance.pvpPlaymap[nIndex].convertBlocks);
							
							_originData = PuzzleUtility.ConvertArrayToPuzzleDataByCooperation(blocksArray, convertBlocksArray);
						}
					}
					break;
				}
                case GameType.CooperationBoss :
                case GameType.PvP :
                case GameType.Team :
                case GameType.Competition:
                case GameType.StageMatch:
					
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onResetBoard);
					}
					if (SocketPassage.instance.HasEventListener ("socket", this.onSocket))
					{
						SocketPassage.instance.RemoveEventListener ("socket", this.onSocket);
					}
					if (SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
					{
						SocketPassage.instance.RemoveEventListener ("finish", this.onFinishGameOnSocket);
					}
				
					if (this.GameType.Equals (GameType.CooperationBoss))
                    {			// 우리 코드 상에서 해당 맵 호출하는 부분 없으므로 이부분 필요함
						if(null != SharedIngameData.instance.bossStageInfo)
						{
							_originData = GetCertainPuzzleData(m_puzzleRowData.Data, SharedPVPJoinData.instance.bossStageInfo.stageInfos[0].pairs);
						}
                    }
                    else
                    {
                        _originData = GetCertainPuzzleData(m_puzzleRowData.Data, SharedPVPJoinData.instance.pvpPlaymap[0].pairs);
                        
						// Competition : Check User Count in Each State
						if (this.GameType.Equals(GameType.Competition))
						{
							m_totalUserCount = SharedPVPJoinData.instance.Match.numUser;
							m_puzzleUI.SetRemainUserCount(m_totalUserCount, m_totalUserCount);
						}
                    }
                    break;
				case GameType.Boss:
					if (SingletonMonoDispatchObject<BossStageManager>.Instance.HasEventListener ("close", this.onSuccessGame))
					{
						SingletonMonoDispatchObject<BossStageManager>.Instance.RemoveEventListener ("close", this.onSuccessGame);
					}
					
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onResetBoard);
					}
					
					_originData = GetCertainPuzzleData(m_puzzleRowData.Data, SharedIngameData.instance.bossStageInfo.stageInfos[0].pairs);
					m_eTutorialStep = GetTutorialStep();
					break;
				case GameType.Normal:
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onSuccessGame))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onSuccessGame);
					}

                    if (SharedIngameData.instance.playmap != null)
                    {
                        bool isEquipEasyMode = false;
                        for (int i = 0; i < m_equipTypeIteminfoList.Count; i++)
                        {
                            if (m_equipTypeIteminfoList[i].Type == ItemEquipType.EasyMode)
                            {
                                isEquipEasyMode = m_equipTypeIteminfoList[i].isEquip;
                            }
                        }
						// An equipped EasyMode uses the map's easy pair count instead of the
						// normal one; without a map, 12 pairs are used.
						_originData = GetCertainPuzzleData(m_puzzleRowData.Data, isEquipEasyMode ? SharedIngameData.instance.playmap.easyPairs : SharedIngameData.instance.playmap.pairs);
                    }
                    else
                    {
                        _originData = GetCertainPuzzleData(m_puzzleRowData.Data, 12);
                    }
					m_eTutorialStep = GetTutorialStep();
					break;
				default:
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onSuccessGame))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.RemoveEventListener ("complete", this.onSuccessGame);
					}

					_originData = GetCertainPuzzleData(m_puzzleRowData.Data, SharedIngameData.instance.playmap != null ? SharedIngameData.instance.playmap.pairs : 12);
					break;
			}
			
			switch (this.GameType)
			{
                case GameType.Normal:
                case GameType.Boss :
					break;
                case GameType.CooperationNormal:
                case GameType.CooperationBoss:
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
                case GameType.PvP:
                case GameType.Team:
                case GameType.Competition:
                case GameType.StageMatch:
						SocketPassage.instance.AddEventListener ("initialize", this.onInitializeSocketPassage);
						SocketPassage.instance.Initialize ();
					break;

			}
			
			SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("initialize", this.onInitialIzeBoardManager);
			SingletonMonoDispatchObject<BoardManager>.Instance.Initialize (_originData, m_puzzleUI);
		}

		/// <summary>
		/// Registers the end and socket listeners for the game type. Each is added only when
		/// missing, because Start is entered again after every board change. Then the board, boss
		/// and warning panel resume.
		/// </summary>
		void processStateByStart ()
		{
			switch (this.GameType)
			{
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:
				{
					if (false == SocketPassage.instance.HasEventListener ("socket", this.onSocket))
					{
						SocketPassage.instance.AddEventListener ("socket", this.onSocket);
					}

					if (false == SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
					{
						SocketPassage.instance.AddEventListener ("finish", this.onFinishGameOnSocket);
					}
					
					if (false == SocketPassage.instance.HasEventListener ("destroy", this.onDestroySocketPassage))
					{
						SocketPassage.instance.AddEventListener ("destroy", this.onDestroySocketPassage);
					}

					if (false == SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("complete", this.onResetBoard);
					}
					break;
				}
                case GameType.CooperationNormal:
				{
					if (false == SocketPassage.instance.HasEventListener ("socket", this.onSocket))
					{
						SocketPassage.instance.AddEventListener ("socket", this.onSocket);
					}

					if (false == SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
					{
						SocketPassage.instance.AddEventListener ("finish", this.onFinishGameOnSocket);
					}
					
					if (false == SocketPassage.instance.HasEventListener ("destroy", this.onDestroySocketPassage))
					{
						SocketPassage.instance.AddEventListener ("destroy", this.onDestroySocketPassage);
					}
					
					if (false == SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onFinishGame))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("complete", this.onFinishGame);
					}
					
					break;
				}
                case GameType.CooperationBoss:
                case GameType.PvP:
                case GameType.Team:
                case GameType.Competition:
                case GameType.StageMatch:
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard) == false)
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("complete", this.onResetBoard);
					}
					if (false == SocketPassage.instance.HasEventListener ("socket", this.onSocket))
					{
						SocketPassage.instance.AddEventListener ("socket", this.onSocket);
					}

					if (false == SocketPassage.instance.HasEventListener ("finish", this.onFinishGameOnSocket))
					{
						SocketPassage.instance.AddEventListener ("finish", this.onFinishGameOnSocket);
					}
					break;
				case GameType.Boss:
					if (SingletonMonoDispatchObject<BossStageManager>.Instance.HasEventListener ("close", this.onSuccessGame) == false)
					{
						SingletonMonoDispatchObject<BossStageManager>.Instance.AddEventListener ("close", this.onSuccessGame);
					}
					if (SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onResetBoard) == false)
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("complete", this.onResetBoard);
					}
					break;
				case GameType.Normal :
				default :
					if (false == SingletonMonoDispatchObject<BoardManager>.Instance.HasEventListener ("complete", this.onSuccessGame))
					{
						SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("complete", this.onSuccessGame);
					}
					break;
			}
			
			SingletonMonoDispatchObject<BoardManager>.Instance.AddEventListener ("open", this.onOpenTile);
			
			SingletonMonoDispatchObject<BoardManager>.Instance.ResumeStart ();
			// 세이브 데이터로 부터 보스의 hp를 얻어와 경고의 이벤트를 처리함.
			SingletonMonoDispatchObject<BossStageManager>.Instance.Resume ();
			m_warningPanel.Resume ();
		}
		#endregion
        
        /// <summary>
        /// True only on a first clear of the stage number named in the meta data as the review
        /// stage.
        /// </summary>
        public bool isOpenOpinionWindow(bool firstClear, int stageNum)
        {
            if(firstClear)
            {
                return stageNum == BaseSingleton<MetaInfoInspector>.Instance.reviewStageNum;
            }
            
            return false;
        }
	}
}
