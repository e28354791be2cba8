// Stands in for the platform SDK's PPEventHandler (SelleDor.Unity): the success and failure
// handlers that one SDK call answers.
using System;

namespace SelleDor.Unity {
	public class PPEventHandler {
		private Action<string> _onSuccess;
		private Action<string> _onFail;

		public PPEventHandler( Action<string> onSuccess, Action<string> onFail ) {
			_onSuccess = onSuccess;
			_onFail = onFail;
		}

		public void Success( string msg ) {
			if( _onSuccess != null ) {
				_onSuccess( msg );
			}
		}

		public void Fail( string msg ) {
			if( _onFail != null ) {
				_onFail( msg );
			}
		}
	}
}
