// Stands in for the engine's message dispatch: methods such as Awake, Update or a SendMessage target are
// found by name on the component's class (private ones too, cached per type) and called.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Candidates walks from the runtime type up its base classes, keeps the most-derived method
	/// per signature, drops ones with more than one parameter, and caches the result per type and
	/// name; Send, Call and SendEvent choose from that list and run it through Invoke, which passes
	/// any exception to Engine.Fail instead of to the caller.
	/// </summary>
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					bool overridden = false;
					foreach (MethodInfo seen in list)
					{
						if (seen.GetBaseDefinition() == m.GetBaseDefinition() || SameParameters(seen, m))
							overridden = true;
					}
					if (!overridden)
						list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		static bool SameParameters(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters();
			ParameterInfo[] pb = b.GetParameters();
			if (pa.Length != pb.Length)
				return false;
			for (int i = 0; i < pa.Length; i++)
			{
				if (pa[i].ParameterType != pb[i].ParameterType)
					return false;
			}
			return true;
		}

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo[] c = Candidates(type, name);
			return c.Length > 0 ? c[0] : null;
		}

		static MethodInfo Pick(Type type, string name, object value, bool hasValue)
		{
			MethodInfo[] c = Candidates(type, name);
			if (c.Length == 0)
				return null;
			foreach (MethodInfo m in c)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					return m;
				if (!hasValue && ps.Length == 0)
					return m;
			}
			foreach (MethodInfo m in c)
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			return c[0];
		}

		internal static object Invoke(object target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (value == null && pt.IsValueType)
					value = Activator.CreateInstance(pt);
				args = new object[] { value };
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (Exception e)
			{
				Engine.Fail(e);
				return null;
			}
		}

		static MethodInfo NoArgs(Type type, string name)
		{
			foreach (MethodInfo m in Candidates(type, name))
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			return null;
		}

		internal static object Call(Component c, string name)
		{
			MethodInfo m = NoArgs(c.GetType(), name);
			return m == null ? null : Invoke(c, m, null);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo m = Pick(c.GetType(), name, value, value != null);
				if (m == null)
					continue;
				received = true;
				Invoke(c, m, value);
			}
			return received;
		}

		internal static void SendEvent(GameObject go, AnimationEvent e)
		{
			if (go == null || !go.activeInHierarchy || string.IsNullOrEmpty(e.functionName))
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo[] found = Candidates(c.GetType(), e.functionName);
				if (found.Length == 0)
					continue;
				MethodInfo m = found[0];
				object arg = null;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					if (pt == typeof(AnimationEvent))
						arg = e;
					else if (pt == typeof(string))
						arg = e.stringParameter;
					else if (pt == typeof(float))
						arg = e.floatParameter;
					else if (pt == typeof(int) || pt.IsEnum)
						arg = pt.IsEnum ? Enum.ToObject(pt, e.intParameter) : (object)e.intParameter;
					else if (pt.IsInstanceOfType(e.objectReferenceParameter))
						arg = e.objectReferenceParameter;
				}
				Invoke(c, m, arg);
			}
		}
	}
}
