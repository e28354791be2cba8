namespace Game
{
	public static class Define
	{
		/// <summary>
		/// The values of a stage map's blocks, as the stage preview draws them. They are the tile
		/// IDs of PuzzleConstants; ID_Number and ID_INVALID are bases of a hundred.
		/// </summary>
		public enum BlockType
		{
			ID_INVALID = -100,
			Question = PuzzleConstants.TILE_ID_HIDDEN,
			TurnPlus = PuzzleConstants.TILE_ID_HIDDEN_ONCE,
			Ninja_Normal = PuzzleConstants.TILE_ID_SHADOW,
			Locker1 = PuzzleConstants.TILE_ID_LOCKER_GREEN,
			Locker2 = PuzzleConstants.TILE_ID_LOCKER_ORANGE,
			Locker3 = PuzzleConstants.TILE_ID_LOCKER_BLUE,
			KeyWithBlock1 = PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_GREEN,
			KeyWithBlock2 = PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_ORANGE,
			KeyWithBlock3 = PuzzleConstants.TILE_ID_BLOCK_BY_LOCKER_BLUE,
			ID_Number = PuzzleConstants.TILE_ID_NUMBER_ZERO,
			RopeBlue = PuzzleConstants.TILE_ID_ROPE_BLUE,
			RopeYellow = PuzzleConstants.TILE_ID_ROPE_RED,
			RopeSilver = PuzzleConstants.TILE_ID_ROPE_GREEN,
			Generator = PuzzleConstants.TILE_ID_BLOCK,
			Border = PuzzleConstants.TILE_ID_BLOCK2,
		}
	}
}
