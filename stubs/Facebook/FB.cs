// Stands in for the Facebook SDK's FB (Facebook.Unity): start-up succeeds, but no one is ever
// signed in, so a login, a Graph API call and an app request all answer with an error. Answers
// come on the engine's next frame.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>( T result ) where T : IResult;

	public enum HttpMethod {
		GET
	}

	public static class FB {
		public static bool IsInitialized { get; private set; }

		public static void Init( InitDelegate onInitComplete ) {
			Engine.Post( () => {
				IsInitialized = true;
				if( onInitComplete != null ) {
					onInitComplete();
				}
			} );
		}

		public static void LogInWithReadPermissions( IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback ) {
			_answer( callback );
		}

		public static void API( string query, HttpMethod method, FacebookDelegate<IGraphResult> callback ) {
			_answer( callback );
		}

		public static void AppRequest( string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null ) {
			_answer( callback );
		}

		private static void _answer<T>( FacebookDelegate<T> callback ) where T : IResult {
			if( callback == null ) {
				return;
			}
			T result = (T)(IResult)new NotSignedInResult();
			Engine.Post( () => callback( result ) );
		}
	}
}
