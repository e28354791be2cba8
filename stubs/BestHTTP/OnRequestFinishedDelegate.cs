// Stands in for BestHTTP's request delegates: the finished callback, download progress and
// streamed fragments.
namespace BestHTTP {
	public delegate void OnRequestFinishedDelegate( HTTPRequest originalRequest, HTTPResponse response );

	public delegate void OnDownloadProgressDelegate( HTTPRequest originalRequest, int downloaded, int downloadLength );

	public delegate void OnStreamingDelegate( HTTPRequest originalRequest, byte[] buffer, int pos, int length );
}
