using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Game.Tests
{
	public abstract partial class GameTest
	{
		/// <summary>
		/// Another player on another device: its own user on the server (by its device id) and a
		/// raw match socket, whose messages are kept as they come.
		/// </summary>
		protected abstract class MatchPlayer : IDisposable
		{
			protected readonly string device;
			readonly ClientWebSocket socket = new ClientWebSocket();
			protected readonly List<JObject> received = new List<JObject>();

			protected MatchPlayer(string devicePrefix)
			{
				device = devicePrefix + Guid.NewGuid().ToString("N");
			}

			/// <summary>
			/// Posts the body to the server's route as this device and gives back the reply.
			/// </summary>
			protected JObject Post(string route, JObject body)
			{
				using (HttpClient http = new HttpClient())
				{
					HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, server.Url + route);
					req.Headers.Add(GameServer.Server.DEVICE_HEADER, device);
					req.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
					return JObject.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
				}
			}

			/// <summary>
			/// Opens the match socket and keeps what comes on it from then on.
			/// </summary>
			protected void Connect()
			{
				socket.ConnectAsync(new Uri(server.MatchUrl), CancellationToken.None).Wait();
				new Thread(Receive) { IsBackground = true }.Start();
			}

			protected void SendDocument(JObject doc)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(doc.ToString());
				socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			}

			void Receive()
			{
				byte[] buffer = new byte[65536];
				StringBuilder text = new StringBuilder();
				try
				{
					while (socket.State == WebSocketState.Open)
					{
						WebSocketReceiveResult r = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
						if (r.MessageType == WebSocketMessageType.Close)
							break;
						text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
						if (!r.EndOfMessage)
							continue;
						lock (received)
							received.Add(JObject.Parse(text.ToString()));
						text.Clear();
					}
				}
				catch (Exception)
				{
				}
			}

			public void Dispose()
			{
				socket.Abort();
				socket.Dispose();
			}
		}
	}
}
