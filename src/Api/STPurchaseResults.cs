namespace Api {
	/// <summary>
	/// Purchase outcome. amount is a change, not a balance, so it can be negative. The costume
	/// members give the character before and after the change.
	/// </summary>
	public class STPurchaseResults : Evrera.Net.IModel {
		public STPurchaseResults() { }

		/** 재화 종류 */
		public string goodsType { get; set; }

		/** 재화 증감량 */
		public int amount { get; set; }

		/** 코스튬 구매 캐릭터 정보 */
		public STUserCharacter purchaseCharacter { get; set; }

		/** 코스튬 변경 전 */
		public STUserCharacter oldCharacter { get; set; }

		/** 코스튬 변경 후 */
		public STUserCharacter newCharacter { get; set; }

		/** 구글 productId */
		public string iapProductId { get; set; }
		
		/** 카카오 productId */
		public string productId { get; set; }

		public bool unavailable { get; set; }
	}
}
