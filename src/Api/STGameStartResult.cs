namespace Api {
	/// <summary>
	/// Reply to a stage start: the game key to send back with the stage result, and what the
	/// stage starts with.
	/// </summary>
	public class STGameStartResult : Evrera.Net.IModel {
		public STGameStartResult() {}

		/** 게임 키 */
		public string gameKey { get; set; }

		/** 보물상자 열쇠 스테이지 여부 */
		public bool treasureBoxKey { get; set; }

		/** 시간 정지 초 */
		public int timeFreezeSeconds { get; set; }

		/** 캐릭터 블록 경험치 */
		public int characterBlockExp { get; set; }
	}
}
