/*
 * Gives the tile IDs of PuzzleConstants a second set of names, one constant each, so code that
 * switches on a tile's face can use these names while the numbers stay defined in one place.
 */
namespace Game
{
	/// <summary>
	/// Tile face IDs as the tile's face switch names them; the values are PuzzleConstants' tile IDs.
	/// </summary>
	public static class CS20
	{
		/// <summary>
		/// Each initializer must be a compile-time constant, as const requires, and C# case labels
		/// accept these names only because they are const.
		/// </summary>
		public const int DISTURB_10 = PuzzleConstants.TILE_ID_BLOCK;
		public const int DISTURB_20 = PuzzleConstants.TILE_ID_BLOCK2;
		public const int BG_QUESTION = PuzzleConstants.TILE_ID_HIDDEN;
		public const int BG_TURN = PuzzleConstants.TILE_ID_HIDDEN_ONCE;
		/// <summary>
		/// The key numbers do not follow the declared colour order: 1 is orange, 2 is blue and 3 is
		/// green.
		/// </summary>
		public const int KEY_3 = PuzzleConstants.TILE_ID_LOCKER_GREEN;
		public const int KEY_1 = PuzzleConstants.TILE_ID_LOCKER_ORANGE;
		public const int KEY_2 = PuzzleConstants.TILE_ID_LOCKER_BLUE;
		/// <summary>
		/// KEY_BLOCK_n has the same colour as KEY_n, so KEY_BLOCK_1 and KEY_1 are both orange.
		/// </summary>
		public const int KEY_BLOCK_3 = PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_GREEN;
		public const int KEY_BLOCK_1 = PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_ORANGE;
		public const int KEY_BLOCK_2 = PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_BLUE;
		/// <summary>
		/// The suffixes here follow the frozen and blind PvP skill tiles, not the colour numbering
		/// of the keys.
		/// </summary>
		public const int REASURE_HOLD_2 = PuzzleConstants.TILE_ID_PVPSKILL_FROZEN;
		public const int REASURE_HOLD_3 = PuzzleConstants.TILE_ID_PVPSKILL_BLIND;
		public const int KEY_OCK = PuzzleConstants.TILE_ID_GOLDEN_KEY;
		/// <summary>
		/// ROAP_n and FADE_n use the same colour order: 1 is blue, 2 is red and 3 is green.
		/// </summary>
		public const int ROAP_1 = PuzzleConstants.TILE_ID_ROPE_BLUE;
		public const int ROAP_2 = PuzzleConstants.TILE_ID_ROPE_RED;
		public const int ROAP_3 = PuzzleConstants.TILE_ID_ROPE_GREEN;
		public const int FADE_1 = PuzzleConstants.TILE_ID_GHOST_BLUE;
		public const int FADE_2 = PuzzleConstants.TILE_ID_GHOST_RED;
		public const int FADE_3 = PuzzleConstants.TILE_ID_GHOST_GREEN;
		public const int NUMBER_SUM_2 = PuzzleConstants.TILE_ID_NUMBER_ZERO;
		public const int ELECTRIC_TILE = PuzzleConstants.TILE_ID_ELELTRO;
		public const int CARD_ORDER = PuzzleConstants.TILE_ID_ORDER;
		/// <summary>
		/// CHARACTER_IDX is the tile without a character, and the skill constants below are the
		/// characters' own IDs.
		/// </summary>
		public const int CHARACTER_IDX = PuzzleConstants.TILE_ID_CHARACTER_NONE;

		/// <summary>
		/// The skill constants name the character IDs in declared order, one for each, from 001
		/// here to 027 at SKILL_JETO.
		/// </summary>
		public const int SKILL_ICE_BLOCK = PuzzleConstants.TILE_ID_CHARACTER_001;
		public const int SKILL_CHANGE_PAIR = PuzzleConstants.TILE_ID_CHARACTER_002;
		public const int SKILL_ALO = PuzzleConstants.TILE_ID_CHARACTER_003;
		public const int SKILL_MANON = PuzzleConstants.TILE_ID_CHARACTER_004;
		public const int SKILL_COPET = PuzzleConstants.TILE_ID_CHARACTER_005;
		public const int SKILL_DROP = PuzzleConstants.TILE_ID_CHARACTER_006;
		public const int SKILL_YARN = PuzzleConstants.TILE_ID_CHARACTER_007;
		public const int SKILL_SADAE = PuzzleConstants.TILE_ID_CHARACTER_008;
		public const int SKILL_JAAN = PuzzleConstants.TILE_ID_CHARACTER_009;
		public const int SKILL_KANAN = PuzzleConstants.TILE_ID_CHARACTER_010;
		public const int SKILL_KUANGBS = PuzzleConstants.TILE_ID_CHARACTER_011;
		public const int SKILL_NIKKI = PuzzleConstants.TILE_ID_CHARACTER_012;
		public const int SKILL_DARA = PuzzleConstants.TILE_ID_CHARACTER_013;
		public const int SKILL_RETZKA = PuzzleConstants.TILE_ID_CHARACTER_014;
		public const int SKILL_BIBLIA = PuzzleConstants.TILE_ID_CHARACTER_015;
		public const int SKILL_DYER = PuzzleConstants.TILE_ID_CHARACTER_016;
		public const int SKILL_DELGOA = PuzzleConstants.TILE_ID_CHARACTER_017;
		public const int SKILL_SUKO = PuzzleConstants.TILE_ID_CHARACTER_018;
		public const int SKILL_RUPO = PuzzleConstants.TILE_ID_CHARACTER_019;
		public const int SKILL_RODI = PuzzleConstants.TILE_ID_CHARACTER_020;
		public const int SKILL_RUKA = PuzzleConstants.TILE_ID_CHARACTER_021;
		public const int SKILL_ROSRY = PuzzleConstants.TILE_ID_CHARACTER_022;
		public const int SKILL_SUTAR = PuzzleConstants.TILE_ID_CHARACTER_023;
		public const int SKILL_JUANDA = PuzzleConstants.TILE_ID_CHARACTER_024;
		public const int SKILL_MARCELLO = PuzzleConstants.TILE_ID_CHARACTER_025;
		public const int SKILL_BAT = PuzzleConstants.TILE_ID_CHARACTER_026;
		/// <summary>
		/// The last character ID named here is 027, so any character ID in PuzzleConstants above it
		/// has no name in this class.
		/// </summary>
		public const int SKILL_JETO = PuzzleConstants.TILE_ID_CHARACTER_027;
	}
}
