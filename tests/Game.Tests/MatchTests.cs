using System;
using System.Collections.Generic;
using System.Linq;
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
			// Loads a scene as the engine's scene files would: a root object with the scene's own component.
			Engine.sceneLoader = name =>
			{
				loaded = name;
				GameObject root = new GameObject(name);
				root.isPlaceholder = true;
				if (name == "PUZZLE")
					root.AddComponent<ScenePuzzleInter>();
				else if (name == "LEAGUE")
					root.AddComponent<SceneLeague>();
				else if (name == "STORYWORLD")
					root.AddComponent<SceneStoryMode>();
			};
		}

		/// <summary>
		/// Another player on another device: its own user on the server (by its device id) and a
		/// raw match socket.
		/// </summary>
		sealed class Rival : MatchPlayer
		{
			int nextId;
			public string mid;
			public string name;

			public Rival() : base("rival-")
			{
			}

			public JObject Call(string route, JObject body = null)
			{
				JObject reply = Post(route, body ?? new JObject());
				JObject user = reply["result"]?["user"] as JObject;
				if (user != null)
				{
					mid = (string)user["mid"];
					name = (string)user["displayName"];
				}
				return reply;
			}

			public void Join(JObject token)
			{
				Connect();
				Send("join", new JObject { ["matchKey"] = token["matchKey"], ["key"] = token["key"], ["mid"] = mid, ["displayName"] = name });
			}

			public void Send(string method, JObject param = null)
			{
				JObject doc = new JObject { ["id"] = ++nextId, ["method"] = method };
				if (param != null)
					doc["param"] = param;
				SendDocument(doc);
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
		}

		/// <summary>
		/// Touches two tiles of one face whose path connects, by the board's own path finder; throws
		/// when no two connect.
		/// </summary>
		static void TouchPair()
		{
			Dictionary<Grid, TileObject> tiles = Tiles();
			Grid[] pair = ConnectedPair(tiles) ?? throw new InvalidOperationException("no two tiles of one face connect");
			TouchPair(tiles, pair);
		}

		/// <summary>
		/// Touches pairs while the puzzle plays and tiles are left; the tiles that this player touched.
		/// </summary>
		static int ClearBoard()
		{
			int tiles = BoardManager.Instance.GetRemainTilesCount();
			int touched = 0;
			while (ScenePuzzle.Instance.State == GameState.Game && BoardManager.Instance.GetRemainTilesCount() > 0 && touched < tiles)
			{
				TouchPair();
				touched += 2;
				Engine.RunFrames(20);
			}
			return touched;
		}

		static int StateCode(JObject m)
		{
			JToken code = m["param"]?["matchState"]?["code"];
			return code == null ? 0 : (int)code;
		}

		/// <summary>
		/// The text of the message dialog on top (a DialogueBaseWindow only, not a question), or null when none is open.
		/// </summary>
		static string MessageDialogText()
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
			return RunPaced(() =>
			{
				if (!ready && rival.Heard(m => StateCode(m) == 3).Any())
				{
					ready = true;
					rival.Send("setReady");
				}
				return loaded == "PUZZLE" && ScenePuzzle.Instance.State == GameState.Game && BoardManager.Instance.GetEnable();
			}, 2400);
		}

		/// <summary>
		/// The character metas as the game holds them after sign-in, and the story stages up to the given one cleared.
		/// </summary>
		void SignedInWithStagesCleared(int clearedStages)
		{
			new Evrera.Net.Http().send("character/meta", "get", null);
			Engine.RunFrames(2);
			lock (server.stateLock)
				for (int i = 1; i <= clearedStages; i++)
					server.state.stages[i] = new GameServer.StageRecord { grade = 3, score = 1000 };
		}

		/// <summary>
		/// Taps the world map's co-op pool button, which opens the co-op room.
		/// </summary>
		static void TapCoopPool()
		{
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
			StoryWorldMenu menu = null;
			Assert.True(Run(() => (menu = Find<StoryWorldMenu>()) != null && menu.initialized && TouchConfig.enable));
			Engine.RunFrames(2);
			UICamera.Tap(menu.transform.Find("btn_cooperpool").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is CooperationWindow, 60));
		}

		[Fact]
		public void PvpRoomMatchThroughTheSocketToTheResult()
		{
			using (Rival rival = new Rival())
			{
				// The league lobby (which shows the signed-in player's profile) asks for a match by its
				// start button and opens the room.
				Player.instance.profile = new Api.STSajuProfile();
				SceneChanger.instance.change(SCENE.LEAGUE, true, false);
				Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<UIBattleLeague>() != null, 60));
				Engine.RunFrames(5);
				UICamera.Tap(UnityEngine.Object.FindObjectOfType<UIBattleLeague>().transform.Find("league_info/btns/btnStart_1").gameObject);
				Assert.True(Run(() => WindowsManager.instance.current() is PVPRoomWindow, 60));
				Transform room = WindowsManager.instance.current().transform;
				Assert.True(Run(() => Text(room, "container_0/ContainerPlayer/PlayerSlot_0/Player/Name") == Player.instance.m.displayName, 60));

				// The other device's matchmaking joins the room that this player made.
				JObject token = (JObject)rival.Call("match/matchMaking", new JObject { ["difficulty"] = "EASY", ["mode"] = 2 })["result"]["matchJoinToken"];
				Assert.Equal(SharedPVPJoinData.instance.joinToken.matchKey, (string)token["matchKey"]);
				Assert.NotEqual(Player.instance.m.mid, rival.mid);
				// The rival's slot shows the league record and active character that the server keeps for it.
				GameServer.State rivalUser = server.userOf(rival.mid);
				lock (server.stateLock)
				{
					rivalUser.leagueScore = 120;
					rivalUser.addCharacter(3, 1);
					rivalUser.activeCharacter = 3;
				}
				rival.Join(token);
				Assert.True(rival.WaitFor(m => (int?)m["code"] == 200));
				Assert.True(RunPaced(() => Text(room, "container_0/ContainerPlayer/PlayerSlot_1/Player/Name") == rival.name, 300));
				Assert.Equal("120", Text(room, "container_0/ContainerPlayer/PlayerSlot_1/Player/TxtRecord"));
				Assert.Equal("CHARACTER_3", room.Find("container_0/ContainerPlayer/PlayerSlot_1/Player/SpMainCharacter").GetComponent<UITexture>().mainTexture.name);

				// The host's countdown starts the match; the rival's icon is its character.
				Assert.True(PlayPuzzle(rival));
				Assert.Contains(UnityEngine.Object.FindObjectsOfType<PvPCharacterEx>(), c => c.transform.Find("spBackground").GetComponent<UITexture>().mainTexture?.name == "CHARACTER_3");
				int total = ScenePuzzle.Instance.GetTotalBlockCount();

				// This player's pair reaches the rival; the rival's count reaches this player, whose
				// screen warns when the rival is near the end.
				int before = BoardManager.Instance.GetRemainTilesCount();
				TouchPair();
				Assert.Equal(before - 2, BoardManager.Instance.GetRemainTilesCount());
				Assert.True(rival.WaitFor(m => m["param"]?["removedBlocks"]?.ToString(Newtonsoft.Json.Formatting.None) == "[2,0]"));
				WarningPanel warning = Finder.find<WarningPanel>("UI/Camera/BoardPanel/WarningPanel");
				Assert.False(warning.IsWarning);
				rival.Send("setProgress", new JObject { ["removedBlocks"] = total * 3 / 4 });
				Assert.True(RunPaced(() => warning.IsWarning, 300));

				// The rival clears every block and wins; this player saves before the rival does, and
				// the result shows the rival's kept score after this match and the blocks left to each;
				// the heart button's entry cost a heart, no coins.
				rival.Send("setProgress", new JObject { ["removedBlocks"] = total });
				Assert.True(rival.WaitFor(m => StateCode(m) == 7));
				Assert.True(RunPaced(() => WindowsManager.instance.current() is UIBattleBestPlayer && WindowsManager.instance.current().initialized, 1200));
				Transform result = WindowsManager.instance.current().transform;
				Assert.Equal(rival.name, Text(result, "name/Label"));
				Assert.Equal("150", Text(result, "popup/bestScore/score"));
				Assert.Equal("0", Text(result, "popup/ContainerPlayer/item_0/txtRemainBlocks"));
				Assert.Equal("txt_lose", result.Find("popup/ContainerPlayer/item_1/spResultType").GetComponent<UISprite>().spriteName);
				Assert.Equal(Player.instance.m.displayName, Text(result, "popup/ContainerPlayer/item_1/txtName"));
				Assert.Equal((total - 2).ToString(), Text(result, "popup/ContainerPlayer/item_1/txtRemainBlocks"));
				lock (server.stateLock)
					Assert.Equal(1, server.state.leagueLose);
				Assert.Equal(GameServer.State.MAX_HEART - 1, Goods(GameServer.State.HEART));
				Assert.Equal(3100, Goods(GameServer.State.COIN));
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
			Transform grid = WindowsManager.instance.current().transform.Find("scrollview/grid");
			Assert.True(Run(() => Enumerable.Range(0, grid.childCount).Any(i => grid.GetChild(i).name == "item_0"), 60));

			// A random partner: nobody joins, so the room's start fills the slot with the NPC partner.
			UICamera.Tap(grid.Find("item_0/btnInvite").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is CooperationWindow, 60));
			Assert.True(PlayPuzzle(null));

			// A rollback of two groups whose tiles are still on the board runs through both and frees the board again.
			Grid[] placed = Tiles().Keys.Take(2).ToArray();
			Dictionary<int, List<Grid>> rollback = new Dictionary<int, List<Grid>> { { 0, new List<Grid> { placed[0] } }, { 1, new List<Grid> { placed[1] } } };
			SocketPassage.Instance.DispatchEvent(new SocketEvent("socket", SocketType.RECEIVE_ROLLBACK_GRIDS, new Dictionary<int, int>(), rollback, 0, 0, 0, SocketPassage.Instance));
			Engine.RunFrames(30);
			Assert.True(BoardManager.Instance.GetEnable());

			int tiles = BoardManager.Instance.GetRemainTilesCount();
			Assert.True(ClearBoard() < tiles, "the NPC partner cleared none of the blocks");
			Assert.True(RunPaced(() => WindowsManager.instance.current() is ResultStageClearCoopWindow, 1200));
			Assert.NotEmpty(Text(WindowsManager.instance.current().transform, "Container_0/Top/Score/Label"));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void CoopPoolPairsThisPlayerAsGuestOfAWaitingPlayer()
		{
			// The character metas as the game holds them after sign-in.
			new Evrera.Net.Http().send("character/meta", "get", null);
			Engine.RunFrames(2);
			using (Rival rival = new Rival())
			{
				// The other player opens a co-op room as host from stage 1's ready window, sets its stage as
				// the invitation does, and waits in the room.
				JObject made = (JObject)rival.Call("match/cooperationMaking", new JObject { ["stageNum"] = 1, ["mode"] = 2 })["result"];
				JObject token = (JObject)made["matchJoinToken"];
				Assert.True((bool)token["host"]);
				Api.STPlayMap map = made["stageInfo"].ToObject<Api.STPlayMap>();
				map.convertBlocks = PuzzleUtility.ConvertRowMapDataToPuzzleData(map.blocks, map.pairs);
				rival.Call("match/stage/init", new JObject { ["matchKey"] = token["matchKey"], ["stageInfos"] = JsonFx.Json.JsonWriter.Serialize(new[] { map }) });
				rival.Join(token);

				// The world map's co-op button asks the pool for any stage and joins that match as its guest.
				TapCoopPool();
				Assert.Equal((string)token["matchKey"], SharedPVPJoinData.instance.joinToken.matchKey);
				Assert.False(SharedPVPJoinData.instance.joinToken.host);

				// The host's client sends start when its room's wait ends (CountDown._waitCount); the guest's does not.
				Assert.True(rival.WaitFor(m => (m["param"]?["matchState"]?["players"] as JArray)?.Count == 2));
				rival.Send("start");

				// Both play the stage; the host's last pair clears the board and the co-op ends cleared.
				Assert.True(PlayPuzzle(rival));
				Assert.DoesNotContain(SharedPVPJoinData.instance.MatchState.players, p => p.npc);

				// The host's pair leaves this board too, with the partner's effect flying from each tile.
				int before = BoardManager.Instance.GetRemainTilesCount();
				JArray pair = new JArray(ConnectedPair(Tiles()).Select(g => new JArray(g.Row, g.Column)));
				rival.Send("broadcast", new JObject { ["message"] = new JObject { ["messageType"] = "PairedBlocks", ["mid"] = rival.mid, ["removedGrids"] = pair }.ToString() });
				Assert.True(RunPaced(() => BoardManager.Instance.GetRemainTilesCount() == before - 2, 300));
				Engine.RunFrames(60);
				rival.Send("setProgress", new JObject { ["removedBlocks"] = ScenePuzzle.Instance.GetTotalBlockCount(), ["remainBlocks"] = 0 });
				Assert.True(RunPaced(() => WindowsManager.instance.current() is ResultStageClearCoopWindow, 1200));
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void CoopPoolWithNoRoomWaitingPlaysTheBossStageWithTheNpcPartner()
		{
			SignedInWithStagesCleared(14);

			// Nobody waits in the pool: this player gets a room of its own as guest, on its next stage, a boss stage.
			TapCoopPool();
			Assert.False(SharedPVPJoinData.instance.joinToken.host);
			Assert.Equal(15, SharedPVPJoinData.instance.bossStageInfo.stageNum);

			// The room's start brings in the NPC partner, and the boss stage plays as a co-op boss match.
			Assert.True(PlayPuzzle(null));
			Assert.Equal(GameType.CooperationBoss, ScenePuzzle.Instance.GameType);
			Assert.Contains(SharedPVPJoinData.instance.MatchState.players, p => p.npc);
			ClearBoard();
			Assert.True(RunPaced(() => WindowsManager.instance.current() is ResultStageClearCoopWindow, 1200));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void MatchStageOfTheStoryWorldPlaysAgainstTheNpcRivalWhenNobodyJoins()
		{
			SignedInWithStagesCleared(9);

			// Stage 10 is a match stage: its ready window's start asks for a match on it, whose room opens.
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
			Assert.True(Run(() => UnityEngine.Object.FindObjectsOfType<ButtonForNGUI2>().Any(b => b.stageIndex == 10)));
			UICamera.Tap(UnityEngine.Object.FindObjectsOfType<ButtonForNGUI2>().First(b => b.stageIndex == 10).gameObject);
			UIStageReady ready = null;
			Assert.True(Run(() => (ready = WindowsManager.instance.current() as UIStageReady) != null && ready.initialized));
			Assert.True(Run(() => ready.transform.Find("container_0/BtnSolo").gameObject.activeInHierarchy));
			UICamera.Tap(ready.transform.Find("container_0/BtnSolo").gameObject);
			// The room window waits in the window queue until the ready window closes.
			Assert.True(Run(() => server.state.matches.Count == 1));
			UICamera.Tap(ready.transform.Find("container_0/foundation/btnClose").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is StagePVPRoomWindow, 60));

			// Nobody joins: the room's start brings in the NPC rival, and the stage plays as a stage match.
			Assert.True(PlayPuzzle(null));
			Assert.Equal(GameType.StageMatch, ScenePuzzle.Instance.GameType);
			Assert.Equal(10, SharedPVPJoinData.instance.pvpPlaymap.Single().stageNum);
			Assert.Contains(SharedPVPJoinData.instance.MatchState.players, p => p.npc);

			// This player clears the board first: the match ends won, and the stage's clear is saved.
			ClearBoard();
			Assert.True(RunPaced(() => WindowsManager.instance.current() is ResultStageClearWindow, 1200));
			lock (server.stateLock)
				Assert.True(server.state.stages[10].grade > 0);
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The room window tells why a room cannot be joined, and its close leaves for the battle world.
		/// </summary>
		[Theory]
		[InlineData("full", "MATCH_IS_FULL")]
		[InlineData("unknown", "PVP_ROOM_NOT_INFO")]
		public void RoomThatCannotBeJoined(string room, string message)
		{
			using (Rival first = new Rival())
			using (Rival second = new Rival())
			{
				JObject token = new JObject { ["matchKey"] = "M999999", ["key"] = GameServer.Server.aesKey("M999999") };
				if (room == "full")
				{
					token = (JObject)first.Call("match/create")["result"]["matchJoinToken"];
					first.Join(token);
					second.Call("service/heart");
					second.Join(token);
					Assert.True(second.WaitFor(m => m["id"] != null));
				}

				// As the league screen opens the room with a join token.
				SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.ONE;
				SharedPVPJoinData.instance.joinToken.matchKey = (string)token["matchKey"];
				SharedPVPJoinData.instance.joinToken.key = (string)token["key"];
				WindowParam prm = new WindowParam();
				prm.aniType = WindowAniType.NONE;
				WindowsManager.instance.show<PVPRoomWindow>("ui/ui_roomPVPWindow", prm, false, true);

				Assert.True(Run(() => MessageDialogText() != null, 300));
				Assert.Equal(Languages.instance.find(message), MessageDialogText());
				UICamera.Tap(WindowsManager.instance.current().transform.Find("btnOK").gameObject);
				Assert.True(Run(() => loaded == "BATTLEWORLD", 30));
				Assert.Empty(Engine.errors);
			}
		}
	}
}
