namespace Api {
	/// <summary>
	/// A product of a shop: the goods it gives, its price and how it is paid (purchaseMethod is
	/// a Http.PURCHASE_METHODS value; IAP prices are in currency).
	/// </summary>
	public class STProduct : Evrera.Net.BaseModel {
		public STProduct() {}

		/** 상품 아이디 */
		public string productId { get; set; }

		/** 상품명 */
		public string name { get; set; }

		/** 상점 종류 */
		public int shopType { get; set; }

		/** 구매 방법 */
		public int purchaseMethod { get; set; }

		/** 가격 */
		public float price { get; set; }

		/** 할인 가격 */
		public float discountedPrice { get; set; }

		/** 할인율 (%) */
		public int discountRate { get; set; }

		public float salePriceWon { get; set; }
		public float salePriceDollar { get; set; }

		/** 통화 (IAP) */
		public string currency { get; set; }

		/** 스토어 상품 아이디 */
		public string iapProductId { get; set; }

		/** 지급 재화 */
		public string goodsType { get; set; }

		/** 지급 수량 */
		public int amount { get; set; }

		/** 보너스 포함 전체 지급 수량 */
		public int totalGoodsAmount { get; set; }

		public int bonusRate { get; set; }
		public int bonusAmount { get; set; }
		public int luckBonusRate { get; set; }
		public int luckBonusAmount { get; set; }

		/** 묶음 상품 */
		public STGoodsList[] bundleGoods { get; set; }

		/** 캐릭터 상품의 캐릭터 */
		public int character { get; set; }

		/** 사용 기간 (일) */
		public int expireDay { get; set; }
	}
}
