namespace Api {
	/// <summary>
	/// Skill table row. Every value, grade_value included, arrives as a string and must be parsed
	/// before use; unit_type selects multiply or add.
	/// </summary>
	public class STSkillData : Evrera.Net.IModel {
		public STSkillData() {}
			
		/** 필요 특성 종류 */
		public string code { get; set; }	//06
		
		/** 카테고리 */
		public string category { get; set; }	//(기본/매치/NPC/Boss)

		/** 특성 타입 */
		public string catecode { get; set; }	//조합번호

		/** 키명 없음 */
		public string key { get; set; }	//특성에 사용되는 구조체 스킬


		/** 특성 이름 */
		public string skill_name { get; set; }	//특성 이름 : 획득량+

		/** 특성명 */
		public string desc { get; set; }	//특성 설명
		
		/** 특성 설명-추후 코드 제외 */
		public string type { get; set; }	//변동값 타입. (Final Value로 곱하지 옵션. Int)

		/** 특성 능력 */
		public string grade_value { get; set; }	//변동값.

		/** 특성 능력 */
		public string unit_type { get; set; }	//Real or Final.현재값 x or 현재값 + .
	}
}
