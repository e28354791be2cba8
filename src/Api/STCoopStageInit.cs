/*
 * Holds a matchKey and stageInfos, both plain strings.
 */
using Evrera.Net;

namespace Api {
	public class STCoopStageInit : Evrera.Net.IModel {
		public STCoopStageInit() {}
		public string matchKey { get; set; }
		public string stageInfos { get; set; }
	}
}
