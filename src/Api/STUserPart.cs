namespace Api {
	/// <summary>
	/// Part the player owns, with its expiry time as a long.
	/// </summary>
	public class STUserPart : Evrera.Net.IModel {
		public STUserPart() {}

		/** 만료 시각 */
		public long endAt { get; set; }

		/** 부품 번호 */
		public int part { get; set; }
	}
}
