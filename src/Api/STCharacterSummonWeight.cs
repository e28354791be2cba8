using System.Collections.Generic;

namespace Api {
	/// <summary>
	/// Relative draw weight per character key for one summon type.
	/// </summary>
	public class STCharacterSummonWeight {
		public STCharacterSummonWeight() {}

		/** 소환 획득 대상 캐릭터 별 probability weight */
		public Dictionary<string, float> weightMap { get; set; }

		/** 무료 소환권, 브론즈 소환권 등 */
		public CharacterSummonType characterSummonType { get; set; }
	}
}
