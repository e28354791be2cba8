namespace Api {
	/// <summary>
	/// A prize: amount of goodsType, or a character when character is not CHAR.CH1001.
	/// </summary>
	public class STPrize : Evrera.Net.BaseModel {
		public STPrize() {}

		/** 재화 타입 */
		public string goodsType { get; set; }

		/** 수량 */
		public int amount { get; set; }

		/** 캐릭터 */
		public EnumCharacter character { get; set; }
	}
}
