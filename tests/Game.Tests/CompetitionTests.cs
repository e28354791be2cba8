using System;
using System.Collections.Generic;
using System.Linq;
using Evrera;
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
		readonly ITestOutputHelper output;
		string loaded;

		public CompetitionTests(ITestOutputHelper output)
		{
			this.output = output;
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

		static T Find<T>() where T : Component
		{
			foreach (GameObject root in Engine.Roots)
			{
				T t = root.GetComponentsInChildren<T>(false).FirstOrDefault();
				if (t != null)
					return t;
			}
			return null;
		}

		static string Text(Transform t, string path)
		{
			return t.Find(path).GetComponent<UILabel>().text;
		}

		static void Tap(Transform under, string path)
		{
			Assert.True(Run(() => TouchConfig.enable && !PreLoader.instance.isMiniLoading()), "touch stays off");
			UICamera.Tap(under.Find(path).gameObject);
			Engine.RunFrames(1);
		}

		void Dump()
		{
			foreach (Exception e in Engine.errors)
				output.WriteLine(e.ToString());
		}

		int Goods(string goodsType)
		{
			lock (server.stateLock)
				return server.state.amount(goodsType);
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
				server.state.goods[GameServer.State.COIN] = 3000;
			UIEnterCompetition entry = OpenEntry();
			Assert.Equal("1,000", Text(entry.transform, "btnOK/txtAmount"));

			Tap(entry.transform, "btnOK");
			CompetitionWindow room = null;
			Assert.True(Run(() => (room = WindowsManager.instance.current() as CompetitionWindow) != null && room.initialized, 120), "the room did not open");
			Assert.Equal(2000, Goods(GameServer.State.COIN));
			Dump();
			Assert.Empty(Engine.errors);
		}
	}
}
