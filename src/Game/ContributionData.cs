namespace Game
{
	/// <summary>
	/// One player's share of a co-op board: who, and how many blocks each side removed (or, in
	/// the result window, each side's percentage).
	/// </summary>
	public class ContributionData
	{
		public string displayName;
		public string profilePath;
		public string mid;
		public int totalBlock;
		public int myRemovedBlock;
		public int otherRemovedBlock;
	}
}
