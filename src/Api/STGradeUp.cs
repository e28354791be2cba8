/*
 * Holds a single int property named character.
 */
namespace Api {
	public class STGradeUp : Evrera.Net.IModel {
		public STGradeUp() {}

		public int character { get; set; } // 캐릭터 구분자
	}
}
