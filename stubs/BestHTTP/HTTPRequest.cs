// Stands in for BestHTTP's HTTPRequest: the request goes out through .NET's HttpClient on a
// background task, and its callbacks (finished, progress, streamed fragments) run on the engine's
// frame loop through UnityEngine.Engine.Post; the next frame waits for the reply (Engine.Track).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP {
	public class HTTPRequest {
		private static readonly HttpClient _client = new HttpClient( new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds( 20 ) } ) {
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};

		private List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
		private CancellationTokenSource _abort;

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; set; }
		public bool IsKeepAlive { get; set; }
		/// <summary>
		/// DisableCache is kept but never read, because this stub has no cache, whereas BestHTTP
		/// skips its response cache for a request that sets it.
		/// </summary>
		public bool DisableCache { get; set; }
		public byte[] RawData { get; set; }
		public TimeSpan Timeout { get; set; }
		public bool UseStreaming { get; set; }
		public int StreamFragmentSize { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public OnDownloadProgressDelegate OnProgress;
		public OnStreamingDelegate OnStreaming;

		public HTTPRequestStates State { get; private set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequest( Uri uri ) : this( uri, HTTPMethods.Get, true, false, null ) {
		}

		public HTTPRequest( Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback ) {
			Uri = uri;
			MethodType = methodType;
			IsKeepAlive = isKeepAlive;
			DisableCache = disableCache;
			Callback = callback;
			Timeout = TimeSpan.FromSeconds( 60 );
			StreamFragmentSize = 4 * 1024;
			State = HTTPRequestStates.Initial;
		}

		public void AddHeader( string name, string value ) {
			_headers.Add( new KeyValuePair<string, string>( name, value ) );
		}

		public void Clear() {
			_headers.Clear();
			RawData = null;
		}

		/// <summary>
		/// The request goes straight to the shared HttpClient. BestHTTP instead hands it to
		/// HTTPManager, which may hold it in the Queued state while the server's connections are
		/// busy; this stub never sets Queued.
		/// </summary>
		public void Send() {
			State = HTTPRequestStates.Processing;
			Response = null;
			Exception = null;
			_abort = new CancellationTokenSource();
			HttpRequestMessage message = _makeMessage();
			CancellationToken abort = _abort.Token;
			Engine.Track( Task.Run( () => _run( message, abort ) ) );
		}

		public void Abort() {
			if( State >= HTTPRequestStates.Finished || _abort == null ) {
				return;
			}
			_abort.Cancel();
			State = HTTPRequestStates.Aborted;
			Engine.Post( _finish );
		}

		private HttpRequestMessage _makeMessage() {
			HttpRequestMessage message = new HttpRequestMessage( new HttpMethod( MethodType.ToString().ToUpperInvariant() ), Uri );
			if( RawData != null ) {
				message.Content = new ByteArrayContent( RawData );
			}
			foreach( KeyValuePair<string, string> header in _headers ) {
				if( !message.Headers.TryAddWithoutValidation( header.Key, header.Value ) && message.Content != null ) {
					message.Content.Headers.Remove( header.Key );
					message.Content.Headers.TryAddWithoutValidation( header.Key, header.Value );
				}
			}
			if( !IsKeepAlive ) {
				message.Headers.ConnectionClose = true;
			}
			return message;
		}

		private async Task _run( HttpRequestMessage message, CancellationToken abort ) {
			CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource( abort );
			if( !UseStreaming ) {
				timeout.CancelAfter( Timeout );
			}
			HTTPRequestStates state = HTTPRequestStates.Finished;
			Exception exception = null;
			HTTPResponse response = new HTTPResponse();
			int downloaded = 0;
			int length = -1;
			try {
				using( HttpResponseMessage reply = await _client.SendAsync( message, HttpCompletionOption.ResponseHeadersRead, timeout.Token ) ) {
					response.StatusCode = (int)reply.StatusCode;
					response.Message = reply.ReasonPhrase;
					if( reply.Content.Headers.ContentLength.HasValue ) {
						length = (int)reply.Content.Headers.ContentLength.Value;
					}
					if( UseStreaming && response.IsSuccess ) {
						downloaded = await _stream( reply, response, length, timeout.Token );
					}
					else {
						response.Data = await reply.Content.ReadAsByteArrayAsync( timeout.Token );
						downloaded = response.Data.Length;
					}
				}
			}
			catch( OperationCanceledException e ) {
				if( abort.IsCancellationRequested ) {
					return;
				}
				state = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut;
				exception = e;
			}
			catch( Exception e ) {
				state = HTTPRequestStates.Error;
				exception = e;
			}
			finally {
				timeout.Dispose();
				message.Dispose();
			}

			Engine.Post( () => {
				if( State == HTTPRequestStates.Aborted ) {
					return;
				}
				if( state == HTTPRequestStates.Finished ) {
					Response = response;
					if( UseStreaming ) {
						response.IsStreamingFinished = true;
						if( OnProgress != null ) {
							OnProgress( this, downloaded, length );
						}
					}
				}
				Exception = exception;
				State = state;
				_finish();
			} );
		}

		// The body is handed on in fragments of StreamFragmentSize bytes, each on a frame of the engine.
		private async Task<int> _stream( HttpResponseMessage reply, HTTPResponse response, int length, CancellationToken token ) {
			int downloaded = 0;
			using( Stream body = await reply.Content.ReadAsStreamAsync( token ) ) {
				byte[] fragment = new byte[StreamFragmentSize];
				int filled = 0;
				while( true ) {
					int read = await body.ReadAsync( fragment, filled, fragment.Length - filled, token );
					if( read > 0 ) {
						filled += read;
						downloaded += read;
					}
					if( filled > 0 && (filled == fragment.Length || read == 0) ) {
						_postFragment( response, fragment, filled, downloaded, length );
						fragment = new byte[StreamFragmentSize];
						filled = 0;
					}
					if( read == 0 ) {
						break;
					}
				}
			}
			return downloaded;
		}

		private void _postFragment( HTTPResponse response, byte[] fragment, int count, int downloaded, int length ) {
			Engine.Post( () => {
				if( State == HTTPRequestStates.Aborted ) {
					return;
				}
				Response = response;
				if( OnStreaming != null ) {
					OnStreaming( this, fragment, 0, count );
				}
				if( OnProgress != null && State != HTTPRequestStates.Aborted ) {
					OnProgress( this, downloaded, length );
				}
			} );
		}

		private void _finish() {
			if( Callback != null ) {
				Callback( this, Response );
			}
		}
	}
}
