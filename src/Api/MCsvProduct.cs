namespace Game {
	/// <summary>
	/// Row of the product table (table/product), found by product id. itemcode is the item it
	/// sells (a row of the item table) and purchaseMethod a Http.PURCHASE_METHODS value.
	/// </summary>
	public class MCsvProduct {
		public MCsvProduct() {}

		/** 상품명 ("null" 이면 표시하지 않음) */
		public string name { get; set; }

		/** 아이템 코드 */
		public string itemcode { get; set; }

		/** 아이콘 */
		public string imgCode { get; set; }

		/** 가격 */
		public string price { get; set; }

		/** 구매 방법 */
		public int purchaseMethod { get; set; }

		/** 통화 (IAP) */
		public string currency { get; set; }
	}
}
