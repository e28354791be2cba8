using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Evrera;
using Game;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MatchTests : GameTest
	{
		string loaded;

		public MatchTests()
		{
			Player.instance.Reset();
			SharedPVPJoinData.instance.clear();
			Engine.sceneLoader = name =>
			{
				loaded = name;
				if (name == "PUZZLE")
				{
					GameObject root = new GameObject(name);
					root.isPlaceholder = true;
					root.AddComponent<ScenePuzzle>();
				}
			};
		}

		/// <summary>
		/// Another player on another device: its own user on the server (by its device id) and a
		/// raw match socket.
		/// </summary>
		sealed class Rival : IDisposable
		{
			readonly string device = "rival-" + Guid.NewGuid().ToString("N");
			readonly ClientWebSocket socket = new ClientWebSocket();
			readonly List<JObject> received = new List<JObject>();
			int nextId;
			public JObject token;
			public string mid;

			public JObject Call(string route, JObject body = null)
			{
				using (HttpClient http = new HttpClient())
				{
					HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, server.Url + route);
					req.Headers.Add(GameServer.Server.DEVICE_HEADER, device);
					req.Content = new StringContent((body ?? new JObject()).ToString(), Encoding.UTF8, "application/json");
					JObject reply = JObject.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
					JObject user = reply["result"]?["user"] as JObject;
					if (user != null)
						mid = (string)user["mid"];
					return reply;
				}
			}

			public void Join(JObject joinToken)
			{
				token = joinToken;
				socket.ConnectAsync(new Uri(server.MatchUrl), CancellationToken.None).Wait();
				new Thread(Receive) { IsBackground = true }.Start();
				Send("join", new JObject { ["matchKey"] = token["matchKey"], ["key"] = token["key"], ["mid"] = mid, ["displayName"] = "Rival" });
			}

			public void Send(string method, JObject param = null)
			{
				JObject doc = new JObject { ["id"] = ++nextId, ["method"] = method };
				if (param != null)
					doc["param"] = param;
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

			/// <summary>
			/// The messages so far that match.
			/// </summary>
			public List<JObject> Heard(Func<JObject, bool> match)
			{
				lock (received)
					return received.Where(match).ToList();
			}

			public void Dispose()
			{
				socket.Abort();
				socket.Dispose();
			}
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>
		/// Touches the two tiles of the pair that the board's own hint picks, at their pixels on the screen.
		/// </summary>
		static void TouchPair()
		{
			BoardManager board = BoardManager.Instance;
			board.HintAuto(3f);
			Engine.RunFrames(2);
			List<Grid> hint = new List<Grid>((List<Grid>)Field(board, "m_hintGridList"));
			Dictionary<Grid, TileObject> tiles = (Dictionary<Grid, TileObject>)Field(board, "m_usedTileObjList");
			Vector2 boardPos = (Vector2)Field(board, "m_puzzleBoardPos");
			float ratio = ScenePuzzle.Instance.ResolutionRatio;
			foreach (Grid g in hint.Take(2))
			{
				Vector3 local = tiles[g].transform.localPosition;
				Input.Touch((local.x + boardPos.x) * ratio + Screen.width * 0.5f, (local.y + boardPos.y) * ratio + Screen.height * 0.5f);
				Engine.RunFrames(3);
			}
		}

		static void Dump(System.IO.TextWriter o, Transform t, string ind)
		{
			UILabel l = t.GetComponents<UILabel>().FirstOrDefault();
			UISprite sp = t.GetComponents<UISprite>().FirstOrDefault();
			o.WriteLine(ind + t.name + (t.gameObject.activeSelf ? "" : " (off)") + (l != null && !string.IsNullOrEmpty(l.text) ? " \"" + l.text + "\"" : "") + (sp != null ? " sprite=" + sp.spriteName : ""));
			for (int i = 0; i < t.childCount; i++) Dump(o, t.GetChild(i), ind + "  ");
		}

		static int StateCode(JObject m)
		{
			JToken code = m["param"]?["matchState"]?["code"];
			return code == null ? 0 : (int)code;
		}

		[Fact]
		public void PvpMatch()
		{
			var o = new System.IO.StringWriter();
			using (Rival rival = new Rival())
			{
				Player.instance.profile = new Api.STSajuProfile();
				GameObject league = new GameObject("league");
				league.isPlaceholder = true;
				UIBattleLeagueInfo info = league.AddComponent<UIBattleLeagueInfo>();
				info.Show(MatchLeagueType.NORMAL);
				Engine.RunFrames(5);
				UICamera.Tap(league.transform.Find("btns/btnStart_1").gameObject);
				Assert.True(Run(() => WindowsManager.instance.current() is PVPRoomWindow, 60));
				Engine.RunFrames(10);

				JObject made = rival.Call("match/matchMaking", new JObject { ["difficulty"] = "EASY", ["mode"] = 2 });

				rival.Join((JObject)made["result"]["matchJoinToken"]);
				bool ready = false;
				Run(() =>
				{
					if (!ready && rival.Heard(m => StateCode(m) == 3).Any())
					{
						ready = true;
						rival.Send("setReady");
					}
					return loaded == "PUZZLE";
				}, 1200);
				o.WriteLine("loaded " + loaded + " errors " + Engine.errors.Count);
				foreach (var e in Engine.errors.Take(5)) o.WriteLine(e);
				Engine.errors.Clear();
				Engine.RunFrames(120);
				o.WriteLine("state " + ScenePuzzle.Instance.State + " remain " + BoardManager.Instance.GetRemainTilesCount());
				TouchPair();
				Engine.RunFrames(30);
				o.WriteLine("state " + ScenePuzzle.Instance.State + " remain " + BoardManager.Instance.GetRemainTilesCount());
				o.WriteLine("after: errors " + Engine.errors.Count);
				rival.Send("setProgress", new JObject { ["removedBlocks"] = 80 });
				Engine.RunFrames(10);
				o.WriteLine("warning " + Finder.find<WarningPanel>("UI/Camera/BoardPanel/WarningPanel").IsWarning);
				rival.Send("setProgress", new JObject { ["removedBlocks"] = 108 });
				Run(() => WindowsManager.instance.current() is ResultWindowPVP, 900);
				Engine.RunFrames(60);
				o.WriteLine("current " + WindowsManager.instance.current() + " errors " + Engine.errors.Count);
				foreach (var e in Engine.errors.Take(8)) o.WriteLine(e);
				var w = WindowsManager.instance.current();
				if (w != null) Dump(o, w.transform, "");
				foreach (var e in Engine.errors.Take(8)) o.WriteLine(e);
				foreach (var m in rival.Heard(m => true)) o.WriteLine("R " + m.ToString(Newtonsoft.Json.Formatting.None));
				System.IO.File.WriteAllText("/tmp/pvp-scratch.txt", o.ToString());
			}
		}

		[Fact]
		public void CoopScratch()
		{
			var o = new System.IO.StringWriter();
			SharedIngameData.instance.playmap = new Api.STPlayMap { stageNum = 1 };
			WindowParam wp = new WindowParam();
			wp["stEquipStateList"] = new List<Api.STGoodsList>();
			wp["stageNum"] = 1;
			WindowsManager.instance.show<UIInviteCoop>("ui/ui_inviteCoop", wp);
			Engine.RunFrames(10);
			UICamera.Tap(WindowsManager.instance.current().transform.Find("scrollview/grid/item_0/btnInvite").gameObject);
			bool r = Run(() => WindowsManager.instance.current() is CooperationWindow, 60);
			o.WriteLine("coop window " + r + " errors " + Engine.errors.Count);
			foreach (var e in Engine.errors.Take(5)) o.WriteLine(e);
			Engine.errors.Clear();
			r = Run(() => loaded == "PUZZLE", 1500);
			o.WriteLine("puzzle " + r + " errors " + Engine.errors.Count + " cur " + WindowsManager.instance.current());
			foreach (var e in Engine.errors.Take(5)) o.WriteLine(e);
			Engine.errors.Clear();
			Engine.RunFrames(150);
			o.WriteLine("state " + ScenePuzzle.Instance.State + " type " + ScenePuzzle.Instance.GameType + " remain " + BoardManager.Instance.GetRemainTilesCount());
			for (int k = 0; k < 40 && ScenePuzzle.Instance != null && BoardManager.Instance.GetRemainTilesCount() > 0 && ScenePuzzle.Instance.State == GameState.Game; k++)
			{
				TouchPair();
				Engine.RunFrames(20);
				o.WriteLine("state " + ScenePuzzle.Instance.State + " remain " + BoardManager.Instance.GetRemainTilesCount() + " errors " + Engine.errors.Count);
			}
			foreach (var e in Engine.errors.Take(5)) o.WriteLine(e);
			Engine.errors.Clear();
			Engine.RunFrames(600);
			o.WriteLine("end cur " + WindowsManager.instance.current() + " loaded " + loaded + " errors " + Engine.errors.Count);
			foreach (var e in Engine.errors.Take(5)) o.WriteLine(e);
			if (WindowsManager.instance.current() != null) Dump(o, WindowsManager.instance.current().transform, "");
			System.IO.File.WriteAllText("/tmp/coop-scratch.txt", o.ToString());
		}
	}
}
