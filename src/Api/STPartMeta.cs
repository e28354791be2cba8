namespace Api {
	/// <summary>
	/// Part shop entry: price is a float, expireDay counts days, and sales run from startMillis to
	/// endMillis.
	/// </summary>
	public class STPartMeta : Evrera.Net.IModel {
		public STPartMeta() {}

		/** 기본 부품 여부 */
		public bool basic { get; set; }	

		/** 부품 번호 */
		public int type { get; set; }	
		
		public long startMillis { get; set; }	

		public long endMillis { get; set; }	

		/** 재화 번호 */
		public int purchaseMethod { get; set; }	

		/** 가격  */
		public float price { get; set; }	

		/** 만기일. 단위 : day */
		public int expireDay { get; set; }					// 부품 만기일
	}
}
