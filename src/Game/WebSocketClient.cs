using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using JsonFx.Json;

namespace Game
{
	/// <summary>
	/// The match socket: one connection to the match server (GameConfig.matchUrl) for the room of
	/// the join token. A request goes out as { id, method, param }; the server answers it with
	/// { id, code, msg, result } after the notifications it caused ({ isNotification, method,
	/// param }). Every message that comes in is handed as its JSON text to the receive listeners
	/// on the engine's frame loop. Sends keep their order, and a close waits for the sends before it.
	/// </summary>
	public class WebSocketClient : MonoBehaviour
	{
		private const string METHOD_JOIN = "join";
		private const string METHOD_READY = "setReady";
		private const string METHOD_START = "start";
		private const string METHOD_LEAVE = "leave";
		private const string METHOD_REMATCH = "rematch";

		/// <summary>
		/// How long the next frame waits for the answer of a request, in milliseconds.
		/// </summary>
		private const int REPLY_WAIT = 3000;

		private static WebSocketClient _instance;

		public static WebSocketClient instance
		{
			get
			{
				if (null == _instance)
				{
					_instance = new GameObject("@" + typeof(WebSocketClient).Name).AddComponent<WebSocketClient>();
					DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}

		/// <summary>
		/// One opened socket and what goes with it: its ordered sends and the requests waiting for
		/// their answers.
		/// </summary>
		private class Connection
		{
			public ClientWebSocket socket = new ClientWebSocket();
			public CancellationTokenSource cancel = new CancellationTokenSource();
			public Task chain;
			public bool closed;
			public readonly object sync = new object();
			public Dictionary<int, TaskCompletionSource<bool>> waiting = new Dictionary<int, TaskCompletionSource<bool>>();
		}

		private Connection _connection;
		private string _uri;
		private string _matchKey;
		private int _nextId;
		private List<Action<string>> _listeners = new List<Action<string>>();

		/// <summary>
		/// Joins the room of the current join token. The same room while its connection is open
		/// joins nothing new; another room leaves the old connection first, without a leave.
		/// </summary>
		public void joinWebSocket(string uri)
		{
			SharedPVPJoinData.JoinToken joinToken = SharedPVPJoinData.instance.joinToken;
			if (null != _connection && false == _connection.closed && uri == _uri && joinToken.matchKey == _matchKey)
			{
				return;
			}
			_close(false);

			_uri = uri;
			_matchKey = joinToken.matchKey;
			Connection connection = new Connection();
			connection.socket.Options.SetRequestHeader(Evrera.Net.Http.DEVICE_HEADER, SystemInfo.deviceUniqueIdentifier);
			_connection = connection;

			Hashtable param = new Hashtable();
			param.Add("uri", uri);
			param.Add("matchKey", joinToken.matchKey);
			param.Add("token", joinToken.token);
			param.Add("key", joinToken.key);
			param.Add("mid", Player.instance.m.mid);
			param.Add("displayName", Player.instance.m.displayName);

			string address = GameConfig.matchUrl;
			connection.chain = _connect(connection, address);
			_request(connection, METHOD_JOIN, param);
		}

		/// <summary>
		/// Nothing is sent while no room is joined.
		/// </summary>
		public void Send(string method, Hashtable doc)
		{
			if (null == _connection || _connection.closed)
			{
				return;
			}
			_request(_connection, method, doc);
		}

		/// <summary>
		/// Adds a receiver of the messages; null takes every receiver off.
		/// </summary>
		public void SetReceiveMsgListener(Action<string> listener)
		{
			if (null == listener)
			{
				_listeners.Clear();
				return;
			}
			if (false == _listeners.Contains(listener))
			{
				_listeners.Add(listener);
			}
		}

		public void ClearReceiveMsgListener()
		{
			_listeners.Clear();
		}

		public void SetReady()
		{
			Send(METHOD_READY, null);
		}

		public void sendStart()
		{
			Send(METHOD_START, null);
		}

		public void sendLeave()
		{
			Send(METHOD_LEAVE, null);
		}

		public void sendRematch()
		{
			Send(METHOD_REMATCH, null);
		}

		/// <summary>
		/// The connection is lost (no network): it is dropped without a leave, and the next
		/// joinWebSocket opens a new one.
		/// </summary>
		public void SetSocketClose()
		{
			_close(false);
		}

		/// <summary>
		/// The room is over: the connection is closed; the receivers stay.
		/// </summary>
		public void reset()
		{
			_close(true);
			_uri = null;
		}

		/// <summary>
		/// Done with the match socket: the connection is closed after what was sent, and the
		/// receivers are taken off.
		/// </summary>
		public void hide()
		{
			_close(true);
			_uri = null;
			_listeners.Clear();
		}

		void OnDestroy()
		{
			_close(false);
			if (_instance == this)
			{
				_instance = null;
			}
		}

		private void _close(bool afterSends)
		{
			Connection connection = _connection;
			_connection = null;
			if (null == connection || connection.closed)
			{
				return;
			}
			connection.closed = true;

			lock (connection.sync)
			{
				if (afterSends)
				{
					connection.chain = connection.chain.ContinueWith(t => _shut(connection)).Unwrap();
					Engine.Track(connection.chain);
				}
				else
				{
					connection.cancel.Cancel();
					connection.socket.Abort();
				}
			}
		}

		private static async Task _shut(Connection connection)
		{
			try
			{
				if (WebSocketState.Open == connection.socket.State)
				{
					using (CancellationTokenSource timeout = new CancellationTokenSource(REPLY_WAIT))
					{
						await connection.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", timeout.Token);
					}
				}
			}
			catch (Exception)
			{
			}
			connection.cancel.Cancel();
			connection.socket.Abort();
		}

		private async Task _connect(Connection connection, string address)
		{
			try
			{
				await connection.socket.ConnectAsync(new Uri(address), connection.cancel.Token);
			}
			catch (Exception e)
			{
				Debug.LogWarning("[WebSocketClient] cannot connect to " + address + " : " + e.Message);
				return;
			}
			_ = Task.Run(() => _receive(connection));
		}

		/// <summary>
		/// Sends after what was sent before; the next frame waits until the answer has come (at
		/// most REPLY_WAIT), so that the answer and what it brought are handled in that frame.
		/// </summary>
		private void _request(Connection connection, string method, Hashtable param)
		{
			int id = ++_nextId;
			Hashtable doc = new Hashtable();
			doc.Add("id", id);
			doc.Add("method", method);
			if (null != param)
			{
				doc.Add("param", param);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(JsonWriter.Serialize(doc));

			TaskCompletionSource<bool> answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			lock (connection.sync)
			{
				connection.waiting[id] = answered;
				connection.chain = connection.chain.ContinueWith(t => _write(connection, id, bytes)).Unwrap();
			}
			Engine.Track(Task.WhenAny(answered.Task, Task.Delay(REPLY_WAIT)));
		}

		/// <summary>
		/// A request that cannot go out waits for no answer.
		/// </summary>
		private static async Task _write(Connection connection, int id, byte[] bytes)
		{
			try
			{
				if (WebSocketState.Open == connection.socket.State)
				{
					await connection.socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, connection.cancel.Token);
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("[WebSocketClient] send failed : " + e.Message);
			}
			_answered(connection, id);
		}

		private async Task _receive(Connection connection)
		{
			byte[] buffer = new byte[8192];
			System.IO.MemoryStream message = new System.IO.MemoryStream();
			try
			{
				while (WebSocketState.Open == connection.socket.State || WebSocketState.CloseSent == connection.socket.State)
				{
					WebSocketReceiveResult result = await connection.socket.ReceiveAsync(new ArraySegment<byte>(buffer), connection.cancel.Token);
					if (WebSocketMessageType.Close == result.MessageType)
					{
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (false == result.EndOfMessage)
					{
						continue;
					}

					string text = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					Engine.Post(() => _deliver(connection, text));
					_answered(connection, text);
				}
			}
			catch (Exception)
			{
			}
			lock (connection.sync)
			{
				foreach (TaskCompletionSource<bool> waiting in connection.waiting.Values)
				{
					waiting.TrySetResult(false);
				}
				connection.waiting.Clear();
			}
		}

		/// <summary>
		/// An answer ends the wait of its request, after the answer has been posted.
		/// </summary>
		private static void _answered(Connection connection, string text)
		{
			Dictionary<string, object> doc = JsonReader.Deserialize(text) as Dictionary<string, object>;
			if (null == doc || false == doc.ContainsKey("id") || false == doc["id"] is int)
			{
				return;
			}
			_answered(connection, (int)doc["id"]);
		}

		private static void _answered(Connection connection, int id)
		{
			TaskCompletionSource<bool> waiting;
			lock (connection.sync)
			{
				if (connection.waiting.TryGetValue(id, out waiting))
				{
					connection.waiting.Remove(id);
				}
			}
			if (null != waiting)
			{
				waiting.TrySetResult(true);
			}
		}

		private void _deliver(Connection connection, string text)
		{
			// A closed connection's last messages go to nobody: its room is left.
			if (connection.closed || this == null)
			{
				return;
			}
			Action<string>[] listeners = _listeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i](text);
			}
		}
	}
}
