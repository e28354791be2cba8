using System.Collections.Generic;

namespace Api {
	/// <summary>
	/// Request saving the result of a stage (game/save). matchTypeCode is 0 for a story stage,
	/// 3 for a cooperation and 8 for a stage match; a cooperation sends its game key as matchKey.
	/// </summary>
	public class STReqGameResult : Evrera.Net.IModel {
		public STReqGameResult() {}

		public int stageNum { get; set; }
		public string gamekey { get; set; }
		public string matchKey { get; set; }
		public int matchTypeCode { get; set; }
		public string checksum { get; set; }

		/** 남은 초 */
		public string remainSeconds { get; set; }

		/** 남은 턴 */
		public int remainTurn { get; set; }

		public bool cleared { get; set; }
		public bool aborted { get; set; }

		public bool timeExtendItem10Used { get; set; }
		public bool timeExtendItem20Used { get; set; }
		public bool timeExtend2Item10Used { get; set; }
		public bool timeExtend2Item20Used { get; set; }
		public bool boosterItemUsed { get; set; }
		public string usedItemsStr { get; set; }
		public List<STGoodsList> usedGoods { get; set; }

		public int fiveComboCount { get; set; }
		public int tenComboCount { get; set; }
		public int clearedBlockPairCount { get; set; }
		public int clearedMatchExpPairCount { get; set; }
		public int characterBlockCount { get; set; }
		public int goldBlockCount { get; set; }
		public int npcClearBlocks { get; set; }
		public bool treasureBoxKey { get; set; }
	}
}
