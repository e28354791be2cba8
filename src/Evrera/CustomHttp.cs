/*
 * Wraps a single BestHTTP HTTPRequest built in the constructor and forwards header, clear and send
 * calls to it. Body, keep-alive and timeout are exposed only as setters.
 */
using UnityEngine;

using BestHTTP;

namespace Evrera {
	public class CustomHttp {
		private HTTPRequest _http;

		public CustomHttp( System.Uri uri , HTTPMethods methods , bool isKeepAlive , bool localCache , OnRequestFinishedDelegate callback ) {
			_http = new HTTPRequest( uri , methods , isKeepAlive , localCache , callback );
		}

		public void clear() {
			_http.Clear( );
		}

		public void AddHeader( string key , string value ) {
			_http.AddHeader( key , value );
		}

		public byte[] RawData {
			set { _http.RawData = value; }
		}

		public bool IsKeepAlive {
			set { _http.IsKeepAlive = value; }
		}

		public System.TimeSpan Timeout {
			set { _http.Timeout = value; }
		}

		public void Send( ) {
			_http.Send( );
		}
	}

}
