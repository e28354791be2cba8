// Stands in for the engine's GameObject: name, active state, layer, tag, components, messages and Find,
// with the placeholder rule for scene and prefab content that is not here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		Transform _transform;
		public int layer;
		public string tag = "Untagged";
		public bool isStatic;

		public bool isPlaceholder { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			_transform = new Transform();
			_transform.gameObject = this;
			this.components.Add(_transform);
			if (!asset)
				Engine.Register(this);
		}

		internal static GameObject Placeholder(string name, Transform parent)
		{
			GameObject go = new GameObject(name, parent != null && parent.gameObject.isAsset);
			go.isPlaceholder = true;
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go;
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!activeSelfValue)
					return false;
				Transform p = _transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value || destroyed)
				return;
			Engine.ChangeActive(this, () => activeSelfValue = value);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.Walk())
				t.gameObject.SetActive(state);
		}

		public bool CompareTag(string tag)
		{
			// The string is compared as given; Unity logs an error for a tag that is not defined.
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return AddForPlaceholder(type);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type && !c.destroyed)
						return c;
				}
			}
			return null;
		}

		/// <summary>
		/// On a placeholder object, a lookup that finds nothing adds and returns a new component of
		/// the requested type, where Unity would return null. Null comes back for an object that is
		/// not a placeholder or is destroyed, for abstract, interface and non-component types, and
		/// for a type whose kind OtherOfKind reports as already held.
		/// </summary>
		internal Component AddForPlaceholder(Type type)
		{
			if (!isPlaceholder || destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || OtherOfKind(type))
				return null;
			return AddComponent(type);
		}

		// A prefab's object holds one component of each abstract kind of the game's own (one window, one grid cell): asked for
		// another of the kind that it already holds (a window looked up by type on another window), it has none.
		bool OtherOfKind(Type type)
		{
			foreach (Component c in components)
			{
				if (c.destroyed || c.GetType().Assembly == typeof(GameObject).Assembly)
					continue;
				for (Type b = type.BaseType; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				{
					if (b.IsAbstract && b.IsInstanceOfType(c))
						return true;
				}
			}
			return false;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					result.Add(c);
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in transform.Walk())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed)
						return c;
				}
			}
			return AddForPlaceholder(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			foreach (Transform t in transform.Walk())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.components)
				{
					if (c is T && !c.destroyed)
						result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public void GetComponentsInChildren<T>(List<T> result)
		{
			GetComponentsInChildren<T>(false, result);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			foreach (Transform t in transform.Walk())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed)
						result.Add(c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed)
						return c;
				}
			}
			return AddForPlaceholder(type);
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.components)
				{
					if (c is T && !c.destroyed)
						result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in transform.Walk())
				received |= Messages.Send(t.gameObject, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent)
				received |= Messages.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string rootName = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			bool exists = false;
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.name != rootName)
					continue;
				if (name.StartsWith("/") || rest != null)
				{
					if (go.transform.parent != null)
						continue;
				}
				exists = true;
				if (!go.activeInHierarchy)
					continue;
				if (rest == null)
					return go;
				Transform found = go.transform.FindExisting(rest);
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			if (exists && rest == null)
				return null;
			GameObject root = null;
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.name == rootName && go.transform.parent == null && go.activeInHierarchy)
				{
					root = go;
					break;
				}
			}
			if (root == null)
			{
				if (exists)
					return null;
				// A name that matches no object at all makes a new placeholder root, and any path
				// then continues under it through Transform.Find, where Unity's Find returns null.
				// A name whose only matches are inactive still gives null.
				root = Placeholder(rootName, null);
			}
			return rest == null ? root : root.transform.Find(rest).gameObject;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
