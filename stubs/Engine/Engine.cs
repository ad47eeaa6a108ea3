// Stand-in for the game engine's host: the frame loop, scenes, prefabs and input. `Engine` is the
// stand-in's own API, used by the example and the tests only; the game's scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>The host's part: runs frames, builds scenes, makes prefabs, sets input.</summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<PendingLoad> s_loads = new List<PendingLoad>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Timer> s_timers = new List<Timer>();
		static List<Action> s_nextFrame = new List<Action>();
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		internal static readonly List<string> s_buildOrder = new List<string>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		/// <summary>Add-on stand-ins clear their own static state here.</summary>
		internal static event Action Resetting;

		/// <summary>The scene that Application.LoadLevel loaded last.</summary>
		public static string LoadedScene { get; internal set; }

		/// <summary>Whether the game asked the host to quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Where PlayerPrefs.Save writes; setting it reads back what is stored there.</summary>
		public static string PrefsFile
		{
			get { return PlayerPrefs.s_file; }
			set { PlayerPrefs.Use(value); }
		}

		/// <summary>The language the device reports.</summary>
		public static SystemLanguage Language
		{
			get { return Application.s_systemLanguage; }
			set { Application.s_systemLanguage = value; }
		}

		/// <summary>What PlayerPrefs holds now, by key.</summary>
		public static IEnumerable<KeyValuePair<string, object>> Prefs { get { return PlayerPrefs.s_values; } }

		/// <summary>Ends the program's run: the prefs are written, as the engine does on exit.</summary>
		public static void Shutdown() { PlayerPrefs.Save(); }

		/// <summary>Forgets every object, scene, timer, input and in-memory pref.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				DestroyNow(go);
			s_objects.Clear();
			s_destroys.Clear();
			s_loads.Clear();
			s_coroutines.Clear();
			s_timers.Clear();
			s_nextFrame.Clear();
			s_builders.Clear();
			s_buildOrder.Clear();
			LoadedScene = null;
			QuitRequested = false;
			Time.Reset();
			Input.Clear();
			Physics.Reset();
			PlayerPrefs.Use(null);
			Application.Reset();
			Screen.Reset();
			Random.s_random = new System.Random(1);
			if (Resetting != null)
				Resetting();
		}

		/// <summary>Registers a scene: its builder makes the scene's objects when it loads. The order of
		/// registration is the build order that LoadLevel(int) and loadedLevel use.</summary>
		public static void AddScene(string name, Action build)
		{
			if (!s_buildOrder.Contains(name))
				s_buildOrder.Add(name);
			s_builders[name] = build;
		}

		/// <summary>An object kept outside the scene, for Instantiate to copy.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_prefab = true;
			return go;
		}

		/// <summary>The key goes down in the next frame.</summary>
		public static void KeyDown(KeyCode key) { Input.s_down.Add(key.ToString().ToLowerInvariant()); }

		/// <summary>The key comes up in the next frame.</summary>
		public static void KeyUp(KeyCode key) { Input.s_up.Add(key.ToString().ToLowerInvariant()); }

		/// <summary>The left mouse button goes down at this screen point in the next frame.</summary>
		public static void MouseDown(Vector3 screenPosition)
		{
			Input.s_mousePosition = screenPosition;
			Input.s_mouseDown = true;
		}

		/// <summary>Runs this many frames of FrameTime each.</summary>
		public static void Run(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>Runs frames until done holds, at most maxFrames; tells whether it came to hold.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				Step();
			}
			return done();
		}

		static void Step()
		{
			Time.Advance(FrameTime);

			List<Action> answers = s_nextFrame;
			s_nextFrame = new List<Action>();
			foreach (Action answer in answers)
				answer();

			StartPhase();
			Physics.Step(Time.deltaTime);
			UpdatePhase();
			RunTimers();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components.ToArray())
						if (c is IFrameTicker && !c.m_destroyed)
							((IFrameTicker)c).Tick(Time.deltaTime);
			EndOfFrame();
			Input.Clear();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour)
						found.Add((MonoBehaviour)c);
			return found;
		}

		static bool Runs(MonoBehaviour b) { return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		/// <summary>Every pending Start runs, including those of objects made by other Starts.</summary>
		static void StartPhase()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour b in Behaviours())
				{
					if (b.m_started || !Runs(b) || b.gameObject.IsPrefab)
						continue;
					any = true;
					b.m_started = true;
					Call(b, "Start", null);
				}
			}
		}

		static void UpdatePhase()
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_started && Runs(b) && !b.gameObject.IsPrefab)
					Call(b, "Update", null);
		}

		static void RunTimers()
		{
			foreach (Timer timer in s_timers.ToArray())
			{
				if (!timer.owner)
					s_timers.Remove(timer);
				else if (Time.time >= timer.at - 1e-5f)
				{
					s_timers.Remove(timer);
					timer.action();
				}
			}
			foreach (Coroutine routine in s_coroutines.ToArray())
			{
				if (!routine.m_owner || !routine.m_owner.gameObject.activeInHierarchy)
					s_coroutines.Remove(routine);
				else if (Time.time >= routine.m_resumeAt - 1e-5f)
					Advance(routine);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { m_owner = owner, m_routine = routine };
			s_coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		static void Advance(Coroutine routine)
		{
			if (!routine.m_routine.MoveNext())
			{
				s_coroutines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.m_routine.Current as WaitForSeconds;
			// A plain yield resumes on the next frame.
			routine.m_resumeAt = Time.time + (wait != null ? wait.m_seconds : FrameTime);
		}

		internal static void AddTimer(MonoBehaviour owner, float at, Action action)
		{
			s_timers.Add(new Timer { owner = owner, at = at, action = action });
		}

		/// <summary>Runs the action at the start of the next frame (how services answer).</summary>
		internal static void Later(Action action) { s_nextFrame.Add(action); }

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> pending in s_destroys.ToArray())
			{
				if (Time.time >= pending.Value - 1e-5f)
				{
					s_destroys.Remove(pending);
					DestroyNow(pending.Key);
				}
			}

			PendingLoad[] loads = s_loads.ToArray();
			s_loads.Clear();
			foreach (PendingLoad load in loads)
			{
				if (!load.additive)
				{
					foreach (GameObject go in SceneObjects())
						if (go.transform.parent == null && !go.m_kept)
							DestroyNow(go);
					LoadedScene = load.name;
				}
				Action build;
				if (s_builders.TryGetValue(load.name, out build) && build != null)
					build();
				if (load.operation != null)
					load.operation.m_isDone = true;
			}
		}

		internal static AsyncOperation LoadScene(string name, bool additive)
		{
			AsyncOperation operation = new AsyncOperation();
			s_loads.Add(new PendingLoad { name = name, additive = additive, operation = operation });
			return operation;
		}

		/// <summary>Objects of the open scene (not prefabs), alive.</summary>
		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in s_objects)
				if (!go.m_destroyed && !go.IsPrefab)
					found.Add(go);
			return found;
		}

		/// <summary>An array of the asked type: active scene objects, or with all also inactive ones
		/// and prefabs.</summary>
		internal static Object[] Find(Type type, bool all)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || (!all && (go.IsPrefab || !go.activeInHierarchy)))
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
						found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		/// <summary>Brings the components under go up to date with whether they stand in the active
		/// scene: Awake the first time, the activation hook each time.</summary>
		internal static void Wake(GameObject go)
		{
			if (go.m_destroyed)
				return;
			bool live = go.activeInHierarchy && !go.IsPrefab;
			foreach (Component c in go.m_components.ToArray())
			{
				if (live && !c.m_live)
				{
					c.m_live = true;
					c.OnActivated();
				}
				else if (!live)
					c.m_live = false;
			}
			foreach (Transform child in go.transform)
				Wake(child.gameObject);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj)
				s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
				if (go.transform.parent != null)
					go.transform.parent.m_children.Remove(go.transform);
				s_objects.Remove(go);
			}
			else if (component is Transform)
			{
				DestroyNow(component.gameObject);
			}
			else if (component != null)
			{
				component.gameObject.m_components.Remove(component);
			}
			obj.m_destroyed = true;
		}

		/// <summary>Copies the object with its children and components; fields that point inside the
		/// copied tree point to the copies.</summary>
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			foreach (Object made in new List<Object>(map.Values))
			{
				Component c = made as Component;
				if (c != null && !(c is Transform))
				{
					Remap(c, map);
					c.OnCopied();
				}
			}
			if (position.HasValue)
				copy.transform.position = position.Value;
			if (rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			Wake(copy);
			return map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_activeSelf = source.m_activeSelf;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component clone = (Component)c.ShallowCopy();
				clone.m_gameObject = copy;
				clone.m_live = false;
				MonoBehaviour behaviour = clone as MonoBehaviour;
				if (behaviour != null)
				{
					behaviour.m_awoken = false;
					behaviour.m_started = false;
				}
				copy.m_components.Add(clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform)
			{
				GameObject childCopy = Copy(child.gameObject, map);
				childCopy.transform.m_parent = copy.transform;
				copy.transform.m_children.Add(childCopy.transform);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(c);
					Object obj = value as Object;
					Object mapped;
					if (obj != null)
					{
						if (map.TryGetValue(obj, out mapped))
							field.SetValue(c, mapped);
					}
					else if (value is Array)
					{
						Array array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							Object item = array.GetValue(i) as Object;
							if (item != null && map.TryGetValue(item, out mapped))
								array.SetValue(mapped, i);
						}
						field.SetValue(c, array);
					}
					else if (value is IList && value.GetType().IsGenericType)
					{
						IList list = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
							list.Add(item is Object && map.ContainsKey((Object)item) ? map[(Object)item] : item);
						field.SetValue(c, list);
					}
				}
			}
		}

		/// <summary>The instance method of that name on the type or its bases, public or not.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo method;
			if (!s_methods.TryGetValue(key, out method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1)
						{
							method = m;
							break;
						}
					}
				}
				s_methods[key] = method;
			}
			return method;
		}

		/// <summary>Calls the named message on target if it has it.</summary>
		internal static void Call(object target, string name, object value)
		{
			MethodInfo method = FindMethod(target.GetType(), name);
			if (method == null)
				return;
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>SendMessage: every behaviour of the object that has the method.</summary>
		internal static void Send(GameObject go, string name, object value)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed)
					Call(c, name, value);
		}

		class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		class Timer
		{
			public MonoBehaviour owner;
			public float at;
			public Action action;
		}
	}

	/// <summary>Engine components that move on with time after the frame's Updates.</summary>
	internal interface IFrameTicker
	{
		void Tick(float deltaTime);
	}
}
