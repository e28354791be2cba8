/*
 * Wraps a single matchKey string property in an IModel type.
 */
namespace Api {
	public class STPvpStart : Evrera.Net.IModel {
		public STPvpStart() {}

		public string matchKey { set; get; }
	}
}
