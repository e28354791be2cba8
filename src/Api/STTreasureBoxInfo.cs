namespace Api {
	/// <summary>
	/// How many keys each treasure box asks for.
	/// </summary>
	public class STTreasureBoxInfo : Evrera.Net.IModel {
		public STTreasureBoxInfo() {}

		public int oneRequiredKeys { get; set; }
		public int twoRequiredKeys { get; set; }
		public int threeRequiredKeys { get; set; }
	}
}
