/*
 * Builds and drives the in-game puzzle HUD. On Awake it finds the indicator, the time-extend
 * effect and the dimming sprite under its own transform, and it spawns a UI effect manager.
 * Initialize later instantiates the top and bottom panels, plus a middle panel for team-style
 * modes, that suit the ScenePuzzle game type. Most public methods then read the game type from the
 * ScenePuzzle singleton again and forward to whichever panel that mode created, so a panel field
 * is set only for modes whose Initialize branch assigned it. Events from panels, effect manager
 * and indicator are re-dispatched from this object so callers can listen in one place. Initialize
 * must run after Awake and before the forwarding methods.
 */
using UnityEngine;
using System.Collections.Generic;


using JsonFx;
using JsonFx.Json;

namespace Game
{
	/// <summary>
	/// Owns the mode-specific HUD panels and routes gameplay updates and UI events between them and
	/// the scene.
	/// </summary>
	public class PuzzleUI : MonoDispatchObject
	{
		/// <summary>
		/// Holds the last value accepted by the Enable setter; it starts false, so the first Enable
		/// = true goes through to the panels.
		/// </summary>
		private bool m_enable = false;

		/// <summary>
		/// It also serves CooperationNormal, Competition and any unlisted mode, because Initialize
		/// builds it in its default branch.
		/// </summary>
		private PuzzleTopNormalUI m_topNormalUI; // 일반 모드에서는 이게 top ui
		/// <summary>
		/// Assigned only for Boss and CooperationBoss; the boss helper methods further down test it
		/// for null so they can be called in any mode.
		/// </summary>
		private PuzzleTopBossUI_new m_topBossUINew;
		/// <summary>
		/// Shared top panel for CooperationTeam, PvP, Team and StageMatch.
		/// </summary>
		private PuzzleTopPvPUI m_topPvPUI;
		/// <summary>
		/// Assigned only in CooperationOneOnOne; it holds the possession counters that the two
		/// GetOneOnOne methods read.
		/// </summary>
		private PuzzleTopUI_OneOnOne m_topUI_OneOnOne;

		/// <summary>
		/// Initialize also builds this for Boss and CooperationBoss; every mode outside IsUsePvp
		/// routes bottom-panel calls here.
		/// </summary>
		private PuzzleBottomUI m_bottomUI; // 일반 모드에서만 Bottom UI 가 있음
		/// <summary>
		/// Built for the five modes IsUsePvp lists, CooperationOneOnOne included.
		/// </summary>
		private PuzzleBottomUI_PVP m_bottomUI_PVP;
		/// <summary>
		/// Built only for CooperationTeam, PvP, Team and StageMatch.
		/// </summary>
		private PuzzleMiddlePvPUI m_MiddlePvPUI;

		/// <summary>
		/// Found once in Awake; show and hide completion is subscribed per call and dropped again
		/// in onEventIndicatorController.
		/// </summary>
		private UIIndicatorController m_indicatorController;

		/// <summary>
		/// Spawned in Awake so it already exists when any Initialize branch subscribes to its
		/// SkillEffectEvent.
		/// </summary>
		private UIEffectManager m_uiEffectManager;

		/// <summary>
		/// Local offsets under this transform. The normal, PvP and one-on-one top panels sit at y
		/// 540, the boss top panel lower at y 460, bottom panels at y -550 and the middle panel at
		/// the origin.
		/// </summary>
		private Vector3 TOP_POS = new Vector3( 0.0f, 540.0f, 0.0f );
		private Vector3 TOP_POS_BOSS = new Vector3( 0.0f, 460.0f, 0.0f );
		private Vector3 BOTTOM_POS = new Vector3( 0.0f, -550.0f, 0.0f );
		private Vector3 MIDDLE_POS = new Vector3( 0.0f, 0.0f, 0.0f );

		private PuzzleTimeExtendEffect m_TimeExtendEffect;

		/// <summary>
		/// Stays inactive between fades: FadeInStartDimned activates it and the fade-out callback
		/// deactivates it.
		/// </summary>
		private UISprite m_sprStartDimmed;

