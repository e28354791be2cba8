namespace Api {
	/// <summary>
	/// A character the user owns: its level and how many of it the user holds (amount, plus
	/// addamount given on top).
	/// </summary>
	public class STUserCharacter : Evrera.Net.BaseModel {
		public STUserCharacter() {}

		/** 캐릭터 */
		public EnumCharacter character { get; set; }

		/** 레벨 */
		public int level { get; set; }

		/** 보유 수량 */
		public int amount { get; set; }

		/** 추가 수량 */
		public int addamount { get; set; }
	}
}
