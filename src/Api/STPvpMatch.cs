/*
 * Exposes difficulty, mode and seq as public fields rather than properties.
 */
using Evrera.Net;

namespace Api {
	public class STPvpMatch : IModel {
		public string difficulty;
		public int mode;
		public int seq;
    }
}
