/*
 * Shared enums and constant tables for game modes, board tiles, items, effects, networking and
 * tutorials. Many enums give 0 to an Empty, NONE or None member, so a default field reads as
 * unset; others, noted below, give 0 to a real state. Members named END, CNT or Max are worth the
 * count of members before them. Item identity appears three ways that line up: ItemCode strings,
 * ItemType values and ItemCounts fields.
 */
namespace Game
{
	/// <summary>
	/// Empty is 0 and the rest count up in declaration order, so ShuffleAutoCoop is 18, and
	/// inserting a member mid-list renumbers every later one.
	/// </summary>
	public enum BoradcastType
	{
		Empty = 0,
		BoradcastHostUser,
		UseItem,
		Warning,
		PairedBlocks,
		RollbackTiles,
        InvalidGame,
        UseActiveSkill,
        CompleteCurrentStateByCoop,
        NextStageByCoop,
        CompleteHideForShuffle,
        BroadcastShuffledBoardData,
        ReceivedBoard,
        CompleteShuffle,
        ReconnectByCoop,
        ReconnectCurrentBoardData,
        BossStageHitDamage,
        ShuffleCoop,
        ShuffleAutoCoop
	}

	/// <summary>
	/// There is no empty member: SINGLE is 0, so an unset value reads as single play.
	/// </summary>
	public enum COOPCHECK
	{
		SINGLE,
		COOP
	}


    public enum CharacterShopProductType
    {
        CharacterShop_None=0,
        CharacterShop_NormalGacha,
        CharacterShop_PremiumGacha,
        CharacterShop_Upgrade,
        CharacterShop_SkillChange,
        CharacterShop_Parts
    }

    public enum CouponItemType
    {
        Coupon_None=0,
        Coupon_NormalGacha,
        Coupon_PremiumGacha,
        Coupon_SkillChange,
        Coupon_NormalTimeExtend,
        Coupon_PremiumTimeExtend,
        Coupon_NormalTurnExtend,
        Coupon_PremiumTurnExtend,
        Coupon_CharacterUpgrade,
        Coupon_ItemGacha,
        Coupon_PartsGacha
    }

	/// <summary>
	/// 데미지 타입.
	/// </summary>
	public enum DamageType 
	{
		normal=0,
		combo=1,
		critical=2, // 치명타. 
	}


	/// <summary>
	/// 보드 이동방향
	/// </summary>
	public enum Direction
	{
		Empty=0,
		Left =1,
		Down =2,
		Right=3,
		Up   =4,
		/// <summary>
		/// The diagonals come after the four straight directions: LeftUp is 5, LeftDown 6,
		/// RightDown 7, RightUp 8.
		/// </summary>
		LeftUp=5,
		LeftDown,
		RightDown,
		RightUp,
	}

	public enum DoneType
	{
		FirstConnectFB = 0,
		FirstTutorialCharacter,
		END
	}

	/// <summary>
	/// 이펙트 타입
	/// </summary>
	public enum EffectType
	{
		/// <summary>
		/// Values follow declaration order, not combo size: Combo1 is 1, Combo2to9 is 2, Combo7 is
		/// 3 and Combo10 is 4.
		/// </summary>
		Empty=0,
		Combo1,
		Combo2to9,
		Combo7,
		Combo10,
		Normal,
		Combo,
		Selected,
		Hint,
		Hammer,
		Bomb,
		Boss_Blink,
		Boss_Question,
		Shock,
		ComboBouns,
		GoldKey,
		Char_Effect,
        Coop2P,
        SkillEffect,
        SkillEffectReverse,
	}


	public enum EnumCharacterSkillType
	{
		/// <summary>
		/// world is 0, so an unset value reads as world, while NONE is 4.
		/// </summary>
		world = 0, //월드모드 
		common,
		normal,
		battle,
		NONE
	}

	public enum EnumEffect
	{
		Firecracker,
		MatchEffect_1,
		MatchEffect_2,
		MatchEffect_3,

		END
	}

	public enum EnumEveryType
	{
		NONE = 0,
		MATCH_4P,
		BINGO,
		QUEST_WORLD_A,
		QUEST_WORLD_B,
		CNT
	}

	public enum EnumSkillType
	{
		empty=0,
		active,
		passive
	}

	/// <summary>
	/// 개인전, 팀전 게임 상태 
	/// </summary>
	public enum GameState
	{
		Empty=0,
		Initialize,
		Ready,
		Tutorial,
		MissionExplain,
		EquipedItem,
		Start,
		Game,
		ReturnGameNotice,
		Pause,
		Success,
		Failed,
		Exit,
        NetworkError
	}

