namespace Game {
	/// <summary>
	/// Names of the build phases (GameConfig.phase) that debug-only options check for.
	/// </summary>
	public static class Phase {
		/// <summary>
		/// The development build.
		/// </summary>
		public const PhaseType DEBUG = PhaseType.DEV;
	}
}
