using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: plays a scene of the game, follows its scene changes, and reads typed
/// lines: `frames N`, `tap PATH`, `touch X Y`, `type PATH TEXT`, `open CLASS ASSET`, `show`. Ends at
/// the end of its input. A path step `NAME#N` is the Nth of the children named NAME.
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
		{ "LOGIN", "Game.SceneLogin" },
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
				case "type":
					GameObject field = words.Length < 2 ? null : FindPath(words[1]);
					UIInput input = field == null ? null : field.GetComponents<UIInput>().FirstOrDefault();
					if (input == null)
						Console.WriteLine("no input " + (words.Length < 2 ? "" : words[1]));
					else
					{
						TypeInto(input, string.Join(" ", words.Skip(2)));
						Engine.RunFrames(1);
					}
					break;
				case "open":
					Type window = words.Length < 3 ? null : typeof(SCENE).Assembly.GetTypes().FirstOrDefault(t => t.Name == words[1] || t.FullName == words[1]);
					if (window == null)
						Console.WriteLine("no window " + (words.Length < 2 ? "" : words[1]));
					else
					{
						try
						{
							typeof(WindowsManager).GetMethod("show").MakeGenericMethod(window).Invoke(WindowsManager.instance, new object[] { words[2], new Evrera.WindowParam(), false, true });
						}
						catch (System.Reflection.TargetInvocationException e)
						{
							Debug.LogException(e.InnerException);
						}
						Engine.RunFrames(1);
					}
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
		Transform found = FindBelow(Engine.Roots.Select(root => root.transform).ToList(), path);
		return found == null ? null : found.gameObject;
	}

	static Transform FindBelow(List<Transform> children, string rest)
	{
		List<string> names = StepNames(children);
		for (int i = 0; i < children.Count; i++)
		{
			string name = names[i];
			if (!rest.StartsWith(name) || (rest.Length > name.Length && rest[name.Length] != '/'))
				continue;
			if (rest.Length <= name.Length + 1)
				return children[i];
			Transform found = FindBelow(Children(children[i]), rest.Substring(name.Length + 1));
			if (found != null)
				return found;
		}
		return null;
	}

	static List<Transform> Children(Transform t)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
			children.Add(t.GetChild(i));
		return children;
	}

	/// <summary>
	/// The path step of each object: its name, and NAME#N for the Nth of the same-named ones after the first.
	/// </summary>
	static List<string> StepNames(List<Transform> list)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < list.Count; i++)
		{
			int n = list.Take(i).Count(t => t.name == list[i].name);
			names.Add(n == 0 ? list[i].name : list[i].name + "#" + (n + 1));
		}
		return names;
	}

	/// <summary>
	/// Types the text into the field as a player does: the field is emptied, then takes one character
	/// after another (each a change), and the last key submits it.
	/// </summary>
	static void TypeInto(UIInput input, string text)
	{
		input.value = "";
		foreach (char c in text)
			input.value += c;
		input.Submit();
	}

	static void ShowAll()
	{
		// Found once a show, and only where a widget is shown: a scene with none keeps its objects as they are.
		Lazy<float> ratio = new Lazy<float>(() => Screen.height / (float)Finder.find<UIRoot>("UI").activeHeight);
		Show(Engine.Roots.Select(root => root.transform).ToList(), "", ratio);
	}

	/// <summary>
	/// Prints each active object by its path step, with what its widget shows (a label's text, a
	/// sprite's name, a texture's name) and the screen pixel of the widget's centre, the pixel that `touch X Y` takes.
	/// </summary>
	static void Show(List<Transform> list, string indent, Lazy<float> ratio)
	{
		List<string> names = StepNames(list);
		for (int i = 0; i < list.Count; i++)
		{
			Transform t = list[i];
			if (!t.gameObject.activeSelf)
				continue;
			UIWidget widget = t.GetComponents<UIWidget>().FirstOrDefault();
			UILabel label = t.GetComponents<UILabel>().FirstOrDefault();
			UISprite sprite = t.GetComponents<UISprite>().FirstOrDefault();
			UITexture texture = t.GetComponents<UITexture>().FirstOrDefault();
			string shown = label != null && label.text != "" ? " \"" + label.text + "\"" : "";
			if (sprite != null && sprite.spriteName != "")
				shown += " [" + sprite.spriteName + "]";
			if (texture != null && texture.mainTexture != null)
				shown += " {" + texture.mainTexture.name + "}";
			Console.WriteLine(indent + names[i] + shown + (widget == null ? "" : Pixel(widget, ratio.Value)));
			Show(Children(t), indent + "  ", ratio);
		}
	}

	/// <summary>
	/// The widget's centre on the screen: its place under its top object, over the UI root's scale
	/// (ratio: screen height / active height, as the game works it out), from the screen's middle.
	/// </summary>
	static string Pixel(UIWidget widget, float ratio)
	{
		Transform top = widget.transform.root;
		Vector2 offset = new Vector2((1 - (int)widget.pivot % 3) * 0.5f * widget.width, ((int)widget.pivot / 3 - 1) * 0.5f * widget.height);
		Vector3 p = top.InverseTransformPoint(widget.transform.position) + new Vector3(offset.x, offset.y, 0f);
		return " @" + Mathf.RoundToInt(p.x * ratio + Screen.width / 2f) + "," + Mathf.RoundToInt(p.y * ratio + Screen.height / 2f);
	}
}