		/// <summary>
		/// Resolves fixed children by path, hides the dimmer and parents the effect manager here.
		/// All of this must be done before Initialize and the forwarding methods touch these
		/// fields.
		/// </summary>
		protected override void _onAwake()
		{
			base._onAwake();

			m_indicatorController = Finder.findChild<UIIndicatorController>( transform, "UIIndicator" );
			m_TimeExtendEffect = Finder.findChild<PuzzleTimeExtendEffect>( transform, "TimeExtendEffect" );
			UILabel labelTimePlus = Finder.findChild<UILabel>( transform, "TimeExtendEffect/spTimePlus/numLabel100" );
			// The label text is looked up in the Languages table by key, so any text baked into
			// the prefab is replaced at startup.
			labelTimePlus.text = Languages.instance.find( "INGAME_5SPLUS" );

			// 스테이지 시작할 때 페이드 인, 시작하기 직전에 페이드 아웃용
			m_sprStartDimmed = Finder.findChild<UISprite>(transform, "Dimmed/spDim");
			m_sprStartDimmed.gameObject.SetActive(false);

			GameObject uiEffectObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_UIEffect")) as GameObject;
			m_uiEffectManager = uiEffectObj.GetComponent<UIEffectManager>();
			// Setting parent keeps the clone's world transform, so local scale and position are
			// reset right after to line it up with the HUD.
			m_uiEffectManager.transform.parent = transform;
			m_uiEffectManager.transform.localScale = Vector3.one;
			m_uiEffectManager.transform.localPosition = Vector3.zero;

			m_enable = false;
		}
		/// <summary>
		/// Fades the dimmer from alpha 0 to 0.7 over 0.3 s. These from/to values are also what
		/// FadeOutStartDimned plays in reverse, so this should run first.
		/// </summary>
		public void FadeInStartDimned()
		{
			m_sprStartDimmed.gameObject.SetActive(true);
			TweenAlpha ta = m_sprStartDimmed.gameObject.GetComponent<TweenAlpha>();
			ta.from = 0.0f;
			ta.to = 0.7f;
			ta.duration = 0.3f;
			ta.Play(true);
		}
		/// <summary>
		/// Plays the same tween backwards with Play(false), from 0.7 down to 0, and hides the
		/// sprite when it finishes.
		/// </summary>
		public void FadeOutStartDimned()
		{
			TweenAlpha ta = m_sprStartDimmed.gameObject.GetComponent<TweenAlpha>();
			ta.duration = 0.3f;
			ta.eventReceiver = this.gameObject;
			// The finish callback is added as one-shot, so it fires once per fade-out and does not
			// pile up over repeated calls.
			EventDelegate.Add(ta.onFinished, _onFinishedFadeOutStartDimned, true);
			ta.Play(false);
		}
		private void _onFinishedFadeOutStartDimned()
		{
			m_sprStartDimmed.gameObject.SetActive(false);
		}
		protected override void _onDestroy()
		{
			base._onDestroy();
		}

