/*
 * Holds long beginDtm and endDtm values and a list of STGoodsList rewards.
 */
using System.Collections.Generic;


namespace Api {
	public class STAssetProduceInfo : Evrera.Net.IModel {
		public STAssetProduceInfo() {}

		public long beginDtm { get; set; }
		public long endDtm { get; set; }
		public List<STGoodsList> rewards { get; set; }
	}
}
