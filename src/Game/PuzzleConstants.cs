/*
 * Holds shared puzzle constants: board size, tile ID codes, sprite name prefixes and audio clip
 * names. PuzzleUtility reads the tile IDs both as exact keys and by their hundred. The hundred
 * decides an ID's family in setRemoveGroup and isIgnoreGroupID, while getTileTypeByFaceID maps
 * narrower ranges. Several names contain the "###" marker held in TILE_PREFIX_REPLACE.
 */
using UnityEngine;

namespace Game
{
	public class PuzzleConstants
	{
		#region CONSTantS

		public const int TILE_WIDTH = 70;
		public const int TILE_HEIGHT = 81;

		public const int TILE_WIDTH_FULL = 85;
		public const int TILE_HEIGHT_FULL = 100;

		
		/// <summary>
		/// PuzzleUtility sizes every PuzzleData and PuzzleGroupData it creates with MAX_ROW and
		/// MAX_COLUMN.
		/// </summary>
		public const int MAX_ROW = 11;
		public const int MAX_COLUMN = 13;

		/// <summary>
		/// Matches the face pool size in ConvertRowArrayToPuzzleData, which writes 46 as a literal,
		/// so changing this value alone does not change the pool.
		/// </summary>
		public const int MAX_TILE_FACE_COUNT = 46;

		public const int SE_INDEX_COMBO = 15;

		public const int TILE_ID_PREFIX_NUMBER_UNSELECT = 50;

		public const int TILE_ID_PREFIX_BLOCK_BY_LOCKER = 100;

		public const int TILE_ID_GOLDBAR = -1000;

		/// <summary>
		/// Block groups are written straight into the result as Block tiles and are never paired;
		/// getTileTypeByFaceID reads any ID from 9001 to 9999 as Block.
		/// </summary>
		public const int TILE_ID_BLOCK = 9001;
		public const int TILE_ID_BLOCK2 = 9002;

		/// <summary>
		/// Hidden, hidden-once and shadow keys are taken out of the layout, and their cells are
		/// merged into another group for pairing while keeping their special tile type.
		/// </summary>
		public const int TILE_ID_HIDDEN = 1001;

		public const int TILE_ID_HIDDEN_ONCE = 1101;

		public const int TILE_ID_SHADOW = 2001;

		/// <summary>
		/// getTileTypeByFaceID accepts 5001 to 5005 as Locker and 5101 to 5105 as BlockByLocker, a
		/// wider range than the three IDs defined here.
		/// </summary>
		public const int TILE_ID_LOCKER_GREEN = 5001;
		public const int TILE_ID_LOCKER_ORANGE = 5002;
		public const int TILE_ID_LOCKER_BLUE = 5003;

		public const int TILE_ID_BLOCK_BY_LOCKER_GREEN = 5101;
		public const int TILE_ID_BLOCK_BY_LOCKER_ORANGE = 5102;
		public const int TILE_ID_BLOCK_BY_LOCKER_BLUE = 5103;

		/// <summary>
		/// setRemoveGroup floors keys to the hundred, so any key from 5300 to 5399 forms a Number
		/// group; getTileTypeByFaceID maps only 5301 to 5309 to Number.
		/// </summary>
		public const int TILE_ID_NUMBER_ZERO = 5300;

		/// <summary>
		/// Electro and Order groups are matched the same way, by the hundreds 6000 and 6100, while
		/// getTileTypeByFaceID maps 6001 to 6100 and 6101 to 6200.
		/// </summary>
		public const int TILE_ID_ELELTRO = 6000;

		public const int TILE_ID_ORDER = 6100;

		/// <summary>
		/// Only getTileTypeByFaceID uses this, mapping 6201 to 6300 to BoobyTrap.
		/// </summary>
		public const int TILE_ID_BOOBYTRAP = 6200;
		
		/// <summary>
		/// Rope groups are written straight into the result as Rope tiles; getTileTypeByFaceID
		/// reads 6301 to 6399 as Rope.
		/// </summary>
		public const int TILE_ID_ROPE_BLUE = 6301;
		public const int TILE_ID_ROPE_RED = 6302;
		public const int TILE_ID_ROPE_GREEN = 6303;

