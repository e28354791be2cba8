/*
 * Holds a uri string and a token string, and nothing else.
 */
using Evrera.Net;

namespace Api {
	public class STPushLoginToken : Evrera.Net.IModel {
		public STPushLoginToken() {}
		public string uri { get; set; }		//amf endpoint
		public string token { get; set; }	//invitationToken
    }
}
