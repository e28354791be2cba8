/*
 * Runs the top panel of a boss puzzle stage. It loads the boss Spine animation, the background
 * texture and the HP bar from whichever shared boss stage info is set, then keeps pools of attack
 * particles that fly from matched tiles to the boss. PlayBossAttackEffect takes a free particle,
 * stamps a damage value on it and adds that value to a running launched-damage total. When the
 * particle's move ends, BossAttackParticleMoveEnd returns it to the pool, subtracts its damage
 * from the HP, plays hit feedback and, in cooperation mode, reports damage over the socket. Once
 * SetBossStageStart arms the stage, _onUpdate fires a randomly chosen boss skill each time its
 * interval passes, while SetTime and SetHurdles drive the time bar and gray out star icons.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Game {
	public class  PuzzleTopBossUI_new : PuzzleTopBaseUI {	
		/// <summary>
		/// Local Y targets for OpenTopBossUI and CloseTopBossUI: the panel tweens between 860 and
		/// 460 and the boss spine between 360 and 0, each over 0.3 seconds. The same 0.3 is also
		/// used as Time.timeScale when a killing blow is predicted.
		/// </summary>
		private const float constUI_POS_START = 860f;
		private const float constUI_POS_END = 460f;
		private const float constUI_POS_START_BOSS = 360f;
		private const float constUI_POS_END_BOSS = 0f;
		private const float constUI_ANI_TIME = 0.3f;
		/// <summary>
		/// Per-particle damage rule: with combo count c greater than 1, damage is 10 + 3 * (c - 1),
		/// so a 4 combo gives 19; otherwise it is 10.
		/// </summary>
		private const float constDAMAGE = 10f;
		private const float constDamageCombo = 3f;
		
		private SpineAnim spineBossAnimation;
		
		private UITexture spr_BossBG;
		
		/// <summary>
		/// Created empty in Initialize; SetBossStageEnd destroys whatever it holds and clears it.
		/// </summary>
		private List<GameObject> m_ListAttackParticle;

		private Api.STBossMeta         m_stBossMeta;
		/// <summary>
		/// Arming flag. It is set by SetBossStageStart, SetBossStagePause and SetBossStageEnd, and
		/// it gates the skill timer, particle launch, landing, remote damage and the idle
		/// animation.
		/// </summary>
		private bool                   m_bBossStageStart;
		
		// for boss hp
		private float                  m_fBossHP;
		/// <summary>
		/// Current HP is clamped at 0 and copied as an int into BossStageManager.RemainBossHP after
		/// every change.
		/// </summary>
		private float                  m_fCurrentBossHP;
		private Transform              tnsBossHP;
		private UIProgressBar          m_progBossHP;
		private UILabel                m_txtBossHP;
		
		private NGUIUIButton           m_btnPause;
		
		//변경된 UI
		private UILabel m_textRemainTileCount;
		private UILabel m_textPairedTilesCount;
		private UILabel m_textRemainTime;
		
		private UISpriteObject m_spriteTimeBar;
		private UISpriteObject m_spriteRemainTimeProgress;
		
		private UISpriteObject m_spriteHurdle1;
		private UISpriteObject m_spriteHurdle2;
		private UISpriteObject m_spriteHurdle3;
		
		private UISprite m_spriteStar1;
		private UISprite m_spriteStar2;
		private UISprite m_spriteStar3;
		
		/// <summary>
		/// Latches so SetTime grays each star at most once; only Initialize clears them.
		/// </summary>
		private bool m_isUnderHurdle1 = false;
		private bool m_isUnderHurdle2 = false;
		private bool m_isUnderHurdle3 = false;
		private const string SPRITE_NAME_STAR_GOLD = "ic_star_level";
		private const string SPRITE_NAME_STAR_GRAY = "ic_star_level_g";
		
		// bullet
		private const int COUNT_PARTICLE_ATTACK = 20;
		public GameObject Prefab_Particle_Attack1;
		public GameObject Prefab_Particle_Attack2;
		
		/// <summary>
		/// Free pools; PlayBossAttackEffect moves a particle from ListParticleAttack1 into
		/// m_usedListParticleAttack1, and the landing callback moves it back.
		/// </summary>
		public List<BossAttackObject> ListParticleAttack1;
		public List<BossAttackObject> ListParticleAttack2;
		private List<BossAttackObject> m_usedListParticleAttack1;
		private List<BossAttackObject> m_usedListParticleAttack2;
		
		
		
		// 보스 스킬 관련
		private float m_rating1 = 0f;
		private float m_rating2 = 0f;
		private float m_rating3 = 0f;
		
		// 스킬 발사 
        private Api.STBossSkillMeta m_SelectedBossSkill;
        
		// 보스 애니메이션 관련
        public enum BossAnim
        {
	        idle = 0,
	        hit  = 1,
	        attack = 2,
	        groggy = 3
        }
        /// <summary>
        /// Tracked so a hit reaction does not cut short a playing attack animation.
        /// </summary>
        private BossAnim m_eCurrentBossAnim;
        
        // 스킬 관련
        private float m_fAccumSkillTime = 0f;
        
        /// <summary>
        /// Damage summed when particles launch, for both this player's and other players'
        /// particles. It is compared with max HP to foresee the killing blow before the particles
        /// land, and it resets to 0 when HP reaches 0.
        /// </summary>
        private int nDamageAccum = 0;
        private int nBossCurrentHP;
        
        private Vector3 spineOriPos;
        
		/// <summary>
		/// Must run before any other member, because every field used elsewhere is resolved here.
		/// Boss info from SharedIngameData wins over SharedPVPJoinData; if neither is set, the
		/// spine falls back to boss_0 and the HP fields keep their prior values.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
			
			m_bBossStageStart = false;
			
			m_isUnderHurdle1 = false;
			m_isUnderHurdle2 = false;
			m_isUnderHurdle3 = false;
			
			m_rating1 = 0;
			m_rating2 = 0;
			m_rating3 = 0;

            nDamageAccum = 0;
            
			m_ListAttackParticle = new List<GameObject>();
			
			spineBossAnimation = Finder.findChild<SpineAnim>(transform, "BossSpine");
			string asset_uri = "ingame/boss_0";
			if(SharedIngameData.instance.bossStageInfo != null) {
				// The asset name uses the numeric value of the first boss entry, so a boss value
				// of 3 gives "ingame/boss_3".
				asset_uri = string.Format("ingame/boss_{0}", (int)((Api.STBossMeta)(SharedIngameData.instance.bossStageInfo.bossMetas[0])).boss);
			}else if(SharedPVPJoinData.instance.bossStageInfo != null) {
				asset_uri = string.Format("ingame/boss_{0}", (int)((Api.STBossMeta)(SharedPVPJoinData.instance.bossStageInfo.bossMetas[0])).boss);
			}

			spineBossAnimation.load_legacy(asset_uri);
			spineBossAnimation.gameObject.layer = gameObject.layer;
			spineBossAnimation.play("idle", true);
			m_eCurrentBossAnim = BossAnim.idle;
			spineOriPos = spineBossAnimation.transform.localPosition;



			// boss thumbnail
			spr_BossBG = Finder.findChild<UITexture>(transform, "BossPanel/BossBG");
			string sBossThumUri = string.Empty;
			// Outside the Boss and CooperationBoss game types, the background uri stays empty.
			if (GameType.Boss == ScenePuzzle.Instance.GameType || GameType.CooperationBoss == ScenePuzzle.Instance.GameType) {
				if (null != SharedIngameData.instance.bossStageInfo) {
					// Integer division picks one background per 15 stages, zero-padded to three
					// digits: stage 30 gives boss_bg_001 and stage 45 gives boss_bg_002.
					sBossThumUri = string.Format("ingame/bgBoss/boss_bg_{0:000}", SharedIngameData.instance.bossStageInfo.stageNum / 15 - 1);
				} else if( null != SharedPVPJoinData.instance.bossStageInfo ) {
					sBossThumUri = string.Format("ingame/bgBoss/boss_bg_{0:000}", SharedPVPJoinData.instance.bossStageInfo.stageNum / 15 - 1);
				} else {
					sBossThumUri = string.Empty;
				}
			}
			spr_BossBG.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>(sBossThumUri);



			if(SharedIngameData.instance.bossStageInfo != null) {
				m_stBossMeta = SharedIngameData.instance.bossStageInfo.bossMetas[0];
				m_fBossHP = SharedIngameData.instance.bossStageInfo.bossMetas[0].hp;
				m_fCurrentBossHP = SharedIngameData.instance.bossStageInfo.bossMetas[0].hp;
				
				// BossStage 에서 다른사용자 데미지 계산에 사용됨
				BossStageManager.Instance.RemainBossHP = (int)m_fCurrentBossHP;
				
			}else if(SharedPVPJoinData.instance.bossStageInfo != null) {
				m_stBossMeta = SharedPVPJoinData.instance.bossStageInfo.bossMetas[0];
				m_fBossHP = SharedPVPJoinData.instance.bossStageInfo.bossMetas[0].hp;
				m_fCurrentBossHP = SharedPVPJoinData.instance.bossStageInfo.bossMetas[0].hp;
				
				// BossStage 에서 다른사용자 데미지 계산에 사용됨
				BossStageManager.Instance.RemainBossHP = (int)m_fCurrentBossHP;
				
			}
			
			tnsBossHP = Finder.findChild<Transform>(transform, "UpperUI/spBossHP");
			m_progBossHP = tnsBossHP.gameObject.GetComponent<UIProgressBar>();
			
			m_txtBossHP = Finder.findChild<UILabel>(tnsBossHP, "txtHP");
			// Shows current over max, for example "500/500" at the start.
			m_txtBossHP.text = string.Format("{0}/{1}", m_fCurrentBossHP, m_fBossHP);
			
			
			
			m_textRemainTileCount = Finder.findChild<UILabel>(transform, "UpperUI/textRemainTile");
			m_textPairedTilesCount = Finder.findChild<UILabel>(transform, "UpperUI/textPairedTiles");
			
			
			m_spriteTimeBar = Finder.findChild<UISpriteObject>(transform, "UpperUI/spTimeBar");
			m_spriteRemainTimeProgress = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spRemainTimeProgress");
			
			m_spriteHurdle1 = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spHurdle1");
			m_spriteHurdle2 = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spHurdle2");
			m_spriteHurdle3 = Finder.findChild<UISpriteObject>(m_spriteTimeBar.transform, "spHurdle3");
			
			m_spriteStar1 = Finder.findChild<UISprite>(m_spriteHurdle1.transform, "spStar");
			m_spriteStar2 = Finder.findChild<UISprite>(m_spriteHurdle2.transform, "spStar");
			m_spriteStar3 = Finder.findChild<UISprite>(m_spriteHurdle3.transform, "spStar");
			
			m_textRemainTime = Finder.findChild<UILabel>(m_spriteTimeBar.transform, "textRemainTime");
			
			
			// The used lists start empty. Each free pool is filled below with inactive instances
			// parented to this panel.
			m_usedListParticleAttack1 = new List<BossAttackObject>();
			m_usedListParticleAttack2 = new List<BossAttackObject>();
			
			ListParticleAttack1	= new List<BossAttackObject>();
			ListParticleAttack2 = new List<BossAttackObject>();
			
			GameObject associatedResource_1 = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_bossAttackEffect");
			GameObject associatedResource_2 = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_bossAttackEffect");
			
			for (int i = 0; i < COUNT_PARTICLE_ATTACK; ++i)
			{
				GameObject obj = GameObject.Instantiate(associatedResource_1) as GameObject;
				obj.transform.parent = transform;
				obj.SetActive(false);
				ListParticleAttack1.Add( obj.GetComponent<BossAttackObject>() );
				
				GameObject obj2 = GameObject.Instantiate(associatedResource_2) as GameObject;
				obj2.transform.parent = transform;
				obj2.SetActive(false);
				ListParticleAttack2.Add( obj2.GetComponent<BossAttackObject>() );
			}
			
			m_fAccumSkillTime = 0f;
			
			// Picks the first skill so _onUpdate has an interval to compare against.
			SetSkill();
		}
		
		protected override void _onAwake() {
			base._onAwake();
		}
		
		protected override void initializePauseButton() {
            m_btnPause = Finder.findChild<NGUIUIButton>(transform, "UpperUI/spPauseButton");
			m_btnPause.AddEventListener("selected", new EventListener(onClickPause));
		}
		
		//중복되는 모든 행위.
		protected override void changeEnableState() {
			m_btnPause.enable = m_enable;
		}
		

		protected override void _onUpdate() {
			base._onUpdate();

			if (!m_bBossStageStart) return;

			if (ScenePuzzle.Instance.State == GameState.Pause) return;
			
			
			// The timer is not reset until a skill actually fires, so a skill held back by a
			// locked or disabled board fires on the first eligible frame.
			m_fAccumSkillTime += Time.deltaTime;
			
			if (m_fAccumSkillTime > m_SelectedBossSkill.skillInterval)
			{
				 // A locked board returns quietly; any other ineligible state logs a warning on
				 // every frame until the skill fires.
				 if (BoardManager.Instance.BoardLock) return;
				if (ScenePuzzle.Instance.State == GameState.Game && BoardManager.Instance.GetEnable())
				{
					m_fAccumSkillTime = 0.0f;
					
					BossSkillUse(m_SelectedBossSkill);
					
					spineBossAnimation.play("attack", false);
					m_eCurrentBossAnim = BossAnim.attack;
					float fBossHitAnimDT = GetBossAnimationDuration("attack");
					// After the attack clip's length, SetAnimationIdle switches to idle or groggy;
					// Invoke finds it by name, so renaming that method breaks this.
					Invoke("SetAnimationIdle", fBossHitAnimDT);
					
					// Rerolls the next skill, which may be the same one again.
					SetSkill();
				}
				else
				{
                    Debug.LogWarning("Do Not Skill Boss :" + ScenePuzzle.Instance.State + "   " + BoardManager.Instance.GetEnable());
				}
				
			}
		}
		
		//====================================
		//
		// 일시 정지 모든 행위가 끝난 후 Dispatch
		//
		private void onClickPause(IEvent _event) {

            // Pause is refused when no tiles remain; otherwise "pause" is dispatched only while
            // enabled and the board is unlocked.
            if (ScenePuzzle.Instance.GetRemainTilesCount() == 0)
            {
                Debug.LogWarning("!!!!!!!!!!! 남아있는 블록 없으므로 일시정지 안됩니다.");
                return;
            }

            Debug.Log("!!!!!!!!!!! 남아있는 블록 " + ScenePuzzle.Instance.GetRemainTilesCount() );
			//
			if(m_enable) {
				if (!BoardManager.Instance.BoardLock) {
					DispatchEvent(new BaseEvent("pause", this));
				} else {
					Debug.Log("!!!!!!!!!!! onClickPause  BoardManager.Instance.BoardLock == true");

				}

			}
		}
		
		//====================================
		//
		// 스테이지에 맞게 보스 UI 올리기
		//
		//
		public void OpenTopBossUI()
		{
			transform.DOLocalMoveY(constUI_POS_END, constUI_ANI_TIME);
			if (null != spineBossAnimation) {
				spineBossAnimation.transform.DOLocalMoveY(constUI_POS_END_BOSS, constUI_ANI_TIME);
			}
		}
		
		
		public void CloseTopBossUI()
		{
			transform.DOLocalMoveY(constUI_POS_START, constUI_ANI_TIME);
			if (null != spineBossAnimation) {
				spineBossAnimation.transform.DOLocalMoveY(constUI_POS_START_BOSS, constUI_ANI_TIME);
			}
		}
		
		
		
		/// <summary>
		/// Launches one particle per position with z forced to -50. It returns the whole running
		/// nDamageAccum, not just this batch's damage, and returns 0 while the stage is not armed.
		/// </summary>
		public int SetBossAttackParticle(List<Vector3> listPos, bool bUserMine)
		{
			if (!m_bBossStageStart) return 0;
			
			for(int i = 0; i < listPos.Count; ++i)
			{
                Vector3 vecPos = listPos[i];
                vecPos.z = -50f;
				PlayBossAttackEffect(vecPos, bUserMine);
			}
			
			return (int)nDamageAccum;
		}
		
        /// <summary>
        /// Plaies the boss attack effect.
        /// </summary>
        /// <param name="pos">Position.</param>
        /// <param name="bUserMine">If set to <c>true</c> b user mine.</param>
		public void PlayBossAttackEffect(Vector3 pos, bool bUserMine)
		{
			// Effect particle
			if (0 < ListParticleAttack1.Count)
			{
				// Reached only while a free particle exists; with all 20 in flight, the hit is
				// dropped and no damage is counted.
				int nDamageAttack = 0;
			    
				// particle Pool 1
				BossAttackObject obj1 = ListParticleAttack1[0];
				// Moving the particle to the used list is what lets BossAttackParticleMoveEnd find
				// it and recycle it.
				ListParticleAttack1.Remove(obj1);
				m_usedListParticleAttack1.Add(obj1);
			    
				obj1.transform.parent = transform;
				obj1.transform.localScale = Vector3.one;
				obj1.gameObject.SetActive(true);
			    
				MoveEffect moveEffect = obj1.GetComponent<MoveEffect>();
				
				// The move-end callback is what applies damage; nothing is subtracted from HP at
				// launch.
				moveEffect.moveEndObj = BossAttackParticleMoveEnd;
				moveEffect.moveType = MoveEffect.MoveType.Bezier;
				int randomHoli = UnityEngine.Random.Range(60, 90);
				// Random.Range with ints excludes its max, so the flight time is 0.60 to 0.89
				// seconds.
				moveEffect.moveTime = randomHoli / 100.0f;
				Vector3 vecSprCenter = new Vector3(-255, -300, 0);
                // The start point is the given position shifted by (-255, -300); the second point
                // is random, with x in -50..49, y in -10..9 and z at -50.
                moveEffect.effectMove(pos + vecSprCenter, new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-10, 10), -50));
				
				moveEffect.play();
				
				
				if(BoardManager.Instance.GetCurrentComboCount() > 1)
				{
					nDamageAttack = (int)constDAMAGE + (int)constDamageCombo * (BoardManager.Instance.GetCurrentComboCount() - 1);
				}
				else
				{
					nDamageAttack = (int)constDAMAGE;
				}
				
				if (bUserMine)
				{
					obj1.OwnerIsMine = true;
					obj1.Damage = nDamageAttack;
					nDamageAccum += nDamageAttack;
				}
				else
				{
					obj1.OwnerIsMine = false;

					// 다른사람의 최신 데미지를 가져 오는 방식
					if (0 == BossStageManager.Instance.OtherUserDamage)
					{
						obj1.Damage = 10;
					}
					else
					{
						obj1.Damage = BossStageManager.Instance.OtherUserDamage;
					}

					nDamageAccum += obj1.Damage;
				}
				
				
				// In solo Boss mode, once launched damage reaches max HP (not current HP), time
				// slows and the board is disabled so no more input arrives before the particles
				// land; the landing that takes HP to 0 restores a time scale of 1.
				if (ScenePuzzle.Instance.GameType == GameType.Boss && (m_fBossHP - nDamageAccum) <= 0f)
				{
					ScenePuzzle.Instance.BossEndSlow = true;
					Time.timeScale = constUI_ANI_TIME;
					Debug.Log(" 타임스케일 0.2로 변경...");
					
					// 승리 판정이 나면 BoardLock() 처리해주기...
					BoardManager.Instance.SetEnable(false);
				}
				
			}
		}
		
		/// <summary>
		/// Finds the landed particle by comparing its BossAttackObject with the used list. If it is
		/// not found, damage stays 0, yet the shake, hit text, effect and sound still play.
		/// </summary>
		public void BossAttackParticleMoveEnd(GameObject _obj)
		{
			if (!m_bBossStageStart) return;
			
			int damage = 0;
			bool bMine = false;
			Vector3 hitVecPos = Vector3.zero;
			
			for(int i = 0; i < m_usedListParticleAttack1.Count; ++i)
			{
				if ( m_usedListParticleAttack1[i] == _obj.GetComponent<BossAttackObject>())
				{
					BossAttackObject obj = m_usedListParticleAttack1[i];
					
					m_usedListParticleAttack1.Remove(obj);
					
					obj.gameObject.SetActive(false);
					ListParticleAttack1.Add(obj);
					
					damage = obj.GetComponent<BossAttackObject>().Damage;
					bMine = obj.GetComponent<BossAttackObject>().OwnerIsMine;
					hitVecPos = obj.transform.localPosition;
					break;
				}
			}

            ScenePuzzle.Instance.BossAttackShake();
			
			// The hit clip is skipped while the attack clip plays, so only the attack's scheduled
			// return to idle applies.
			if (m_eCurrentBossAnim != BossAnim.attack)
			{
				spineBossAnimation.play("hit", false);
				m_eCurrentBossAnim = BossAnim.hit;
				float fBossHitAnimDT = GetBossAnimationDuration("hit");
				Invoke("SetAnimationIdle", fBossHitAnimDT);
			}
			
			m_fCurrentBossHP -= damage;
			
			if (m_fCurrentBossHP <= 0) m_fCurrentBossHP = 0;

			BossStageManager.Instance.RemainBossHP = (int)m_fCurrentBossHP;
			
			// Bar fraction is current over max, so 250 of 500 gives 0.5.
			m_progBossHP.value = m_fCurrentBossHP / m_fBossHP;
			
		    m_txtBossHP.text = string.Format("{0}/{1}", m_fCurrentBossHP, m_fBossHP);
			
			// WoahCount 애니메이션 추가....
			GameObject floatText = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_floatingText")) as GameObject;
			floatText.transform.parent = transform;
			floatText.transform.localScale = Vector3.one;
			floatText.transform.localPosition = hitVecPos;
			floatText.gameObject.SetActive(true);
			FloatText float_text = floatText.GetComponent<FloatText>();
			
			GameObject effect = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_Boss_HitEffect")) as GameObject;
			effect.transform.parent = transform;
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = hitVecPos;
			effect.gameObject.SetActive(true);
			
			SoundManager.instance.play("se_66");
			
			
			
			// Combos of 5 or more show the combo text style.
			if (BoardManager.Instance.GetCurrentComboCount() < 5)
			{
				float_text.SetFloatText( damage.ToString(), DamageType.normal);
			}
			else
			{
				float_text.SetFloatText( damage.ToString(), DamageType.combo);
			}
			
			// In cooperation mode, this player's damage is added to UserAccumDamage and sent along
			// with the current HP. Other players' damage only grows OtherAccumDamage, but if their
			// particle takes HP to 0, this client still sends the progress so the kill is reported
			// whoever landed it.
			if (ScenePuzzle.Instance.GameType == GameType.CooperationBoss)
			{
				bool bSendSet = false;
				if (bMine)
				{
					Debug.Log("네트워크 데미지 셋팅 및 피쎗팅...." + BossStageManager.Instance.RemainBossHP);
					
					SocketPassage.Instance.UserAccumDamage += damage;
					SocketPassage.Instance.DispatchEvent(new SocketEvent("socket", SocketType.SEND_BOSS_SET_PROGRESS, new Dictionary<int, int>(), new Dictionary<int, List<Grid>>(), 0, SocketPassage.Instance.UserAccumDamage, (int)m_fCurrentBossHP, this));
				
					bSendSet = true;
				}
				else
				{
					// 먼저 처리됨
					SocketPassage.Instance.OtherAccumDamage += damage;
				}
				
				// 만약 보스의 HP가 0이되면 누구든 보낼 수 있다...
				if (BossStageManager.Instance.RemainBossHP == 0 && !bSendSet)
				{
					Debug.Log("만약 보스 HP가 0 이되면 누구든 보낼 수 있다...." + BossStageManager.Instance.RemainBossHP);
					SocketPassage.Instance.DispatchEvent(new SocketEvent("socket", SocketType.SEND_BOSS_SET_PROGRESS, new Dictionary<int, int>(), new Dictionary<int, List<Grid>>(), 0, SocketPassage.Instance.UserAccumDamage, (int)m_fCurrentBossHP, this));
				}
			}
			
			
			// At 0 HP it restores normal time, clears the launched-damage total and hands the win
			// to BossStageManager.
			if (m_fCurrentBossHP <= 0f)
			{
				Time.timeScale = 1f;
				ScenePuzzle.Instance.BossEndSlow = false;
				nDamageAccum = 0;
				SetFinishWin();
			}
			
		}
		
		/// <summary>
		/// Recomputes HP as max minus a total rather than subtracting step by step: max 500 with
		/// total 120 gives 380, clamped at 0. No win, animation or socket message follows from
		/// here.
		/// </summary>
		public void SetBossDamageOtherUser(int _TotalDamage)
		{
			if (!m_bBossStageStart) return;
			
			m_fCurrentBossHP = m_fBossHP - _TotalDamage;
			
			if (m_fCurrentBossHP <= 0) m_fCurrentBossHP = 0;
			
			BossStageManager.Instance.RemainBossHP = (int)m_fCurrentBossHP;
			
			m_progBossHP.value = m_fCurrentBossHP / m_fBossHP;
			
		    m_txtBossHP.text = string.Format("{0}/{1}", m_fCurrentBossHP, m_fBossHP);
		}
		
		private void SetAnimationIdle()
		{
			if (!m_bBossStageStart) return;
			
			// Below 20% HP the boss loops groggy; for example, 90 of 500 is 0.18.
			if ( (m_fCurrentBossHP / m_fBossHP) < 0.2f)
			{
				spineBossAnimation.play("groggy", true);
				m_eCurrentBossAnim = BossAnim.groggy;
			}
			else
			{
				spineBossAnimation.play("idle", true);
				m_eCurrentBossAnim = BossAnim.idle;
			}
		}
		
		/// <summary>
		/// Plays hit once without looping; SetBossStageEnd uses it when the game state is Success.
		/// </summary>
		private void SetAnimationEnd()
		{
			spineBossAnimation.play("hit", false);
		}
		
		
		private float GetBossAnimationDuration(string animName) {
			// Reads the clip length in seconds from the skeleton data, for use as an Invoke delay.
			return spineBossAnimation.skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).FindAnimation(animName).Duration;
		}
		
		
		//====================================
		//
		// 보스 스킬 가져오기
		//
		private void SetSkill()
		{
			// Uniform pick with the max excluded, so every skill is reachable; an empty skills
			// list gives index 0, and that index does not exist.
			int nIdx = UnityEngine.Random.Range(0, m_stBossMeta.skills.Count);
			
			m_SelectedBossSkill = m_stBossMeta.skills[nIdx];
		}
		
		
		private void SetFinishWin()
		{
			BossStageManager.Instance.BossDieInNewBossStage();
		}
		
		public void SetBossStageStart()
		{
			m_bBossStageStart = true;
		}

		/// <summary>
		/// Pausing disarms the stage and sets BossStageEnd; resuming re-arms it and clears
		/// BossStageEnd.
		/// </summary>
		public void SetBossStagePause(bool isPause)
        {
			m_bBossStageStart = !isPause;
			BossStageManager.Instance.BossStageEnd = isPause;
        }

		
		public void SetBossStageEnd()
		{
			// Disarming first stops the skill timer and makes any particle that lands later do
			// nothing.
			m_bBossStageStart = false;
			BossStageManager.Instance.BossStageEnd = true;
			
			Debug.Log("$$$$$$$$$$$$$$$$$$   SetBossStageEnd =====================  ");


			for (int nIdx = 0; nIdx < m_ListAttackParticle.Count; ++nIdx)
			{
				GameObject obj = m_ListAttackParticle[nIdx];
				Destroy(obj);
			}
			
			m_ListAttackParticle.Clear();
			
			if (ScenePuzzle.Instance.State == GameState.Success)
			{
				SetAnimationEnd();
			}
			else
			{
				SetAnimationIdle();
			}
			
		}
		
		private void BossSkillUse(Api.STBossSkillMeta skill)
		{
			// Each skill plays its own sound and then acts on the board. Ink and freeze go through
			// ScenePuzzle, shuffle goes through BoardManager, and question and blink change 2 to 4
			// blocks, since the int max of 5 is excluded. Unknown skills only log.
			switch(skill.bossSkill)
			{
			    case Api.BossSkill.INK_ATTACK:
                    SoundManager.instance.play("se_45");
					ScenePuzzle.Instance.HittedBossSkill(skill.bossSkill);
			    	break;
					
			    case Api.BossSkill.FREEZE_ATTACK:
                    SoundManager.instance.play("se_39");
					ScenePuzzle.Instance.HittedBossSkill(skill.bossSkill);
			    	break;
			    
			    case Api.BossSkill.SHUFFLE_ATTACK:
                    SoundManager.instance.play("se_32");
					BoardManager.Instance.CommandShuffle();
			    	break;
			    
			    //받게 되면 미리 검은색으로
			    case Api.BossSkill.QUESTION_ATTACK:
                    SoundManager.instance.play("se_58");
					int nChangeMinCount = UnityEngine.Random.Range(2, 5);
					BoardManager.Instance.UpdateChangeHiddenBlockByBossSkill(nChangeMinCount);
			    	break;
			     
			    //받게 되면 랜덤으로 블럭이 반짝이게 될것이다 그게 2-4 개 
			    case Api.BossSkill.BLINK_ATTACK:
                    SoundManager.instance.play("se_9");
					int nChangeBlinkCount = UnityEngine.Random.Range(2, 5);
					BoardManager.Instance.UpdateChangeBlinkBlockByBossSkill(nChangeBlinkCount);
			    	break;
			    default:
                    Debug.LogWarning(" Not Found Boss Skill " + skill.bossSkill);
			    	break;
			}
		}
		
		
		
		
		private void appliedProgressBar(float _currentValue, float _totalValue)
		{
			// Clamps into [0, total] before dividing, so 45 of 60 gives 0.75 and overtime gives 1.
			float nowRate = Mathf.Clamp(_currentValue, 0f, _totalValue) / _totalValue;
			
			m_spriteTimeBar.GetComponent<UIProgressBar>().value = nowRate;
		}
		
		/// <param name="_count">Count.</param>
		public void SetRemainTileCount(int _count)
		{
			// Formats as a slash plus at least two digits, so 7 becomes "/07".
			string countText = string.Format("/{0:00}", _count);
			
			Vector3 pos = m_textRemainTileCount.transform.localPosition;
			// Places the label just right of the paired-count label with a 5-unit gap; widths are
			// ints, so halves round down. Paired label at x 100 with width 41 and this label with
			// width 30 gives 100 + 20 + 15 + 5 = 140.
			pos.x = m_textPairedTilesCount.transform.localPosition.x + m_textPairedTilesCount.width / 2 + m_textRemainTileCount.width / 2 + 5;

			m_textRemainTileCount.transform.localPosition = pos;
			
			m_textRemainTileCount.text = countText;
			
		}
		
		/// <param name="_count">Count.</param>
		public void SetPairedTilesCount(int _count)
		{
			m_textPairedTilesCount.text = _count.ToString();
			
		}
		
		/// <param name="_currentTime">Current time.</param>
		/// <param name="_limitTime">Limit time.</param>
    	/// <param name="_useProgressBar">Use progress bar.</param>
		public void SetTime(float _currentTime, float _limitTime, bool _useProgressBar = true)
		{
			if (_useProgressBar == true) {
				appliedProgressBar(_currentTime, _limitTime);
			}
			
			// Floors to whole seconds, so 59.7 shows "59". The label is only written when the text
			// changes.
			string strTime = Mathf.FloorToInt(_currentTime).ToString();
			
			if (m_textRemainTime.text.Equals(strTime) == false) {
				m_textRemainTime.text = strTime;
			}



			// The else-if chain grays at most one star per call, checking star 3 first. With
			// thresholds 30, 15 and 0.1 and time dropping straight to 10, star 3 grays on this
			// call and star 2 on the next.
			if (m_isUnderHurdle3.Equals(false) && (_currentTime < m_rating3))
        	{
				m_isUnderHurdle3 = true;
				m_spriteStar3.spriteName = SPRITE_NAME_STAR_GRAY;
			}
			else if (m_isUnderHurdle2.Equals(false) && (_currentTime < m_rating2))
        	{
				m_isUnderHurdle2 = true;
				m_spriteStar2.spriteName = SPRITE_NAME_STAR_GRAY;
			}
			else if (m_isUnderHurdle1.Equals(false) && (_currentTime < m_rating1))
        	{
				m_isUnderHurdle1 = true;
				m_spriteStar1.spriteName = SPRITE_NAME_STAR_GRAY;
			}
		}
		
		
		/// <param name="_timeLimit">Limit Time.</param>
		/// <param name="_starPos2">star 2 Position.</param>
		/// <param name="_starPos3">star 3 Position.</param>
		public void SetHurdles(float _timeLimit, float _starPos2 = 0f, float _starPos3 = 0f)
		{
			// Both star positions at 0 means no hurdles: thresholds are zeroed so no star ever
			// grays, and the hurdle sprites are hidden.
			if (_starPos2.Equals(0f) && _starPos3.Equals(0f))
			{
            	m_rating1 = 0f;
            	m_rating2 = 0f;
            	m_rating3 = 0f;
            	
            	m_spriteHurdle1.visible = false;
            	m_spriteHurdle2.visible = false;
            	m_spriteHurdle3.visible = false;
			}
			else
			{
            	// Star 1 has a fixed 0.1 s threshold; the others are the limit minus the star
            	// position. With a limit of 60, starPos2 of 45 gives 15 and starPos3 of 30 gives
            	// 30.
            	m_rating1 = 0.1f;
            	m_rating2 = _timeLimit - _starPos2;
            	m_rating3 = _timeLimit - _starPos3;
            	
            	float nRate1 = m_rating1 / _timeLimit;
            	float nRate2 = m_rating2 / _timeLimit;
            	float nRate3 = m_rating3 / _timeLimit;
            	
				Vector3 hurde1Pos = m_spriteHurdle1.transform.localPosition;
				// Each hurdle's x is the progress sprite's x plus its width times the threshold
				// fraction: width 400 and a fraction of 0.25 puts it 100 units along.
				hurde1Pos.x = m_spriteRemainTimeProgress.transform.localPosition.x + m_spriteRemainTimeProgress.Width * nRate1;
				
				Vector3 hurde2Pos = m_spriteHurdle2.transform.localPosition;
				hurde2Pos.x = m_spriteRemainTimeProgress.transform.localPosition.x + m_spriteRemainTimeProgress.Width * nRate2;
				
				Vector3 hurde3Pos = m_spriteHurdle3.transform.localPosition;
				hurde3Pos.x = m_spriteRemainTimeProgress.transform.localPosition.x + m_spriteRemainTimeProgress.Width * nRate3;
			  
				m_spriteHurdle1.transform.localPosition = hurde1Pos;
				m_spriteHurdle2.transform.localPosition = hurde2Pos;
				m_spriteHurdle3.transform.localPosition = hurde3Pos;
			}
		}
	}
}
