namespace Game {
	/// <summary>
	/// Match server's message that the state of a room changed.
	/// </summary>
	public class MRoomRenew : BaseWebSocketMessage {
		public MRoomRenew() {}

		public MRoomRenewParam param { get; set; }
	}

	public class MRoomRenewParam : Evrera.Net.BaseModel {
		public MRoomRenewParam() {}

		public MMatchState matchState { get; set; }
	}
}
