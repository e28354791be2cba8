namespace Api {
	/// <summary>
	/// Skill with a base factor and a per-level adjustment factor.
	/// </summary>
	public class STSkillInfo : Evrera.Net.IModel {
		public STSkillInfo() {}
		/** 특성 종류 */
		public string skill { get; set; }

		/** 특성 초기값*/
		public float baseFactor { get; set; }

		/** 특성 레벨 보정값. */
		public float levelFactor { get; set; }
	}
}
