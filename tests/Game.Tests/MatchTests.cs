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

			/// <summary>
			/// Waits (in real time: the server answers on its own threads) until a message that matches has come.
			/// </summary>
			public bool WaitFor(Func<JObject, bool> match)
			{
				return SpinWait.SpinUntil(() => Heard(match).Any(), 5000);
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

		static string Text(Transform t, string path)
		{
			return t.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>
		/// The text of the message dialog on top, or null when none is open.
		/// </summary>
		static string DialogText()
		{
			MonoWindow top = WindowsManager.instance.current();
			return top is DialogueBaseWindow ? Text(top.transform, "txtValue") : null;
		}

		/// <summary>
		/// Runs frames until the puzzle plays, the rival getting ready when the room starts its countdown.
		/// </summary>
		bool PlayPuzzle(Rival rival)
		{
			bool ready = rival == null;
			return Run(() =>
			{
				if (!ready && rival.Heard(m => StateCode(m) == 3).Any())
				{
					ready = true;
					rival.Send("setReady");
				}
				return loaded == "PUZZLE" && ScenePuzzle.Instance.State == GameState.Game;
			}, 2400);
		}

		[Fact]
		public void PvpRoomMatchThroughTheSocketToTheResult()
		{
			using (Rival rival = new Rival())
			{
				// The league screen's start button asks for a match and opens the room.
				Player.instance.profile = new Api.STSajuProfile();
				GameObject screen = new GameObject("league");
				screen.isPlaceholder = true;
				screen.AddComponent<UIBattleLeagueInfo>().Show(MatchLeagueType.NORMAL);
				Engine.RunFrames(5);
				UICamera.Tap(screen.transform.Find("btns/btnStart_1").gameObject);
				Assert.True(Run(() => WindowsManager.instance.current() is PVPRoomWindow, 60));
				Transform room = WindowsManager.instance.current().transform;

				// The other device's matchmaking joins the room that this player made.
				JObject token = (JObject)rival.Call("match/matchMaking", new JObject { ["difficulty"] = "EASY", ["mode"] = 2 })["result"]["matchJoinToken"];
				Assert.Equal(SharedPVPJoinData.instance.joinToken.matchKey, (string)token["matchKey"]);
				Assert.NotEqual(Player.instance.m.mid, rival.mid);
				rival.Join(token);
				bool shown = Run(() => Text(room, "container_0/ContainerPlayer/PlayerSlot_1/Player/Name") == "Rival", 60);
				if (!shown) { var o = new System.IO.StringWriter(); Dump(o, room, ""); System.IO.File.WriteAllText("/tmp/room.txt", o.ToString()); }
				Assert.True(shown);

				// The host's countdown starts the match.
				Assert.True(PlayPuzzle(rival), loaded + " " + (loaded == "PUZZLE" ? ScenePuzzle.Instance.State.ToString() : "") + " " + WindowsManager.instance.current() + string.Join(",", rival.Heard(m => true).Select(m => StateCode(m))) + string.Join("\n", Engine.errors));
				int total = ScenePuzzle.Instance.GetTotalBlockCount();

				// This player's pair reaches the rival; the rival's count reaches this player, whose
				// screen warns when the rival is near the end.
				TouchPair();
				Assert.True(Run(() => rival.Heard(m => m["param"]?["removedBlocks"]?.ToString(Newtonsoft.Json.Formatting.None) == "[2,0]").Any(), 30));
				WarningPanel warning = Finder.find<WarningPanel>("UI/Camera/BoardPanel/WarningPanel");
				Assert.False(warning.IsWarning);
				rival.Send("setProgress", new JObject { ["removedBlocks"] = total * 3 / 4 });
				Assert.True(Run(() => warning.IsWarning, 30));

				// The rival clears every block and wins.
				rival.Send("setProgress", new JObject { ["removedBlocks"] = total });
				Assert.True(Run(() => WindowsManager.instance.current() is UIBattleBestPlayer && WindowsManager.instance.current().initialized, 900));
				Transform result = WindowsManager.instance.current().transform;
				Assert.Equal("Rival", Text(result, "name/Label"));
				Assert.Equal("txt_lose", result.Find("popup/ContainerPlayer/item_1/spResultType").GetComponent<UISprite>().spriteName);
				Assert.Equal(Player.instance.m.displayName, Text(result, "popup/ContainerPlayer/item_1/txtName"));
				lock (server.stateLock)
					Assert.Equal(1, server.state.leagueLose);
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void CoopMatchWithTheNpcPartner()
		{
			// The character metas as the story world holds them; the stage's ready window opens the invitation.
			new Evrera.Net.Http().send("character/meta", "get", null);
			Engine.RunFrames(2);
			SharedIngameData.instance.playmap = new Api.STPlayMap { stageNum = 1 };
			WindowParam param = new WindowParam();
			param["stEquipStateList"] = new List<Api.STGoodsList>();
			param["stageNum"] = 1;
			WindowsManager.instance.show<UIInviteCoop>("ui/ui_inviteCoop", param);
			Assert.True(Run(() => WindowsManager.instance.current().initialized, 60));
			Engine.RunFrames(10);

			// A random partner: nobody joins, so the room's start fills the slot with the NPC partner.
			UICamera.Tap(WindowsManager.instance.current().transform.Find("scrollview/grid/item_0/btnInvite").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is CooperationWindow, 60), WindowsManager.instance.current() + " m=" + server.state.matches.Count + " touch=" + TouchConfig.enable + " g=" + typeof(ButtonForNGUI).GetField("_globalEnable", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null) + " pre=" + PreLoader.instance.isMiniLoading() + string.Join("\n", Engine.errors));
			Assert.True(PlayPuzzle(null));

			int tiles = BoardManager.Instance.GetRemainTilesCount();
			int touched = 0;
			while (ScenePuzzle.Instance.State == GameState.Game && BoardManager.Instance.GetRemainTilesCount() > 0 && touched < tiles)
			{
				TouchPair();
				touched += 2;
				Engine.RunFrames(20);
			}
			Assert.True(Run(() => WindowsManager.instance.current() is ResultStageClearCoopWindow, 1200));
			Assert.True(touched < tiles, "the NPC partner cleared none of the blocks");
			Assert.NotEmpty(Text(WindowsManager.instance.current().transform, "Container_0/Top/Score/Label"));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The room window tells why a room cannot be joined, and its close leaves for the battle world.
		/// </summary>
		[Theory]
		[InlineData("full", "MATCH_IS_FULL")]
		[InlineData("started", "PVP_ROOM_NOT_INFO")]
		[InlineData("unknown", "PVP_ROOM_NOT_INFO")]
		public void RoomThatCannotBeJoined(string room, string message)
		{
			using (Rival first = new Rival())
			using (Rival second = new Rival())
			{
				JObject token = new JObject { ["matchKey"] = "M999999", ["key"] = GameServer.Server.aesKey("M999999") };
				if (room != "unknown")
				{
					token = (JObject)first.Call("match/create")["result"]["matchJoinToken"];
					first.Join(token);
					if (room == "full")
					{
						second.Call("service/heart");
						second.Join(token);
					}
					else
						first.Send("start");
					Assert.True((room == "full" ? second : first).WaitFor(m => room == "full" ? m["id"] != null : StateCode(m) == 3));
				}

				// As the league screen opens the room with a join token.
				SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.ONE;
				SharedPVPJoinData.instance.joinToken.matchKey = (string)token["matchKey"];
				SharedPVPJoinData.instance.joinToken.key = (string)token["key"];
				WindowParam prm = new WindowParam();
				prm.aniType = WindowAniType.NONE;
				WindowsManager.instance.show<PVPRoomWindow>("ui/ui_roomPVPWindow", prm, false, true);

				Assert.True(Run(() => DialogText() != null, 60));
				Assert.Equal(Languages.instance.find(message), DialogText());
				UICamera.Tap(WindowsManager.instance.current().transform.Find("btnOK").gameObject);
				Assert.True(Run(() => loaded == "BATTLEWORLD", 30));
				Assert.Empty(Engine.errors);
			}
		}
	}
}
