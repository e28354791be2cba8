namespace Game {
	/// <summary>
	/// State of a match room as the match server sends it: its state code, the harmony of a
	/// cooperation and the players in their slots.
	/// </summary>
	public class MMatchState : Evrera.Net.BaseModel {
		public MMatchState() {}

		public int code { get; set; }
		public int harmony { get; set; }
		public MPVPPlayer[] players { get; set; }
	}
}
