namespace Game
{
	/// <summary>
	/// Kinds of play as the puzzle compares them with SharedIngameData.gameType: PUZZLE is a single
	/// player's stage.
	/// </summary>
	public static class GAME_TYPE
	{
		public const COOPCHECK PUZZLE = COOPCHECK.SINGLE;
	}
}
