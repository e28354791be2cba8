/*
 * Difficulty, mode, seq, stageNum and joinMids are public fields; only usedGoods is a property.
 */
using System.Collections.Generic;
using Evrera.Net;

namespace Api {
	public class STBossCooper : IModel {
		public string difficulty;
		public int mode;
		public int seq;
		public int stageNum;
		public string joinMids;
		public List<STGoodsList> usedGoods { get; set; }
    }
}
