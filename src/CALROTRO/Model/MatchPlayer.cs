namespace CALROTRO.Model
{
	/// <summary>
	/// One player of a match as a match state change reports it: the blocks the player removed
	/// and, at the end, whether the player won.
	/// </summary>
	public class MatchPlayer
	{
		public string mid;
		public int removedBlocks;
		public bool winner;
	}
}
