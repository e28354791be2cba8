/*
 * Pairs a matchKey string with the list of STGoodsList goods used.
 */
using System.Collections.Generic;
using Evrera.Net;

namespace Api {
	public class STCoopMatchStart : Evrera.Net.IModel {
		public STCoopMatchStart() {}
		public string matchKey { get; set; }
		public List<STGoodsList> usedGoods { get; set; }
    }
}
