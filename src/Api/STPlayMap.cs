namespace Api {
	/// <summary>
	/// How a stage plays: its board (blocks, rows of block codes, and the number of pairs),
	/// its limits, and the special blocks and kinds of stage it has. convertBlocks is filled by
	/// the client from blocks and pairs.
	/// </summary>
	public class STPlayMap : Evrera.Net.IModel {
		public STPlayMap() {}

		/** 스테이지 번호 */
		public int stageNum { get; set; }

		/** 월드 번호 */
		public int worldNum { get; set; }

		/** 블록 배치 */
		public int[][] blocks { get; set; }

		/** 클라이언트에서 변환한 블록 배치 */
		public int[][] convertBlocks { get; set; }

		/** 짝 수 */
		public int pairs { get; set; }

		/** 쉬운 모드 짝 수 */
		public int easyPairs { get; set; }

		/** 제한 시간 (초) */
		public int timeLimit { get; set; }
		public int twoStarTimeLimit { get; set; }
		public int threeStarTimeLimit { get; set; }

		/** 제한 턴 */
		public int turnLimit { get; set; }

		/** 매치에서 지울 수 있는 블록 수 */
		public int matchRemovableBlocks { get; set; }

		public int ropeBlocks { get; set; }
		public int ghostBlocks { get; set; }
		public int keyBlocks { get; set; }
		public int questionBlocks { get; set; }
		public int numberBlocks { get; set; }
		public int blinkingBlocks { get; set; }
		public bool bushed { get; set; }
		public bool prison { get; set; }

		public bool matchStage { get; set; }
		public bool unlimitStage { get; set; }
		public bool miniGame { get; set; }
		public bool cooperation { get; set; }
		public bool beginner { get; set; }
	}
}