		//====================================================
		// ui initialize ( Top, Middle, Bottom )
		//====================================================
		public void Initialize()
		{
			// Creates the panels for the current game type. Each branch loads a prefab from the
			// asset bundle and adds the expected component if the prefab lacks it. It then parents
			// the panel here at unit scale and a fixed offset, shows it and subscribes to its
			// events. A second call instantiates another set and replaces the field references.
			Vector3 indicatorPos = new Vector3();
			switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
			{
				case GameType.Boss:
				case GameType.CooperationBoss:
					{
						// Boss modes get the boss top panel and the normal bottom panel; no middle
						// panel is created.
						GameObject topUIBossObj = GameObject.Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ingame/Pref_UI_Top_Boss" ) ) as GameObject;
						m_topBossUINew = topUIBossObj.GetComponent<PuzzleTopBossUI_new>();
						if ( m_topBossUINew == null )
						{
							m_topBossUINew = topUIBossObj.AddComponent<PuzzleTopBossUI_new>();
						}
						
						m_topBossUINew.transform.parent = this.transform;
						m_topBossUINew.transform.localScale = Vector3.one;
						m_topBossUINew.transform.localPosition = TOP_POS_BOSS;
						m_topBossUINew.visible = true;
						m_topBossUINew.Initialize();
						m_topBossUINew.AddEventListener("pause", onEventTopUI);

						GameObject bottomUIObj = GameObject.Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ingame/Pref_UI_Bottom_Normal" ) ) as GameObject;
						m_bottomUI = bottomUIObj.GetComponent<PuzzleBottomUI>();
						if ( m_bottomUI == null )
						{
							m_bottomUI = bottomUIObj.AddComponent<PuzzleBottomUI>();
						}
						m_bottomUI.transform.parent = this.transform;
						m_bottomUI.transform.localScale = Vector3.one;
						m_bottomUI.transform.localPosition = BOTTOM_POS;
						m_bottomUI.visible = true;
						m_bottomUI.AddEventListener( "confirm", onEventBottomUI );
						m_bottomUI.AddEventListener("item use", onEventBottomUI);

						// Skill effect events go through onEventTopUI and are re-dispatched in the
						// same way as pause events.
						m_uiEffectManager.AddEventListener("SkillEffectEvent", onEventTopUI);
					}
					break;
				case GameType.CooperationTeam:
				case GameType.PvP:
				case GameType.Team:
				case GameType.StageMatch:
					{
						// Team-style modes share one top, one bottom and one middle panel. The
						// middle panel is not made visible here; ShowMiddleUI decides that.
						GameObject topUIPVPObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Pref_UI_Top_Pvp")) as GameObject;
						m_topPvPUI = topUIPVPObj.GetComponent<PuzzleTopPvPUI>();
						if (m_topPvPUI == null)
						{
							m_topPvPUI = topUIPVPObj.AddComponent<PuzzleTopPvPUI>();
						}
						m_topPvPUI.transform.parent = this.transform;
						m_topPvPUI.transform.localScale = Vector3.one;
						m_topPvPUI.transform.localPosition = TOP_POS;
						m_topPvPUI.visible = true;
						m_topPvPUI.AddEventListener("pause", onEventTopUI);
						m_topPvPUI.Initialize();

						indicatorPos = m_topPvPUI.GetClockIconPos( );

						GameObject bottomUIPVPObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Pref_UI_Bottom_Pvp")) as GameObject;
						m_bottomUI_PVP = bottomUIPVPObj.GetComponent<PuzzleBottomUI_PVP>();
						if (m_bottomUI_PVP == null)
						{
							m_bottomUI_PVP = bottomUIPVPObj.AddComponent<PuzzleBottomUI_PVP>();
						}
						m_bottomUI_PVP.transform.parent = this.transform;
						m_bottomUI_PVP.transform.localScale = Vector3.one;
						m_bottomUI_PVP.transform.localPosition = BOTTOM_POS;
						m_bottomUI_PVP.visible = true;
						m_bottomUI_PVP.AddEventListener("confirm", onEventBottomUI);
						m_bottomUI_PVP.AddEventListener("item use", onEventBottomUI);

						GameObject MiddleUIPVPObj = GameObject.Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ingame/Pref_UI_Middle_PVP" ) ) as GameObject;
						m_MiddlePvPUI = MiddleUIPVPObj.GetComponent<PuzzleMiddlePvPUI>();
						if ( m_MiddlePvPUI == null )
						{
							m_MiddlePvPUI = MiddleUIPVPObj.AddComponent<PuzzleMiddlePvPUI>();
						}
						m_MiddlePvPUI.transform.parent = this.transform;
						m_MiddlePvPUI.transform.localScale = Vector3.one;
						m_MiddlePvPUI.transform.localPosition = MIDDLE_POS;
						m_uiEffectManager.AddEventListener("SkillEffectEvent", onEventTopUI);

					}
					break;
				case GameType.CooperationOneOnOne:
					{
						// One-on-one has its own top panel but reuses the PvP bottom prefab, and
						// it builds no middle panel.
						GameObject TopUIOneOnOneObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Pref_UI_Top_Pvp_OneOnOne")) as GameObject;
						m_topUI_OneOnOne = TopUIOneOnOneObj.GetComponent<PuzzleTopUI_OneOnOne>();
						if (m_topUI_OneOnOne == null)
						{
							m_topUI_OneOnOne = TopUIOneOnOneObj.AddComponent<PuzzleTopUI_OneOnOne>();
						}
						m_topUI_OneOnOne.transform.parent = this.transform;
						m_topUI_OneOnOne.transform.localScale = Vector3.one;
						m_topUI_OneOnOne.transform.localPosition = TOP_POS;
						m_topUI_OneOnOne.visible = true;
						m_topUI_OneOnOne.AddEventListener("pause", onEventTopUI);
						m_topUI_OneOnOne.Initialize();

						indicatorPos = m_topUI_OneOnOne.GetClockIconPos();

						GameObject bottomUIPVPObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Pref_UI_Bottom_Pvp")) as GameObject;
						m_bottomUI_PVP = bottomUIPVPObj.GetComponent<PuzzleBottomUI_PVP>();
						if (m_bottomUI_PVP == null)
						{
							m_bottomUI_PVP = bottomUIPVPObj.AddComponent<PuzzleBottomUI_PVP>();
						}
						m_bottomUI_PVP.transform.parent = this.transform;
						m_bottomUI_PVP.transform.localScale = Vector3.one;
						m_bottomUI_PVP.transform.localPosition = BOTTOM_POS;
						m_bottomUI_PVP.visible = true;
						m_bottomUI_PVP.AddEventListener("confirm", onEventBottomUI);
						m_bottomUI_PVP.AddEventListener("item use", onEventBottomUI);

						m_uiEffectManager.AddEventListener("SkillEffectEvent", onEventTopUI);
						
					}
					break;
				case GameType.Normal:
				default:
					{
						// Any game type not listed above, including CooperationNormal and
						// Competition, lands here and gets the normal panels.
						GameObject topUIObj = GameObject.Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ingame/Pref_UI_Top_Normal" ) ) as GameObject;
						m_topNormalUI = topUIObj.GetComponent<PuzzleTopNormalUI>();
						if ( m_topNormalUI == null )
						{
							m_topNormalUI = topUIObj.AddComponent<PuzzleTopNormalUI>();
						}
						m_topNormalUI.transform.parent = this.transform;
						m_topNormalUI.transform.localScale = Vector3.one;
						m_topNormalUI.transform.localPosition = TOP_POS;
						m_topNormalUI.visible = true;
						m_topNormalUI.AddEventListener( "pause", onEventTopUI );
						m_topNormalUI.Initialize();
						// Only the normal top panel is given GameType and GameTypeSub, since it is
						// shared by several modes and sub-types.
						m_topNormalUI.SetGameTypeUI( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType, SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameTypeSub );


						indicatorPos = m_topNormalUI.GetClockIconPos( );

						GameObject bottomUIObj = GameObject.Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ingame/Pref_UI_Bottom_Normal" ) ) as GameObject;
						m_bottomUI = bottomUIObj.GetComponent<PuzzleBottomUI>();
						if ( m_bottomUI == null )
						{
							m_bottomUI = bottomUIObj.AddComponent<PuzzleBottomUI>();
						}
						m_bottomUI.transform.parent = this.transform;
						m_bottomUI.transform.localScale = Vector3.one;
						m_bottomUI.transform.localPosition = BOTTOM_POS;
						m_bottomUI.visible = true;
						m_bottomUI.AddEventListener( "confirm", onEventBottomUI );
						m_bottomUI.AddEventListener("item use", onEventBottomUI);

						m_uiEffectManager.AddEventListener("SkillEffectEvent", onEventTopUI);
					}
					break;
			}
		}

