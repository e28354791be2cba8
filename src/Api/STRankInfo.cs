namespace Game {
	/// <summary>
	/// Ranking shown on a stage result window: the best record and the friends' rows.
	/// </summary>
	public class STRankInfo {
		public STRankInfo() {}

		public RankingData best;
		public RankingData[] friend;
	}
}
