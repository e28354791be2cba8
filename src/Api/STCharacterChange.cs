namespace Api {
	/// <summary>
	/// characters is one string naming the requested characters.
	/// </summary>
	public class STCharacterChange : Evrera.Net.IModel {
		public STCharacterChange() {}

		public string characters { get; set; }					// 요청 캐릭터명
		public bool match { get; set; }							// 긴급매칭 여부
	}
}