		//====================================================
		// ui effect
		//====================================================	
		public void ShowBossSkillEffect( Api.BossSkill _skillCode, List<Vector3> _endPosList = null )
		{
			// _endPosList defaults to null and is passed on as is.
			m_uiEffectManager.ShowBossSkillEffect( _skillCode, _endPosList );
		}
		public void StopBossSkillEffect( Api.BossSkill _skillCode )
		{
			m_uiEffectManager.StopBossSkillEffect( _skillCode );
		}

		public void SetBossDamageOtherUser( int _TotalDamage )
		{
			// No null check: this needs Boss or CooperationBoss after Initialize, the only modes
			// that set m_topBossUINew.
			m_topBossUINew.SetBossDamageOtherUser( _TotalDamage );
		}

		public void SetOneOnOneModePossession(int nMyPoss, int nRemain, int nTotal)
		{
			// Guards on the game type rather than the field; in any other mode the call is
			// ignored.
			if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType != GameType.CooperationOneOnOne)
			{
				return;
			}

			m_topUI_OneOnOne.SetPossession(nMyPoss, nRemain, nTotal);
		}

		//====================================================
		// bottom ui 
		//====================================================	
		// 일반 게임 모드에 미션이 전달되는 순간 
		public void InitializeBottomUI( Dictionary<int, ItemInfo> _itemInfoList )
		{
			// Needs a mode outside IsUsePvp, because only those modes build m_bottomUI.
			m_bottomUI.Initialize( _itemInfoList );
		}
		
		// 1 pvp 블록 게임 모드에 skill 정보 및 미션이 전달되는 순간 
		// _itemInfoList = Key는 item idx, Value는 item 정보
		public void InitializeBottomUI_PVP( Dictionary<int, ItemInfo> _itemInfoList )
		{
			// Needs one of the IsUsePvp modes, because only those build m_bottomUI_PVP.
			m_bottomUI_PVP.Initialize( _itemInfoList );
		}

		//--------------------------------------------------
		// skill effect
		//--------------------------------------------------
		public void ShowSkillEffectByCode(string _skillCode, List<Vector3> _endPosList = null)
		{
			m_uiEffectManager.ShowSkillEffectByCode(_skillCode, _endPosList);
		}
		public void StopSkillEffectByCode(string _skillCode)
		{
			m_uiEffectManager.StopSkillEffectByCode(_skillCode);
		}
		public void StopSkillEffectByCodeExceptionSK100()
		{
			m_uiEffectManager.StopSkillEffectByCodeExceptionBySK100();
		}

