// The game's server API client.
//
// Wire format (the server stand-in answers in the same form):
//   request  GET or POST, as the caller names it, to <GameConfig.serverUrl>/<route>,
//            e.g. POST http://127.0.0.1:8090/game/save.
//            Content-Type: application/json; X-Device-Id: the device's id (SystemInfo.deviceUniqueIdentifier),
//            which the server keeps its user by. The body is one JSON object: the values set on the Http by
//            key (http["postId"] = …) and the public fields and properties of every model given to
//            addParam, a later key overwriting an earlier one; enums by name. "{}" when there are none.
//            A GET carries its body the same way.
//   reply    HTTP 200 with one JSON object, read into Api.Response:
//            { "code": 200, "msg": "SUCCESS", "api": "<route>", "lastUpdateDtm": <ms since 1970>, "result": { ... } }
//            code 200 is success; any other code is an error code of ErrorType.
//   An answer that is not HTTP 2xx, or no answer at all, is a failure (code ErrorType.HTTP_ERROR).
using System;
using System.Collections.Generic;
using System.Text;

using BestHTTP;

namespace Evrera.Net {
	/// <summary>
	/// One request to the game's server: the params set by key or given by addParam go out on send,
	/// and the reply comes back on the frame loop. A success (code 200) goes to the callback. An error
	/// code, an unreadable reply or a failed request goes to errorCallback when one was given;
	/// otherwise an error dialog tells the user and the callback is not called.
	/// </summary>
	public class Http : BaseModel {
		public delegate void __CallBack( Api.Response res );

		public enum HTTP_STATUS {
			OK = 200,
		}

		/// <summary>
		/// How a product is paid for, as the server and the product tables number it.
		/// </summary>
		public enum PURCHASE_METHODS {
			NONE = 0,
			IAP = 1,
			DIAMOND = 2,
			COIN = 3,
			STAR = 4,
		}

		private const float TIMEOUT = 20f;

		/// <summary>
		/// The header that names the device: the server keeps one user per device.
		/// </summary>
		public const string DEVICE_HEADER = "X-Device-Id";

		private string _route;
		private __CallBack _callback;
		private __CallBack _errorCallback;

		public void addParam( IModel model ) {
			if ( null == model ) {
				return;
			}

			Dictionary<string , object> fields = Json.fields( model );
			if ( null == fields ) {
				return;
			}

			foreach ( KeyValuePair<string , object> field in fields ) {
				this[ field.Key ] = field.Value;
			}
		}

		public void send( string route , string method , __CallBack callback , __CallBack errorCallback = null ) {
			_send( route , method , callback , errorCallback , true , false );
		}

		/// <summary>
		/// Sends with the connection's keep-alive and cache flags given, as CustomHttp takes them.
		/// </summary>
		public void send( string route , string method , __CallBack callback , bool isKeepAlive , bool localCache ) {
			_send( route , method , callback , null , isKeepAlive , localCache );
		}

		private void _send( string route , string method , __CallBack callback , __CallBack errorCallback , bool isKeepAlive , bool localCache ) {
			_route = route;
			_callback = callback;
			_errorCallback = errorCallback;

			HTTPMethods methods = HTTPMethods.Get;
			if ( null != method && "post" == method.ToLower( ) ) {
				methods = HTTPMethods.Post;
			}

			string url = Game.GameConfig.serverUrl.TrimEnd( '/' ) + "/" + route.TrimStart( '/' );
			string body = Json.encode( values );

			CustomHttp http = new CustomHttp( new Uri( url ) , methods , isKeepAlive , localCache , _onRequestFinished );
			http.AddHeader( "Content-Type" , "application/json" );
			http.AddHeader( DEVICE_HEADER , UnityEngine.SystemInfo.deviceUniqueIdentifier );
			http.RawData = Encoding.UTF8.GetBytes( body );
			http.Timeout = TimeSpan.FromSeconds( TIMEOUT );
			http.Send( );
		}

		private void _onRequestFinished( HTTPRequest request , HTTPResponse response ) {
			if ( null == response || !response.IsSuccess ) {
				Api.Response failed = new Api.Response( );
				failed.code = ( int )ErrorType.HTTP_ERROR;
				failed.msg = null == response ? request.State.ToString( ) : response.StatusCode + " " + response.Message;
				failed.api = _route;

				MonoConsole.warnning( "http failed" , _route , failed.msg );

				if ( null != _errorCallback ) {
					_errorCallback( failed );
					return;
				}

				WindowsManager.instance.ShowMsgDialog( Languages.instance.find( "WIFI_ERROR" ) );
				return;
			}

			string text = response.DataAsText;
			Api.Response res = null;
			try {
				res = Json.decode<Api.Response>( text );
			}
			catch ( Exception e ) {
				MonoConsole.error( "http reply unreadable" , _route , e.Message );
			}

			if ( null == res ) {
				if ( null != _errorCallback ) {
					res = new Api.Response( );
					res.code = ( int )ErrorType.HTTP_ERROR;
					res.msg = text;
					res.api = _route;
					_errorCallback( res );
					return;
				}

				WindowsManager.instance.unknownError( );
				return;
			}

			if ( ( int )HTTP_STATUS.OK == res.code ) {
				Game.Player.instance.onLoadServiceInfo( res );
				Game.UserStatusUI.update( res );
				if ( null != _callback ) {
					_callback( res );
				}
				return;
			}

			MonoConsole.warnning( "http error" , _route , res.code , res.msg );

			if ( null != _errorCallback ) {
				_errorCallback( res );
				return;
			}

			_showError( res );
		}

		/// <summary>
		/// The dialog shows the message that the error table keeps for the code, else the server's.
		/// </summary>
		private void _showError( Api.Response res ) {
			string sCode = res.code.ToString( );
			string msg = res.msg;

			if ( false == ErrorHandler.Notify( sCode ) ) {
				msg = ErrorHandler.find( sCode ).msg;
			}

			if ( string.IsNullOrEmpty( msg ) ) {
				WindowsManager.instance.unknownError( );
				return;
			}

			WindowsManager.instance.ShowMsgDialog( msg );
		}
	}
}
