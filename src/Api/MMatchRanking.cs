namespace Api {
	/// <summary>
	/// A match player's ranking; mine flags the local player.
	/// </summary>
	public class MMatchRanking : Evrera.Net.BaseModel {
		public MMatchRanking() {}

		public int ranking { get; set; }
		public int score { get; set; }
		public bool mine { get; set; }
		public STGameFriend gameFriend { get; set; }
		public Game.MUserCharacter character { get; set; }
	}
}
