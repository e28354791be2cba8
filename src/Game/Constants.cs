namespace Game
{
	/// <summary>
	/// Tile face IDs that the board checks when a pair is removed; the values are PuzzleConstants'
	/// tile IDs.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Base of the number family: number n is P_NUM1 + n.
		/// </summary>
		public const int P_NUM1 = PuzzleConstants.TILE_ID_NUMBER_ZERO;

		public const int P_WALL_FREEZE = PuzzleConstants.TILE_ID_PVPSKILL_FROZEN;
		public const int P_WALL_BLIND = PuzzleConstants.TILE_ID_PVPSKILL_BLIND;
		public const int P_WALL_GOLDENKEY = PuzzleConstants.TILE_ID_GOLDEN_KEY;

		/// <summary>
		/// Character faces lie strictly between these two.
		/// </summary>
		public const int P_WALL_CHAR_ANIMAL = PuzzleConstants.TILE_ID_CHARACTER_NONE;
		public const int P_WALL_CHAR_ANIMAL_MAX = PuzzleConstants.TILE_ID_CHARACTER_MAX;

		public const int P_WALL_CHAIN_GREEN = PuzzleConstants.TILE_ID_ROPE_GREEN;
		public const int P_WALL_CHAIN_ORANGE = PuzzleConstants.TILE_ID_ROPE_RED;
		public const int P_WALL_CHAIN_PINK = PuzzleConstants.TILE_ID_ROPE_BLUE;

		/// <summary>
		/// Lockers: removing one also removes the tiles it blocks, whose face is 100 higher.
		/// </summary>
		public const int P_PLAY_SPCECIAL7 = PuzzleConstants.TILE_ID_LOCKER_GREEN;
		public const int P_PLAY_SPCECIAL8 = PuzzleConstants.TILE_ID_LOCKER_ORANGE;
		public const int P_PLAY_SPCECIAL9 = PuzzleConstants.TILE_ID_LOCKER_BLUE;
	}
}
