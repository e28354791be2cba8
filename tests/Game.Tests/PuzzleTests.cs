using System.Collections.Generic;
using System.Linq;
using Evrera;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Puzzle play: a stage started from the story world, the board played by touch, its items,
	/// the end in the result window, and a boss stage.
	/// </summary>
	public class PuzzleTests : GameTest
	{
		/// <summary>
		/// Loads a scene as the engine's scene files would: a root object with the scene's own component.
		/// </summary>
		static void LoadScene(string name)
		{
			GameObject root = new GameObject(name);
			root.isPlaceholder = true;
			if (name == "STORYWORLD")
				root.AddComponent<SceneStoryMode>();
			else if (name == "PUZZLE")
				root.AddComponent<ScenePuzzleInter>();
		}

		/// <summary>
		/// The story world with the stages before the given one cleared.
		/// </summary>
		void OpenStoryWorld(int clearedStages)
		{
			lock (server.stateLock)
			{
				for (int i = 1; i <= clearedStages; i++)
					server.state.stages[i] = new GameServer.StageRecord { grade = 3, score = 1000 };
			}
			Engine.sceneLoader = LoadScene;
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
			Assert.True(Run(() => Object.FindObjectsOfType<Evrera.ButtonForNGUI2>().Length > 0));
		}

		static void TapStage(int stageNum)
		{
			UICamera.Tap(Object.FindObjectsOfType<Evrera.ButtonForNGUI2>().First(b => b.stageIndex == stageNum).gameObject);
			Engine.RunFrames(10);
		}

		/// <summary>
		/// Taps the stage in the story world, the ready window's item (by its slot, when given) and its
		/// start button, then plays until the board takes touches (skipping the stage's tutorial where one shows).
		/// </summary>
		void StartStage(int stageNum, string item = null)
		{
			OpenStoryWorld(stageNum - 1);
			TapStage(stageNum);
			UIStageReady ready = WindowsManager.instance.current() as UIStageReady;
			Assert.NotNull(ready);
			Assert.True(Run(() => ready.transform.Find("container_0/BtnSolo").gameObject.activeInHierarchy));
			if (item != null)
				UICamera.Tap(ready.transform.Find("container_0/ContainerItem/" + item).gameObject);
			UICamera.Tap(ready.transform.Find("container_0/BtnSolo").gameObject);
			Assert.True(Run(() => Object.FindObjectOfType<ScenePuzzle>() != null));
			Assert.True(Run(() => ScenePuzzle.Instance.State == GameState.Game || ScenePuzzle.Instance.State == GameState.Tutorial));
			if (ScenePuzzle.Instance.State == GameState.Tutorial)
			{
				Engine.RunFrames(5);
				UICamera.Tap(WindowsManager.instance.current().transform.Find("container_0/btnSkip").gameObject);
				Assert.True(Run(() => ScenePuzzle.Instance.State == GameState.Game));
			}
		}

		static int[,] Map(Dictionary<Grid, TileObject> tiles)
		{
			int[,] map = new int[13, 11];
			foreach (KeyValuePair<Grid, TileObject> t in tiles)
				map[t.Key.Column, t.Key.Row] = t.Value.FaceID;
			return map;
		}

		static bool Connects(int[,] map, Grid a, Grid b)
		{
			return !a.Equals(b) && map[a.Column, a.Row] == map[b.Column, b.Row]
				&& 2 <= new FindMapData(map, map[a.Column, a.Row], a, b).FindingPath().Count;
		}

		/// <summary>
		/// Two tiles of one face whose path connects (or, with connected false, does not).
		/// </summary>
		static Grid[] FindPair(Dictionary<Grid, TileObject> tiles, bool connected)
		{
			int[,] map = Map(tiles);
			foreach (Grid a in tiles.Keys)
			{
				foreach (Grid b in tiles.Keys)
				{
					if (!a.Equals(b) && map[a.Column, a.Row] == map[b.Column, b.Row] && Connects(map, a, b) == connected)
						return new Grid[] { a, b };
				}
			}
			return null;
		}

		static void TapItem(ItemType type)
		{
			UICamera.Tap(Object.FindObjectsOfType<BottomItemSlot>().First(s => s.ItemType == type).gameObject);
			Engine.RunFrames(3);
		}

		[Fact]
		public void TouchedTilesGoOnlyWhenTheirPathConnects()
		{
			StartStage(4);
			Dictionary<Grid, TileObject> tiles = Tiles();
			Assert.Equal(36, tiles.Count);

			TouchPair(tiles, FindPair(tiles, false));
			Assert.Equal(36, Tiles().Count);

			Grid[] pair = FindPair(tiles, true);
			TouchPair(tiles, pair);
			Dictionary<Grid, TileObject> left = Tiles();
			Assert.Equal(34, left.Count);
			Assert.False(left.ContainsKey(pair[0]) || left.ContainsKey(pair[1]));
			PuzzleTopNormalUI top = Object.FindObjectOfType<PuzzleTopNormalUI>();
			Assert.Equal("/34", top.transform.Find("textRemainTile").GetComponent<UILabel>().text);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TheHintShowsAPairThatConnects()
		{
			lock (server.stateLock)
				server.state.goods["IT0001"] = 2;
			StartStage(4);
			int[,] map = Map(Tiles());

			TapItem(ItemType.Hint);
			Assert.True(BoardManager.Instance.IsHint);
			// The hint plays one unit left of and 27 above each of the two tiles.
			Grid[] shown = Object.FindObjectsOfType<SpriteAnimationObject>()
				.Where(a => a.gameObject.activeInHierarchy && a.name.StartsWith("Prefab_item_hint"))
				.Select(a => new Grid(Mathf.RoundToInt((a.transform.localPosition.x + 1f) / 70f) + 1, Mathf.RoundToInt((a.transform.localPosition.y - 27f) / -81f) + 1))
				.ToArray();
			Assert.Equal(2, shown.Length);
			Assert.True(Connects(map, shown[0], shown[1]));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TheShuffleDealsTheSameFacesAnew()
		{
			lock (server.stateLock)
				server.state.goods["IT0002"] = 2;
			StartStage(4);
			Dictionary<Grid, int> before = Tiles().ToDictionary(t => t.Key, t => t.Value.FaceID);

			TapItem(ItemType.Shuffle);
			Assert.True(Run(() => !BoardManager.Instance.IsShuffling && Tiles().Values.All(t => !t.IsHiding())));
			Dictionary<Grid, int> after = Tiles().ToDictionary(t => t.Key, t => t.Value.FaceID);
			Assert.Equal(before.Keys.OrderBy(g => g.Column * 100 + g.Row), after.Keys.OrderBy(g => g.Column * 100 + g.Row));
			Assert.Equal(before.Values.OrderBy(f => f), after.Values.OrderBy(f => f));
			Assert.Contains(before, t => after[t.Key] != t.Value);
			Assert.NotNull(FindPair(Tiles(), true));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void AClearedBoardEndsInTheResultWindowWithTheSavedScoreAndTheReviewStageAsksForAnOpinion()
		{
			// The score booster is equipped, and the friends' best on the stage is below any clear.
			lock (server.stateLock)
			{
				server.state.goods["IT1005"] = 1;
				server.state.friends.ForEach(f => f.score = 0);
			}
			StartStage(GameServer.Server.REVIEW_STAGE, "Item3");
			Assert.Equal(0, Goods("IT1005"));
			for (int n = 0; n < 60 && Tiles().Count > 0; n++)
			{
				Dictionary<Grid, TileObject> tiles = Tiles();
				Grid[] pair = FindPair(tiles, true);
				if (pair == null)
					Engine.RunFrames(30);
				else
					TouchPair(tiles, pair);
			}
			Assert.Empty(Tiles());
			// Heading the friends' ranking first shows its prize before the result.
			UIPrize prize = null;
			Assert.True(Run(() => (prize = WindowsManager.instance.current() as UIPrize) != null && prize.initialized));
			Assert.Equal("x 1", Text(prize.transform, "item/txt"));
			Assert.Equal(31, Goods(GameServer.State.DIAMOND));
			UICamera.Tap(prize.transform.Find("btnOK").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is ResultStageClearWindow));

			GameServer.StageRecord record = server.state.stages[4];
			Assert.True(0 < record.score);
			Transform result = WindowsManager.instance.current().transform;
			UILabel score = result.Find("Container_0/Top/Score/Label").GetComponent<UILabel>();
			// The booster's step runs: its effect, then the score with the booster's part.
			Assert.True(Run(() => result.Find("Container_0/Top/Score/boosterPos").childCount > 0));
			Assert.True(Run(() => score.text == record.score.ToString("N0")));
			// The clear time that the puzzle hands over counts up in minutes and seconds.
			UILabel sec = result.Find("Container_0/Top/Time/LabelSec").GetComponent<UILabel>();
			UILabel min = result.Find("Container_0/Top/Time/LabelSec/LabelCol/LabelMin").GetComponent<UILabel>();
			Assert.True(Run(() => int.Parse(min.text) * 60 + int.Parse(sec.text) > 0));

			UICamera.Tap(result.Find("Container_0/foundation/btnClose").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is UIUserOpinionSelect));
			UICamera.Tap(WindowsManager.instance.current().transform.Find("Container_1/btnOpinion").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is UIUserOpinionWindow));
			Transform opinion = WindowsManager.instance.current().transform;
			// As typing does: the field's value changes and its label shows the text.
			opinion.Find("Container_1/UI_InputMsg").GetComponent<UIInput>().value = "Fun";
			UICamera.Tap(opinion.Find("Container_1/Button_Send").gameObject);
			Assert.True(Run(() => server.state.total("help") == 1));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void AGameWithTheTreasureKeyDealsAGoldenKeyPairAndNoMatchSkillPair()
		{
			// Every third game may win the key.
			lock (server.stateLock)
				server.state.countUp("play", 2);
			StartStage(4);
			Assert.True(SharedIngameData.instance.m_bIsTreasureKey);
			List<TileType> types = Tiles().Values.Select(t => t.TileType).ToList();
			Assert.Equal(2, types.Count(t => t == TileType.GoldenKey));
			Assert.DoesNotContain(types, t => t == TileType.Freeze || t == TileType.blind);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void TwoGoldenKeyEffectsInFlightBothEndAndGo()
		{
			StartStage(4);
			// Two golden-key pairs cleared within the 0.7 s flight: each pair sends its key effect.
			Vector3 at = Tiles().Values.First().transform.localPosition;
			EffectManager.Instance.PlayParticleByType(EffectType.GoldKey, new List<Vector3> { at });
			Engine.RunFrames(5);
			EffectManager.Instance.PlayParticleByType(EffectType.GoldKey, new List<Vector3> { at });
			Engine.RunFrames(60);
			Assert.Empty(EffectManager.Instance.GetComponentsInChildren<MoveEffect>(true));
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void ABossStageAttacksOnItsTimer()
		{
			StartStage(15);
			Assert.Equal(GameType.Boss, ScenePuzzle.Instance.GameType);
			PuzzleTopBossUI_new top = Object.FindObjectOfType<PuzzleTopBossUI_new>();
			Spine.Unity.SkeletonAnimation boss = top.transform.Find("BossSpine").GetComponent<SpineAnim>().skeletonAnimation;

			// The boss's attacks come every 10 and every 15 seconds.
			float start = Time.time;
			Assert.False(Run(() => boss.AnimationName == "attack", 270));
			Assert.True(Run(() => boss.AnimationName == "attack", 200));
			Assert.InRange(Time.time - start, 10f, 15.5f);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void RunningOutOfTimeOffersMoreTimeThenEndsFailed()
		{
			StartStage(4);
			Assert.True(Run(() => WindowsManager.instance.current() is TimeExtendChanceWindow, 3600));
			MonoWindow offer = WindowsManager.instance.current();
			UICamera.Tap(offer.transform.Find("Container_0/Btn20Sec").gameObject);
			Engine.RunFrames(10);
			UICamera.Tap(WindowsManager.instance.current().transform.Find("btnOK").gameObject);
			Assert.True(Run(() => ScenePuzzle.Instance.State == GameState.Game));
			// Twenty seconds bought with ten diamonds.
			Assert.Equal(20, server.state.amount(GameServer.State.DIAMOND));
			float resumed = Time.time;
			Assert.True(Run(() => WindowsManager.instance.current() is TimeExtendChanceWindow, 900));
			Assert.InRange(Time.time - resumed, 19f, 23f);

			UICamera.Tap(WindowsManager.instance.current().transform.Find("Container_0/foundation/btnClose").gameObject);
			Assert.True(Run(() => WindowsManager.instance.current() is ResultStageFailedWindow));
			// The failed game is saved, and no record of the stage comes of it.
			Assert.True(Run(() => server.state.games.Count == 0));
			Assert.False(server.state.stages.ContainsKey(4));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// The day's first failed stage offers a bundle not bought yet: one for coins is bought, one of
		/// the store ends unpaid.
		/// </summary>
		[Theory]
		[InlineData("PCRM2")]
		[InlineData("PCRM1")]
		public void AFailedStageOffersABundle(string boughtBefore)
		{
			server.state.rewarded.Add("crm:" + boughtBefore);
			StartStage(4);
			Assert.True(Run(() => WindowsManager.instance.current() is TimeExtendChanceWindow, 3600));
			UICamera.Tap(WindowsManager.instance.current().transform.Find("Container_0/foundation/btnClose").gameObject);
			// The offer waits in the window queue until the result window closes: its retry shows the offer, then the ready window.
			MonoWindow failed = null;
			Assert.True(Run(() => (failed = WindowsManager.instance.current()) is ResultStageFailedWindow && failed.initialized));
			UICamera.Tap(failed.transform.Find("Container_1/Btns/BtnContinue").gameObject);
			UICrm crm = null;
			Assert.True(Run(() => (crm = Object.FindObjectOfType<UICrm>()) != null && crm.initialized));
			UICamera.Tap(crm.transform.Find("btnPurchase").gameObject);
			Assert.True(Run(() => Object.FindObjectOfType<UICrm>() == null));
			Assert.Equal(boughtBefore == "PCRM2" ? 2000 : 3000, server.state.amount(GameServer.State.COIN));
			Assert.Equal(boughtBefore == "PCRM2" ? 3 : 0, server.state.amount("IT1004"));
			Assert.Equal(30, server.state.amount(GameServer.State.DIAMOND));
			Assert.Empty(Engine.errors);
		}

		/// <summary>
		/// BoardManager's path rules: a pair connects along empty cells with at most two turns.
		/// </summary>
		[Theory]
		[InlineData(new[] { "A..A" }, true)]
		[InlineData(new[] { "BBBB", "AB.A", "BBBB" }, false)]
		[InlineData(new[] { "A..", "B..", "..A" }, true)]
		[InlineData(new[] { "AB..", "BBB.", "...A" }, true)]
		[InlineData(new[] { "ABBB", "BA.B", "BBBB" }, false)]
		[InlineData(new[] { "A.B.", "BBB.", "B.BB", "..BA" }, false)]
		public void PathRules(string[] rows, bool connects)
		{
			int[,] map = new int[13, 11];
			List<Grid> ends = new List<Grid>();
			for (int c = 0; c < rows.Length; c++)
			{
				for (int r = 0; r < rows[c].Length; r++)
				{
					if (rows[c][r] == '.')
						continue;
					// Each board is set in from the edge, where the path may also run.
					map[c + 1, r + 1] = rows[c][r] == 'A' ? 10 : 20;
					if (rows[c][r] == 'A')
						ends.Add(new Grid(r + 1, c + 1));
				}
			}
			Assert.Equal(connects, Connects(map, ends[0], ends[1]));
		}

		[Fact]
		public void ALockedStageOpensNothing()
		{
			OpenStoryWorld(3);
			TapStage(5);
			Assert.Null(WindowsManager.instance.current() as UIStageReady);
		}
	}
}