		//--------------------------------------------------
		// others
		//--------------------------------------------------
		public bool Enable
		{
			get { return m_enable; }
			// Only acts when the value changes. A request to enable while ScenePuzzle reports a
			// skill hit is dropped before m_enable is updated, so the flag stays false and a later
			// Enable = true tries again. For example, in PvP with no skill hit, true goes to
			// m_topPvPUI and m_bottomUI_PVP; in Boss it goes to m_topBossUINew and m_bottomUI.
			set
			{
				if ( m_enable.Equals( value ) == false )
				{
					if (value && SingletonMonoDispatchObject<ScenePuzzle>.Instance.IsHittedSkill())
					{
						// 이미 활성이 되어 있다면 
						return;
					}
					
					// 스킬에 활성 비활성 상태에 따라서도 처리함. 
					m_enable = value;

					switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
					{
						case GameType.Boss:
						case GameType.CooperationBoss:
							{
								m_topBossUINew.Enable = m_enable;
							}
							break;
						case GameType.CooperationTeam:
						case GameType.PvP:
						case GameType.Team:
						case GameType.StageMatch:
							{
								m_topPvPUI.Enable = m_enable;
							}
							break;
						case GameType.CooperationOneOnOne:
							{
								m_topUI_OneOnOne.Enable = m_enable;
							}
							break;
						case GameType.Normal:
						default:
							{
								m_topNormalUI.Enable = m_enable;
							}
							break;
					}

					// The bottom panel is chosen by the same five modes as IsUsePvp; every other
					// mode, boss modes included, uses m_bottomUI.
					if (
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationTeam ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Team ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.PvP ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationOneOnOne ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.StageMatch
						)
					{
						m_bottomUI_PVP.Enable = m_enable;
					}
					else
					{
						m_bottomUI.Enable = m_enable;
					}
				}
			}
		}

		/// <summary>
		/// Only the PvP bottom panel has this call, so in normal and boss modes nothing happens.
		/// </summary>
		public void SetSkillCancelActivateExceptPVPInPuzzleUI()
		{
			// bossmode 는 skill이 사용 중일 때도 먹히므로 예외로 둠.
			if (
				SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationTeam ||
				SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Team ||
				SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.PvP ||
				SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationOneOnOne ||
				SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.StageMatch
				)
			{
				m_bottomUI_PVP.SetSkillCancelActivateExceptPVP();
			}
		}

