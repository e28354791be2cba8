/*
 * Holds a stage number, mode, seq, a list of used goods and joinMids as a single string.
 */
using System.Collections.Generic;
using Evrera.Net;

namespace Api {
	public class STCoopMaking : Evrera.Net.IModel {
		public STCoopMaking() {}
		public int stageNum { get; set; }
		public int mode { get; set; }
		public int seq { get; set; }
		public List<STGoodsList> usedGoods { get; set; }
		public string joinMids { get; set; }
	}
}
