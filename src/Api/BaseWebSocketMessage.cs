namespace Game {
	/// <summary>
	/// A message of the match room socket: its code and, on an answer, its message text.
	/// </summary>
	public class BaseWebSocketMessage : Evrera.Net.BaseModel {
		public BaseWebSocketMessage() {}

		public int code { get; set; }
		public string msg { get; set; }
	}
}