	/// <summary>
	/// 인게임 타입
	/// </summary>
	public enum GameType
	{
		/// <summary>
		/// Normal is 1 and Boss is 2, the four cooperation modes take 3 to 6, and StageMatch ends
		/// the list at 10.
		/// </summary>
		Empty = 0,
		Normal, //보드전(시간재기)                
		Boss,   //보스전( 일정시간 지날때 마다 1턴 )
		CooperationNormal, //협력전 - 보드전
		CooperationBoss,   //협력전 - 보스전
		CooperationTeam,   //협력전 - 팀
		CooperationOneOnOne,   //협력전 - 1 vs 1
		PvP,   //개인전
		Team,   //팀전
		Competition,   //경쟁전( 실시간 대결 )
		StageMatch,  //대결전 1:1 스테이지 대결
	}


	public enum IndicatorType
	{
		None = 0,
		Ready,
		Finish,
		TimeOver,
		StageClear,
		EquipItem,
		PlusMinusBonus
	}

	public enum IngameSkillType
	{
		Ingame_Skill_HintCoolTime=0,
		Ingame_Skill_ShuffleCoolTime,
		Ingame_Skill_HammerCoolTime,
		Ingame_Skill_BombCoolTime,
		Ingame_Skill_FreezeCoolTime,
		Ingame_Skill_BlindCoolTime,
		Ingame_Skill_DefenceCoolTime,
		Ingame_Skill_Broken_Hint,
		Ingame_Skill_Broken_Hammer,
		Ingame_Skill_Broken_Bomb,
		Ingame_Skill_Combo_Freeze,
		Ingame_Skill_Combo_Blind,

		/// <summary>
		/// Max is 12, the count of slots 0 to 11; the alias below is declared after it, so it does
		/// not shift Max.
		/// </summary>
		Ingame_Skill_Max,
		/// <summary>
		/// This alias shares value 7 with Ingame_Skill_Broken_Hint, so the two compare equal, and
		/// ToString on 7 may return either name.
		/// </summary>
		Ingame_Skill_Combo_ExchangeCoolTime = Ingame_Skill_Broken_Hint,
	}

    /// <summary>
    /// The tile-skill codes IT0001 to IT0007 match the ItemType values Hint 1 to SkillCancel 7 by
    /// their trailing number.
    /// </summary>
    public static class ItemCode
    {
        public const string HINT="IT0001";
        public const string SHUFFLE = "IT0002";
        public const string HAMMER = "IT0003";
        public const string BOMB="IT0004";
        public const string FREEZE = "IT0005";
        public const string BLIND = "IT0006";
        public const string SKILLCANCEL = "IT0007";

        /// <summary>
        /// Within IT3xxx, each odd code is a coupon and the next even code is the bought form of
        /// the same extension, e.g. IT3001 is the normal-time coupon and IT3002 the bought normal
        /// time.
        /// </summary>
        public const string Buy_NormalTimeExtend="IT3002";
        public const string Buy_PremiumTimeExtend = "IT3004";
        public const string Buy_NormalTurnExtend = "IT3006";
        public const string Buy_PremiumTurnExtend = "IT3008";
        public const string Coupon_NormalTimeExtend = "IT3001";
        public const string Coupon_PremiumTimeExtend = "IT3003";
        public const string Coupon_NormalTurnExtend="IT3005";
        public const string Coupon_PremiumTurnExtend = "IT3007";

        public const string EASY_COMBO = "IT1002";
        public const string EASY_MODE = "IT1003";
        public const string TIME_EXTENDER = "IT1004";
        public const string BOOSTER = "IT1005";
    }

	/// <summary>
	/// One counter for each tile-skill item, matching IT0001 to IT0007.
	/// </summary>
	public struct ItemCounts
	{
		public int bombCount;
		public int hintCount;
		public int shuffleCount;
		public int hammerCount;
        public int freezeCount;
        public int blindCount;
        public int skillCancelCount;
	}
	/// <summary>
	/// 장착하는 아이템
	/// </summary>
	public enum ItemEquipType
	{
		/// <summary>
		/// Values 1 to 4 follow the field order of ItemEquips: EasyMode, EasyCombo, ScoreBooster,
		/// TimePlus.
		/// </summary>
		Empty           = 0,
		EasyMode	    = 1,
        EasyCombo		= 2,
		ScoreBooster	= 3,
        TimePlus        = 4,
    }

