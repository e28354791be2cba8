namespace Evrera {
	/// <summary>
	/// What a button does while pressed. SCALE, the first and so the default, shrinks it a little.
	/// </summary>
	public enum BUTTON_EFFECT {
		SCALE = 0,
		NONE = 1,
	}
}
