// Stand-in for the engine's player loop, with Time, Application, Screen, Input, PlayerPrefs and
// Debug. Simulated time: each Step is one fixed frame. Per component: Awake; then, once the behaviour
// is enabled, Main (the load-time code of converted scripts) just before Start, before its first
// Update (Start as a coroutine when it returns IEnumerator); then Update, coroutines, invokes and
// LateUpdate. A sound that plays on awake starts when its object becomes active. Exceptions in
// script calls are logged to stderr, once per start, and the loop goes on. A host registers the
// scenes that LoadLevel builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame lasts exactly this long in simulated time, whereas Unity's deltaTime follows
		/// the real length of each frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static string CurrentScene { get; private set; }
		public static bool QuitRequested { get; set; }
		/// <summary>Where the engine's own reports go: scene loads, sounds, opened addresses.</summary>
		public static Action<string> Report = s => Console.WriteLine(s);

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour b, string m, float at, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object o, float at)> pendingDestroy = new List<(Object, float)>();
		static string pendingLevel;
		static int building;

		internal static void Register(GameObject g) => objects.Add(g);
		internal static IEnumerable<GameObject> ActiveObjects() => objects.Where(g => g.activeInHierarchy).ToList();
		public static IEnumerable<GameObject> AllObjects() => objects.ToList();

		/// <summary>Builds a scene's objects with Awake held back until all of them exist.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			foreach (GameObject g in objects.Where(g => g.transform.parent is null && g.activeInHierarchy).ToList()) Awaken(g);
		}

		/// <summary>A start of the program: time from zero, then the first scene.</summary>
		public static void Start(string scene)
		{
			Time.time = Time.unscaledTime = 0;
			Time.frameCount = 0;
			QuitRequested = false;
			logged.Clear();
			LoadScene(scene);
		}

		/// <summary>Resets the engine and builds the named scene, as at a start or LoadLevel.</summary>
		public static void LoadScene(string name)
		{
			// The old scene's objects are only marked destroyed and dropped here, with no
			// OnDisable or OnDestroy call, unlike Unity, which calls OnDestroy on the behaviours
			// of an unloaded scene.
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			// Unity leaves timeScale as it was across a scene load; this stub puts it back to 1 on
			// every load.
			Time.timeScale = 1;
			CurrentScene = name;
			if (Scenes.TryGetValue(name, out Action build))
			{
				Report("[scene] " + name);
				Build(build);
			}
			else Report("[scene] " + name + " requested; this host has no such scene");
		}

		internal static void Awaken(GameObject root)
		{
			if (building > 0) return;
			foreach (GameObject g in root.Descendants().Where(g => g.activeInHierarchy).ToList())
			{
				foreach (AudioSource s in g.components.OfType<AudioSource>().Where(s => s.playOnAwake && !s.playing)) s.Play();
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (b.awoken || b.destroyed) continue;
					b.awoken = true;
					// Awaken calls no OnEnable after Awake, unlike Unity, which calls OnEnable
					// right after Awake on an enabled behaviour of an active object.
					Call(b, "Awake", null, false);
				}
			}
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.unscaledTime += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			List<MonoBehaviour> all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in all)
			{
				if (!b.awoken || b.started || !b.enabled || !Live(b)) continue;
				b.started = true;
				Call(b, "Main", null, false);
				if (Call(b, "Start", null, false) is IEnumerator e) StartCoroutine(b, e, "Start");
			}
			Physics.Simulate(Time.deltaTime);
			foreach (MonoBehaviour b in all) if (b.started && b.enabled && Live(b)) Call(b, "Update", null, false);
			RunInvokes();
			// A coroutine whose object is inactive only waits here and resumes once the object is
			// active again; Unity stops the coroutines of a deactivated object for good.
			foreach (Coroutine c in coroutines.ToList()) if (!c.done && Live(c.owner) && Ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in all) if (b.started && b.enabled && Live(b)) Call(b, "LateUpdate", null, false);
			Input.EndFrame();
			foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToList()) { pendingDestroy.Remove(d); DestroyNow(d.o); }
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; LoadScene(level); }
		}

		/// <summary>Runs frames for the given simulated seconds of unscaled time.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += FrameTime) Step();
		}

		internal static void RequestLevel(string name) => pendingLevel = name;

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToList())
			{
				if (inv.at > Time.time || !invokes.Contains(inv)) continue;
				if (inv.b.destroyed) { invokes.Remove(inv); continue; }
				if (!inv.b.gameObject.activeInHierarchy) continue;
				int i = invokes.IndexOf(inv);
				if (inv.rate > 0) invokes[i] = (inv.b, inv.m, inv.at + inv.rate, inv.rate);
				else invokes.RemoveAt(i);
				Call(inv.b, inv.m, null, false);
			}
		}

		internal static void AddInvoke(MonoBehaviour b, string m, float time, float rate) => invokes.Add((b, m, Time.time + time, rate));

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, methodName = name };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool Ready(Coroutine c) => c.waitingFor switch
		{
			WaitForSeconds _ => Time.time >= c.resumeAt,
			WWW w => w.isDone,
			Coroutine inner => inner.done,
			_ => true,
		};

		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { LogException(c.owner, c.methodName ?? "coroutine", ex); more = false; c.stack.Clear(); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				c.waitingFor = y;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				else if (y is IEnumerator nested) { c.stack.Push(nested); c.waitingFor = null; continue; }
				return;
			}
			c.done = true;
		}

		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type t, string name)
		{
			if (!methods.TryGetValue((t, name), out MethodInfo[] found))
				methods[(t, name)] = found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).ToArray();
			return found;
		}

		/// <summary>Calls a method by name with no or one argument; false result when it has none.</summary>
		internal static object Call(object target, string name, object arg, bool hasArg) => TryCall(target, name, arg, hasArg, out object r) ? r : null;

		static bool TryCall(object target, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			MethodInfo[] found = Methods(target.GetType(), name);
			MethodInfo m = hasArg ? found.FirstOrDefault(x => x.GetParameters().Length == 1) ?? found.FirstOrDefault() : found.FirstOrDefault(x => x.GetParameters().Length == 0) ?? found.FirstOrDefault();
			if (m == null) return false;
			object[] args = new object[m.GetParameters().Length];
			if (args.Length == 1) args[0] = Convert(arg, m.GetParameters()[0].ParameterType);
			try { result = m.Invoke(target, args); }
			catch (TargetInvocationException ex) { LogException(target, name, ex.InnerException); }
			catch (Exception ex) { LogException(target, name, ex); }
			return true;
		}

		static object Convert(object arg, Type t)
		{
			if (arg == null || t.IsInstanceOfType(arg)) return arg ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
			if (t.IsEnum) return Enum.Parse(t, arg.ToString());
			return System.Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		static readonly HashSet<string> logged = new HashSet<string>();
		/// <summary>Each distinct exception is logged once per start, with the script line it came from.</summary>
		static void LogException(object target, string name, Exception ex)
		{
			string at = ex?.StackTrace?.Split('\n').FirstOrDefault(l => l.Contains(".cs:line"))?.Trim() ?? "";
			string text = $"Exception in {target.GetType().Name}.{name}: {ex?.GetType().Name}: {ex?.Message} {at}";
			// A repeat of the same text is dropped until the next Start, whereas Unity logs every
			// occurrence of an exception.
			if (logged.Add(text)) Console.Error.WriteLine(text);
		}

		internal static void SendMessage(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			if (g.activeInHierarchy)
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
					if (!b.destroyed) received |= TryCall(b, name, arg, hasArg, out _);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine($"SendMessage {name} has no receiver!");
		}

		internal static void Destroy(Object o, float t) { if (!Object.IsNull(o)) pendingDestroy.Add((o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject g)
			{
				foreach (GameObject d in g.Descendants().ToList())
				{
					// Descendants and their components are only flagged and removed here, with no
					// OnDisable or OnDestroy call, unlike Unity, which calls OnDestroy on each
					// behaviour first.
					d.destroyed = true;
					foreach (Component c in d.components) c.destroyed = true;
					objects.Remove(d);
				}
				g.transform.parentTransform?.children.Remove(g.transform);
			}
			else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			building++;
			try { copy = CloneTree(src, null, map); }
			finally { building--; }
			copy.name = src.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (copy.activeInHierarchy) Awaken(copy);
			return original is Component oc ? (Object)map[oc] : copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			if (parent != null) g.transform.SetParent(parent, false);
			else if (src.transform.parent != null) g.transform.SetParent(src.transform.parent, false);
			foreach (Component c in src.components.Where(c => !(c is Transform)))
			{
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour cb) ((Behaviour)d).isEnabled = cb.isEnabled;
				g.Attach(d);
				map[c] = d;
			}
			foreach (Transform child in src.transform.children.ToList()) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object from, object to, Type t, Dictionary<object, object> map)
		{
			// Every instance field not marked NonSerialized is copied, private ones too; Unity's
			// Instantiate copies only serialized fields, so there a private field without
			// SerializeField starts from its default.
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized) f.SetValue(to, CloneValue(f.GetValue(from), map));
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out object m) ? m : o;
				case string _: return v;
				case Array a:
					Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
					return copy;
			}
			Type t = v.GetType();
			if (t.IsValueType || !t.IsSerializable) return v;
			object n = Activator.CreateInstance(t, true);
			CopyFields(v, n, t, map);
			return n;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		internal static float unscaledTime;
		public static float realtimeSinceStartup => unscaledTime;
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, WindowsWebPlayer, Android, IPhonePlayer, LinuxPlayer }

	public static class Application
	{
		/// <summary>Set by the host; desktop unless it says otherwise.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static void LoadLevel(string name) => Engine.RequestLevel(name);
		public static void OpenURL(string url) => Engine.Report("[open] " + url);
		public static void Quit() { Engine.Report("[quit]"); Engine.QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		/// <summary>
		/// The new size takes effect at once; Unity applies a resolution change only when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class QualitySettings
	{
		public static float shadowDistance { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	/// <summary>Kept in a JSON file (its path a setting) so that the next start sees it.</summary>
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static string Path
		{
			get => path;
			set
			{
				path = value;
				values = path != null && File.Exists(path)
					? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
			}
		}
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is long or int ? System.Convert.ToInt32(v) : 0;
		public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
		/// <summary>
		/// Each set writes the whole file at once, whereas Unity keeps changes in memory until Save
		/// is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = (long)value; Save(); }
		public static void SetString(string key, string value) { values[key] = value ?? ""; Save(); }
		public static void Save() { if (path != null) File.WriteAllText(path, JsonConvert.SerializeObject(values)); }
	}
}
