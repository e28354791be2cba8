/*
 * Plays the game from the story world into the quest, daily, battle and league worlds through taps
 * and the back key, and checks the windows, the player's goods and the server's records. The
 * constructor points Engine.sceneLoader at LoadScene, which stores each loaded scene's name in
 * `loaded` and builds that scene's root, so the tests learn that a scene changed by polling
 * `loaded`. The helpers build on each other: OpenStoryWorld changes scene and StoryWorld waits
 * until the menu takes touches, OpenQuestWorld taps through from there, StartQuestStage starts a
 * puzzle and ClearBoard plays it out. Every read or write of server.state holds server.stateLock,
 * and every test ends with Dump and a check that the engine logged no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrera;
using Game.QuestWorld;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// The other worlds that the story world leads to: the quest world and its stages, the daily
	/// world, the battle world, and the league's lobby and rewards.
	/// </summary>
	public class WorldTests : StoryWorldTest
	{
		/// <summary>
		/// Name of the last scene handed to LoadScene, and null before the first one. It keeps its
		/// old value until the next load, so a wait on a new name only passes once that scene has
		/// really been asked for.
		/// </summary>
		string loaded;

		/// <summary>
		/// xUnit makes a new instance for each test, so this runs before every test. It resets the
		/// cached data, the tutorial step and the touch flags so that what one test leaves behind
		/// does not reach the next.
		/// </summary>
		public WorldTests(ITestOutputHelper output) : base(output)
		{
			LocalCache.instance.delete(true);
			LocalCache.instance.reset();
			TutorialManager.instance.StartTutorialStep(TutorialStep.NONE);
			TouchConfig.enable = true;
			ButtonForNGUI.globalEnable = true;
			// From here on every scene change goes through LoadScene, which keeps `loaded` up to
			// date for the waits.
			Engine.sceneLoader = LoadScene;
		}

		/// <summary>
		/// Makes the scene's root object with the scene's own component, as the host does.
		/// </summary>
		void LoadScene(string name)
		{
			// The name is stored before the root is built, so waits on `loaded` see it whichever
			// case below is taken.
			loaded = name;
			GameObject root = new GameObject(name);
			root.isPlaceholder = true;
			// A name that matches none of the cases still gets a root object, but with no scene
			// component on it.
			switch (name)
			{
				case "STORYWORLD":
					root.AddComponent<SceneStoryMode>();
					break;
				case "PUZZLE":
					root.AddComponent<ScenePuzzleInter>();
					break;
				case "QUESTWORLD":
					root.AddComponent<SceneQuestWorld>();
					break;
				case "EVERYDAY":
					root.AddComponent<SceneEveryday>();
					break;
				case "BATTLEWORLD":
					root.AddComponent<SceneWorldMap3D>();
					break;
				case "LEAGUE":
					root.AddComponent<SceneLeague>();
					break;
			}
		}

		/// <summary>
		/// Starts the change to the story world, then leaves the waiting to StoryWorld so that
		/// other callers can wait in the same way after a change the game started itself.
		/// </summary>
		static StoryWorldMenu OpenStoryWorld()
		{
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
			return StoryWorld();
		}

		/// <summary>
		/// Waits until the story world that was entered takes touches: its first requests have
		/// been answered by then.
		/// </summary>
		static StoryWorldMenu StoryWorld()
		{
			StoryWorldMenu menu = null;
			// The lambda assigns menu as it checks, so the menu found on the passing frame is the
			// one returned. The wait stops on the first frame where the menu exists, is
			// initialized and touch is on.
			Assert.True(Run(() => (menu = Find<StoryWorldMenu>()) != null && menu.initialized && TouchConfig.enable));
			// Two more frames run before callers get the menu, and they may tap it at once.
			Engine.RunFrames(2);
			return menu;
		}

		/// <summary>
		/// Enters the quest world from the story world's quest button and waits until it takes touches.
		/// </summary>
		QuestWorldMenu OpenQuestWorld()
		{
			StoryWorldMenu menu = OpenStoryWorld();
			Tap(menu, "btn_questworld");
			// The tap only asks for the change; this wait makes sure the quest scene's loader has
			// run before the menu is searched for.
			Assert.True(Run(() => loaded == "QUESTWORLD"));
			QuestWorldMenu quest = null;
			// The quest world's menu may take many frames to appear and take touches, so this wait
			// allows up to 900 frames rather than the default.
			Assert.True(Run(() => (quest = Find<QuestWorldMenu>()) != null && TouchConfig.enable, 900));
			return quest;
		}

		/// <summary>
		/// Quest stages are numbered from 1 here. Transform.Find gives null for a missing stage_n
		/// child, which the stage count in the first quest test relies on. If the map prefab is
		/// absent, GameObject.Find returns null and this throws.
		/// </summary>
		static Transform Stage(int n)
		{
			return GameObject.Find("pref_questWorld2(Clone)").transform.Find("stage_" + n);
		}

		/// <summary>
		/// Reads activeSelf and not activeInHierarchy, so a marker counts as shown even when its
		/// parent is hidden. A path that is missing throws instead of returning false.
		/// </summary>
		static bool Shown(Transform under, string path)
		{
			return under.Find(path).gameObject.activeSelf;
		}

		/// <summary>
		/// Plays the started stage's board to its end by touching pairs whose path connects.
		/// </summary>
		static void ClearBoard()
		{
			// Touching tiles is only tried once the puzzle is in its Game state.
			Assert.True(Run(() => ScenePuzzle.Instance != null && ScenePuzzle.Instance.State == GameState.Game));
			// At most 80 passes. Each pass either touches one connected pair or waits, so a board
			// that never empties cannot loop forever.
			for (int n = 0; n < 80; n++)
			{
				Dictionary<Grid, TileObject> tiles = Tiles();
				// No tiles left means the board is cleared and the loop stops early.
				if (tiles.Count == 0)
					break;
				Grid[] pair = ConnectedPair(tiles);
				if (pair == null)
				{
					// When no pair connects right now, 30 frames run and the board is looked at
					// again on the next pass.
					Engine.RunFrames(30);
					continue;
				}
				TouchPair(tiles, pair);
			}
			// If the passes run out with tiles left, the test fails here.
			Assert.Empty(Tiles());
		}

		/// <summary>
		/// Taps a stage of the quest world, then the start button of its ready window.
		/// </summary>
		UIStageReady StartQuestStage(int n)
		{
			// Stage(n) must exist; a tap on a locked stage opens no window, so Window fails after
			// its 120 frames.
			UICamera.Tap(Stage(n).gameObject);
			UIStageReady ready = Window<UIStageReady>();
			UILabel title = Label(ready, "container_0/foundation/frame/spWindowTitle/spBg/Label_Stage");
			// The title is polled because its text can be filled in after the window opens. For n
			// = 3 it must read the QUEST_TITLE text, a space and "3". The label's text is the
			// failure message.
			Assert.True(Run(() => title.text == Languages.instance.find("QUEST_TITLE") + " " + n), title.text);
			// Tapped directly, not through Tap, so no wait on the touch flags comes first.
			UICamera.Tap(ready.transform.Find("container_0/BtnSolo").gameObject);
			// Returning only once the puzzle scene is loading lets callers go straight into
			// ClearBoard.
			Assert.True(Run(() => loaded == "PUZZLE"));
			return ready;
		}

		[Fact]
		public void QuestWorldOpensFromTheStoryWorldAndItsNextStageStartsThePuzzle()
		{
			OpenQuestWorld();

			UILabel time = GameObject.Find("ui_questworld(Clone)").transform.Find("ui/camera/worldMapMenu/time/txt").GetComponent<UILabel>();
			// The quest clock must read hours:minutes:seconds with hours of 143 or 144.
			Assert.Matches(@"^14[34]:\d\d:\d\d$", time.text);
			Assert.False(Shown(Stage(1), "lock"));
			Assert.True(Shown(Stage(1), "reward"));
			Assert.True(Shown(Stage(2), "lock"));
			Assert.False(Shown(Stage(2), "star_0"));
			// Stages 1 to 7 all exist on the map.
			Assert.Equal(7, Enumerable.Range(1, 7).Count(n => Stage(n) != null));

			StartQuestStage(1);
			Assert.Equal(SCENE.QUESTWORLD, SharedIngameData.instance.scene);
			// Quest stage 1 is recorded as 10001. The last-stage test seeds 10001 to 10006 and
			// finds stage 7 open, so quest stage n is stored as 10000 + n.
			Assert.Equal(10001, Player.instance.lastPlayedStageNum);
			// Four hearts are left on the server after the start.
			Assert.Equal(4, Goods(GameServer.State.HEART));
			lock (server.stateLock)
				Assert.Contains(10001, server.state.games.Values);
			Assert.True(Run(() => ScenePuzzle.Instance != null && ScenePuzzle.Instance.State == GameState.Game));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void QuestStageClearedPaysItsRewardOnReturnAndOpensTheNextStage()
		{
			OpenQuestWorld();
			StartQuestStage(1);
			ClearBoard();
			ResultStageClearWindow result = null;
			Assert.True(Run(() => (result = WindowsManager.instance.current() as ResultStageClearWindow) != null));
			// The next-stage button can take up to 300 frames to show while the result plays, and
			// 60 more frames pass before it is tapped.
			Assert.True(Run(() => result.transform.Find("Container_0/Top/Btns/BtnNextStage").gameObject.activeInHierarchy, 300));
			Engine.RunFrames(60);
			UICamera.Tap(result.transform.Find("Container_0/Top/Btns/BtnNextStage").gameObject);
			Assert.True(Run(() => loaded == "QUESTWORLD", 300));

			// Back in the quest world: the stage's clear reward first, then the next stage's ready window.
			UIReward reward = Window<UIReward>(900);
			// The stage's clear reward is 100 coins.
			Assert.Equal("x 100", Label(reward, "item/txt").text);
			int grade;
			lock (server.stateLock)
				grade = server.state.stages[10001].grade;
			// 3000 is the coin count these tests start from, as the league refusal test shows. The
			// 100 is the reward just shown, and the rest depends on the stage's grade. With grade
			// 3 the total is 3000 + 110 + 150 + 100 = 3360.
			Assert.Equal(3000 + 110 + 50 * grade + 100, Goods(GameServer.State.COIN));
			// The client's coin count must match the server's.
			Assert.Equal(Goods(GameServer.State.COIN), Player.instance.m.totalCoin);
			Tap(reward, "btnOK");
			UIStageReady next = Window<UIStageReady>(300);
			UILabel title = Label(next, "container_0/foundation/frame/spWindowTitle/spBg/Label_Stage");
			Assert.True(Run(() => title.text == Languages.instance.find("QUEST_TITLE") + " 2"));
			// As many star markers show on stage 1 as its grade.
			Assert.Equal(grade, Enumerable.Range(0, 3).Count(k => Shown(Stage(1), "star_" + k)));
			Assert.False(Shown(Stage(1), "reward"));
			Assert.False(Shown(Stage(2), "lock"));
			Assert.False(Player.instance.firstClear);
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ClearingTheLastQuestStageGivesTheQuestsPrizeOnce()
		{
			// Stages 1 to 6 (10001 to 10006) are recorded as cleared with grade 2, so stage 7 is
			// the player's next stage.
			lock (server.stateLock)
			{
				for (int n = 0; n < 6; n++)
					server.state.stages[10001 + n] = new GameServer.StageRecord { grade = 2, score = 1000 };
			}
			OpenQuestWorld();
			Assert.False(Shown(Stage(7), "lock"));
			StartQuestStage(7);
			ClearBoard();
			ResultStageClearWindow result = null;
			Assert.True(Run(() => (result = WindowsManager.instance.current() as ResultStageClearWindow) != null));
			Engine.RunFrames(90);
			// Closes the result instead of going to a next stage, since this is the last one.
			UICamera.Tap(result.transform.Find("Container_0/foundation/btnClose").gameObject);
			Assert.True(Run(() => loaded == "QUESTWORLD", 300));
			// Diamonds go from the starting 30 to 40, the x 10 of the prize below.
			Assert.Equal(40, Goods(GameServer.State.DIAMOND));

			UIReward reward = Window<UIReward>(900);
			Tap(reward, "btnOK");
			UIPrizeQuest prize = Window<UIPrizeQuest>(300);
			Assert.Equal("x 10", Label(prize, "item/txt").text);
			// The prize stays pending on the player until its window is closed.
			Assert.NotNull(Player.instance.questReward);
			Tap(prize, "btnOK");
			Assert.True(Run(() => Find<UIPrizeQuest>() == null));
			Assert.Null(Player.instance.questReward);
			Assert.True(GameObject.Find("pref_prize(Clone)").transform.Find("won").gameObject.activeSelf);
			Engine.RunFrames(120);
			// After the last stage no ready window for another stage opens, unlike after stage 1.
			Assert.Null(Find<UIStageReady>());
			Assert.Equal(40, Player.instance.m.totalDiamond);
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void QuestWorldShowsClearedStagesAndOpensOnlyThoseAndTheNext()
		{
			lock (server.stateLock)
			{
				// Stage 1 is cleared with three stars and stage 2 with one, so stage 3 is the next
				// stage and stage 4 stays locked.
				server.state.stages[10001] = new GameServer.StageRecord { grade = 3, score = 1000 };
				server.state.stages[10002] = new GameServer.StageRecord { grade = 1, score = 1000 };
			}
			OpenQuestWorld();
			Assert.Equal(3, Enumerable.Range(0, 3).Count(k => Shown(Stage(1), "star_" + k)));
			Assert.Equal(1, Enumerable.Range(0, 3).Count(k => Shown(Stage(2), "star_" + k)));
			Assert.False(Shown(Stage(2), "reward"));
			Assert.False(Shown(Stage(3), "lock"));
			Assert.True(Shown(Stage(4), "lock"));

			// A locked stage opens nothing; a cleared one opens its ready window.
			UICamera.Tap(Stage(5).gameObject);
			// Thirty frames give a locked stage time to open a window if it were going to.
			Engine.RunFrames(30);
			Assert.Null(Find<UIStageReady>());
			UICamera.Tap(Stage(2).gameObject);
			UIStageReady ready = Window<UIStageReady>();
			UILabel title = Label(ready, "container_0/foundation/frame/spWindowTitle/spBg/Label_Stage");
			Assert.True(Run(() => title.text == Languages.instance.find("QUEST_TITLE") + " 2"));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void QuestWorldShowsFriendsOnTheirStagesAndTheirProfileOnATap()
		{
			OpenQuestWorld();
			BaseActor[] actors = GameObject.Find("pref_questWorld2(Clone)").GetComponentsInChildren<BaseActor>();
			// The friend on the player's own next stage (stage 1) gives way to the player's actor.
			Assert.Equal(new[] { Player.instance.m.mid, "U0000003", "U0000004" }, actors.Select(a => a.param["mid"].ToString()).ToArray());
			Assert.Equal(Stage(3).localPosition.x, actors[1].transform.localPosition.x);
			Assert.False(Shown(Stage(1), "current"));

			UICamera.Tap(actors[1].gameObject);
			UIMiniProfile_Couple profile = Window<UIMiniProfile_Couple>();
			Assert.Equal("Joon", Label(profile, "txtName").text);
			// The profile shows the friend's stage number from the server, "8".
			Assert.Equal("8", Label(profile, "txtStage").text);
			Tap(profile, "buttons/btnClose");
			Assert.True(Run(() => Find<UIMiniProfile_Couple>() == null));

			// The quest world's own close button leads back to the story world, which StoryWorld
			// then waits on.
			UICamera.Tap(GameObject.Find("ui_questworld(Clone)").transform.Find("ui/camera/worldMapMenu/btn_close").gameObject);
			Assert.True(Run(() => loaded == "STORYWORLD"));
			StoryWorld();
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void QuestMenuOpensTheCharacterShopOverAStoppedMap()
		{
			OpenQuestWorld();
			Transform menu = GameObject.Find("ui_questworld(Clone)").transform.Find("ui/camera/worldMapMenu");
			Camera camera3d = GameObject.Find("pref_questWorld2(Clone)").transform.Find("camera3D").GetComponent<Camera>();
			Tap(menu, "btn_character");
			UICharacterShop shop = Window<UICharacterShop>();
			// The map's 3D camera is off while the shop is open and back on once it closes.
			Assert.False(camera3d.enabled);
			Engine.RunFrames(10);
			Tap(shop, "btnClose");
			Assert.True(Run(() => Find<UICharacterShop>() == null));
			Assert.True(camera3d.enabled);
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void QuestWorldWithNoQuestRunningSaysSoAndGoesBackToTheStoryWorld()
		{
			// With no quest running, the quest scene still loads but shows a notice and builds no
			// quest UI.
			lock (server.stateLock)
				server.state.questRunning = false;
			StoryWorldMenu menu = OpenStoryWorld();
			Tap(menu, "btn_questworld");
			Assert.True(Run(() => loaded == "QUESTWORLD"));
			DialogueBaseWindow dialog = Window<DialogueBaseWindow>(300);
			Assert.Equal(Languages.instance.find("QUEST_NOTTIME"), Label(dialog, "txtValue").text);
			// No ui_questworld root exists among the engine's roots.
			Assert.DoesNotContain(Engine.Roots, r => r.name == "ui_questworld(Clone)");
			Tap(dialog, "btnOK");
			Assert.True(Run(() => loaded == "STORYWORLD"));
			StoryWorld();
			Dump();
			Assert.Empty(Engine.errors);
		}

		UIEveryday OpenEveryday()
		{
			StoryWorldMenu menu = OpenStoryWorld();
			Tap(menu, "btn_everyday");
			Assert.True(Run(() => loaded == "EVERYDAY"));
			UIEveryday everyday = Window<UIEveryday>(300);
			// The BINGO entry shows up once the list has filled, so its presence means the window
			// is ready to read.
			Assert.True(Run(() => Entry(everyday, "BINGO") != null));
			return everyday;
		}

		/// <summary>
		/// The daily world's entry of a type, found by its title.
		/// </summary>
		static Transform Entry(UIEveryday everyday, string type)
		{
			// Entries are found by their localized title, not by a path, so the order of the list
			// does not matter.
			string title = Languages.instance.find("EVERYDAY_TITLE_" + type);
			// With two matching titles, the first one in hierarchy order wins.
			UILabel label = everyday.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.name == "txtTitle" && l.text == title);
			// The parent of the title is the entry's root, and null means the entry has not been
			// built yet, which lets this serve as a wait condition.
			return label == null ? null : label.transform.parent;
		}

		[Fact]
		public void EverydayListsTheDailyEntriesAndItsQuestEntryOpensTheQuestWorld()
		{
			UIEveryday everyday = OpenEveryday();
			// Runs frames before the labels are read, so the timers and counts are filled in.
			Engine.RunFrames(35);

			Transform match = Entry(everyday, "MATCH_4P");
			Assert.Equal("Ends in", Label(match, "txtOpenEnd").text);
			Assert.Equal("x300", Label(match, "txtAmount").text);
			// No matches are used yet: the count reads 0 against 5, while the spent case formats
			// the same key with 5 and 5.
			Assert.Equal("AVAILABLE_COUNT 0 5", Label(match, "txtCount").text);
			Assert.Matches(@"^0d \d+h \d+m$", Label(match, "txtRemainTime").text);
			Transform quest = Entry(everyday, "QUEST_WORLD_A");
			Assert.Equal("x10", Label(quest, "txtAmount").text);
			Assert.Equal("", Label(quest, "txtCount").text);
			// The quest entry has 5 or 6 days left, and its count label is blank.
			Assert.Matches(@"^[56]d \d+h \d+m$", Label(quest, "txtRemainTime").text);
			Assert.Equal("Open after", Label(Entry(everyday, "QUEST_WORLD_B"), "txtOpenEnd").text);

			UICamera.Tap(quest.gameObject);
			Assert.True(Run(() => loaded == "QUESTWORLD"));
			Assert.True(Run(() => Find<QuestWorldMenu>() != null && TouchConfig.enable, 900));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void EverydayRefusesASpentOrClosedEntryAndClosesToTheStoryWorld()
		{
			lock (server.stateLock)
				server.state.countUp("match", 5);
			UIEveryday everyday = OpenEveryday();
			Transform match = Entry(everyday, "MATCH_4P");
			Assert.Equal(string.Format(Languages.instance.find("AVAILABLE_COUNT"), 5, 5), Label(match, "txtCount").text);

			UICamera.Tap(match.gameObject);
			DialogueBaseWindow dialog = Window<DialogueBaseWindow>();
			Assert.Equal(Languages.instance.find("NOT_ENOUGH_EVERYDAY_COUNT"), Label(dialog, "txtValue").text);
			Tap(dialog, "btnOK");
			Assert.True(Run(() => Find<DialogueBaseWindow>() == null));

			// An entry that opens tomorrow takes no tap.
			UICamera.Tap(Entry(everyday, "QUEST_WORLD_B").gameObject);
			Engine.RunFrames(10);
			// The closed entry changed no scene: `loaded` is still the daily world.
			Assert.Equal("EVERYDAY", loaded);

			Tap(everyday, "foundation/btnClose");
			Assert.True(Run(() => loaded == "STORYWORLD"));
			StoryWorld();
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void EverydayBingoWithoutEnoughCoinsOffersTheCoinShop()
		{
			lock (server.stateLock)
				server.state.goods[GameServer.State.COIN] = 999;
			UIEveryday everyday = OpenEveryday();
			UICamera.Tap(Entry(everyday, "BINGO").gameObject);
			UIEnterCompetition enter = Window<UIEnterCompetition>();
			Engine.RunFrames(5);
			Tap(enter, "btnOK");
			Dialogue2ButtonWindow ask = Window<Dialogue2ButtonWindow>();
			Assert.Equal(Languages.instance.find("COMPETITION_JOIN_COIN_SHORTAGE"), Label(ask, "txtValue").text);
			Tap(ask, "btnOK");
			Window<UIShop2018>();
			Engine.RunFrames(5);
			// Opening the shop spends nothing: the coins stay at 999 and the server holds no
			// match.
			Assert.Equal(999, Goods(GameServer.State.COIN));
			lock (server.stateLock)
				Assert.Empty(server.state.matches);
			Dump();
			Assert.Empty(Engine.errors);
		}

		UIBattleLeague OpenLeague(StoryWorldMenu menu = null)
		{
			// When a menu is passed, the story world it came from is reused and no scene change
			// starts.
			menu = menu ?? OpenStoryWorld();
			Tap(menu, "btn_league2018");
			Assert.True(Run(() => loaded == "LEAGUE"));
			UIBattleLeague lobby = Window<UIBattleLeague>(300);
			// The lobby is only ready once the progress label has text and the small loading
			// indicator is gone.
			Assert.True(Run(() => Label(lobby, "league_info/rewards/progress/txt").text != "" && !PreLoader.instance.isMiniLoading()));
			return lobby;
		}

		[Fact]
		public void LeagueLobbyShowsTheStandingAndPaysAReachedWinRewardOnce()
		{
			lock (server.stateLock)
			{
				// Three wins and 90 points, with a profile so the lobby shows the name "Nari".
				server.state.leagueWin = 3;
				server.state.leagueScore = 90;
				server.state.profile = new Dictionary<string, object> { { "name", "Nari" }, { "birth", "19990101" }, { "male", false }, { "lunar", false }, { "profileCount", 1 } };
			}
			UIBattleLeague lobby = OpenLeague();
			Assert.Equal(Languages.instance.find("BATTLE_LABEL_TITLE"), Label(lobby, "foundation/frame/spWindowTitle/spBg/Label_Title").text);
			Assert.Equal("Nari", Label(lobby, "league_info/myInfo/txtName").text);
			Assert.Equal("90", Label(lobby, "league_info/myInfo/league/txtScore").text);
			Assert.Equal("3/10", Label(lobby, "league_info/rewards/progress/txt").text);
			Assert.Equal("1", Label(lobby, "league_info/btns/btnStart_1/txtPrice").text);
			// Only the paid start button (price 1) shows; btnStart_0 is hidden.
			Assert.False(lobby.transform.Find("league_info/btns/btnStart_0").gameObject.activeSelf);
			Transform grid = lobby.transform.Find("league_info/rewards/reward_scrollview/grid");
			Assert.Equal("3", Label(grid, "item_1/txtCntWin").text);
			Assert.Equal("x900", Label(grid, "item_1/txtCntIcon").text);
			Assert.False(Shown(grid, "item_1/spGet"));

			// Three wins reach the second milestone: its reward is paid once and marked as taken.
			Tap(grid, "item_1");
			UIReward reward = Window<UIReward>();
			Assert.Equal("x 900", Label(reward, "item/txt").text);
			Assert.Equal(3900, Goods(GameServer.State.COIN));
			Assert.True(Run(() => Player.instance.m.totalCoin == 3900));
			Assert.True(Shown(grid, "item_1/spGet"));
			Tap(reward, "btnOK");
			Assert.True(Run(() => Find<UIReward>() == null));
			// A second tap on item_1, and a tap on item_3, pay nothing: the coins stay at 3900 and
			// the diamonds at their starting 30.
			Tap(grid, "item_1");
			Tap(grid, "item_3");
			Engine.RunFrames(30);
			Assert.Null(Find<UIReward>());
			Assert.Equal(3900, Goods(GameServer.State.COIN));
			Assert.Equal(30, Goods(GameServer.State.DIAMOND));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void LeagueRewardWindowListsTheWeeklyRewardsAndScores()
		{
			UIBattleLeague lobby = OpenLeague();
			Tap(lobby, "league_info/myInfo/btnQ");
			UIBattleReward window = Window<UIBattleReward>();
			// The win score is polled because the window fills in its labels after it opens.
			Assert.True(Run(() => Label(window, "Container_0/spScoreBg/win/txtScore").text == "30"));
			Assert.Equal("10", Label(window, "Container_0/spScoreBg/lose/txtScore").text);
			Assert.NotEqual("", Label(window, "Container_0/etc/txtRemainTime").text);
			Transform rows = window.transform.Find("Container_0/scrollview/grid");
			Assert.Equal(string.Format(Languages.instance.find("COMPETITION_RESULT_RANK1"), 1), Label(rows, "item_0/txtRank").text);
			// The second row covers ranks 2 to 10, joining two localized rank texts with " ~ ".
			Assert.Equal(string.Format(Languages.instance.find("COMPETITION_RESULT_RANK2"), 2) + " ~ " + string.Format(Languages.instance.find("COMPETITION_RESULT_RANK4"), 10), Label(rows, "item_1/txtRank").text);
			Assert.Equal("x50", Label(rows, "item_0/grid/spItem00/txtCnt").text);
			// Reward counts are written with a thousands separator.
			Assert.Equal("x3,000", Label(rows, "item_2/grid/spItem00/txtCnt").text);
			Tap(window, "Container_0/foundation/btnClose");
			Assert.True(Run(() => Find<UIBattleReward>() == null));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void LeagueStartWithoutHeartsIsRefusedAndTheLobbyClosesToTheStoryWorld()
		{
			lock (server.stateLock)
				server.state.goods[GameServer.State.HEART] = 0;
			UIBattleLeague lobby = OpenLeague();
			Tap(lobby, "league_info/btns/btnStart_1");
			DialogueBaseWindow dialog = Window<DialogueBaseWindow>();
			Assert.Equal(Languages.instance.find("LACK_OF_HEART_STAY"), Label(dialog, "txtValue").text);
			Tap(dialog, "btnOK");
			Assert.True(Run(() => Find<DialogueBaseWindow>() == null));
			lock (server.stateLock)
				Assert.Empty(server.state.matches);
			// The refusal costs no coins.
			Assert.Equal(3000, Goods(GameServer.State.COIN));

			Tap(lobby, "foundation/btnClose");
			Assert.True(Run(() => loaded == "STORYWORLD"));
			StoryWorld();
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void BattleWorldOpensFromTheStoryWorldAndItsStageCardLeadsToTheStage()
		{
			lock (server.stateLock)
			{
				// Stages 1 to 14 are cleared, so stage 15 is the active one.
				server.state.stages[1] = new GameServer.StageRecord { grade = 3, score = 1000 };
				for (int i = 2; i < 15; i++)
					server.state.stages[i] = new GameServer.StageRecord { grade = 2, score = 1000 };
			}
			StoryWorldMenu menu = OpenStoryWorld();
			// The world's last stage, now the active one, pays the world's clear reward: its marker is on the map.
			BaseItemReward marker = Find<BaseItemReward>();
			Assert.Equal(15, marker.param["stageIndex"]);
			Assert.Equal("ic_item_14", marker.transform.Find("spIcon").GetComponent<UISprite>().spriteName);
			Assert.True(Shown(marker.transform, "complete"));
			Tap(menu, "btn_battleworld");
			Assert.True(Run(() => loaded == "BATTLEWORLD"));
			WorldMap3D map = Window<WorldMap3D>(300);
			// The map is ready once it holds at least 15 map objects.
			Assert.True(Run(() => map.GetComponentsInChildren<WorldMapObject>().Length >= 15));
			Transform stages = map.transform.Find("stages");
			Assert.Equal(15, stages.childCount);
			// Children are numbered from 0 (stage_1 shows "2" and stage_14 opens stage 15), so
			// child stage_k stands for stage k + 1.
			Assert.Equal("2", stages.Find("stage_1/txt").GetComponent<TMPro.TextMeshPro>().text);
			Assert.Equal("3000", Label(map, "ui/camera/userStatusPanel/coin/txtValue").text);

			UICamera.Tap(stages.Find("stage_14").gameObject);
			StageDetailWindow card = Window<StageDetailWindow>();
			Assert.Equal("15", Label(card, "foundation/txtStage").text);
			Tap(card, "btnStart");
			UIStageReady ready = Window<UIStageReady>();
			UILabel title = Label(ready, "container_0/foundation/frame/spWindowTitle/spBg/Label_Stage");
			Assert.True(Run(() => title.text == Languages.instance.find("STAGE_TITLE") + " 15"));
			Assert.Equal("5", Label(ready, "container_0/ContainerStageInfo/specialReward/contentBg/Label").text);
			// Opening the ready window also closes the stage card.
			Assert.Null(Find<StageDetailWindow>());
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void BattleWorldListsTheWorldsAndATappedWorldShowsItsFirstStage()
		{
			// All 110 stages are cleared with one star each.
			lock (server.stateLock)
				for (int i = 1; i <= 110; i++)
					server.state.stages[i] = new GameServer.StageRecord { grade = 1, score = 100 };
			SceneChanger.instance.change(SCENE.BATTLEWORLD, true, false);
			WorldMap3D map = Window<WorldMap3D>(300);
			WorldShortcut shortcut = null;
			// The wait lasts until the shortcut exists and its list has three world labels.
			Assert.True(Run(() => (shortcut = map.GetComponentsInChildren<WorldShortcut>().FirstOrDefault()) != null && shortcut.GetComponentsInChildren<UILabel>().Count(l => l.name == "txtWorld") == 3));
			Transform list = shortcut.transform.Find("scrollview");
			// Worlds are listed in descending order.
			Assert.Equal(new[] { "10", "9", "8" }, new[] { 0, 1, 2 }.Select(i => Label(list, "item_" + i + "/txtWorld").text));
			Assert.True(list.Find("item_1/lock").gameObject.activeSelf);
			Assert.Equal("5/45", Label(list, "item_2/txtStar").text);
			Assert.True(list.Find("item_2/current").gameObject.activeSelf);

			Tap(map, "ui/camera/btnToggle_open");
			// Opening the shortcut makes it MonoContainerManager's current container, and its
			// close button clears that.
			Assert.Same(shortcut, MonoContainerManager.instance.current());
			Tap(shortcut, "scrollview/btnToggle_close");
			Assert.True(Run(() => MonoContainerManager.instance.current() == null));
			UICamera.Tap(list.Find("item_1").gameObject);
			// A tap on the locked world (item_1) opens no stage card.
			Engine.RunFrames(30);
			Assert.Null(Find<StageDetailWindow>());
			UICamera.Tap(list.Find("item_2").gameObject);
			// The current world's tap opens the card for stage 106.
			Assert.Equal("106", Label(Window<StageDetailWindow>(), "foundation/txtStage").text);
			Dump();
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// Adds Escape to the keys released this frame, then runs one frame so the game reads it.
		/// </summary>
		static void PressBack()
		{
			Input.keysUp.Add(KeyCode.Escape);
			Engine.RunFrames(1);
		}

		[Fact]
		public void TheBackKeyLeavesTheQuestWorldForTheDailyWorldAndTheOthersForTheStoryWorld()
		{
			OpenQuestWorld();
			PressBack();
			// Going back from the quest world leads to the daily world, not to the story world.
			Assert.True(Run(() => loaded == "EVERYDAY"));
			UIEveryday everyday = Window<UIEveryday>(300);
			// The daily world must be filled and done loading before the next back key, or the key
			// could be read while it is still loading.
			Assert.True(Run(() => Entry(everyday, "BINGO") != null && !PreLoader.instance.isMiniLoading()));
			PressBack();
			Assert.True(Run(() => loaded == "STORYWORLD"));

			// Passes in the story world just entered, so OpenLeague does not start a second scene
			// change.
			OpenLeague(StoryWorld());
			PressBack();
			// Going back from the league leads straight to the story world.
			Assert.True(Run(() => loaded == "STORYWORLD"));
			StoryWorld();
			Dump();
			Assert.Empty(Engine.errors);
		}
	}
}
