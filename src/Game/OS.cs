namespace Game
{
	/// <summary>
	/// The platform names as the permission window compares them with GameConfig.os.
	/// </summary>
	public static class OS
	{
		public const OSType Android = OSType.ANDROID;
	}
}
