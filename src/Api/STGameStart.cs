/*
 * Holds a stage number, a clientRandom string and the list of goods used.
 */
using System.Collections.Generic;

namespace Api {
	public class STGameStart : Evrera.Net.IModel {
		public STGameStart() {}
		public int stageNum { get; set; }
		public string clientRandom { get; set; }
		public List<STGoodsList> usedGoods { get; set; }
	}	
}
