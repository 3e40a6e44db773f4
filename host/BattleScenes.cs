// The battle scenes the host builds: mission (story and survival), boss_mode and help (the
// tutorial), with their spawn points, camera, HUD, effects, sky, trees and terrain. Art and sound
// are blank placeholders.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each battle scene builds the same base through Battle. Help differs only by its flag, and
	/// boss_mode adds a boss on top of the mission layout.
	/// </summary>
	static void RegisterBattles()
	{
		Engine.Scenes["mission"] = () => Battle(false);
		Engine.Scenes["help"] = () => Battle(true);
		Engine.Scenes["boss_mode"] = () =>
		{
			Battle(false);
			boss_con boss = Make<boss_con>("boss");
			boss.transform.position = new Vector3(450, 6, 560);
			// Four hull-less turrets are built from tank data index 16, active and tagged enemy,
			// and kinematic so that physics leaves them riding the boss. Their local positions
			// fill the boss's corners: i 0 gives (-4,0,-6), 1 gives (4,0,-6), 2 gives (-4,0,6) and
			// 3 gives (4,0,6).
			boss.turret = Enumerable.Range(0, 4).Select(i =>
			{
				GameObject t = Tank(16, "boss_turret_" + i, true, false);
				t.tag = "enemy";
				t.GetComponent<Rigidbody>().isKinematic = true;
				t.transform.SetParent(boss.transform, false);
				t.transform.localPosition = new Vector3(i % 2 == 0 ? -4 : 4, 0, i < 2 ? -6 : 6);
				return t;
			}).ToArray();
		};
	}

	static void Battle(bool help)
	{
		// The fixed seed places the 80 trees identically on every run.
		var rng = new System.Random(7);
		Camera cam = Camera();
		cam_con cc = cam.gameObject.AddComponent<cam_con>();
		cc.myLayerMask = -1;
		cc.camlayermask = -1;
		Sounds(cam.gameObject.AddComponent<sound_con>());
		cam.gameObject.AddComponent<UICamera>();

		tank_born born = Make<tank_born>("tank_born");
		born.tank_all = Tanks();
		born.player_born_pos = new Vector3(10000, 0, 10000);
		born.transform.position = new Vector3(300, 0, 400);

		game_manager gm = Make<game_manager>("game_manager");
		gm.ishelp = help;
		gm.battlefield = Make<battlefield_bianjie>("battlefield").transform;
		gm.battlefield.position = new Vector3(300, 0, 400);
		gm.born_pos_collect = Make<Transform>("born_pos_collect");
		// A 15 by 14 grid of spawn points, with x from 100 to 800 and z from 200 to 850 in steps
		// of 50, gives 210 objects under born_pos_collect.
		for (int x = 100; x <= 800; x += 50)
			for (int z = 200; z <= 850; z += 50)
				Make<born_pos>("born_pos", gm.born_pos_collect).transform.position = new Vector3(x, 0, z);

		GameObject hud = new GameObject("HUD");
		mark_con marks = hud.AddComponent<mark_con>();
		marks.enemy_hp_org = HpBar("enemy_hp_org", hud.transform);
		marks.player_hp_org = HpBar("player_hp_org", hud.transform);
		hud.AddComponent<dir_mark>();
		hud.AddComponent<ingame_ui>();
		// Both buttons send their message to the camera object, which carries cam_con.
		GameObject aim = Button("aim_button", hud.transform, cam.gameObject, "change_aim", 0);
		GameObject fire = Button("fire_button", hud.transform, cam.gameObject, "fire", 0);

		effect_manager effects = Make<effect_manager>("effect_manager");
		effects.tank_fire_effect = Effect("tank_fire_effect");
		effects.hit_tank_effect = Effect("hit_tank_effect");
		effects.hit_ground_effect = Effect("hit_ground_effect");
		effects.tank_bomb_effect = Effect("tank_bomb_effect");
		effects.dead_smoke = Effect("dead_smoke");
		effects.hit_smoke = Effect("hit_smoke", false);
		// Wire skips the six effects already set and fills only the manager's remaining empty
		// fields.
		Wire(effects, effects.gameObject);

		Make<TOD_Sky>("TOD_Sky");
		Make<config_ui>("config");
		for (int i = 0; i < 80; i++)
		{
			BoxCollider tree = Make<BoxCollider>("tree");
			tree.tag = "tree";
			tree.isTrigger = true;
			tree.size = new Vector3(0.6f, 8, 0.6f);
			tree.center = new Vector3(0, 4, 0);
			// Random.Next's upper bound is exclusive, so trees land at x 100 to 799 and z 200 to
			// 849, inside the spawn grid's span.
			tree.transform.position = new Vector3(rng.Next(100, 800), 0, rng.Next(200, 850));
		}
		Light sun = Make<Light>("Directional Light");
		sun.transform.eulerAngles = new Vector3(50, 30, 0);
		terrain_tree_light terrain = Make<terrain_tree_light>("Terrain");
		// Tree positions are terrain-normalised: i 3 gives x 0.15 and z 21 mod 20 = 1, so 0.05.
		terrain.gameObject.AddComponent<Terrain>().terrainData.treeInstances =
			Enumerable.Range(0, 20).Select(i => new TreeInstance { position = new Vector3(i / 20f, 0, (i * 7 % 20) / 20f), color = Color.white }).ToArray();
		terrain.lightobj = sun.gameObject;
		BoxCollider ground = terrain.gameObject.AddComponent<BoxCollider>();
		// A 1200-square ground slab whose top face is at y 0, spanning x -150 to 1050 and z -100
		// to 1100.
		ground.center = new Vector3(450, -0.5f, 500);
		ground.size = new Vector3(1200, 1, 1200);

		if (help) HelpSetUp(gm, hud, aim, fire);
		// Wiring runs last, after every scene object exists, so component fields can be pointed at
		// them. The widgets cam_con lacks are built under HUD rather than the camera.
		foreach (Component c in hud.GetComponents<Component>().Concat(new Component[] { gm, cc }).ToList()) Wire(c, c == cc ? hud : c.gameObject);
	}

	/// <summary>The tutorial: smoke marks along a drivable path ahead of the player and the enemy, side on.</summary>
	static void HelpSetUp(game_manager gm, GameObject hud, GameObject aim, GameObject fire)
	{
		gm.none_battlefield = true;
		help_con h = Make<help_con>("help_con");
		Vector3 start = new Vector3(300, 0, 400);
		// Three hidden smoke marks sit 25, 50 and 75 units ahead of start along z.
		h.mark_smoke = Enumerable.Range(0, 3).Select(i => Widget<Transform>("mark_smoke_" + i, null).gameObject).ToArray();
		for (int i = 0; i < 3; i++)
		{
			h.mark_smoke[i].transform.position = start + new Vector3(0, 0, 25 * (i + 1));
			h.mark_smoke[i].SetActive(false);
		}
		h.help_enemy = Tank(0, "help_enemy", true);
		h.help_enemy.tag = "enemy";
		// With its AI off, the tutorial enemy stays put at (340, 0, 478).
		h.help_enemy.GetComponent<ai_con>().enabled = false;
		h.help_enemy.transform.position = start + new Vector3(40, 0, 78);
		h.player_ui = Widget<Transform>("player_ui", hud.transform).gameObject;
		h.aim_button = aim;
		h.fire_button = fire;
		// Wire must come first: it builds the 23 help_info widgets and the next_info widget under
		// HUD that the next lines hide.
		Wire(h, hud);
		foreach (GameObject info in h.help_info) info.SetActive(false);
		h.next_info.SetActive(false);
	}

	static GameObject HpBar(string name, Transform parent)
	{
		UISlider bar = Make<UISlider>(name, parent);
		Make<UILabel>(name + "_label", bar.transform);
		bar.gameObject.SetActive(false);
		return bar.gameObject;
	}

	/// <summary>An effect prefab, inactive; one that sounds plays a clip named after itself.</summary>
	static GameObject Effect(string name, bool sounds = true)
	{
		GameObject e = new GameObject(name);
		if (sounds) e.AddComponent<AudioSource>().clip = new AudioClip { name = name };
		e.AddComponent<particle_con>();
		e.SetActive(false);
		return e;
	}
}
