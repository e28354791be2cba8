namespace Api {
	/// <summary>
	/// Row of the character table (table/character), found by character code such as
	/// "CHARACTER_1". type is an MCharacter.eCHARTYPE name such as "RED".
	/// </summary>
	public class STCsvCharacter : Evrera.Net.IModel {
		public STCsvCharacter() {}

		public string code { get; set; }
		public string type { get; set; }
	}
}
