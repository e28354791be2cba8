namespace Evrera {
	/// <summary>
	/// How a window comes in and goes out: NONE at once, POP grows from smaller to full size and
	/// back, THREAD_DROP drops from above the screen and is pulled back up.
	/// </summary>
	public enum WindowAniType {
		NONE = 0,
		POP = 1,
		THREAD_DROP = 2,
	}
}