		/// <summary>
		/// Unlike ropes, ghost groups stay in the layout and are paired, and their cells get the
		/// matching Ghost type.
		/// </summary>
		public const int TILE_ID_GHOST_BLUE = 6401;
		public const int TILE_ID_GHOST_RED = 6402;
		public const int TILE_ID_GHOST_GREEN = 6403;

		/// <summary>
		/// Face ID given to both cells of the single skill pair placed in match modes; BLIND fills
		/// the same role for the blind skill.
		/// </summary>
		public const int TILE_ID_PVPSKILL_FROZEN = 7001;

		public const int TILE_ID_PVPSKILL_BLIND = 7002;

		/// <summary>
		/// Face ID given to both cells of the single golden key pair in single-play puzzle mode.
		/// </summary>
		public const int TILE_ID_GOLDEN_KEY = 7101;

		/// <summary>
		/// Base for character faces: the active character's value is added to it, and
		/// getTileTypeByFaceID reads 7201 to 7499 as Character.
		/// </summary>
		public const int TILE_ID_CHARACTER_NONE = 7200;
		public const int TILE_ID_CHARACTER_001 = 7201;
		public const int TILE_ID_CHARACTER_002 = 7202;
		public const int TILE_ID_CHARACTER_003 = 7203;
		public const int TILE_ID_CHARACTER_004 = 7204;
		public const int TILE_ID_CHARACTER_005 = 7205;
		public const int TILE_ID_CHARACTER_006 = 7206;
		public const int TILE_ID_CHARACTER_007 = 7207;
		public const int TILE_ID_CHARACTER_008 = 7208;
		public const int TILE_ID_CHARACTER_009 = 7209;
		public const int TILE_ID_CHARACTER_010 = 7210;
		public const int TILE_ID_CHARACTER_011 = 7211;
		public const int TILE_ID_CHARACTER_012 = 7212;
		public const int TILE_ID_CHARACTER_013 = 7213;
		public const int TILE_ID_CHARACTER_014 = 7214;
		public const int TILE_ID_CHARACTER_015 = 7215;
		public const int TILE_ID_CHARACTER_016 = 7216;
		public const int TILE_ID_CHARACTER_017 = 7217;
		public const int TILE_ID_CHARACTER_018 = 7218;
		public const int TILE_ID_CHARACTER_019 = 7219;
		public const int TILE_ID_CHARACTER_020 = 7220;
		public const int TILE_ID_CHARACTER_021 = 7221;
		public const int TILE_ID_CHARACTER_022 = 7222;
		public const int TILE_ID_CHARACTER_023 = 7223;
		public const int TILE_ID_CHARACTER_024 = 7224;
		public const int TILE_ID_CHARACTER_025 = 7225;
		public const int TILE_ID_CHARACTER_026 = 7226;
		public const int TILE_ID_CHARACTER_027 = 7227;
		public const int TILE_ID_CHARACTER_028 = 7228;
		public const int TILE_ID_CHARACTER_029 = 7229;
		public const int TILE_ID_CHARACTER_030 = 7230;
		public const int TILE_ID_CHARACTER_MAX = 7300;

		public const float WARNING_TIME = 7;

		#endregion

		#region Tile Prefix

		public const string TILE_NAME = "ingame_block_###";
		/// <summary>
		/// This is the "###" marker that appears in TILE_NAME, TILE_NAME_CHAR, SE_COMBO and several
		/// prefixes.
		/// </summary>
		public const string TILE_PREFIX_REPLACE = "###";

		public const string TILE_PREFIX_NORMAL = "ingame_block";
		public const string TILE_PREFIX_GOLDBAR = "gold";
		public const string TILE_PREFIX_BACK = "back";
		public const string TILE_PREFIX_TURN = "turn";
		public const string TILE_PREFIX_BLOCK = "x";
		public const string TILE_PREFIX_NINJA = "ninja###";
		public const string TILE_PREFIX_NUMBER = "number###";
		public const string TILE_PREFIX_NUMBER_BLOCK = "numberback###";			// 숫자 번호의 배경
		public const string TILE_PREFIX_QUESTION = "question";

		public const string TILE_PREFIX_LOCKER_GREEN = "key3";					// 잠금
		public const string TILE_PREFIX_LOCKER_ORANGE = "key1";
		public const string TILE_PREFIX_LOCKER_BLUE = "key2";
		
