namespace Api {
	/// <summary>
	/// Rally rankings with reward tiers; remainSeconds counts down to reset.
	/// </summary>
	public class STRallyInfo : Evrera.Net.BaseModel {
		public STRallyInfo() {} 
		/** 컨퍼런스(라운드) 별 서버별 랭킹 */
		public STRanking[] rankings {get; set;}

		/** (RP)순위 보상 */
		public STMatchRankingReward[] rankingRewards {get; set;}	//우선순위

		/** 리셋 타임 */
		public long remainSeconds {get; set;}
	}
}
