// Stands in for the engine's WWW and WWWForm: requests go through .NET's HttpClient (file:// reads the file);
// the next frame waits for the request (Engine.Track) and its result arrives in it (Engine.Post).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal class WebResult
	{
		public bool done;
		public byte[] bytes = new byte[0];
		public string error;
		public long code;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
	}

	internal static class WebLoader
	{
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

		internal static void Start(string method, string url, byte[] body, Dictionary<string, string> headers, WebResult result, Action finished)
		{
			Engine.Track(Task.Run(async () =>
			{
				WebResult r = new WebResult();
				try
				{
					if (url.StartsWith("file://"))
					{
						r.bytes = File.ReadAllBytes(new Uri(url).LocalPath);
						r.code = 200;
					}
					else
					{
						HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url);
						string contentType = null;
						if (body != null)
							req.Content = new ByteArrayContent(body);
						if (headers != null)
						{
							foreach (KeyValuePair<string, string> h in headers)
							{
								if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
									contentType = h.Value;
								else
									req.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
						if (req.Content != null)
							req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
						HttpResponseMessage res = await client.SendAsync(req);
						r.code = (long)res.StatusCode;
						r.bytes = await res.Content.ReadAsByteArrayAsync();
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers)
							r.headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers)
							r.headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						if (!res.IsSuccessStatusCode)
							r.error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					r.error = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				Engine.Post(() =>
				{
					result.bytes = r.bytes;
					result.error = r.error;
					result.code = r.code;
					result.headers = r.headers;
					result.done = true;
					if (finished != null)
						finished();
				});
			}));
		}
	}

	public sealed class WWWForm
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		Dictionary<string, string> formHeaders = new Dictionary<string, string>();

		public WWWForm()
		{
			formHeaders["Content-Type"] = "application/x-www-form-urlencoded";
		}

		public Dictionary<string, string> headers
		{
			get { return formHeaders; }
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (sb.Length > 0)
						sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		WebResult result = new WebResult();
		Texture2D tex;
		public string url;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			WebLoader.Start(postData == null ? "GET" : "POST", url, postData, headers, result, null);
		}

		public override bool keepWaiting
		{
			get { return !result.done; }
		}

		public bool isDone
		{
			get { return result.done; }
		}

		public string error
		{
			get { return result.error; }
		}

		public byte[] bytes
		{
			get { return result.bytes; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(result.bytes); }
		}

		public Texture2D texture
		{
			get
			{
				if (tex == null)
				{
					tex = new Texture2D(2, 2);
					tex.LoadImage(result.bytes);
				}
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.LoadImage(result.bytes);
		}

		/// <summary>
		/// Empty here; in Unity it aborts a download that is still running and frees its data.
		/// </summary>
		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString((s ?? "").Replace('+', ' '));
		}
	}
}