		public const string TILE_PREFIX_LOCKER_BLOCK_GREEN = "block_key3";		// 잠금으로 인해 차단
		public const string TILE_PREFIX_LOCKER_BLOCK_ORANGE = "block_key1";
		public const string TILE_PREFIX_LOCKER_BLOCK_BLUE = "block_key2";
		
		public const string TILE_PREFIX_ELECTRO = "electro";					// 전기
		public const string TILE_PREFIX_ORDER = "order###";						// 순서
		
		public const string TILE_PREFIX_ROPE_BLUE = "rope01";					// 로프
		public const string TILE_PREFIX_ROPE_RED = "rope02";
		public const string TILE_PREFIX_ROPE_GREEN = "rope03";

		public const string TILE_PREFIX_GHOST_BLUE = "ghost01";					// 고스트
		public const string TILE_PREFIX_GHOST_RED = "ghost02";
		public const string TILE_PREFIX_GHOST_GREEN = "ghost03";

		public const string TILE_PREFIX_SKILLTILE_FREEZE = "skill1";			// 스킬

		public const string TILE_PREFIX_SKILLTILE_BLIND = "skill2";				// 블라인드 스킬
		
		public const string TILE_PREFIX_GOLDEN_KEY = "goldenkey";				// 황금열쇠


		public const string TILE_NAME_CHAR = "ingame_block_char_###";
		
		#endregion


		#region Sound

		public const string BGM_INGAME = "bgm_1";
		public const string BGM_INGAME_FAST = "bgm_3";
		public const string BGM_INGAME_BOSS = "bgm_17";
		public const string BGM_INGAME_FAST_BOSS = "bgm_18";
		public const string BGM_INGAME_SEARCHLIGHT = "bgm_21";
		public const string BGM_INGAME_SEARCHLIGHT_FAST = "bgm_22";
		public const string BGM_PVP = "bgm_5";
		public const string BGM_PVP_FAST = "bgm_6";
		public const string BGM_LAST_BONUS = "bgm_8";
		public const string BGM_BATTLELEAGUE = "bgm_battle_lobby";
		public const string BGM_EVERYDAY = "bgm_world_3";

		public const string SE_HINT = "se_5";
		public const string SE_INVALID_WAY = "se_7";
		public const string SE_PAIR_SUCCESS = "se_8";
		public const string SE_READY_GO = "se_12";
		public const string SE_SELECT_TILE = "se_13";
		public const string SE_SHUFFLE = "se_14";
		public const string SE_COMBO ="se_###";

		public const string SE_COMBO_TEN_1 ="se_49";
		public const string SE_COMBO_TEN_2 ="se_50";
		
		public const string SE_ITEM_BOMB = "se_28";
		public const string SE_ITEM_HAMMER_VISIBLE = "se_AFG3157_VolUP";
		public const string SE_ITEM_HAMMER_USED = "se_30";
		
		public const string SE_RESULT_FINISH = "se_37";
		public const string SE_RESULT_CLEAR = "se_26";
		public const string SE_RESULT_FAILED = "se_27";
		public const string SE_RESULT_FAILED_2 = "se_70";

		public const string SE_SKILL_ICE_USE = "se_38";
		public const string SE_SKILL_ICE_HIT = "se_39";
		public const string SE_SKILL_DEFFECE = "se_40";
		public const string SE_SKILL_TIME_USE = "se_41";
		public const string SE_SKILL_TIME_PRESENT = "se_42";
		public const string SE_SKILL_TIME_GET = "se_43";
		public const string SE_SKILL_HYP_USE = "se_44";
		public const string SE_SKILL_HYP_HIT = "se_45";
		public const string SE_SKILL_BLOCK_USE = "se_46";
		public const string SE_SKILL_BLOCK_PRESENT = "se_47";
		
		public const string SE_LAST_BONUS = "se_51";
		public const string SE_LAST_BONUS_2 = "se_69";
		public const string SE_LAST_BONUS_BG = "se_71";
		#endregion

		public PuzzleConstants() {
			// Throws on construction, so the class only serves as a holder of constants.
			throw new UnityException( "Static Class" );
		}
	}
}
