namespace Game
{
	/// <summary>
	/// The world list of the 3D world map: the lobby's shortcut panel (one row per world with its
	/// stars, locked past the active world), opened and closed by its toggle; a tap on a world is
	/// passed to onItemMouseEvent.
	/// </summary>
	public class WorldShortcut : MainLobbyShortcut
	{
	}
}
