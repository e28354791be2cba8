// Stands in for the Facebook SDK's results (Facebook.Unity): IResult, ILoginResult, IGraphResult,
// IAppRequestResult and AccessToken. No one is signed in here, so every result carries an Error.
using System.Collections.Generic;

namespace Facebook.Unity {
	public interface IResult {
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult {
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult {
	}

	public interface IAppRequestResult : IResult {
	}

	public class AccessToken {
		public string UserId { get; private set; }
	}

	internal class NotSignedInResult : ILoginResult, IGraphResult, IAppRequestResult {
		public string Error {
			get { return "Not signed in"; }
		}

		public IDictionary<string, object> ResultDictionary {
			get { return null; }
		}

		public AccessToken AccessToken {
			get { return null; }
		}
	}
}
