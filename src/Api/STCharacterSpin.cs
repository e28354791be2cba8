namespace Api {
	/// <summary>
	/// Spin request; premiumSpin selects the premium spin ticket.
	/// </summary>
	public class STCharacterSpin : Evrera.Net.IModel {
		public STCharacterSpin() {}

		public bool premiumSpin { get; set; }					// 프리미엄 스핀권 여부
	}
}
