/*
 * Keeps a puzzle match in step with the match server over a web socket. It sends this player's
 * block removals, item and skill uses, shuffles and board snapshots as broadcast or setProgress
 * calls, and turns incoming notifications back into local board changes and dispatched events.
 * Initialize must run after the Awake-time setup and before any traffic, because it works out this
 * player's slot, the host and the per-player completion tables, and then registers
 * onReceiveMessage. Incoming text is parsed in onReceiveMessage and routed by name through
 * SendMessage to OnLeave, OnBroadcast or OnMatchStateChange. The shared per-player tally
 * m_removedBlocksAllPlayers is written both by local sends and by server messages, and it feeds
 * every remaining-block calculation. In cooperative play, a pending pair list and a wait flag
 * reconcile this player's in-flight removal with a teammate's removal of the same blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CALROTRO.Support;
using CALROTRO.Model;
using JsonFx.Json;
using DG.Tweening;
using System.Linq;
using System.Text;
using Evrera;

namespace Game
{
    /// <summary>
    /// Singleton dispatcher, reached elsewhere through SocketPassage.Instance. Listeners receive
    /// "socket" events carrying SocketType payloads, plus "initialize", "finish", "close",
    /// "cancel", "loading", "change", "complete" and "destroy" events raised from the handlers
    /// below.
    /// </summary>
    public class SocketPassage : SingletonMonoDispatchObject<SocketPassage>
    {
        public const int WARNING_BLOCK_COUNT = 22;

        /// <summary>
        /// Server method name for progress reports; sendProgress and SendRemovedBlockCount both
        /// pass it to WebSocketClient.Send.
        /// </summary>
        private const string SOCKET_METHOD_SET_PROGRESS = "setProgress";
        /// <summary>
        /// Server method name for every outgoing SocketBroadcastMessage. OnBroadcast handles copies
        /// whose sender is this player as well as those from others, and the PairedBlocks case
        /// relies on receiving this player's own removal back.
        /// </summary>
        private const string SOCKET_METHOD_BROADCAST = "broadcast";

        /// <summary>
        /// True when this client acts as host for its team. It is set in Initialize or by the
        /// re-election in OnLeave, and only Initialize sets it back to false.
        /// </summary>
        private bool m_isHost;
        /// <summary>
        /// Latches on the first WAITING_REMATCH or CLOSED state, so only that first state
        /// dispatches "close" and later CLOSED states dispatch "cancel". Only Initialize clears it.
        /// </summary>
        private bool m_isResponseSave;
        /// <summary>
        /// Latch that limits the low-block warning broadcast to once per Initialize.
        /// </summary>
        private bool m_isSendWarning;

        /// <summary>
        /// This player's slot in MatchState.players. The team tests, the per-player tally and the
        /// echo checks in OnBroadcast all index with it.
        /// </summary>
        private int m_userIndex;
        /// <summary>
        /// Running total of positive removals reported while the scene is in GameState.Game;
        /// SendRemovedBlockCount stores it as this player's tally.
        /// </summary>
        private int m_tempUserRemovedCount;

        /// <summary>
        /// Blocks this player has removed. It grows through SendRemovedBlockCount and through
        /// confirmed PairedBlocks echoes, and it is sent as removedBlocks in progress calls.
        /// </summary>
        private int m_userRemoveCount;
        /// <summary>
        /// Blocks credited to an NPC acting for this player: two for each successful pair echoed
        /// with insteadNPC set.
        /// </summary>
        private int m_NPCRemoveCount;

        private int m_storeUserRemoveBlockCount;

        /// <summary>
        /// Boss damage totals exposed through the properties below. Within this class only
        /// OtherAccumDamage is raised, by BossStageHitDamage broadcasts from teammates.
        /// </summary>
        private int m_nUserAccumDamage;
        private int m_nOtherAccumDamage;


        /// <summary>
        /// Slot of the current team host, or -1 until one is known.
        /// </summary>
        private int m_hostUserIndex;
        /// <summary>
        /// Slots of players reported by OnLeave; each slot is added at most once.
        /// </summary>
        private List<int> m_leaveUserIndexList;
        /// <summary>
        /// Face ID and grid pair for each pair in the last player removal sent through the
        /// dictionary overload of processSendRemoveGridList. The list is rebuilt on every such
        /// send.
        /// </summary>
        private List<RestoreRemoveGridInfo> m_RestoreRemovedGridInfoList;
        /// <summary>
        /// Maps slot to removed-block tally for every player seen so far. Entries are replaced by
        /// Remove followed by Add, because Dictionary.Add throws on a key that already exists.
        /// </summary>
        private Dictionary<int, int> m_removedBlocksAllPlayers;

        /// <summary>
        /// These three tables map each same-team slot to a done flag and serve as barriers for next
        /// board, hide-for-shuffle and received board. NPC slots start as true, and OnLeave forces
        /// a leaver's flag to true, so neither can hold a barrier open.
        /// </summary>
        private Dictionary<int, bool> m_completeNextBoardPlayerList;
        private Dictionary<int, bool> m_completeHideForShufflePlayerList;
        private Dictionary<int, bool> m_completeReceivedBoardPalyerList;
        /// <summary>
        /// This player's pairs that have been sent but not yet echoed, two grids per pair in send
        /// order. PairedBlocks reconciliation reads this list while m_bWaitMyReceive is set.
        /// </summary>
        private List<Grid> m_listUserGrid;
        /// <summary>
        /// Single grids from this player's pairs whose partner a teammate cleared first. They are
        /// sent out as RECEIVE_ROLLBACK_GRIDS when this player's own echo arrives.
        /// </summary>
        private List<Grid> m_listUserReviveGrid;

        private List<Grid> m_listLastOtherUserGrid;

        /// <summary>
        /// Set when this player sends a pair and cleared when the echo returns, whether it
        /// succeeded or came back as DifferentBlock. While it is set, teammate removals are
        /// compared against m_listUserGrid.
        /// </summary>
        private bool m_bWaitMyReceive;

        /// <summary>
        /// Created fresh in Initialize, not in _onAwake, so it is null until the first Initialize.
        /// </summary>
        private List<int> m_listCoopAutoShuffleCounter;

        private MatchStateCode m_currentMatachStateCode;

        public SocketPassage()
        {
        }

        /// <summary>
        /// Returns the live list rather than a copy, and null before Initialize.
        /// </summary>
        public List<int> ListCoopAutoShuffleCounter
        {
            get
            {
                return m_listCoopAutoShuffleCounter;
            }
        }

        public int UserAccumDamage
        {
            get
            {
                return m_nUserAccumDamage;
            }
            set
            {
                m_nUserAccumDamage = value;
            }
        }
        /// <summary>
        /// Raised by teammate BossStageHitDamage broadcasts; the setter lets callers reset or
        /// adjust it.
        /// </summary>
        public int OtherAccumDamage
        {
            get
            {
                return m_nOtherAccumDamage;
            }
            set
            {
                m_nOtherAccumDamage = value;
            }
        }
        public int NPCRemoveBlocks
        {
            get { return m_NPCRemoveCount; }
        }

        /// <summary>
        /// Slot found in Initialize by matching Player.instance's mid against MatchState.players.
        /// </summary>
        public int UserIndex
        {
            get { return m_userIndex; }
        }

        /// <summary>
        /// Resets per-match state from SharedPVPJoinData and takes over the socket receive
        /// listener. It must be called after _onAwake has created the collections, because it
        /// clears them.
        /// </summary>
        public void Initialize()
        {
            Debug.Log("SocketPassage Initialize() ================= ");

            m_isHost = false;
            m_isResponseSave = false;
            m_isSendWarning = false;

            // m_userIndex stays 0 if no player in the match state carries this client's mid.
            m_userIndex = 0;
            m_tempUserRemovedCount = 0;

            m_userRemoveCount = 0;
            m_NPCRemoveCount = 0;

            m_hostUserIndex = -1;

            m_nUserAccumDamage = 0;
            m_nOtherAccumDamage = 0;


            // Only these three collections are cleared here; clearing them requires the instances
            // built in _onAwake.
            m_leaveUserIndexList.Clear();
            m_RestoreRemovedGridInfoList.Clear();
            m_removedBlocksAllPlayers.Clear();

            // The loop has no break, so if the mid appears twice the last slot wins. The slot must
            // be found before the reset calls below, because their team test reads m_userIndex.
            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
            {
                MPVPPlayer player = SharedPVPJoinData.instance.MatchState.players[i];
                if (player.mid.Equals(Player.instance.m.mid) == true)
                {
                    m_userIndex = i;
                }
            }

            m_listCoopAutoShuffleCounter = new List<int>();

            // Each barrier table is seeded with only the same-team slots, each carrying its NPC
            // flag.
            resetCompleteNextBoardList();
            resetCompleteHideForShuffleList();
            resetCompleteReceiveBoardList();

            // A host join token makes this client host outright; otherwise only COOPERATION_TEAM
            // mode can make it host.
            if (SharedPVPJoinData.instance.joinToken.host == true)
            {
                m_isHost = true;
            }
            else if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true)
            {
                // Floor(position * 0.5) equals position only at 0 among non-negative positions (1
                // gives 0, 2 gives 1, 3 gives 1), so in team co-op the player at position 0
                // becomes host.
                if (Mathf.FloorToInt(SharedPVPJoinData.instance.MatchState.players[m_userIndex].position * 0.5f).Equals(SharedPVPJoinData.instance.MatchState.players[m_userIndex].position) == true)
                {
                    m_isHost = true;
                }
            }



            // The host announces itself, and teammates record m_hostUserIndex in the
            // BoradcastHostUser case of OnBroadcast.
            if (m_isHost == true)
            {
                sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendBroadcastHostUser());
                Debug.Log(">>>>> Is Host : " + m_isHost);
                m_hostUserIndex = m_userIndex;
            }

            // Registered last, so no message is handled before the state above has been reset.
            WebSocketClient.instance.SetReceiveMsgListener(new Action<string>(onReceiveMessage));
        }

        /// <summary>
        /// Passes the ready signal straight to the socket client.
        /// </summary>
        public void SendSetReady()
        {
            WebSocketClient.instance.SetReady();
        }



        /// <summary>
        /// Builds every collection once per component; Initialize and the handlers only clear or
        /// refill them afterwards.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();

            this.m_leaveUserIndexList = new List<int>();
            this.m_RestoreRemovedGridInfoList = new List<RestoreRemoveGridInfo>();
            this.m_removedBlocksAllPlayers = new Dictionary<int, int>();

            this.m_completeNextBoardPlayerList = new Dictionary<int, bool>();
            this.m_completeHideForShufflePlayerList = new Dictionary<int, bool>();
            this.m_completeReceivedBoardPalyerList = new Dictionary<int, bool>();

            this.m_listUserGrid = new List<Grid>();
            this.m_listUserReviveGrid = new List<Grid>();

            this.m_listLastOtherUserGrid = new List<Grid>();

            this.m_bWaitMyReceive = false;
        }

        /// <summary>
        /// Clears the client's listener before adding onReceiveMessage again, so registration
        /// starts from a clean state instead of stacking on an earlier one.
        /// </summary>
        public void ReSetReceiveMsgListener()
        {
            WebSocketClient.instance.ClearReceiveMsgListener();
            WebSocketClient.instance.SetReceiveMsgListener(new Action<string>(onReceiveMessage));
        }

        public bool IsHost()
        {
            return m_isHost;
        }

        /// <summary>
        /// Returns m_userRemoveCount, which also includes removals counted outside GameState.Game.
        /// </summary>
        public int GetUserRemovedCount()
        {
            return m_userRemoveCount;
        }

        /// <summary>
        /// Sends the Warning broadcast once, when the remaining count drops below 30 percent of the
        /// stage total, and only for the competitive and team game types listed here.
        /// </summary>
        private void checkSendWarning(int _remainBlockCount)
        {
            bool isPVP = false;
            switch (ScenePuzzle.Instance.GameType)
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

            // The threshold is truncated to int: a total of 144 gives (int)43.2 = 43, so 42
            // remaining triggers the warning and 43 does not.
            int nWarningBlockCount = (int)(ScenePuzzle.Instance.GetTotalBlockCount() * 0.3f);
            if (isPVP == true && m_isSendWarning == false && _remainBlockCount < nWarningBlockCount)
            {
                m_isSendWarning = true;
                sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendWarning());
            }
        }

        /// <summary>
        /// Rebuilds the next-board barrier from scratch. Clear runs first because Add would throw
        /// on a slot that is already present.
        /// </summary>
        private void resetCompleteNextBoardList()
        {
            this.m_completeNextBoardPlayerList.Clear();

            List<int> playerIndex = new List<int>();
            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
            {
                if (isCommonCoopOrCoopSameTeamByMessageUserIndex(i) == true)
                {
                    playerIndex.Add(i);
                }
            }

            for (int j = 0; j < playerIndex.Count; j++)
            {
                bool isLeave = this.isLeaveOrNPCByIndex(playerIndex[j]);
                this.m_completeNextBoardPlayerList.Add(playerIndex[j], isLeave);
            }

            playerIndex.Clear();
        }

        /// <summary>
        /// Public so callers can re-arm the shuffle barrier between shuffles; it is built the same
        /// way as resetCompleteNextBoardList.
        /// </summary>
        public void resetCompleteHideForShuffleList()
        {
            this.m_completeHideForShufflePlayerList.Clear();

            List<int> playerIndex = new List<int>();
            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
            {
                if (isCommonCoopOrCoopSameTeamByMessageUserIndex(i) == true)
                {
                    playerIndex.Add(i);
                }
            }

            for (int j = 0; j < playerIndex.Count; j++)
            {
                bool isLeave = this.isLeaveOrNPCByIndex(playerIndex[j]);
                this.m_completeHideForShufflePlayerList.Add(playerIndex[j], isLeave);
            }

            playerIndex.Clear();
        }


        /// <summary>
        /// Re-arms the received-board barrier using the same same-team and NPC seeding.
        /// </summary>
        private void resetCompleteReceiveBoardList()
        {
            this.m_completeReceivedBoardPalyerList.Clear();

            List<int> playerIndex = new List<int>();
            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
            {
                if (isCommonCoopOrCoopSameTeamByMessageUserIndex(i) == true)
                {
                    playerIndex.Add(i);
                }
            }

            for (int j = 0; j < playerIndex.Count; j++)
            {
                bool isLeave = this.isLeaveOrNPCByIndex(playerIndex[j]);
                this.m_completeReceivedBoardPalyerList.Add(playerIndex[j], isLeave);
            }

            playerIndex.Clear();
        }

        /// <summary>
        /// Searches MatchState.players linearly by mid and returns the first matching slot. It
        /// returns -1 when the match state, its player array or a match is missing, so callers must
        /// check for a negative result before indexing.
        /// </summary>
        private int getIndexByID(string _mid)
        {
            int nIndex = -1;

            if (SharedPVPJoinData.instance.MatchState == null)
                return nIndex;

            if (SharedPVPJoinData.instance.MatchState.players == null) 
                return nIndex;

            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
            {
                MPVPPlayer player = SharedPVPJoinData.instance.MatchState.players[i];
                if (player.mid.Equals(_mid) == true)
                {
                    nIndex = i;
                    break;
                }
            }

            return nIndex;
        }

        /// <summary>
        /// True when every flag in the next-board table is true. An empty table also counts as
        /// complete.
        /// </summary>
        private bool isAllUserCompleteNextBoard()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(">>>>> Complete Info] ");
            foreach (var item in m_completeNextBoardPlayerList)
            {
                builder.Append("(");
                builder.Append(item.Key);
                builder.Append(")");
                builder.Append(item.Value);
                builder.Append(" ");
            }

            bool isComplete = true;
            foreach (KeyValuePair<int, bool> userComplete in m_completeNextBoardPlayerList)
            {
                if (userComplete.Value.Equals(false) == true)
                {
                    isComplete = false;
                    break;
                }
            }
            return isComplete;
        }

        /// <summary>
        /// Same test over the hide-for-shuffle barrier; an empty table counts as complete.
        /// </summary>
        private bool isAllUserCompleteHideForShuffle()
        {
            bool isComplete = true;
            foreach (KeyValuePair<int, bool> userComplete in m_completeHideForShufflePlayerList)
            {
                if (userComplete.Value.Equals(false) == true)
                {
                    isComplete = false;
                    break;
                }
            }
            return isComplete;
        }

        /// <summary>
        /// Same test over the received-board barrier; an empty table counts as complete.
        /// </summary>
        private bool isAllUserCompleteReceivedBoard()
        {
            bool isComplete = true;
            foreach (KeyValuePair<int, bool> userComplete in m_completeReceivedBoardPalyerList)
            {
                if (userComplete.Value.Equals(false) == true)
                {
                    isComplete = false;
                    break;
                }
            }
            return isComplete;
        }

        /// <summary>
        /// Reports a slot's npc flag, and a slot past the end of the player array counts as not
        /// NPC. OnLeave sets npc on leavers, so departed players read as NPC here too.
        /// </summary>
        private bool isLeaveOrNPCByIndex(int _index)
        {
            bool isLeave = false;
            if (_index < SharedPVPJoinData.instance.MatchState.players.Length)
            {
                isLeave = SharedPVPJoinData.instance.MatchState.players[_index].npc;
            }
            return isLeave;
        }

        /// <summary>
        /// Public wrapper for the team test; callers pass a slot in MatchState.players.
        /// </summary>
        public bool IsCoopSameTeam(int UserIndex)
        {
            return isCommonCoopOrCoopSameTeamByMessageUserIndex(UserIndex);
        }

        /// <summary>
        /// In COOPERATION_TEAM mode, two slots are teammates when floor(position / 2) matches,
        /// which pairs positions 0 and 1 as team 0 and positions 2 and 3 as team 1. For example, me
        /// at 1 and a sender at 2 give 0 and 1, so they are not teammates. In every other mode this
        /// returns true for any slot.
        /// </summary>
        private bool isCommonCoopOrCoopSameTeamByMessageUserIndex(int _messageUserIndex)
        {
            bool isComplete = false;
            if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true)
            {
                int nMeIndex = SharedPVPJoinData.instance.MatchState.players[m_userIndex].position;
                int messageIndex = SharedPVPJoinData.instance.MatchState.players[_messageUserIndex].position;
                if (Mathf.FloorToInt(nMeIndex * 0.5f) == Mathf.FloorToInt(messageIndex * 0.5f))
                {
                    isComplete = true;
                }
            }
            else if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true)
            {
                int nMeIndex = SharedPVPJoinData.instance.MatchState.players[m_userIndex].position;
                int messageIndex = SharedPVPJoinData.instance.MatchState.players[_messageUserIndex].position;
                if (Mathf.FloorToInt(nMeIndex * 0.5f) == Mathf.FloorToInt(messageIndex * 0.5f))
                {
                    isComplete = true;
                }
            }
            else
            {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Same floor(position / 2) pairing, applied in TEAM mode instead; every other mode returns
        /// true.
        /// </summary>
        public bool isTeamPVPOrPVPSameTeamByMessageUserIndex(int _messageUserIndex)
        {
            bool isComplete = false;
            if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.TEAM) == true)
            {
                int nMeIndex = SharedPVPJoinData.instance.MatchState.players[m_userIndex].position;
                int messageIndex = SharedPVPJoinData.instance.MatchState.players[_messageUserIndex].position;
                if (Mathf.FloorToInt(nMeIndex * 0.5f) == Mathf.FloorToInt(messageIndex * 0.5f))
                {
                    isComplete = true;
                }
            }
            else
            {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// One-shot handler for BoardManager's "initialize" event after a shuffle or snapshot
        /// reset. It unregisters itself first, so each reset must register it again, then finishes
        /// the shuffle, re-enables the puzzle UI and leaves board input disabled.
        /// </summary>
        private void onInitializeBoardManager(IEvent _event)
        {
            BoardManager.Instance.RemoveEventListener("initialize", this.onInitializeBoardManager);

            //              2016.11.20 셔플충돌 처리 추가. 동기화 맞추기.
            BoardManager.Instance.onCompleteShuffle();
            ScenePuzzle.Instance.GetPuzzleUI().Enable = true;
            BoardManager.Instance.SetEnable(false);
        }
        //////////////////////////////////////////////////////////////////////////
        // private
        //////////////////////////////////////////////////////////////////////////

        private void FixedUpdate()
        {
        }
        /// <summary>
        /// Last match state code stored by OnMatchStateChange; it holds the enum's default value
        /// until the first one arrives.
        /// </summary>
        public CALROTRO.Model.MatchStateCode CurrentMatchStateCode
        {
            get 
            {
                return m_currentMatachStateCode;
            }
        }
        /// <summary>
        /// Entry point for every socket text. Notifications are routed by method name with the
        /// first letter upper-cased (onLeave becomes OnLeave) through Unity SendMessage to the
        /// private handler of that name on this GameObject. Any other name is dropped.
        /// Non-notification replies are handled by their code.
        /// </summary>
        private void onReceiveMessage(string _msg)
        {
            // A message that fails to parse to an object is ignored.
            MatchServerMessage message = JsonAliasMapper.ToObject<MatchServerMessage>(_msg);
			if (message != null)
            {
                if (message.isNotification)
                {
                    string key = message.method;
                    if (string.IsNullOrEmpty(key) == false)
                    {
                        key = char.ToUpper(key[0]) + key.Substring(1);

                        // Each handler takes one MatchServerMessage; DontRequireReceiver keeps
                        // SendMessage from reporting an error if no component has the method.
                        switch (key)
                        {
                            case "OnLeave":
                            case "OnBroadcast":
                            case "OnMatchStateChange":
                                this.SendMessage(key, message, SendMessageOptions.DontRequireReceiver);
                                break;
                        }
                    }
                }
                else
                {
                    switch (message.code)
                    {
                        // Code 400 moves the puzzle scene into its network-error state.
                        case 400:
                            {
                                ScenePuzzle.Instance.State = GameState.NetworkError;
                                break;
                            }
                        // Codes 10008 and 10003 show the same room-destroyed dialog, whose close
                        // runs _onNoRoomClose to leave the match and return to the story world.
                        // Only the logged text differs between the two.
                        case 10008:
                            {
                                WindowParam _param = new WindowParam();
                                _param["msg"] = Languages.instance.find("PVP_ROOM_DESTROY");
                                _param.onClose = _onNoRoomClose;
                                _param.aniType = WindowAniType.THREAD_DROP;
                                WindowsManager.instance.ShowMsgDialog(_param);
                                Debug.LogWarning("There is not Room! Arleady Destroyed room");
                            }
                            break;
                        case 10003:
                            {

                                WindowParam _param = new WindowParam();
                                _param["msg"] = Languages.instance.find("PVP_ROOM_DESTROY");
                                _param.onClose = _onNoRoomClose;
                                _param.aniType = WindowAniType.THREAD_DROP;
                                WindowsManager.instance.ShowMsgDialog(_param);
                                Debug.LogWarning("Token is Invalid. Token was expired!");
                            }
                            break;
                    }
                }          
            }
        }

        /// <summary>
        /// Leaves the match, hides the socket client and loads STORYWORLD; _onCloseBtn performs the
        /// same steps.
        /// </summary>
        void _onNoRoomClose(Evrera.Net.BaseModel m)
        {
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            SceneChanger.instance.change(SCENE.STORYWORLD, true, false);            
        }

        /// <summary>
        /// Drops both the pending and the revive grids; m_bWaitMyReceive is left unchanged.
        /// </summary>
        public void ReviveBlockListClear()
        {
            m_listUserReviveGrid.Clear();
            m_listUserGrid.Clear();
        }

        /// <summary>
        /// Handles a player leaving. The leaver is recorded and marked done in all three barrier
        /// tables, which may trigger host re-election. In co-op, another player who leaves is
        /// handed to an NPC on this client, while this player's own leave shows a game-out dialog.
        /// </summary>
        private void OnLeave(MatchServerMessage _socketMsg)
        {
            if (_socketMsg.param != null)
            {
                Debug.Log(">>>>> OnLeave : " + _socketMsg.param.ToString());
                int nIndex = this.getIndexByID(_socketMsg.param.from);
                if (0 <= nIndex)
                {
                    if (m_leaveUserIndexList.Contains(nIndex) == false)
                    {
                        this.m_leaveUserIndexList.Add(nIndex);
                    }

                    // Replacing false with true releases any barrier that was still waiting on the
                    // leaver; an entry that is already true is left alone.
                    if (this.m_completeHideForShufflePlayerList.ContainsKey(nIndex) == true)
                    {
                        if (this.m_completeHideForShufflePlayerList[nIndex].Equals(false) == true)
                        {
                            this.m_completeHideForShufflePlayerList.Remove(nIndex);
                            this.m_completeHideForShufflePlayerList.Add(nIndex, true);
                        }
                    }
                    if (this.m_completeNextBoardPlayerList.ContainsKey(nIndex) == true)
                    {
                        if (this.m_completeNextBoardPlayerList[nIndex].Equals(false) == true)
                        {
                            this.m_completeNextBoardPlayerList.Remove(nIndex);
                            this.m_completeNextBoardPlayerList.Add(nIndex, true);
                        }
                    }
                    if (this.m_completeReceivedBoardPalyerList.ContainsKey(nIndex) == true)
                    {
                        if (this.m_completeReceivedBoardPalyerList[nIndex].Equals(false) == true)
                        {
                            this.m_completeReceivedBoardPalyerList.Remove(nIndex);
                            this.m_completeReceivedBoardPalyerList.Add(nIndex, true);
                        }
                    }

                    // Only a non-host client re-elects a host, and only when the leaver is on its
                    // team.
                    if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                    {
                        if (m_isHost == false)
                        {
                            #region HostCheck
                            // Collects every same-team slot, the leaver included, and keeps the
                            // one with the smallest position, leaving nRefPosition as that slot
                            // and nRefIndex as its position. For example, slots 0 and 1 at
                            // positions 2 and 3 give slot 0. If that slot is this player, it
                            // becomes host and announces it.
                            List<int> coopUserListIndex = new List<int>();
                            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
                            {
                                MPVPPlayer player = SharedPVPJoinData.instance.MatchState.players[i];
                                if (isCommonCoopOrCoopSameTeamByMessageUserIndex(i) == true)
                                {
                                    coopUserListIndex.Add(i);
                                }
                            }

                            int nRefPosition = -1;
                            int nRefIndex = -1;
                            for (int j = 0; j < coopUserListIndex.Count; j++)
                            {
                                int nCoopUserListIndex = coopUserListIndex[j];
                                int nPosition = SharedPVPJoinData.instance.MatchState.players[nCoopUserListIndex].position;
                                if ((nRefPosition.Equals(-1) == true && nRefIndex.Equals(-1) == true) || (nPosition < nRefIndex))
                                {
                                    nRefPosition = nCoopUserListIndex;
                                    nRefIndex = nPosition;
                                }

                            }

                            if (0 <= nRefPosition)
                            {
                                if (nRefPosition.Equals(m_userIndex) == true)
                                {
                                    m_isHost = true;
                                    m_hostUserIndex = m_userIndex;
                                    sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendBroadcastHostUser());
                                }
                            }
                            #endregion
                        }
                    }
                }


                // Runs for every leave message whose leaver is on this player's team, after any
                // re-election above.
                if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                {
                    // Another player left, so the leaver's entry in the shared match state is
                    // flagged as NPC, and later NPC checks on that slot treat it as
                    // machine-controlled.
                    if (nIndex != m_userIndex)
                    {
                        if (SharedPVPJoinData.instance.MatchState != null)
                        {
                            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
                            {
                                MPVPPlayer player = SharedPVPJoinData.instance.MatchState.players[i];


                                
                                if (this.isCommonCoopOrCoopSameTeamByMessageUserIndex(i) == true)
                                {
                                    if (nIndex == i)           //나 말고 다른사람의 경우의 수.
                                    {
                                        player.npc = true;

                                        // In the three cooperation game types, the first matching
                                        // teammate starts the co-op NPC manager with the stage
                                        // block total and the fixed values below, and the loop
                                        // then stops.
                                        if (ScenePuzzle.Instance.GameType == GameType.CooperationNormal || ScenePuzzle.Instance.GameType == GameType.CooperationTeam || ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
                                        {
                                            //2016.01.20화 NPC초기화 애들도 이녀석들은 팀을 체크해야한다.
                                            if (SocketPassage.Instance.IsCoopSameTeam(player.position) == true)
                                            {
                                                List<float> afNpcDifficultyValue = new List<float>();
                                                afNpcDifficultyValue.Add(-20.0f);
                                                afNpcDifficultyValue.Add(20.0f);
                                                afNpcDifficultyValue.Add(0.0f);
                                                afNpcDifficultyValue.Add(0.0f);
                                                afNpcDifficultyValue.Add(0.0f);
                                                CoopNPCManager.instance.Initialize(ScenePuzzle.Instance.GetTotalBlockCount(), 50, afNpcDifficultyValue);
                                                CoopNPCManager.instance.StartNPCBlockRemove();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // This player's own leave notice: the dialog's close handler leaves the
                        // match and returns to the story world.
                        WindowParam _param = new WindowParam();
                        _param["msg"] = Languages.instance.find("PVP_GAMEOUT");
                        _param.onClose = _onCloseBtn;
                        _param.aniType = WindowAniType.THREAD_DROP;
                        WindowsManager.instance.ShowMsgDialog(_param);
                    }
                }
            }
        }

        /// <summary>
        /// Same exit path as _onNoRoomClose: leave, hide the client, load STORYWORLD.
        /// </summary>
        private void _onCloseBtn(Evrera.Net.BaseModel m)
        {
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();
            SceneChanger.instance.change(SCENE.STORYWORLD, true, false);            
        }

        /// <summary>
        /// Decodes the JSON in param.message into a SocketBroadcastMessage and acts on its type.
        /// Most cases look up the sender's slot by mid and skip senders that are unknown, this
        /// player, or not on this player's team.
        /// </summary>
        private void OnBroadcast(MatchServerMessage _socketMsg)
        {
            //             2015.11.26 간헐적인 버그 수정.
            if (_socketMsg.param != null)
            {
                SocketBroadcastMessage broadcastMessage = JsonReader.Deserialize<SocketBroadcastMessage>(_socketMsg.param.message);
                switch (broadcastMessage.messageType)
                {
                    case BoradcastType.BoradcastHostUser:
                        {
                            #region  (typeA)
                            // A host announcement from a teammate sets m_hostUserIndex, unless
                            // this client is already host.
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (0 <= nIndex)
                            {
                                if (nIndex.Equals(m_userIndex) == false)
                                {
                                    //host를 한번더 못받게 처리.
                                    if (m_isHost.Equals(false) == true)
                                    {
                                        if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                        {
                                            m_hostUserIndex = nIndex;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        break;
                    //////////////////////////////////////////////////////////////////////////
                    // Item
                    case BoradcastType.UseItem:
                        {
                            #region  (typeB)
                            // A teammate's Shuffle item sets the board's shuffling flag, which
                            // also makes SetRemovedBlockByNPCManager return early. Other item
                            // types are ignored here.
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (0 <= nIndex)
                            {
                                if (nIndex.Equals(m_userIndex) == false)
                                {
                                    if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                    {
                                        ItemType itemType = broadcastMessage.itemType;
                                        switch (itemType)
                                        {
                                            case ItemType.Shuffle:
                                                BoardManager.Instance.IsShuffling = true;
                                                break;                                       
                                        }
                                    }
                                }
                            }
                            #endregion  (typeB)
                            break;
                        }
                    //////////////////////////////////////////////////////////////////////////

                    case BoradcastType.Warning:
                        {
                            // Shown for any sender, with no team check.
                            ScenePuzzle.Instance.ShowWarning();
                        }
                        break;
                    //////////////////////////////////////////////////////////////////////////
                    // PairedBlocks : 핵심부분!!!!!
                    case BoradcastType.PairedBlocks:
                        {
                            // An unknown sender ends the whole handler here.
                            int nIndex = getIndexByID(broadcastMessage.mid);
                            if (nIndex < 0)  return;

                            #region 감싸기

                            // Grids arrive in pairs, with entries 2k and 2k+1 forming one removal,
                            // so the loops below need an even count.
                            List<Grid> removedGridList = broadcastMessage.GetGridList();

                            // All three of these results count as accepted. Only "DifferentBlock"
                            // is handled as a rejection, and any other result is ignored.
                            if (broadcastMessage.pairedBlocksResult == "Success" || broadcastMessage.pairedBlocksResult == "AlreadyCleared" || broadcastMessage.pairedBlocksResult == "AlreadyOneBlockCleared")
                            {//성공했다. A.

                                // This player's own removal has come back from the server.
                                if (nIndex == m_userIndex)
                                {//내가 했다. B
                                    m_bWaitMyReceive = false;

                                    // Credits the pending grids rather than the server list: two
                                    // pending grids add 2, and an empty pending list adds nothing.
                                    m_userRemoveCount += m_listUserGrid.Count;                  //2016.01.20 랜덤으로 성공했을 경우. 내놓은 자료블록 수량 증상   

                                    // Only a successful NPC-made pair credits the NPC, at two
                                    // blocks per pair.
                                    if (broadcastMessage.insteadNPC == true && broadcastMessage.pairedBlocksResult == "Success")
                                    {
                                        m_NPCRemoveCount += 2;
                                    }
									
                                    // The entry is replaced by Remove then Add, because Add throws
                                    // on an existing key.
                                    if(m_removedBlocksAllPlayers.ContainsKey(m_userIndex) == true) {
                                        m_removedBlocksAllPlayers.Remove(m_userIndex);
                                    }
                                    m_removedBlocksAllPlayers.Add(m_userIndex, m_userRemoveCount );

                                    // Clearing after counting keeps a pair from being credited
                                    // twice.
                                    m_listUserGrid.Clear();

                                    // Remaining blocks depend on the game type. Team co-op adds
                                    // this player's count to every recorded teammate tally and
                                    // subtracts from the total, so total 100, mine 20 and teammate
                                    // 30 give 50. One-on-one co-op does the same and also updates
                                    // the possession display. Boss co-op keeps the initial 0, and
                                    // other types read the local board.
                                    int nRemainBlockCount = 0;
                                    switch (ScenePuzzle.Instance.GameType)
                                    {
                                        case GameType.CooperationTeam:
                                            {
                                                int nCoopRemain = m_userRemoveCount;
                                                foreach (var item in m_removedBlocksAllPlayers)
                                                {
                                                    if (item.Key.Equals(m_userIndex) == false && this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                                    {
                                                        nCoopRemain += item.Value;
                                                    }
                                                }
                                                nRemainBlockCount = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                                                Debug.Log("내가 깬거 : " + m_userRemoveCount + " 같은팀이 깬거 : " + (nCoopRemain - m_userRemoveCount) + " 총남은갯수 : " + nRemainBlockCount);
                                            }
                                            break;

                                        case GameType.CooperationOneOnOne:
                                            {
                                                int nCoopRemain = m_userRemoveCount;
                                                foreach (var item in m_removedBlocksAllPlayers)
                                                {
                                                    if (item.Key.Equals(m_userIndex) == false && this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                                    {
                                                        nCoopRemain += item.Value;
                                                    }
                                                }
                                                nRemainBlockCount = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                                                ScenePuzzle.Instance.SetOneOnOneBlockPossession(m_userRemoveCount, nRemainBlockCount);

                                            }
                                            break;

                                        case GameType.CooperationBoss:
                                            {
                                                // 보스전일 경우에는 블럭 싸이즈가 바뀌면서 여기로 안타는걸로 수정.
                                                break;
                                            }
                                        default:
                                            {
                                                nRemainBlockCount = BoardManager.Instance.GetRemainTilesCount();
                                                break;
                                            }
                                    }
                                    
                                    // An NPC echo reports only the NPC count, and only on Success.
                                    // A player echo reports this player's count for any accepted
                                    // result.
                                    if (broadcastMessage.insteadNPC == true)
                                    {
                                        if (broadcastMessage.pairedBlocksResult == "Success")
                                        {
                                            sendProgress(m_NPCRemoveCount, nRemainBlockCount);
                                        }
                                    }
                                    else
                                    {
                                        sendProgress(m_userRemoveCount, nRemainBlockCount);
                                    }



                                    // The tally says nothing is left while the local board still
                                    // shows tiles, so the leftovers are cleared; the second test
                                    // keeps an empty board from being cleared.
                                    if (nRemainBlockCount == 0 && BoardManager.Instance.GetRemainTilesCount() != 0)                         //2016.1.14 BoardManager.Instance.GetRemainTilesCount() 값 체크를 안해줘서 혼자할때 근접승리시 블럭정리가 사라지는 버그 수정함.
                                    {
                                        Debug.Log("BoardManager.Instance.GetRemainTilesCount() " + BoardManager.Instance.GetRemainTilesCount());
                                        BoardManager.Instance.AllClearRemainBlock();
                                    }

                                    // Single blocks whose partners a teammate cleared first are
                                    // handed back as a rollback event keyed by this player's slot.
                                    if (m_listUserReviveGrid.Count > 0)
                                    {
                                        Dictionary<int, List<Grid>> reviveresultTable = new Dictionary<int, List<Grid>>();
                                        reviveresultTable.Add(m_userIndex, m_listUserReviveGrid);
                                        //서버 전송시 null 나오기 때문에 빈 테이블 생성.
                                        DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_ROLLBACK_GRIDS, new Dictionary<int, int>(), reviveresultTable, 0, 0, 0, this));
                                    }
                                }
                                else if(isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                {
                                    // A teammate's removal arrived while this player's own pair is
                                    // in flight, so each received pair is matched against the
                                    // pending pairs to find any overlap.
                                    if (m_bWaitMyReceive == true)
                                    {
                                        // Iterates a copy, because matching pairs are removed from
                                        // m_listUserGrid inside the loop.
                                        List<Grid> Clone_1 = new List<Grid>();

                                        for (int j = 0; j < m_listUserGrid.Count; j++)
                                        {
                                            Clone_1.Add(m_listUserGrid[j]);
                                        }

                                        Debug.Log("StoreGrid : " + Clone_1.Count +"removedGridList : " + removedGridList.Count);

                                        bool isFirstAdd = false; 
                                        bool isFirstRevive = false;
                                        bool isSecondAdd = false; 
                                        bool isSecondRevive = false;

                                        // Each received pair is checked against each pending pair.
                                        // If both blocks are shared, the pending pair is dropped
                                        // with nothing to restore. If one block is shared, the
                                        // pending pair is dropped and its other block is queued in
                                        // m_listUserReviveGrid. For example, pending (A,B) and
                                        // received (A,C) queue B.
                                        for (int k = 0; k < removedGridList.Count; k += 2)        //Grid         
                                        {
                                            Grid grid_even = removedGridList[k];
                                            Grid grid_odd = removedGridList[k + 1];

                                            for (int l = 0; l < Clone_1.Count; l += 2)
                                            {
                                                Grid clone_even = Clone_1[l];
                                                Grid clone_odd = Clone_1[l + 1];
                                                   
                                                if (grid_even.Equals(clone_even) || grid_even.Equals(clone_odd))          //짝수블럭이 같거나 같아졌을때 
                                                {       
                                 
                                                    if (grid_odd.Equals(clone_even) || grid_odd.Equals(clone_odd))      //홀수블럭이 짝블럭과 같으면 다 지워지는것!!!!!!! 다 냅둔다.
                                                    {
                                                        m_listUserGrid.Remove(clone_even);
                                                        m_listUserGrid.Remove(clone_odd);

                                                        Debug.Log(" All Cleared 1 ===========");

                                                    }
                                                    else if (grid_even.Equals(clone_even))                              //일치가 하나만 된다.
                                                    {
                                                        m_listUserGrid.Remove(clone_even);
                                                        m_listUserGrid.Remove(clone_odd);

                                                        m_listUserReviveGrid.Add(clone_odd);
                                                        Debug.Log(" One Cleared 1 ===========   " + clone_odd.Row + "   " + clone_odd.Column);
                                                        isFirstAdd = true;
                                                    }
                                                    else if (grid_even.Equals(clone_odd))
                                                    {
                                                        m_listUserGrid.Remove(clone_even);
                                                        m_listUserGrid.Remove(clone_odd);

                                                        m_listUserReviveGrid.Add(clone_even);
                                                        Debug.Log(" One Cleared 2 ===========   " + clone_even.Row + "   " + clone_even.Column);
                                                        isFirstRevive = true;
                                                    }
                                                }
                                                else if (grid_odd.Equals(clone_even) || grid_odd.Equals(clone_odd))
                                                {
                                                    if (grid_even.Equals(clone_even) || grid_even.Equals(clone_odd))
                                                    {
                                                        m_listUserGrid.Remove(clone_even);
                                                        m_listUserGrid.Remove(clone_odd);

                                                        Debug.Log(" All Cleared2 ===========");

                                                    }
                                                    else if (grid_odd.Equals(clone_even))
                                                    {
                                                        m_listUserGrid.Remove(clone_even);
                                                        m_listUserGrid.Remove(clone_odd);

                                                        m_listUserReviveGrid.Add(clone_odd);
                                                        Debug.Log(" One Cleared 3 ===========   " + clone_odd.Row + "   " + clone_odd.Column);
                                                        isSecondAdd = true;
                                                    }
                                                    else if (grid_odd.Equals(clone_odd))
                                                    {
                                                        m_listUserGrid.Remove(clone_even);
                                                        m_listUserGrid.Remove(clone_odd);

                                                        m_listUserReviveGrid.Add(clone_even);
                                                        Debug.Log(" One Cleared 4 ===========   " + clone_even.Row + "   " + clone_even.Column);
                                                        isSecondRevive = true;
                                                    }
                                                }
                                            }
                                        }

                                        // If all four single-match cases occur in one message, the
                                        // revive list is emptied.
                                        if (isFirstAdd == true && isFirstRevive == true && isSecondAdd == true && isSecondRevive == true)
                                        {
                                            m_listUserReviveGrid.Clear();
                                        }

                                        // The teammate's tally grows by every received grid,
                                        // whether or not it overlapped.
                                        int nSum_1 = removedGridList.Count;
                                        if (m_removedBlocksAllPlayers.ContainsKey(nIndex) == true)
                                        {
                                            nSum_1 += m_removedBlocksAllPlayers[nIndex];
                                            m_removedBlocksAllPlayers.Remove(nIndex);
                                        }
                                        m_removedBlocksAllPlayers.Add(nIndex, nSum_1);


                                        // The full received list goes out as RECEIVE_REMOVE_GRIDS
                                        // along with the broadcast's boss damage.
                                        if (this.isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                        {
                                            Dictionary<int, List<Grid>> resultTable = new Dictionary<int, List<Grid>>();
                                            resultTable.Add(nIndex, removedGridList);

                                            //서버 전송시 null 나오기 때문에 빈 테이블 생성.
                                            DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_GRIDS, new Dictionary<int, int>(), resultTable, 0, broadcastMessage.bossHitDamage, 0, this));
                                        }

                                        // One-on-one co-op refreshes the possession display from
                                        // the updated tallies.
                                        if (ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
                                        {
                                            int nCoopRemain = m_userRemoveCount;
                                            foreach (var item in m_removedBlocksAllPlayers)
                                            {
                                                if (item.Key.Equals(m_userIndex) == false && this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                                {
                                                    nCoopRemain += item.Value;
                                                }
                                            }
                                            int nRemainBlockCount = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                                            ScenePuzzle.Instance.SetOneOnOneBlockPossession(m_userRemoveCount, nRemainBlockCount);

                                        }
                                    }
                                    else
                                    {
                                        // No pair of this player's is pending, so the received
                                        // pairs are checked against the local board. A pair with
                                        // both tiles still valid is kept, and a pair with one or
                                        // both tiles already gone is only logged and dropped.
                                        List<Grid> pairGridList = new List<Grid>();
                                        List<Grid> validGridList = new List<Grid>();

                                        for (int k = 0; k < removedGridList.Count; k += 2)
                                        {
                                            Grid grid_even = removedGridList[k];
                                            Grid grid_odd = removedGridList[k + 1];

                                            pairGridList.Add(grid_even);
                                            pairGridList.Add(grid_odd);

                                            bool isValidEven = BoardManager.Instance.IsValidTile(grid_even);
                                            bool isValidOdd = BoardManager.Instance.IsValidTile(grid_odd);

                                            if (isValidEven == false && isValidOdd == false)
                                            {
                                                Debug.Log("############## All Creard ###########3");
                                            }
                                            else if ((isValidEven == false && isValidOdd == true) || (isValidEven == true && isValidOdd == false))
                                            {
                                                Debug.Log("############## One Creard ###########3");
                                            }
                                            else if (isValidEven == true && isValidOdd == true && this.isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                            {
                                                for (int l = 0; l < pairGridList.Count; l++)
                                                {
                                                    validGridList.Add(pairGridList[l]);
                                                }
                                            }

                                            pairGridList.Clear();
                                        }

                                        // Only the kept grids are added to the teammate's tally
                                        // and sent on.
                                        int nSum_2 = validGridList.Count;
                                        if (m_removedBlocksAllPlayers.ContainsKey(nIndex) == true)
                                        {
                                            nSum_2 += m_removedBlocksAllPlayers[nIndex];
                                            m_removedBlocksAllPlayers.Remove(nIndex);
                                        }
                                        m_removedBlocksAllPlayers.Add(nIndex, nSum_2);


                                        if (this.isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                        {
                                            Dictionary<int, List<Grid>> validResultTable = new Dictionary<int, List<Grid>>();
                                            validResultTable.Add(nIndex, validGridList);

                                            //서버 전송시 null 나오기 때문에 빈 테이블 생성.
                                            DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_GRIDS, new Dictionary<int, int>(), validResultTable, 0, broadcastMessage.bossHitDamage, 0, this));
                                        }

                                        if (ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
                                        {
                                            int nCoopRemain = m_userRemoveCount;
                                            foreach (var item in m_removedBlocksAllPlayers)
                                            {
                                                if (item.Key.Equals(m_userIndex) == false && this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                                {
                                                    nCoopRemain += item.Value;
                                                }
                                            }
                                            int nRemainBlockCount = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                                            ScenePuzzle.Instance.SetOneOnOneBlockPossession(m_userRemoveCount, nRemainBlockCount);

                                        }
                                    }
                                }                                
                            }
                            else if (broadcastMessage.pairedBlocksResult == "DifferentBlock")
                            {//실패했다.                                
                                // A rejected pair from this player: its pending grids are sent
                                // back as a rollback event so the tiles return.
                                if (nIndex == m_userIndex)
                                {
                                    m_bWaitMyReceive = false;
                                    if (m_listUserGrid.Count > 0)                           //2016.01.22  실패했을때도 이포인트를 넣어줘야한다. 포지틔션 기준이기때문에.           
                                    {
                                        Dictionary<int, List<Grid>> Resetresult = new Dictionary<int, List<Grid>>();
                                        Resetresult.Add(m_userIndex, m_listUserGrid);

                                        //서버 전송시 null 나오기 때문에 빈 테이블 생성.
                                        DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_ROLLBACK_GRIDS, new Dictionary<int, int>(), Resetresult, 0, 0, 0, this));
                                    }
                                }
                            }
                            #endregion
                        }
                        break;
					
                    //////////////////////////////////////////////////////////////////////////
                    // Lost Connected
                    case BoradcastType.InvalidGame:
                        {
                            // Any InvalidGame broadcast makes this component dispatch "destroy".
                            DispatchEvent(new BaseEvent("destroy", this));
                        }
                        break;
                    //////////////////////////////////////////////////////////////////////////
                    case BoradcastType.NextStageByCoop:
                        {
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                            {
                            }
                            break;
                        }
                    // A teammate's automatic shuffle. The original and converted grids are rebuilt
                    // into PuzzleData, and a copy is kept as dummy data. If the new data has no
                    // playable pair, this client reshuffles locally; otherwise the board is reset
                    // with UI and input off until onInitializeBoardManager runs.
                    case BoradcastType.ShuffleAutoCoop:
                        {
                            if(isCommonCoopOrCoopSameTeamByMessageUserIndex(this.getIndexByID(broadcastMessage.mid)) == true)
                            {                                
                                int[,] caanvertdata = PuzzleUtility.ConvertJaggedArrayToDimArray(broadcastMessage.convertData);
                                int[,] originaldata = PuzzleUtility.ConvertJaggedArrayToDimArray(broadcastMessage.originData);
                                PuzzleData _newdata = PuzzleUtility.ConvertArrayToPuzzleDataByCooperation(originaldata, caanvertdata);   

                                BoardManager.Instance.g_PuzzleDummyData = _newdata.Clone;

                                Debug.Log(" BoradcastType.ShuffleAutoCoop  =========   "  +  BoardManager.Instance.PreCheckPairingTiles(_newdata.Data ));

                                Debug.Log(" BoradcastType.ShuffleAutoCoop  ##########   " + broadcastMessage.convertData);

                                Debug.Log(" BoradcastType.ShuffleAutoCoop  @@@@@@@@@@   " + broadcastMessage.originData);
                                        
                                
                                // PreCheckPairingTiles returning 0 means the new data holds no
                                // playable pair.
                                if (BoardManager.Instance.PreCheckPairingTiles(_newdata.Data) == 0)
                                {
                                    Debug.LogWarning("서버에서 (자동) 셔플데이터 온것이 짝이 맞는게 하나도 없습니다.");
                                    BoardManager.Instance.ShuffleForCoopPlayAuto_EX(false, true);
                                }
                                else
                                {
                                    // Registered before the reset, so the one-shot handler is in
                                    // place for the board's next "initialize" event.
                                    BoardManager.Instance.AddEventListener("initialize", this.onInitializeBoardManager);
                                    ScenePuzzle.Instance.GetPuzzleUI().Enable = false;
                                    BoardManager.Instance.SetEnable(false);
                                    BoardManager.Instance.ResetBoard(_newdata, true); 

                                    SoundManager.instance.play("se_14");
                                }
                              
                                

                            }
                        }
                        break;

                    // An item shuffle from a teammate always resets the board, even when the new
                    // data has no pair; that case is only logged.
                    case BoradcastType.ShuffleCoop: 
                        {
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                            {
                                int[,] caanvertdata = PuzzleUtility.ConvertJaggedArrayToDimArray(broadcastMessage.convertData);
                                int[,] originaldata = PuzzleUtility.ConvertJaggedArrayToDimArray(broadcastMessage.originData);
                                PuzzleData _newdata = PuzzleUtility.ConvertArrayToPuzzleDataByCooperation(originaldata, caanvertdata);

                                BoardManager.Instance.g_PuzzleDummyData = _newdata.Clone;

                                BoardManager.Instance.AddEventListener("initialize", this.onInitializeBoardManager);
                                ScenePuzzle.Instance.GetPuzzleUI().Enable = false;
                                BoardManager.Instance.SetEnable(false);
                                BoardManager.Instance.ResetBoard(_newdata, true);
                                
                                SoundManager.instance.play("se_14");

                                if (BoardManager.Instance.PreCheckPairingTiles(_newdata.Data) == 0)
                                {
                                    Debug.LogWarning("서버에서 (아이템) 셔플데이터 온것이 짝이 맞는게 하나도 없습니다.");
                                }
                            }
                        }
                        break;

                    // A teammate reconnected, so this client answers with the current stage index
                    // and both board arrays.
                    case BoradcastType.ReconnectByCoop:
                        {
                            Debug.Log("=============************ BoradcastType.ReconnectByCoop " + broadcastMessage.mid);
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (0 <= nIndex)
                            {
                                if (nIndex.Equals(m_userIndex) == false)
                                {
                                    if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                    {
                                        this.SendCurrentdBoardData(ScenePuzzle.Instance.GetCurrentStageIndex(), BoardManager.Instance.g_PuzzleData.RowData, BoardManager.Instance.g_PuzzleData.Data);
                                    }
                                }
                            }
                        }
                        break;

                    //현재 진행중인 보드 데이터를 강제 다운로드 또는 재접속시에 요청에 대한 처리 결과.
                    case BoradcastType.ReconnectCurrentBoardData:
                        {
                            Debug.Log("=============************ BoradcastType.ReconnectCurrentBoardData " + broadcastMessage.mid);
                            // A teammate's board snapshot replaces the local board, and the second
                            // ResetBoard argument is true only while the scene is paused.
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (0 <= nIndex)
                            {
                                if (nIndex.Equals(m_userIndex) == false)
                                {
                                    if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                    {
                                        int[,] rowdata = PuzzleUtility.ConvertJaggedArrayToDimArray(broadcastMessage.rowData);
                                        int[,] caanvertdata = PuzzleUtility.ConvertJaggedArrayToDimArray(broadcastMessage.convertData);

                                        PuzzleData _newdata = PuzzleUtility.ConvertArrayToPuzzleDataByCooperation(rowdata, caanvertdata);

                                        //자신의 조작이 아닌 서버에서 강제로 리스타트.
                                        BoardManager.Instance.AddEventListener("initialize", this.onInitializeBoardManager);

                                        if (ScenePuzzle.Instance.State == GameState.Pause)
                                        {
                                            BoardManager.Instance.ResetBoard(_newdata, true); //강제 리스타트 로딩 처리.
                                        }
                                        else
                                        {
                                            BoardManager.Instance.ResetBoard(_newdata, false);
                                        }
                                    }
                                }
                            }
                        }
                        break;


                    // Teammate boss damage is truncated to int before being added, so 12.7 adds
                    // 12.
                    case BoradcastType.BossStageHitDamage:
                        {
                            Debug.Log("=============************ BoradcastType.BossStageHitDamage " + broadcastMessage.mid);
                            int nIndex = this.getIndexByID(broadcastMessage.mid);
                            if (0 <= nIndex)
                            {
                                if (nIndex.Equals(m_userIndex) == false)
                                {
                                    if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                    {
                                        float nBossHitDamage = broadcastMessage.bossHitDamage;
                                        OtherAccumDamage += (int)nBossHitDamage;
                                        Debug.Log(" 다른 사람이 보스전 데미지 입힌다. : " + OtherAccumDamage);
                                    }
                                }
                            }
                        }
                        break;

                    // A teammate's completed shuffle moves the scene to GameState.Start.
                    case BoradcastType.CompleteShuffle:                        
                        {
                            int nIndex = getIndexByID(broadcastMessage.mid);
                            if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                            {
                                ScenePuzzle.Instance.State = GameState.Start;
                            }
                        }
                        break;
                    //////////////////////////////////////////////////////////////////////////
                    // Skill
                    case BoradcastType.UseActiveSkill:
                        {
                            // Decides whether this client applies the skill's effect through
                            // isMakeSkill, and in some modes tells the scene who sent the skill
                            // and who was hit. Modes not listed here keep isMakeSkill true.
                            int nIndex = getIndexByID(broadcastMessage.mid);
                            if (nIndex >= 0)
                            {
                                bool isMakeSkill = true;
                                // In team co-op, a teammate's skill is not applied here, while one
                                // from this player or from an opponent is.
                                if(SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_TEAM)
                                {
                                    if (nIndex.Equals(this.m_userIndex) == false)
                                    {
                                        if (isCommonCoopOrCoopSameTeamByMessageUserIndex(nIndex) == true)
                                        {
                                            isMakeSkill = false;
                                        }
                                    }
                                }
                                else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE)
                                {
                                    // In one-on-one co-op, only this player's own non-NPC skill is
                                    // skipped.
                                    if (nIndex == (this.m_userIndex) && broadcastMessage.insteadNPC == false)
                                    {
                                        //내가 사용했다.
                                        isMakeSkill = false;
                                    }
                                }
                                else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.TEAM)
                                {
                                    // Team PvP never applies the effect through this path. It
                                    // reports the sender and the receiving positions to the scene
                                    // instead, and the receivers are always the team opposite the
                                    // sender.
                                    List<int> list = new List<int>();
                                    int position = 0;

                                    if (nIndex.Equals(this.m_userIndex) == false)
                                    {
                                        if (isTeamPVPOrPVPSameTeamByMessageUserIndex(nIndex) == true)
                                        {
                                            isMakeSkill = false;

                                            //서버로 보내기 위한 작업. 
                                            //1.상대편에게 보낸 경우
                                            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
                                            {                                      
                                                if (isTeamPVPOrPVPSameTeamByMessageUserIndex(SharedPVPJoinData.instance.MatchState.players[i].position) == false)
                                                {
                                                    position = SharedPVPJoinData.instance.MatchState.players[i].position;

                                                    ScenePuzzle.Instance.SocketSetReceivePlayerSkillItemByIndex(position, nIndex, broadcastMessage.skillCode);

                                                    list.Add(position);
                                                }
                                            }

                                            ScenePuzzle.Instance.SocketSetSendPlayerSkillItemByIndex(nIndex, list, broadcastMessage.skillCode);

                                        }
                                        else                        //팀아이디가 같은 경우. 
                                        {
                                            for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
                                            {
                                                if (isTeamPVPOrPVPSameTeamByMessageUserIndex(SharedPVPJoinData.instance.MatchState.players[i].position) == true)
                                                {
                                                    position = SharedPVPJoinData.instance.MatchState.players[i].position;

                                                    ScenePuzzle.Instance.SocketSetReceivePlayerSkillItemByIndex(position, nIndex, broadcastMessage.skillCode);

                                                    list.Add(position);
                                                }
                                            }
                                            ScenePuzzle.Instance.SocketSetSendPlayerSkillItemByIndex(nIndex, list, broadcastMessage.skillCode);
                                        }
                                    }
                                    else
                                    {
                                        isMakeSkill = false;

                                        for (int i = 0; i < SharedPVPJoinData.instance.MatchState.players.Length; i++)
                                        {                                      
                                            if (isTeamPVPOrPVPSameTeamByMessageUserIndex(SharedPVPJoinData.instance.MatchState.players[i].position) == false)
                                            {
                                                position = SharedPVPJoinData.instance.MatchState.players[i].position;

                                                ScenePuzzle.Instance.SocketSetReceivePlayerSkillItemByIndex(position, nIndex, broadcastMessage.skillCode);

                                                list.Add(position);
                                            }
                                        }

                                        ScenePuzzle.Instance.SocketSetSendPlayerSkillItemByIndex(nIndex, list, broadcastMessage.skillCode);
                                    }
                                   
                                }
                                else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR)
                                {
                                    // In four-player mode, only the chosen receiver applies the
                                    // effect, and every client records the sender and the
                                    // receiver.
                                    if (broadcastMessage.receiveMid != Player.instance.m.mid)
                                    {
                                        isMakeSkill = false;

                                        Debug.Log(" 나는 스킬을 맞지 않았다. 야호~~~~~ " + broadcastMessage.receiveMid);
                                    }
                                    else
                                    {
                                        Debug.Log(" 재수없어서 스킬을 맞았다.. ㅠㅠ~~~~~ " + broadcastMessage.receiveMid);
                                    }


                                    List<int> list = new List<int>();
                                    int hitPosition = getIndexByID(broadcastMessage.receiveMid);
                                    
                                    list.Add(hitPosition);

                                    ScenePuzzle.Instance.SocketSetSendPlayerSkillItemByIndex(nIndex, list, broadcastMessage.skillCode);
                                    ScenePuzzle.Instance.SocketSetReceivePlayerSkillItemByIndex(hitPosition, nIndex, broadcastMessage.skillCode);                                
                                }
                                //2016.1.19 Normal Game Skill  ========================================================================\\
                                else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.ONE || SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NORMAL_MATCH)
                                {
                                    // In one-on-one PvP and normal match, the receiver is the
                                    // other of slots 0 and 1: sender 0 hits 1, and any other
                                    // sender hits 0. Only a client that is not the sender applies
                                    // the effect.
                                    if (nIndex.Equals(this.m_userIndex) == true)
                                    {
                                        isMakeSkill = false;
                                    }

                                    List<int> list = new List<int>();
                                    int hitPosition = default(int);

                                    if (nIndex == 0)
                                    {
                                        hitPosition = 1;
                                    }
                                    else
                                    {
                                        hitPosition = 0;
                                    }

                                    list.Add(hitPosition);

                                    ScenePuzzle.Instance.SocketSetSendPlayerSkillItemByIndex(nIndex, list, broadcastMessage.skillCode);
                                    ScenePuzzle.Instance.SocketSetReceivePlayerSkillItemByIndex(hitPosition, nIndex, broadcastMessage.skillCode);   
                                
                                }
                                //2016.1.19 ======================================================================================= //
                                   


                                if (isMakeSkill == true)
                                {
                                    // Applies the effect using the broadcast's skill code and
                                    // value.
                                    ScenePuzzle.Instance.HittedOtherUserActiveSkill(broadcastMessage.skillCode, broadcastMessage.skillValue);
                                }
                            }
                        }
                        break;
                    //////////////////////////////////////////////////////////////////////////
                }
            }
        }

        /// <summary>
        /// Handles match-state notifications. Per-player removed counts are dispatched and merged
        /// into the tally, the state code is stored, and the state transitions set results and
        /// raise the finish, close, cancel and loading events.
        /// </summary>
        private void OnMatchStateChange(MatchServerMessage _socketMsg)
        {
            if ( _socketMsg.param.removedBlocks != null )
            {
                List<int> removedBlocksCountList = _socketMsg.param.removedBlocks;


                Dictionary<int, int> resultTable = new Dictionary<int, int>();
                // Counts are taken only while playing or paused; otherwise the table stays empty,
                // and neither the dispatch nor the tally merge below does anything with it.
                if (ScenePuzzle.Instance.State == GameState.Game || ScenePuzzle.Instance.State == GameState.Pause)
                {
                    for (int i = 0; i < removedBlocksCountList.Count; i++)
                    {
                        resultTable.Add(i, removedBlocksCountList[i]);
                    }
                }

                if (0 < resultTable.Count)
                {
                    if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.ONE) == true ||
                        SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.FOUR) == true ||
                        SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.TEAM) == true ||
                        SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.NORMAL_MATCH) == true ||
                        SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_BOSS) == true)
                    {
                        // Boss co-op gets its own event type, and the competitive modes get the
                        // raw slot table.
                        if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_BOSS) == true)
                        {
                            DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_BLOCKS_COUNT_BOSS, resultTable, new Dictionary<int, List<Grid>>(), 0, 0, 0, this));
                        }
                        else
                        {
                            DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_BLOCKS_COUNT, resultTable, new Dictionary<int, List<Grid>>(), 0, 0, 0, this));
                        }
                    }
                    else if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_NORMAL) == true ||
                                SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true)
                    {
                        // Team co-op sums counts by team index floor(position / 2): positions 0 to
                        // 3 removing 10, 15, 8 and 12 give team 0 = 25 and team 1 = 20.
                        if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true)
                        {
                            //0, 1 -> Team a : 0, 1.   2,3
                            Dictionary<int, int> teamCoopTable = new Dictionary<int, int>();
                            StringBuilder sb = new StringBuilder();
                            foreach (var item in resultTable)
                            {
                                int nPosition = SharedPVPJoinData.instance.MatchState.players[item.Key].position;
                                int nTeamIndex = Mathf.FloorToInt(nPosition * 0.5f);
                                int nBlockCount = item.Value;
                                if (teamCoopTable.ContainsKey(nTeamIndex) == true)
                                {
                                    nBlockCount += teamCoopTable[nTeamIndex];
                                    teamCoopTable.Remove(nTeamIndex);
                                }
                                teamCoopTable.Add(nTeamIndex, nBlockCount);
                            }

                            Debug.Log(" 0번 팀 깬 갯수 " + teamCoopTable[0] + " 1번 팀 깬 갯수 : " + teamCoopTable[1]);

                            DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_BLOCKS_COUNT, teamCoopTable, new Dictionary<int, List<Grid>>(), 0, 0, 0, this));
                        }
                   }
                }

                // In competitive modes, the local tally takes the server's values, replacing any
                // entry that differs.
                if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.ONE) == true ||
                    SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.FOUR) == true ||
                    SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.TEAM) == true ||
                    SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.NORMAL_MATCH) == true )
                {
                    #region typeF
                    foreach (var item in resultTable)
                    {
                        if (m_removedBlocksAllPlayers.ContainsKey(item.Key) == false ||
                                m_removedBlocksAllPlayers[item.Key] != item.Value)
                        {
                            if (m_removedBlocksAllPlayers.ContainsKey(item.Key) == true)
                            {
                                m_removedBlocksAllPlayers.Remove(item.Key);
                            }
                            m_removedBlocksAllPlayers.Add(item.Key, item.Value);
                        }
                    }
                    #endregion typeF
                }
            }
            else if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COMPETITION) == true)
            {
                // With no count list, competition mode reports how many users remain, but only
                // when that number is positive.
                if (0 < _socketMsg.param.remainUsers) 
                {
                    DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMAIN_USERS, new Dictionary<int, int>(), new Dictionary<int, List<Grid>>(), _socketMsg.param.remainUsers, 0, 0, this));
                }
            }

            // The code is stored before acting on it, so CurrentMatchStateCode already reflects it
            // during the dispatched events.
            if (_socketMsg.param.matchState != null)
            {
                m_currentMatachStateCode = _socketMsg.param.matchState.code;

                StringBuilder consoleLog = new StringBuilder();
                consoleLog.Append(">>> OnMatchStateChange] (");
                consoleLog.Append(_socketMsg.param.matchState.code.ToString());
                consoleLog.Append(")");

                switch (_socketMsg.param.matchState.code)
                {
                    case MatchStateCode.READY1:
                        break;
                    case MatchStateCode.COUNTDOWN:
                        break;
                    case MatchStateCode.PLAYING:
                        // PLAYING dispatches "initialize" to this component's listeners.
                        DispatchEvent(new BaseEvent("initialize", this));
                        break;
                    case MatchStateCode.END:
                        {

                            MonoConsole.highlight(consoleLog.ToString());

                            // Co-op normal and boss first take the result from the server's
                            // remaining blocks. Boss then overrides it below using the winner
                            // flags of players 0 and 1.
                            if (ScenePuzzle.Instance.GameType == GameType.CooperationBoss || ScenePuzzle.Instance.GameType == GameType.CooperationNormal) //협동모드일 경우.
                            {
                                if (_socketMsg.param.matchState.remainBlocks == 0)
                                {
                                    ScenePuzzle.Instance.socketCooperResult = SocketCoopResult.res_Clear;
                                }
                                else
                                {
                                    ScenePuzzle.Instance.socketCooperResult = SocketCoopResult.res_Failed;
                                }

                                // A cleared co-op normal game with tiles still on the local board
                                // clears them, so the board matches the result.
                                if (ScenePuzzle.Instance.GameType == GameType.CooperationNormal && ScenePuzzle.Instance.socketCooperResult == SocketCoopResult.res_Clear)
                                {
                                    if (BoardManager.Instance.GetRemainTilesCount() > 0)
                                    {
                                        MonoConsole.highlight("Warning!!!! Bombing the Remainb Block!! When Game is Fisnish, Block is Remained : " + BoardManager.Instance.GetRemainTilesCount());
                                        BoardManager.Instance.AllClearRemainBlock();
                                    }
                                }
                            }

                            if (ScenePuzzle.Instance.GameType == GameType.CooperationBoss)      //보스전 결과.
                            {
                                if (_socketMsg.param.matchState.players[0].winner == true || _socketMsg.param.matchState.players[1].winner == true) 
                                {
                                    ScenePuzzle.Instance.socketCooperResult = SocketCoopResult.res_Clear;
                                }
                                else
                                {
                                    ScenePuzzle.Instance.socketCooperResult = SocketCoopResult.res_Failed;
                                }
                                // On a cleared boss stage, any leftover local boss HP is forced to
                                // 0.
                                if (ScenePuzzle.Instance.socketCooperResult == SocketCoopResult.res_Clear)
                                {
                                    if (BossStageManager.Instance.RemainBossHP > 0)
                                    {
                                        Debug.LogWarning("Warning!!!! Boss HP is Not Zero!! " + BossStageManager.Instance.RemainBossHP);
                                        BossStageManager.Instance.RemainBossHP = 0;
                                    }
                                }
                            }
                             
                            //3.12. PVP방식 추가. ==============================\\

                            if (ScenePuzzle.Instance.GameType == GameType.PvP || ScenePuzzle.Instance.GameType == GameType.Team || ScenePuzzle.Instance.GameType == GameType.StageMatch)     //StageMatch는 쓰이지 않지만 셋팅을 해준다.
                            {
                                // The first player whose removed count reaches the stage total
                                // gets the forced last-character move, and the loop stops there.
                                // With a total of 100 and player 2 at 100, the call is
                                // SetForcedLastCharacterMove(2).
                                for (int i = 0; i < _socketMsg.param.matchState.players.Count; i++)
                                {
                                    CALROTRO.Model.MatchPlayer player = _socketMsg.param.matchState.players[i];
                                    if (player.removedBlocks >= ScenePuzzle.Instance.GetTotalBlockCount())
                                    {
                                        ScenePuzzle.Instance.SetForcedLastCharacterMove(i);             

                                        break;      //마지막 블록을 제거하고 게임이 끝났을 때만 타야한다!.
                                    }
                                }
                            }

                            //3.12. PVP방식 추가. ==============================//


                            if (ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
                            {
                                // One-on-one co-op clears local leftovers when the server says
                                // none remain.
                                if (_socketMsg.param.matchState.remainBlocks == 0 && BoardManager.Instance.GetRemainTilesCount() > 0)       
                                {
                                    Debug.LogWarning("Warning!!!! Bombing the Remainb Block!! When Game is Fisnish, Block is Remained : " + BoardManager.Instance.GetRemainTilesCount());
                                    BoardManager.Instance.AllClearRemainBlock();
                                }
                            }

                            // "finish" goes out for every game type; competition also resets the
                            // socket client afterwards.
                            DispatchEvent(new BaseEvent("finish", this));

                            if (ScenePuzzle.Instance.GameType.Equals(GameType.Competition) == true)
                            {
                                WebSocketClient.instance.reset();
                            }
                        }
                        break;
                    case MatchStateCode.WAITING_REMATCH:
                    case MatchStateCode.CLOSED:
                        {

                            // CLOSED always resets the client. The first of these two states
                            // dispatches "close"; after that only CLOSED dispatches "cancel", and
                            // a later WAITING_REMATCH does nothing.
                            MonoConsole.highlight(consoleLog.ToString() + "isResponse : " + this.m_isResponseSave);
                            //2016.1.31 로비 나가야 될떄는 CLOSE 상태를 호출한다.
                            if (_socketMsg.param.matchState.code.Equals(MatchStateCode.CLOSED) == true)
                            {
                                WebSocketClient.instance.reset();
                            }
                            
                            if (this.m_isResponseSave == false)
                            {
                                this.m_isResponseSave = true;
                                DispatchEvent(new BaseEvent("close", this));
                            }
                            else 
                            {
                                //2016.1.31 CLOSE 일때 방나가기에 대한 처리.
                                if (_socketMsg.param.matchState.code.Equals(MatchStateCode.CLOSED) == true)
                                {
                                    Debug.Log("CLOSE");
                                    DispatchEvent(new BaseEvent("cancel", this));
                                }
                            }
                        }
                        break;
                    case MatchStateCode.REMATCH:
                        {
                            // REMATCH resets the client and then dispatches "loading".
                            WebSocketClient.instance.reset();

                            DispatchEvent(new BaseEvent("loading", this));
                        }
                        break;
                    default:
                        consoleLog.Append(" is Not defined!!!!!!!!");
                        Debug.Log(consoleLog.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Reports NPC progress on a two-slot layout: this player's count goes to its own slot (0
        /// or 1), and the NPC's count plus nRemoveNPCCount goes to the other. For example,
        /// m_userIndex 1 with 10 own and 6 NPC, at the default 2, gives {1:10, 0:8}. Nothing
        /// happens while a shuffle is in progress.
        /// </summary>
        public void SetRemovedBlockByNPCManager( int nRemoveNPCCount = 2 )
        {
            //2016.1.29 버그 수정.
            if (BoardManager.Instance.IsShuffling == true) return;

            Dictionary<int, int> resultTable = new Dictionary<int, int>();

            if (m_userIndex == 0)
            {
                resultTable.Add(0, m_userRemoveCount);
                resultTable.Add(1, m_NPCRemoveCount + nRemoveNPCCount);
            }
            else
            {
                resultTable.Add(1, m_userRemoveCount);
                resultTable.Add(0, m_NPCRemoveCount + nRemoveNPCCount);
            }
           
            if (0 < resultTable.Count)
            {
                if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_NORMAL) == true ||
                        SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_BOSS) == true ||
                            SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true ||
                                SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE) == true)
                {
                    // Team co-op also sends per-team sums, built the same way as in
                    // OnMatchStateChange.
                    if (SharedPVPJoinData.instance.pvpMode.Equals(SharedPVPJoinData.PVPMode.COOPERATION_TEAM) == true)
                    {
                        //0, 1 -> Team a : 0, 1.   2,3
                        Dictionary<int, int> teamCoopTable = new Dictionary<int, int>();
                        foreach (var item in resultTable)
                        {
                            int nPosition = SharedPVPJoinData.instance.MatchState.players[item.Key].position;
                            int nTeamIndex = Mathf.FloorToInt(nPosition * 0.5f);
                            int nBlockCount = item.Value;
                            if (teamCoopTable.ContainsKey(nTeamIndex) == true)
                            {
                                nBlockCount += teamCoopTable[nTeamIndex];
                                teamCoopTable.Remove(nTeamIndex);
                            }
                            teamCoopTable.Add(nTeamIndex, nBlockCount);
                        }

                        Debug.Log(" 0번 팀 깬 갯수 " + (teamCoopTable.ContainsKey(0) ? teamCoopTable[0] : 0) + " 1번 팀 깬 갯수 : " + (teamCoopTable.ContainsKey(1) ? teamCoopTable[1] : 0));

                        DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_BLOCKS_COUNT, teamCoopTable, new Dictionary<int, List<Grid>>(), 0, 0, 0, this));
                    }
                    
                    // For slots flagged as NPC, the increase over the recorded tally becomes the
                    // NPC's removal, so recorded 6 and new 8 give 2. Slots with no increase, or
                    // not on this team, are left out.
                    if (SharedPVPJoinData.instance.MatchState.players != null)
                    {
                        Dictionary<int, int> npcRemovedBlocksTable = new Dictionary<int, int>();
                        foreach (var item in resultTable)
                        {
                            if (isLeaveOrNPCByIndex(item.Key) == true)
                            {
                                if (m_removedBlocksAllPlayers.ContainsKey(item.Key) == false ||
                                        m_removedBlocksAllPlayers[item.Key] < item.Value)
                                {
                                    int nRemainCount = item.Value;
                                    if (m_removedBlocksAllPlayers.ContainsKey(item.Key) == true)
                                    {
                                        nRemainCount -= m_removedBlocksAllPlayers[item.Key];
                                    }

                                    if (0 < nRemainCount)
                                    {
                                        if (this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                        {
                                            npcRemovedBlocksTable.Add(item.Key, nRemainCount);
                                        }
                                    }
                                }
                            }
                        }
                        // By default the remaining count is board tiles minus the summed NPC
                        // increases, floored at 0. Co-op team and one-on-one instead use the total
                        // minus all recorded same-team tallies, read before this call updates
                        // them.
                        if (0 < npcRemovedBlocksTable.Count)
                        {
                            int nRemainBlockCount = 0;
                            foreach (var item in npcRemovedBlocksTable)
                            {
                                nRemainBlockCount += item.Value;
                            }


                            int nSum = 0;
                            switch (ScenePuzzle.Instance.GameType)
                            {
                                case GameType.CooperationTeam:
                                    {
                                        int nCoopRemain = 0;
                                        foreach (var item in m_removedBlocksAllPlayers)
                                        {
                                            if (this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                            {
                                                nCoopRemain += item.Value;
                                            }
                                        }
                                        nSum = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                                    }
                                    break;

                                case GameType.CooperationOneOnOne:
                                    {
                                        int nCoopRemain = 0;
                                        foreach (var item in m_removedBlocksAllPlayers)
                                        {
                                            if (this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                                            {
                                                nCoopRemain += item.Value;
                                            }
                                        }
                                        nSum = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                                    }
                                    break;

                                default:
                                    {
                                        nSum = BoardManager.Instance.GetRemainTilesCount() - nRemainBlockCount;
                                        if (nSum < 0)
                                        {
                                            nSum = 0;
                                        }
                                    }
                                    break;
                            }
                            // The warning check and the RECEIVE_REMOVE_BLOCKS_COUNT_BY_NPC event
                            // come before the tally update below, so the deltas are measured
                            // against the old values.
                            this.checkSendWarning(nSum);
                            DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_REMOVE_BLOCKS_COUNT_BY_NPC, npcRemovedBlocksTable, new Dictionary<int, List<Grid>>(), 0, 0, 0, this));
                        }
                    }
                }
            }
            // Finally, every slot in the table is written into the shared tally, whatever the
            // mode.
            foreach (var item in resultTable)
            {
                if (m_removedBlocksAllPlayers.ContainsKey(item.Key) == false ||
                        m_removedBlocksAllPlayers[item.Key] != item.Value)
                {
                    if (m_removedBlocksAllPlayers.ContainsKey(item.Key) == true)
                    {
                        m_removedBlocksAllPlayers.Remove(item.Key);
                    }
                    m_removedBlocksAllPlayers.Add(item.Key, item.Value);
                }
            }
            resultTable.Clear();
        }

        /// <summary>
        /// Serializes the message to JSON and sends it as the "message" field of a broadcast call;
        /// OnBroadcast decodes that same field.
        /// </summary>
        private void sendBroadcaseMessage(SocketBroadcastMessage _message)
        {
            Hashtable doc = new Hashtable();
            doc.Add("message", JsonWriter.Serialize(_message));
            WebSocketClient.instance.Send(SOCKET_METHOD_BROADCAST, doc);
        }


        /// <summary>
        /// Always adds to m_userRemoveCount. Only a positive count during GameState.Game goes on to
        /// update the tally, run the warning check, send setProgress with removedBlocks alone, and
        /// dispatch "complete" carrying this GameObject.
        /// </summary>
        public void SendRemovedBlockCount(int _removedBlocksCount)
        {
            m_userRemoveCount += _removedBlocksCount;


            if (ScenePuzzle.Instance.State.Equals(GameState.Game) == true && 0 < _removedBlocksCount)
            {
                m_tempUserRemovedCount += _removedBlocksCount;
                if (m_removedBlocksAllPlayers.ContainsKey(m_userIndex) == true)
                {
                    m_removedBlocksAllPlayers.Remove(m_userIndex);
                }
                m_removedBlocksAllPlayers.Add(m_userIndex, m_tempUserRemovedCount);

                // The warning check sees the total minus the running count, or 0 once the board
                // reports finished.
                int tempRemainBlockCount = m_tempUserRemovedCount;
                if (BoardManager.Instance.IsFinished == true)
                {
                    tempRemainBlockCount = ScenePuzzle.Instance.GetTotalBlockCount();
                }

                this.checkSendWarning(ScenePuzzle.Instance.GetTotalBlockCount() - tempRemainBlockCount);

                Hashtable progressDoc = new Hashtable();
                progressDoc.Add("removedBlocks", m_userRemoveCount);

                WebSocketClient.instance.Send(SOCKET_METHOD_SET_PROGRESS, progressDoc);
                
                DispatchEvent(new BaseEvent("complete", this.gameObject));
            }
        }


        /// <summary>
        /// Broadcasts an item use; teammates react to Shuffle in OnBroadcast.
        /// </summary>
        public void SendUseItem( ItemType _itemType )
        {
            Debug.Log("========= SendUseItem ======= " +  _itemType );
            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendUseItem(_itemType));
        }

        /// <summary>
        /// A negative stage index is sent as 0. This path records the pair as pending, so its echo
        /// is reconciled in the PairedBlocks case.
        /// </summary>
        public void SendRemoveGridList(Dictionary<Grid, TileObject> _removeGridList, int nStageIndex = 0, int nBossAttackDamage = 0)
        {
            if (nStageIndex < 0)
            {
                nStageIndex = 0;
            }
            processSendRemoveGridList(_removeGridList, nStageIndex, false, nBossAttackDamage);
        }

        /// <summary>
        /// NPC removals take the list overload, which never touches the pending-pair state.
        /// </summary>
        public void SendRemoveGridListByNPC(List<Grid> _removeGridList, int nStageIndex = 0)
        {
            if (nStageIndex < 0)
            {
                nStageIndex = 0;
            }
            processSendRemoveGridList(_removeGridList, nStageIndex, true);
        }

        /// <summary>
        /// Starts the coroutine that broadcasts the next-stage message and dispatches "change"
        /// after a short delay.
        /// </summary>
        public void SendCompleteCurrentStageByCoop()
        {
            StartCoroutine(processSendNextStageByCoop());
        }

        /// <summary>
        /// StartCoroutine runs the coroutine up to its first yield immediately, so the broadcast
        /// goes out during this call; the same holds for the wrappers below.
        /// </summary>
        public void SendShuffleCoop()
        {
            StartCoroutine(processSendShuffleCoop());
        }

        public void SendShuffleCoopAuto(bool nInsteadNPC, int nAutoShuffleCounter)
        {
            StartCoroutine(processSendShuffleCoopAuto(nInsteadNPC, nAutoShuffleCounter));
        }
        /// <summary>
        /// Sends this player's own count together with a caller-supplied remaining value.
        /// </summary>
        public void SendSetProgressCheckEnd(int remainblock)
        {
            sendProgress(m_userRemoveCount, remainblock);
        }
        public void SendLeave()
        {
            WebSocketClient.instance.sendLeave();
        }

        /// <summary>
        /// See processSendUseActiveSkill for how the receiver is chosen.
        /// </summary>
        public void SendUseActiveSkill(string _code, float _value, bool bInsteadNPC = false)
        {
            StartCoroutine(processSendUseActiveSkill(_code, _value, bInsteadNPC));
        }

        public void SendReconnectByCoop()
        {
            StartCoroutine(processSendReconnectByCoop());
        }

        /// <summary>
        /// Used by the ReconnectByCoop case to answer a reconnecting teammate.
        /// </summary>
        public void SendCurrentdBoardData(int nCurrentStage,int[,] _rowData, int[,] _convertData)
        {
            StartCoroutine(processSendReconnectCurentBoardData(nCurrentStage, _rowData, _convertData));
        }

        /// <summary>
        /// NPC send path. It converts grids to row and column pairs, broadcasts them with damage 0,
        /// records this player's count, runs the warning check with a remaining count chosen by
        /// game type, and dispatches "complete". In team co-op, remaining is the total minus this
        /// player's and teammates' tallies, so 100 − 20 − 30 = 50.
        /// </summary>
        private void processSendRemoveGridList(List<Grid> _removeGridList, int nStageID, bool bNPCRemove)
        {
            List<int[]> removeGrids = new List<int[]>();
            for (int i = 0; i < _removeGridList.Count; i++)
            {
                removeGrids.Add(new int[] { _removeGridList[i].Row, _removeGridList[i].Column });
            }

            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendRemoveGridMessage(removeGrids, nStageID, bNPCRemove, 0));

            if (m_removedBlocksAllPlayers.ContainsKey(m_userIndex) == true)
            {
                m_removedBlocksAllPlayers.Remove(m_userIndex);
            }
            m_removedBlocksAllPlayers.Add(m_userIndex, m_userRemoveCount);

            int nRemainBlockCount = 0;
            switch (ScenePuzzle.Instance.GameType)
            {
                case GameType.CooperationBoss:                              //2016.1.27 블럭 순서 잡을 때 block = null Exception 제거.
                    {
                        nRemainBlockCount = BoardManager.Instance.GetRemainTilesCount();
                    }
                    break;

                case GameType.CooperationTeam:
                    {
                        int nCoopRemain = m_userRemoveCount;
                        foreach (var item in m_removedBlocksAllPlayers)
                        {
                            if (item.Key.Equals(m_userIndex) == false && this.isCommonCoopOrCoopSameTeamByMessageUserIndex(item.Key) == true)
                            {
                                nCoopRemain += item.Value;
                            }
                        }
                        nRemainBlockCount = ScenePuzzle.Instance.GetTotalBlockCount() - nCoopRemain;
                    }
                    break;

                default:
                    {
                        nRemainBlockCount = BoardManager.Instance.GetRemainTilesCount();
                    }
                    break;
            }
            this.checkSendWarning(nRemainBlockCount);

            DispatchEvent(new BaseEvent("complete", this.gameObject));
        }

        /// <summary>
        /// Player send path. It builds the same row and column list, plus one restore record per
        /// pair taken from consecutive entries in the dictionary's enumeration order. The caller
        /// must therefore supply an even number of entries with partners adjacent.
        /// </summary>
        private void processSendRemoveGridList(Dictionary<Grid, TileObject> _removeGridList, int nStageID, bool bNPCRemove, int nBossAttackDamage)
        {
            List<int[]> removeGrids = new List<int[]>();   
            List<int> removeFaceID_Even = new List<int>();
            List<Grid> test_removeFaceID_Even = new List<Grid>();

            foreach (var item in _removeGridList)
            {
                removeGrids.Add(new int[] { item.Key.Row, item.Key.Column });    
                test_removeFaceID_Even.Add(item.Key);
                removeFaceID_Even.Add(item.Value.FaceID);               
            }


            m_RestoreRemovedGridInfoList.Clear();
            for (int i = 0; i < test_removeFaceID_Even.Count; i+=2 )
            {
                RestoreRemoveGridInfo restore;
                // Each record keeps the face ID of the pair's first tile and both of its grids.
                restore.iFaceID = removeFaceID_Even[i];
                restore.RemovedGrid = new List<Grid>() { test_removeFaceID_Even[i], test_removeFaceID_Even[i + 1] };
                m_RestoreRemovedGridInfoList.Add(restore);
            }

            // Marks the pair as in flight and copies its grids into m_listUserGrid before the
            // broadcast, so the echo handled in OnBroadcast finds them.
            if (bNPCRemove == false)
            {
                m_bWaitMyReceive = true;                                                    //2016.1.14 역환성 알고리즘 . 1.

                m_listUserGrid.Clear();

                foreach (var item in _removeGridList)
                {
                    m_listUserGrid.Add(item.Key);
                }  
            }

            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendRemoveGridMessage(removeGrids, nStageID, bNPCRemove, nBossAttackDamage));
        }

        /// <summary>
        /// Waits a quarter second of scaled game time after broadcasting before dispatching
        /// "change".
        /// </summary>
        private IEnumerator processSendNextStageByCoop()
        {
            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendNextStageMessage());
            yield return new WaitForSeconds(0.25f);

            DispatchEvent(new BaseEvent("change", this));
            yield return null;
        }

        private IEnumerator processSendShuffleCoop()
        {
            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendShuffleCoop());
            yield return null;
        }

        private IEnumerator processSendShuffleCoopAuto(bool bInsteadNPC, int nAutoShuffleCounter)
        {
            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendShuffleCoopAuto(bInsteadNPC, nAutoShuffleCounter));
            yield return null;
        }

        /// <summary>
        /// In four-player mode, a random slot from 0 to 3 is drawn as receiver and redrawn while it
        /// equals this player's slot; other modes send an empty receiver.
        /// </summary>
        private IEnumerator processSendUseActiveSkill(string _code, float _value, bool bInsteadNPC)
        {

            if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR)
            {
                int nRandomIndex = UnityEngine.Random.Range(0, 4);

                while(nRandomIndex == m_userIndex)
                {
                    nRandomIndex = UnityEngine.Random.Range(0, 4);
                }

                string nReceiveMid = SharedPVPJoinData.instance.MatchState.players[nRandomIndex].mid;

                Debug.Log(" 스킬을 받을 ID ================== " + nReceiveMid);

                sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendUseActiveSkillMessage(_code, _value, bInsteadNPC, nReceiveMid));
            }
            else
            {
                sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendUseActiveSkillMessage(_code, _value, bInsteadNPC, string.Empty));
            }

            yield return null;
        }


        private IEnumerator processSendReconnectByCoop()
        {
            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendReconnectByCoopMessage());
            yield return null;
        } 
        
     
        private IEnumerator processSendReconnectCurentBoardData(int nCurrentstage, int[,] _rowData, int[,] _convertData)
        {
            sendBroadcaseMessage(SocketBroadcastMessageFactory.CreateSendCurrentBoardDataMessage(nCurrentstage, _rowData, _convertData));
            yield return null;
        }

        /// <summary>
        /// Progress call that carries both the removed and the remaining counts.
        /// </summary>
        private void sendProgress(int _removedBlocks, int _remainBlocks)
        {
            Hashtable progressDoc = new Hashtable();
            progressDoc.Add("removedBlocks", _removedBlocks);
            progressDoc.Add("remainBlocks", _remainBlocks);

            WebSocketClient.instance.Send(SOCKET_METHOD_SET_PROGRESS, progressDoc);
            Debug.Log(">>>>> send progress (" + _removedBlocks + " / " + _remainBlocks + ")");
        }

        /// <summary>
        /// Boss co-op reuses the progress call, putting damage in the removedBlocks field and
        /// remaining HP in remainBlocks.
        /// </summary>
        public void DoSendProgressByBossCoop(int _nDamage, int _nRemainHP)
        {
            sendProgress(_nDamage, _nRemainHP);
        }
    }
}
