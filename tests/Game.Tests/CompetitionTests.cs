using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evrera;
using Newtonsoft.Json.Linq;
using Game;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// The competition (bingo): the entry dialog from the story world, the room through the match
	/// socket, the puzzle in competition mode and the competition result.
	/// </summary>
	public class CompetitionTests : GameTest
	{
		string loaded;

		public CompetitionTests(ITestOutputHelper output) : base(output)
		{
			Player.instance.Reset();
			SharedPVPJoinData.instance.clear();
			LocalCache.instance.delete(true);
			LocalCache.instance.reset();
			TutorialManager.instance.StartTutorialStep(TutorialStep.NONE);
			TouchConfig.enable = true;
			ButtonForNGUI.globalEnable = true;
			Engine.sceneLoader = name =>
			{
				loaded = name;
				GameObject root = new GameObject(name);
				root.isPlaceholder = true;
				if (name == "STORYWORLD")
					root.AddComponent<SceneStoryMode>();
				else if (name == "PUZZLE")
					root.AddComponent<ScenePuzzle>();
			};
		}

		static void Tap(Transform under, string path)
		{
			Assert.True(Run(() => TouchConfig.enable && !PreLoader.instance.isMiniLoading()), "touch stays off");
			UICamera.Tap(under.Find(path).gameObject);
			Engine.RunFrames(1);
		}

		/// <summary>
		/// Touches two tiles of one face whose path connects, by the board's own path finder; when no
		/// two connect (the board still settling), only lets some frames pass.
		/// </summary>
		static void TouchPair()
		{
			Dictionary<Grid, TileObject> tiles = Tiles();
			Grid[] pair = ConnectedPair(tiles);
			if (pair == null)
			{
				Engine.RunFrames(10);
				return;
			}
			TouchPair(tiles, pair);
		}

		/// <summary>
		/// Another player on another device: a competition of two made on the server and its room
		/// joined through a raw match socket.
		/// </summary>
		sealed class Entrant : MatchPlayer
		{
			public Entrant() : base("entrant-")
			{
			}

			public JObject Call(string route, JObject body)
			{
				return Post(route, body);
			}

			/// <summary>
			/// Joins the room of the token and waits for the answer.
			/// </summary>
			public void Join(JObject token)
			{
				Connect();
				Send("join", new JObject { ["matchKey"] = token["matchKey"], ["key"] = token["key"], ["mid"] = device, ["displayName"] = device });
				Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Any(m => (int?)m["id"] == 1); }, 5000));
			}

			/// <summary>
			/// Waits (in real time) until the room has told this player a state that matches.
			/// </summary>
			public bool Heard(Func<JToken, bool> match)
			{
				return SpinWait.SpinUntil(() => { lock (received) return received.Any(m => m["param"]?["matchState"] is JObject state && match(state)); }, 5000);
			}

			public void Send(string method, JObject param = null)
			{
				SendDocument(new JObject { ["id"] = method == "join" ? 1 : 2, ["method"] = method, ["param"] = param ?? new JObject() });
			}
		}

		/// <summary>
		/// The story world as the host plays it, and its competition button's entry dialog.
		/// </summary>
		UIEnterCompetition OpenEntry()
		{
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
			StoryWorldMenu menu = null;
			Assert.True(Run(() => (menu = Find<StoryWorldMenu>()) != null && menu.initialized && TouchConfig.enable));
			Engine.RunFrames(2);
			Tap(menu.transform, "btn_competition");
			UIEnterCompetition entry = null;
			Assert.True(Run(() => (entry = WindowsManager.instance.current() as UIEnterCompetition) != null && entry.initialized, 60), "the entry dialog did not open");
			return entry;
		}

		[Fact]
		public void CompetitionFromTheEntryThroughTheRoomAndPuzzleToTheResult()
		{
			lock (server.stateLock)
			{
				server.state.goods[GameServer.State.COIN] = 3000;
				server.state.leagueScore = 60;
			}
			int diamonds = Goods(GameServer.State.DIAMOND);
			UIEnterCompetition entry = OpenEntry();
			Assert.Equal("1,000", Text(entry.transform, "btnOK/txtAmount"));
			// The rank rewards of the server, one row each.
			Transform rows = entry.transform.Find("scroll/grid");
			Assert.Equal("5", Text(rows, "item_0/txtAmount"));
			string rank4 = Languages.instance.find("COMPETITION_RESULT_RANK4");
			Assert.Equal(string.Format(rank4, 3) + "~" + string.Format(rank4, 4), Text(rows, "item_2/txtRank"));

			Tap(entry.transform, "btnOK");
			CompetitionWindow room = null;
			Assert.True(Run(() => (room = WindowsManager.instance.current() as CompetitionWindow) != null && room.initialized, 120), "the room did not open");
			Assert.Equal(2000, Goods(GameServer.State.COIN));
			Assert.True(Run(() => Text(room.transform, "container_0/ContainerCharacterSlot/ContainerSlotMe/ContainerInfo/TxtName") == Player.instance.m.displayName, 60));
			Assert.Equal("60", Text(room.transform, "container_0/ContainerCharacterSlot/ContainerSlotMe/ContainerInfo/TxtRecord"));
			Assert.True(RunPaced(() => Text(room.transform, "container_0/ContainerCharacterSlot/ContainerSlotOther/ContainerInfo/TxtCount") == "100", 2400), "the field was not filled");

			// Nobody else comes: the host's wait sends start, the server fills the room, the window
			// counts dummy entrants up to the field and the puzzle plays.
			Assert.True(RunPaced(() => loaded == "PUZZLE" && ScenePuzzle.Instance.State == GameState.Game && BoardManager.Instance.GetEnable(), 2400), "the puzzle did not start");
			Assert.Equal(GameType.Competition, ScenePuzzle.Instance.GameType);

			// Every board of the field's maps cleared, one after another.
			for (int frames = 0; !(WindowsManager.instance.current() is CompetitionResultWindow) && frames < 6000; frames++)
			{
				if (ScenePuzzle.Instance.State == GameState.Game && BoardManager.Instance.GetEnable())
					TouchPair();
				else
				{
					Thread.Sleep(2);
					Engine.Frame();
				}
			}

			// The first to clear every block wins the field: the result shows this player on the
			// podium alone with the first place's diamonds, which the server has paid.
			Assert.IsType<CompetitionResultWindow>(WindowsManager.instance.current());
			Assert.True(Run(() => WindowsManager.instance.current().initialized, 120));
			Transform result = WindowsManager.instance.current().transform;
			Assert.Equal(Player.instance.m.displayName, Text(result, "firstPlace/profile/txtName"));
			Assert.Equal(Languages.instance.find("RANK_1"), Text(result, "firstPlace/txtRank"));
			Assert.False(result.Find("myPlace").gameObject.activeSelf);
			Assert.True(Run(() => result.Find("reward/item").gameObject.activeInHierarchy, 300));
			Assert.Equal("x5", Text(result, "reward/item/txtValue"));
			Assert.Equal(5, Goods(GameServer.State.DIAMOND) - diamonds);

			// Its close leaves the socket for the daily worlds.
			Tap(result, "btnOK");
			Assert.True(Run(() => loaded == "EVERYDAY", 120));
			Dump();
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Short of the entry's coins, the confirm asks first and its yes opens the coin shop; no
		/// competition is asked for and no coin is taken.
		/// </summary>
		[Fact]
		public void EntryWithoutEnoughCoinsOffersTheCoinShop()
		{
			lock (server.stateLock)
				server.state.goods[GameServer.State.COIN] = GameConfig.competitonCoin - 1;
			UIEnterCompetition entry = OpenEntry();
			Tap(entry.transform, "btnOK");
			Assert.True(Run(() => DialogText() != null, 60));
			Assert.Equal(Languages.instance.find("COMPETITION_JOIN_COIN_SHORTAGE"), DialogText());

			Tap(WindowsManager.instance.current().transform, "btnOK");
			UIShop2018 shop = null;
			Assert.True(Run(() => (shop = Find<UIShop2018>()) != null, 120), "the shop did not open");
			Engine.RunFrames(10);
			Assert.Equal(GameConfig.competitonCoin - 1, Goods(GameServer.State.COIN));
			lock (server.stateLock)
				Assert.Empty(server.state.matches);
			Assert.Null(Find<CompetitionWindow>());
			Dump();
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Spent meanwhile on another device: the server refuses the entry, its error shows and no
		/// room opens.
		/// </summary>
		[Fact]
		public void EntryThatTheServerRefusesOpensNoRoom()
		{
			lock (server.stateLock)
				server.state.goods[GameServer.State.COIN] = GameConfig.competitonCoin;
			UIEnterCompetition entry = OpenEntry();
			lock (server.stateLock)
				server.state.goods[GameServer.State.COIN] = GameConfig.competitonCoin - 1;
			Tap(entry.transform, "btnOK");
			Assert.True(Run(() => DialogText() != null, 60));
			Assert.False(string.IsNullOrEmpty(DialogText()));
			Engine.RunFrames(30);
			Assert.Null(Find<CompetitionWindow>());
			Assert.Equal(GameConfig.competitonCoin - 1, Goods(GameServer.State.COIN));
			lock (server.stateLock)
				Assert.Empty(server.state.matches);
			Dump();
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The room's close before the start leaves the room: the other player hears the slot freed.
		/// </summary>
		[Fact]
		public void ClosingTheRoomBeforeTheStartLeavesIt()
		{
			using (Entrant other = new Entrant())
			{
				other.Join((JObject)other.Call("match/bingo", new JObject { ["numUser"] = 2 })["result"]["matchJoinToken"]);
				UIEnterCompetition entry = OpenEntry();
				Tap(entry.transform, "btnOK");
				CompetitionWindow room = null;
				Assert.True(Run(() => (room = WindowsManager.instance.current() as CompetitionWindow) != null && room.initialized, 120), "the room did not open");
				Assert.True(other.Heard(state => state["players"].Count() == 2));

				Tap(room.transform, "foundation/btnClose");
				Assert.True(Run(() => Find<CompetitionWindow>() == null, 120));
				Assert.True(other.Heard(state => state["players"].Count() == 1 && (int)state["code"] == 2));
				Dump();
				Assert.Empty(Engine.errors);
			}
		}

		/// <summary>
		/// The room tells why it cannot be joined: full, or not open to join (started or unknown: one answer of the match server).
		/// </summary>
		[Theory]
		[InlineData("full", "MATCH_IS_FULL")]
		[InlineData("unknown", "PVP_ROOM_NOT_INFO")]
		public void RoomThatCannotBeJoined(string room, string message)
		{
			using (Entrant first = new Entrant())
			using (Entrant second = new Entrant())
			{
				JObject token = new JObject { ["matchKey"] = "M999999", ["key"] = GameServer.Server.aesKey("M999999"), ["uri"] = server.MatchUrl };
				if (room == "full")
				{
					token = (JObject)first.Call("match/bingo", new JObject { ["numUser"] = 2 })["result"]["matchJoinToken"];
					first.Join(token);
					second.Join(token);
				}

				// As the entry's confirm opens the room with the join token (_competitionStartCallBack).
				SharedPVPJoinData.instance.joinToken.matchKey = (string)token["matchKey"];
				SharedPVPJoinData.instance.joinToken.uri = (string)token["uri"];
				SharedPVPJoinData.instance.joinToken.key = (string)token["key"];
				SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.COMPETITION;
				WindowParam param = new WindowParam();
				param.aniType = WindowAniType.THREAD_DROP;
				WindowsManager.instance.show<CompetitionWindow>("ui/ui_roomCompetitionWindow", param, true, true);

				Assert.True(Run(() => DialogText() != null, 300));
				Assert.Equal(Languages.instance.find(message), DialogText());
				Tap(WindowsManager.instance.current().transform, "btnOK");
				Engine.RunFrames(10);
				Assert.False(WindowsManager.instance.current() is DialogueBaseWindow);
				// The dialog's close leaves the room for the everyday world, as its other closes do.
				Assert.True(Run(() => loaded == "EVERYDAY", 300), "the room stayed open");
				Dump();
				Assert.Empty(Engine.errors);
			}
		}
	}
}
