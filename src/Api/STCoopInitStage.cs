/*
 * Holds a matchKey and a stageInfo value, both plain strings.
 */
using Evrera.Net;

namespace Api {
	public class STCoopInitStage : Evrera.Net.IModel {
		public STCoopInitStage() {}
		public string matchKey { get; set; }
		public string stageInfo { get; set; }
	}
}
