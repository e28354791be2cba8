/*
 * Bundles a stage number, its STPlayMap list, boss metadata, a time limit with three-star and
 * two-star limits, and a cooperation flag. The code sets no ordering between the three limits.
 */
using System.Collections.Generic;

namespace Api {
	public class STBossStageInfo : Evrera.Net.IModel {
		public STBossStageInfo() {}
		public int stageNum { get; set; }
		public List<STPlayMap> stageInfos { get; set; }
		public List<STBossMeta> bossMetas { get; set; } 
		public int timeLimit { get; set; }
		public int threeStarTimeLimit { get; set; }
		public int twoStarTimeLimit { get; set; }
		public bool cooperation { get; set; }
	}
}
