/*
 * Extends BaseModel with a reward goods array, a win count and a rewarded flag.
 */
namespace Api {
	public class STLeagueWinReward : Evrera.Net.BaseModel {
		public STLeagueWinReward() {} 

		/** 보상 */
		public STGoodsList[] rewards {get; set;}

		/** 보상 */
		public int winCount {get; set;}	

		/** 보상수령여부 */
		public bool rewarded {get; set;}	
	}
}
