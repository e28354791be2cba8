/*
 * Holds the stage number, game key, checksum, remaining seconds kept as a string, a cleared flag,
 * four time-extend item flags, a used-items string, combo and cleared-pair counts, the matchKey,
 * NPC-cleared blocks and a list of used goods. Every member is a public auto-property.
 */
using System.Collections.Generic;

namespace Api {
	public class STPvpEnd : Evrera.Net.IModel {
		public STPvpEnd () {}

		public int stageNUm { get; set; }
		public string gamekey { get; set; }
		public string checksum { get; set; }
		public string remainSeconds { get; set; }
		public bool cleared { get; set; }
		public bool timeExtendItem10Used { get; set; }
		public bool timeExtendItem20Used { get; set; }
		public string usedItemsStr { get; set; }
		public int fiveComboCount { get; set; }
		public int tenComboCount { get; set; }
		public int clearedBlockPairCount { get; set; }
		public int clearedMatchExpPairCount { get; set; }
		public bool timeExtend2Item10Used { get; set; }
		public bool timeExtend2Item20Used { get; set; }
		public string matchKey { get; set; }
		public int npcClearBlocks { get; set; }
		public List<STGoodsList> usedGoods { get; set; }
	}
}
