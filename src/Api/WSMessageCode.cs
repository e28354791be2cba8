namespace Game {
	/// <summary>
	/// Codes of the match room socket's messages (the code of a room's state message).
	/// </summary>
	public enum WSMessageCode {
		MESSAGE_CODE_PLAYER_CHANGE = 2,
		MESSAGE_CODE_COUNTDOWN_START = 3,
		MESSAGE_CODE_ROOM_CLOSE = 11,
	}

	/// <summary>
	/// Error codes of the match room socket, answered when a join fails.
	/// </summary>
	public enum WebsocketErrorCodeManager {
		ROOM_IS_NOT_AVAILABLE_MATCHING_ERR = 10006,
		ROOM_IS_FULL_MATCHING_ERR = 10007,
	}
}
