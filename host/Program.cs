using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: plays a scene of the game, follows its scene changes, and reads typed
/// lines: `frames N`, `tap PATH`, `touch X Y`, `show`. Ends at the end of its input.
/// </summary>
public static class Program
{
	static readonly Dictionary<string, string> sceneRoots = new Dictionary<string, string>
	{
		{ "INTRO", "Game.SceneIntro" },
		{ "STORYWORLD", "Game.SceneStoryMode" },
		{ "PUZZLE", "Game.ScenePuzzleInter" },
		{ "QUESTWORLD", "Game.QuestWorld.SceneQuestWorld" },
		{ "EVERYDAY", "Game.SceneEveryday" },
		{ "BATTLEWORLD", "Game.SceneWorldMap3D" },
		{ "EVENT_CUT", "Game.SceneEventCut" },
		{ "LEAGUE", "Game.SceneLeague" },
	};

	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "INTRO";
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
		{
			string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			GameServer.Server server = GameServer.Server.Start(string.IsNullOrEmpty(port) ? 0 : int.Parse(port));
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			Environment.SetEnvironmentVariable("GAME_MATCH_URL", server.MatchUrl);
		}
		Engine.sceneLoader = LoadScene;
		Game.SceneChanger.instance.change((SCENE)Enum.Parse(typeof(SCENE), scene), false, false);
		Engine.RunFrames(1);
		ShowAll();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			switch (words[0])
			{
				case "frames":
					Engine.RunFrames(int.Parse(words[1]));
					break;
				case "tap":
					GameObject go = FindPath(string.Join(" ", words.Skip(1)));
					if (go == null)
						Console.WriteLine("no object " + words[1]);
					else
					{
						UICamera.Tap(go);
						Engine.RunFrames(1);
					}
					break;
				case "touch":
					Input.Touch(float.Parse(words[1]), float.Parse(words[2]));
					Engine.RunFrames(2);
					break;
				case "show":
					ShowAll();
					break;
				default:
					Console.WriteLine("unknown command " + words[0]);
					break;
			}
		}
		return 0;
	}

	/// <summary>
	/// Makes the scene's root object with the scene's own component, as the engine's scene file would.
	/// </summary>
	static void LoadScene(string name)
	{
		Console.WriteLine("scene " + name);
		string typeName;
		Type type = sceneRoots.TryGetValue(name, out typeName) ? typeof(SCENE).Assembly.GetType(typeName) : null;
		GameObject root = new GameObject(name);
		root.isPlaceholder = true;
		if (type != null)
			root.AddComponent(type);
	}

	/// <summary>
	/// Walks existing objects only (a window's name is its asset path and holds '/'), so a wrong path
	/// finds nothing instead of making a placeholder.
	/// </summary>
	static GameObject FindPath(string path)
	{
		foreach (GameObject root in Engine.Roots)
		{
			if (!path.StartsWith(root.name) || (path.Length > root.name.Length && path[root.name.Length] != '/'))
				continue;
			Transform found = FindBelow(root.transform, path.Substring(Math.Min(path.Length, root.name.Length + 1)));
			if (found != null)
				return found.gameObject;
		}
		return null;
	}

	static Transform FindBelow(Transform t, string rest)
	{
		if (rest.Length == 0)
			return t;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			string name = child.name;
			if (!rest.StartsWith(name) || (rest.Length > name.Length && rest[name.Length] != '/'))
				continue;
			Transform found = FindBelow(child, rest.Substring(Math.Min(rest.Length, name.Length + 1)));
			if (found != null)
				return found;
		}
		return null;
	}

	static void ShowAll()
	{
		foreach (GameObject root in Engine.Roots.ToList())
			Show(root.transform, "");
	}

	static void Show(Transform t, string indent)
	{
		if (!t.gameObject.activeSelf)
			return;
		UILabel label = t.GetComponents<UILabel>().FirstOrDefault();
		string text = label != null && !string.IsNullOrEmpty(label.text) ? " \"" + label.text + "\"" : "";
		Console.WriteLine(indent + t.name + text);
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i), indent + "  ");
	}
}
