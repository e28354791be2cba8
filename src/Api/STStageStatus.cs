namespace Api {
	/// <summary>
	/// The user's status on a stage: the best clear grade, the top three, the user's friends and
	/// the user's own ranking.
	/// </summary>
	public class STStageStatus : Evrera.Net.IModel {
		public STStageStatus() {}

		public int clearGrade { get; set; }
		public STRanking[] top3Rankings { get; set; }
		public STRanking[] friendRankings { get; set; }
		public STRanking myRanking { get; set; }
	}
}
