namespace Game
{
	/// <summary>
	/// A skill that hit the player: its code, its value (the seconds it lasts), and the range and
	/// rate it was built with.
	/// </summary>
	public class SkillData
	{
		public string code;
		public float minValue;
		public float maxValue;
		public float rate;

		public SkillData( string strCode, float fMinValue, float fMaxValue, float fRate )
		{
			code = strCode;
			minValue = fMinValue;
			maxValue = fMaxValue;
			rate = fRate;
		}
	}
}
