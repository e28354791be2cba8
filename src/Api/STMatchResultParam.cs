using UnityEngine;

namespace Api {
	/// <summary>
	/// Character grade and level, their next values, and experience figures.
	/// </summary>
	public class STMatchResultParam {
		public STMatchResultParam() { }

		/** 캐릭터 등급 */
		public int grade { get; set; }
		/** 캐릭터 레벨 */
		public int level { get; set; }
		/** 증가된 경험치 */
		public int relativeExp { get; set; }
		/** 레벨 경험치 */
		public int levelExp { get; set; }
		/** 다음 레벨 */
		public int nextLevel { get; set; }
		/** 다음 등급 */
		public int nextGrade { get; set; }
	}
}
