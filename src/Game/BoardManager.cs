/*
 * Runs a tile-matching puzzle board in Unity. The logical board lives in a PuzzleData, and a pool
 * of 143 TileObject views is kept in a dictionary keyed by Grid. Touches become tile selections;
 * FindMapData path searches decide whether two same-face tiles connect, and matched pairs are
 * removed by the validSelectedTiles coroutine, which also runs combos, effects, sounds, passive
 * skills, mission checks and the no-move fallback. m_pairedGridList caches currently connectable
 * pairs; checkPairingTiles refreshes it after each change, and hints, NPC removals and the no-move
 * check all read it. Initialize (through ResetBoard) must run before play: it places tiles hidden
 * and pauses the board. Resume or ResumeStart then shows the tiles, and the last tile's "opentile"
 * event re-enables input. In cooperation modes, removals, rollbacks and shuffles arrive as socket
 * events and are replayed locally without being dispatched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Singleton reached through BoardManager.Instance; raises TILE_PAIRED, COMPLETE, "open",
    /// "initialize" and "confirm" events through DispatchEvent for other game code.
    /// </summary>
    public class BoardManager : SingletonMonoDispatchObject<BoardManager>
    {
                /// <summary>
                /// Delay in seconds (50 ms) before invalidSelectedTiles stops selection effects and
                /// shakes a mismatched pair.
                /// </summary>
                private const float TIME_DISTINGUISH = 50 * 0.001f;
        /// <summary>
        /// Delay in seconds (100 ms) that validSelectedTiles waits after drawing the guide line
        /// before tiles are removed; also the guide line's own duration and the pause before
        /// invalidSelectedTiles re-covers Hidden faces.
        /// </summary>
        private const float TIME_RESTORE = 100 * 0.001f;

                                        /// <summary>
                                        /// Base combo window in seconds; distinguishSelectedTile
                                        /// adds getEquipEasyComboValue to it, and _onUpdate counts
                                        /// m_remainComboTime down and drops the combo at zero.
                                        /// </summary>
                                        private const float TIME_COMBO = 1.5f;

                /// <summary>
                /// Seconds between steps of the shadow-tile cycle run by processShadowTiles from
                /// _onUpdate.
                /// </summary>
                private const float TIME_SHADOW = 2f;

                private const int BONUS_HAMMER_COMBONUM = 7;

                /// <summary>
                /// Combo count at which validSelectedTiles plays the Combo10 effect and resets
                /// m_currentCombo to 0; the same value is added as a base offset to every resting
                /// tile depth.
                /// </summary>
                private const int SKILL_ACTIVE_COMBONUM = 10;

                                /// <summary>
                                /// Seconds of accumulated idle time (no own pair removed) before
                                /// UpdateCheckTime fires DoUnbreakBlockHint; counting happens only
                                /// while m_bUnbrokenHintFlag is set.
                                /// </summary>
                                private const float TIME_UNBROKEN_HINT = 10f;

        /// <summary>
        /// Tile prefab instantiated once per pool slot in _onAwake; views are reused from the pool,
        /// never created during play.
        /// </summary>
        public TileObject Prefab_Tile;
        public GameObject Prefab_BoardEdge;
        /// <summary>
        /// Edge view created hidden in _onAwake; PlayBoardEdgeAni shows it only if a placed tile
        /// carried face 9002.
        /// </summary>
        private BoardEdge m_objBoardEdge;


        /// <summary>
        /// Set when the board empties or a rope/ghost mission ends; cleared by ResetBoard.
        /// </summary>
        private bool m_isFinished;


        /// <summary>
        /// True while tiles are hidden (after ResetBoard with hiding, Pause or a shuffle);
        /// _onUpdate skips timers while set, and DelayedOpenTile clears it once the last tile has
        /// opened.
        /// </summary>
        private bool m_isPause;


        /// <summary>
        /// Gates touch handling in onMouseEvent and local shuffles; written only through SetEnable.
        /// </summary>
        private bool m_isEnable;


        /// <summary>
        /// Armed by HammerByItem; the next valid tap removes the tapped tile plus a same-face tile,
        /// then it clears.
        /// </summary>
        private bool m_isHammering;

                /// <summary>
                /// Pair combo counter; incremented per own pair inside the combo window, reset to 0
                /// on reaching SKILL_ACTIVE_COMBONUM and on timeout.
                /// </summary>
                private short m_currentCombo;

                /// <summary>
                /// Continuous combo counter; unlike m_currentCombo it is not reset at 10, only on
                /// timeout, so it drives the every-7th hammer bonus, the combo display and the
                /// combo sounds.
                /// </summary>
                private short m_continuityCombo;
        /// <summary>
        /// Value of m_continuityCombo after the previous removal; when a removal leaves the count
        /// unchanged (hammer, bomb, received or NPC removals), the combo display and combo sound
        /// are skipped.
        /// </summary>
        private short m_PrevcontinuityCombo;

                /// <summary>
                /// Counts every own pair made inside the combo rules; reset only by Initialize and
                /// _onAwake.
                /// </summary>
                private short m_totalCombo;

                /// <summary>
                /// Index into the current shadow-tile list marking the one shadow tile that
                /// processShadowTiles keeps uncovered.
                /// </summary>
                private short m_shadowIndex;

                /// <summary>
                /// Seconds left in the combo window; only counted down while m_currentCombo is
                /// above 0.
                /// </summary>
                private float m_remainComboTime;

                /// <summary>
                /// Seconds to the next shadow-cycle step; 0 means the cycle is idle.
                /// </summary>
                private float m_remainShadowTime;

        /// <summary>
        /// Rope and ghost mission block counts copied from the play map in Initialize, or 0 for
        /// other sub types.
        /// </summary>
        private int m_ropeBlockCount;
        private int m_ghostBlockCount;

                /// <summary>
                /// Screen size divided by ResolutionRatio, refreshed in every ResetBoard;
                /// onMouseEvent subtracts half of it to make touch pixels centre-relative.
                /// </summary>
                private Vector2 m_screenSize;

                /// <summary>
                /// Board panel local position captured in _onAwake; subtracted from touches and
                /// added to the combo popup position.
                /// </summary>
                private Vector2 m_puzzleBoardPos;

                /// <summary>
                /// Combo popup found under the "ComboPanel" child; the floating-combo prefab is
                /// parented next to it.
                /// </summary>
                private ComboAnimation m_comboAnimation;

                /// <summary>
                /// Free tile views; placementTileByGrid takes from the front, restoreTileByGrid
                /// appends.
                /// </summary>
                private List<TileObject> m_tileObjPool;

                /// <summary>
                /// Views currently on the board; a grid has an entry only while placed, and every
                /// entry came from m_tileObjPool.
                /// </summary>
                private Dictionary<Grid, TileObject> m_usedTileObjList;

                private PuzzleUI m_puzzleUI;

                /// <summary>
                /// Authoritative board data; ResetBoard replaces the object, and removals, shuffles
                /// and rollbacks edit it in place.
                /// </summary>
                private PuzzleData m_puzzleData;

                /// <summary>
                /// Snapshot of the board taken at ResetBoard and after a completed shuffle;
                /// processReceiveRollbackBlocks copies removed tiles back from it.
                /// </summary>
                private PuzzleData m_puzzleDummyData;

                /// <summary>
                /// Grids the player has selected; touch handling keeps at most two here at once.
                /// </summary>
                private List<Grid> m_selectedGridList;

                /// <summary>
                /// The two grids of the active hint; restoreHintGrids empties it.
                /// </summary>
                private List<Grid> m_hintGridList;

                /// <summary>
                /// Grids handed to pair validation after a double selection; emptied by
                /// unselectedTiles and as grids are removed.
                /// </summary>
                private List<Grid> m_distinguishGridList;

                /// <summary>
                /// Connectable pairs keyed first grid to partner; a grid is added only if it is
                /// neither a key nor a value already, so each grid sits in at most one pair.
                /// </summary>
                private Dictionary<Grid, Grid> m_pairedGridList;

        /// <summary>
        /// Set from the second continuous combo until the combo times out; passed to the guide line
        /// so combo links can be drawn differently.
        /// </summary>
        private bool m_bComboCheck;

                /// <summary>
                /// Enables the idle-time hint counter in UpdateCheckTime.
                /// </summary>
                private bool m_bUnbrokenHintFlag;

                /// <summary>
                /// Idle seconds counted by UpdateCheckTime; ResetUnbrokenTime zeroes it after each
                /// own removal.
                /// </summary>
                private float m_fAccumUnbrokenTime;

                /// <summary>
                /// Failed pair attempts; each failure pushes the new total to the UI through
                /// SetInfinityTimeGameRemainCount.
                /// </summary>
                private int m_nFailPairedCount;

                /// <summary>
                /// Set by placementTileByGrid when a tile with face 9002 is placed; read by
                /// PlayBoardEdgeAni.
                /// </summary>
                private bool m_bIsBoardEdge;

        private UITexture m_texPuzzleBG;

        /// <summary>
        /// InfinityTime selection memory: unselectedTiles stores a single selected grid and its
        /// face, and DelayedOpenTile re-selects it after the tiles reopen.
        /// </summary>
        private bool bCheckStoreSelect;
        private Grid gridStoreSelect;
        private int storedFaceID;


        /// <summary>
        /// True while a validSelectedTiles coroutine runs; CommandShuffle defers to m_CheckShuffle
        /// and the idle hint stays off meanwhile.
        /// </summary>
        private bool m_bBoardLock;

        /// <summary>
        /// Grids waiting for removal in validSelectedTiles; taps on them are ignored and the hammer
        /// skips them as partners.
        /// </summary>
        private List<Grid> m_listBoardLock;

        /// <summary>
        /// Wait in seconds after a shuffle before tiles are shown and before shuffle state is
        /// cleared.
        /// </summary>
        private const float TIME_SHUFFLE_BY_ONCE = 700 * 0.001f;


                /// <summary>
                /// Default seconds a hint stays visible.
                /// </summary>
                private const float TIME_HINT = 3f;




        /// <summary>
        /// Blocks input, hints, hammer and bomb; cleared at the end of processShuffle in single
        /// modes and by onCompleteShuffle in cooperation modes.
        /// </summary>
        private bool m_isShuffling;


        /// <summary>
        /// True from Hint or HintAuto until restoreHintGrids runs.
        /// </summary>
        private bool m_isHint;

        /// <summary>
        /// Shuffle request deferred by CommandShuffle while the board is locked; validSelectedTiles
        /// runs it after unlocking.
        /// </summary>
        private bool m_CheckShuffle;

        /// <summary>
        /// One-shot guard: the first unpaused _onUpdate sets it true whatever the outcome, so the
        /// cooperation end check runs only once.
        /// </summary>
        private bool _isSendProgressEnd = false;


        public bool BoardLock
        {
            get { return m_bBoardLock; }
        }

        /// <summary>
        /// Write-only access to the rollback snapshot.
        /// </summary>
        public PuzzleData g_PuzzleDummyData
        {
            set { m_puzzleDummyData = value; }
        }

        public PuzzleData g_PuzzleData
        {
            get { return m_puzzleData; }
        }

        public bool IsHammeringItem
        {
            get { return m_isHammering; }
        }

        public bool IsShuffling
        {
            get { return m_isShuffling; }
            set { m_isShuffling = value; }
        }

        public bool IsHint
        {
            get { return m_isHint; }
        }

        /// <summary>
        /// Toggles the idle hint counter from outside.
        /// </summary>
        public bool UnbrokenHinFlag
        {
            get { return m_bUnbrokenHintFlag; }
            set { m_bUnbrokenHintFlag = value; }
        }

        /// <summary>
        /// Read by other code alongside SetInfinityTimeGameRemainCount.
        /// </summary>
        public int FailPairedCount { get { return m_nFailPairedCount; } }


                /// <summary>
                /// Starts a round: clears combo, hint, hammer and shadow state, loads _data hidden
                /// and paused, and reads mission block counts for the current sub type.
                /// </summary>
                public void Initialize(PuzzleData _data, PuzzleUI _puzzleUI)
        {
            // Stored before ResetBoard because a no-pair board sends replacementTiles into
            // processShuffle, which sets m_puzzleUI.Enable.
            m_puzzleUI = _puzzleUI;

            m_isHint = false;

            m_isShuffling = false;

            m_bIsBoardEdge = false;

            m_isHammering = false;

            m_currentCombo = 0;
            m_continuityCombo = 0;
        	m_PrevcontinuityCombo = 0;
            m_totalCombo = 0;
            m_shadowIndex = 0;
            m_remainShadowTime = 0f;
            m_bComboCheck = false;
            m_fAccumUnbrokenTime = 0f;
            m_bUnbrokenHintFlag = false;

            m_nFailPairedCount = 0;

            // Hiding is passed as true, so non-Block tiles are placed hidden and m_isPause is set;
            // Resume or ResumeStart must follow to show them and reopen input.
            ResetBoard(_data, true);

            // Rope and ghost counts are taken only for their own sub type; other types store 0.
            if ( ScenePuzzle.Instance.GameTypeSub == StageIngameType.Type_GetRope)
            {
                RopeMissionBlockCount  = SharedIngameData.instance.playmap.ropeBlocks;
            }
            else
            {
                RopeMissionBlockCount  = 0;
            }

            if ( ScenePuzzle.Instance.GameTypeSub == StageIngameType.Type_CatchGhost)
            {
                GhostMissionBlockCount  = SharedIngameData.instance.playmap.ghostBlocks;
            }
            else
            {
                GhostMissionBlockCount  = 0;
            }
            // Created here, not in _onAwake, so Initialize must run before any touch or removal
            // reads the lock list.
            m_listBoardLock=new List<Grid>();
            
            m_selectedGridList.Clear();
                    }

        public void UnsetBoard()
        {
            m_isHammering = false;
        }

        /// <summary>
        /// Replaces the board with _data: clears selection, recycles every placed view, adopts
        /// _data and a clone as rollback snapshot, adds its pairs and re-places tiles.
        /// </summary>
        public void ResetBoard(PuzzleData _data, bool _isHiding = false)
        {
            // Runs before the data is cleared, because unselectedTiles reads tile types and the
            // selected views from the old board.
            unselectedTiles();

            m_isFinished = false;
            // The held objects are cleared before _data is adopted, so callers pass a separate
            // PuzzleData; the mission and boss-skill paths pass a Clone.
            m_puzzleData.Clear();
            m_puzzleDummyData.Clear();

                        // Recomputed on every reset so touch conversion follows the current screen
                        // size.
                        m_screenSize = new Vector2(Screen.width / ScenePuzzle.Instance.ResolutionRatio, Screen.height / ScenePuzzle.Instance.ResolutionRatio);

            // Keys are copied first because restoreTileByGrid removes entries from
            // m_usedTileObjList, which cannot change while it is enumerated.
            if (0 < m_usedTileObjList.Count)
            {
                List<Grid> restoreGridList = new List<Grid>();
                foreach (Grid key in m_usedTileObjList.Keys)
                {
                    restoreGridList.Add(key);
                }

                while (0 < restoreGridList.Count)
                {
                    Grid grid = restoreGridList[0];
                    restoreGridList.Remove(grid);
                    restoreTileByGrid(grid, 1);
                }
            }

            // The shadow countdown only starts when the new board has Shadow tiles; otherwise a
            // running countdown expires and processShadowTiles sets it to 0.
            if (_data.HasTileType(TileType.Shadow))
            {
                m_remainShadowTime = TIME_SHADOW;
            }

            m_puzzleData = _data;
            // Snapshot used later by rollbacks; taken from _data before any tile is removed.
            m_puzzleDummyData = _data.Clone;

            // Pairs are computed before placement so replacementTiles can test for a no-move board
            // right after its first yield.
            checkPairingTiles();

            // Unity runs a coroutine synchronously up to its first yield, so all tiles are placed
            // before ResetBoard returns; only the no-pair check runs a frame later.
            StartCoroutine(replacementTiles(_isHiding));

            // Set after StartCoroutine; with hiding the board stays paused until a tile fires
            // "opentile".
            m_isPause = _isHiding;
        }

                public bool IsFinished
        {
            get{ return m_isFinished; }
        }

                        /// <summary>
                        /// Only acts when not already paused; Resume undoes it by showing tiles
                        /// again.
                        /// </summary>
                        public void Pause()
        {
            if (m_isPause.Equals(false))
            {
                SetEnable(false);

                m_isPause = true;

                // Stops every coroutine on this object, including a pending removal, hint timer or
                // shuffle.
                StopAllCoroutines();


                // Guide lines of a pending removal or hint would otherwise stay visible over
                // hidden tiles.
                SingletonMonoDispatchObject<GuideLinerManager>.Instance.HideAll();

                // Lowers and shrinks each selected tile before unselectedTiles clears the list and
                // its effects.
                if (0 < m_selectedGridList.Count)
                {
                    foreach (Grid grid in m_selectedGridList)
                    {
                        interactingTileByGrid(grid, false);
                    }                    
                }

                unselectedTiles();

                // Block tiles stay visible while paused; Resume likewise never shows them, since
                // they were never hidden.
                foreach(KeyValuePair<Grid, TileObject>  gridTile in m_usedTileObjList){
                    if (!m_puzzleData.GetTileTypeByGrid(gridTile.Key).Equals(TileType.Block)){
                        gridTile.Value.Hide();
                    }                
                }
            }
        }

                /// <summary>
                /// Callback scheduled through DelayedDelegates by Resume and ResumeStart; param
                /// must be a TileObjectParams.
                /// </summary>
                public void DelayedShowTile(DelegateParameters param)
        {
            TileObjectParams delayedParam = (TileObjectParams)param;
            delayedParam.srcTile.Show();
        }

                        /// <summary>
                        /// Shows all non-Block tiles again with a wave delay, re-covers special
                        /// types and arms the last tile's "opentile" listener; m_isPause stays true
                        /// until that event reaches DelayedOpenTile.
                        /// </summary>
                        public void Resume()
        {
            if (m_isPause)
            {
                // Each tile is shown after 40 ms times (Row − 1): Row 1 at once, Row 6 after 0.2
                // s, giving a sweep along x.
                float shiftTime = 40 * 0.001f;
                int iSetTile = 0;
				foreach (KeyValuePair<Grid, TileObject> gridTile in m_usedTileObjList)
				{
					TileType tileType = m_puzzleData.GetTileTypeByGrid(gridTile.Key);
					if (!tileType.Equals(TileType.Block))
					{
						// Covered types get a fixed face id per type before showing, so their real
						// face stays hidden; Shadow keeps whatever face the shadow cycle left.
						switch (tileType)
						{
							case TileType.Hidden:
								gridTile.Value.FaceID = 1001;
								break;
							case TileType.Hidden_Once:
								gridTile.Value.FaceID = 1101;
								break;
							case TileType.Shadow:
								break;
							case TileType.Ghost_Blue:
								gridTile.Value.FaceID = 6401;
								break;
							case TileType.Ghost_Red:
								gridTile.Value.FaceID = 6402;
								break;
							case TileType.Ghost_Green:
								gridTile.Value.FaceID = 6403;
								break;	
						}
						// Counts non-Block tiles; the listener goes on the tile whose count equals
						// the remaining tile count including lockers, which is the last such tile
						// when both counts agree.
						iSetTile++;
						
						if (iSetTile == GetRemainTilesCountIncludeLocker())
						{
							Debug.Log("남은 갯수 : " + GetRemainTilesCountIncludeLocker() + "  " + iSetTile);
							gridTile.Value.AddEventListener("opentile", onOpenTile);
						}
						

                        // The show is delayed per tile, so "opentile" comes from the last tile
                        // counted, and the board unpauses only then.
                        DelayedDelegates.Add(new DelayedDelegateParameters(DelayedShowTile), new TileObjectParams(gridTile.Value), shiftTime * (gridTile.Key.Row - 1));
					}
				}

                // Cooperation modes need socket removals and rollbacks; the HasEventListener check
                // keeps repeated Resume calls from registering onSocket twice.
                if ( ScenePuzzle.Instance.GameType.Equals (GameType.CooperationNormal ) || ScenePuzzle.Instance.GameType.Equals (GameType.CooperationBoss )|| ScenePuzzle.Instance.GameType.Equals (GameType.CooperationTeam ) || ScenePuzzle.Instance.GameType.Equals (GameType.CooperationOneOnOne)  )
                {
                    if ( !SocketPassage.Instance.HasEventListener("socket", onSocket)  )
                        SocketPassage.Instance.AddEventListener("socket", onSocket);
                }
                    
                // Refreshes pairs after the pause, during which removals may have changed the
                // board.
                checkPairingTiles();
            }
        }

        /// <summary>
        /// Same showing sequence as Resume but without the m_isPause check, so it also works when
        /// the board is not marked paused.
        /// </summary>
        public void ResumeStart()
        {
            float shiftTime = 40 * 0.001f;
            int iSetTile = 0;
            foreach (KeyValuePair<Grid, TileObject> gridTile in m_usedTileObjList)
            {
                TileType tileType = m_puzzleData.GetTileTypeByGrid(gridTile.Key);
                if (!tileType.Equals(TileType.Block))
                {
                    switch (tileType)
                    {
                        case TileType.Hidden:
                            gridTile.Value.FaceID = 1001;
                            break;
                        case TileType.Hidden_Once:
                            gridTile.Value.FaceID = 1101;
                            break;
                        case TileType.Shadow:
                            break;
                        case TileType.Ghost_Blue:
                            gridTile.Value.FaceID = 6401;
                            break;
                        case TileType.Ghost_Red:
                            gridTile.Value.FaceID = 6402;
                            break;
                        case TileType.Ghost_Green:
                            gridTile.Value.FaceID = 6403;
                            break;	
                    }
                    iSetTile++;
						
                    if (iSetTile == GetRemainTilesCountIncludeLocker())
                    {
                        gridTile.Value.AddEventListener("opentile", onOpenTile);
                    }
						

                    DelayedDelegates.Add(new DelayedDelegateParameters(DelayedShowTile), new TileObjectParams(gridTile.Value), shiftTime * (gridTile.Key.Row - 1));
                }
            }

            if ( ScenePuzzle.Instance.GameType.Equals (GameType.CooperationNormal ) || ScenePuzzle.Instance.GameType.Equals (GameType.CooperationBoss )|| ScenePuzzle.Instance.GameType.Equals (GameType.CooperationTeam ) || ScenePuzzle.Instance.GameType.Equals (GameType.CooperationOneOnOne)  )
            {
                if ( !SocketPassage.Instance.HasEventListener("socket", onSocket)  )
                    SocketPassage.Instance.AddEventListener("socket", onSocket);
            }

            checkPairingTiles();
        }

        /// <summary>
        /// Writes only when the value changes.
        /// </summary>
        public void SetEnable(bool _enable)
        {
            if (m_isEnable.Equals(_enable).Equals(false))
            {
                m_isEnable = _enable;
            }
        }

        public bool GetEnable()
        {
            return m_isEnable;
        }

        /// <summary>
        /// A hint needs at least one cached pair and no hint already running.
        /// </summary>
        public bool IsEnableHint()
        {
            bool enable = false;
            if ((0 < m_pairedGridList.Count) && m_isHint.Equals(false))
            {
                enable = true;
            }

            return enable;
        }

        public bool IsPause()
        {
            return m_isPause;
        }

                        public short GetCurrentComboCount()
        {
            return m_currentCombo;
        }

        public int RopeMissionBlockCount
        {
            set
            {
                m_ropeBlockCount = value;
            }
            get
            {
                return m_ropeBlockCount;
            }
        }
        
        
        public int GhostMissionBlockCount
        {
            set
            {
                m_ghostBlockCount = value;
            }
            get
            {
                return m_ghostBlockCount;
            }
        }
        
        
        
        
        
        public int GetRemainTilesCount()
        {
            return m_puzzleData.GetTileCount();
        }

        public int GetRemainTilesCountIncludeLocker()
        {
            return m_puzzleData.GetTileCountIncludeLocker();
        }

        public int GetRemainTilesCountExceptLocker()
        {
            return m_puzzleData.GetTileCountExceptLocker();
        }

        /// <summary>
        /// Returns 0 before _onAwake has created the pair dictionary.
        /// </summary>
        public int GetPairedTilesCount()
        {
            if (m_pairedGridList == null)
            {
                return 0;
            }
            return m_pairedGridList.Count;
        }

                /// <summary>
                /// Builds all containers and the tile pool, finds scene children and picks the
                /// background; Initialize must follow before play.
                /// </summary>
                protected override void _onAwake()
        {
            base._onAwake();

            m_isPause = false;

            m_isHint = false;

            m_isShuffling = false;

            m_isEnable = false;
            m_currentCombo = 0;
            m_continuityCombo = 0;
	        m_PrevcontinuityCombo = 0;
	        m_totalCombo  = 0;
            m_remainComboTime = 0f;

            // The combo popup is looked up under "ComboPanel" and must exist there.
            Transform comboAniPanel = Finder.findChild<Transform>(transform, "ComboPanel");
            m_comboAnimation = Finder.findChild<ComboAnimation>(comboAniPanel, "ComboAnimation");
            m_tileObjPool = new List<TileObject>();
            m_usedTileObjList = new Dictionary<Grid, TileObject>();
            // Placeholder boards so the first ResetBoard has objects to Clear.
            m_puzzleData = new PuzzleData(11, 13);
            m_puzzleDummyData = new PuzzleData(11, 13);
            m_selectedGridList = new List<Grid>();
            m_hintGridList = new List<Grid>();
            m_distinguishGridList = new List<Grid>();
            m_pairedGridList = new Dictionary<Grid, Grid>();

            m_texPuzzleBG = Finder.findChild<UITexture>(transform, "BackgroundPanel/PuzzleBG");


            Transform boardPanel = Finder.findChild<Transform>(transform, "PuzzleBoard");
            // 143 views, matching the 11 by 13 size given to PuzzleData; with an empty pool
            // placementTileByGrid places nothing and returns false.
            for (int idx = 0; idx < 143; ++idx)
            {
                TileObject temp = Instantiate<TileObject>(Prefab_Tile);
                m_tileObjPool.Add(temp);
                temp.attachTo(boardPanel);
                temp.visible = false;
            }

            // The edge view lives on the board panel, hidden until PlayBoardEdgeAni.
            GameObject boardEdgeObj = Instantiate<GameObject>(Prefab_BoardEdge);
            m_objBoardEdge = boardEdgeObj.GetComponent<BoardEdge>();
            m_objBoardEdge.attachTo(boardPanel);
            m_objBoardEdge.visible = false;
            // Sets the board panel's sorting before any tile is shown.
            _checkPrisonMode(boardPanel);

            // Boss stages get the boss background.
            if (SharedIngameData.instance.bossStageInfo != null)
            {
	            m_texPuzzleBG.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("ingame/puzzle/ingame_boss_bg");
	        }
            else
            {
                m_texPuzzleBG.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("ingame/puzzle/ingame_bg");
            }

            // PVP and FOUR modes run after the boss check and override it with the normal
            // background.
            if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.PVP ||
                SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.FOUR)
            {
                m_texPuzzleBG.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("ingame/puzzle/ingame_bg");
            }


            // Captured once here; later moves of the panel are not picked up by touch conversion.
            m_puzzleBoardPos = boardPanel.localPosition;
        }

        /// <summary>
        /// Prison maps (single play with a prison play map, or cooperation normal whose first PvP
        /// map is a prison) get the searchlight overlay and the board on the Default layer at order
        /// 4; all other cases use SpineOnUI at order 3.
        /// </summary>
        private void _checkPrisonMode(Transform puzzleBoard)
        {
            if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NONE)
            {
                // Checks the play map for null before reading prison.
                if (SharedIngameData.instance.playmap != null && SharedIngameData.instance.gameType == COOPCHECK.SINGLE &&
                    SharedIngameData.instance.playmap.prison)
                {
                    _makeSearchLightPanel();

                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingLayerName = LayerManager.SortingLayers.Default;
                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingOrder = 4;
                }
                else
                {
                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingLayerName = LayerManager.SortingLayers.SpineOnUI;
                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingOrder = 3;
                }
            }
            else if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.COOPERATION_NORMAL)
            {
                // Checks the map array for null and emptiness before reading element 0.
                if (SharedPVPJoinData.instance.pvpPlaymap != null && SharedPVPJoinData.instance.pvpPlaymap.Length > 0 &&
                    SharedPVPJoinData.instance.pvpPlaymap[0].prison)
                {
                    _makeSearchLightPanel();

                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingLayerName = LayerManager.SortingLayers.Default;
                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingOrder = 4;
                }
                else
                {
                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingLayerName = LayerManager.SortingLayers.SpineOnUI;
                    puzzleBoard.gameObject.GetComponent<UIPanel>().sortingOrder = 3;
                }
            }
            //그외의 경우는 그냥 기본값으로 세팅.
            else
            {
                puzzleBoard.gameObject.GetComponent<UIPanel>().sortingLayerName = LayerManager.SortingLayers.SpineOnUI;
                puzzleBoard.gameObject.GetComponent<UIPanel>().sortingOrder = 3;
            }
        }

        /// <summary>
        /// Instantiates the searchlight prefab under this object at unit scale and origin, then
        /// plays one of its animations.
        /// </summary>
        private void _makeSearchLightPanel()
        {
            GameObject searchlightPanel =
                Instantiate<GameObject>(
                    AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Pref_SearchLightPanel"));
            searchlightPanel.transform.parent = transform;
            searchlightPanel.transform.localScale = Vector3.one;
            searchlightPanel.transform.localPosition = Vector3.zero;
            
            Animation ani = Finder.findChild<Animation>(searchlightPanel.transform, "Sphere");
            // Integer Random.Range excludes the upper bound, so rand is 0 to 3 and the clip is
            // "SearchlightPanel0" through "SearchlightPanel3".
            int rand = UnityEngine.Random.Range(0, 4);
            ani.Play(string.Format("SearchlightPanel{0}", rand));
        }

        /// <summary>
        /// Clears every remaining tile through the normal removal path; DoFinishGameInRopeMission
        /// and DoFinishGameInGhostCatchMission invoke it by name one second after finishing.
        /// </summary>
        public void AllClearRemainBlock()
        {
            // Returns early on an empty board, since validSelectedTiles reads the second grid of
            // its list.
            if (m_puzzleData.GetRemainTile().Count == 0)
            {
                return;
            }
            StartCoroutine(validSelectedTiles(m_puzzleData.GetRemainTile()));
        }

                /// <summary>
                /// Routes touches to onMouseEvent through InGameMultiTouch, using the scene object
                /// named "Camera".
                /// </summary>
                protected override void _onStart()
        {
            base._onStart();

            Camera camera = Finder.find<Camera>("Camera");

            InGameMultiTouch.instance.setCamera(camera);
            // Only one handler is kept; _onDestroy clears it.
            InGameMultiTouch.instance.onMouseEvent = onMouseEvent;
        }

                protected override void _onDestroy()
        {
            base._onDestroy();

            // Checks isAlive first so the touch singleton is not recreated during teardown.
            if (InGameMultiTouch.isAlive)
            {
            	InGameMultiTouch.instance.onMouseEvent = null;
            }
        }

        /// <summary>
        /// Counts idle seconds while the unbroken-hint flag is on and fires a hint every
        /// TIME_UNBROKEN_HINT seconds.
        /// </summary>
        private void UpdateCheckTime()
        {
            if (!m_bUnbrokenHintFlag)
                return;

            // Only reached from an unpaused _onUpdate, so paused time is not counted.
            m_fAccumUnbrokenTime += Time.deltaTime;

            // Not in InfinityTime and not while a removal is running; the counter restarts at 0 so
            // the next hint comes after another 10 s.
            if (m_fAccumUnbrokenTime > TIME_UNBROKEN_HINT && ScenePuzzle.Instance.GameTypeSub != StageIngameType.Type_InfinityTime && !m_bBoardLock)
            {
                m_fAccumUnbrokenTime = 0f;
                DoUnbreakBlockHint();
            }
        }

        /// <summary>
        /// Called after each own removal, so the idle hint follows only real inactivity.
        /// </summary>
        private void ResetUnbrokenTime()
        {
            m_fAccumUnbrokenTime = 0f;
        }

        /// <summary>
        /// The idle hint is only for beginner play maps and lasts 3 s.
        /// </summary>
        private void DoUnbreakBlockHint()
        {
            if (SharedIngameData.instance.playmap != null &&
                SharedIngameData.instance.playmap.beginner)
            {
                HintAuto(3.0f);
            }
        }

                /// <summary>
                /// Per-frame timers: idle hint, combo expiry, shadow cycle and the one-shot
                /// cooperation end check, all skipped while paused.
                /// </summary>
                protected override void _onUpdate()
        {
            base._onUpdate();

            if (m_isPause.Equals(false))
            {
                UpdateCheckTime();

                // Counts down only while a combo is running; at expiry all combo counters and the
                // combo-check flag reset.
                if (0 < m_currentCombo && 0f < m_remainComboTime)
                {
                    m_remainComboTime -= Time.deltaTime;
                    if (m_remainComboTime <= 0f)
                    {
                        m_currentCombo = 0;
                        m_continuityCombo = 0;
                        m_PrevcontinuityCombo = 0;
                        m_remainComboTime = 0f;

                        m_bComboCheck = false;


                        // A still-selected single tile switches from the combo selection effect to
                        // the plain one; y is rebuilt from the Column so a raised tile's offset is
                        // not used.
                        if (m_selectedGridList.Count.Equals(1) && m_usedTileObjList.ContainsKey(m_selectedGridList[0]))
                        {
                            Vector3 pos = m_usedTileObjList[m_selectedGridList[0]].transform.localPosition;
                            pos.y = -((m_selectedGridList[0].Column - 1) * 81);
                            EffectManager.Instance.SwitchComboSelectedAnimationToSelectedAnimation(
                                m_selectedGridList[0], pos);
                        }
                    }
                }

                // The shadow cycle halts during shuffles; at expiry it steps once and restarts
                // only if Shadow tiles remain.
                if (0f < m_remainShadowTime && m_isShuffling.Equals(false))
                {
                    m_remainShadowTime -= Time.deltaTime;
                    if (m_remainShadowTime <= 0f)
                    {
                        processShadowTiles();

                        if (m_puzzleData.HasTileType(TileType.Shadow))
                        {
                            m_remainShadowTime = TIME_SHADOW;
                        }
                        else
                        {
                            m_remainShadowTime = 0f;
                        }
                    }
                }

                // Runs once: cooperation normal or 1v1 with no tiles left, or cooperation boss
                // with boss HP 0, schedules the end report.
                if (_isSendProgressEnd == false)
                {
                    if (ScenePuzzle.Instance.GameType == GameType.CooperationNormal ||
                        ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
                    {
                        if (GetRemainTilesCount() == 0)
                        {
                            // Compares the GameState enum by numeric order, so only states up to
                            // Success qualify.
                            if ((int) ScenePuzzle.Instance.State <= (int) GameState.Success)
                            {
                                StartCoroutine(_doGameSetProgressEnd());
                            }
                            else
                            {
                                StopCoroutine(_doGameSetProgressEnd());
                            }
                        }
                    }
                    else if (ScenePuzzle.Instance.GameType == GameType.CooperationBoss)
                    {
                        if (BossStageManager.Instance.RemainBossHP == 0)
                        {
                            if ((int) ScenePuzzle.Instance.State <= (int) GameState.Success)
                            {
                                StartCoroutine(_doGameSetProgressEnd());
                            }
                            else
                            {
                                StopCoroutine(_doGameSetProgressEnd());
                            }
                        }
                    }

                    // Set after the first pass whatever the result, so the check is never
                    // repeated.
                    _isSendProgressEnd = true;
                }
            }
        }

        /// <summary>
        /// Waits one second, then sends the progress end with 0 remaining.
        /// </summary>
        private IEnumerator _doGameSetProgressEnd()
        {
            yield return new WaitForSeconds(1.0f);
            SocketPassage.Instance.SendSetProgressCheckEnd(0);

            yield return null;
        }

        /// <summary>
        /// Resets every Shadow tile's alpha before a shuffle; each Shadow grid must have a placed
        /// view, or the indexer throws.
        /// </summary>
        private void ResetShadowTileAlpa()
        {
            List<Grid> shadowGridList = m_puzzleData.GetGridListByTileType(TileType.Shadow);
            for (int index = 0; index < shadowGridList.Count; index++)
            {
                m_usedTileObjList[shadowGridList[index]].ResetShadowAlpha();
            }
        }

        /// <summary>
        /// Cycles the shadow reveal: one shadow tile at a time shows its real face while the rest
        /// are covered. With shadows [A, B, C] and index 0: if A still shows face 2001, A gets its
        /// real face and HideShadow; otherwise A gets ShowShadow, the index moves to 1 and B is
        /// uncovered.
        /// </summary>
        private void processShadowTiles()
        {
            List<Grid> shadowGridList = m_puzzleData.GetGridListByTileType(TileType.Shadow);
            if (0 < shadowGridList.Count)
            {
                // The list may shrink after removals, so an index past the end wraps to 0.
                if (shadowGridList.Count <= m_shadowIndex)
                {
                    m_shadowIndex = 0;
                }

                // Face 2001 is the face id UpdateChangeBlinkBlockByBossSkill gives new Shadow
                // tiles, so a tile still showing it has not been uncovered yet.
                if (m_usedTileObjList[shadowGridList[m_shadowIndex]].FaceID.Equals(2001))
                {
                    m_usedTileObjList[shadowGridList[m_shadowIndex]].FaceID = m_puzzleData.GetFaceIDByGrid(shadowGridList[m_shadowIndex]);
                    m_usedTileObjList[shadowGridList[m_shadowIndex]].HideShadow();
                }
                else
                {
                    // Covers the current tile, then moves on to uncover the next one.
                    m_usedTileObjList[shadowGridList[m_shadowIndex]].ShowShadow();
                    ++m_shadowIndex;

                    // Wraps after the last shadow tile, e.g. with 3 shadows index 2 becomes 0.
                    if (shadowGridList.Count <= m_shadowIndex)
                    {
                        m_shadowIndex = 0;
                    }

                    m_usedTileObjList[shadowGridList[m_shadowIndex]].FaceID = m_puzzleData.GetFaceIDByGrid(shadowGridList[m_shadowIndex]);
                    m_usedTileObjList[shadowGridList[m_shadowIndex]].HideShadow();
                }
            }
            else
            {
                m_remainShadowTime = 0f;
            }
        }

        /// <summary>
        /// Adds connectable pairs to m_pairedGridList: for each unpaired tile that is not Block or
        /// BlockByLocker, FindMapData searches for any same-face tile reachable from it, and an
        /// unpaired hit becomes a pair. Pairing is greedy in dictionary order; existing pairs are
        /// kept until removedPuzzleDataByGrid or a Clear drops them.
        /// </summary>
        private void checkPairingTiles()
        {
            int[,] copiedData = m_puzzleData.Data;

            foreach (KeyValuePair<Grid, TileInfo> dataEach in m_puzzleData.GetDataByDictionary())
            {
                if (dataEach.Value.Type.Equals(TileType.Block) == false)
                {
                    // Skips tiles already used as a key or a value, so no grid joins two pairs.
                    if ((!dataEach.Value.Type.Equals(TileType.BlockByLocker)) &&
                        (m_pairedGridList.ContainsKey(dataEach.Key).Equals(false) &&
                         m_pairedGridList.ContainsValue(dataEach.Key).Equals(false)))
                    {
                        // Keeps the hundreds band of the face: 5303 / 100f = 53.03, floored to 53,
                        // times 100 gives 5300.
                        int integerOfFaceID = Mathf.FloorToInt(dataEach.Value.FaceID/100f)*100;

                        // In the 5300 band, a face is skipped while face − 1 is still on the
                        // board: 5303 waits until every 5302 is gone.
                        if (integerOfFaceID.Equals(5300))
                        {
                            if (integerOfFaceID.Equals(5300) &&
                                m_puzzleData.GetGridListByFaceID(dataEach.Value.FaceID - 1).Count.Equals(0) == false)
                            {
                                continue;
                            }
                        }

                        // Target Grid.Invalid makes the search look for any matching tile instead
                        // of a given one.
                        FindMapData mapData = new FindMapData(copiedData, dataEach.Value.FaceID, dataEach.Key, Grid.Invalid);
                        mapData.FindingPath();
                        Grid findedGrid = mapData.GetTargetGrid();

                        // The hit must still hold a tile and be unpaired, keeping each grid in one
                        // pair at most.
                        if (findedGrid.Equals(Grid.Invalid) == false && m_puzzleData.HasTileByGrid(findedGrid) &&
                            m_pairedGridList.ContainsKey(findedGrid).Equals(false) &&
                            m_pairedGridList.ContainsValue(findedGrid).Equals(false))
                        {
                            m_pairedGridList.Add(dataEach.Key, findedGrid);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Counts the pairs the same greedy search finds on the matrix Data without touching
        /// m_pairedGridList; tiles, their types and faces still come from m_puzzleData, only the
        /// path search uses Data.
        /// </summary>
        public int PreCheckPairingTiles(int[,] Data)
        {
            Dictionary<Grid, Grid> PrerCheckPairingTiles = new Dictionary<Grid, Grid>();

            int[,] copiedData = Data;

            // Same loop as checkPairingTiles, writing into a local dictionary.
            foreach (KeyValuePair<Grid, TileInfo> dataEach in m_puzzleData.GetDataByDictionary())
            {
                if (dataEach.Value.Type.Equals(TileType.Block) == false)
                {
                    if ((!dataEach.Value.Type.Equals(TileType.BlockByLocker)) &&
                        (PrerCheckPairingTiles.ContainsKey(dataEach.Key).Equals(false) &&
                         PrerCheckPairingTiles.ContainsValue(dataEach.Key).Equals(false)))
                    {
                        int integerOfFaceID = Mathf.FloorToInt(dataEach.Value.FaceID / 100f) * 100;

                        if (integerOfFaceID.Equals(5300))
                        {
                            if (integerOfFaceID.Equals(5300) &&
                                m_puzzleData.GetGridListByFaceID(dataEach.Value.FaceID - 1).Count.Equals(0) == false)
                            {
                                continue;
                            }
                        }

                        FindMapData mapData = new FindMapData(copiedData, dataEach.Value.FaceID, dataEach.Key, Grid.Invalid);
                        mapData.FindingPath();
                        Grid findedGrid = mapData.GetTargetGrid();

                        // The hit is checked against m_puzzleData, so Data should describe the
                        // same tile set.
                        if (findedGrid.Equals(Grid.Invalid) == false && m_puzzleData.HasTileByGrid(findedGrid) &&
                            PrerCheckPairingTiles.ContainsKey(findedGrid).Equals(false) &&
                            PrerCheckPairingTiles.ContainsValue(findedGrid).Equals(false))
                        {
                            PrerCheckPairingTiles.Add(dataEach.Key, findedGrid);
                        }
                    }
                }
            }

            return PrerCheckPairingTiles.Count;
        }



                /// <summary>
                /// Takes a pooled view for _grid, positions and layers it, applies show or hide and
                /// registers it; returns false if the grid already has a view or the pool is empty.
                /// </summary>
                private bool placementTileByGrid(Grid _grid, bool _isHiding)
        {
            bool placementTile = false;

            // An already placed grid is left alone, so ResetBoard and replacementTiles keep
            // existing views and only restyle them.
            if (m_usedTileObjList.ContainsKey(_grid).Equals(false) && 0 < m_tileObjPool.Count)
            {
                TileObject tileObject = m_tileObjPool[0];
                m_tileObjPool.Remove(tileObject);
                Vector3 pos = tileObject.transform.localPosition;
                // Row sets x and Column sets y: Row 3, Column 2 lands at x 140, y −81.
                pos.x = (_grid.Row - 1) * 70;
                pos.y = (_grid.Column - 1) * 81 * -1;
                tileObject.transform.localPosition = pos;
                // Resting depth (Column − 1)·39 + (Row − 1)·3 + 10: Row 3, Column 2 gives 39 + 6 +
                // 10 = 55, so higher Column values draw on top.
                tileObject.Depth = ((_grid.Column - 1) * 13 * 3) + ((_grid.Row - 1) * 3) + SKILL_ACTIVE_COMBONUM;
                tileObject.visible = true;
                tileObject.TileType = m_puzzleData.GetTileTypeByGrid(_grid);

                // Remembers that the board has an edge tile for PlayBoardEdgeAni.
                if (m_puzzleData.GetFaceIDByGrid(_grid) == 9002)
                {
                    m_bIsBoardEdge = true;
                }

				// Hiding skips Block tiles, matching Pause and Resume, which never hide or show
				// them.
				if (_isHiding)
				{
					if (!m_puzzleData.GetTileTypeByGrid(_grid).Equals(TileType.Block))
					{
						tileObject.Hide(true);
					}
				}
				else
				{
					tileObject.Show(true);
				}
                // init runs after type, position and visibility are set.
                tileObject.init();

                m_usedTileObjList.Add(_grid, tileObject);

                placementTile = true;
            }
            return placementTile;
        }

                /// <summary>
                /// An already placed grid counts as rolled back. A grid without a tile gets one
                /// placed visible.
                /// </summary>
                private bool rollbackTileByGrid(Grid _grid)
        {
            bool placementTile = false;

            if (m_usedTileObjList.ContainsKey(_grid))
            {
                placementTile = true;
            }
            else
            {
                placementTile = placementTileByGrid(_grid, false);
            }

            return placementTile;
        }

                /// <summary>
                /// Brings a placed view's face in line with _tileInfo, showing cover faces for
                /// covered types; views with no entry or an equal face are skipped.
                /// </summary>
                private void appliedTileProperty(Grid _grid, TileInfo _tileInfo)
        {
            if (m_usedTileObjList.ContainsKey(_grid))
            {
                // Compares against the data face, so a covered tile is rewritten with its cover
                // face each time; the result is the same.
                if (m_usedTileObjList[_grid].FaceID.Equals(_tileInfo.FaceID).Equals(false))
                {
                    int faceIndex = _tileInfo.FaceID;

                    switch (_tileInfo.Type)
                    {
                        case TileType.Hidden:
                            faceIndex = 1001;
                            break;
                        case TileType.Hidden_Once:
                            faceIndex = 1101;
                            break;
                        case TileType.Shadow:
                            break;
                        // A Number tile whose predecessor face is still on the board shows face +
                        // 50: 5302 with a 5301 present shows 5352.
                        case TileType.Number:
                            // numberValue works out to face − 1.
                            int numberIndex = faceIndex - 5300;
                            int numberValue = 5300 + numberIndex - 1;
                            if (0 < m_puzzleData.GetGridListByFaceID(numberValue).Count)
                            {
                                faceIndex += 50;
                            }
                            break;
                        case TileType.Ghost_Blue:
                            faceIndex = 6401;
                            break;
                        case TileType.Ghost_Red:
                            faceIndex = 6402;
                            break;
                        case TileType.Ghost_Green:
                            faceIndex = 6403;
                            break;
                        default :
                            break;
                    }
                    m_usedTileObjList[_grid].FaceID = faceIndex;
                }
            }
        }

                /// <summary>
                /// Returns a placed view to the pool at the origin, depth 0 and invisible; a grid
                /// without a view is a no-op.
                /// </summary>
                private void restoreTileByGrid(Grid _grid, int ResetBoard = 0)
        {
            if (m_usedTileObjList.ContainsKey(_grid))
            {
                TileObject tileObject = m_usedTileObjList[_grid];
                m_usedTileObjList.Remove(_grid);

                Vector3 pos = tileObject.transform.localPosition;

                pos = Vector3.zero;
                tileObject.transform.localPosition = pos;
                
                tileObject.Depth = 0;
                tileObject.visible = false;
                // Appended at the end while placement takes from the front, so views rotate
                // through the pool.
                m_tileObjPool.Add(tileObject);
            }
        }

        /// <summary>
        /// Clears the selection and returns every placed view to its resting pose.
        /// </summary>
        public void DoUnselectTiles()
        {
            unselectedTiles();
            SetButtonUpPos();
        }

                /// <summary>
                /// Drops the current selection: ends an active hint, stores a single InfinityTime
                /// selection, lowers each selected tile, re-covers Hidden tiles and stops their
                /// selection effects.
                /// </summary>
                private void unselectedTiles()
        {
            // Null before _onAwake has built the list.
            if (m_selectedGridList == null)
                return;

            // A running hint is cleared first so hint and selection effects do not mix.
            if (m_isHint)
            {
                restoreHintGrids();
            }

            // In InfinityTime a lone selection is remembered with its face so DelayedOpenTile can
            // select it again after the tiles reopen.
            if (ScenePuzzle.Instance.GameTypeSub == StageIngameType.Type_InfinityTime && m_selectedGridList.Count == 1)
            {
                gridStoreSelect = m_selectedGridList[0];
                storedFaceID = m_puzzleData.GetTileInfoByGrid(gridStoreSelect).FaceID;
                bCheckStoreSelect = true;
            }

            // Removes from the front until empty, so every selected grid is handled even though
            // the list changes inside the loop.
            while (0 < m_selectedGridList.Count)
            {
                Grid grid = m_selectedGridList[0];
                m_selectedGridList.Remove(grid);

                interactingTileByGrid(grid, false);

                TileType type = m_puzzleData.GetTileTypeByGrid(grid);
                // Only Hidden gets its cover back; Hidden_Once became Normal when first selected.
                switch (type)
                {
                    case TileType.Hidden:
                        m_usedTileObjList[grid].FaceID = 1001;
                        break;
                }

                EffectManager.Instance.StopSelectedAnimationByGrid(grid);
                EffectManager.Instance.StopSelectedAnimationByGrid_Combo(grid);
            }

            // Grids waiting for validation are dropped too, since the selection that produced them
            // is gone.
            while (0 < m_distinguishGridList.Count)
            {
                Grid grid = m_distinguishGridList[0];
                m_distinguishGridList.Remove(grid);
            }
        }

                /// <summary>
                /// Drops any pair containing _grid, then removes its tile data and returns that
                /// result; the partner becomes free and can be paired again by the next
                /// checkPairingTiles.
                /// </summary>
                private bool removedPuzzleDataByGrid(Grid _grid)
        {
            if (m_pairedGridList.ContainsKey(_grid))
            {
                m_pairedGridList.Remove(_grid);
            }
            else if (m_pairedGridList.ContainsValue(_grid))
            {
                // A grid found only as a value needs a linear scan to find its key.
                Grid key = Grid.Invalid;

                foreach (KeyValuePair<Grid, Grid> dataEach in m_pairedGridList)
                {
                    if (dataEach.Value.Equals(_grid))
                    {
                        key = dataEach.Key;
                        break;
                    }
                }

                if (key.Equals(Grid.Invalid).Equals(false))
                {
                    m_pairedGridList.Remove(key);
                }
            }

            // Data removal happens after the pair cleanup, so the cache never points at a removed
            // tile.
            return m_puzzleData.RemoveTileInfoByGrid(_grid);
        }

                /// <summary>
                /// Removes the data of every grid in the list, unmarks them as waiting for
                /// validation, then refreshes pairs; returns hasChangedData, which holds true.
                /// </summary>
                private bool clearValidPuzzleDataByPairedGrids(List<Grid> _validPairedGridList)
        {
            bool hasChangedData = true;

            Dictionary<Grid, TileInfo> changedGridTileInfos = new Dictionary<Grid, TileInfo>();

            foreach (Grid it in _validPairedGridList)
            {
                if (m_distinguishGridList.Contains(it))
                {
                    m_distinguishGridList.Remove(it);
                }

                // Only grids that still hold a tile are recorded, so an earlier duplicate in the
                // list cannot trigger a duplicate Add.
                if (m_puzzleData.HasTileByGrid(it))
                {
                    changedGridTileInfos.Add(it, m_puzzleData.GetTileInfoByGrid(it));
                }

                bool removeResult = removedPuzzleDataByGrid(it);
                if (hasChangedData.Equals(true) && removeResult.Equals(false))
                {
                    removeResult = false;
                }
            }

            changedGridTileInfos = null;

            // Pair refresh runs after all removals so paths can cross the freed cells.
            checkPairingTiles();

            return hasChangedData;
        }

                /// <summary>
                /// Decides a two-tile selection: valid when both faces match and FindMapData
                /// returns a path of at least two points. A valid pair updates the combo and starts
                /// validSelectedTiles with the path; anything else plays the error sound and starts
                /// invalidSelectedTiles.
                /// </summary>
                private void distinguishSelectedTile(List<Grid> _distinguishGridList)
        {
            bool isValid = false;
            List<Grid> pairedGridList = new List<Grid>();

            // Exactly two grids with equal faces are needed before any path search runs.
            if (_distinguishGridList.Count.Equals(2) &&
                m_puzzleData.GetFaceIDByGrid(_distinguishGridList[0])
                    .Equals(m_puzzleData.GetFaceIDByGrid(_distinguishGridList[1])))
            {
                int faceID = m_puzzleData.GetFaceIDByGrid(_distinguishGridList[0]);
                FindMapData mapData = new FindMapData(m_puzzleData.Data, faceID, _distinguishGridList[0],
                    _distinguishGridList[1]);
                pairedGridList = mapData.FindingPath();
                if (0 < pairedGridList.Count)
                {
                    isValid = true;
                }

                mapData.Release();
            }

            // The returned path has at least the two end tiles when a connection exists.
            if (isValid && (2 <= pairedGridList.Count))
            {
                // The combo grows when none is running or the window is still open; the window
                // restarts from TIME_COMBO plus the equipment bonus.
                if (m_currentCombo.Equals(0) || ((0 < m_currentCombo) && (0f < m_remainComboTime)))
                {
                    m_currentCombo++;
                    m_continuityCombo++;
                    m_totalCombo++;
                    m_remainComboTime = TIME_COMBO + ScenePuzzle.Instance.getEquipEasyComboValue();

                    // From the second consecutive pair on, combo state is shown on the guide line.
                    if (1 < m_continuityCombo)
                    {
                        m_bComboCheck = true;
                        // Every 7th continuous pair (7, 14, 21…) arms the hammer when more than 2
                        // non-locker tiles remain and no shuffle runs.
                        if ((m_continuityCombo%7) == 0 && m_continuityCombo != 0 &&
                            BoardManager.Instance.GetRemainTilesCountExceptLocker() > 2 &&
                            BoardManager.Instance.IsShuffling == false)
                        {
                            if (BoardManager.Instance.IsHammeringItem.Equals(false))
                            {
                                HammerByItem();
                            }
                        }
                    }
                }

                // The path becomes the guide line's waypoints in validSelectedTiles.
                StartCoroutine(validSelectedTiles(_distinguishGridList, pairedGridList));
            }
            else
            {
                // Error sound before the invalid coroutine shakes the pair.
                SoundManager.instance.play("se_7", 0f, 1, 1f, -1);
                StartCoroutine(invalidSelectedTiles(_distinguishGridList));
            }
        }


        /// <summary>
        /// Chooses by the view's TileType, which placement and shuffle set from the data.
        /// </summary>
        public List<TileObject> GetTileObjectCharacterBlockInUsedTileObjList()
        {
            List<TileObject> resultTileObjects = new List<TileObject>();

            foreach (var kvp in m_usedTileObjList)
            {
                TileObject obj = kvp.Value;

                if (obj.TileType == TileType.Character)
                {
                    resultTileObjects.Add(obj);
                }
            }

            return resultTileObjects;
        }

        /// <summary>
        /// Selects views by their TileType, as the character variant above does.
        /// </summary>
        public List<TileObject> GetTileObjectGoldenKeyBlockInUsedTileObjList()
        {
            List<TileObject> resultTileObjects = new List<TileObject>();

            foreach (var kvp in m_usedTileObjList)
            {
                TileObject obj = kvp.Value;

                if (obj.TileType == TileType.GoldenKey)
                {
                    resultTileObjects.Add(obj);
                }
            }

            return resultTileObjects;
        }

        /// <summary>
        /// The same pair test as distinguishSelectedTile with no side effects; onMouseEvent calls
        /// it before moving tiles into validation.
        /// </summary>
        private bool CheckdistinguishSelectedTile(List<Grid> _distinguishGridList)
        {
            bool isValid = false;
            List<Grid> pairedGridList = new List<Grid>();

            if (_distinguishGridList.Count.Equals(2) &&
                m_puzzleData.GetFaceIDByGrid(_distinguishGridList[0])
                    .Equals(m_puzzleData.GetFaceIDByGrid(_distinguishGridList[1])))
            {
                int faceID = m_puzzleData.GetFaceIDByGrid(_distinguishGridList[0]);
                FindMapData mapData = new FindMapData(m_puzzleData.Data, faceID, _distinguishGridList[0],
                    _distinguishGridList[1]);
                pairedGridList = mapData.FindingPath();
                if (0 < pairedGridList.Count)
                {
                    isValid = true;
                }

                mapData.Release();
            }

            if (isValid && (2 <= pairedGridList.Count))
            {
                return true;
            }
            return false;
        }

                /// <summary>
                /// Ends a hint: stops hint effects, re-covers Hidden tiles, empties the list and
                /// clears m_isHint. The body only runs for an even count, so 0 or 2 grids; 0 just
                /// clears the flag.
                /// </summary>
                private void restoreHintGrids()
        {
            // With an empty list the loop is skipped and only m_isHint is cleared.
            if ((m_hintGridList.Count % 2).Equals(0))
            {
                while (0 < m_hintGridList.Count)
                {
                    Grid grid = m_hintGridList[0];
                    EffectManager.Instance.StopHintAnimationByGrid(grid);
                    TileType type = m_puzzleData.GetTileTypeByGrid(grid);
                    switch (type)
                    {
                        case TileType.Hidden:
                            m_usedTileObjList[grid].FaceID = 1001;
                            break;
                    }
                    m_hintGridList.Remove(grid);
                }
                m_isHint = false;
            }
        }

        /// <summary>
        /// Puts every placed view back at its resting depth, position and unit scale; called after
        /// a touch is released.
        /// </summary>
        private void SetButtonUpPos()
        {
            foreach (Grid it in m_usedTileObjList.Keys)
            {
                int depth;
                depth = m_usedTileObjList[it].Depth;
                Vector3 pos;
                pos = m_usedTileObjList[it].transform.localPosition;
                Vector3 scale = m_usedTileObjList[it].transform.localScale;

                // Same depth and position formula as placementTileByGrid.
                depth = ((it.Column - 1) * 13 * 3) + ((it.Row - 1) * 3) + SKILL_ACTIVE_COMBONUM;

                pos.y = ((it.Column - 1) * 81) * -1.0f;
                pos.x = ((it.Row - 1) * 70) * 1.0f;

                scale.x = 1.0f;
                scale.y = 1.0f;

                m_usedTileObjList[it].Depth = depth;
                m_usedTileObjList[it].transform.localPosition = pos;
                m_usedTileObjList[it].transform.localScale = scale;
            }
        }

                /// <summary>
                /// Raises or lowers one placed tile: selected tiles go to depth 429, move up 1.5
                /// tile heights and scale 1.5; unselected tiles return to the resting pose. Also
                /// reveals covered faces.
                /// </summary>
                private void interactingTileByGrid(Grid _grid, bool _isSelected = true)
        {
            if (m_usedTileObjList.ContainsKey(_grid))
            {
                int depth;
                depth = m_usedTileObjList[_grid].Depth;
                Vector3 pos;
                pos = m_usedTileObjList[_grid].transform.localPosition;
                Vector3 scale;
                scale = m_usedTileObjList[_grid].transform.localScale;

                // Raised example: Row 2, Column 3 gives x 70 and y −162 + 121.5 = −40.5.
                if (_isSelected)
                {
                    depth = 429;

                    pos.x = ((_grid.Row - 1) * 70) * 1.0f;
                    pos.y = (((_grid.Column - 1) * 81) * -1.0f) + 81 * 1.5f;

                    scale.x = 1.5f;
                    scale.y = 1.5f;
                }
                else
                {

                    depth = ((_grid.Column - 1) * 13 * 3) + ((_grid.Row - 1) * 3) + SKILL_ACTIVE_COMBONUM;

                    pos.y = ((_grid.Column - 1) * 81) * -1.0f;
                    pos.x = ((_grid.Row - 1) * 70) * 1.0f;

                    scale.x = 1.0f;
                    scale.y = 1.0f;
                }

                // Hidden tiles show their real face on select and deselect; callers such as
                // unselectedTiles re-cover them afterwards.
                switch (m_puzzleData.GetTileTypeByGrid(_grid))
                {
                    case TileType.Hidden:
                        m_usedTileObjList[_grid].FaceID = m_puzzleData.GetFaceIDByGrid(_grid);
                        break;
                    // Selecting a Hidden_Once tile reveals it for good: its data type becomes
                    // Normal and ScenePuzzle is told to update its grid group.
                    case TileType.Hidden_Once:
                        if (_isSelected)
                        {
                            m_usedTileObjList[_grid].FaceID = m_puzzleData.GetFaceIDByGrid(_grid);
                            m_puzzleData.ChangeTileType(_grid, TileType.Normal);
                            ScenePuzzle.Instance.ChangeGridGroupHiddenOnceToNormal(_grid);
                        }
                        break;
                }

                m_usedTileObjList[_grid].Depth = depth;
                m_usedTileObjList[_grid].transform.localPosition = pos;
                m_usedTileObjList[_grid].transform.localScale = scale;
            }
        }

        /// <summary>
        /// Turns a board-local touch into a grid and corrects near misses. Row = round(x / 70) + 1,
        /// Column = round(y / −81) + 1: x 150, y −100 gives round(2.14) + 1 = 3 and round(1.23) + 1
        /// = 2.
        /// </summary>
        private Grid revisionSelectedGridRenewal(Vector2 _touchDonwPosByPuzzleBoard)
        {
            Grid gResult = Grid.Invalid;
            gResult.Row = (Mathf.RoundToInt(_touchDonwPosByPuzzleBoard.x / 70) + 1);
            gResult.Column = (Mathf.RoundToInt(_touchDonwPosByPuzzleBoard.y / -81) + 1);

            // With nothing selected and an empty cell hit, the touch snaps to the nearest of the 8
            // neighbours that holds a tile.
            if (m_selectedGridList.Count.Equals(0) && isEmptyGrid(gResult))
            {
                DirectionGrid dGrid = new DirectionGrid(8);
                Direction dResult = Direction.Empty;
                float distanceMin = 0;
                // Distance is measured to each neighbour's current view position; a neighbour
                // without a view is skipped.
                for (int idx = 0; idx < dGrid.DirectionCount; ++idx)
                {
                    Grid simulatedGrid = dGrid.GetGridByIndex(idx) + gResult;
                    if (isEmptyGrid(simulatedGrid).Equals(false) && m_puzzleData.HasTileByGrid(simulatedGrid))
                    {
                        Vector2 positionOfSimulatedGrid;
                        positionOfSimulatedGrid = new Vector2();
                        if (m_usedTileObjList.ContainsKey(simulatedGrid))
                        {
                            positionOfSimulatedGrid.x = m_usedTileObjList[simulatedGrid].transform.localPosition.x;
                            positionOfSimulatedGrid.y = m_usedTileObjList[simulatedGrid].transform.localPosition.y;

                            float distanceNow =
                                MathUtility.Distance(_touchDonwPosByPuzzleBoard, positionOfSimulatedGrid);

                            // distanceMin 0 is the "none yet" state, so the first neighbour found
                            // always sets it.
                            if (distanceMin.Equals(0) || (distanceNow < distanceMin))
                            {
                                distanceMin = distanceNow;
                                dResult = DirectionGrid.GetDirectionByIndex(idx);
                            }
                        }
                    }
                }

                if (dResult.Equals(Direction.Empty).Equals(false))
                {
                    gResult += dGrid.GetGridByDirection(dResult);
                }

                dGrid.Release();
            }
            else if (m_selectedGridList.Count.Equals(1))
            {
                if (isEmptyGrid(gResult))
                {
                    gResult = GetSminulatedGridTouch(_touchDonwPosByPuzzleBoard, gResult);
                }
                else if (m_selectedGridList[0].Equals(gResult))
                {
                    gResult = GetSminulatedGridTouch(_touchDonwPosByPuzzleBoard, gResult);
                }
                else
                {
                    // A different tile is kept if it matches and connects to the selected one.
                    bool isMatchPair = false;
                    if (m_puzzleData.GetFaceIDByGrid(m_selectedGridList[0])
                        .Equals(m_puzzleData.GetFaceIDByGrid(gResult)))
                    {
                        isMatchPair = IsMatchGrid(m_selectedGridList[0], gResult);
                    }

                    // Otherwise the touch moves to a neighbour only if some neighbour does
                    // connect, so a deliberate wrong tap stays wrong.
                    if (isMatchPair.Equals(false))
                    {
                        if (IsMatchGridInSimulatedGridTouch(_touchDonwPosByPuzzleBoard, gResult))
                        {
                            gResult = GetSminulatedGridTouch(_touchDonwPosByPuzzleBoard, gResult);
                        }
                    }
                }
            }

            return gResult;
        }

        /// <summary>
        /// Path test between two grids using grid1's face; true when FindMapData returns at least
        /// two points.
        /// </summary>
        private bool IsMatchGrid(Grid grid1, Grid grid2)
        {
            bool ValidSimulatedGrid = false;

            List<Grid> pairedGridList = new List<Grid>();

            int faceID = m_puzzleData.GetFaceIDByGrid(grid1);
            FindMapData mapData = new FindMapData(m_puzzleData.Data, faceID, grid1, grid2);
            pairedGridList = mapData.FindingPath();

            // Both tests together mean at least 2 points.
            if ((2 <= pairedGridList.Count) && (0 < pairedGridList.Count))
            {
                ValidSimulatedGrid = true;
            }
            mapData.Release();

            return ValidSimulatedGrid;
        }

        /// <summary>
        /// True if any non-empty neighbour of gResult, other than the selected tile, connects to
        /// the selected tile; needs exactly one selected grid.
        /// </summary>
        private bool IsMatchGridInSimulatedGridTouch(Vector2 _touchPos, Grid gResult)
        {
            bool ValidSimulatedGridTouch = false;

            DirectionGrid dGrid = new DirectionGrid(8);

            for (int idx = 0; idx < dGrid.DirectionCount; ++idx)
            {
                Grid simulatedGrid = dGrid.GetGridByIndex(idx) + gResult;
                if (isEmptyGrid(simulatedGrid))
                    continue;

                // The selected tile itself is never offered as its own partner.
                if (m_selectedGridList[0].Equals(simulatedGrid))
                {
                    continue;
                }
                else
                {
                    if (IsMatchGrid(m_selectedGridList[0], simulatedGrid))
                    {
                        ValidSimulatedGridTouch = true;
                    }
                }
            }

            dGrid.Release();
            return ValidSimulatedGridTouch;
        }

        /// <summary>
        /// Picks a neighbour of gResult for a one-tile selection: first the nearest neighbour
        /// holding a tile, then any neighbour that matches and connects to the selected tile
        /// overrides it. With no candidate, gResult is returned unchanged.
        /// </summary>
        private Grid GetSminulatedGridTouch(Vector2 _touchPos, Grid gResult)
        {
            DirectionGrid dGrid = new DirectionGrid(8);
            Direction dResult = Direction.Empty;
            float distanceMinTouched = 0;

            // Collects every neighbour with a placed view for the second pass.
            List<int> lisMatchDirectionIndex = new List<int>();
            for (int idx = 0; idx < dGrid.DirectionCount; ++idx)
            {
                Grid simulatedGridTouched = dGrid.GetGridByIndex(idx) + gResult;

                if (isEmptyGrid(simulatedGridTouched))
                    continue;

                if (m_selectedGridList[0].Equals(simulatedGridTouched))
                    continue;

                if (m_puzzleData.HasTileByGrid(simulatedGridTouched).Equals(false))
                    continue;

                Vector2 positionOfSimulatedGridTouch;
                positionOfSimulatedGridTouch = new Vector2();
                if (m_usedTileObjList.ContainsKey(simulatedGridTouched))
                {
                    positionOfSimulatedGridTouch.x = m_usedTileObjList[simulatedGridTouched].transform.localPosition.x;
                    positionOfSimulatedGridTouch.y = m_usedTileObjList[simulatedGridTouched].transform.localPosition.y;

                    float distanceNowForTouched =
                        MathUtility.Distance(_touchPos, positionOfSimulatedGridTouch);

                    lisMatchDirectionIndex.Add(idx);

                    if (distanceMinTouched.Equals(0) ||
                        (distanceNowForTouched < distanceMinTouched))
                    {
                        distanceMinTouched = distanceNowForTouched;
                        dResult = DirectionGrid.GetDirectionByIndex(idx);
                    }
                }
            }


            // Later matches override earlier ones, so the last connecting neighbour in direction
            // order wins, not the nearest.
            for (int idx = 0; idx < lisMatchDirectionIndex.Count; ++idx)
            {
                int matchDirectionIdx = lisMatchDirectionIndex[idx];

                Grid simulateGrid = dGrid.GetGridByIndex(matchDirectionIdx) + gResult;

                if (m_puzzleData.GetFaceIDByGrid(m_selectedGridList[0])
                        .Equals(m_puzzleData.GetFaceIDByGrid(simulateGrid)))
                {
                    List<Grid> pairedGridList = new List<Grid>();

                    int faceID = m_puzzleData.GetFaceIDByGrid(m_selectedGridList[0]);
                    FindMapData mapData = new FindMapData(m_puzzleData.Data, faceID, m_selectedGridList[0],
                        simulateGrid);
                    pairedGridList = mapData.FindingPath();
                    if ((2 <= pairedGridList.Count) && (0 < pairedGridList.Count))
                    {
                        dResult = DirectionGrid.GetDirectionByIndex(matchDirectionIdx);
                    }
                    mapData.Release();
                }
            }

            // Applies the chosen direction offset to the tapped grid.
            if (dResult.Equals(Direction.Empty).Equals(false))
            {
                gResult += dGrid.GetGridByDirection(dResult);
            }

            dGrid.Release();

            return gResult;
        }

        /// <summary>
        /// Treats a cell as empty for touch purposes when its face is 0 or one of the listed ids,
        /// or when it is a Number tile whose predecessor face is still on the board.
        /// </summary>
        private bool isEmptyGrid(Grid _grid)
        {
            bool isEmpty = false;
            // Face 0 is a cell without a tile; the other listed ids are treated the same way.
            if (m_puzzleData.GetFaceIDByGrid(_grid).Equals(0) ||
                m_puzzleData.GetFaceIDByGrid(_grid).Equals(9001) ||
                m_puzzleData.GetFaceIDByGrid(_grid).Equals(9002) ||
                m_puzzleData.GetFaceIDByGrid(_grid).Equals(5101) ||
                m_puzzleData.GetFaceIDByGrid(_grid).Equals(5102) ||
                m_puzzleData.GetFaceIDByGrid(_grid).Equals(5103))
            {
                isEmpty = true;
            }

            // Number tiles are only checked when the board has any, avoiding the extra lookups
            // otherwise.
            if (isEmpty.Equals(false) && m_puzzleData.HasTileType(TileType.Number))
            {
                // 숫자 블록 조건 검사
                if (m_puzzleData.GetTileTypeByGrid(_grid).Equals(TileType.Number))
                {
                    int numberIndex = m_puzzleData.GetFaceIDByGrid(_grid) - 5300;
                    int numberValue = 5300 + numberIndex - 1;
                    if (0 < m_puzzleData.GetGridListByFaceID(numberValue).Count)
                    {
                        isEmpty = true;
                    }
                }
            }

            return isEmpty;
        }

                /// <summary>
                /// Decides whether a tap may select _grid: inside the board, face above 0, a
                /// selectable type, Number tiles only once their predecessor is gone, and not on an
                /// Electro line.
                /// </summary>
                private bool isValidSelectingTileByGrid(Grid _grid)
        {
            bool isValid = false;

            // Bounds use Grid's own comparison against Grid.Invalid and Grid(11, 13).
            if (Grid.Invalid < _grid && _grid < new Grid(11, 13) && 0 < m_puzzleData.GetFaceIDByGrid(_grid))
            {
                switch (m_puzzleData.GetTileTypeByGrid(_grid))
                {
                    case TileType.Normal:
                    case TileType.Hidden:
                    case TileType.Hidden_Once:
                    case TileType.Locker:
                    case TileType.Shadow:
                    case TileType.Electro:

                    case TileType.Order:
                    case TileType.Freeze:
                    case TileType.blind:
                    case TileType.GoldenKey:
                    case TileType.Rope:
                    case TileType.Ghost_Blue:
                    case TileType.Ghost_Red:
                    case TileType.Ghost_Green:
                    case TileType.Character:
                        isValid = true;
                        break;
                    // Number tile N is selectable only when face − 1 is gone: 5303 waits while any
                    // 5302 remains.
                    case TileType.Number:
                        int numberIndex = m_puzzleData.GetFaceIDByGrid(_grid) - 5300;
                        int numberValue = 5300 + numberIndex - 1;
                        if (0 < m_puzzleData.GetGridListByFaceID(numberValue).Count)
                        {
                            isValid = false; //숫자블록이 여전히 있다면 false.
                        }
                        else
                        {
                            isValid = true; //숫자 블록이 없다면 true.
                        }
                        break;
                    default:
                        isValid = false;
                        break;
                }
            }

            // Electro rule: for a non-Electro tile, the first Electro tile sharing its row or
            // column is found. If that face has exactly two tiles lying on the tapped tile's Row
            // (or Column), the tap is rejected. With Electro tiles at Row 4 Column 2 and Row 4
            // Column 9, a tile at Row 4 Column 6 is refused.
            if (isValid.Equals(true))
            {
                if (m_puzzleData.HasTileType(TileType.Electro))
                {
                    // 전기 블록 조건 검사
                    if (m_puzzleData.GetTileTypeByGrid(_grid).Equals(TileType.Electro).Equals(false))
                    {
                        Grid pairedGridByLine = Grid.Invalid;
                        List<Grid> electroGridList = m_puzzleData.GetGridListByTileType(TileType.Electro);
                        // Stops at the first Electro tile on either line; the Remove before break
                        // does not disturb the enumeration.
                        foreach (Grid iGrid in electroGridList)
                        {
                            if (iGrid.Row.Equals(_grid.Row) || iGrid.Column.Equals(_grid.Column))
                            {
                                pairedGridByLine = iGrid;
                                electroGridList.Remove(pairedGridByLine);
                                break;
                            }
                        }

                        if (pairedGridByLine.Equals(Grid.Invalid).Equals(false))
                        {
                            int faceIDTailKind = m_puzzleData.GetFaceIDByGrid(pairedGridByLine);
                            List<Grid> electroPairedGridList = m_puzzleData.GetGridListByFaceID(faceIDTailKind);
                            // Only a face with exactly two tiles forms a line; other counts leave
                            // the tap valid.
                            if (electroPairedGridList.Count.Equals(2))
                            {
                                if (electroPairedGridList[0].Row.Equals(electroPairedGridList[1].Row) &&
                                    electroPairedGridList[0].Row.Equals(_grid.Row))
                                {
                                    isValid = false;
                                }
                                else if (electroPairedGridList[0].Column.Equals(electroPairedGridList[1].Column) &&
                                         electroPairedGridList[0].Column.Equals(_grid.Column))
                                {
                                    isValid = false;
                                }
                            }
                        }
                    }
                }
            }

            return isValid;
        }

                /// <summary>
                /// For a board with no pairs, returns tiles that may be removed anyway. With
                /// exactly 2 tiles of one face left, both are returned. Otherwise, if exactly one
                /// breakable face remains among faces other than Number, all its tiles are
                /// returned. An empty list means the caller shuffles.
                /// </summary>
                private List<Grid> getBreakableGridListAtUnclearBoard()
        {
            List<Grid> resultGridList = new List<Grid>();

            // Two tiles left: both are returned only if they share a face.
            if (GetRemainTilesCount().Equals(2))
            {
                List<int> remainFaceIDList = m_puzzleData.GetRemainFaceIDList();
                if (remainFaceIDList.Count.Equals(1))
                {
                    List<Grid> gridList2 = m_puzzleData.GetGridListByFaceID(remainFaceIDList[0]);
                    while (0 < gridList2.Count)
                    {
                        Grid suspiciousGrid = gridList2[0];
                        gridList2.Remove(suspiciousGrid);
                        resultGridList.Add(suspiciousGrid);
                    }
                }
            }
            else
            {
                // Each remaining face is judged by the type of its first tile and then removed
                // from the list, so the loop always ends.
                List<int> remainFaceIDList = m_puzzleData.GetRemainFaceIDList();
                List<int> suspiciousFaceIDs = new List<int>();
                while (0 < remainFaceIDList.Count)
                {
                    int remainFaceID = remainFaceIDList[0];

                    List<Grid> simulatedGridList = m_puzzleData.GetGridListByFaceID(remainFaceID);

                    if (0 < simulatedGridList.Count)
                    {
                        TileType tileType = m_puzzleData.GetTileTypeByGrid(simulatedGridList[0]);
                        // Number faces are dropped without being counted; breakable types count as
                        // candidates; any other type is logged and dropped.
                        switch (tileType)
                        {
                            case TileType.Number:
                                remainFaceIDList.Remove(remainFaceID);
                                break;
                            case TileType.Normal:
                            case TileType.Hidden:
                            case TileType.Hidden_Once:
                            case TileType.Locker:
                            case TileType.Shadow:
                            case TileType.Freeze:
                            case TileType.blind:
                            case TileType.GoldenKey:
                            case TileType.Rope:
                            case TileType.Ghost_Blue:
                            case TileType.Ghost_Red:
                            case TileType.Ghost_Green:
                            case TileType.Character:
                                remainFaceIDList.Remove(remainFaceID);
                                suspiciousFaceIDs.Add(remainFaceID);
                                break;
                            default:
                                Debug.LogError(string.Format(">>>>> process unclear board : {0} tilType({1}) is not breakable.",
                                    remainFaceID, tileType));
                                remainFaceIDList.Remove(remainFaceID);
                                break;
                        }
                    }
                    else
                    {
                        remainFaceIDList.Remove(remainFaceID);
                    }
                }

                // Example: remaining faces A (Normal) and N (Number) leave only A as a candidate,
                // so every A tile is returned.
                if (suspiciousFaceIDs.Count.Equals(1))
                {
                    int suspiciousFaceID = suspiciousFaceIDs[0];
                    suspiciousFaceIDs.Remove(suspiciousFaceID);
                    List<Grid> gridList = m_puzzleData.GetGridListByFaceID(suspiciousFaceID);
                    while (0 < gridList.Count)
                    {
                        Grid suspiciousGrid = gridList[0];
                        gridList.Remove(suspiciousGrid);
                        resultGridList.Add(suspiciousGrid);
                    }
                }

                remainFaceIDList.Clear();
                suspiciousFaceIDs.Clear();
            }

            return resultGridList;
        }

                /// <summary>
                /// Removes grids in pairs (i, i + 1) and runs all removal side effects. Flags:
                /// _isDispatch false marks a removal replayed from the partner or NPC (no event, no
                /// idle reset, no passive skills, Coop2P effect). _isInsteadNPC lets skill tiles
                /// fire in that case. _isUseItemSkill marks hammer and bomb removals, which do not
                /// trigger passive skills. The list must not be empty.
                /// </summary>
                private IEnumerator validSelectedTiles(List<Grid> _distinguishGridList, List<Grid> _wayPointList = null,
            bool _isDispatch = true, bool _isInsteadNPC = false, bool _isUseItemSkill = false)
        {
            Dictionary<Grid, TileObject> validTileDictionary = new Dictionary<Grid, TileObject>();

	        // The lock covers the whole removal; touches on locked grids are ignored and deferred
	        // shuffles wait.
	        m_bBoardLock = true;

	        for (int i = 0; i < _distinguishGridList.Count; ++i)
	        {
		        if (!m_listBoardLock.Contains (_distinguishGridList[i]))
		        {
			        m_listBoardLock.Add (_distinguishGridList [i]);
		        }
		        else
		        {
			        Debug.LogWarning("이미 삭제 대기중이 블록에 같은 블록을 또 넣으려 합니다."+_distinguishGridList[i]);
		        }
	        }

            // Pairs are refreshed before the removal, while the tiles are still in the data.
            checkPairingTiles();

            // The guide line needs a path of at least two points; hammer, bomb and received
            // removals pass none.
            if (_wayPointList != null)
            {
                if (1 < _wayPointList.Count)
                {
                    GuideLinerManager.Instance.Show(_wayPointList, m_bComboCheck,TIME_RESTORE);
                }
            }


            // The 100 ms wait lets the guide line show before tiles vanish.
            yield return new WaitForSeconds(TIME_RESTORE);

            // A single grid is not removed from the data; only its Number successor faces are
            // refreshed and the lock is released.
            if (_distinguishGridList.Count == 1)
            {
                Debug.LogWarning("부서지는 타일은 2의배수가 아니면 안됩니다..!!! Error!!!");
                if (m_usedTileObjList.ContainsKey(_distinguishGridList[0]))
                {
                    int faceID = m_usedTileObjList[_distinguishGridList[0]].FaceID;

                    validTileDictionary.Add(_distinguishGridList[0], m_usedTileObjList[_distinguishGridList[0]]);

                    // For a Number tile, every tile of face + 1 is shown with its real face:
                    // removing 5302 reveals the 5303 tiles.
                    int rowColume = Mathf.FloorToInt(faceID / 100f) * 100;
                    if (rowColume.Equals(Constants.P_NUM1))
                    {
                        int numberIndex = faceID - Constants.P_NUM1;
                        int numberValueCurrent = (Constants.P_NUM1 + numberIndex + 1);

                        List<Grid> gridList = m_puzzleData.GetGridListByFaceID(numberValueCurrent);
                        foreach (Grid eachGrid in gridList)
                        {
                            m_usedTileObjList[eachGrid].FaceID = numberValueCurrent;
                        }
                    }
                }

	            m_bBoardLock = false;

	            for (int i = 0; i < _distinguishGridList.Count; ++i)
	            {
		            if (m_listBoardLock.Contains (_distinguishGridList[i]))
		            {
			            m_listBoardLock.Remove (_distinguishGridList [i]);
		            }
		            else
		            {
			            Debug.LogWarning("이미 삭제 대기중이 블록에 같은 블록을 삭제하려합니다.."+_distinguishGridList[i]);
		            }
	            }
            }
            else
            {
                // Holds the successor face of a special tile; the tiles carrying it are cleared
                // after the pair.
                int numberFaceID = 0;


                // Data removal and pair refresh happen before visuals, so later checks already see
                // the cleared board.
                clearValidPuzzleDataByPairedGrids(_distinguishGridList);

                // Stops before an unmatched last grid, so only full pairs are processed.
                for (int i = 0; i + 1 < _distinguishGridList.Count; i += 2)
                {
                    if (m_usedTileObjList.ContainsKey(_distinguishGridList[i]) &&
                        m_usedTileObjList.ContainsKey(_distinguishGridList[i + 1]))
                    {
                        int tileOneFaceID = m_usedTileObjList[_distinguishGridList[i]].FaceID;
                        int tileTwoFaceID = m_usedTileObjList[_distinguishGridList[i + 1]].FaceID;

                        validTileDictionary.Add(_distinguishGridList[i], m_usedTileObjList[_distinguishGridList[i]]);
                        validTileDictionary.Add(_distinguishGridList[i + 1],
                            m_usedTileObjList[_distinguishGridList[i + 1]]);

                        // A pair of freeze tiles triggers skill SK100 for 3 s, for own removals or
                        // replays with _isInsteadNPC.
                        if (tileOneFaceID.Equals(Constants.P_WALL_FREEZE) &&
                            tileTwoFaceID.Equals(Constants.P_WALL_FREEZE))
                        {
                            //block 처리
                            if ((_isDispatch.Equals(false) && _isInsteadNPC) || _isDispatch)
                            {
                                // UsingItemSkill's last argument is true for replayed removals.
                                Debug.Log("동결 스킬 자동 발동 ======================================");
                                //ui
                                //부수기전에 실행전.
                                ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");

                                //실행시
                                ScenePuzzle.Instance.UsingItemSkill("SK100", 3.0f, _isDispatch.Equals(false));
                            }
                        }

                        if (tileOneFaceID.Equals(Constants.P_WALL_BLIND) &&
                            tileTwoFaceID.Equals(Constants.P_WALL_BLIND))
                        {
                            //block 처리
                            if ((_isDispatch.Equals(false) && _isInsteadNPC) || _isDispatch)
                            {
                                Debug.Log("최면 스킬 자동 발동 ======================================");
                                //ui
                                //부수기전에 실행전.
                                ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");

                                //실행시
                                ScenePuzzle.Instance.UsingItemSkill("SK101", 5.0f, _isDispatch.Equals(false));
                            }
                        }

                        // A golden key pair plays its particle at the second tile.
                        if (tileOneFaceID.Equals(Constants.P_WALL_GOLDENKEY) &&
                            tileTwoFaceID.Equals(Constants.P_WALL_GOLDENKEY))
                        {
                            List<Vector3> keyPos = new List<Vector3>();
                            keyPos.Add(m_usedTileObjList[_distinguishGridList[i + 1]].transform.localPosition);
                            
                            EffectManager.Instance.PlayParticleByType(EffectType.GoldKey, keyPos);
                        }

                        // A character pair plays an effect and sound and adds 2 to the cleared
                        // count, one for each tile.
                        if (Constants.P_WALL_CHAR_ANIMAL <  tileOneFaceID && Constants.P_WALL_CHAR_ANIMAL_MAX > tileOneFaceID &&
                            Constants.P_WALL_CHAR_ANIMAL <  tileTwoFaceID && Constants.P_WALL_CHAR_ANIMAL_MAX > tileTwoFaceID) {
                            List<Vector3> charPos = new List<Vector3> ();
                            charPos.Add (m_usedTileObjList [_distinguishGridList [i + 1]].transform.localPosition);
                            EffectManager.Instance.PlayParticleByType (EffectType.Char_Effect, charPos);
                            SoundManager.instance.play ("se_AFG3927", 0f, 1, 1f, -1);
                            ScenePuzzle.Instance.CharacterBlockCleared += 2;
                        }

                        // Both tiles are checked because each can reveal its own Number successor
                        // face.
                        int rowColume = Mathf.FloorToInt(tileOneFaceID / 100f) * 100;
                        if (rowColume.Equals(Constants.P_NUM1))
                        {
                            int numberIndex = tileOneFaceID - Constants.P_NUM1;
                            int numberValueCurrent = (Constants.P_NUM1 + numberIndex + 1);

                            List<Grid> gridList = m_puzzleData.GetGridListByFaceID(numberValueCurrent);
                            foreach (Grid eachGrid in gridList)
                            {
                                m_usedTileObjList[eachGrid].FaceID = numberValueCurrent;
                            }
                        }

                        rowColume = Mathf.FloorToInt(tileTwoFaceID / 100f) * 100;
                        if (rowColume.Equals(Constants.P_NUM1))
                        {
                            int numberIndex = tileTwoFaceID - Constants.P_NUM1;
                            int numberValueCurrent = (Constants.P_NUM1 + numberIndex + 1);

                            List<Grid> gridList = m_puzzleData.GetGridListByFaceID(numberValueCurrent);
                            foreach (Grid eachGrid in gridList)
                            {
                                m_usedTileObjList[eachGrid].FaceID = numberValueCurrent;
                            }
                        }

                        // Matching chain pairs of any of the three colours report a rope break to
                        // the UI.
                        if (tileOneFaceID == Constants.P_WALL_CHAIN_GREEN &&
                            tileTwoFaceID == Constants.P_WALL_CHAIN_GREEN ||
                            tileOneFaceID == Constants.P_WALL_CHAIN_ORANGE &&
                            tileTwoFaceID == Constants.P_WALL_CHAIN_ORANGE ||
                            tileOneFaceID == Constants.P_WALL_CHAIN_PINK &&
                            tileTwoFaceID == Constants.P_WALL_CHAIN_PINK)
                        {
                            ScenePuzzle.Instance.GetPuzzleUI().SetBreakRopeBlock(tileOneFaceID);
                        }

                        ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");
                    }
                    else
                    {
                        Debug.LogWarning("not have key map~!");
                    }
                }

                // Face id returned by the boss attack effect and sent with cooperation TILE_PAIRED
                // events.
                int addPairPosFaceId = 0;


                // Boss modes stop selection effects and send the tile positions to the boss
                // attack, unless the game has already failed.
                if (ScenePuzzle.Instance.GameType == GameType.CooperationBoss ||
                    ScenePuzzle.Instance.GameType == GameType.Boss)
                {
                    List<Vector3> tilePositions = new List<Vector3>();

                    foreach (Grid eachGrid in _distinguishGridList)
                    {
                        EffectManager.Instance.StopSelectedAnimationByGrid(eachGrid);
                        EffectManager.Instance.StopSelectedAnimationByGrid_Combo(eachGrid);

                        if (true == m_usedTileObjList.ContainsKey(eachGrid))
                        {
                            Vector3 tilePos = m_usedTileObjList[eachGrid].transform.localPosition;
                            tilePositions.Add(tilePos);
                        }
                    }

                    if (ScenePuzzle.Instance.State != GameState.Failed)
                        addPairPosFaceId = m_puzzleUI.AttackBossEffect(tilePositions, _isDispatch);
                    else
                    {
                        Debug.LogWarning("************** GameState Failed : AttackBossEffect ");
                    }
                }


                // Cooperation modes send the grid-to-view dictionary and the boss face id; other
                // modes send the grid list.
                if (_isDispatch)
                {
						if (ScenePuzzle.Instance.GameType == GameType.CooperationNormal  ||
						    ScenePuzzle.Instance.GameType == GameType.CooperationTeam ||
						    ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
                    {
                        DispatchEvent(new GameEvent(GameEvent.TILE_PAIRED, validTileDictionary, addPairPosFaceId, this));
                    }
                    else
                    {
                        DispatchEvent(new GameEvent(GameEvent.TILE_PAIRED, _distinguishGridList, this));
                    }

                }

                // Only own removals count as activity for the idle hint.
                if (_isDispatch)
                {
                    ResetUnbrokenTime();
                }

                // Positions carry the view depth in z for the particle effects.
                List<Vector3> pos = new List<Vector3>();
                foreach (Grid eachGrid in _distinguishGridList)
                {
                    EffectManager.Instance.StopSelectedAnimationByGrid(eachGrid);
                    EffectManager.Instance.StopSelectedAnimationByGrid_Combo(eachGrid);

                    if (m_usedTileObjList.ContainsKey(eachGrid))
                    {
                        Vector3 tilePos = m_usedTileObjList[eachGrid].transform.localPosition;
                        tilePos.z = m_usedTileObjList[eachGrid].Depth;
                        pos.Add(tilePos);
                    }
                }

                // Effect choice: Combo1 by default, Combo2to9 for 2 to 9, Combo10 at exactly 10
                // (which also resets m_currentCombo to 0); a continuous combo divisible by 7
                // overrides with Combo7.
                EffectType effectType = EffectType.Combo1;
                if ((1 < m_currentCombo) && (m_currentCombo < SKILL_ACTIVE_COMBONUM))
                {
                    effectType = EffectType.Combo2to9;
                }
                else if (m_currentCombo.Equals(SKILL_ACTIVE_COMBONUM))
                {
                    effectType = EffectType.Combo10;
                    m_currentCombo = 0;
                }

                // Checks the continuous counter, so the 7th, 14th… pairs get Combo7.
                if ((m_continuityCombo%7) == 0 && m_continuityCombo != 0)
                {
                    effectType = EffectType.Combo7;
                }

                EffectManager.Instance.PlayParticleByType(effectType, pos);

                // Replayed removals also show the Coop2P effect; a hint covering a removed grid is
                // ended.
                if (_isDispatch.Equals(false))
                {
                    EffectManager.Instance.PlayParticleByType(EffectType.Coop2P, pos);

                    for (int i = 0; i < _distinguishGridList.Count; ++i)
                    {
                        // One match is enough, so the loop breaks after clearing the hint.
                        if (m_isHint.Equals(true) && m_hintGridList.Contains(_distinguishGridList[i]))
                        {
                            StopCoroutine(processHint());
                            GuideLinerManager.Instance.HideAll();
                            restoreHintGrids();
                            break;
                        }
                    }
                }

                //				S타일 콤보게이지 효과
                if ((effectType == EffectType.Combo2to9) || (effectType == EffectType.Combo10))
					if (ScenePuzzle.Instance.GameTypeSub != StageIngameType.Type_Daily)
                switch (ScenePuzzle.Instance.GameType)
                {
                    case GameType.Normal:
                    case GameType.CooperationNormal:
                        // The shake runs only in Normal and cooperation normal games outside
                        // Daily, beyond the 4th continuous pair; on completion both transforms are
                        // reset to the origin.
                        if (m_continuityCombo > 4)
                            gameObject.transform.DOShakePosition(0.2f, 5f, 30, 90f, false).OnComplete((
                                () =>
                                {
                                    gameObject.transform.DOKill();
                                    m_puzzleUI.gameObject.transform.DOKill();
                                    gameObject.transform.localPosition = Vector3.zero;
                                    m_puzzleUI.gameObject.transform.localPosition = Vector3.zero;
                                }));
                        break;
                }

                // The combo popup sits one tile height above the second grid, offset by the board
                // position.
                if (m_usedTileObjList.ContainsKey(_distinguishGridList[1]))
                {
                    if (1 < m_continuityCombo)
                    {
                        Vector3 pos2 = m_puzzleBoardPos;
                        pos2.x += m_usedTileObjList[_distinguishGridList[1]].transform.localPosition.x;
                        pos2.y += m_usedTileObjList[_distinguishGridList[1]].transform.localPosition.y + 81;

                        // Skipped when the continuous combo did not change, e.g. for hammer or
                        // received removals.
                        if(m_PrevcontinuityCombo != m_continuityCombo)
                        m_comboAnimation.ShowCombo(m_continuityCombo, TIME_COMBO, pos2, m_usedTileObjList[_distinguishGridList[1]].Depth);
                        
						// Floating combo images appear at 5, 10, 15 and 20: 15 gives temp 3 and
						// remainder 0; 25 gives temp 5 and is skipped.
						int temp = m_continuityCombo/5;
						int temp2 = m_continuityCombo%5;
						if(0 < temp && 5 > temp && temp2 == 0)
						{
							GameObject obj = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_floatingCombo")) as GameObject;
							obj.transform.parent = m_comboAnimation.transform.parent;
							obj.transform.localScale = Vector3.one;
							obj.transform.localPosition = new Vector3(0, 0, 0);
							obj.GetComponent<FloatComboEffect> ().SetComboImage (temp);
						}

                        // Milestone feedback at 3, 5, 6 and 10 continuous pairs; 5 and 10 also
                        // count toward ScenePuzzle totals.
                        if (m_continuityCombo == 3)
                        {
                            SoundManager.instance.play("se_76");
                        }
                        
                        if (m_continuityCombo == 5)
                        {
                            ScenePuzzle.Instance.FiveComboCount++;
                        }
                        
                        if (m_continuityCombo == 6)
                        {
                            SoundManager.instance.play("se_77");
                        }

                        if (m_continuityCombo == SKILL_ACTIVE_COMBONUM)
                        {
                            ScenePuzzle.Instance.TenComboCount++;
                            SoundManager.instance.play("se_78");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("m_usedTileObjList is not contain grid : " + _distinguishGridList[1]);
                }

                // Pair sound volume; raised to 1 on every 10th pair.
                float soundVlume = 0.2f;
                // Sound step: m_currentCombo % 10 with 0 mapped to 10. A combo of 3 gives 3; 0
                // (after a reset at 10, or with no combo running) gives 10.
                int numberFrom14 = m_currentCombo%SKILL_ACTIVE_COMBONUM;
                if (numberFrom14 <= 0)
                {
                    numberFrom14 = SKILL_ACTIVE_COMBONUM;
                }

                // Step 10 adds a random pick of two cheer sounds, each with about half chance.
                if (numberFrom14.Equals(SKILL_ACTIVE_COMBONUM))
                {
                    string strFileName = string.Empty;
                    float rand = UnityEngine.Random.Range(0f, 1f);
                    if (rand < 0.5f)
                    {
                        strFileName = "se_49";
                    }
                    else
                    {
                        strFileName = "se_50";
                    }

                    SoundManager.instance.play(strFileName);
                    soundVlume = 1f;
                }

                // Step + 14 names the clip: 3 gives "se_17", 10 gives "se_24".
                numberFrom14 = numberFrom14 + 14;
                string effectName = "se_###".Replace("###", string.Format("{0:00}", numberFrom14));

                // Combo clips play only when the continuous combo changed.
                if (m_PrevcontinuityCombo != m_continuityCombo)
                {
                    SoundManager.instance.play(effectName, 0f, 1, 1f, -1);
                }

                SoundManager.instance.play("se_8", 0f, 1, soundVlume, -1);

                pos.Clear();
                pos = null;

                // Recorded after all combo feedback so the next removal can compare against it.
                m_PrevcontinuityCombo = m_continuityCombo;

                // The bonus effect follows the hammer state, which may have been armed during this
                // removal.
                if (m_isHammering)
                {
                    EffectManager.Instance.SetEnableBonusEffect(true);
                }
                else if (m_isHammering.Equals(false) && EffectManager.Instance.IsEnableBonusEffect())
                {
                    EffectManager.Instance.SetEnableBonusEffect(false);
                }

                // Passive skills roll only for own player removals, not for replays or hammer and
                // bomb removals.
                if (_isDispatch && (_isUseItemSkill == false))
                {

                    // Auto hint needs no running hint or shuffle.
                    if (ScenePuzzle.Instance.IsPassiveSkillActiveByProbability(IngameSkillType.Ingame_Skill_Broken_Hint) &&
                        m_isHint.Equals(false)
                        && m_isShuffling.Equals(false))
                    {
                        Debug.Log("SK029 발동 힌트 발동");
                        //ui
                        //부수기전에 실행전.
                        ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");

                        //실행시
						HintAuto (ScenePuzzle.Instance.GetSkillValueInIngame (IngameSkillType.Ingame_Skill_Broken_Hint));


						//발동 대사
						GameObject talkBallon = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_SkillChat")) as GameObject;
						talkBallon.transform.parent = transform;
						talkBallon.transform.localScale = Vector3.one;
                    }
                    
                    // The hammer skill needs more than 2 non-locker tiles, no shuffle and no armed
                    // hammer.
                    if (ScenePuzzle.Instance.IsPassiveSkillActiveByProbability(IngameSkillType.Ingame_Skill_Broken_Hammer))
                    {
                    		if (BoardManager.Instance.GetRemainTilesCountExceptLocker () > 2 && !BoardManager.Instance.IsShuffling) 
                    		{
							if (BoardManager.Instance.IsHammeringItem.Equals (false)) {
								Debug.Log ("SK030 발동 해머 발동");
								ScenePuzzle.Instance.GetPuzzleUI ().PlaySpineAnimation ("win");
								HammerByItem ();
								
								//발동 대사
								GameObject talkBallon = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_SkillChat")) as GameObject;
								talkBallon.transform.parent = transform;
								talkBallon.transform.localScale = Vector3.one;
							}
                    		}
                        else
                        {
                            Debug.Log("####################### 해머 발동 실패 " + BoardManager.Instance.GetRemainTilesCountExceptLocker());
                        }
                    }
                    
                    // The bomb skill removes one pair; it needs more than 2 non-locker tiles and
                    // no shuffle, hint or hammer.
                    if (ScenePuzzle.Instance.IsPassiveSkillActiveByProbability(IngameSkillType.Ingame_Skill_Broken_Bomb))
                    {
                        if (BoardManager.Instance.GetRemainTilesCountExceptLocker() > 2)
                        {
                            if (m_isShuffling.Equals(false) && m_isHint.Equals(false) && m_isHammering.Equals(false))
                            {
                                Debug.Log("SK031 발동 폭탄 발동");
                                //ui
                                //부수기전에 실행전.
                                ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");

                                //실행시
                                this.Bomb(1);
								
								//발동 대사
								GameObject talkBallon = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_SkillChat")) as GameObject;
								talkBallon.transform.parent = transform;
								talkBallon.transform.localScale = Vector3.one;
                            }
                        }
                        else
                        {
                            Debug.Log("####################### 폭탄 발동 실패 " + BoardManager.Instance.GetRemainTilesCountExceptLocker());
                        }
                    }

                    // Freeze and blind combo skills roll only in these versus-type modes.
                    if (ScenePuzzle.Instance.GameType == GameType.CooperationTeam ||
                        ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne ||
                        ScenePuzzle.Instance.GameType == GameType.PvP ||
                        ScenePuzzle.Instance.GameType == GameType.StageMatch ||
                        ScenePuzzle.Instance.GameType == GameType.Team)
                    {
                        if (ScenePuzzle.Instance.IsPassiveSkillActiveByProbability(IngameSkillType.Ingame_Skill_Combo_Freeze))
                        {
                            Debug.Log("SK100 발동 동결 발동");
                            //ui
                            //부수기전에 실행전.
                            ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");

                            //실행시
                            ScenePuzzle.Instance.UsingItemSkill("SK100",
                                ScenePuzzle.Instance.GetSkillValueInIngame(IngameSkillType.Ingame_Skill_Combo_Freeze),
                                _isDispatch.Equals(false));
							
								//이펙트 
								List<Vector3> posEffect = new List<Vector3>();
								posEffect.Add (ScenePuzzle.Instance.transform.position);
								EffectManager.Instance.PlayParticleByType (EffectType.SkillEffectReverse, posEffect);
							
								//발동 대사
								GameObject talkBallon2 = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_SkillChat")) as GameObject;
								talkBallon2.transform.parent = transform;
								talkBallon2.transform.localScale = Vector3.one;
                        }
                        
                        if (ScenePuzzle.Instance.IsPassiveSkillActiveByProbability(IngameSkillType.Ingame_Skill_Combo_Blind))
                        {
                            Debug.Log("SK033 발동 최면 발동");
                            //ui
                            //부수기전에 실행전.
                            ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("win");

                            //실행시
                            ScenePuzzle.Instance.UsingItemSkill("SK101",
                                ScenePuzzle.Instance.GetSkillValueInIngame(IngameSkillType.Ingame_Skill_Combo_Blind),
                                _isDispatch.Equals(false));

							//이펙트 
							List<Vector3> posEffect = new List<Vector3>();
							posEffect.Add (ScenePuzzle.Instance.transform.position);
							EffectManager.Instance.PlayParticleByType (EffectType.SkillEffect, posEffect);
							
							//발동 대사
							GameObject talkBallon = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_SkillChat")) as GameObject;
							talkBallon.transform.parent = transform;
							talkBallon.transform.localScale = Vector3.one;
                        }
                    }
                }

                // Views are recycled here; a special tile also records its successor face (face +
                // 100) first.
                foreach (Grid eachGrid in _distinguishGridList)
                {
                    if (m_usedTileObjList.ContainsKey(eachGrid))
                    {
                        // If several special tiles are removed, the last one's successor face is
                        // used.
                        if (m_usedTileObjList[eachGrid].FaceID.Equals(Constants.P_PLAY_SPCECIAL7) ||
                            m_usedTileObjList[eachGrid].FaceID.Equals(Constants.P_PLAY_SPCECIAL8) ||
                            m_usedTileObjList[eachGrid].FaceID.Equals(Constants.P_PLAY_SPCECIAL9))
                        {
                            numberFaceID = (m_usedTileObjList[eachGrid].FaceID + 100);
                        }
                        restoreTileByGrid(eachGrid, 2);
                    }
                }

                // Every tile with the successor face is cleared from view and data without a pair
                // check, with a Combo10 effect.
                if (0 < numberFaceID)
                {
                    if (0 < m_puzzleData.GetGridListByFaceID(numberFaceID).Count)
                    {
                        List<Grid> eraseGridList = new List<Grid>();
                        List<Vector3> pos2 = new List<Vector3>();
                        foreach (Grid eachGrid in m_puzzleData.GetGridListByFaceID(numberFaceID))
                        {
                            Vector3 tilePos2 = m_usedTileObjList[eachGrid].transform.localPosition;
                            tilePos2.z = m_usedTileObjList[eachGrid].Depth;
                            pos2.Add(tilePos2);
                            eraseGridList.Add(eachGrid);
                            restoreTileByGrid(eachGrid, 3);
                        }

                        foreach (Grid each in eraseGridList)
                        {
                            m_puzzleData.RemoveTileInfoByGrid(each);
                        }

                        EffectManager.Instance.PlayParticleByType(EffectType.Combo10, pos2);

                        eraseGridList.Clear();
                        eraseGridList = null;
                    }
                }


		        // Unlocking happens before the deferred shuffle, since Shuffle does not run while
		        // locked.
		        m_bBoardLock = false;

		        for (int i = 0; i < _distinguishGridList.Count; ++i)
		        {
			        if (m_listBoardLock.Contains (_distinguishGridList[i]))
			        {
				        m_listBoardLock.Remove (_distinguishGridList [i]);
			        }
			        else
			        {
				        Debug.LogWarning("이미 삭제 대기중이 블록에 같은 블록을 삭제하려합니다.."+_distinguishGridList[i]);
			        }
		        }

		        // Runs a shuffle that CommandShuffle deferred during this removal.
		        if (m_CheckShuffle == true) {
					Shuffle();
					m_CheckShuffle = false;
					Debug.Log("################ 보스 스킬 #################### ");
			} 
					

                // Pair refresh after special clears and shuffles, before the end and no-move
                // checks.
                checkPairingTiles();

        		// Completion counts placed views other than Block and BlockByLocker.
        		if (GetRemainTileInUsedTile ().Equals (0)) {
					m_isFinished = true;
					ScenePuzzle.Instance.setPuzzleUiTilesCount();
					DispatchEvent (new BaseEvent (BaseEvent.COMPLETE, this));
				} else if (GetPairedTilesCount ().Equals (0)) {
					Debug.Log ("No has pair");
					switch (ScenePuzzle.Instance.GameType) {
					case GameType.CooperationNormal:
					case GameType.CooperationTeam:
					case GameType.CooperationOneOnOne:
						// The recursive removal starts a new coroutine, which locks its own grids.
						List<Grid> suspiciousGrid = getBreakableGridListAtUnclearBoard ();
						if (0 < suspiciousGrid.Count) {
							StartCoroutine (validSelectedTiles (suspiciousGrid));
						} else {
							ShuffleForCoopPlayAuto_EX (_isInsteadNPC);
						}
						break;
					default:
						List<Grid> suspiciousGrid2 = getBreakableGridListAtUnclearBoard ();
						if (0 < suspiciousGrid2.Count) {
							StartCoroutine (validSelectedTiles (suspiciousGrid2));
						} else {
							// The lock list is cleared so the shuffle is not blocked by stale
							// entries.
							Debug.Log ("Auto Shuffle ===================== " + m_listBoardLock.Count);
							m_listBoardLock.Clear ();
							Shuffle ();
						}						
						break;
					}
				}

                        // Mission checks run only in Normal games, after the removal has settled.
                        if (ScenePuzzle.Instance.GameType == GameType.Normal)
                        {
                            if (ScenePuzzle.Instance.GameTypeSub == StageIngameType.Type_GetRope)
                            {
                                if (CheckFinishGameInRopeMission())
                                {
                                    DoFinishGameInRopeMission();
                                }
                            }

                            // UpdateGhostBlockPos returns false once no mission ghosts remain,
                            // which ends the game.
                            if (ScenePuzzle.Instance.GameTypeSub == StageIngameType.Type_CatchGhost)
                            {
                                if (UpdateGhostBlockPos(_distinguishGridList) == false)
                                {
                                    DoFinishGameInGhostCatchMission();
                                }
                            }
                        }
            }
        }

                /// <summary>
                /// Counts views by their own TileType, excluding Block and BlockByLocker, to decide
                /// completion.
                /// </summary>
                private int GetRemainTileInUsedTile()
        {
	        int result = m_usedTileObjList.Count;

	        foreach (KeyValuePair<Grid, TileObject> each in m_usedTileObjList){
		        if (each.Value.TileType.Equals (TileType.Block) ||
			        each.Value.TileType.Equals (TileType.BlockByLocker)) {
			        --result;
		        }
	        }

            return result;
        }

        /// <summary>
        /// Moves the ghost tiles after a removal. Returns false with no mission ghosts left.
        /// Otherwise, on a clone, each ghost colour still present turns back to Normal, and a
        /// random Normal tile plus another tile of its face take that colour; the clone then
        /// replaces the board through ResetBoard.
        /// </summary>
        private bool UpdateGhostBlockPos(List<Grid> _distinguishGrid)
        {
            // A false return is what triggers DoFinishGameInGhostCatchMission.
            if (m_puzzleData.GetRemainMissionGhostBlockCount() == 0)
            {
                return false;
            }

            bool bIsBlue = false;
            bool bIsRed = false;
            bool bIsGreen= false;

            // All moves are made on a clone, because ResetBoard clears the current object before
            // adopting the new one.
            PuzzleData copiedPuzzle = new PuzzleData(11, 13);
            copiedPuzzle = m_puzzleData.Clone;
            foreach (KeyValuePair<Grid, TileInfo> each in copiedPuzzle.GetDataByDictionary())
            {
                bool bIgnoreCurrentTile = false;
                for (int iIndex = 0; iIndex < _distinguishGrid.Count; ++iIndex)
                {
                    if (each.Key.Column == _distinguishGrid[iIndex].Column)
                    {
                        if (each.Key.Row == _distinguishGrid[iIndex].Row)
                        {
                            bIgnoreCurrentTile = true;
                            break;
                        }
                    }
                }
                if(bIgnoreCurrentTile)
                    continue;

                // Only ghost types set the colour flags.
                if(each.Value.Type!= TileType.Ghost_Blue && each.Value.Type!= TileType.Ghost_Green && each.Value.Type!= TileType.Ghost_Red ) 
                    continue;

                if(each.Value.Type== TileType.Ghost_Blue )
                    bIsBlue = true;
                if(each.Value.Type== TileType.Ghost_Red )
                    bIsRed = true;
                if(each.Value.Type== TileType.Ghost_Green )
                    bIsGreen = true;
            }
            // Grids already given a ghost in this call, so colours do not land on the same tiles.
            List<Grid> gridVisitedBefore = new List<Grid>();
            if (bIsBlue)
            {
                Debug.Log("bIsBlue == true =================== ");
                Grid gridMovingPre = new Grid();
                TileInfo gridMovingPreInfo = new TileInfo();
                Grid gridMovingNext = new Grid();
                TileInfo gridMovingNextInfo = new TileInfo();
                int iFaceValue = 0;
                
                // The random pick comes from the live board's Normal tiles, excluding grids used
                // so far.
                Dictionary<Grid, TileInfo> gridMoveToRandom = GetRandomGridByGhost(gridVisitedBefore);
                if (gridMoveToRandom.Count != 0)
                {
                    // Current blue ghosts (excluding just-removed grids) are collected, then set
                    // back to Normal with their face.
                    Dictionary<Grid, TileInfo> tempGridList = new Dictionary<Grid, TileInfo>();
                    foreach (KeyValuePair<Grid, TileInfo> each in copiedPuzzle.GetDataByDictionary())
                    {
                        bool bIgnoreCurrentTile = false;
                        for (int iIndex = 0; iIndex < _distinguishGrid.Count; ++iIndex)
                        {
                            if (each.Key.Column == _distinguishGrid[iIndex].Column)
                            {
                                if (each.Key.Row == _distinguishGrid[iIndex].Row)
                                {
                                    bIgnoreCurrentTile = true;
                                    break;
                                }
                            }
                        }
                        if(bIgnoreCurrentTile)
                            continue;

                        if (each.Value.Type == TileType.Ghost_Blue)
                        {
                            tempGridList[each.Key] = each.Value;
                        }
                    }
                    // Done after collection so the dictionary being enumerated is not changed.
                    foreach (KeyValuePair<Grid, TileInfo> each in tempGridList)
                    {
                        copiedPuzzle.ReplaceTileInfoByGrid(each.Key, 1, each.Value.FaceID, TileType.Normal);
                    }
                    
                    // Takes the single picked entry.
                    foreach (KeyValuePair<Grid, TileInfo> dataEach in gridMoveToRandom)
                    {
                        gridMovingPre = dataEach.Key;
                        gridMovingPreInfo = dataEach.Value;
                        iFaceValue = dataEach.Value.FaceID;
                        break;
                    }
                    // The picked tile and one more tile of the same face become the new blue pair.
                    copiedPuzzle.ReplaceTileInfoByGrid(gridMovingPre, 6401, gridMovingPreInfo.FaceID, TileType.Ghost_Blue);
                    gridVisitedBefore.Add(gridMovingPre);
                    List<Grid> gridList = copiedPuzzle.GetGridListByFaceID(iFaceValue);
                    Debug.Log("bIsBlue == true " + gridList.Count + "   " + iFaceValue);

                    // Draws until a tile other than the first is found, so the face must have a
                    // second tile in the clone.
                    while (true)
                    {
                        int index = UnityEngine.Random.Range(0, gridList.Count);
                        if (gridList[index].Column == gridMovingPre.Column && gridList[index].Row == gridMovingPre.Row)
                        {

                        }
                        else
                        {
                            gridMovingNext = gridList[index];
                            gridMovingNextInfo = copiedPuzzle.GetTileInfoByGrid(gridMovingNext);
                            break;
                        }
                    }
                    copiedPuzzle.ReplaceTileInfoByGrid(gridMovingNext, 6401, gridMovingNextInfo.FaceID, TileType.Ghost_Blue);
                    gridVisitedBefore.Add(gridMovingNext);
                }
            }
            // Red repeats the blue steps with its own face id and type.
            if (bIsRed)
            {
                Debug.Log("bIsRed == true =================== ");
                Grid gridMovingPre = new Grid();
                TileInfo gridMovingPreInfo = new TileInfo();
                Grid gridMovingNext = new Grid();
                TileInfo gridMovingNextInfo = new TileInfo();
                int iFaceValue = 0;
                
                Dictionary<Grid, TileInfo> gridMoveToRandom = GetRandomGridByGhost(gridVisitedBefore);
                if (gridMoveToRandom.Count != 0)
                {
                    Dictionary<Grid, TileInfo> tempGridList = new Dictionary<Grid, TileInfo>();
                    foreach (KeyValuePair<Grid, TileInfo> each in copiedPuzzle.GetDataByDictionary())
                    {
                        bool bIgnoreCurrentTile = false;
                        for (int iIndex = 0; iIndex < _distinguishGrid.Count; ++iIndex)
                        {
                            if (each.Key.Column == _distinguishGrid[iIndex].Column)
                            {
                                if (each.Key.Row == _distinguishGrid[iIndex].Row)
                                {
                                    bIgnoreCurrentTile = true;
                                    break;
                                }
                            }
                        }
                        if(bIgnoreCurrentTile)
                            continue;

                        if (each.Value.Type == TileType.Ghost_Red)
                        {
                            tempGridList[each.Key] = each.Value;
                        }
                    }
                    foreach (KeyValuePair<Grid, TileInfo> each in tempGridList)
                    {
                        copiedPuzzle.ReplaceTileInfoByGrid(each.Key, 1, each.Value.FaceID, TileType.Normal);
                    }
                    
                    foreach (KeyValuePair<Grid, TileInfo> dataEach in gridMoveToRandom)
                    {
                        gridMovingPre = dataEach.Key;
                        gridMovingPreInfo = dataEach.Value;
                        iFaceValue = dataEach.Value.FaceID;
                        break;
                    }
                    copiedPuzzle.ReplaceTileInfoByGrid(gridMovingPre, 6402, gridMovingPreInfo.FaceID, TileType.Ghost_Red);
                    gridVisitedBefore.Add(gridMovingPre);
                    List<Grid> gridList = copiedPuzzle.GetGridListByFaceID(iFaceValue);
                    Debug.Log("bIsRed == true " + gridList.Count + "   " + iFaceValue);
                    
                    while (true)
                    {
                        int index = UnityEngine.Random.Range(0, gridList.Count);
                        if (gridList[index].Column == gridMovingPre.Column && gridList[index].Row == gridMovingPre.Row)
                        {
                            
                        }
                        else
                        {
                            gridMovingNext = gridList[index];
                            gridMovingNextInfo = copiedPuzzle.GetTileInfoByGrid(gridMovingNext);
                            break;
                        }
                    }
                    copiedPuzzle.ReplaceTileInfoByGrid(gridMovingNext, 6402, gridMovingNextInfo.FaceID, TileType.Ghost_Red);
                    gridVisitedBefore.Add(gridMovingNext);
                }
            }
            // Green repeats the blue steps with its own face id and type.
            if (bIsGreen)
            {
                Debug.Log("bIsGreen == true =================== ");
                Grid gridMovingPre = new Grid();
                TileInfo gridMovingPreInfo = new TileInfo();
                Grid gridMovingNext = new Grid();
                TileInfo gridMovingNextInfo = new TileInfo();
                int iFaceValue = 0;
                
                Dictionary<Grid, TileInfo> gridMoveToRandom = GetRandomGridByGhost(gridVisitedBefore);
                if (gridMoveToRandom.Count != 0)
                {
                    Dictionary<Grid, TileInfo> tempGridList = new Dictionary<Grid, TileInfo>();
                    foreach (KeyValuePair<Grid, TileInfo> each in copiedPuzzle.GetDataByDictionary())
                    {
                        bool bIgnoreCurrentTile = false;
                        for (int iIndex = 0; iIndex < _distinguishGrid.Count; ++iIndex)
                        {
                            if (each.Key.Column == _distinguishGrid[iIndex].Column)
                            {
                                if (each.Key.Row == _distinguishGrid[iIndex].Row)
                                {
                                    bIgnoreCurrentTile = true;
                                    break;
                                }
                            }
                        }
                        if(bIgnoreCurrentTile)
                            continue;

                        if (each.Value.Type == TileType.Ghost_Green)
                        {
                            tempGridList[each.Key] = each.Value;
                        }
                    }
                    foreach (KeyValuePair<Grid, TileInfo> each in tempGridList)
                    {
                        copiedPuzzle.ReplaceTileInfoByGrid(each.Key, 1, each.Value.FaceID, TileType.Normal);
                    }
                    
                    foreach (KeyValuePair<Grid, TileInfo> dataEach in gridMoveToRandom)
                    {
                        gridMovingPre = dataEach.Key;
                        gridMovingPreInfo = dataEach.Value;
                        iFaceValue = dataEach.Value.FaceID;
                        break;
                    }
                    copiedPuzzle.ReplaceTileInfoByGrid(gridMovingPre, 6403, gridMovingPreInfo.FaceID, TileType.Ghost_Green);
                    gridVisitedBefore.Add(gridMovingPre);
                    List<Grid> gridList = copiedPuzzle.GetGridListByFaceID(iFaceValue);
                    Debug.Log("bIsGreen == true " + gridList.Count + "   " + iFaceValue);
                    
                    while (true)
                    {
                        int index = UnityEngine.Random.Range(0, gridList.Count);
                        if (gridList[index].Column == gridMovingPre.Column && gridList[index].Row == gridMovingPre.Row)
                        {
                            
                        }
                        else
                        {
                            gridMovingNext = gridList[index];
                            gridMovingNextInfo = copiedPuzzle.GetTileInfoByGrid(gridMovingNext);
                            break;
                        }
                    }
                    copiedPuzzle.ReplaceTileInfoByGrid(gridMovingNext, 6403, gridMovingNextInfo.FaceID, TileType.Ghost_Green);
                    gridVisitedBefore.Add(gridMovingNext);
                }
            }            
            // Shown immediately (no hiding), so the board stays playable.
            ResetBoard(copiedPuzzle, false);
            return true;
        }

        /// <summary>
        /// Boss skill turning nChangeBlockNum random Normal tiles into Hidden tiles on a clone,
        /// with an effect at each, then reloading the board. Returns false without change when too
        /// few tiles remain: 4 blocks need at least 7 remaining tiles.
        /// </summary>
        public bool UpdateChangeHiddenBlockByBossSkill(int nChangeBlockNum)
        {
            // Remaining must exceed n + 2.
            if (m_puzzleData.GetRemainTile().Count <= nChangeBlockNum + 2)
            {
                return false;
            }


            PuzzleData copiedPuzzle = new PuzzleData(11, 13);
            copiedPuzzle = m_puzzleData.Clone;

            Grid tempGridPosition = new Grid();
            TileInfo tempTileInfo = new TileInfo();
            // Null when Normal tiles do not exceed n.
            Dictionary<Grid, TileInfo> gridMoveToRandom = GetRandomGridByChangeBlock(nChangeBlockNum);
            if (gridMoveToRandom == null)
            {
                return false;
            }

            foreach (KeyValuePair<Grid, TileInfo> dataEach in gridMoveToRandom)
            {
                int iFaceValue = 0;
                tempGridPosition = dataEach.Key;
                tempTileInfo = dataEach.Value;
                iFaceValue = dataEach.Value.FaceID;
                // The tile keeps its face and becomes Hidden in the clone.
                copiedPuzzle.ReplaceTileInfoByGrid(tempGridPosition, 1001, tempTileInfo.FaceID, TileType.Hidden);
                
                Vector3 pos = m_usedTileObjList[dataEach.Key].transform.localPosition;
                EffectManager.Instance.PlayBossQuestionAnimationByGrid(dataEach.Key, pos);
            }

            // ResetBoard without hiding keeps the board playable; placed views stay and are
            // restyled.
            ResetBoard(copiedPuzzle, false);
            return true;
        }

        /// <summary>
        /// Same as the hidden variant, but tiles become Shadow and play the darkness effect; the
        /// new shadows join the shadow cycle that ResetBoard restarts.
        /// </summary>
        public bool UpdateChangeBlinkBlockByBossSkill(int nChangeBlockNum)
        {
            if (m_puzzleData.GetRemainTile().Count <= nChangeBlockNum + 2)
            {
                return false;
            }


            PuzzleData copiedPuzzle = new PuzzleData(11, 13);
            copiedPuzzle = m_puzzleData.Clone;
            
            Grid tempGridPosition = new Grid();
            TileInfo tempTileInfo = new TileInfo();
            Dictionary<Grid, TileInfo> gridMoveToRandom = GetRandomGridByChangeBlock(nChangeBlockNum);
            if (gridMoveToRandom == null)
            {
                return false;
            }
            
            foreach (KeyValuePair<Grid, TileInfo> dataEach in gridMoveToRandom)
            {
                int iFaceValue = 0;
                tempGridPosition = dataEach.Key;
                tempTileInfo = dataEach.Value;
                iFaceValue = dataEach.Value.FaceID;
                // The tile keeps its face and becomes Shadow in the clone.
                copiedPuzzle.ReplaceTileInfoByGrid(tempGridPosition, 2001, tempTileInfo.FaceID, TileType.Shadow);
    
                Vector3 pos = m_usedTileObjList[dataEach.Key].transform.localPosition;
                EffectManager.Instance.PlayBossDarknessAnimationByGrid(dataEach.Key, pos);
            }
            
            ResetBoard(copiedPuzzle, false);
            return true;
        }
        /// <summary>
        /// Picks one random Normal tile of the live board not listed in ExceptGrid, by drawing
        /// random positions over all entries. Returns empty when Normal tiles do not outnumber
        /// ExceptGrid.
        /// </summary>
        private Dictionary<Grid, TileInfo> GetRandomGridByGhost(List<Grid> ExceptGrid)
        {
            Dictionary<Grid, TileInfo> gridList = new Dictionary<Grid, TileInfo>();

            while (true)
            {
                // The exit test compares counts only.
                if (m_puzzleData.GetGridListByTileType(TileType.Normal).Count - ExceptGrid.Count <= 0)
                {
                    break;
                }
                //랜덤하게 선택
                int index = UnityEngine.Random.Range(0, m_puzzleData.GetDataByDictionary().Count);

                int indexOriginal = 0;
                // Walks the dictionary to the drawn position; a draw that lands on a non-Normal or
                // excluded tile simply retries.
                foreach (KeyValuePair<Grid, TileInfo> dataEach in m_puzzleData.GetDataByDictionary())
                {
                    if (index == indexOriginal)
                    {
                        if (dataEach.Value.Type == TileType.Normal)
                        {
                            //기존에 선택된 그리드를 선택하지 않는다
                            if (ExceptGrid.Count != 0)
                            {
                                if (!IsExistSameGrid(ExceptGrid, dataEach.Key))
                                {
                                    gridList[dataEach.Key] = dataEach.Value;
                                    break;
                                }
                            }
                            else
                            {
                                gridList[dataEach.Key] = dataEach.Value;
                                break;
                            }
                        }
                    }
                    ++indexOriginal;
                }
                if (gridList.Count == 1)
                    break;
            }
            return gridList;
        }

        /// <summary>
        /// Draws nBlockCount distinct Normal grids with their tile info; returns null when Normal
        /// tiles do not exceed nBlockCount.
        /// </summary>
        private Dictionary<Grid, TileInfo> GetRandomGridByChangeBlock(int nBlockCount)
        {
            Dictionary<Grid, TileInfo> gridList = new Dictionary<Grid, TileInfo>();
            // More Normal tiles than requested guarantees the draw loop can finish.
            if (m_puzzleData.GetGridListByTileType(TileType.Normal).Count - nBlockCount <= 0)
            {
                return null;
            }
            List<Grid> tempNormalGrid = m_puzzleData.GetGridListByTileType(TileType.Normal);
            int findCount=0;
            // Repeated draws of the same grid are rejected and do not count.
            while (findCount < nBlockCount)
            {
                //랜덤하게 선택
                int index = UnityEngine.Random.Range(0, tempNormalGrid.Count);
                if (!gridList.ContainsKey(tempNormalGrid[index]))
                {
                    gridList[tempNormalGrid[index]] = m_puzzleData.GetTileInfoByGrid(tempNormalGrid[index]);
                }
                else
                {
                    continue;
                }
                ++findCount;
            }
            return gridList;
        }

        /// <summary>
        /// Compares Row and Column fields directly.
        /// </summary>
        private bool IsExistSameGrid(List<Grid> ListGrid, Grid TempGrid)
        {
            for (int i = 0; i < ListGrid.Count; ++i)
            {
                if (ListGrid[i].Column == TempGrid.Column)
                {
                    if (ListGrid[i].Row == TempGrid.Row)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

                /// <summary>
                /// Feedback for a failed pair: after 50 ms, selection effects stop and the tiles
                /// shake; after another 100 ms, Hidden tiles get their cover back.
                /// </summary>
                private IEnumerator invalidSelectedTiles(List<Grid> _distinguishGridList)
        {
            // The short delay lets the second tap's selection show first.
            yield return new WaitForSeconds(TIME_DISTINGUISH);

            foreach (Grid eachGrid in _distinguishGridList)
            {
                EffectManager.Instance.StopSelectedAnimationByGrid(eachGrid);
                EffectManager.Instance.StopSelectedAnimationByGrid_Combo(eachGrid);
                if (m_usedTileObjList.ContainsKey(eachGrid))
                {
                    m_usedTileObjList[eachGrid].transform.DOShakePosition(0.08f, 15f, 25, 45, false);
                }
            }

            // Re-covering waits until the shake has run.
            yield return new WaitForSeconds(TIME_RESTORE);

            foreach (Grid eachGrid in _distinguishGridList)
            {
                if (m_puzzleData.GetTileTypeByGrid(eachGrid).Equals(TileType.Hidden))
                {
                    m_usedTileObjList[eachGrid].FaceID = 1001;
                }
            }

            yield return null;
        }

        /// <summary>
        /// Stronger shake used by onMouseEvent for mismatches; it does not stop selection effects
        /// or re-cover tiles.
        /// </summary>
        private IEnumerator invalidSelectedTilesEx (List<Grid> _distinguishGridList)
        {
            yield return new WaitForSeconds(TIME_DISTINGUISH);
            
            foreach (Grid eachGrid in _distinguishGridList)
            {
                if (m_usedTileObjList.ContainsKey(eachGrid))
                {
                    m_usedTileObjList[eachGrid].transform.DOShakePosition(0.08f, 30f, 50, 45, false);
                }
            }
            
            yield return null;
        }

                        /// <summary>
                        /// Syncs views to m_puzzleData: recycles views whose grid lost its tile,
                        /// places and styles every grid with a face, then one frame later handles a
                        /// board with no pairs and dispatches "initialize".
                        /// </summary>
                        private IEnumerator replacementTiles(bool _isHiding)
        {
            List<Grid> restoreGridList = new List<Grid>();
            // Collected first because restoreTileByGrid edits the dictionary.
            foreach (KeyValuePair<Grid, TileObject> dataEach in m_usedTileObjList)
            {
                if (m_puzzleData.HasTileByGrid(dataEach.Key).Equals(false))
                {
                    restoreGridList.Add(dataEach.Key);
                }
            }

            while (0 < restoreGridList.Count)
            {
                Grid grid = restoreGridList[0];
                restoreGridList.Remove(grid);
                restoreTileByGrid(grid, 4);
            }

            // Placement skips already placed grids, so existing views survive and only
            // appliedTileProperty refreshes them.
            Dictionary<Grid, TileInfo> puzzleDataList = m_puzzleData.GetDataByDictionary();
            foreach (KeyValuePair<Grid, TileInfo> dataEach in puzzleDataList)
            {
                if (0 < dataEach.Value.FaceID)
                {
                    placementTileByGrid(dataEach.Key, _isHiding);
                    appliedTileProperty(dataEach.Key, dataEach.Value);
                }
            }

            // Everything before this yield runs inside the StartCoroutine call in ResetBoard.
            yield return true;

            // No pairs after loading: cooperation modes ask the server for an auto shuffle tagged
            // by remaining-tile count; other modes shuffle locally and wait for it.
            if (GetPairedTilesCount() <= 0)
            {
	            // The cooperation branch dispatches no "initialize".
	            if (ScenePuzzle.Instance.GameType == GameType.CooperationNormal || ScenePuzzle.Instance.GameType == GameType.CooperationTeam || ScenePuzzle.Instance.GameType == GameType.CooperationOneOnOne)
	            {
		            SocketPassage.Instance.resetCompleteHideForShuffleList ();

		            SocketPassage.Instance.ListCoopAutoShuffleCounter.Add (GetRemainTilesCount ());
		            StartCoroutine (processShuffleCoopAuto (false, SocketPassage.Instance.ListCoopAutoShuffleCounter.Count));
	            }
	            else
	            {
	                // Waits for the whole shuffle before the board is announced.
	                yield return StartCoroutine(processShuffle());

                    //보스전일때 성공이 되었을떠는 초기화 하지 않는다.
                    if ((ScenePuzzle.Instance.GameType == GameType.Boss && ScenePuzzle.Instance.State == GameState.Success) ||
                        (ScenePuzzle.Instance.GameType == GameType.CooperationBoss && ScenePuzzle.Instance.State == GameState.Success))
                        Debug.Log("보스전일때 성공 판단 뒤에는 판을 다시 셋팅하지 않는다.");
                    else
                        DispatchEvent(new BaseEvent("initialize", this));
	            }
            }
            else
            {
                //보스전일때 성공이 되었을떠는 초기화 하지 않는다.
                if ( ScenePuzzle.Instance.GameType == GameType.Boss && ScenePuzzle.Instance.State ==  GameState.Success) 
                    Debug.Log("보스전일때 성공 판단 뒤에는 판을 다시 셋팅하지 않는다.");
                else
                    DispatchEvent(new BaseEvent("initialize", this));
            }
        }

        /// <summary>
        /// Plays only when a 9002 tile was placed.
        /// </summary>
        public void PlayBoardEdgeAni()
        {
            if (m_bIsBoardEdge == true)
            {
                m_objBoardEdge.visible = true;
                m_objBoardEdge.PlayAnim();
                SoundManager.instance.play("se_stonewall", 0f, 1, 1f, -1);
            }
        }

        /// <summary>
        /// Fires once per reveal: the handler removes itself from the dispatching tile before
        /// reopening the board.
        /// </summary>
        private void onOpenTile(IEvent _event)
        {
            if (_event.GetTarget() is IEventDispatcher)
            {
                IEventDispatcher dispatcher = _event.GetTarget() as IEventDispatcher;
                // Removal happens first, so a later Resume can attach it again without duplicates.
                dispatcher.RemoveEventListener("opentile", onOpenTile);
                DelayedOpenTile();
            }
        }

        /// <summary>
        /// Reopens the board after the reveal: unpauses, enables input unless a shuffle is running,
        /// restores an InfinityTime selection and dispatches "open".
        /// </summary>
        private void DelayedOpenTile()
        {
            // Clearing pause here restarts the _onUpdate timers only after every tile is visible.
            m_isPause = false;
            if (m_isShuffling.Equals(false))
            {
                SetEnable(true);
            }

            // Restores the remembered selection only if nothing was selected meanwhile.
            if (ScenePuzzle.Instance.GameTypeSub == StageIngameType.Type_InfinityTime && m_selectedGridList.Count == 0 && bCheckStoreSelect == true)
            {
                Debug.Log("여기서 원래대로 선택되어진 상태로 한다.");
                TileInfo tempTileInfo = m_puzzleData.GetTileInfoByGrid(gridStoreSelect);

                // Same Normal tile with the same face: select it again with its effect.
                if (isValidSelectingTileByGrid(gridStoreSelect) && tempTileInfo.Type == TileType.Normal && storedFaceID == tempTileInfo.FaceID)
                {
                    Vector3 pos = m_usedTileObjList[gridStoreSelect].transform.localPosition;
                    EffectManager.Instance.PlaySelectedAnimationByGrid(gridStoreSelect, pos);
                    m_selectedGridList.Add(gridStoreSelect);
                    Debug.Log("gridStoreSelect  : " + gridStoreSelect + "   tileInfoStoreSelect : " + tempTileInfo.Type);
                }
                else if (isValidSelectingTileByGrid(gridStoreSelect)&& storedFaceID != tempTileInfo.FaceID && tempTileInfo.Type != TileType.Normal)
                {
                    // If the grid changed face and is not Normal, the first Normal tile of the
                    // stored face is selected instead.
                    List<Grid> list = m_puzzleData.GetGridListByFaceID(storedFaceID);
                    for (int i = 0; i < list.Count; ++i)
                    {
                        if (m_usedTileObjList[list[i]].TileType == TileType.Normal)
                        {
                            Vector3 pos = m_usedTileObjList[list[i]].transform.localPosition;
                            EffectManager.Instance.PlaySelectedAnimationByGrid(list[i], pos);
                            m_selectedGridList.Add(list[i]);
                            break;
                        }
                    }
                    Debug.Log("gridStoreSelect  : " + gridStoreSelect + "   tileInfoStoreSelect : " + tempTileInfo.Type+ "    storedFaceID : " +storedFaceID);
                }
                storedFaceID = 0;
                bCheckStoreSelect = false;
            }
            // Listeners learn that tiles are visible and input is open.
            DispatchEvent(new BaseEvent("open", this));
        }

                        /// <summary>
                        /// Touch handler: down selects, pairs or hammers; up lowers the tiles
                        /// again. Ignored outside Game and Pause states, while disabled and while
                        /// shuffling.
                        /// </summary>
                        private void onMouseEvent(MouseEvent3D _event)
        {
            // Touches count in Game and Pause states only.
            if (ScenePuzzle.Instance.State != GameState.Game && ScenePuzzle.Instance.State != GameState.Pause)
            {
                return;
            }

            if (m_isEnable.Equals(false))
            {
                return;
            }

            if (m_isShuffling)
            {
                return;
            }

            switch (_event.type)
            {
                case TouchState.MOUSE_DOWN:
                    // Pixels to board-local: divide by ResolutionRatio, subtract half the screen,
                    // subtract the board position. Ratio 1, 1280×720, board at (−350, 300), touch
                    // (430, 560) gives (140, −100), i.e. Row 3, Column 2.
                    Vector2 pos = (_event.coordsPixel / ScenePuzzle.Instance.ResolutionRatio) -
                                  (m_screenSize*0.5f) - m_puzzleBoardPos;
                    // Near misses are corrected before the tile is validated.
                    Grid selectGrid = revisionSelectedGridRenewal(pos);
				// A grid already waiting for removal cannot be touched again.
				if (m_listBoardLock.Contains (selectGrid))
				{
					return;
				}

                    // Invalid touches make no sound and change nothing.
                    if (isValidSelectingTileByGrid(selectGrid))
                    {
                        SoundManager.instance.play("se_13", 0f, 1, 1f, -1);

                        // Touching a hinted tile ends the hint.
                        if (m_isHint.Equals(true) && m_hintGridList.Contains(selectGrid))
                        {
                            StopCoroutine(processHint());
                            GuideLinerManager.Instance.HideAll();
                            restoreHintGrids();
                        }

                        // An armed hammer takes the tap instead of selection.
                        if (m_isHammering && !m_isShuffling)
                        {
                            bool validHammer = true;

                            // Locker and Rope tiles can be hammered only when no non-locker tiles
                            // remain.
                            switch (m_puzzleData.GetTileTypeByGrid(selectGrid))
                            {
                                case TileType.Locker:
                                    validHammer = false;
                                    if (GetRemainTilesCountExceptLocker().Equals(0))
                                    {
                                        validHammer = true;
                                    }
                                    else
                                    {
                                        Debug.Log("valid hammer=========TileType.Locker:==============");
                                    }
                                    break;

                                case TileType.Rope:
                                    validHammer = false;
                                    if (GetRemainTilesCountExceptLocker().Equals(0))
                                    {
                                        validHammer = true;
                                    }
                                    else
                                    {
                                        Debug.Log("valid hammer=========TileType.Rope:==============");
                                    }
                                    break;
                            }

                            // The hammer is spent before its removal starts.
                            if (validHammer)
                            {
                                if (m_isHammering)
                                {
                                    SoundManager.instance.play("se_30", 0f, 1, 1f, -1);
                                    m_isHammering = false;
                                    Debug.Log("**************** HammerByItem ********* : 해머 사용");
                                }

                                // Partner candidates are all other tiles with the same face that
                                // are not waiting for removal.
                                int faceID = m_puzzleData.GetFaceIDByGrid(selectGrid);
                                List<Grid> pairOfFaceId = m_puzzleData.GetGridListByFaceID(faceID);
                                if (pairOfFaceId.Contains(selectGrid))
                                {
                                    pairOfFaceId.Remove(selectGrid);
                                }
                                // Skips grids already waiting for removal.
                                for (int i = 0; i < m_listBoardLock.Count; ++i)
                                {
                                    if (pairOfFaceId.Contains(m_listBoardLock[i]))
                                    {
                                        pairOfFaceId.Remove(m_listBoardLock[i]);
                                        Debug.Log("이미 깨진 블록을 선택할려고 합니다.");
                                    }
                                }


                                //자기 스스로 만들면 오류가 많이 발생하여 배열에 있는거 가지고 옴.
                                if (pairOfFaceId.Count == 0)
                                {
                                    Debug.LogWarning("헤머 사용할때 다른 패를 찾지 못했습니다...있어서 안되는 에러 상황");
                                }

                                // Target and a random partner; hammer removals skip the path
                                // check.
                                List<Grid> removeGrids = new List<Grid>();
                                removeGrids.Add(selectGrid);
                                removeGrids.Add(pairOfFaceId[UnityEngine.Random.Range(0, pairOfFaceId.Count - 1)]);

                                //여기서 해머 아이템을 발동하는 것으로 한다.
                                m_puzzleUI.Enable = true;

                                if (0 < removeGrids.Count)
                                {
                                    for (int i = 0; i < removeGrids.Count; i++)
                                    {
                                        Vector3 pos3 = m_usedTileObjList[removeGrids[i]].transform.localPosition;
                                        EffectManager.Instance.PlayHammerItemAnimationByGrid(removeGrids[i], pos3);
                                    }
                                }

                                // Removal as an item skill: no combo growth and no passive skill
                                // rolls.
                                StartCoroutine(validSelectedTiles(removeGrids, _isUseItemSkill: true));

                                pairOfFaceId.Clear();
                                pairOfFaceId = null;
                            }
                            
                        }
                        else
                        {
                            // Tapping an already selected tile does nothing.
                            if (m_selectedGridList.Contains(selectGrid))
                                return;

                            // Selection never grows past two; a third tap waits for validation to
                            // clear it.
                            if (m_selectedGridList.Count == 2)
                            {
                                Debug.Log("=============== m_selectedGridList.Count : " + m_selectedGridList.Count);
                                return;
                            }

                            m_selectedGridList.Add(selectGrid);

                            // Second tap: equal faces go to the path check; different faces
                            // replace the first selection.
                            if (m_selectedGridList.Count.Equals(2))
                            {
                                if (m_puzzleData.GetFaceIDByGrid(m_selectedGridList[0])
                                    .Equals(m_puzzleData.GetFaceIDByGrid(m_selectedGridList[1])))
                                {
                                    // Only a connected pair leaves the selection list.
                                    if (CheckdistinguishSelectedTile(m_selectedGridList))
                                    {
                                        // Both grids move from the selection list into validation,
                                        // are lowered and get their selection or combo selection
                                        // effect.
                                        List<Grid> distinguishGridList = new List<Grid>();

                                        while (0 < m_selectedGridList.Count)
                                        {
                                            Grid grid = m_selectedGridList[0];
                                            m_selectedGridList.Remove(grid);

                                            interactingTileByGrid(grid, false);

                                            if (m_usedTileObjList.ContainsKey(grid))
                                            {
                                                Vector3 pos2 = m_usedTileObjList[grid].transform.localPosition;

                                                if (0f < m_remainComboTime && 0 < m_currentCombo)
                                                {
                                                    EffectManager.Instance.PlaySelectedAnimationByGrid_Combo(grid,
                                                        pos2);
                                                }
                                                else
                                                {
                                                    EffectManager.Instance.PlaySelectedAnimationByGrid(grid,
                                                        pos2);
                                                }
                                            }

                                            distinguishGridList.Add(grid);
                                            m_distinguishGridList.Add(grid);
                                        }

                                        // Two grids were just moved, so the count is even and the
                                        // pair goes to validation.
                                        if (distinguishGridList.Count % 2 == 0)
                                        {
                                            distinguishSelectedTile(distinguishGridList);
                                        }
                                        else
                                        {
                                            Debug.LogWarning(
                                                "부서지는 타일은 2의배수가 아니면 안됩니다..!!! Error!!! : 선택되어진 타일을 원래대로 돌림");
                                            SoundManager.instance.play("se_7", 0f, 1, 1f, -1);
                                            StartCoroutine(invalidSelectedTilesEx(m_selectedGridList));

                                            Grid prevSelectGrid = m_selectedGridList[0];
                                            m_selectedGridList.Remove(prevSelectGrid);

                                            EffectManager.Instance.StopSelectedAnimationByGrid(prevSelectGrid);
                                            EffectManager.Instance.StopSelectedAnimationByGrid_Combo(prevSelectGrid);

                                            interactingTileByGrid(prevSelectGrid, false);
                                            interactingTileByGrid(selectGrid, true);
                                            if (m_puzzleData.GetTileTypeByGrid(prevSelectGrid)
                                                .Equals(TileType.Hidden))
                                            {
                                                m_usedTileObjList[prevSelectGrid].FaceID = 1001;
                                            }

                                            m_nFailPairedCount++;
                                            ScenePuzzle.Instance.GetPuzzleUI()
                                                .SetInfinityTimeGameRemainCount(m_nFailPairedCount);

                                            ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("lose");
                                        }
                                    }
                                    else
                                    {
                                        // Same faces without a path: error sound, shake, the first
                                        // tile is dropped and the new tap becomes the raised
                                        // single selection; the failure is counted and the lose
                                        // animation plays.
                                        SoundManager.instance.play("se_7", 0f, 1, 1f, -1);
                                        StartCoroutine(invalidSelectedTilesEx(m_selectedGridList));

                                        // The first tile leaves the list before the new one is
                                        // raised.
                                        Grid prevSelectGrid = m_selectedGridList[0];
                                        m_selectedGridList.Remove(prevSelectGrid);

                                        EffectManager.Instance.StopSelectedAnimationByGrid(prevSelectGrid);
                                        EffectManager.Instance.StopSelectedAnimationByGrid_Combo(prevSelectGrid);

                                        interactingTileByGrid(prevSelectGrid, false);
                                        interactingTileByGrid(selectGrid, true);

                                        if (m_puzzleData.GetTileTypeByGrid(prevSelectGrid).Equals(TileType.Hidden))
                                        {
                                            m_usedTileObjList[prevSelectGrid].FaceID = 1001;
                                        }

                                        m_nFailPairedCount++;
                                        ScenePuzzle.Instance.GetPuzzleUI()
                                            .SetInfinityTimeGameRemainCount(m_nFailPairedCount);

                                        ScenePuzzle.Instance.GetPuzzleUI().PlaySpineAnimation("lose");
                                    }
                                }
                                else
                                {
                                    // Different faces: the first tile is dropped and the new tap
                                    // becomes the selection, counted as a failure without sound or
                                    // shake.
                                    Grid prevSelectGrid = m_selectedGridList[0];
                                    m_selectedGridList.Remove(prevSelectGrid);

                                    EffectManager.Instance.StopSelectedAnimationByGrid(prevSelectGrid);
                                    EffectManager.Instance.StopSelectedAnimationByGrid_Combo(prevSelectGrid);

                                    interactingTileByGrid(prevSelectGrid, false);
                                    interactingTileByGrid(selectGrid, true);

                                    if (m_puzzleData.GetTileTypeByGrid(prevSelectGrid).Equals(TileType.Hidden))
                                    {
                                        m_usedTileObjList[prevSelectGrid].FaceID = 1001;
                                    }

                                    m_nFailPairedCount++;
                                    ScenePuzzle.Instance.GetPuzzleUI()
                                        .SetInfinityTimeGameRemainCount(m_nFailPairedCount);
                                }
                            }
                            else
                            {
                                // First tap: raise the tile while the finger is down.
                                interactingTileByGrid(selectGrid, true);
                            }
                        }
                    }

                    break;

                // On release a single selected tile is lowered and keeps a selection effect at its
                // resting spot; then every view returns to rest.
                case TouchState.MOUSE_UP:
                    // Tweens on the tile are killed first so its shake cannot move it afterwards.
                    if (m_selectedGridList.Count.Equals(1))
                    {
                        if (m_usedTileObjList.ContainsKey(m_selectedGridList[0]))
                        {
                            m_usedTileObjList[m_selectedGridList[0]].transform.DOKill(false);
                        }

                        interactingTileByGrid(m_selectedGridList[0], false);

                        if (m_usedTileObjList.ContainsKey(m_selectedGridList[0]))
                        {
                            Vector3 pos2 = m_usedTileObjList[m_selectedGridList[0]].transform.localPosition;
                            pos2.x = (m_selectedGridList[0].Row - 1) * 70;
                            pos2.y = -((m_selectedGridList[0].Column - 1) * 81);

                            if (0f < m_remainComboTime && 0 < m_currentCombo)
                            {
                                EffectManager.Instance.PlaySelectedAnimationByGrid_Combo(m_selectedGridList[0],
                                    pos2);
                            }
                            else
                            {
                                EffectManager.Instance.PlaySelectedAnimationByGrid(m_selectedGridList[0],
                                    pos2);
                            }
                        }
                    }
                    else if (m_selectedGridList.Count.Equals(2))
                    {
                    }

                    // All views go back to their resting pose, including any left raised.
                    SetButtonUpPos();

                    break;
            }
        }

        /// <summary>
        /// Public completion check using the data tile count; sets finished and dispatches COMPLETE
        /// when empty.
        /// </summary>
        public bool CheckFinishTileRemove()
        {
            if (GetRemainTilesCount().Equals(0))
            {
                m_isFinished = true;

                Debug.Log(" DispatchEvent(new BaseEvent(BaseEvent.COMPLETE, this)) ========== 2");
                DispatchEvent(new BaseEvent(BaseEvent.COMPLETE, this));

                return true;
            }
            return false;
        }

        /// <summary>
        /// True once no rope mission blocks remain in the data.
        /// </summary>
        private bool CheckFinishGameInRopeMission()
        {
            Debug.Log(" CheckFinishGameInRopeMission ===== : " + m_puzzleData.GetRemainMissionRopeBlockCount());
            if (m_puzzleData.GetRemainMissionRopeBlockCount() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finishes the game, then clears the leftover tiles one second later.
        /// </summary>
        private void DoFinishGameInRopeMission()
        {
            Debug.Log(" DoFinishGameInRopeMission ===== : " + m_puzzleData.GetRemainMissionRopeBlockCount());
            m_isFinished = true;

            Debug.Log("DoFinishGameInRopeMission    DispatchEvent(new BaseEvent(BaseEvent.COMPLETE, this)) ========== 2");
            DispatchEvent(new BaseEvent(BaseEvent.COMPLETE, this));

            // Invoke resolves the method by name, so the string must match AllClearRemainBlock.
            Invoke("AllClearRemainBlock", 1.0f);
        }

        /// <summary>
        /// Ghost counterpart of the rope finish: dispatches COMPLETE and clears the leftovers after
        /// one second.
        /// </summary>
        private void DoFinishGameInGhostCatchMission()
        {
            Debug.Log(" DoFinishGameInGhostCatchMission ===== : " + m_puzzleData.GetRemainMissionGhostBlockCount());
            m_isFinished = true;

            Debug.Log("DoFinishGameInRopeMission    DispatchEvent(new BaseEvent(BaseEvent.COMPLETE, this)) ========== 2");
            DispatchEvent(new BaseEvent(BaseEvent.COMPLETE, this));

            Invoke("AllClearRemainBlock", 1.0f);
        }

        /// <summary>
        /// Shuffles now, or defers until the running removal unlocks the board.
        /// </summary>
        public void CommandShuffle()
        {
	        if (!m_bBoardLock)
	        {
		        Shuffle ();
		        m_CheckShuffle = false;
	        }
	        else
	        {
				m_CheckShuffle = true;
	        }
	    }


        /// <summary>
        /// Local shuffle entry: only in Game state, while enabled, not shuffling or hammering, and
        /// with more than 2 tiles; hides tiles and starts processShuffle.
        /// </summary>
        public void Shuffle()
        {
            if (ScenePuzzle.Instance.State != GameState.Game)
            {
                Debug.LogWarning("Do not Shuffle : ScenePuzzle.Instance.State = " + ScenePuzzle.Instance.State);
                return;
            }
            if (m_isEnable.Equals(false))
            {
                Debug.LogWarning("Do not Shuffle : m_isEnable = " + m_isEnable);
                return;
            }
            // A board of 2 tiles or fewer is never shuffled.
            if (m_isShuffling.Equals(false) && m_isHammering.Equals(false) && 2 < GetRemainTilesCount())
            {
                SoundManager.instance.play("se_14", 0f, 1, 1f, -1);

                // Stops pending removals and hints before tiles are hidden.
                StopAllCoroutines();

                GuideLinerManager.Instance.HideAll();

                unselectedTiles();

                // Block tiles stay visible during the shuffle.
                foreach (KeyValuePair<Grid, TileObject> gridTile in m_usedTileObjList)
                {
                    if (!m_puzzleData.GetTileTypeByGrid(gridTile.Key).Equals(TileType.Block))
                    {
                        gridTile.Value.Hide();
                    }
                }
                
                // Resume inside processShuffle shows the tiles again.
                StartCoroutine(processShuffle());
            }
        }

	    /// <summary>
	    /// Shows a random cached pair for _hintTime seconds, skipping Number tiles whose
	    /// predecessor is still on the board; the current selection is cleared first.
	    /// </summary>
	    public void Hint(float _hintTime = TIME_HINT)
        {
            if (m_isHint.Equals(false) && m_isShuffling.Equals(false))
            {
                // Unlike HintAuto, the player's selection is dropped.
                unselectedTiles();

	            // No cached pairs leaves the list empty and no hint starts.
	            if (0 < m_pairedGridList.Count)
                {
                    List<KeyValuePair<Grid, Grid>> recommendList = m_pairedGridList.ToList();
                    KeyValuePair<Grid, Grid> firstOne = recommendList[UnityEngine.Random.Range(0, recommendList.Count - 1)];

                    // Blocked Number pairs are dropped and redrawn until an allowed pair is found.
                    while (true)
                    {
                        if (m_puzzleData.GetTileTypeByGrid(firstOne.Key).Equals(TileType.Number))
                        {
                            int numberIndex = m_puzzleData.GetFaceIDByGrid(firstOne.Key) - 5300;
                            int numberValue = 5300 + numberIndex - 1;
                            if (0 < m_puzzleData.GetGridListByFaceID(numberValue).Count)
                            {
                                recommendList.Remove(firstOne);
                                firstOne = recommendList[UnityEngine.Random.Range(0, recommendList.Count - 1)];
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    m_hintGridList.Add(firstOne.Key);
                    m_hintGridList.Add(firstOne.Value);

                    recommendList = null;
                }
                // Requires the list to hold exactly the new pair, so a leftover hint stops a new
                // one.
                if (m_hintGridList.Count.Equals(2))
                {
					SoundManager.instance.play ("se_5", 0f, 1, 1f, -1);
					
                    m_isHint = true;
                    StartCoroutine(processHint(_hintTime));
                }
            }
        }

        /// <summary>
        /// 튜토리얼에서 힌트 스킬을 사용할 때 사용합니다.
        /// </summary>
        /// <param name="_hintTime"></param>
        public void HintAuto(float _hintTime = TIME_HINT)
        {
            // Same pair choice as Hint, but the current selection is kept and processHintAuto
            // runs.
            if (m_isHint.Equals(false) && m_isShuffling.Equals(false))
            {
                if (0 < m_pairedGridList.Count)
                {
                    List<KeyValuePair<Grid, Grid>> recommendList = m_pairedGridList.ToList();
                    KeyValuePair<Grid, Grid> firstOne = recommendList[UnityEngine.Random.Range(0, recommendList.Count - 1)];

                    while (true)
                    {
                        if (m_puzzleData.GetTileTypeByGrid(firstOne.Key).Equals(TileType.Number))
                        {
                            int numberIndex = m_puzzleData.GetFaceIDByGrid(firstOne.Key) - 5300;
                            int numberValue = 5300 + numberIndex - 1;
                            if (0 < m_puzzleData.GetGridListByFaceID(numberValue).Count)
                            {
                                recommendList.Remove(firstOne);
                                firstOne = recommendList[UnityEngine.Random.Range(0, recommendList.Count - 1)];
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    m_hintGridList.Add(firstOne.Key);
                    m_hintGridList.Add(firstOne.Value);
                    recommendList = null;
                }
                if (m_hintGridList.Count.Equals(2))
                {
		            SoundManager.instance.play("se_5", 0f, 1, 1f, -1);
		            
                    m_isHint = true;
                    StartCoroutine(processHintAuto(_hintTime));
                }
            }
        }

        /// <summary>
        /// Starts processBomb with the given pair count unless a shuffle, hint or hammer is active.
        /// </summary>
        public void Bomb(int _removedPairCount = 2)
        {
            if (m_isShuffling.Equals(false) && m_isHint.Equals(false) && m_isHammering.Equals(false))
            {
                SoundManager.instance.play("se_28", 0f, 1, 1f, -1);
                StartCoroutine(processBomb(_removedPairCount));
            }
        }

        /// <summary>
        /// Arms the hammer for the next valid tap and disables the puzzle UI; refused during
        /// hammer, hint or shuffle.
        /// </summary>
        public void HammerByItem()
        {
            if (m_isHammering.Equals(false) && m_isHint.Equals(false) && m_isShuffling.Equals(false))
            {
                unselectedTiles();
                
                SoundManager.instance.play("se_AFG3157_VolUP", 0f, 1, 1f, -1);
                // onMouseEvent clears this after the hammered removal starts.
                m_isHammering = true;

                	m_puzzleUI.Enable = false;


                Debug.Log("**************** HammerByItem ********* ");
                EffectManager.Instance.SetEnableBonusEffect(true);
            }
            else
            {
                Debug.Log("해머효과가 발동되지 않습니다.... " + m_isHammering + "   " + m_isHint + "   " + m_isShuffling);
            }
        }

        /// <summary>
        /// Chooses up to _pairCount random target and same-face partner pairs among breakable types
        /// without changing the board; the caller removes them.
        /// </summary>
        public List<Grid> GetHammerGridList(int _pairCount = 1)
        {
            List<Grid> removeGridList = new List<Grid>();

            // Ghost, Electro and Order tiles are not hammer targets.
            List<TileType> tileTypeList = new List<TileType>();
            tileTypeList.Add(TileType.Normal);
            tileTypeList.Add(TileType.Hidden);
            tileTypeList.Add(TileType.Hidden_Once);
            tileTypeList.Add(TileType.Locker);
            tileTypeList.Add(TileType.Number);
            tileTypeList.Add(TileType.Shadow);
            tileTypeList.Add(TileType.blind);
            tileTypeList.Add(TileType.Freeze);
            tileTypeList.Add(TileType.GoldenKey);
            tileTypeList.Add(TileType.Rope);
            tileTypeList.Add(TileType.Character);

            List<Grid> remainGridlist = new List<Grid>();
            for (int idx = 0; idx < tileTypeList.Count; ++idx)
            {
                foreach (Grid each in m_puzzleData.GetGridListByTileType(tileTypeList[idx]))
                {
                    if (remainGridlist.Contains(each).Equals(false))
                    {
                        remainGridlist.Add(each);
                    }
                }
            }

            // At least 2 candidates are needed; each pick removes both grids from the candidate
            // list.
            if (1 < remainGridlist.Count)
            {
                while (0 < _pairCount)
                {
                    if (remainGridlist.Count.Equals(0))
                    {
                        _pairCount = 0;
                    }
                    else
                    {
                        // The partner is any other tile of the target's face, found through the
                        // data.
                        Grid targetGrid = remainGridlist[UnityEngine.Random.Range(0, remainGridlist.Count - 1)];
                        int faceId = m_puzzleData.GetFaceIDByGrid(targetGrid);
                        List<Grid> pairOfFaceId = m_puzzleData.GetGridListByFaceID(faceId);

                        if (pairOfFaceId.Contains(targetGrid))
                        {
                            pairOfFaceId.Remove(targetGrid);
                        }

                        Grid paireGrid = pairOfFaceId[UnityEngine.Random.Range(0, pairOfFaceId.Count - 1)];

                        removeGridList.Add(targetGrid);
                        removeGridList.Add(paireGrid);

                        remainGridlist.Remove(targetGrid);
                        remainGridlist.Remove(paireGrid);

                        _pairCount--;
                    }
                }
            }

            remainGridlist.Clear();
            remainGridlist = null;

            return removeGridList;
        }

                        /// <summary>
                        /// After a data shuffle, brings every placed view's type and face in line
                        /// with the data without re-placing; views whose face and type already
                        /// match are skipped.
                        /// </summary>
                        private void shuffleByDefault()
        {

            ResetShadowTileAlpa();

            // Uses only grids with a placed view; the shuffle reorders existing tiles.
            foreach (KeyValuePair<Grid, TileInfo> dataEach in m_puzzleData.GetDataByDictionary())
            {
                if (m_usedTileObjList.ContainsKey(dataEach.Key))
                {
                    int value = m_usedTileObjList[dataEach.Key].FaceID;
                    // A view matching both face and type needs no update.
                    if (value.Equals(dataEach.Value.FaceID))
                    {
                        TileType type = m_usedTileObjList[dataEach.Key].TileType;
                        if (type.Equals(dataEach.Value.Type))
                        {
                            continue;
                        }
                    }

                    // Cover faces follow the same type mapping as appliedTileProperty, including
                    // the +50 Number face.
                    int faceID = dataEach.Value.FaceID;
                    m_usedTileObjList[dataEach.Key].TileType = dataEach.Value.Type;
                    switch (dataEach.Value.Type)
                    {
                        case TileType.Hidden:
                            faceID = 1001;
                            break;
                        case TileType.Hidden_Once:
                            faceID = 1101;
                            break;
                        case TileType.Shadow:
							m_usedTileObjList[dataEach.Key].TileType = TileType.Shadow;
							
                            break;
                        case TileType.Number:
                            int numberIndex = faceID - 5300;
                            int numberValue = 5300 + numberIndex - 1;
                            if (0 < m_puzzleData.GetGridListByFaceID(numberValue).Count)
                            {
                                faceID += 50;
                            }
                            break;
                        case TileType.Ghost_Blue:
                            faceID = 6401;
                            break;
                        case TileType.Ghost_Red:
                            faceID = 6402;
                            break;
                        case TileType.Ghost_Green:
                            faceID = 6403;
                            break;
                        default :
                            break;
                    }

                    // Views stay hidden here; Resume later shows them with their new faces.
                    m_usedTileObjList[dataEach.Key].SetFaceIDWithoutUpdate(faceID);
                }
            }
        }

                /// <summary>
                /// Local shuffle: disables input, empties the pair cache and reshuffles until pairs
                /// exist, with up to 30 retries. Then it syncs and shows tiles, resets the shadow
                /// cycle, takes a new rollback snapshot and ends shuffle state. In cooperation
                /// modes no local shuffle happens here.
                /// </summary>
                private IEnumerator processShuffle(int _shuffleCount = 1)
        {
            Debug.Log("##################### ============ m_isShuffling : true");
            m_isShuffling = true;
            SetEnable(false);
            //셔플 아이템 발동 중에 부서지는 블럭이 선택가능한것을 막는다. 
            m_puzzleUI.Enable = false;
            // The cache is cleared so pairs are rebuilt for the shuffled layout.
            m_pairedGridList.Clear();

            bool bCanNotShuffle = false;
            switch (ScenePuzzle.Instance.GameType)
            {
                case GameType.CooperationNormal:
                case GameType.CooperationTeam:
                case GameType.CooperationOneOnOne:

                    break;
                default:
                    int nShuffleRetry = 0;
                    // First shuffle, then pair check; each failed check reshuffles.
                    m_puzzleData.Shuffle();
                    while (true)
                    {
                        checkPairingTiles();
                        if (GetPairedTilesCount() <= 0)
                        {
                            Debug.Log("셔플다시합니다.. 짝에 맞는게 없습니다.");
                            ++nShuffleRetry;
                            m_puzzleData.Shuffle();
                            // After 30 retries the shuffle gives up; the hammer is armed later so
                            // the player can still break a pair.
                            if (nShuffleRetry == 30)
                            {
                                bCanNotShuffle = true;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Views are updated while hidden.
                    shuffleByDefault();
			        
                    // Set so Resume passes its paused check and shows the tiles.
                    m_isPause = true;

			
                    yield return new WaitForSeconds(TIME_SHUFFLE_BY_ONCE);

                    // Resume shows tiles in a wave and its last "opentile" event unpauses the
                    // board.
                    SingletonMonoDispatchObject<BoardManager>.Instance.Resume();
                    break;
            }
            // Give-up path: ends shuffle state in single modes and arms the hammer.
            if (bCanNotShuffle == true)
            {
                yield return new WaitForEndOfFrame();

                yield return new WaitForSeconds(TIME_SHUFFLE_BY_ONCE);

                m_shadowIndex = 0;
                if (m_puzzleData.HasTileType(TileType.Shadow))
                {
                    m_remainShadowTime = TIME_SHADOW;
                }
                else
                {
                    m_remainShadowTime = 0f;
                }

                m_puzzleDummyData = m_puzzleData.Clone;

                switch (ScenePuzzle.Instance.GameType)
                {
                    case GameType.CooperationNormal:
                    case GameType.CooperationTeam:
                    case GameType.CooperationOneOnOne:

                        break;
                    default:
                        Debug.Log("##################### ============ m_isShuffling : ffalse");
                        m_isShuffling = false;
                        SetEnable(true);
                        break;
                }
                if (m_isEnable)
                {
                    m_puzzleUI.Enable = true;
                }
                // Arms the hammer after shuffle state is cleared, because HammerByItem refuses
                // while shuffling.
                HammerByItem();
                yield return null;
            }
            else
            {
                yield return new WaitForEndOfFrame();

                // Still no pairs: the shuffle runs again and is waited for.
                if (GetPairedTilesCount() <= 0)
                {
                    yield return StartCoroutine(processShuffle());
                }
                else
                {
                    // Wait before ending the shuffle so the reveal wave can run.
                    yield return new WaitForSeconds(TIME_SHUFFLE_BY_ONCE);

                    m_shadowIndex = 0;
                    if (m_puzzleData.HasTileType(TileType.Shadow))
                    {
                        m_remainShadowTime = TIME_SHADOW;
                    }
                    else
                    {
                        m_remainShadowTime = 0f;
                    }

                    // New rollback snapshot of the shuffled layout.
                    m_puzzleDummyData = m_puzzleData.Clone;

                    // Cooperation modes end their shuffle in onCompleteShuffle instead.
                    switch (ScenePuzzle.Instance.GameType)
                    {
                        case GameType.CooperationNormal:
                        case GameType.CooperationTeam:
                        case GameType.CooperationOneOnOne:

                            break;
                        default:
                            Debug.Log("##################### ============ m_isShuffling : ffalse");
                            m_isShuffling = false;
                            SetEnable(true);
                            break;
                    }
                }

                if (m_isEnable)
                {
                    m_puzzleUI.Enable = true;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Cooperation shuffle request: disables the puzzle UI, empties the pair cache and asks the
        /// server; onCompleteShuffle finishes it.
        /// </summary>
        private IEnumerator processShuffleCoop()
        {
            //셔플 아이템 발동 중에 부서지는 블럭이 선택가능한것을 막는다. 
            m_puzzleUI.Enable = false;
            m_pairedGridList.Clear();

            ShuffleByCoopPlay();

            yield return null;
        }

        /// <summary>
        /// Auto-shuffle request: sends the caller's flag and the request counter to the server.
        /// </summary>
        private IEnumerator processShuffleCoopAuto(bool bInsteadNPC, int nAutoCounter)
        {
            //셔플 아이템 발동 중에 부서지는 블럭이 선택가능한것을 막는다. 
            m_puzzleUI.Enable = false;
            m_pairedGridList.Clear();

	        ShuffleByCoopAutoPlay(bInsteadNPC, nAutoCounter);

            yield return null;
        }

                /// <summary>
                /// Shows the hint pair for _hintTime seconds, revealing Hidden faces and turning
                /// Hidden_Once tiles into Normal for good, then restores and dispatches "confirm".
                /// </summary>
                private IEnumerator processHint(float _hintTime = TIME_HINT)
        {
            m_puzzleUI.Enable = false;
            Grid start = m_hintGridList[0];
            Grid end = m_hintGridList[1];
            for (int idx = 0; idx < m_hintGridList.Count; ++idx)
            {
                Vector3 pos = m_usedTileObjList[m_hintGridList[idx]].transform.localPosition;

                EffectManager.Instance.PlayHintAnimationByGrid(m_hintGridList[idx], pos);
                // Hidden tiles show their real face during the hint; restoreHintGrids covers them
                // again.
                if (m_puzzleData.GetTileInfoByGrid(m_hintGridList[idx]).Type.Equals(TileType.Hidden))
                {
                    m_usedTileObjList[m_hintGridList[idx]].FaceID = m_puzzleData.GetFaceIDByGrid(m_hintGridList[idx]);
                }
                // Hidden_Once is revealed permanently, as when selected.
                if (m_puzzleData.GetTileInfoByGrid(m_hintGridList[idx]).Type.Equals(TileType.Hidden_Once))
                {
                    m_usedTileObjList[m_hintGridList[idx]].FaceID = m_puzzleData.GetFaceIDByGrid(m_hintGridList[idx]);
                    m_puzzleData.ChangeTileType(m_hintGridList[idx], TileType.Normal);
                    ScenePuzzle.Instance.ChangeGridGroupHiddenOnceToNormal(m_hintGridList[idx]);
                }
            }

            // The puzzle UI stays disabled for the whole hint.
            yield return new WaitForSeconds(_hintTime);

            restoreHintGrids();

            // The UI is re-enabled only if the board is enabled.
            DispatchEvent(new BaseEvent("confirm", this));
            
            if (m_isEnable)
            {
                m_puzzleUI.Enable = true;
            }
            yield return null;
        }

        /// <summary>
        /// Same as processHint but dispatches BaseEvent.CONFIRM.
        /// </summary>
        private IEnumerator processHintAuto(float _hintTime = TIME_HINT)
        {
            m_puzzleUI.Enable = false;
            Grid start = m_hintGridList[0];
            Grid end = m_hintGridList[1];
            for (int idx = 0; idx < m_hintGridList.Count; ++idx)
            {
                Vector3 pos = m_usedTileObjList[m_hintGridList[idx]].transform.localPosition;

                EffectManager.Instance.PlayHintAnimationByGrid(m_hintGridList[idx], pos);
                if (m_puzzleData.GetTileInfoByGrid(m_hintGridList[idx]).Type.Equals(TileType.Hidden))
                {
                    m_usedTileObjList[m_hintGridList[idx]].FaceID = m_puzzleData.GetFaceIDByGrid(m_hintGridList[idx]);
                }
                if (m_puzzleData.GetTileInfoByGrid(m_hintGridList[idx]).Type.Equals(TileType.Hidden_Once))
                {
                    m_usedTileObjList[m_hintGridList[idx]].FaceID = m_puzzleData.GetFaceIDByGrid(m_hintGridList[idx]);
                    m_puzzleData.ChangeTileType(m_hintGridList[idx], TileType.Normal);
                    ScenePuzzle.Instance.ChangeGridGroupHiddenOnceToNormal(m_hintGridList[idx]);
                }
            }

            yield return new WaitForSeconds(_hintTime);

            restoreHintGrids();

            DispatchEvent(new BaseEvent(BaseEvent.CONFIRM, this));
            if (m_isEnable)
            {
                m_puzzleUI.Enable = true;
            }
            yield return null;
        }

                /// <summary>
                /// Picks _removePairCount random pairs by face, two tiles each, yielding one frame
                /// per pick, then removes them together as an item skill. With a count of 1, two
                /// tiles of one random face are removed.
                /// </summary>
                private IEnumerator processBomb(int _removePairCount)
        {
            int remainRemoveCount = _removePairCount;

            m_puzzleUI.Enable = false;
            // Faces with no tiles left for picking are dropped from this list.
            List<int> remainFaceIDList = m_puzzleData.GetRemainFaceIDList();
            List<Grid> removeGridList = new List<Grid>();
            while (0 < remainRemoveCount)
            {
                if (0 < remainFaceIDList.Count)
                {
                    // A random remaining face is drawn for each pair.
                    int faceID = remainFaceIDList[UnityEngine.Random.Range(0, remainFaceIDList.Count - 1)];
                    List<Grid> gridList = m_puzzleData.GetTileGridListByFaceID(faceID);
                    // Tiles already picked are excluded from the face's candidates.
                    for (int idx = 0; idx < removeGridList.Count; ++idx)
                    {
                        Grid gridSuspicious = removeGridList[idx];
                        if (gridList.Contains(gridSuspicious))
                        {
                            gridList.Remove(gridSuspicious);
                        }
                    }

                    // A used-up face is dropped; the count is not reduced, so another face is
                    // tried.
                    if (gridList.Count <= 0)
                    {
                        remainFaceIDList.Remove(faceID);
                    }
                    else
                    {
                        // Two distinct tiles of the face are taken.
                        for (int i = 0; i < 2; ++i)
                        {
                            Grid removeTargetGrid = gridList[UnityEngine.Random.Range(0, gridList.Count - 1)];
                            gridList.Remove(removeTargetGrid);
                            removeGridList.Add(removeTargetGrid);
                        }

                        remainRemoveCount -= 1;
                    }
                }
                else
                {
                    remainRemoveCount = 0;
                }


                // Picks are spread over frames.
                yield return true;
            }

            if (0 < removeGridList.Count)
            {
                for (int idx = 0; idx < removeGridList.Count; ++idx)
                {
                    if (m_usedTileObjList.ContainsKey(removeGridList[idx]))
                    {
                        Vector3 pos = m_usedTileObjList[removeGridList[idx]].transform.localPosition;
                        EffectManager.Instance.PlayBombItemAnimationByGrid(removeGridList[idx], pos);
                    }
                    else
                    {
                        Debug.LogWarning("m_usedTileObjList not Contain Key : " + removeGridList[idx]);
                    }
                }

                // One removal for all picks; no passive skills follow.
                StartCoroutine(validSelectedTiles(removeGridList, _isUseItemSkill: true));
            }

            remainFaceIDList.Clear();
            remainFaceIDList = null;

            yield return null;
            if (m_isEnable)
            {
                m_puzzleUI.Enable = true;
            }
        }

        /// <summary>
        /// Manual cooperation shuffle: locks input, clears lines and selection, hides tiles, marks
        /// shuffling and asks the server through processShuffleCoop.
        /// </summary>
        public void ShuffleForCoopPlay_EX()
        {
            Debug.Log(">>>>> Shuffle for Coop Play EX");

            //셔플이 호출되는 순간 타일의 interaction 이 불가능하게 만든다.
            SetEnable(false);



            //힌트 선을 끈다 . 아무런 상황에서 가도 꺼져야한다.
            GuideLinerManager.Instance.HideAll();

            //셔플이 호출되는 순간 갖고 있는 타일은 원상복귀한다.
            unselectedTiles();

            foreach (KeyValuePair<Grid, TileObject> gridTile in m_usedTileObjList)
            {
                if (!m_puzzleData.GetTileTypeByGrid(gridTile.Key).Equals(TileType.Block))
                {
                    gridTile.Value.Hide();
                }
            }

            Debug.Log("##################### ============ m_isShuffling : true");
            m_isShuffling = true;
            // The server's hide list is reset before a new request.
            SocketPassage.Instance.resetCompleteHideForShuffleList();
            StartCoroutine(processShuffleCoop());
        }

        /// <summary>
        /// Automatic cooperation shuffle, tagged by the remaining-tile count. A count already in
        /// ListCoopAutoShuffleCounter means this board state was already requested, so nothing is
        /// sent unless ForcedCount is set; the list length is sent as the counter.
        /// </summary>
        public void ShuffleForCoopPlayAuto_EX(bool bInsteadNPC,bool ForcedCount=false)
        {
	        Debug.Log(">>>>> Shuffle for Coop Play Auto EX : " +bInsteadNPC);

	        //셔플이 호출되는 순간 타일의 interaction 이 불가능하게 만든다.
	        SetEnable(false);

	        //힌트 선을 끈다 . 아무런 상황에서 가도 꺼져야한다.
	        GuideLinerManager.Instance.HideAll();

	        //셔플이 호출되는 순간 갖고 있는 타일은 원상복귀한다.
	        unselectedTiles();

	        foreach (KeyValuePair<Grid, TileObject> gridTile in m_usedTileObjList)
	        {
		        if (!m_puzzleData.GetTileTypeByGrid(gridTile.Key).Equals(TileType.Block))
		        {
			        gridTile.Value.Hide();
		        }
	        }

	        Debug.Log("##################### ============ m_isShuffling : true");
	        m_isShuffling = true;
            SocketPassage.Instance.resetCompleteHideForShuffleList();
	        // The remaining count tags the request so the same board state is sent only once.
	        if (!SocketPassage.Instance.ListCoopAutoShuffleCounter.Contains(GetRemainTilesCount()))
	        {
					SocketPassage.Instance.ListCoopAutoShuffleCounter.Add(GetRemainTilesCount());

		        if (!bInsteadNPC)
		        {
			        StartCoroutine (processShuffleCoopAuto (bInsteadNPC, SocketPassage.Instance.ListCoopAutoShuffleCounter.Count));
		        }
		        else
		        {
			        StartCoroutine(processShuffleCoopAuto(bInsteadNPC, SocketPassage.Instance.ListCoopAutoShuffleCounter.Count));
		        }
	        }
	        else
	        {
		        Debug.LogWarning("셔풀을 요청할려하는데 남은 블럭의 갯수가 같다..... 이때는 잘못들어오거나... 서버에서 받은 셔플이 틀린것이다...");
		        // ForcedCount records the count again and sends anyway.
		        if (ForcedCount)
		        {
					SocketPassage.Instance.ListCoopAutoShuffleCounter.Add(GetRemainTilesCount());
			        if (!bInsteadNPC)
			        {
				        StartCoroutine (processShuffleCoopAuto (bInsteadNPC, SocketPassage.Instance.ListCoopAutoShuffleCounter.Count));
			        }
			        else
			        {
				        StartCoroutine(processShuffleCoopAuto(bInsteadNPC, SocketPassage.Instance.ListCoopAutoShuffleCounter.Count));
			        }
		        }
	        }
        }

        /// <summary>
        /// Sends the manual shuffle request.
        /// </summary>
        private void ShuffleByCoopPlay()
        {
            SocketPassage.Instance.SendShuffleCoop();
        }

        /// <summary>
        /// Sends the auto-shuffle request with the flag and counter.
        /// </summary>
        private void ShuffleByCoopAutoPlay(bool bInsteadNPC, int nAutoShuffleCounter)
        {
            Debug.Log("SocketPassage.Instance.SendShuffleCoopAuto(bInsteadNPC, nAutoShuffleCounter);");
            SocketPassage.Instance.SendShuffleCoopAuto(bInsteadNPC, nAutoShuffleCounter);
        }

        /// <summary>
        /// Counts listed grids that no longer hold a tile.
        /// </summary>
        public int GetCountInvalidTile(List<Grid> TempGrid)
        {
            int result = 0;
            for (int i = 0; i < TempGrid.Count; ++i)
            {
                if (m_puzzleData.HasTileByGrid(TempGrid[i]).Equals(false))
                {
                    ++result;
                }
            }

            return result;
        }

        /// <summary>
        /// True when the grid still holds a tile in the data.
        /// </summary>
        public bool IsValidTile(Grid TempGrid)
        {
            bool result = false;
            if (m_puzzleData.HasTileByGrid(TempGrid))
            {
                result = true;
            }
            return result;
        }


                /// <summary>
                /// Partner removals arrive grouped by sender; grids already gone locally are
                /// dropped and the rest are removed without dispatch.
                /// </summary>
                private void processReceiveRemoveGrid(Dictionary<int, List<Grid>> _receiveGridList, int nBossDamage = 0)
        {
            foreach (KeyValuePair<int, List<Grid>> dataEach in _receiveGridList)
            {
                List<Grid> receivedGridList = dataEach.Value;
                List<Grid> invalidGridList = new List<Grid>();

                // Invalid grids are collected first, then removed, so the list is not changed
                // while indexed.
                for (int idx = 0; idx < receivedGridList.Count; ++idx)
                {
                    if (m_puzzleData.HasTileByGrid(receivedGridList[idx]).Equals(false))
                    {
                        invalidGridList.Add(receivedGridList[idx]);
                    }
                }

                // Both branches remove the filtered list.
                if (0 < invalidGridList.Count)
                {
                    while (0 < invalidGridList.Count)
                    {
                        Grid invalidgGrid = invalidGridList[0];
                        invalidGridList.Remove(invalidgGrid);

                        receivedGridList.Remove(invalidgGrid);
                    }

                    removeReceiveGrids(receivedGridList, nBossDamage);
                }
                else
                {
                    removeReceiveGrids(receivedGridList, nBossDamage);
                }
            }
        }

        /// <summary>
        /// Replays a partner removal: only in Game or Pause state, deselecting any of the grids the
        /// local player held, then removing them without dispatch.
        /// </summary>
        private void removeReceiveGrids(List<Grid> _removeGridList, int nDamage = 0)
        {
            // Ignored after the game ends.
            if (ScenePuzzle.Instance.State != GameState.Game && ScenePuzzle.Instance.State != GameState.Pause)
            {
                Debug.Log("Invalid Gamestate To removeReceiveGrids" + ScenePuzzle.Instance.State);
                return;
            }

            List<Grid> removeGridListTemp = new List<Grid>();

            // Local selections of removed grids are lowered and dropped.
            for (int iIndex = 0; iIndex < m_selectedGridList.Count; ++iIndex)
            {
                if (_removeGridList.Contains(m_selectedGridList[iIndex]))
                {
                    removeGridListTemp.Add(m_selectedGridList[iIndex]);
                }
            }

            while (0 < removeGridListTemp.Count)
            {
                Grid grid = removeGridListTemp[0];
                removeGridListTemp.Remove(grid);

                interactingTileByGrid(grid, false);
                m_selectedGridList.Remove(grid);
            }

            if (0 < _removeGridList.Count)
            {
                if (ScenePuzzle.Instance.GameType.Equals(GameType.CooperationBoss))
                {
                    // Boss damage is split evenly by integer division: 100 over 2 grids gives 50
                    // each, over 3 gives 33.
                    int onceTimeHpDamage = nDamage/_removeGridList.Count;
                    BossStageManager.Instance.SetOtherUserBossHitDamagePerOneHit(onceTimeHpDamage);
                }

                // Replay path: no events, no idle reset, no passive skills, Coop2P effect.
                StartCoroutine(validSelectedTiles(_removeGridList, _isDispatch: false));
            }
        }

        /// <summary>
        /// Turns an NPC's removed-block counts into removals of random cached pairs, replays them
        /// locally and reports the grids to the server; with no tiles left it sends the progress
        /// end instead (except in boss mode).
        /// </summary>
        private void processReceiveBlocksCountByNPC(Dictionary<int, int> _removedBlockCountList)
        {
            int totalRemovedCount = 0;

            foreach (KeyValuePair<int, int> dataEach in _removedBlockCountList)
            {
                totalRemovedCount += dataEach.Value;
            }

            // Skipped while blocks are being changed or a shuffle runs.
            if (!ScenePuzzle.Instance.IsChangeBlocks && !m_isShuffling)
            {
                if ((0 < totalRemovedCount) && (0 < GetRemainTilesCount()))
                {
                    // Clamped first to the tiles left, then to twice the cached pair count.
                    if (GetRemainTilesCount() < totalRemovedCount)
                    {
                        totalRemovedCount = GetRemainTilesCount();
                    }

                    // Example: 5 requested, 10 tiles, 2 pairs gives 4.
                    if (m_pairedGridList.Count*2 < totalRemovedCount)
                    {
                        totalRemovedCount = m_pairedGridList.Count*2;
                    }

                    List<Grid> removeGridList = new List<Grid>();

                    // Candidates are pair keys; each draw adds the key and its partner.
                    foreach (KeyValuePair<Grid, Grid> dataEach in m_pairedGridList)
                    {
                        removeGridList.Add(dataEach.Key);
                    }

                    List<Grid> distinguishGridList = new List<Grid>();

                    // Steps by 2: 4 removes 2 pairs; an odd 3 goes 3, 1, −1 and also removes 2
                    // pairs.
                    while (0 < totalRemovedCount)
                    {
                        Grid grid = removeGridList[UnityEngine.Random.Range(0, removeGridList.Count - 1)];
                        removeGridList.Remove(grid);

                        distinguishGridList.Add(grid);
                        distinguishGridList.Add(m_pairedGridList[grid]);

                        totalRemovedCount -= 2;
                    }

                    // Removed as a replay with _isInsteadNPC so skill tiles still fire.
                    StartCoroutine(validSelectedTiles(distinguishGridList, _isDispatch: false, _isInsteadNPC: true));


                    // The server receives the chosen grids with the stage index.
                    SocketPassage.Instance.SendRemoveGridListByNPC(distinguishGridList,
                        ScenePuzzle.Instance.GetCurrentStageIndex());
                }
                else if (GetRemainTilesCount() == 0)
                {
                    // Board empty: input stops and the end is reported with 0 remaining, except in
                    // boss mode.
                    SetEnable(false);
                    Debug.Log("이벤트 종료 일반스테이지 함께하기 일경우 : 끝내기 보낸다...");
                    if (ScenePuzzle.Instance.GameType != GameType.CooperationBoss)
                        SocketPassage.Instance.SendSetProgressCheckEnd(GetRemainTilesCount());
                    else
                    {
                        //보스 스테이지의 경우에는 NPC의 패로 보스를 끝내는 경우는 없다.
                    }
                }
            }
            else
            {
                Debug.Log(">>>>> unchacked removed count : " + totalRemovedCount);
            }
        }

                /// <summary>
                /// Restores grids the server rolled back: after 0.2 s and with input off, each grid
                /// found in the rollback snapshot gets its data back, a view if missing, and its
                /// style. One frame passes per sender before input returns.
                /// </summary>
                private IEnumerator processReceiveRollbackBlocks(Dictionary<int, List<Grid>> _rollbackGridsList)
        {
            // The short wait lets removals from the same moment finish.
            yield return new WaitForSeconds(0.2f);

            Debug.Log(" ########## processReceiveRollbackBlocks #############");
            SetEnable(false);
            foreach (KeyValuePair<int, List<Grid>> pair in _rollbackGridsList)
            {
                Debug.Log(" ########## processReceiveRollbackBlocks #############   " + pair.Value.Count);
                for (int idx = 0; idx < pair.Value.Count; ++idx)
                {
                    Grid grid = pair.Value[idx];
                    Debug.Log(" ########## processReceiveRollbackBlocks #############   " + grid.Row + "  " + grid.Column);
                    // Only grids present in the snapshot can be restored.
                    if (m_puzzleDummyData.HasTileByGrid(grid))
                    {
                        bool addResult = m_puzzleData.AddTileInfoByGrid(grid, m_puzzleDummyData.GetTileInfoByGrid(grid));
                        bool rollbackResult = rollbackTileByGrid(grid);
                        appliedTileProperty(grid, m_puzzleData.GetTileInfoByGrid(grid));

                        Debug.Log(grid + "] Added Data(" + addResult + ") isPlacement(" + rollbackResult + ")");
                    }
                }

                // One frame per sender spreads the work.
                yield return new WaitForEndOfFrame();
            }
            // Clears the server's revive list after all restores.
            SocketPassage.Instance.ReviveBlockListClear();
            SetEnable(true);
            yield return null;
        }

        /// <summary>
        /// Event form of shuffle completion: unregisters itself from SocketPassage "update", then
        /// does what the public overload does.
        /// </summary>
        private void onCompleteShuffle(IEvent _event)
        {
			// Removed first so one shuffle completes only once.
			SingletonMonoDispatchObject<SocketPassage>.Instance.RemoveEventListener ("update", onCompleteShuffle);
			
            // Set so Resume passes its paused check and shows the tiles.
            m_isPause = true;
            Debug.Log("====== m_isPause : " + m_isPause);
            Debug.Log("##################### ============ m_isShuffling : false");
            m_isShuffling = false;
            SetEnable(true);
            Resume();
        }

        /// <summary>
        /// Called when the server's shuffle is done: ends shuffle state, enables input and shows
        /// tiles through Resume.
        /// </summary>
        public void onCompleteShuffle()
        {
            Debug.Log("##################### ============ m_isShuffling : false");
            m_isPause = true;
            Debug.Log("====== m_isPause : " + m_isPause);
            m_isShuffling = false;
            SetEnable(true);
            Resume();
        }

        /// <summary>
        /// Socket handler registered by Resume and ResumeStart in cooperation modes; ignored once
        /// the match state reaches RESULT_ALL_READY or later.
        /// </summary>
        private void onSocket(IEvent _event)
        {
	        // Compares the enum by numeric order, so every later state is ignored as well.
	        if (SocketPassage.Instance.CurrentMatchStateCode >= CALROTRO.Model.MatchStateCode.RESULT_ALL_READY)
		        return ;
                    
            if (_event is SocketEvent)
            {
                SocketEvent evtSocket = _event as SocketEvent;

                switch (evtSocket.SocketType)
                {
                    // Partner removals, with the co-op boss damage to split.
                    case SocketType.RECEIVE_REMOVE_GRIDS:
                        processReceiveRemoveGrid(evtSocket.GridList, evtSocket.CoBossDamage);
                        SoundManager.instance.play("se_8", 0f, 1, 1f, -1);
                        break;
                    // NPC removal counts turned into local pair removals.
                    case SocketType.RECEIVE_REMOVE_BLOCKS_COUNT_BY_NPC:
                        processReceiveBlocksCountByNPC(evtSocket.RemovedBlockCountList);
                        SoundManager.instance.play("se_8", 0f, 1, 1f, -1);
                        break;
                    case SocketType.RECEIVE_ROLLBACK_GRIDS:
                        // Stops any running removal, hint or shuffle coroutine before the rollback
                        // starts, so that the rollback itself runs to its end.
                        StopAllCoroutines();
                        StartCoroutine(processReceiveRollbackBlocks(evtSocket.GridList));
                        break;
                }
            }
        }

                /// <summary>
                /// Carries the tile to show through DelayedDelegates for DelayedShowTile.
                /// </summary>
                public class TileObjectParams : DelegateParameters
        {
            public TileObject srcTile;

            public TileObjectParams(TileObject srcTileObject)
            {
                srcTile = srcTileObject;
            }
        } //end of class TileObjectParams

    } //end of class BoardManager

} //end of namespace Game
