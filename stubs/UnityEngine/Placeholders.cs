// Stands in for the engine's loading of serialized scene and prefab content: a new component's serialized
// arrays, lists, strings and serializable classes start empty, and on a placeholder object its unset component and GameObject fields
// get placeholder children named after the field, with the children that a prefab description under the resources folder lists,
// and its plain fields the values that the description gives; an animator's unset controller is a placeholder controller.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static List<Type> filling = new List<Type>();

		internal static bool IsEngineType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// A plain class that the engine's serializer would make and copy: [Serializable], not from the runtime library.
		internal static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"))
				&& t.GetConstructor(Type.EmptyTypes) != null;
		}

		internal static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableType(t.GetGenericArguments()[0]);
			return SerializableClass(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t);
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
					yield return f;
			}
		}

		// A component of the game's own on a root object of the scene (a scene's controller, as the story world's StoryMode) lies
		// outside any prefab, so a prefab's reference to one is unset until code sets it.
		static bool SceneController(Type t)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.Assembly == typeof(Placeholders).Assembly)
				return false;
			foreach (GameObject root in Engine.Roots)
			{
				if (root.GetComponents(t).Length > 0)
					return true;
			}
			return false;
		}

		// The children that the game's code counts or finds by their components rather than by a path, in a prefab or scene object
		// that is not here: the file prefab/<component type>.txt under the resources folder lists them, one
		// "path: Type, Type" a line. False where there is no description.
		internal static bool Content(GameObject go, Type type)
		{
			string[] lines = Description(type);
			if (lines == null)
				return false;
			foreach (string line in lines)
			{
				int colon = line.IndexOf(':');
				if (colon < 0)
					continue;
				Transform t = go.transform;
				foreach (string part in line.Substring(0, colon).Trim().Split('/'))
				{
					Transform next = t.FindExisting(part);
					t = next != null ? next : GameObject.Placeholder(part, t).transform;
				}
				foreach (string typeName in line.Substring(colon + 1).Split(','))
				{
					Type ct = FindType(typeName.Trim());
					if (ct != null && t.gameObject.GetComponents(ct).Length == 0)
						t.gameObject.AddComponent(ct);
				}
			}
			return true;
		}

		// The lines of the description prefab/<component type>.txt under the resources folder, read once a
		// run; null where there is none.
		static string[] Description(Type type)
		{
			string file = System.IO.Path.Combine(Resources.Folder, "prefab", type.Name + ".txt");
			string[] lines;
			if (!descriptions.TryGetValue(file, out lines))
			{
				lines = System.IO.File.Exists(file) ? System.IO.File.ReadAllLines(file) : null;
				descriptions[file] = lines;
			}
			return lines;
		}

		static Dictionary<string, string[]> descriptions = new Dictionary<string, string[]>();

		// A field of such a type holds the prefab asset, which stays out of the scene until instantiated.
		static Component Prefab(string name, Type type)
		{
			GameObject go = new GameObject(name, true);
			go.isPlaceholder = true;
			return Content(go, type) ? go.AddComponent(type) : null;
		}

		// An array of objects that a prefab holds: the lines "field[0]: Type", "field[1]: Type" … of the description
		// prefab/<component type>.txt give its elements, children of the component's object named so; empty without them.
		static Array Elements(Component c, string field, Type element)
		{
			List<object> items = new List<object>();
			string[] lines = Description(c.GetType());
			bool objects = element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element);
			if (objects && lines != null)
			{
				foreach (string line in lines)
				{
					string path = line.Split(':')[0].Trim();
					if (path != field + "[" + items.Count + "]")
						continue;
					Transform t = c.transform.FindExisting(path);
					GameObject go = t != null ? t.gameObject : GameObject.Placeholder(path, c.transform);
					items.Add(element == typeof(GameObject) ? go : element == typeof(Transform) ? go.transform : (object)(go.GetComponent(element) ?? go.AddComponent(element)));
				}
			}
			Array array = Array.CreateInstance(element, items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(items[i], i);
			return array;
		}

		// The values that a prefab which is not here gives the plain serialized fields of its component: the lines
		// "field = value" of the description prefab/<component type>.txt.
		static void Values(Component c)
		{
			foreach (string line in Description(c.GetType()) ?? new string[0])
			{
				string[] parts = line.Split('=');
				if (parts.Length != 2 || line.Contains(":"))
					continue;
				foreach (FieldInfo f in Fields(c.GetType()))
				{
					if (f.Name == parts[0].Trim() && Serialized(f))
						f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, parts[1].Trim()) : Convert.ChangeType(parts[1].Trim(), f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
				}
			}
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null)
						continue;
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
						return t;
				}
			}
			return null;
		}

		internal static void Fill(Component c)
		{
			Type type = c.GetType();
			bool placeholder = c.gameObject.isPlaceholder && !filling.Contains(type) && filling.Count < 8;
			filling.Add(type);
			try
			{
				if (c.gameObject.isPlaceholder)
					Values(c);
				foreach (FieldInfo f in Fields(type))
				{
					if (!Serialized(f) || f.GetValue(c) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(string))
						f.SetValue(c, "");
					else if (ft.IsArray)
						f.SetValue(c, placeholder ? Elements(c, f.Name, ft.GetElementType()) : Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(ft));
					else if (SerializableClass(ft))
						f.SetValue(c, Activator.CreateInstance(ft));
					else if (placeholder && ft == typeof(GameObject))
						f.SetValue(c, GameObject.Placeholder(f.Name, c.transform));
					else if (placeholder && ft == typeof(Transform))
						f.SetValue(c, GameObject.Placeholder(f.Name, c.transform).transform);
					else if (placeholder && ft == typeof(RuntimeAnimatorController))
						f.SetValue(c, RuntimeAnimatorController.Placeholder(c.gameObject.name));
					else if (placeholder && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !filling.Contains(ft) && !SceneController(ft))
					{
						Component prefab = Prefab(f.Name, ft);
						f.SetValue(c, prefab != null ? prefab : GameObject.Placeholder(f.Name, c.transform).AddComponent(ft));
					}
				}
			}
			finally
			{
				filling.RemoveAt(filling.Count - 1);
			}
		}
	}
}
