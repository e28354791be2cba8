namespace Game {
	/// <summary>
	/// One row of the ranking on a stage result window; itemType says which list it is in
	/// ("BEST" or "FRIEND").
	/// </summary>
	public class RankingData {
		public string itemType;
		public Api.STGameFriend gameFriend;
	}
}
