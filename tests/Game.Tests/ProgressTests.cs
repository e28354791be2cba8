/*
 * Drives the story world and its progress windows against the in-process game server. Each test
 * seeds server.state under server.stateLock or builds a WindowParam, opens the menu through
 * OpenStoryWorld or shows a window directly, taps UI paths, and uses Run until a condition holds.
 * It then checks the labels, the server's goods and records, and the client's Player.instance.m
 * against each other. Every test ends by requiring Engine.errors to be empty, so any error logged
 * along the way fails it even when the visible result looks right.
 */
using System;
using System.Linq;
using Evrera;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// The story world and what the player progresses by from it: missions, the daily, time, star
	/// and treasure rewards, the tutorial and the options.
	/// </summary>
	public class ProgressTests : StoryWorldTest
	{

		/// <summary>
		/// Every test starts from an emptied and reset local cache, no tutorial step, and touch and
		/// NGUI buttons enabled, so whatever an earlier test stored or left switched off does not
		/// change what this one's windows show.
		/// </summary>
		public ProgressTests(ITestOutputHelper output) : base(output)
		{
			LocalCache.instance.delete(true);
			LocalCache.instance.reset();
			TutorialManager.instance.StartTutorialStep(TutorialStep.NONE);
			TouchConfig.enable = true;
			ButtonForNGUI.globalEnable = true;
		}

		/// <summary>
		/// Plays the story world as the host does and waits for its menu.
		/// </summary>
		static StoryWorldMenu OpenStoryWorld()
		{
			// Builds the scene by hand as a placeholder root carrying SceneStoryMode, instead of
			// going through a scene loader, so tests that replace Engine.sceneLoader can still
			// open the world.
			GameObject root = new GameObject("STORYWORLD");
			root.isPlaceholder = true;
			root.AddComponent<SceneStoryMode>();
			StoryWorldMenu menu = null;
			// The lambda assigns menu on each probe, so the returned menu is the one that passed
			// the check. TouchConfig.enable is part of the check because taps made before input is
			// enabled would be lost.
			Assert.True(Run(() => (menu = Find<StoryWorldMenu>()) != null && menu.initialized && TouchConfig.enable));
			Engine.RunFrames(2);
			return menu;
		}

		[Fact]
		public void StoryWorldShowsThePlayersGoods()
		{
			// Seeded before the menu opens so the menu's first load already reads these amounts.
			lock (server.stateLock)
			{
				server.state.goods[GameServer.State.COIN] = 1234;
				server.state.goods[GameServer.State.DIAMOND] = 56;
			}
			OpenStoryWorld();
			Engine.RunFrames(30);

			// Exactly one root may hold the menu, so opening the world did not build it twice.
			Assert.Single(Engine.Roots, r => r.GetComponentsInChildren<StoryWorldMenu>().Length > 0);
			UserStatusPanel panel = Find<UserStatusPanel>();
			Assert.Equal("1234", Label(panel, "coin/txtValue").text);
			Assert.Equal("56", Label(panel, "diamond/txtValue").text);
			// Hearts are not seeded here, so "5" is what the server's starting state gives.
			Assert.Equal("5", Label(panel, "heart/txtValue").text);
			// The client's own total must match what the coin label shows, not just the label.
			Assert.Equal(1234, Player.instance.m.totalCoin);
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void MissionsClaimADailyQuestReward()
		{
			// Three plays counted on the server are what this test expects to make the quest
			// titled NAME_DM_1 claimable.
			lock (server.stateLock)
				server.state.countUp("play", 3);
			StoryWorldMenu menu = OpenStoryWorld();

			Tap(menu, "btn_achieve2018");
			UIMissions missions = null;
			Assert.True(Run(() => (missions = Find<UIMissions>()) != null && missions.GetComponentsInChildren<UILabel>().Any(l => l.text == Languages.instance.find("NAME_DM_1"))));
			Assert.True(missions.transform.Find("tab_0/iconN").gameObject.activeSelf);
			// The row is the label's grandparent, which holds the row's btnReceive button.
			Transform row = missions.GetComponentsInChildren<UILabel>().First(l => l.text == Languages.instance.find("NAME_DM_1")).transform.parent.parent;
			Tap(row, "btnReceive");
			// Coins start at 3000 in this setup, so the daily reward here is 300 (3000 + 300 =
			// 3300). The server's count and the client's total must both reach it.
			Assert.True(Run(() => Goods(GameServer.State.COIN) == 3300 && Player.instance.m.totalCoin == 3300));
			Engine.RunFrames(5);

			Assert.Equal("3300", Label(Find<UserStatusPanel>(), "coin/txtValue").text);
			// Closed, the missions window leaves its mark on the mission button: the owned character's achievement is still to take.
			Assert.False(menu.transform.Find("btn_achieve2018/iconN").gameObject.activeSelf);
			// The claim also opens a PresentWindow, which has to be dismissed before the missions
			// window can be closed.
			Tap(Window<PresentWindow>(), "btnOK");
			Assert.True(Run(() => Find<PresentWindow>() == null));
			Tap(missions, "foundation/btnClose");
			Assert.True(Run(() => Find<UIMissions>() == null));
			Assert.True(menu.transform.Find("btn_achieve2018/iconN").gameObject.activeSelf);
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void MissionsClaimingWhatTheServerHasNoRewardForShowsTheErrorDialog()
		{
			// Same setup as the claim test: three counted plays make the quest claimable.
			lock (server.stateLock)
				server.state.countUp("play", 3);
			StoryWorldMenu menu = OpenStoryWorld();
			Tap(menu, "btn_achieve2018");
			UIMissions missions = Window<UIMissions>();
			string title = Languages.instance.find("NAME_DM_1");
			Assert.True(Run(() => missions.GetComponentsInChildren<UILabel>().Any(l => l.text == title)));
			Transform row = missions.GetComponentsInChildren<UILabel>().First(l => l.text == title).transform.parent.parent;

			// Claimed meanwhile on another device: the server answers NO_DAILY_MISSION_REWARD_EXISTS.
			lock (server.stateLock)
				server.state.rewarded.Add("daily:1@" + GameServer.State.today());
			Tap(row, "btnReceive");
			DialogueBaseWindow dialog = Window<DialogueBaseWindow>();
			Assert.False(string.IsNullOrEmpty(Label(dialog, "txtValue").text));
			// A refused claim changes neither the server's coins nor the client's total, which
			// both stay at the starting 3000.
			Assert.Equal(3000, Goods(GameServer.State.COIN));
			Assert.Equal(3000, Player.instance.m.totalCoin);

			// Opened again, the claimed quest shows as complete and sends nothing.
			Tap(dialog, "btnOK");
			Assert.True(Run(() => Find<DialogueBaseWindow>() == null));
			Tap(missions, "foundation/btnClose");
			Assert.True(Run(() => Find<UIMissions>() == null));
			Tap(menu, "btn_achieve2018");
			missions = Window<UIMissions>();
			Assert.True(Run(() => missions.GetComponentsInChildren<UILabel>().Any(l => l.text == title)));
			row = missions.GetComponentsInChildren<UILabel>().First(l => l.text == title).transform.parent.parent;
			Assert.True(row.Find("btnReceive/txtComplete").gameObject.activeSelf);
			// With the quest marked complete, a second tap must not reach the server; 30 frames
			// with no error dialog is the evidence.
			Tap(row, "btnReceive");
			Engine.RunFrames(30);
			Assert.Null(Find<DialogueBaseWindow>());
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void MissionExplainWindowShowsTheStagesMissionAndClosesOnATouch()
		{
			WindowParam param = new WindowParam();
			param["type"] = "Boss";
			// A limit of 95 is shown as minutes and seconds: 95 = 1 × 60 + 35, so the label reads
			// "01:35".
			param["limit"] = 95;
			param["bossHP"] = 1200;
			WindowsManager.instance.dialogue<MissionExplainWindow>("ui/ui_missionExplainWindow", param, true);
			MissionExplainWindow w = Window<MissionExplainWindow>();
			Assert.True(Run(() => Label(w, "Container_0/BossMission/Icon/LabelTime").text == "01:35"));
			Assert.Equal("1200", Label(w, "Container_0/BossMission/BossHP/LabelHP").text);
			// A boss mission hides the normal mission panel.
			Assert.False(w.transform.Find("Container_0/NormalMission").gameObject.activeSelf);
			Tap(w, "Container_0/ContainerWindow");
			Assert.True(Run(() => Find<MissionExplainWindow>() == null));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TimeRewardGivesAPrizeThenCountsDownAnHour()
		{
			StoryWorldMenu menu = OpenStoryWorld();
			Assert.Equal(Languages.instance.find("GET_READY"), Label(menu, "btn_timereward2018/txtTime").text);
			// The prize's kind is not fixed, so the total of six goods is compared before and
			// after rather than any single one.
			int before = Goods(GameServer.State.COIN) + Goods(GameServer.State.DIAMOND) + Goods(GameServer.State.HEART) + Goods("IT0001") + Goods("IT0002") + Goods("IT0003");

			Tap(menu, "btn_timereward2018");
			TimeRewardCan can = Window<TimeRewardCan>();
			Assert.True(Run(() => can.transform.Find("btnClose").gameObject.activeSelf));
			Assert.StartsWith("x ", Label(can, "spItem/txtItem").text);
			Assert.True(Goods(GameServer.State.COIN) + Goods(GameServer.State.DIAMOND) + Goods(GameServer.State.HEART) + Goods("IT0001") + Goods("IT0002") + Goods("IT0003") > before);
			Assert.NotEqual(0, Player.instance.m.nextFreeItemSpinAt);

			Tap(can, "btnClose");
			Assert.True(Run(() => Find<TimeRewardCan>() == null));
			Engine.RunFrames(2);
			// The pattern accepts 01:00:00 or any 00:59:xx, because a second may pass between the
			// claim and this read.
			Assert.Matches("^(01:00:00|00:59:[0-9]{2})$", Label(menu, "btn_timereward2018/txtTime").text);

			// While it counts down, the button sends nothing.
			lock (server.stateLock)
				server.state.nextFreeItemSpinAt = 0;
			Tap(menu, "btn_timereward2018");
			Engine.RunFrames(30);
			Assert.Null(Find<TimeRewardCan>());
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void StarRewardNeedsTheStarsAndGivesAPrize()
		{
			StoryWorldMenu menu = OpenStoryWorld();
			// No stage is cleared, so the label reads 0 of the 10 stars needed, and the tap that
			// follows opens nothing.
			Assert.Equal("0/10", Label(menu, "btn_starsreward2018/txtStar").text);
			Tap(menu, "btn_starsreward2018");
			Engine.RunFrames(30);
			Assert.Null(Find<UIStarReward>());

			// Resets the engine so the menu is built again and reads the stages seeded next.
			Engine.Reset();
			lock (server.stateLock)
			{
				// Four stages at grade 3 give 12 stars, which meets the 10 required, so the button
				// shows GET_READY.
				for (int stage = 1; stage <= 4; ++stage)
					server.state.stages[stage] = new GameServer.StageRecord { grade = 3, score = 1000 };
			}
			menu = OpenStoryWorld();
			Assert.Equal(Languages.instance.find("GET_READY"), Label(menu, "btn_starsreward2018/txtStar").text);
			Tap(menu, "btn_starsreward2018");
			UIStarReward w = Window<UIStarReward>();
			Assert.True(Run(() => w.transform.Find("btnClose").gameObject.activeSelf));
			Assert.Equal(Languages.instance.find("STAR_REWARD"), Label(w, "txtMsg").text);
			Assert.Equal(20, Player.instance.m.starRequireNum);
			Tap(w, "btnClose");
			Assert.True(Run(() => Find<UIStarReward>() == null));
			Engine.RunFrames(2);
			// After the claim the requirement rises to 20 while the stars stay at 12, giving
			// "12/20".
			Assert.Equal("12/20", Label(menu, "btn_starsreward2018/txtStar").text);
			Dump();
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The story world's treasure box shop with the keys given, once it lists its boxes.
		/// </summary>
		TreasureboxShop OpenTreasureboxShop(int keys)
		{
			// Keys are set before the world opens so the shop's key count reads them. The wait on
			// BtnBox1's "x10" marks that the box list has loaded.
			lock (server.stateLock)
				server.state.goods[GameServer.State.TREASURE_KEY] = keys;
			Tap(OpenStoryWorld(), "btn_treasurebox");
			TreasureboxShop shop = Window<TreasureboxShop>();
			Assert.True(Run(() => Label(shop, "Container_0/BtnBox1/Lebel_ItemNum").text == "x10"));
			return shop;
		}

		[Fact]
		public void TreasureBoxOpensWithKeysAndRefusesWithoutEnough()
		{
			TreasureboxShop shop = OpenTreasureboxShop(5);
			Assert.Equal("5", Label(shop, "Container_0/MyKey/Lebel_ItemNum").text);

			// The gold box needs 10 keys: a dialog says so and nothing is sent.
			Tap(shop, "Container_0/BtnBox1");
			DialogueBaseWindow notEnough = Window<DialogueBaseWindow>();
			Assert.Equal(Languages.instance.find("NOT_ENOUGH_KEY"), Label(notEnough, "txtValue").text);
			Tap(notEnough, "btnOK");
			Assert.True(Run(() => Find<DialogueBaseWindow>() == null));
			Assert.Equal(5, Goods(GameServer.State.TREASURE_KEY));

			// This box takes the 5 keys after its confirmation, leaving 0 on both the server and
			// the shop's label.
			Tap(shop, "Container_0/BtnBox2");
			Dialogue2ButtonWindow ask = Window<Dialogue2ButtonWindow>();
			Tap(ask, "btnOK");
			Assert.True(Run(() => Goods(GameServer.State.TREASURE_KEY) == 0));
			Assert.True(Run(() => Label(shop, "Container_0/MyKey/Lebel_ItemNum").text == "0"));
			// A larger wait is passed here than in most Window calls, because the prize window
			// opens only after the server has answered.
			UIPrize prize = Window<UIPrize>(120);
			Assert.True(Run(() => Label(prize, "txtTitle").text == "BOX PRIZE"));
			Assert.False(string.IsNullOrEmpty(Label(prize, "txtPrizeName").text));
			Tap(prize, "btnOK");
			Assert.True(Run(() => Find<UIPrize>() == null));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TreasureBoxCharacterPrizeShowsAsTheCharacter()
		{
			TreasureboxShop shop = OpenTreasureboxShop(20);

			// Wooden boxes until one holds a character, which the prize window shows as a character, not as an item.
			UIPrize prize = null;
			// Opens wooden boxes at most ten times, stopping as soon as a prize window hides its
			// item child, which is how it shows a character. Each later pass first closes the
			// previous prize.
			for (int i = 0; i < 10 && (prize == null || prize.transform.Find("item").gameObject.activeSelf); i++)
			{
				if (prize != null)
					Tap(prize, "btnOK");
				Assert.True(Run(() => Find<UIPrize>() == null));
				Tap(shop, "Container_0/BtnBox3");
				Tap(Window<Dialogue2ButtonWindow>(), "btnOK");
				prize = Window<UIPrize>(120);
			}
			// If ten boxes gave no character, the item is still shown and this fails. The
			// character must also be recorded on the server.
			Assert.False(prize.transform.Find("item").gameObject.activeSelf);
			Assert.Equal(Languages.instance.findCharacterName("CHARACTER_21"), Label(prize, "txtPrizeName").text);
			lock (server.stateLock)
				Assert.True(server.state.characters.ContainsKey(21));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void DailyAndWeeklyCheckShowTodaysRewardAndCloseOnReceive()
		{
			WindowParam param = new WindowParam();
			param["DailyTotal"] = 7;
			param["Today"] = 3;
			param["EventStart"] = "2026.12.01";
			param["EventEnd"] = "2026.12.31";
			// Day n gives n × 100 coins, and only days before the third are marked shown.
			for (int day = 1; day <= 7; ++day)
			{
				param["Day_" + day] = day;
				param["Item_" + day] = GameServer.State.COIN;
				param["Amount_" + day] = day * 100;
				param["Show_" + day] = day < 3;
			}
			WindowsManager.instance.show<DailyCheckWindow>("ui/ui_dailyCheck", param);
			DailyCheckWindow daily = Window<DailyCheckWindow>();
			// Today is 3, so the receive button shows day 3's amount, 300. Day 7's cell shows 700.
			Assert.True(Run(() => Label(daily, "Container_1/Button_Receive/Lebel_ItemNum").text == "x300"));
			Assert.Equal("x700", Label(daily, "Container_1/DailyCheck/Day_7/Lebel_ItemNum").text);
			Tap(daily, "Container_1/Button_Receive");
			Assert.True(Run(() => Find<DailyCheckWindow>() == null));

			// The same parameters are reused for the weekly window with today at 5 (x500) and a
			// total of 5 days, so a sixth day's cell is hidden.
			param["Today"] = 5;
			param["DailyTotal"] = 5;
			WindowsManager.instance.show<WeeklyCheckWindow>("ui/ui_weeklyCheck", param);
			WeeklyCheckWindow weekly = Window<WeeklyCheckWindow>();
			Assert.True(Run(() => Label(weekly, "Container_1/Button_Receive/Lebel_ItemNum").text == "x500"));
			// The event time label shows the event's end only.
			Assert.Equal("2026.12.31", Label(weekly, "Container_1/LabelEventTime").text);
			Assert.False(weekly.transform.Find("Container_1/DailyCheck/Day_6").gameObject.activeSelf);
			Tap(weekly, "Container_1/Button_Receive");
			Assert.True(Run(() => Find<WeeklyCheckWindow>() == null));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void BattleTutorialRunsFromTheStoryWorldAndIsRecordedOnce()
		{
			lock (server.stateLock)
			{
				// Grade 1 on stages 1 to 15 is enough for the player's active stage to become 16.
				for (int stage = 1; stage <= 15; ++stage)
					server.state.stages[stage] = new GameServer.StageRecord { grade = 1, score = 1000 };
			}
			string loaded = null;
			// The loader only records the scene name, so the test sees where the skip leads
			// without building that scene.
			Engine.sceneLoader = name => loaded = name;
			StoryWorldMenu menu = OpenStoryWorld();
			Assert.Equal(16, Player.instance.m.activeStage);

			Tap(menu, "scrollpanel/scrollview/grid/stage_0");
			UITutorialIngame tutorial = Window<UITutorialIngame>();
			Tap(tutorial, "container_0/btnSkip");
			Assert.True(Run(() => loaded != null));
			Assert.Equal("BATTLEWORLD", loaded);
			Assert.True(TutorialManager.instance.isComplete(TutorialStep.BATTLE));
			lock (server.stateLock)
				Assert.Equal(new[] { "50" }, server.state.tutorials.ToArray());
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TutorialReplayListLaunchesTheTutorialThatACellNames()
		{
			// Every tutorial type from 1 to 51 is marked done in the local cache before the replay
			// list opens.
			for (int type = 1; type <= 51; ++type)
				LocalCache.instance.m.doneTutorials.Add(type.ToString());
			OpenStoryWorld();
			WindowsManager.instance.show<UITutorialAgain>("ui/ui_tutorialAgain", new WindowParam());
			UITutorialAgain replay = Window<UITutorialAgain>();
			Engine.RunFrames(5);
			// Picks the cell by its label text and taps the label's parent, the cell itself.
			UILabel cell = replay.GetComponentsInChildren<UILabel>().First(l => l.text == "깜빡이블록");
			UICamera.Tap(cell.transform.parent.gameObject);
			// The tutorial waits for the list to close.
			Tap(replay, "btnClose");
			Assert.Equal(TutorialStep.INGAME_BLINKBLOCK.ToString(), Window<UITutorialIngame>().param["step"]);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void OptionsSoundAndLanguageSurviveARestart()
		{
			OpenStoryWorld();
			WindowsManager.instance.show<UIOption>("ui/ui_option", new WindowParam());
			UIOption option = Window<UIOption>();
			Engine.RunFrames(2);
			// A BGM tap sets the stored music volume to zero.
			Tap(option, "btnBGM");
			Assert.Equal(0f, LocalCache.instance.m.bgmVolume);

			Tap(option, "btnLanguage");
			UISelectLanguage select = Window<UISelectLanguage>();
			// The fourth language button selects Korean, and the test checks that Languages
			// switches to it.
			Tap(select, "Container_0/grid/btn_3");
			Tap(select, "Container_0/btnOk");
			Assert.True(Run(() => Find<UISelectLanguage>() == null));
			Assert.Equal(LanguageType.ko, Languages.instance.language);

			// A restart: the statics that hold the cache and the language go, and load from the file again.
			DropCacheStatics();
			Assert.Equal("ko", LocalCache.instance.m.selectNation);
			Assert.Equal(0f, LocalCache.instance.m.bgmVolume);
			Assert.Equal(LanguageType.ko, Languages.instance.language);
			Dump();
			Assert.Empty(Engine.errors);

			// Deletes the stored options and drops the statics again, so tests run after this one
			// do not start in Korean with the music muted.
			LocalCache.instance.delete(true);
			DropCacheStatics();
		}

		static void DropCacheStatics()
		{
			// Clears the private static _instance fields through reflection. The asserts after a
			// call rely on the next .instance access building a new object from what was stored.
			typeof(LocalCache).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
			typeof(Languages).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		}

		[Fact]
		public void MissionsClaimAnAchievementReward()
		{
			// Stage 1 cleared at grade 2 is the progress this test expects to make the achievement
			// titled NAME_ACV_1 claimable on the second tab.
			lock (server.stateLock)
				server.state.stages[1] = new GameServer.StageRecord { grade = 2, score = 1000 };
			StoryWorldMenu menu = OpenStoryWorld();
			Tap(menu, "btn_achieve2018");
			UIMissions missions = Window<UIMissions>();
			Tap(missions, "tab_1");
			string title = Languages.instance.find("NAME_ACV_1");
			Assert.True(Run(() => missions.GetComponentsInChildren<UILabel>().Any(l => l.text == title)));
			Assert.Equal("All clear", Label(missions, "achieveTotalProgress/txtTitle").text);
			Transform row = missions.GetComponentsInChildren<UILabel>().First(l => l.text == title).transform.parent.parent;
			Tap(row, "btnReceive");
			// From the starting 3000 coins, the achievement gives 500, for 3500 on the server and
			// in the client's total.
			Assert.True(Run(() => Goods(GameServer.State.COIN) == 3500 && Player.instance.m.totalCoin == 3500));
			// The same row must switch its button to the completed mark.
			Assert.True(Run(() => missions.GetComponentsInChildren<UILabel>().Any(l => l.text == title && l.transform.parent.parent.Find("btnReceive/txtComplete").gameObject.activeSelf)));
			// The server counts exactly one claim of this achievement.
			lock (server.stateLock)
				Assert.Equal(1, server.state.total("achieve:1"));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void AdForARewardThatIsNeverShownRewardsNothing()
		{
			StoryWorldMenu menu = OpenStoryWorld();
			Tap(menu, "btn_ad");
			// The ad manager waits five seconds for a video to load.
			DialogueBaseWindow dialog = Window<DialogueBaseWindow>(300);
			Assert.Equal(Languages.instance.find("AD_FAIL"), Label(dialog, "txtValue").text);
			// The failure dialog must not leave the mini loading indicator running.
			Assert.False(PreLoader.instance.isMiniLoading());
			lock (server.stateLock)
				Assert.Equal(0, server.state.count("ad"));
			Assert.Equal(3000, Goods(GameServer.State.COIN));
			Dump();
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RewardPrizeAndTreasureWindowsShowTheGoods()
		{
			WindowParam param = new WindowParam();
			param["reward"] = new Api.STGoodsList { goodsType = GameServer.State.DIAMOND, amount = 10 };
			param["title"] = "TITLE";
			param["body"] = "BODY";
			WindowsManager.instance.show<UIReward>("ui/ui_reward", param, false, true);
			UIReward reward = Window<UIReward>();
			Assert.True(Run(() => Label(reward, "txtTitle").text == "TITLE"));
			Assert.Equal("BODY", Label(reward, "txtBody").text);
			Assert.Equal(Languages.instance.findItemName(GameServer.State.DIAMOND), Label(reward, "txtPrizeName").text);
			Tap(reward, "btnOK");
			Assert.True(Run(() => Find<UIReward>() == null));

			param = new WindowParam();
			param["goods"] = new Api.STGoodsList { goodsType = GameServer.State.COIN, amount = 12500 };
			WindowsManager.instance.show<UITreasureWindow>("ui/ui_treasureWindow", param, false, true);
			UITreasureWindow treasure = Window<UITreasureWindow>();
			Assert.True(Run(() => treasure.transform.Find("btnClose").gameObject.activeSelf));
			// The amount is formatted with the current culture's digit grouping, so the expected
			// text follows the culture rather than a fixed "12,500".
			Assert.Equal("x " + 12500.ToString("N0"), Label(treasure, "spItem/txtItem").text);
			Tap(treasure, "btnClose");
			Assert.True(Run(() => Find<UITreasureWindow>() == null));
			Dump();
			Assert.Empty(Engine.errors);
		}
	}
}
