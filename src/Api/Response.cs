/*
 * Holds the fields of a server reply, with its payload in result.
 */
namespace Api {
	using ProtoBuf;

	public class Response : Evrera.Net.BaseModel {
		public int code;
		
		public string errorAction;

		public string msg;

		public Result result;

		public string api;

		public long lastUpdateDtm;
	}
}