		public void SetPlayersInfo(MPVPPlayer[] _playersInfo, string _tokenKey)
		{
			// One-on-one sends player info to its top panel and every other mode to the middle
			// panel. If the middle panel call throws, the message is logged as a warning and the
			// scene changes to the battle world.
			if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationOneOnOne)
			{
				m_topUI_OneOnOne.SetPlayersInfo(_playersInfo, _tokenKey);
			}
			else
			{
				try
				{
					m_MiddlePvPUI.SetPlayersInfo(_playersInfo, _tokenKey);
				}
				catch (System.Exception e)
				{
					MonoConsole.warnning(e.Message);	
					SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
				}
			}
		}

		public void SetRemainTileCount( int _count )
		{			
			// Four mode groups are handled and any other type does nothing. CooperationNormal and
			// Competition go to the normal top panel, which Initialize built for them in its
			// default branch.
			switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
			{
				case GameType.Normal:
				case GameType.CooperationNormal:
				case GameType.Competition:
					{
						m_topNormalUI.SetRemainTileCount( _count );
					}
					break;
				case GameType.CooperationTeam:
				case GameType.PvP:
				case GameType.Team:
				case GameType.StageMatch:
					{
						m_topPvPUI.SetRemainTileCount( _count );
					}
					break;
				case GameType.Boss:
				case GameType.CooperationBoss:
					{
						m_topBossUINew.SetRemainTileCount(_count);
					}
					break;
				case GameType.CooperationOneOnOne:
					{
						m_topUI_OneOnOne.SetRemainTileCount(_count);
					}
					break;
				default:
					break;
			}
		}

		public void SetPairedTilesCount( int _count )
		{
			// Routed group for group like SetRemainTileCount.
			switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
			{
				case GameType.Normal:
				case GameType.CooperationNormal:
				case GameType.Competition:
					{
						m_topNormalUI.SetPairedTilesCount( _count );
					}
					break;
				case GameType.CooperationTeam:
				case GameType.PvP:
				case GameType.Team:
				case GameType.StageMatch:
					{
						m_topPvPUI.SetPairedTilesCount( _count );
					}
					break;
				case GameType.Boss:
				case GameType.CooperationBoss:
					{
						m_topBossUINew.SetPairedTilesCount(_count);
					}
					break;
				case GameType.CooperationOneOnOne:
					{
						m_topUI_OneOnOne.SetPairedTilesCount(_count);
					}
					break;
				default:
					break;
			}
		}
        
		// 게임 시간을 설정하는 함수
		public void SetTime( float _currentTime, float _limitTime, bool _useProgressBar = true )
		{			
			// _useProgressBar only matters for the normal and boss panels. PvP-style modes always
			// pass true, and one-on-one calls its panel without the flag.
			switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
			{
				case GameType.Normal:
				case GameType.CooperationNormal:
				case GameType.Competition:
					{
						m_topNormalUI.SetTime( _currentTime, _limitTime, _useProgressBar );
					}
					break;
				case GameType.CooperationTeam:
				case GameType.PvP:
				case GameType.Team:
				case GameType.StageMatch:
					{
						m_topPvPUI.SetTime( _currentTime, _limitTime, true );
					}
					break;
				case GameType.Boss:
				case GameType.CooperationBoss:
					{
						m_topBossUINew.SetTime(_currentTime, _limitTime, _useProgressBar);
					}
					break;
				case GameType.CooperationOneOnOne:
					{
						m_topUI_OneOnOne.SetTime(_currentTime, _limitTime);
					}
					break;
				default:
					break;
			}
		}

		public void SetRemainUserCount( int _remainUserCount, int _totalUserCount )
		{
			// Only Competition shows a remaining-user count, always with true as the third
			// argument; other modes ignore the call.
			switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
			{
				case GameType.Competition:
					{
						m_topNormalUI.SetRemainUserCount( _remainUserCount, _totalUserCount, true ); 
					}
					break;
			}
		}

		public void SetInfinityTimeGameRemainCount( int nFailedCount )
		{
			// The remaining tries are TotalFailAllowedNum minus nFailedCount, shown on the normal
			// top panel. At zero or below, the scene state becomes Failed. For example, 3 allowed
			// and 1 failed shows 2, while 3 allowed and 3 failed shows 0 and fails the stage.
			// Outside the infinity-time sub-type nothing happens.
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameTypeSub == StageIngameType.Type_InfinityTime)
			{
				int nTotalAllowedNum = SingletonMonoDispatchObject<ScenePuzzle>.Instance.TotalFailAllowedNum;
				m_topNormalUI.SetInfinityTimeGameRemainCount( nTotalAllowedNum - nFailedCount);

				if(nTotalAllowedNum - nFailedCount <= 0)
				{
					SingletonMonoDispatchObject<ScenePuzzle>.Instance.State = GameState.Failed;
				}
			}
		}

		public void SetBreakRopeBlock( int nBlockID )
		{
			// Forwards the block id only for the rope sub-type.
			if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameTypeSub == StageIngameType.Type_GetRope)
			{
				m_topNormalUI.BreakRopeBlock(nBlockID);
			}
		}

		public void SetStarsPos(float timeLimit, float starPos2 = 0.0f, float starPos3 = 0.0f)
		{
			// Unguarded, so it needs the normal top panel; SetStarsPosBoss below checks for the
			// boss panel instead.
			m_topNormalUI.SetHurdles(timeLimit, starPos2, starPos3);
		}

		/// <summary>
		/// Returns what the boss panel's attack particle call returns, or 0 when no boss panel
		/// exists.
		/// </summary>
		public int AttackBossEffect(List<Vector3> listPos, bool bUserMine)
		{
			//보스 사망시, 캐릭터가 사라져서, null exception처리
			if (m_topBossUINew == null)
				return 0;

			return m_topBossUINew.SetBossAttackParticle(listPos, bUserMine);
		}

		public void SetStarsPosBoss(float timeLimit, float starPos2 = 0.0f, float starPos3 = 0.0f)
		{
			if (m_topBossUINew == null)
				return;

			m_topBossUINew.SetHurdles(timeLimit, starPos2, starPos3);
		}

		public void SetGameStartBoss()
		{
			if (m_topBossUINew == null)
				return;

			m_topBossUINew.SetBossStageStart( );
		}

		public void SetGameEndBoss()
		{
			if (m_topBossUINew == null)
				return;

			m_topBossUINew.SetBossStageEnd();
		}

		public void SetGamePauseBoss(bool bPause)
		{
			if (m_topBossUINew == null)
				return;

			m_topBossUINew.SetBossStagePause(bPause);
		}

		/// <summary>
		/// This and the two skill-item methods below have no mode check, so they need
		/// CooperationTeam, PvP, Team or StageMatch, the modes that build m_MiddlePvPUI.
		/// </summary>
		public void MovePlayerNormalizePosByIndex(int _index, float _normalize )
		{
			m_MiddlePvPUI.MovePlayerNormalizePos(_index, _normalize);
		}
		public void SetSendPlayerSkillItemByIndex(int _index, List<int> recindex, string nSkillCode )
		{
			m_MiddlePvPUI.SetSendSkillItem(_index, recindex, nSkillCode );
		}
		public void SetReceivePlayerSkillItemByIndex(int _index, string nSkillCode )
		{
			
			m_MiddlePvPUI.SetReceiveSkillItem(_index, nSkillCode );	
		}

		public void ShowPauseMenu()
		{
			// Same routing as Initialize, so the menu opens on the top panel the current mode
			// created.
			switch ( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType )
			{
				case GameType.Boss:
				case GameType.CooperationBoss:
					{
						m_topBossUINew.ShowPauseMenu();
					}
					break;
				case GameType.CooperationTeam:
				case GameType.PvP:
				case GameType.Team:
				case GameType.StageMatch:
					{
						m_topPvPUI.ShowPauseMenu();
					}
					break;
				case GameType.CooperationOneOnOne:
					{
						m_topUI_OneOnOne.ShowPauseMenu();
					}
					break;
				case GameType.Normal:
				default:
					{
						m_topNormalUI.ShowPauseMenu();
					}
					break;
			}
		}

		public void SetItemCountByItemType( ItemType _type, int _count )
		{
			// IsUsePvp picks the bottom panel here and in the character, animation and item-lock
			// methods below.
			if (IsUsePvp == true)
			{
				m_bottomUI_PVP.SetItemCountByItemType(_type, _count);
			}
			else
			{
				m_bottomUI.SetItemCountByItemType(_type, _count);
			}
		}

		public void SetCharacter()
		{
			// bottomUI가 2개고 아이템이 4개일수도 있기 때문에 1개의 캐릭터를 사용하던 이전 방식과 달라짐
			if(IsUsePvp == true)
			{
				m_bottomUI_PVP.SetCharacter();
			}
			else
			{
				m_bottomUI.SetCharacter();
			}
		}

		public void PlaySpineAnimation( string ani)
		{
			if (IsUsePvp == true)
			{
				m_bottomUI_PVP.PlayToIdle(ani);
			}
			else
			{
				m_bottomUI.PlayToIdle(ani);
			}
		}

		public void SetItemUseLock( ItemType type )
		{
			if (IsUsePvp == true)
			{
				m_bottomUI_PVP.SetItemUseLock(type);
			}
			else
			{
				m_bottomUI.SetItemUseLock(type);
			}
		}

		public void ResetItemCount()
		{
			// Only the normal bottom panel is reset; in IsUsePvp modes the call does nothing.
			if (IsUsePvp == false)
				m_bottomUI.resetItemCount();
		}

		private bool IsUsePvp
		{
			// True for exactly the five modes whose Initialize branch creates m_bottomUI_PVP;
			// false for Normal, the boss modes and every other type.
			get{
				
				if( SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationTeam ||
					SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Team ||
					SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.PvP ||
					SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationOneOnOne ||
					SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.StageMatch
					)
				{
					return true;
				}
				
				return false;
			}
		}

		//====================================================
		// indicator
		//====================================================
		public void ShowIndicator( IndicatorType _type )
		{
			// Subscribes before starting the indicator. onEventIndicatorController unsubscribes
			// when the event fires, so each call yields one event.
			m_indicatorController.AddEventListener( "show", onEventIndicatorController );
			m_indicatorController.ShowIndicator( _type );
		}

		public void ShowIndicatorByPlusMinusBonus( )
		{
			m_indicatorController.AddEventListener( "show", onEventIndicatorController );
			m_indicatorController.ShowIndicatorByPlusMinusBonus( );
		}

		public void HideIndicatorByPlusMinusBonus( )
		{
			// Works exactly like HideActiveIndicator: it subscribes for hide, then hides the
			// active indicator.
			m_indicatorController.AddEventListener( "hide", onEventIndicatorController );
			m_indicatorController.HideActiveIndicator( );
		}

		public void HideActiveIndicator( )
		{
			m_indicatorController.AddEventListener( "hide", onEventIndicatorController );
			m_indicatorController.HideActiveIndicator( );
		}

		//====================================================
		// event
		//====================================================
		private void onEventTopUI( IEvent _event )
		{
			// Re-dispatches the child's event object unchanged, so listeners get pause and
			// skill-effect events with their original type and data.
			DispatchEvent( _event );
		}

		private void onEventBottomUI( IEvent _event )
		{
			// Passes confirm and item-use events from whichever bottom panel exists straight on.
			DispatchEvent( _event );
		}

		private void onEventBossStageUI(IEvent _event)
		{
			DispatchEvent( _event );
		}

		private void onEventIndicatorController( IEvent _event )
		{
			// Removes this handler for the event's type before dispatching, which keeps each show
			// or hide call to a single event. It then sends a new BaseEvent of that type with this
			// object as sender.
			m_indicatorController.RemoveEventListener( _event.GetEventType(), onEventIndicatorController );
			DispatchEvent( new BaseEvent( _event.GetEventType(), this ) );
		}

		public void OpenTopBottomUI()
		{
			// One call covers every mode because only the panels Initialize built are non-null;
			// the one-on-one panel uses the PVP open and close methods.
			if (m_topNormalUI != null)
			{
				m_topNormalUI.OpenTopNormalUI();
			}
			if (m_bottomUI != null)
			{
				m_bottomUI.OpenBottomUI();
			}
			if (m_bottomUI_PVP != null)
			{
				m_bottomUI_PVP.OpenBottomUI();
			}
			if (m_topBossUINew != null)
			{
				m_topBossUINew.OpenTopBossUI();
			}
			if (m_topPvPUI != null)
			{
				m_topPvPUI.OpenTopPVPUI();
			}
			if (m_topUI_OneOnOne != null)
			{
				m_topUI_OneOnOne.OpenTopPVPUI();
			}

		}
		public void CloseTopBottomUI()
		{
			if (m_topNormalUI != null)
			{
				m_topNormalUI.CloseTopNormalUI();
			}
			if (m_bottomUI != null)
			{
				m_bottomUI.CloseBottomUI();
			}
			if (m_bottomUI_PVP != null)
			{
				m_bottomUI_PVP.CloseBottomUI();
			}
			if (m_topBossUINew != null)
			{
				m_topBossUINew.CloseTopBossUI();
			}
			if (m_topPvPUI != null)
			{
				m_topPvPUI.CloseTopPVPUI();
			}
			if (m_topUI_OneOnOne != null)
			{
				m_topUI_OneOnOne.CloseTopPVPUI();
			}
		}

		public void ShowMiddleUI()
		{
			// The middle panel is made visible only in the four team-style modes and hidden
			// otherwise, if it exists.
			if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationTeam ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Team ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.PvP ||
						SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.StageMatch
						)
			{
				if (m_MiddlePvPUI != null)
				{
					m_MiddlePvPUI.visible = true;
				}
			}
			else
			{
				if (m_MiddlePvPUI != null)
				{
					m_MiddlePvPUI.visible = false;
				}
			}
		}
		public void HideMiddleUI()
		{
			if (m_MiddlePvPUI != null)
			{
				m_MiddlePvPUI.visible = false;
			}
		}

		public int GetOneOnOneMyPossession()
		{
			// Needs CooperationOneOnOne after Initialize, since only that branch sets
			// m_topUI_OneOnOne.
			return m_topUI_OneOnOne.g_nMyPossession;
		}
		public int GetOneOnOneOtherPossession()
		{
			return m_topUI_OneOnOne.g_nEnemyPossession;
		}

		public void PlayTimeExtendEffect( bool bPlus, bool bFreeze, float fFreezeTime = 0.0f )
		{
			// Both effects can play in one call, freeze first with fFreezeTime and then plus; with
			// both false nothing happens.
			if(bFreeze)
			{
				m_TimeExtendEffect.SetTimeFreezeEffect(fFreezeTime);
			}
			if(bPlus)
			{
				m_TimeExtendEffect.SetTimePlusEffect();
			}
		}

		public float GetTimeTimePlus()
		{
			return m_TimeExtendEffect.GetAnimationTimeTimePlus();
		}

		public void UpdateFreezeState(float fTime, float fFreezeTime)
		{
			m_TimeExtendEffect.UpdateFreezeState(fTime, fFreezeTime);
		}

		public void HideTimeExtendEffect()
		{
			m_TimeExtendEffect.HideTimeExtendEffect();
		}

		public void UIIndicatorDimmedSettingForced( bool bValue )
		{
			// Passes the forced dimming flag straight to the indicator controller.
			m_indicatorController.SetDimmedSpriteForce( bValue );
		}
	}
}
