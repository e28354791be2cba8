namespace Api {
	/// <summary>
	/// Character codes that have a meaning of their own. CH1001 stands for no character: a prize
	/// or an active character of CH1001 is an item, not a character.
	/// </summary>
	public static class CHAR {
		public const EnumCharacter CH1001 = EnumCharacter.NONE;
	}
}
