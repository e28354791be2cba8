// Stands in for BestHTTP's HTTPResponse: the status and body of a reply.
using System.Text;

namespace BestHTTP {
	public class HTTPResponse {
		public int StatusCode { get; internal set; }
		public string Message { get; internal set; }
		public byte[] Data { get; internal set; }
		public bool IsStreamingFinished { get; internal set; }

		public bool IsSuccess {
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		public string DataAsText {
			get {
				if( Data == null ) {
					return string.Empty;
				}
				return Encoding.UTF8.GetString( Data );
			}
		}
	}
}
