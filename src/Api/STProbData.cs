using System.Collections.Generic;

namespace Api {
	/// <summary>
	/// Relative draw weights by key (such as a character key) for one summon type.
	/// </summary>
	public class STProbData<T> : Evrera.Net.IModel {
		public STProbData() {}

		/** 획득 대상 별 probability weight */
		public Dictionary<T, float> weightMap { get; set; }

		/** 소환 종류 */
		public CharacterSummonType characterSummonType { get; set; }
	}
}