	/// <summary>
	/// 타일에 사용하는 스킬
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// Declared out of order but valued explicitly: Hint 1, Shuffle 2, Hammer 3, Bomb 4; no
		/// member is 0, so a default ItemType matches no name.
		/// </summary>
		Bomb  = 4, 
		Hint = 1, 
		Shuffle = 2,
		Hammer = 3, 
        Freeze=5,
        Blind=6,
        SkillCancel =7,
        /// <summary>
        /// Implicit numbering resumes after SkillCancel 7: the Buy members are 8 to 11, the Coupon
        /// members 12 to 15, and Empty is 16.
        /// </summary>
        Buy_NormalTimeExtend,
        Buy_PremiumTimeExtend,
        Buy_NormalTurnExtend,
        Buy_PremiumTurnExtend,
        Coupon_NormalTimeExtend,
        Coupon_PremiumTimeExtend,
        Coupon_NormalTurnExtend,
        Coupon_PremiumTurnExtend,
		Empty
	}

    /// <summary>
    /// HAMMER maps to review_delete and BOMB to review_boom, so the strings do not all repeat their
    /// constant's name.
    /// </summary>
    public static class ItemReviewAtlasPath
    {
        public const string HINT = "review_hint";
        public const string HAMMER = "review_delete";
        public const string SHUFFLE = "review_shuffle";
        public const string BOMB = "review_boom";
        public const string ADDTIME = "review_addtime";
        public const string SCORE_BOOSTER = "review_scorebooster";
        public const string EASY_MODE = "review_easymode";
        public const string EASY_COMBO = "review_easycombo";
        public const string BLIND = "review_blind";
        public const string FREEZE = "review_freeze";
        public const string SKILLCANCEL = "review_skillcancel";
    }

	public enum LoginType
	{
		NONE = 0,
		NAVER,
		GOOGLE,
		FACEBOOK,
		GUEST,
		GAMECENTER,
		END
	}

	public enum OSType
	{
		ANDROID = 0,
		IOS,
		EDITOR,
	}

	public enum PVPRESULT_STATE
	{
		NONE = 0,
		RSULT,   // 내가 졌는지 이겼는지 결과를 확인해야한다.
		WAIT
	}

	// 개발단계 (DEV:개발, DQ:DQ, BETA:알파, CBT:CBT, RELEASE:배포)
	public enum PhaseType
	{
		DEV = 0,	// 개발
		DQ,			// 디큐
        BETA,        // 알파
        BETA2,        // 베타2
        CBT,			// CBT
		RELEASE,		// 배포
	}

	public enum PushState
	{
		OFFLINE = 0,
		ONLINE,
		LOBBY,
		JOIN_ROOM,
		PLAYING
	}

	/// <summary>
	/// The first five members match PushState's values 0 to 4 in the same order; NONE comes after
	/// them at 5.
	/// </summary>
	public enum SOCKET_USER_STATE 
	{
		USER_STATE_OFFLINE = 0, //오프라인(접속 끊어짐)상태 www 통신상태
		USER_STATE_ONLINE,  // 접속인원
		USER_STATE_LOBBY,   // lobby user
		USER_STATE_ROOM,    // join room user
		USER_STATE_PLAYING,  // 게임중 playing user 
		NONE
	}

	public enum SocketCoopResult
	{
		/// <summary>
		/// res_Clear is 0, so an unset result reads as a clear; res_None is 2.
		/// </summary>
		res_Clear = 0,
		res_Failed,
		res_None
	}



    public enum SocketType
    {
        SEND,
        RECEIVE_REMOVE_BLOCKS_COUNT,
        RECEIVE_REMOVE_BLOCKS_COUNT_BOSS,
        RECEIVE_REMOVE_BLOCKS_COUNT_BY_NPC,
        RECEIVE_REMOVE_GRIDS,
        RECEIVE_ROLLBACK_GRIDS,
        RECEIVE_REMAIN_USERS,
        SEND_BOSS_SET_PROGRESS,
    }

    public enum StageIngameType
    {
        Type_Normal=0,
        Type_GetRope,
        Type_CatchGhost,
        Type_InfinityTime,
        Type_Daily
    }

    public enum TileType
    {
        /// <summary>
        /// Tile kinds are numbered in declaration order, from Empty 0 to Character 20; the three
        /// ghost colours are 17 to 19.
        /// </summary>
        Empty=0,
        GoldBar,
        Normal,
        Hidden,                 
        Hidden_Once,            
        Block,                  
        Locker,                 
        BlockByLocker,          
        Number,                
        Shadow,    
        Electro,                
        Order,
        BoobyTrap,
        Freeze,               
        blind,
        GoldenKey,
        Rope,
        Ghost_Blue,
        Ghost_Red,
        Ghost_Green,
        Character            
    }

    public enum TutorialStep
    { 
        /// <summary>
        /// Steps are multiples of 10000: in-game steps run from 10000 to 110000, then CHARACTER,
        /// QUESTWORLD and STORYWORLD take 210000 to 230000, BATTLE 500000 and CHARACTERSHOP 510000.
        /// </summary>
        NONE            = 0     ,
	    INGAME_BASIC    = 10000 ,
	    INGAME_ROPE     = 20000 ,
	    INGAME_TURN     = 30000 ,
	    INGAME_BOSS     = 40000 ,
	    INGAME_GOLDENKEY = 50000,
	    INGAME_KEYBLOCK = 60000 ,
	    INGAME_QUESTION = 70000 ,
	    INGAME_STONEWALL = 80000,
	    INGAME_NUMBLOCK  = 90000,
        INGAME_BLINKBLOCK = 100000,
        INGAME_PRISON = 110000,
        CHARACTER       = 210000,
        QUESTWORLD      = 220000,
        STORYWORLD      = 230000,
        BATTLE          = 500000,
        CHARACTERSHOP = 510000
    }
}
