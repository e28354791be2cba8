namespace Api {
	/// <summary>
	/// A character part as the parts shop shows it.
	/// </summary>
	public class STClientParts : Evrera.Net.IModel {
		public STClientParts() {}

		/** 파츠 이름 */
		public string name { get; set; }
	}
}
