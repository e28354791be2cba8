// Stands in for the engine's player loop: the stand-in-only control class Engine that the host and the tests
// call to run frames (posted actions, Start, Update, coroutines, Invoke timers, onUpdate, LateUpdate,
// end-of-frame destroys, scene load), and the bookkeeping of the scene's objects.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeatRate;
			public bool cancelled;
		}

		public static float frameStep = 1f / 30f;
		public static event Action onUpdate;
		public static Action<string> sceneLoader;
		public static readonly List<Exception> errors = new List<Exception>();
		public static float workTimeout = 15f;

		static List<GameObject> objects = new List<GameObject>();
		static List<Action> posted = new List<Action>();
		static List<Task> work = new List<Task>();
		static readonly object postLock = new object();
		static List<InvokeEntry> invokes = new List<InvokeEntry>();
		static List<Object> pendingDestroy = new List<Object>();
		static List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
		internal static string pendingScene;
		internal static string activeScene = "";

		public static GameObject[] Roots
		{
			get
			{
				List<GameObject> result = new List<GameObject>();
				foreach (GameObject go in objects)
				{
					if (go.transform.parent == null)
						result.Add(go);
				}
				return result.ToArray();
			}
		}

		public static void Post(Action a)
		{
			lock (postLock)
				posted.Add(a);
		}

		// Background work (a web request) that the next frame waits for, at most workTimeout seconds, so its
		// posted result arrives in that frame however long the work takes in real time.
		public static void Track(Task task)
		{
			lock (postLock)
				work.Add(task);
		}

		static void WaitForWork()
		{
			Task[] pending;
			lock (postLock)
			{
				pending = work.ToArray();
				work.Clear();
			}
			if (pending.Length == 0)
				return;
			try
			{
				Task.WaitAll(pending, TimeSpan.FromSeconds(workTimeout));
			}
			catch (AggregateException)
			{
			}
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				Frame();
			}
			return done();
		}

		public static void Frame()
		{
			// Time moves by the fixed frameStep each frame rather than by the wall clock as in
			// Unity, and realtimeSinceStartup moves with it. Example: at the default step of 1/30
			// and timeScale 0.5, thirty frames add 1 to unscaledTime and 0.5 to time.
			Time.frameCount++;
			Time.unscaledDeltaTime = frameStep;
			Time.deltaTime = frameStep * Time.timeScale;
			Time.unscaledTime += frameStep;
			Time.realtimeSinceStartup += frameStep;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;

			Input.BeginFrame();
			WaitForWork();
			Action[] actions;
			lock (postLock)
			{
				actions = posted.ToArray();
				posted.Clear();
			}
			foreach (Action a in actions)
				Guard(a);

			RunStarts();
			// Frame sends no FixedUpdate message, unlike Unity's player loop.
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && b.isActiveAndEnabled && !b.destroyed)
					Messages.Call(b, "Update");
			}
			Coroutines.Run(false);
			RunInvokes();
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy || go.destroyed)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c is Animator && ((Animator)c).enabled && !c.destroyed)
						((Animator)c).Tick(Time.deltaTime);
					else if (c is Animation && ((Animation)c).enabled && !c.destroyed)
						((Animation)c).Tick(Time.deltaTime);
				}
			}
			foreach (KeyValuePair<Object, float> d in timedDestroy.ToArray())
			{
				if (d.Value <= Time.time)
				{
					timedDestroy.Remove(d);
					DestroyAtEndOfFrame(d.Key);
				}
			}
			if (onUpdate != null)
			{
				foreach (Delegate d in onUpdate.GetInvocationList())
					Guard((Action)d);
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && b.isActiveAndEnabled && !b.destroyed)
					Messages.Call(b, "LateUpdate");
			}
			Coroutines.Run(true);
			Input.EndFrame();

			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list)
				{
					if (Object.Alive(o))
						DestroyNow(o);
				}
			}

			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				foreach (GameObject go in Roots)
				{
					if (!go.dontDestroyOnLoad && Object.Alive(go))
						DestroyNow(go);
				}
				activeScene = scene;
				Time.timeSinceLevelLoad = 0f;
				if (sceneLoader != null)
					Guard(() => sceneLoader(scene));
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			lock (postLock)
			{
				posted.Clear();
				work.Clear();
			}
			invokes.Clear();
			pendingDestroy.Clear();
			timedDestroy.Clear();
			Coroutines.Clear();
			pendingScene = null;
			activeScene = "";
			errors.Clear();
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Random.Reset();
			Resources.Clear();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Fail(e);
			}
		}

		internal static void Fail(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			errors.Add(e);
			Debug.LogException(e);
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static List<GameObject> AllObjects()
		{
			return new List<GameObject>(objects);
		}

		internal static int RootIndex(GameObject go)
		{
			int i = 0;
			foreach (GameObject o in objects)
			{
				if (ReferenceEquals(o, go))
					return i;
				if (o.transform.parent == null)
					i++;
			}
			return -1;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> result = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null)
						result.Add(b);
				}
			}
			return result;
		}

		static void RunStarts()
		{
			bool any = true;
			for (int pass = 0; any && pass < 8; pass++)
			{
				any = false;
				foreach (MonoBehaviour b in Behaviours())
				{
					if (b.started || !b.awoken || b.destroyed || !b.isActiveAndEnabled)
						continue;
					b.started = true;
					any = true;
					object r = Messages.Call(b, "Start");
					if (r is System.Collections.IEnumerator)
						b.StartCoroutine((System.Collections.IEnumerator)r);
				}
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform))
				return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (t != null && go.GetComponents(t).Length == 0 && !t.IsAbstract)
						AddComponent(go, t);
				}
			}
			if (go.isPlaceholder)
				Placeholders.Content(go, type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			Placeholders.Fill(c);
			if (!go.isAsset && go.activeInHierarchy)
				Activate(c);
			return c;
		}

		static void Activate(Component c)
		{
			if (c.destroyed)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabledValue && !b.enableCalled && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				b.enableCalled = true;
				Messages.Call(c, "OnEnable");
			}
		}

		static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.enableCalled)
			{
				b.enableCalled = false;
				Messages.Call(c, "OnDisable");
			}
			// Every OnDisable here also stops this behaviour's coroutines, so setting enabled to
			// false through EnabledChanged ends them. Unity keeps a disabled behaviour's
			// coroutines running and stops them only when the object is deactivated or destroyed.
			if (c is MonoBehaviour)
				Coroutines.StopOwner((MonoBehaviour)c);
		}

		internal static void Activated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				Activate(c);
		}

		internal static void ChangeActive(GameObject go, Action change)
		{
			List<Transform> tree = go.transform.Walk();
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++)
				before[i] = tree[i].gameObject.activeInHierarchy;
			change();
			if (go.isAsset)
				return;
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i].gameObject;
				bool now = g.activeInHierarchy;
				if (now == before[i] || g.destroyed)
					continue;
				foreach (Component c in g.components.ToArray())
				{
					if (now && g.activeInHierarchy)
						Activate(c);
					else if (!now && !g.activeInHierarchy)
						Deactivate(c);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject == null || b.gameObject.isAsset || b.destroyed || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabledValue)
				Activate(b);
			else
				Deactivate(b);
		}

		internal static void DestroyAtEndOfFrame(Object o)
		{
			if (!pendingDestroy.Contains(o))
				pendingDestroy.Add(o);
		}

		internal static void DestroyLater(Object o, float time)
		{
			timedDestroy.Add(new KeyValuePair<Object, float>(o, time));
		}

		internal static void DestroyNow(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				List<Transform> tree = go.transform.Walk();
				foreach (Transform t in tree)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						if (!t.gameObject.isAsset)
							Deactivate(c);
					}
				}
				foreach (Transform t in tree)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						if (c.awoken && !c.destroyed)
							Messages.Call(c, "OnDestroy");
						c.destroyed = true;
						if (c is MonoBehaviour)
							CancelInvoke((MonoBehaviour)c, null);
					}
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				if (!comp.gameObject.isAsset)
					Deactivate(comp);
				if (comp.awoken)
					Messages.Call(comp, "OnDestroy");
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				if (comp is MonoBehaviour)
					CancelInvoke((MonoBehaviour)comp, null);
				return;
			}
			o.destroyed = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.methodName = methodName;
			e.time = Time.time + time;
			e.repeatRate = repeatRate;
			invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in invokes)
			{
				if (ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
					e.cancelled = true;
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in invokes)
			{
				if (!e.cancelled && ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
					return true;
			}
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.cancelled)
					continue;
				if (!Object.Alive(e.owner))
				{
					e.cancelled = true;
					continue;
				}
				if (e.time > Time.time)
					continue;
				if (e.repeatRate > 0f)
					e.time += e.repeatRate;
				else
					e.cancelled = true;
				if (e.owner.gameObject.activeInHierarchy)
					Messages.Call(e.owner, e.methodName);
			}
			invokes.RemoveAll(e => e.cancelled);
		}
	}
}
