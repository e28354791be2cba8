namespace Game {
	/// <summary>
	/// Match server's answer to joining a room: the room's state and its match.
	/// </summary>
	public class MRoomJoin : BaseWebSocketMessage {
		public MRoomJoin() {}

		public MRoomJoinResult result { get; set; }
	}

	public class MRoomJoinResult : Evrera.Net.BaseModel {
		public MRoomJoinResult() {}

		public MMatchState matchState { get; set; }
		public Api.STMatch match { get; set; }
	}
}
