// Stands in for the engine's loading of serialized scene and prefab content: a new component's serialized
// arrays, lists, strings and serializable classes start empty, and on a placeholder object its unset component and GameObject fields
// get placeholder children named after the field.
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

		internal static void Fill(Component c)
		{
			Type type = c.GetType();
			bool placeholder = c.gameObject.isPlaceholder && !filling.Contains(type) && filling.Count < 8;
			filling.Add(type);
			try
			{
				foreach (FieldInfo f in Fields(type))
				{
					if (!Serialized(f) || f.GetValue(c) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(string))
						f.SetValue(c, "");
					else if (ft.IsArray)
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(ft));
					else if (SerializableClass(ft))
						f.SetValue(c, Activator.CreateInstance(ft));
					else if (placeholder && ft == typeof(GameObject))
						f.SetValue(c, GameObject.Placeholder(f.Name, c.transform));
					else if (placeholder && ft == typeof(Transform))
						f.SetValue(c, GameObject.Placeholder(f.Name, c.transform).transform);
					else if (placeholder && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !filling.Contains(ft))
						f.SetValue(c, GameObject.Placeholder(f.Name, c.transform).AddComponent(ft));
				}
			}
			finally
			{
				filling.RemoveAt(filling.Count - 1);
			}
		}
	}
}
