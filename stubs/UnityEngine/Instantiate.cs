// Stands in for the engine's Instantiate: a deep copy of an object tree with its components' serialized fields,
// where references inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies in two passes: every object and component of the tree is created and mapped first,
	/// and fields are copied afterwards, so references into the tree resolve to the copies.
	/// </summary>
	internal static class Cloner
	{
		class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(object o)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
			}
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Assembly stubs = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation, bool worldPositionStays = false)
		{
			if (!Object.Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component)
				srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				// Other Objects get only a shallow member-by-member copy, so lists and other
				// reference fields stay shared with the original; Unity copies their serialized
				// data into independent values.
				Object copy = (Object)memberwiseClone.Invoke(original, null);
				copy.instanceId = new Object().instanceId;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
			List<Transform> srcTree = srcGo.transform.Walk();
			List<Component[]> pairs = new List<Component[]>();
			foreach (Transform st in srcTree)
			{
				GameObject s = st.gameObject;
				GameObject d = new GameObject(s.name, true);
				d.activeSelfValue = s.activeSelfValue;
				d.layer = s.layer;
				d.tag = s.tag;
				d.isStatic = s.isStatic;
				d.isPlaceholder = s.isPlaceholder;
				d.transform.localPosition = st.localPosition;
				d.transform.localRotation = st.localRotation;
				d.transform.localScale = st.localScale;
				map[s] = d;
				map[st] = d.transform;
				if (st.parent != null && map.ContainsKey(st.parent))
				{
					Transform dp = (Transform)map[st.parent];
					d.transform.parentValue = dp;
					dp.children.Add(d.transform);
				}
				foreach (Component sc in s.components)
				{
					if (sc is Transform || sc.destroyed)
						continue;
					Component dc = (Component)Activator.CreateInstance(sc.GetType(), true);
					dc.gameObject = d;
					if (sc is Behaviour)
						((Behaviour)dc).enabledValue = ((Behaviour)sc).enabledValue;
					d.components.Add(dc);
					map[sc] = dc;
					pairs.Add(new Component[] { sc, dc });
				}
			}
			foreach (Component[] p in pairs)
				CopyFields(p[0], p[1], map);

			GameObject root = (GameObject)map[srcGo];
			root.name = srcGo.name + "(Clone)";
			bool asset = false;
			if (parent != null)
			{
				asset = parent.gameObject.isAsset;
				Vector3 pos = root.transform.localPosition;
				Quaternion rot = root.transform.localRotation;
				Vector3 scale = root.transform.localScale;
				root.transform.parentValue = parent;
				parent.children.Add(root.transform);
				// World scale is not kept here, unlike Unity, which keeps it with
				// worldPositionStays.
				if (worldPositionStays)
				{
					root.transform.position = pos;
					root.transform.rotation = rot;
				}
			}
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			if (!asset)
			{
				foreach (Transform st in srcTree)
				{
					GameObject d = (GameObject)map[st.gameObject];
					d.isAsset = false;
					Engine.Register(d);
				}
				foreach (Transform st in srcTree)
				{
					GameObject d = (GameObject)map[st.gameObject];
					if (d.activeInHierarchy)
						Engine.Activated(d);
				}
			}
			return (Object)map[original];
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Placeholders.Fields(src.GetType()))
			{
				if (f.IsStatic || f.IsLiteral)
					continue;
				bool all = f.DeclaringType.Assembly == stubs;
				if (!all && (!Placeholders.Serialized(f) || !Placeholders.SerializableType(f.FieldType)))
					continue;
				f.SetValue(dst, Copy(f.GetValue(src), map, 0));
			}
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null)
				return null;
			object mapped;
			if (map.TryGetValue(v, out mapped))
				return mapped;
			Type t = v.GetType();
			if (v is Object || v is string || t.IsPrimitive || t.IsEnum || t.IsValueType || depth > 16)
				return v;
			if (v is Array)
			{
				Array a = (Array)v;
				if (a.Rank != 1)
					return a.Clone();
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object o in src)
					copy.Add(Copy(o, map, depth + 1));
				return copy;
			}
			if (v is Delegate)
			{
				Delegate result = null;
				foreach (Delegate d in ((Delegate)v).GetInvocationList())
				{
					object target;
					Delegate part = d;
					if (d.Target != null && map.TryGetValue(d.Target, out target))
						part = Delegate.CreateDelegate(d.GetType(), target, d.Method);
					result = Delegate.Combine(result, part);
				}
				return result;
			}
			if (Placeholders.SerializableClass(t) || v is Events.UnityEventBase)
			{
				object copy = memberwiseClone.Invoke(v, null);
				map[v] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
				}
				return copy;
			}
			return v;
		}
	}
}
