/*
 * Declares two IModel types: one holds only a user count, the other a gamekey and a list of used
 * goods.
 */
using System.Collections.Generic;
namespace Api {
	public class STReqCooperationDestroy : Evrera.Net.IModel {
		public STReqCooperationDestroy() { }
		public int numUser { get; set; }
	}
	public class STReqCompetitionEnd : Evrera.Net.IModel {
		public STReqCompetitionEnd() {}
		public string gamekey { get; set; }
		public List<STGoodsList> usedGoods { get; set; }
	}
}
