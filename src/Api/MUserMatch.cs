namespace Api {
	/// <summary>
	/// A match player's record, as decrypted from the player's encryptedInfo. A player without
	/// matchRanking is the local player's own stand-in.
	/// </summary>
	public class MUserMatch : Evrera.Net.BaseModel {
		public MUserMatch() {}

		public MMatchRanking matchRanking { get; set; }
		public int win { get; set; }
		public int lose { get; set; }
		public bool npc { get; set; }
	}
}
