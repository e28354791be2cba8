namespace Api {
	/// <summary>
	/// Request to buy amount of a product.
	/// </summary>
	public class STProductReceive : Evrera.Net.IModel {
		public STProductReceive() {}

		public string productId { get; set; }
		public int amount { get; set; }
	}
}
