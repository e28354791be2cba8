namespace Game {
	/// <summary>
	/// One player of a match room. encryptedInfo holds the player's MUserMatch, encrypted with
	/// the room's key. An npc player stands in for a user and plays by its npc values.
	/// </summary>
	public class MPVPPlayer : Evrera.Net.BaseModel {
		public MPVPPlayer() {}

		public string mid { get; set; }

		/** 슬롯 위치 (두 자리씩 한 팀) */
		public int position { get; set; }

		public string encryptedInfo { get; set; }

		public bool npc { get; set; }
		public int npcTotalClearBlocks { get; set; }
		public int npcPlayTime { get; set; }
		public float[] npcSpeedFactor { get; set; }
	}
}
