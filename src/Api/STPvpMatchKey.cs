/*
 * Wraps a single matchKey string property in an IModel type.
 */
namespace Api {
	public class STPvpMatchKey : Evrera.Net.IModel {
		public STPvpMatchKey() {}

		public string matchKey { set; get; }
	}
}
