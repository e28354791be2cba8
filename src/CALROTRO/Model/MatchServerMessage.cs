using System.Collections.Generic;

namespace CALROTRO.Model
{
	/// <summary>
	/// A message of the match server. A notification names the handler in method and carries
	/// param; a reply carries only its code.
	/// </summary>
	public class MatchServerMessage
	{
		public bool isNotification;
		public string method;
		public int code;
		public MatchServerMessageParam param;
	}

	/// <summary>
	/// What a notification carries: from names the sender (the leaver of onLeave), message is a
	/// broadcast's JSON text, matchState and the counts come with onMatchStateChange.
	/// </summary>
	public class MatchServerMessageParam
	{
		public string from;
		public string message;
		public MatchState matchState;
		public int remainUsers;
		public List<int> removedBlocks;
	}
}
