// The host: does the engine's part that the engine stand-in leaves to it. It registers the scenes
// (Scenes.cs), starts at logo, and reads one command a line from the terminal or a piped file.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Host.Start(Environment.GetEnvironmentVariable("TANK_PREFS") ?? "player.prefs", Environment.TickCount);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Host.Execute(line);
		return 0;
	}
}

public static class Host
{
	public const string Help = "commands: wait SECONDS | send OBJECT METHOD [ARG] | click OBJECT | type OBJECT TEXT | " +
		"axis NAME VALUE | key NAME | mouse BUTTON down|up | mousepos X Y | touch ID X Y began|moved|stationary|ended | " +
		"platform desktop|android | show [FILTER] | quit";

	public static void Start(string prefsPath, int seed = 1)
	{
		PlayerPrefs.Path = prefsPath;
		UnityEngine.Random.InitState(seed);
		Scenes.Register();
		Engine.Start("logo");
	}

	/// <summary>
	/// The named object, active ones first; "_" stands for a space in a name, and "a/b" is the
	/// child b of the object a.
	/// </summary>
	public static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		GameObject g = Engine.AllObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault(g => Named(g, names[0]));
		foreach (string name in names.Skip(1))
			g = g?.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(c => Named(c, name));
		return g;
	}
	static bool Named(GameObject g, string name) => g.name == name || g.name.Replace(' ', '_') == name;

	// Handlers that credit what the store sells: the game calls them, a typed command may not.
	static readonly string[] StoreOnly = { "iap_con_finish_iap", "ui_add_gold" };

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	public static void Execute(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		GameObject target = w.Length > 1 ? Find(w[1]) : null;
		switch (w[0])
		{
			case "wait": Engine.Run(F(w[1])); break;
			case "send" when w.Skip(2).Intersect(StoreOnly).FirstOrDefault() is string paid:
				Console.WriteLine("[host] " + paid + " is refused: only a paid purchase in the store credits it");
				break;
			case "send" when target:
				if (w.Length > 3) target.SendMessage(w[2], w[3], SendMessageOptions.RequireReceiver);
				else target.SendMessage(w[2], SendMessageOptions.RequireReceiver);
				break;
			case "click" when target:
				// A click reaches a widget only while the scene's UICamera is enabled and the widget is shown.
				UICamera ui = UnityEngine.Object.FindObjectOfType<UICamera>();
				if (ui && ui.enabled && target.activeInHierarchy) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				else Console.WriteLine("[click] " + w[1] + " did not respond");
				break;
			case "type" when target: target.GetComponent<UILabel>().text = string.Join(' ', w.Skip(2)); break;
			case "axis": Input.Axes[w[1].Replace('_', ' ')] = F(w[2]); break;
			case "key": Input.KeysDown.Add(w[1]); break;
			case "mouse": (w[2] == "down" ? Input.MouseDown : Input.MouseUp).Add(int.Parse(w[1])); break;
			case "mousepos": Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0); break;
			case "touch":
				var touch = new Touch { fingerId = int.Parse(w[1]), position = new Vector2(F(w[2]), F(w[3])), phase = Enum.Parse<TouchPhase>(w[4], true) };
				int finger = Array.FindIndex(Input.touches, t => t.fingerId == touch.fingerId);
				Input.touches = finger < 0 ? Input.touches.Append(touch).ToArray() : Input.touches.Select((t, i) => i == finger ? touch : t).ToArray();
				break;
			case "platform": Application.platform = w[1] == "android" ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer; break;
			case "show": Show(w.Length > 1 ? w[1] : ""); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine(target is null && w.Length > 1 && w[0] is "send" or "click" or "type" ? "[host] no object " + w[1] : Help); break;
		}
	}

	/// <summary>
	/// Lists the scene's active objects that show something with what they show (a label's or
	/// on-screen text, a bar's value, the camera's view, the sky's hour, the terrain trees' colour),
	/// then the other active objects; with a filter, only those whose name holds it.
	/// </summary>
	public static void Show(string filter)
	{
		Console.WriteLine("[show] scene " + Engine.CurrentScene + " at " + Time.time.ToString("f1") + " s");
		var active = Engine.AllObjects().Where(g => g.activeInHierarchy && g.name.Contains(filter)).Select(g => (g, shown: Shown(g))).ToList();
		foreach (var (g, shown) in active.Where(a => a.shown != null)) Console.WriteLine("  " + g.name + ": " + shown);
		Console.WriteLine("  objects: " + string.Join(", ", active.Where(a => a.shown == null).GroupBy(a => a.g.name)
			.Select(n => n.Count() > 1 ? n.Key + " x" + n.Count() : n.Key)));
	}

	static string Shown(GameObject g)
	{
		if (g.GetComponent<UILabel>() is UILabel label) return label.text;
		if (g.GetComponent<GUIText>() is GUIText text) return text.text;
		if (g.GetComponent<UIProgressBar>() is UIProgressBar bar) return bar.value.ToString("0.00", CultureInfo.InvariantCulture);
		if (g.GetComponent<Camera>() is Camera cam && cam == Camera.main)
			return FormattableString.Invariant($"position {cam.transform.position}, heading {cam.transform.eulerAngles.y:f1}, field of view {cam.fieldOfView:f1}");
		if (g.GetComponent<TOD_Sky>() is TOD_Sky sky) return FormattableString.Invariant($"hour {sky.Cycle.Hour:f2}");
		if (g.GetComponent<Terrain>() is Terrain terrain)
		{
			TreeInstance[] trees = terrain.terrainData.treeInstances;
			float n = Math.Max(1, trees.Length);
			var mean = new Color(trees.Sum(t => t.color.r) / n, trees.Sum(t => t.color.g) / n, trees.Sum(t => t.color.b) / n, trees.Sum(t => t.color.a) / n);
			return trees.Length + " trees, mean colour " + mean;
		}
		return null;
	}
}
