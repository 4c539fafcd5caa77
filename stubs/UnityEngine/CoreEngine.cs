// Stand-in for the Unity engine (UnityEngine): the player loop (EngineHost, the host's entry),
// the lifecycle messages found by reflection, Destroy, Instantiate's copy, SendMessage and the
// coroutine scheduler. One thread; the host calls EngineHost.Frame() for each frame.
#pragma warning disable SYSLIB0050 // [Serializable] and [NonSerialized] are what the engine's serializer reads
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: runs frames, quits, resets for tests, puts assets
	/// at Resources paths and sets the input.</summary>
	public static class EngineHost
	{
		/// <summary>Seconds of game time per frame.</summary>
		public static float FrameStep { get; set; } = 0.02f;
		public static bool QuitRequested { get; internal set; }
		/// <summary>Keys pressed down in the next frame (cleared after it).</summary>
		public static HashSet<KeyCode> KeysDown { get; } = new HashSet<KeyCode>();
		/// <summary>Mouse buttons pressed down / released in the next frame (cleared after it).</summary>
		public static HashSet<int> MouseButtonsDown { get; } = new HashSet<int>();
		public static HashSet<int> MouseButtonsUp { get; } = new HashSet<int>();
		public static Vector3 MousePosition { get; set; }

		/// <summary>One frame: time, a pending scene load, Start, Update, coroutines, end of frame,
		/// destroys, then a scene load asked during the frame.</summary>
		public static void Frame() { Core.Frame(); }

		/// <summary>OnApplicationQuit to every component, and QuitRequested.</summary>
		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var c in Core.AllComponents())
				Core.Call(c, "OnApplicationQuit");
		}

		/// <summary>Puts an asset at a Resources path (it takes precedence over files). A GameObject
		/// (or a component's GameObject) put there leaves the scene, as a prefab: no more messages.
		/// Build a prefab inactive so that its own Awake does not run, put it here, then SetActive(true)
		/// so that its copies start active.</summary>
		public static void SetResource(string path, Object asset) { Resources.SetHostAsset(path, asset); }

		/// <summary>Reloads PlayerPrefs from another file; later saves go there.</summary>
		public static void UsePlayerPrefs(string path) { PlayerPrefs.Use(path); }

		/// <summary>For tests: every object gone without callbacks, no host assets, time 0, no
		/// active scene, no quit, no sceneLoaded subscribers, no input.</summary>
		public static void Reset()
		{
			foreach (var go in Core.objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			Core.objects.Clear();
			Core.coroutines.Clear();
			Core.pendingDestroy.Clear();
			Core.frameCount = 0;
			Core.inFrame = Core.inEndOfFrame = false;
			Resources.ClearHostAssets();
			Time.time = 0;
			Time.deltaTime = 0;
			QuitRequested = false;
			KeysDown.Clear();
			MouseButtonsDown.Clear();
			MouseButtonsUp.Clear();
			MousePosition = default(Vector3);
			SceneManagement.SceneManager.ResetScenes();
		}
	}

	internal static class Core
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static bool inFrame, inEndOfFrame;
		internal static int frameCount;

		internal static void Frame()
		{
			WWW.WaitInFlight(EngineHost.FrameStep);
			inFrame = true;
			frameCount++;
			Time.deltaTime = EngineHost.FrameStep;
			Time.time += Time.deltaTime;
			SceneManagement.SceneManager.ApplyPending();

			var list = AllComponents();
			foreach (var c in list)
				if (c.live && !c.started && !c.destroyed)
				{
					c.started = true;
					var result = Call(c, "Start");
					if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
				}
			foreach (var c in list)
				if (c.live && c.started && !c.destroyed)
					Call(c, "Update");

			foreach (var co in coroutines.ToArray())
				if (!co.done && !co.waitEndOfFrame && co.waitFor == null && co.ReadyAfterUpdate())
					Step(co);

			inEndOfFrame = true;
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.waitEndOfFrame && co.endFrame <= frameCount)
				{
					co.waitEndOfFrame = false;
					Step(co);
				}
			inEndOfFrame = false;

			foreach (var pair in pendingDestroy.ToArray())
				if (pair.Value <= Time.time)
				{
					pendingDestroy.Remove(pair);
					DestroyNow(pair.Key, false);
				}
			inFrame = false;
			SceneManagement.SceneManager.ApplyPending();
			EngineHost.KeysDown.Clear();
			EngineHost.MouseButtonsDown.Clear();
			EngineHost.MouseButtonsUp.Clear();
		}

		internal static List<Component> AllComponents()
		{
			var list = new List<Component>();
			foreach (var go in objects.ToArray())
				list.AddRange(go.components);
			return list;
		}

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (var child in root.transform.children.ToArray())
				foreach (var go in Tree(child.gameObject))
					yield return go;
		}

		// ---- lifecycle ----

		static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabled; }

		/// <summary>Brings a component's state in line with its object: Awake once it is first
		/// active, OnEnable/OnDisable when it goes live or stops being live.</summary>
		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.gameObject == null) return;
			bool active = c.gameObject.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				if (c.destroyed) return;
				active = c.gameObject.activeInHierarchy;
			}
			bool live = active && c.awoken && IsEnabled(c);
			if (live != c.live)
			{
				c.live = live;
				Call(c, live ? "OnEnable" : "OnDisable");
			}
			if (!active && c is MonoBehaviour mb) StopCoroutines(mb, co => true);
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (var go in Tree(root).ToArray())
				foreach (var c in go.components.ToArray())
					Refresh(c);
		}

		internal static void SetKept(GameObject root, bool kept)
		{
			foreach (var go in Tree(root)) go.kept = kept;
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>An instance method of that name and parameter count, private ones and those of
		/// base classes too, the most derived first.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (methods.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a message (Awake, Update...) if the component has it; an exception is
		/// logged and the frame goes on, as in the engine.</summary>
		internal static object Call(Component c, string message)
		{
			if (c is Transform) return null;
			var m = FindMethod(c.GetType(), message, 0);
			if (m == null) return null;
			return Invoke(m, c, null);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void SendMessage(GameObject go, string name, bool hasValue, object value)
		{
			bool received = false;
			foreach (var c in go.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				MethodInfo m = hasValue ? FindMethod(c.GetType(), name, 1) : null;
				if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				{
					received = true;
					Invoke(m, c, new[] { value });
					continue;
				}
				m = FindMethod(c.GetType(), name, 0);
				if (m != null)
				{
					received = true;
					Invoke(m, c, null);
				}
			}
			if (!received)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- destroy ----

		internal static void DestroyLater(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj, bool immediate)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				var tree = Tree(go).ToArray();
				foreach (var g in tree)
					foreach (var c in g.components.ToArray())
						DestroyComponent(c);
				foreach (var g in tree)
				{
					g.destroyed = true;
					objects.Remove(g);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
			if (c.live)
			{
				c.live = false;
				Call(c, "OnDisable");
			}
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
		}

		/// <summary>Destroys the objects of the scene (roots not kept by DontDestroyOnLoad).</summary>
		internal static void UnloadScene()
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.kept && !go.asset)
					DestroyNow(go, false);
		}

		// ---- Instantiate ----

		static readonly HashSet<Type> engineTypes = new HashSet<Type>
			{ typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

		/// <summary>A copy of a GameObject (or of the GameObject of a component) with its
		/// components and children: fields copied, references into the copied tree remapped;
		/// the copy then gets Awake/OnEnable when active. Other objects are copied shallowly.</summary>
		internal static Object Clone(Object original, Transform parent)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				return original.ShallowCopy();
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, pair.Value, from.GetType(), map);
			if (parent != null) root.transform.SetParent(parent, false);
			else
			{
				root.transform.localPosition = source.transform.position;
				Core.RefreshTree(root);
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
			bool wasActive = source.activeSelf;
			var go = new GameObject(source.name, types);
			// inactive until the whole copy is built, so no message runs on a half-made copy
			go.SetActive(false);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (source.transform is RectTransform rt) CopyFields(rt, go.transform, typeof(RectTransform), map);
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = go.AddComponentQuiet(c.GetType());
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
			}
			foreach (var child in source.transform.children)
			{
				var childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParent(go.transform, false);
			}
			go.kept = false;
			if (wasActive) go.ActivateQuiet();
			return go;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (var t = type; t != null && !engineTypes.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (CopyValue(f.GetValue(from), f.FieldType, map, out var value))
						f.SetValue(to, value);
				}
		}

		/// <summary>The copy of one field's value, as the engine's serializer makes it: objects of
		/// the copied tree remapped, others kept; arrays, lists and [Serializable] classes copied;
		/// delegates and other references left as the new component's constructor made them.</summary>
		static bool CopyValue(object v, Type declared, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (typeof(Delegate).IsAssignableFrom(declared)) return false;
			if (v == null || v is string || declared.IsValueType || v.GetType().IsValueType) return true;
			if (v is Object o)
			{
				result = map.TryGetValue(o, out var mapped) ? mapped : o;
				return true;
			}
			var type = v.GetType();
			if (type.IsArray)
			{
				var src = (Array)v;
				var elementType = type.GetElementType();
				if (typeof(Delegate).IsAssignableFrom(elementType)) return false;
				var arr = Array.CreateInstance(elementType, src.Length);
				for (int i = 0; i < src.Length; i++)
					if (CopyValue(src.GetValue(i), elementType, map, out var e)) arr.SetValue(e, i);
				result = arr;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = type.GetGenericArguments()[0];
				if (typeof(Delegate).IsAssignableFrom(elementType)) return false;
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v)
					list.Add(CopyValue(item, elementType, map, out var e) ? e : null);
				result = list;
				return true;
			}
			if (type.IsSerializable && !(type.Namespace ?? "").StartsWith("System"))
			{
				if (map.TryGetValue(v, out var done)) { result = done; return true; }
				var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				CopyFields(v, copy, type, map);
				result = copy;
				return true;
			}
			return false;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.ToArray())
				if (co.owner == (object)owner && which(co))
				{
					co.done = true;
					coroutines.Remove(co);
				}
		}

		/// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
		internal static void Step(Coroutine co)
		{
			while (!co.done)
			{
				bool more;
				try
				{
					more = co.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (co.done) return;
				if (!more)
				{
					Finish(co);
					return;
				}
				object y = co.routine.Current;
				co.waitFrame = frameCount + 1;
				co.waitTime = 0;
				co.waitOperation = null;
				if (y is WaitForSeconds ws)
					co.waitTime = Time.time + ws.seconds;
				else if (y is WaitForEndOfFrame)
				{
					co.waitEndOfFrame = true;
					co.endFrame = inFrame && !inEndOfFrame ? frameCount : frameCount + 1;
				}
				else if (y is AsyncOperation op)
					co.waitOperation = op;
				else if (y is Coroutine || y is IEnumerator)
				{
					var child = y as Coroutine ?? StartCoroutine(co.owner, (IEnumerator)y, null);
					if (child == null || child.done) continue;
					co.waitFor = child;
					child.waiters.Add(co);
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			foreach (var waiter in co.waiters.ToArray())
				if (!waiter.done && waiter.waitFor == co)
				{
					waiter.waitFor = null;
					Step(waiter);
				}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>Nothing is pressed unless the host sets EngineHost.KeysDown / MouseButtons*.</summary>
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return EngineHost.KeysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return EngineHost.MouseButtonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return EngineHost.MouseButtonsUp.Contains(button); }
		public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
	}

	/// <summary>The console is the log.</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		/// <summary>Ends the host's loop: OnApplicationQuit to all, EngineHost.QuitRequested.</summary>
		public static void Quit() { EngineHost.Quit(); }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		/// <summary>Made once and kept in the PlayerPrefs file: another file is another device.</summary>
		public static string deviceUniqueIdentifier { get { return PlayerPrefs.DeviceId(); } }
	}
}
