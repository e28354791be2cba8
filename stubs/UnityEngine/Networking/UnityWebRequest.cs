// Stands in for the engine's UnityWebRequest: requests go through .NET's HttpClient, and the result arrives
// on the frame loop (Engine.Post).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	/// <summary>
	/// DownloadHandler reads the WebResult it shares with its request.
	/// </summary>
	public class DownloadHandler : IDisposable
	{
		internal WebResult result;

		public string text
		{
			get { return Encoding.UTF8.GetString(result.bytes); }
		}

		public void Dispose()
		{
		}
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] body;

		public void Dispose()
		{
		}
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			body = data;
		}
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest;
	}

	public class UnityWebRequest : IDisposable
	{
		WebResult result = new WebResult();
		Dictionary<string, string> headers = new Dictionary<string, string>();
		bool sent;
		public string url;
		public string method;
		public DownloadHandler downloadHandler;
		public UploadHandler uploadHandler;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
			downloadHandler = new DownloadHandler();
			downloadHandler.result = result;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, "POST");
			r.uploadHandler = new UploadHandlerRaw(formData.data);
			foreach (KeyValuePair<string, string> h in formData.headers)
				r.headers[h.Key] = h.Value;
			return r;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			op.webRequest = this;
			// A repeated call returns a new operation that nothing completes; Unity throws
			// InvalidOperationException instead.
			if (!sent)
			{
				sent = true;
				WebLoader.Start(method, url, uploadHandler != null ? uploadHandler.body : null, headers, result, op.Complete);
			}
			return op;
		}

		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		public bool isDone
		{
			get { return result.done; }
		}

		public void Dispose()
		{
		}
	}
}
