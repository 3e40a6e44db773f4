// The scenes the host builds in place of the engine's scene files: objects, components and their
// inspector values (read from data/game.json), with blank placeholders for art and sound. Every
// widget a script names in a field is an object of that name; buttons send what their field's
// name says, through the game's own ui_message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.Scenes["logo"] = () => { Camera(); Make<logo>("logo"); };
		Engine.Scenes["loading"] = () => { Camera(); Make<loading>("loading"); };
		Engine.Scenes["main"] = MainMenu;
		RegisterBattles();
	}

	/// <summary>The inspector values: data/game.json beside the host.</summary>
	public static readonly JObject Data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "game.json")));

	/// <summary>Sets a component's fields from a part of the data file.</summary>
	static T Values<T>(T target, JToken values)
	{
		JsonConvert.PopulateObject(values.ToString(), target);
		return target;
	}

	// Widgets that start hidden: pop-up bars and panels a button or the scripts open.
	static readonly HashSet<string> Hidden = new HashSet<string> {
		"add_gold_bar", "add_coin_bar", "add_medal_bar", "new_data_bar", "change_name_bar", "boss_lock_bar",
		"survival_lock_bar", "rating_bar", "upgrade_bar", "mission_bar", "stage_bar", "survivor_bar", "boss_bar",
		"time_limited_bar", "ad_plane", "final_bar", "title", "final_reward", "mission_complete", "mission_failed" };

	// What a button object sends to the UI object when clicked: method and value.
	static readonly Dictionary<string, (string func, int value)> Buttons = new Dictionary<string, (string, int)> {
		["next_button"] = ("ui_next_tank", 0), ["previous_button"] = ("ui_previous_tank", 0),
		["buy_button"] = ("ui_buy_tank", 0), ["unlock_button"] = ("ui_unlock_tank", 0),
		["set_team_mate_button"] = ("ui_set_team_mate", 0), ["survior_button"] = ("ui_open_survival_mode", 0),
		["boss_mode_button"] = ("ui_open_boss_mode", 0), ["survivor_start_button"] = ("ui_go_survior_mode", 0),
		["boss_mode_go_button"] = ("ui_go_boss_mode", 0), ["collect_gift_button"] = ("ui_collect_gift", 0),
		["change_name_button"] = ("ui_change_name", 0), ["change_name_free_button"] = ("ui_change_name", 0),
		["info_login_button"] = ("ui_login_account", 0), ["info_logout_button"] = ("ui_logout_account", 0),
		["check_data_button"] = ("ui_check_data_online", 0), ["free_coin_button"] = ("ui_free_coin", 0),
		["button_one_999"] = ("iap_con_do_iap", 9), ["button_one_1999"] = ("iap_con_do_iap", 10),
		["button_one_4999"] = ("iap_con_do_iap", 11), ["button_one_2999"] = ("iap_con_do_iap", 12),
		["button_one_9999"] = ("iap_con_do_iap", 13), ["button_one_19999"] = ("iap_con_do_iap", 14),
		["button_time_799"] = ("iap_con_do_iap", 6), ["button_time_1899"] = ("iap_con_do_iap", 16),
		["button_time_2999"] = ("iap_con_do_iap", 17) };

	// The panels and the widgets built under them (by name; $1 names a row), so that a closed panel
	// hides them.
	static readonly (string panel, string widgets)[] Panels = {
		("loading_bar", "^loading_label$"), ("new_data_bar", "^data_(local|server)_"),
		("upgrade_bar", "^upgrade_\\w+_root$"), ("upgrade_$1_root", "^upgrade_(\\w+?)_(cur|next|coin)_"),
		("stage_bar", "^stage_(com|button)_"), ("mission_bar", "^(stage_name_uilabel|mission_(lock|com|button)_)"),
		("time_limited_bar", "^(bar_time_label|button_time_\\d+)$"),
		("survivor_bar", "^(survivor_(start_button|time_uilabel|best_uilabel)|survival_reset_price_uilabel)$"),
		("boss_bar", "^boss_mode_(go_button|time_uilabel)$") };

	// The buttons (by name) that open a panel, as a component of the scene on the button does.
	static readonly (string buttons, string panel)[] Opens = {
		("^mission_button$", "stage_bar"), ("^stage_button_", "mission_bar"), ("^upgrade_button$", "upgrade_bar"),
		("^time_limited_button$", "time_limited_bar") };

	// How many widgets an array field holds.
	static readonly Dictionary<string, int> Counts = new Dictionary<string, int> {
		["stage_com_uilabel"] = 6, ["mission_lock"] = 12, ["mission_com"] = 12, ["help_info"] = 23, ["mark_smoke"] = 3, ["acc_point"] = 4 };

	static void MainMenu()
	{
		Camera cam = Camera();
		cam.transform.position = new Vector3(0, 3, -10);
		Sounds(cam.gameObject.AddComponent<sound_con>());
		meldano ad = cam.gameObject.AddComponent<meldano>();
		cam.gameObject.AddComponent<UICamera>();
		ad.ad_plane = Widget<BoxCollider>("ad_plane", cam.transform).gameObject;
		ad.ad_plane.AddComponent<Renderer>();
		ad.ad_plane.transform.localPosition = new Vector3(0, 0, 5);
		ad.ad_plane.GetComponent<BoxCollider>().size = new Vector3(6, 3.5f, 0.1f);
		ad.close_button = Widget<BoxCollider>("close_button", ad.ad_plane.transform).gameObject;
		ad.close_button.transform.localPosition = new Vector3(2.7f, 1.5f, -0.1f);
		ad.close_button.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);

		tank_born born = Make<tank_born>("tank_born");
		born.tank_all = Tanks();

		GameObject ui = new GameObject("UI");
		Values(ui.AddComponent<player_data>(), Data["player_data"]);
		ui.AddComponent<main_ui>();
		reward_con rewards = ui.AddComponent<reward_con>();
		Values(ui.AddComponent<iap_con>(), new JObject { ["iap_id"] = Data["iap_id"] });
		ui.AddComponent<account_con>();
		ui.AddComponent<free_coin_con>();
		ui.AddComponent<timelimited_sale_con>();
		event_con events = ui.AddComponent<event_con>();
		ui.AddComponent<config_ui>();
		Make<ShowFps>("fps");

		rewards.grid_org = Make<UIGrid>("grid_org", ui.transform).gameObject;
		rewards.charge_grid_org = Make<UIGrid>("charge_grid_org", ui.transform).gameObject;
		rewards.reward_button_org = RewardRow("reward_button_org", rewards.grid_org.transform, ui, "ui_collect_reward");
		rewards.charge_reward_button_org = RewardRow("charge_reward_button_org", rewards.charge_grid_org.transform, ui, "ui_collect_charge_reward");
		events.event_collect = Data["event_collect"].ToObject<event_collect[]>();
		for (int i = 0; i < events.event_collect.Length; i++)
		{
			events.event_collect[i].collect_button = Button("event_collect_button_" + i, ui.transform, ui, "event_get_reward", i);
			events.event_collect[i].collect_state_uilabel = Widget<UILabel>("event_collect_state_" + i, ui.transform);
		}
		ui.GetComponent<main_ui>().cam = cam.gameObject;
		foreach (Component c in ui.GetComponents<Component>()) Wire(c, ui);
		for (int i = 0; i < Counts["stage_com_uilabel"]; i++) Button("stage_button_" + i, ui.transform, ui, "ui_select_stage", i);
		for (int i = 0; i < Counts["mission_lock"]; i++) Button("mission_button_" + i, ui.transform, ui, "ui_select_mission", i);
		foreach (var (buttons, panel) in Opens)
			foreach (GameObject b in Engine.AllObjects().Where(g => Regex.IsMatch(g.name, buttons)))
				b.AddComponent<UIButtonActivate>().target = Host.Find(panel);
		foreach (var (panel, widgets) in Panels)
			foreach (GameObject w in Engine.AllObjects().Where(g => g.transform.parent == ui.transform && Regex.IsMatch(g.name, widgets)))
				w.transform.SetParent(Host.Find(Regex.Match(w.name, widgets).Result(panel)).transform, false);
	}

	/// <summary>A reward row template, hidden, with the collect button that sends func with the row's id.</summary>
	static GameObject RewardRow(string name, Transform grid, GameObject ui, string func)
	{
		reward_button_con row = Make<reward_button_con>(name, grid);
		row.collect_button = Button("collect_button", row.transform, ui, func, 0);
		Wire(row, row.gameObject);
		row.gameObject.SetActive(false);
		return row.gameObject;
	}

	static GameObject Button(string name, Transform parent, GameObject receiver, string func, int value)
	{
		ui_message m = Make<ui_message>(name, parent);
		m.receiver = receiver;
		m.func = func;
		m.values = value;
		return m.gameObject;
	}

	static T Widget<T>(string name, Transform parent) where T : Component
	{
		T w = Make<T>(name, parent);
		if (Hidden.Contains(name)) w.gameObject.SetActive(false);
		return w;
	}

	/// <summary>
	/// Fills a component's empty fields: a component the scene holds is pointed at; a widget or an
	/// object gets a new one of the field's name under parent; a clip gets a blank placeholder.
	/// </summary>
	static void Wire(Component c, GameObject parent)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object v = f.GetValue(c);
			if (f.Name == "aimed_obj") continue;
			if (v is UnityEngine.Object o ? o : v is Array a ? a.Length > 0 : v != null && !(v is string)) continue;
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			Func<string, object> make = null;
			if (t == typeof(GameObject))
				make = n => Buttons.TryGetValue(n, out var b) ? Button(n, parent.transform, parent, b.func, b.value) : Widget<Transform>(n, parent.transform).gameObject;
			else if (t == typeof(AudioClip)) make = n => new AudioClip { name = n };
			else if (typeof(UIWidget).IsAssignableFrom(t) || typeof(UITweener).IsAssignableFrom(t) || t == typeof(Camera))
				make = n => typeof(Scenes).GetMethod(nameof(Widget), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(t).Invoke(null, new object[] { n, parent.transform });
			else if (typeof(Component).IsAssignableFrom(t) && Engine.AllObjects().SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(t.IsInstanceOfType) is Component found)
			{ if (!f.FieldType.IsArray && found != c) f.SetValue(c, found); continue; }
			if (make == null) continue;
			if (!f.FieldType.IsArray) { f.SetValue(c, make(f.Name)); continue; }
			// Arrays the script fills itself stay empty; clip lists get one placeholder.
			int count = Counts.TryGetValue(f.Name, out int k) ? k : t == typeof(AudioClip) ? 1 : 0;
			Array arr = Array.CreateInstance(t, count);
			for (int i = 0; i < count; i++) arr.SetValue(make(count == 1 ? f.Name : f.Name + "_" + i), i);
			f.SetValue(c, arr);
		}
	}

	static void Sounds(sound_con s)
	{
		var source = s.gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = new AudioClip { name = "silence", length = 0 };
		Wire(s, s.gameObject);
	}

	/// <summary>The 18 tank prefabs, inactive, sharing one shell prefab.</summary>
	static GameObject[] Tanks()
	{
		shell = new GameObject("paodan");
		shell.AddComponent<paodan_con>();
		shell.SetActive(false);
		return Enumerable.Range(0, Data["tanks"].Count()).Select(i => Tank(i, "tank_" + i.ToString("00"), false)).ToArray();
	}

	static GameObject shell;

	/// <summary>
	/// A tank: a root with Rigidbody, tank_con, ai_con, data_con (stats from the data file),
	/// state_con, ani_con (its two track renderers set) and the engine's looping AudioSource; a
	/// turret whose local z is up and -y forward, turned about z; a gun under it whose forward is
	/// the barrel at local x 90 (level); box colliders for the armour parts, tagged; three wheels a
	/// side. Without hull: only the turret, gun and core.
	/// </summary>
	static GameObject Tank(int i, string name, bool active, bool hull = true)
	{
		GameObject root = new GameObject(name);
		root.SetActive(active);
		root.AddComponent<Rigidbody>().mass = 20000;
		tank_con tc = root.AddComponent<tank_con>();
		root.AddComponent<ai_con>();
		Values(root.AddComponent<data_con>(), Data["tanks"][i]);
		root.AddComponent<state_con>();
		ani_con tracks = root.AddComponent<ani_con>();
		AudioSource engine = root.AddComponent<AudioSource>();
		engine.clip = new AudioClip { name = "engine" };
		engine.loop = true;
		engine.volume = 0;
		tracks.can_control = tc.can_control = true;
		tc.ray_layer = -1;
		tc.paodan = shell;
		tc.turret = Make<Transform>("turret", root.transform);
		tc.turret.localPosition = new Vector3(0, 1.6f, 0);
		tc.turret.localEulerAngles = new Vector3(-90, 0, 0);
		tc.gun = Make<Transform>("gun", tc.turret);
		tc.gun.localPosition = new Vector3(0, -0.8f, 0.2f);
		tc.gun.localEulerAngles = new Vector3(90, 0, 0);
		Armour(tc.turret, "armor_t", new Vector3(0, 0, 0.5f), new Vector3(2, 2, 1));
		Armour(root.transform, "armor_c", new Vector3(0, 0.95f, 0), new Vector3(2.8f, 1.4f, 4.8f));
		tc.wheel_l = tc.wheel_r = new WheelCollider[0];
		if (!hull) return root;
		Armour(root.transform, "armor_f", new Vector3(0, 0.95f, 2.6f), new Vector3(3, 1.5f, 0.4f));
		Armour(root.transform, "armor_a", new Vector3(0, 0.95f, -2.6f), new Vector3(3, 1.5f, 0.4f));
		Armour(root.transform, "armor_r", new Vector3(1.6f, 0.95f, 0), new Vector3(0.4f, 1.5f, 4.8f));
		Armour(root.transform, "armor_l", new Vector3(-1.6f, 0.95f, 0), new Vector3(0.4f, 1.5f, 4.8f));
		tracks.track = Make<Renderer>("track_r", root.transform);
		tracks.track_l = Make<Renderer>("track_l", root.transform);
		tc.wheel_l = Enumerable.Range(0, 3).Select(w => Wheel(root.transform, -1.5f, w)).ToArray();
		tc.wheel_r = Enumerable.Range(0, 3).Select(w => Wheel(root.transform, 1.5f, w)).ToArray();
		return root;
	}

	static void Armour(Transform parent, string tag, Vector3 center, Vector3 size)
	{
		BoxCollider box = Make<BoxCollider>(tag, parent);
		box.tag = tag;
		box.transform.localPosition = center;
		box.size = size;
	}

	static WheelCollider Wheel(Transform root, float x, int i)
	{
		WheelCollider w = Make<WheelCollider>("wheel", root);
		w.transform.localPosition = new Vector3(x, 0.4f, 1.6f * (i - 1));
		return w;
	}

	/// <summary>An object with the given component, under an optional parent.</summary>
	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		var g = new GameObject(name);
		if (parent) g.transform.SetParent(parent, false);
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	static Camera Camera()
	{
		Camera cam = Make<Camera>("Main Camera");
		cam.tag = "MainCamera";
		return cam;
	}
}
