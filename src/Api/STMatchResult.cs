namespace Api {
	/// <summary>
	/// Final match result; match4pPlayCount is the daily four-player play limit.
	/// </summary>
	public class STMatchResult : Evrera.Net.IModel {
		public STMatchResult() { }
		public STUserMatchRecord[] userMatchRecords {get; set;}	//플레이어 랭킹 리스트		
		public STGoodsList[] rewards {get; set;}	//(RC)순위 보상 
		public int match4pPlayCount {get; set;}	//4인 플레이가 가능한 일일 제한 횟수
		public STGoodsList[] tutorialRewards {get; set;}

	}
}
