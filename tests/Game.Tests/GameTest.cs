using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Evrera;
using UnityEngine;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts as the program does: a fresh engine, the game's statics as they are at start,
	/// no saved data, and a fresh server state; the server stand-in runs once for all tests on a free
	/// port of this machine.
	/// </summary>
	public abstract partial class GameTest
	{
		protected static GameServer.Server server;

		/// <summary>
		/// Where Dump writes the engine's errors; null in the tests that take no output.
		/// </summary>
		protected readonly ITestOutputHelper output;

		protected GameTest(ITestOutputHelper output) : this()
		{
			this.output = output;
		}

		protected GameTest()
		{
			if (server == null)
			{
				server = GameServer.Server.Start(0);
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
				Environment.SetEnvironmentVariable("GAME_MATCH_URL", server.MatchUrl);
				string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(data);
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
			}
			// The replies that the last test's requests still wait for arrive in its own world.
			Engine.RunFrames(3);
			lock (server.stateLock)
				server.state = new GameServer.State();
			Engine.Reset();
			Engine.errors.Clear();
			ResetGameStatics();
			foreach (string file in Directory.GetFiles(Application.persistentDataPath))
				File.Delete(file);
		}

		static List<KeyValuePair<FieldInfo, object>> startStatics;

		/// <summary>
		/// Puts every static field of the game's classes back as it was when the first test began:
		/// collections and the game's own objects are made anew, engine objects are dropped.
		/// </summary>
		static void ResetGameStatics()
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (startStatics == null)
			{
				startStatics = new List<KeyValuePair<FieldInfo, object>>();
				foreach (Type type in typeof(SCENE).Assembly.GetTypes())
				{
					if (type.ContainsGenericParameters)
						continue;
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (FieldInfo field in type.GetFields(flags))
					{
						if (!field.IsLiteral && !field.IsInitOnly)
							startStatics.Add(new KeyValuePair<FieldInfo, object>(field, Fresh(field.GetValue(null))));
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> start in startStatics)
				start.Key.SetValue(null, Fresh(start.Value));
		}

		static object Fresh(object value)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
				return value;
			if (value is UnityEngine.Object)
				return null;
			if (value is Array)
				return ((Array)value).Clone();
			if (value is ICollection)
			{
				ConstructorInfo copy = value.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(value));
				if (copy != null)
					return copy.Invoke(new[] { value });
			}
			if (value.GetType().Assembly == typeof(SCENE).Assembly && value.GetType().GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(value.GetType());
			return value;
		}

		/// <summary>
		/// Runs frames until done() holds; false when it never did.
		/// </summary>
		protected static bool Run(Func<bool> done, int maxFrames = 600)
		{
			return Engine.RunUntil(done, maxFrames);
		}

		/// <summary>
		/// Runs frames until done() holds, a few milliseconds apart: the match server and what another
		/// player sends answer in real time, not with the frames.
		/// </summary>
		protected static bool RunPaced(Func<bool> done, int maxFrames)
		{
			return Run(() =>
			{
				Thread.Sleep(2);
				return done();
			}, maxFrames);
		}

		/// <summary>
		/// The first active component of the type among the engine's roots, or null.
		/// </summary>
		protected static T Find<T>() where T : Component
		{
			foreach (GameObject root in Engine.Roots)
			{
				T t = root.GetComponentsInChildren<T>(false).FirstOrDefault();
				if (t != null)
					return t;
			}
			return null;
		}

		/// <summary>
		/// The text of the label at the path under t (which must be there).
		/// </summary>
		protected static string Text(Transform t, string path)
		{
			return t.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>
		/// The text of the message or question dialog on top, or null when none is open.
		/// </summary>
		protected static string DialogText()
		{
			MonoWindow top = WindowsManager.instance.current();
			return top is DialogueBaseWindow || top is Dialogue2ButtonWindow ? Text(top.transform, "txtValue") : null;
		}

		/// <summary>
		/// How much of the goods the server keeps for the player.
		/// </summary>
		protected int Goods(string goodsType)
		{
			lock (server.stateLock)
				return server.state.amount(goodsType);
		}

		/// <summary>
		/// Writes the engine's errors to the test's output.
		/// </summary>
		protected void Dump()
		{
			foreach (Exception e in Engine.errors)
				output.WriteLine(e.ToString());
		}

		/// <summary>
		/// The tiles on the board by their grid: BoardManager lays a tile at ((Row − 1) × 70, −(Column − 1) × 81).
		/// </summary>
		protected static Dictionary<Grid, TileObject> Tiles()
		{
			Dictionary<Grid, TileObject> tiles = new Dictionary<Grid, TileObject>();
			foreach (TileObject t in UnityEngine.Object.FindObjectsOfType<TileObject>())
			{
				if (!t.gameObject.activeInHierarchy || t.transform.parent == null || t.transform.parent.name != "PuzzleBoard")
					continue;
				Vector3 p = t.transform.localPosition;
				tiles[new Grid(Mathf.RoundToInt(p.x / 70f) + 1, Mathf.RoundToInt(p.y / -81f) + 1)] = t;
			}
			return tiles;
		}

		/// <summary>
		/// A touch on the tile's pixel: the board takes the pixel over the UI root's scale (screen height /
		/// active height), less half the screen and the board panel's place.
		/// </summary>
		protected static void Touch(TileObject tile)
		{
			float ratio = Screen.height / (float)Finder.find<UIRoot>("UI").activeHeight;
			Vector3 p = tile.transform.localPosition + tile.transform.parent.localPosition;
			Input.Touch(p.x * ratio + Screen.width / 2f, p.y * ratio + Screen.height / 2f);
			Engine.RunFrames(2);
		}

		/// <summary>
		/// The first two tiles of one face whose path connects, by the board's own path finder, or null.
		/// </summary>
		protected static Grid[] ConnectedPair(Dictionary<Grid, TileObject> tiles)
		{
			int[,] map = new int[13, 11];
			foreach (KeyValuePair<Grid, TileObject> t in tiles)
				map[t.Key.Column, t.Key.Row] = t.Value.FaceID;
			foreach (Grid a in tiles.Keys)
			{
				foreach (Grid b in tiles.Keys)
				{
					if (!a.Equals(b) && map[a.Column, a.Row] == map[b.Column, b.Row]
						&& 2 <= new FindMapData(map, map[a.Column, a.Row], a, b).FindingPath().Count)
						return new Grid[] { a, b };
				}
			}
			return null;
		}

		/// <summary>
		/// Touches the two tiles of the pair, one after the other, and lets the board take them.
		/// </summary>
		protected static void TouchPair(Dictionary<Grid, TileObject> tiles, Grid[] pair)
		{
			Touch(tiles[pair[0]]);
			Touch(tiles[pair[1]]);
			Engine.RunFrames(10);
		}
	}
}
