// Stands in for the Unity engine: the frame loop (PlayerLoop), script calls by reflection, Instantiate's copy, Time, Application, Screen, Input, Debug, PlayerPrefs, SystemInfo, Handheld.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The frame loop that the start drives: one RunFrame call a frame.</summary>
	public static class PlayerLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pending = new List<KeyValuePair<Object, float>>();
		static bool quitSent, loadPending;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>Set by Application.LoadLevel; all objects are destroyed at the end of that frame. The start boots again and clears it.</summary>
		public static bool LevelLoadRequested { get; set; }
		/// <summary>Exceptions thrown by scripts (logged, as Unity does, and counted).</summary>
		public static int ExceptionCount { get; set; }

		/// <summary>Runs one frame: Start of new behaviours, Update, coroutines, LateUpdate, then the destroys; advances Time by deltaSeconds.</summary>
		public static void RunFrame(float deltaSeconds)
		{
			Time.Advance(deltaSeconds);
			Input.BeginFrame();
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.onEnabled && !m.started && !m.destroyed) { m.started = true; Behaviours.Call(m, "Start", null); }
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.onEnabled && m.started && !m.destroyed) Behaviours.Call(m, "Update", null);
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) c.done = true;
				c.Step();
			}
			routines.RemoveAll(c => c.done);
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.onEnabled && m.started && !m.destroyed) Behaviours.Call(m, "LateUpdate", null);
			foreach (KeyValuePair<Object, float> p in pending.ToArray())
				if (p.Value <= Time.time) { pending.Remove(p); p.Key.DestroyNow(); }
			if (loadPending) { loadPending = false; DestroyAll(); }
		}

		internal static void QueueDestroy(Object o, float at) { pending.Add(new KeyValuePair<Object, float>(o, at)); }

		/// <summary>
		/// The level index given to Application.LoadLevel goes no further: no scene is loaded, and
		/// every root object is destroyed at the end of the frame, while Unity loads the given
		/// scene and keeps the objects marked to survive the load.
		/// </summary>
		internal static void LoadLevel() { loadPending = LevelLoadRequested = true; }

		internal static void Quit()
		{
			// Unlike Unity, where Quit closes the player, this only sets the flag, sends
			// OnApplicationQuit once and saves PlayerPrefs; frames keep running until the caller
			// checks QuitRequested.
			QuitRequested = true;
			if (quitSent) return;
			quitSent = true;
			foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.destroyed && m.go.activeInHierarchy) Behaviours.Call(m, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>The app goes to the background (true) or comes back: OnApplicationFocus and OnApplicationPause to the live behaviours, as a device sends them.</summary>
		public static void Pause(bool paused)
		{
			if (paused) { Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); }
			else { Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); }
		}
		static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.destroyed && m.go.activeInHierarchy) Behaviours.Call(m, name, new object[] { arg });
		}

		static void DestroyAll()
		{
			foreach (GameObject g in GameObject.all.ToArray()) if ((object)g.transform.parentT == null) g.DestroyNow();
			pending.Clear();
		}

		/// <summary>Destroys all objects and clears the clock, input, quit and load flags.</summary>
		public static void Reset()
		{
			DestroyAll();
			behaviours.Clear(); routines.Clear(); GameObject.all.Clear();
			QuitRequested = LevelLoadRequested = quitSent = loadPending = false; ExceptionCount = 0;
			Time.Reset(); Input.Clear(); Resources.loaded.Clear();
		}
	}

	/// <summary>Script calls by name (any access level), as Unity makes them.</summary>
	internal static class Behaviours
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		/// <summary>The method of that name (any access level); exact: with argc parameters, else with argc or at most one.</summary>
		internal static MethodInfo Find(Type type, string name, int argc, bool exact)
		{
			string key = type.FullName + ":" + name + ":" + argc + exact;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				MethodInfo any = null;
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == argc) { found = mi; break; }
					if (n <= 1 && any == null && !exact) any = mi;
				}
				if (found == null) found = any;
			}
			cache[key] = found;
			return found;
		}

		internal static bool Call(MonoBehaviour m, string name, object[] args)
		{
			MethodInfo mi = Find(m.GetType(), name, args == null ? 0 : args.Length, true);
			if (mi == null) return false;
			Invoke(m, mi, args);
			return true;
		}

		static void Invoke(MonoBehaviour m, MethodInfo mi, object[] args)
		{
			ParameterInfo[] ps = mi.GetParameters();
			object[] a = null;
			if (ps.Length == 1)
			{
				object v = args != null && args.Length > 0 ? args[0] : null;
				Type pt = ps[0].ParameterType;
				if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
				else if (v != null && !pt.IsInstanceOfType(v) && v is IConvertible) { try { v = Convert.ChangeType(v, pt); } catch (Exception) { } }
				a = new object[] { v };
			}
			try
			{
				object r = mi.Invoke(m, a);
				if (r is IEnumerator e && !m.destroyed) Start(m, e, mi.Name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		internal static bool Send(GameObject g, string name, object value)
		{
			if (g.destroyed || !g.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour m) || m.destroyed) continue;
				MethodInfo mi = Find(m.GetType(), name, value == null ? 0 : 1, false);
				if (mi == null || mi.GetParameters().Length > 1) continue;
				any = true;
				Invoke(m, mi, new object[] { value });
			}
			return any;
		}

		/// <summary>An activation (or an instantiation) wakes and enables the children before their parent, as the game's
		/// scripts need (a profile card sets its level number at Awake); a deactivation goes from the parent down.</summary>
		internal static void Refresh(GameObject g)
		{
			bool act = g.activeInHierarchy;
			if (!act) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m) Refresh(m);
			foreach (Transform t in g.transform.children.ToArray()) Refresh(t.gameObject);
			if (act) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m) Refresh(m);
		}

		internal static void Refresh(MonoBehaviour m)
		{
			if (m.destroyed || m.dying || m.go.asset) return;
			bool act = m.go.activeInHierarchy;
			if (act && !m.awoken) { m.awoken = true; Call(m, "Awake", null); if (m.destroyed || m.dying) return; act = m.go.activeInHierarchy; }
			bool want = act && m.enabled && m.awoken;
			if (want != m.onEnabled) { m.onEnabled = want; Call(m, want ? "OnEnable" : "OnDisable", null); }
			if (!act) StopAll(m);
		}

		internal static void Destroyed(MonoBehaviour m)
		{
			if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable", null); }
			if (m.awoken) Call(m, "OnDestroy", null);
			StopAll(m);
			PlayerLoop.behaviours.Remove(m);
		}

		internal static void StopAll(MonoBehaviour m) { foreach (Coroutine c in PlayerLoop.routines) if (c.owner == (object)m) c.done = true; }

		internal static Coroutine Start(MonoBehaviour m, IEnumerator e, string method)
		{
			if (e == null) return null;
			if (!m.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!"); return null; }
			Coroutine c = new Coroutine { owner = m, root = e, method = method };
			c.stack.Push(e);
			PlayerLoop.routines.Add(c);
			c.Step();
			return c;
		}
	}

	/// <summary>Instantiate: copies a GameObject with its children and components; references inside the copy point at the copy.</summary>
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)src == null) { Object o = (Object)MemberwiseCloneOf(original); return o; }
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Make(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> p in map)
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, c.GetType(), map, 0);
			Behaviours.Refresh(copy);
			return (Object)map[original];
		}

		static object MemberwiseCloneOf(object o) { return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null); }

		static GameObject Make(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name, false);
			g.active = src.active; g.placeholder = src.placeholder; g.depth = src.depth; g.layer = src.layer;
			map[src] = g; map[src.transform] = g.transform;
			Transform t = g.transform, st = src.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if ((object)parent != null) { t.parentT = parent; parent.children.Add(t); }
			for (int i = 1; i < src.components.Count; i++)
			{
				Component sc = src.components[i];
				GameObject prev = GameObject.adding; GameObject.adding = g;
				Component c;
				try { c = (Component)Activator.CreateInstance(sc.GetType(), true); } finally { GameObject.adding = prev; }
				c.go = g; g.components.Add(c); map[sc] = c;
				if (c is MonoBehaviour m) PlayerLoop.behaviours.Add(m);
			}
			foreach (Transform ch in st.children) Make(ch.gameObject, t, map);
			return g;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return !t.IsPointer;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
		}

		internal static bool Copied(FieldInfo f)
		{
			if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !Serializable(f.FieldType)) return false;
			Type d = f.DeclaringType;
			if (d == typeof(Object) || d == typeof(Component) || d == typeof(MonoBehaviour)) return false;
			bool engine = d.Assembly == typeof(Object).Assembly || d.Assembly.GetName().Name == "Plugins";
			return engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Copied(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { object n; return map.TryGetValue(o, out n) ? n : o; }
			if (depth > 7) return null;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, c, v.GetType(), map, depth + 1);
			return c;
		}
	}

	public static class Time
	{
		static float t, dt, real;
		static int frames;
		public static float time { get { return t; } }
		public static float deltaTime { get { return dt; } }
		public static float realtimeSinceStartup { get { return real; } }
		internal static int frameCount { get { return frames; } }
		/// <summary>
		/// realtimeSinceStartup grows only by the deltas passed to RunFrame, so it follows the
		/// simulated clock; in Unity it is wall-clock time that keeps running even when frames
		/// stall.
		/// </summary>
		internal static void Advance(float d) { dt = d; t += d; real += d; frames++; }
		internal static void Reset() { t = dt = real = 0; frames = 0; }
	}

	public enum NetworkReachability { ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		/// <summary>The folder holding Game.sln, found by walking up from the program's folder (or the current folder).</summary>
		public static string RepoRoot()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
			return Directory.GetCurrentDirectory();
		}
		static string Temp(string sub) { string p = Path.Combine(Path.GetTempPath(), "unity-standin", sub); Directory.CreateDirectory(p); return p; }
		public static string streamingAssetsPath = Path.Combine(RepoRoot(), "src", "StreamingAssets");
		public static string temporaryCachePath = Temp("cache");
		public static string persistentDataPath = Temp("data");
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		/// <summary>
		/// A fixed value that nothing here changes; Unity reports the device's current connection.
		/// </summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>All objects are destroyed at the end of the frame; PlayerLoop.LevelLoadRequested tells the start to boot again.</summary>
		public static void LoadLevel(int index) { PlayerLoop.LoadLevel(); }
		public static void Quit() { PlayerLoop.Quit(); }
		/// <summary>
		/// Only logs the address; Unity hands the URL to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Writes a PNG of a new Texture2D sized to Screen, not the rendered frame that Unity
		/// captures.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			string p = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(p, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}

	public enum ScreenOrientation { AutoRotation = 5 }

	public static class Screen
	{
		/// <summary>
		/// Writable fields with a fixed size that nothing here updates; in Unity these are
		/// read-only and report the real display.
		/// </summary>
		public static int width = 1024, height = 768;
		public static ScreenOrientation orientation = ScreenOrientation.AutoRotation;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
		public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; deltaTime = 0; tapCount = 1; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	/// <summary>Input fed by the start or a test: SetTouches/SetKeyDown apply to the next frame only.</summary>
	public static class Input
	{
		static Touch[] nextTouches = new Touch[0], cur = new Touch[0];
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
		public static void SetTouches(params Touch[] touches) { nextTouches = touches ?? new Touch[0]; }
		public static void SetKeyDown(KeyCode key) { nextKeys.Add(key); }
		internal static void BeginFrame()
		{
			cur = nextTouches; nextTouches = new Touch[0];
			keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
		}
		internal static void Clear() { nextTouches = cur = new Touch[0]; nextKeys.Clear(); keys.Clear(); }
		public static Touch[] touches { get { return (Touch[])cur.Clone(); } }
		public static int touchCount { get { return cur.Length; } }
		public static Touch GetTouch(int index) { return cur[index]; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { PlayerLoop.ExceptionCount++; Console.Error.WriteLine("Exception: " + exception); }
	}

	/// <summary>Kept in persistentDataPath/PlayerPrefs.json.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;
		/// <summary>
		/// Values live in a JSON file under persistentDataPath, each stored with a type prefix,
		/// whereas Unity keeps them in the platform's own preference store.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
				}
				return values;
			}
		}
		static string Get(string key, char kind) { string v; return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == kind ? v.Substring(2) : null; }
		public static void SetInt(string key, int value) { Values[key] = "i:" + value; }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(values));
		}
	}

	public static class SystemInfo
	{
		public static bool supportsVibration = true;
		/// <summary>
		/// Fixed values; Unity reports the device it runs on.
		/// </summary>
		public static string deviceModel = "StandIn Tablet";
		public static string operatingSystem = "Android OS 4.4.2 / API-19";
	}

	public static class Handheld
	{
		/// <summary>
		/// Only logs; Unity vibrates the device on hardware that supports it.
		/// </summary>
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}
}
