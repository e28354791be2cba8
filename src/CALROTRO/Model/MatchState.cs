using System.Collections.Generic;

namespace CALROTRO.Model
{
	/// <summary>
	/// State of a match as a match state change reports it: its state code, the blocks left on
	/// the board and the players.
	/// </summary>
	public class MatchState
	{
		public MatchStateCode code;
		public int remainBlocks;
		public List<MatchPlayer> players;
	}
}
