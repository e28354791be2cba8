/// <summary>
/// Whether taps reach the game's buttons and boards. Screens that play a show turn it off and back
/// on when the show ends.
/// </summary>
public static class TouchConfig {
	public static bool enable = true;
}
