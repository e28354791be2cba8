// Stands in for the engine's Resources: a file under the resources folder (env GAME_RESOURCES, else
// <base directory>/Resources) is loaded by its path without extension; anything else is a blank placeholder
// of the asked type (a GameObject placeholder is a prefab: it stays out of the scene until instantiated).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset()
		{
			data = new byte[0];
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

		internal static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				return string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "Resources") : folder;
			}
		}

		/// <summary>
		/// This takes the first file whose name matches, whatever its extension. Where two files
		/// share a name, Load may hit one of the wrong kind and return a placeholder, while Unity
		/// picks the asset of the asked type.
		/// </summary>
		static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string file = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta"))
					return f;
			}
			return null;
		}

		static bool Has(string[] extensions, string file)
		{
			return Array.IndexOf(extensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
		}

		static Object FromFile(string file, Type type)
		{
			if (file == null)
				return null;
			if (Has(textExtensions, file) && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file));
			if (Has(imageExtensions, file))
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				if (type.IsAssignableFrom(typeof(Texture2D)))
					return tex;
				if (type == typeof(Sprite))
					return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			return null;
		}

		internal static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject go = new GameObject(name, true);
				go.isPlaceholder = true;
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, true);
				go.isPlaceholder = true;
				return go.GetComponent(type);
			}
			Object o;
			if (type == typeof(Texture) || type == typeof(Texture2D))
				o = new Texture2D(2, 2);
			else if (type == typeof(Sprite))
				o = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Material))
				o = new Material((Shader)null);
			else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			else
				o = (Object)Activator.CreateInstance(type);
			o.name = name;
			return o;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object o;
			if (loaded.TryGetValue(key, out o) && Object.Alive(o))
				return o;
			o = FromFile(FindFile(path), systemTypeInstance);
			if (o == null)
				o = Placeholder(Path.GetFileName(path), systemTypeInstance);
			else
				o.name = Path.GetFileName(path);
			if (o != null)
				loaded[key] = o;
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)all[i];
			return result;
		}

		/// <summary>
		/// Each call makes new objects and bypasses the Load cache, whereas Unity hands back the
		/// same asset instances.
		/// </summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			string dir = Path.Combine(Folder, path);
			if (!Directory.Exists(dir))
				return result.ToArray();
			foreach (string f in Directory.GetFiles(dir))
			{
				Object o = FromFile(f, systemTypeInstance);
				if (o != null)
				{
					o.name = Path.GetFileNameWithoutExtension(f);
					result.Add(o);
				}
			}
			return result.ToArray();
		}

		internal static void Clear()
		{
			loaded.Clear();
		}
	}
}
