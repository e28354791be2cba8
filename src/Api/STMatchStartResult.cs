/*
 * Holds a matchKey, a matchMode flag, the stage maps, boss stage info, arrays of used and buff
 * goods, and an int of freeze seconds.
 */
namespace Api {
	public class STMatchStartResult : Evrera.Net.IModel {
		public STMatchStartResult() {}
		public string matchKey { get; set; }
		public bool matchMode { get; set;}
		public STPlayMap[] stagesInfo { get; set; }
		public STBossStageInfo bossStageInfo { get; set; }
		public STGoodsList[] usedGoods { get; set; }
		public STGoodsList[] buffGoods { get; set; }
		public int timeFreezeSeconds { get; set; }
	}
}
