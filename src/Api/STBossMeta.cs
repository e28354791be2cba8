/*
 * Describes one boss with its BOSSType, name, hit points and a list of STBossSkillMeta entries.
 */
using System.Collections.Generic;

namespace Api {
	public class STBossMeta : Evrera.Net.IModel {
		public STBossMeta() {}
		public BOSSType boss { get; set; }
		public string name { get; set; }
		public int hp { get; set; }
		public List<STBossSkillMeta> skills { get; set;}
	}
}
