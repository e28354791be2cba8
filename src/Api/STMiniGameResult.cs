/*
 * Holds a stage number, a gameKey string and a coin count.
 */
using Evrera.Net;

namespace Api {
	public class STMiniGameResult : Evrera.Net.IModel {
		public STMiniGameResult() {}
		public int stageNum { get; set; }	//획득스테이지
		public string gameKey { get; set; }
		public int coin { get; set; }
    }
}
