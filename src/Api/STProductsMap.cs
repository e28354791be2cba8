namespace Api {
	/// <summary>
	/// The shop's products by category. A category that the reply left out stays null.
	/// </summary>
	public class STProductsMap : Evrera.Net.IModel {
		public STProductsMap() {}

		/** 아이템 */
		public STProduct[] HINT { get; set; }
		public STProduct[] HAMMER { get; set; }
		public STProduct[] SHUFFLE { get; set; }
		public STProduct[] BOMB { get; set; }
		public STProduct[] TIME_EXTENDER { get; set; }
		public STProduct[] EASY_MODE { get; set; }
		public STProduct[] EASY_COMBO { get; set; }
		public STProduct[] SP { get; set; }
		public STProduct[] BOOSTER { get; set; }
		public STProduct[] HYPNOSIS_ITEM { get; set; }
		public STProduct[] FROZEN_MAGIC_ITEM { get; set; }
		public STProduct[] PURIFICATION_ITEM { get; set; }

		/** 상점 */
		public STProduct[] COIN { get; set; }
		public STProduct[] DIAMOND { get; set; }
		public STProduct[] HEART { get; set; }
		public STProduct[] SUIT { get; set; }
		public STProduct[] GIFT { get; set; }
	}
}
