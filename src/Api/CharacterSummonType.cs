/// <summary>
/// Kind of character summon (draw): the normal one or the premium one.
/// </summary>
public enum CharacterSummonType {
	NONE = 0,
	NORMAL = 1,
	PREMIUM = 2,
}
