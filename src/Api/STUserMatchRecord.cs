namespace Api {
	/// <summary>
	/// One player's line in a match result: experience and bonus gained, blocks left, winner and
	/// draw flags, contribution rate and rank rewards.
	/// </summary>
	public class STUserMatchRecord {
		public STUserMatchRecord() {} 

		public STUserMatch userMatch { get; set; }					
	
	//RC:리그 포인트
	//RP:경쟁전 포인트
		
		/** (GE)경험치 증가량  */
		public int gainExp {get; set;}	
	
		/** (GCB)캐릭터 정밀도 보너스 */
		public int gainCharacterBonusScore {get; set;}	
		
		/** (RB) 남은 블럭 개수  */
		public int remainBlocks {get; set;}	
	
		/** (RW) 승자 여부  */
		public bool winner {get; set;}	

		/** (RD) 무승부 여부  */
		public bool draw {get; set;}	

		/** (RR) 랭킹 포인트 수치  */
		public float contributionRate {get; set;}	
		
		/** (RRW) 순위 보상 */
		public STGoodsList[] rewards {get; set;}	//(RRW)순위 보상 
	}
}
