namespace Api {
	/// <summary>
	/// A product on special sale. unavailable is set once the user can buy it no more, and
	/// oneFirstLimit marks a sale limited to one purchase.
	/// </summary>
	public class STSpecialSale : Evrera.Net.BaseModel {
		public STSpecialSale() {}

		public STProduct product { get; set; }
		public bool unavailable { get; set; }
		public bool oneFirstLimit { get; set; }
	}
}
