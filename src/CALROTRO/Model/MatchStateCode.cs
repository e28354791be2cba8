namespace CALROTRO.Model
{
	/// <summary>
	/// State of a match on the match server, in the order a match goes through them, so a later
	/// state compares greater. CLOSED (11) is the room's end.
	/// </summary>
	public enum MatchStateCode
	{
		READY0 = 3,
		READY1 = 4,
		COUNTDOWN = 5,
		PLAYING = 6,
		END = 7,
		RESULT_ALL_READY = 8,
		WAITING_REMATCH = 9,
		REMATCH = 10,
		CLOSED = 11,
	}
}
