namespace Api {
	/// <summary>
	/// One kind of goods and how many of it, such as a reward, a cost or an owned stack.
	/// goodsType is the item code of the item table (e.g. "IT9002").
	/// </summary>
	public class STGoodsList : Evrera.Net.BaseModel {
		public STGoodsList() {}

		/** 재화 타입 */
		public string goodsType { get; set; }

		/** 수량 */
		public int amount { get; set; }
	}
}
