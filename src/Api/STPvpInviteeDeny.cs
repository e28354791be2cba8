/*
 * Pairs a matchKey string with a reason string.
 */
namespace Api {
	public class STPvpInviteeDeny : Evrera.Net.IModel {
		public STPvpInviteeDeny() {}

		public string matchKey { set; get; }
		public string reason { set; get; }
	}	
}
