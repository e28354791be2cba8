namespace Game
{
	/// <summary>
	/// Index into LocalCache's doneLists for guides that are shown once.
	/// </summary>
	public enum SCRIPT_ID
	{
		TUTORIAL_FB = 0,
	}
}
