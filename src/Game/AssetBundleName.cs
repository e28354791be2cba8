namespace Game
{
	/// <summary>
	/// Names of the asset bundles that asset paths start with.
	/// </summary>
	public static class AssetBundleName
	{
		public const string windows = "common";
	}
}
