namespace Game
{
	/// <summary>
	/// Name, picture and id of a player in a match room, kept for the result windows.
	/// </summary>
	public class PlayerProfile
	{
		public string mid;
		public string displayName;
		public string ProfileURL;
	}
}
