/*
 * Holds a matchKey, an int slot position and a disable flag.
 */
using Evrera.Net;

namespace Api {
	public class STPvpPlayerSlotLock : Evrera.Net.IModel {
		public STPvpPlayerSlotLock() {}

		public string matchKey { set; get; }
		public int position { set; get; }
		public bool disable { set; get; }
	}
}
