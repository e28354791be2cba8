/*
 * Pairs a reward goods array with an int rank range from rangeMin to rangeMax.
 */
namespace Api {
	public class STMatchRankingReward : Evrera.Net.BaseModel {
		public STMatchRankingReward() {} 
		/** 보상 */
		public STGoodsList[] rewards {get; set;}

		/** (RC)순위 보상 */
		public int rangeMin {get; set;}	
		public int rangeMax {get; set;}	
	}
}
