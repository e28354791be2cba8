namespace Api {
	/// <summary>
	/// The goods that raise a character to the next grade.
	/// </summary>
	public class STGradeMaterial : Evrera.Net.IModel {
		public STGradeMaterial() {}

		public STGoodsList requireGoods { get; set; }
	}
}
