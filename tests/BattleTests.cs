/*
 * Drives the battle scenes end to end. Each test first sets fields on save, or a PlayerPrefs
 * string, and then feeds host commands to Run: waits, axis values, mouse buttons, touches, keys,
 * clicks and messages to named objects. It then checks the scene name, UI label text,
 * player_data.hd, the saved PlayerPrefs JSON and the lines gathered in reports. The static lookups
 * search the running objects afresh on each access, so they follow whichever scene is loaded at
 * that moment. Many checks depend on the seconds given to wait commands, so changing a delay in
 * the game shifts which state an assertion sees.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Story missions, controls, fire and damage, the AI, survival, boss mode, the battle menu and the tutorial.</summary>
public class BattleTests : GameTest
{
	/// <summary>
	/// Player is read through the camera's tank_con field, so it works only once a cam_con exists
	/// in the loaded scene.
	/// </summary>
	static cam_con Camera => UnityEngine.Object.FindObjectOfType<cam_con>();
	static tank_con Player => Camera.tank_con;
	static game_manager Manager => UnityEngine.Object.FindObjectOfType<game_manager>();
	static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("enemy");
	/// <summary>
	/// Enemies is taken once, before the loop, so do_dead reaches each enemy that was tagged
	/// "enemy" when the call began.
	/// </summary>
	static void KillEnemies() { foreach (GameObject e in Enemies) e.SendMessage("do_dead"); }

	/// <summary>From the menu into a story mission of the saved stage and index.</summary>
	void Mission(int id)
	{
		Menu();
		Run("send UI ui_select_mission " + id, "wait 1.2");
		Assert.Equal("mission", Engine.CurrentScene);
	}

	[Fact]
	public void a_story_mission_spawns_two_waves_pays_a_first_clear_shows_the_results_and_saves_back_in_the_menu()
	{
		// With exp at 98, the +5 EXP of this first clear raises the level, leaving exp at 3, as
		// checked after returning to the menu.
		save.exp = 98;
		Mission(0);
		// Mission index 0 has two enemies, one of them in the first wave, so each wave here holds
		// a single tank.
		Assert.Equal((2, 1), (Manager.total_enemy, Manager.first_wave));
		Run("wait 3.1");
		Assert.Equal("START FIRST WAVE !", Label("info_uilabel"));
		Assert.Single(Enemies);
		KillEnemies();
		Run("wait 1.1");
		Assert.Equal("MISSION: 1/2", Label("mission_uilabel"));
		Run("wait 3.1");
		Assert.Equal("START LAST WAVE !", Label("info_uilabel"));
		KillEnemies();
		Run("wait 1.1");
		Assert.Equal(("+250", "+6", "+5 EXP"), (Label("coin_uilabel"), Label("medal_uilabel"), Label("exp_uilabel")));
		Assert.Equal((1, 2, 2250), (player_data.hd.mission, player_data.hd.all_killed_tank, player_data.hd.coin));
		Run("wait 3.2");
		Assert.True(Shown("final_bar") && Shown("mission_complete"));
		Assert.False(Shown("mission_failed"));
		Run("wait 7.5");
		Assert.Equal("main", Engine.CurrentScene);
		// This report appears only for a player with no purchases; the pause-and-quit test sets
		// total_charged and expects no such report.
		Assert.Contains("[ad] interstitial shown", reports);
		Run("wait 0.1");
		Assert.Equal((1, 3), (player_data.hd.lv, player_data.hd.exp));
		Assert.Contains("\"mission\":1", PlayerPrefs.GetString("data"));
	}

	[Fact]
	public void enemy_counts_follow_the_mission_index_and_the_last_wave_of_mission_5_ends_with_the_boss()
	{
		save.mission = 30;
		Menu();
		Run("send UI ui_select_stage 2", "send UI ui_select_mission 6", "wait 1.2");
		// Stage 2, index 6 gives 7 enemies, 2 of them in the first wave, against 2 and 1 for index
		// 0.
		Assert.Equal((7, 2), (Manager.total_enemy, Manager.first_wave));

		// Restart comes before the new save.mission, so the second half starts from its own save.
		Restart();
		save.mission = 5;
		Mission(5);
		Assert.Equal((4, 1), (Manager.total_enemy, Manager.first_wave));
		Run("wait 3.1");
		KillEnemies();
		Run("wait 10.2");
		Assert.Equal("BOSS APPEARED !", Label("info_uilabel"));
		GameObject boss = Enemies.Single(e => e.transform.localScale.x > 1.05f);
		Assert.Equal(0.45f + 0.2f, boss.GetComponent<data_con>().pow_multi, 3);
		// 4 enemies minus the 1 killed in the first wave leaves 3 in the last wave, the boss among
		// them; the boss alone is scaled above 1.05.
		Assert.Equal(3, Enemies.Length);
	}

	[Fact]
	public void replays_pay_by_stage_and_a_loss_pays_by_kills()
	{
		save.mission = 3;
		Mission(1);
		Run("wait 3.1");
		KillEnemies();
		Run("wait 1.1", "wait 3.1");
		KillEnemies();
		Run("wait 1.1");
		// A replay of mission 1 by a player already at mission 3 pays 50 coins and leaves
		// hd.mission at 3.
		Assert.Equal("+50", Label("coin_uilabel"));
		Assert.Equal(3, player_data.hd.mission);

		Restart();
		Mission(3);
		Run("wait 3.1");
		KillEnemies();
		Run("wait 0.1");
		// Dying after one kill pays +10 coins, +1 medal and +3 EXP, and the failed panel follows
		// about 3 s later.
		Player.SendMessage("do_dead");
		Run("wait 0.1");
		Assert.Equal("YOU DEAD !", Label("info_uilabel"));
		Assert.Equal(("+10", "+1", "+3 EXP"), (Label("coin_uilabel"), Label("medal_uilabel"), Label("exp_uilabel")));
		Run("wait 3.2");
		Assert.True(Shown("mission_failed"));
	}

	[Fact]
	public void keyboard_and_mouse_drive_turn_aim_zoom_and_fire_and_voice_cues_follow_the_throttle()
	{
		Mission(0);
		Run("wait 1");
		Vector3 start = Player.transform.position;
		Run("axis Vertical 1", "wait 6");
		Assert.True(Vector3.Distance(start, Player.transform.position) > 10);
		Assert.True(Player.wheel_l[0].motorTorque > 0);
		Assert.Contains("[sound] sound_move at volume 1", reports);
		// The tracks scroll and the engine is heard at the sound setting's volume.
		Assert.True(Player.ani_con.lvdai_offset > 0);
		Assert.Contains("[sound] engine at volume 1", reports);
		Run("axis Vertical 0", "wait 1");
		Assert.Equal(0, Player.wheel_l[0].motorTorque);
		// The idle cue is searched only after the first move cue, so an idle report from before
		// driving cannot satisfy it.
		Assert.Contains("[sound] sound_idle at volume 1", reports.Skip(reports.IndexOf("[sound] sound_move at volume 1")));

		float yaw = Player.transform.eulerAngles.y;
		Run("send Main_Camera cam_con_turn_left", "wait 1", "send Main_Camera cam_con_release_left");
		// Adding 540 before the modulo keeps the operand positive and wraps the yaw change into
		// -180 to 180. Going from 10 to 330 degrees gives (320 + 540) % 360 - 180 = -40, inside
		// the range expected for a left turn.
		Assert.InRange((Player.transform.eulerAngles.y - yaw + 540) % 360 - 180, -90, -10);

		Vector3 cam = Camera.transform.position - Player.transform.position;
		// Mouse_X orbits the camera around the tank by more than 20 degrees; one scroll step of -1
		// sets the distance to 10.5.
		Run("axis Mouse_X 1", "wait 0.5", "axis Mouse_X 0", "axis Mouse_ScrollWheel -1", "wait 0.1");
		Assert.True(Vector3.Angle(cam, Camera.transform.position - Player.transform.position) > 20);
		Assert.Equal(10.5f, Camera.dis);

		Run("mouse 1 down", "wait 1");
		Assert.True(Camera.in_aim);
		Assert.InRange(Camera.GetComponent<UnityEngine.Camera>().fieldOfView, 14, 16);
		// The first click fires a shell. The second comes within 0.1 s, while the gun is
		// reloading, so it gives the reloading cue. After 1.5 s all_fire still counts one shot.
		Run("mouse 0 down", "wait 0.1");
		Assert.Contains("paodan(Clone)", Engine.AllObjects().Select(g => g.name));
		Run("mouse 0 down", "wait 0.1");
		Assert.Contains("[sound] sound_reloading at volume 1", reports);
		Run("wait 1.5");
		Assert.Equal(1, player_data.hd.all_fire);
	}

	[Fact]
	public void touches_drive_with_the_move_stick_and_aim_on_the_right_in_both_control_styles()
	{
		Mission(0);
		// Touch 1 starts at (200, 200) and moves up to y 320, giving move_dir.z above 0.9. Touch
		// 2, dragged right from x 1000 to 1100, turns the aim to positive x.
		Run("platform android", "touch 1 200 200 began", "wait 0.1", "touch 1 200 320 moved", "touch 2 1000 360 began", "wait 0.1", "touch 2 1100 360 moved", "wait 1");
		Assert.True(Camera.move_dir.z > 0.9f);
		Assert.True(Camera.aim_dir.x > 0);
		Assert.True(Player.GetComponent<Rigidbody>().velocity.magnitude > 1);

		// In control style 1 the stick shows its direction by colouring a sprite green; dragging
		// below the start point gives move_dir.z of exactly -1.
		config_ui.config.control_style = 1;
		Run("touch 1 200 320 moved", "wait 0.1");
		Assert.Equal(Color.green, Get<UISprite>("stick_forward").color);
		Run("touch 1 200 150 moved", "wait 0.1");
		Assert.Equal(-1f, Camera.move_dir.z);
		Assert.Equal(Color.green, Get<UISprite>("stick_back").color);
		Run("touch 1 200 150 ended", "touch 2 1100 360 ended", "wait 0.1");
		Assert.Equal(Vector3.zero, Camera.move_dir);
		Run("click fire_button", "wait 0.1");
		Assert.Contains("paodan(Clone)", Engine.AllObjects().Select(g => g.name));
		// Application.platform is static, so it is put back here rather than left on android after
		// the test.
		Application.platform = RuntimePlatform.WindowsPlayer;
	}

	[Fact]
	public void armour_takes_hits_until_broken_then_the_core_and_a_dead_tank_becomes_a_wreck_that_goes_after_5_s()
	{
		Mission(0);
		Run("wait 3.2");
		state_con enemy = Enemies[0].GetComponent<state_con>();
		float front = enemy.front_armor_hp, core = enemy.core_hp;
		// Damage equal to the front armour empties it and leaves the core untouched; the next hit
		// on the same side (pos_type 0) comes off the core.
		enemy.get_damage(new tank_damage_c { damage = front, pos_type = 0 });
		Assert.Equal((0f, core), (enemy.front_armor_hp, enemy.core_hp));
		enemy.get_damage(new tank_damage_c { damage = 10, pos_type = 0 });
		Assert.Equal(core - 10, enemy.core_hp);
		enemy.get_damage(new tank_damage_c { damage = enemy.turret_armor_hp, pos_type = 4 });
		Assert.True(enemy.isturretbroken && enemy.tank_con.turret_dead);
		Run("wait 0.3");
		// The enemy HP label reads current/max core HP, each rounded to whole numbers with "f0".
		Assert.Equal(enemy.core_hp.ToString("f0") + "/" + core.ToString("f0"), UnityEngine.Object.FindObjectOfType<mark_con>().all_enemy_hp_uilabel[0].text);

		// Once dead, the tank is retagged "dead", made kinematic and has its turret hidden; after
		// 5 s it is deactivated and counted as killed.
		enemy.get_damage(new tank_damage_c { damage = 9999, pos_type = 5 });
		Assert.Equal("dead", enemy.tag);
		Assert.False(enemy.tank_con.can_control);
		Assert.True(enemy.GetComponent<Rigidbody>().isKinematic);
		Assert.False(enemy.tank_con.turret.gameObject.activeSelf);
		Assert.Contains("tank_bomb_effect(Clone)", Engine.AllObjects().Select(g => g.name));
		Run("wait 5.1");
		Assert.False(enemy.gameObject.activeSelf);
		Assert.Equal(1, Manager.killed_enemy);

		Player.state_con.get_damage(new tank_damage_c { damage = Player.state_con.turret_armor_hp, pos_type = 4 });
		Assert.Equal("TURRET BROKEN !", Label("info_uilabel"));
	}

	[Fact]
	public void hit_reports_count_fires_and_hits_and_a_miss_takes_the_hit_back()
	{
		Mission(0);
		mark_con marks = UnityEngine.Object.FindObjectOfType<mark_con>();
		marks.show_hit_report(2);
		Assert.Equal("HIT ENEMY LEFT ARMOR", Label("hit_report_uilabel"));
		// Report 6 is a miss and takes back the hit counted for report 2, so two fires leave one
		// hit.
		marks.show_hit_report(6);
		Assert.Equal("MISS", Label("hit_report_uilabel"));
		Assert.Equal((2, 1), (player_data.hd.all_fire, player_data.hd.all_hit));
	}

	[Fact]
	public void a_shot_or_a_drive_into_a_tree_fells_it_and_a_fallen_or_flipped_tank_is_handled()
	{
		Mission(0);
		BoxCollider tree = Engine.AllObjects().Where(g => g.tag == "tree").Select(g => g.GetComponent<BoxCollider>()).First();
		Run("axis Vertical 1", "wait 1");
		// The tree is moved 5 units ahead along the player's current velocity, so the next second
		// of driving runs into it.
		tree.transform.position = Player.transform.position + Player.GetComponent<Rigidbody>().velocity.normalized * 5;
		Run("wait 1", "axis Vertical 0", "wait 1");
		Assert.False(tree.enabled);
		Assert.True(Vector3.Dot(tree.transform.up, Vector3.up) < 0.99f);
		Run("wait 5");
		// The tree has been destroyed by now, so the implicit bool conversion reads false.
		Assert.False(tree);

		// Flipped upside down, the tank is set upright again within 3.5 s. A height of -25 then
		// counts as a fall and kills it.
		Player.transform.eulerAngles = new Vector3(0, 0, 180);
		Run("wait 3.5");
		Assert.True(Vector3.Dot(Player.transform.up, Vector3.up) > 0.9f);
		Player.transform.position = new Vector3(300, -25, 400);
		Run("wait 1.1");
		Assert.True(Player.state_con.isdead);
		Assert.Equal("YOU DEAD !", Label("info_uilabel"));
	}

	[Fact]
	public void an_enemy_finds_the_player_drives_closer_and_fires_when_its_gun_meets_the_target()
	{
		// Sound volume 0.3 makes any effect report ending "at volume 1" a sign that the setting
		// was ignored.
		PlayerPrefs.SetString("config", "{\"sound\":0.3}");
		Mission(0);
		Run("wait 3.2");
		ai_con ai = Enemies[0].GetComponent<ai_con>();
		ai.transform.position = Player.transform.position + new Vector3(0, 0, 220);
		// A yaw of 180 turns the enemy's forward to -z, so it faces the player 220 units behind
		// it.
		ai.transform.eulerAngles = new Vector3(0, 180, 0);
		Run("wait 1");
		Assert.Equal(Player.gameObject, ai.target);
		Assert.Equal(1, ai.action);
		Run("wait 8");
		Assert.True(Vector3.Distance(ai.transform.position, Player.transform.position) < 200);
		Run("wait 20");
		Assert.True(Player.state_con.had_damage);
		// Hit while out of sight, with no target found: it strafes from where it stands.
		ai.transform.position = Player.transform.position + new Vector3(0, 0, 600);
		Run("wait 1");
		Assert.Null(ai.target);
		// Hits are repeated, at most 20 of them, until the AI switches to action 3; each does 1
		// damage to the front.
		for (int i = 0; i < 20 && ai.action != 3; i++) ai.GetComponent<state_con>().get_damage(new tank_damage_c { damage = 1, pos_type = 0 });
		Assert.Equal(3, ai.action);
		// Every effect sound, hit ones too, plays at the sound setting.
		Assert.DoesNotContain(reports, r => r.StartsWith("[sound]") && r.EndsWith("at volume 1"));
		// The player's tank, whose AI is switched off, never runs it.
		Assert.DoesNotContain("ai_con", errors.ToString());
	}

	[Fact]
	public void survival_waves_grow_and_death_pays_by_kills_and_waves_and_starts_the_tanks_cooldown()
	{
		save.mission = 3;
		Menu();
		Run("send UI ui_go_survior_mode", "wait 1.1", "wait 3.1");
		Assert.Equal("START WAVE-1 !", Label("info_uilabel"));
		Run("wait 3");
		Assert.Equal(2, Enemies.Length);
		KillEnemies();
		Run("wait 1.1");
		Assert.Equal((2, 3), (Manager.survior_wave, Manager.cur_wave_enemy_count));
		Assert.Equal("WAVE: 2", Label("mission_uilabel"));
		Player.SendMessage("do_dead");
		Run("wait 0.1");
		Assert.Equal(("+314", "+4", "+8 EXP"), (Label("coin_uilabel"), Label("medal_uilabel"), Label("exp_uilabel")));
		Assert.Equal((1, 1), (player_data.hd.best_survior_mode_wave, player_data.hd.all_played_survior_mode));
		Assert.True(player_data.hd.survivor_mode_time[0].Length > 2);
		Run("wait 3.5");
		Assert.True(Shown("mission_complete"));
	}

	[Fact]
	public void the_boss_turrets_grow_by_level_and_wins_and_plays_raise_the_level_and_start_the_cooldown()
	{
		// At boss level 2 each stat grows by 1.45 squared, which is 2.1025: core HP 600 × 2.1025 =
		// 1261.5 and gun damage 70 × 2.1025 = 147.175. The win that makes 4/4 raises the level to
		// 3 and resets the wins and daily plays.
		save.player_bought_tank = new[] { 0, 1 };
		save.boss_mode_cur_lv = 2;
		save.boss_mode_cur_lv_win = 4;
		save.boss_mode_daily_played = 1;
		Menu();
		Run("send UI ui_go_boss_mode", "wait 1.1", "wait 0.2");
		Assert.Equal("boss_mode", Engine.CurrentScene);
		Assert.Equal(4, Enemies.Length);
		Assert.Equal(600 * Mathf.Pow(1.45f, 2), Enemies[0].GetComponent<data_con>().core_max_hp, 1);
		Assert.Equal(70 * Mathf.Pow(1.45f, 2), Enemies[0].GetComponent<data_con>().main_gun_damage, 1);
		KillEnemies();
		Run("wait 1.1");
		Assert.Equal("BOSS: 4/4", Label("mission_uilabel"));
		Assert.Equal(("+1728", "+43"), (Label("coin_uilabel"), Label("medal_uilabel")));
		Assert.Equal((3, 0, 0), (player_data.hd.boss_mode_cur_lv, player_data.hd.boss_mode_cur_lv_win, player_data.hd.boss_mode_daily_played));
		Assert.True(player_data.hd.boss_mode_time.Length > 2);
	}

	[Fact]
	public void the_battle_menu_pauses_resumes_and_quits_and_a_paying_player_sees_no_interstitial()
	{
		save.total_charged = 5;
		Mission(0);
		// While paused, 5 s pass with no enemy spawned; after resuming, the first wave appears
		// about 3 s later.
		Run("send HUD ui_pause", "wait 5");
		Assert.Empty(Enemies);
		Run("send HUD ui_resume", "wait 3.1");
		Assert.Single(Enemies);
		Run("send HUD ui_quit", "wait 1.1");
		Assert.Equal("loading", Engine.CurrentScene);
		Assert.DoesNotContain("[ad] interstitial shown", reports);
	}

	[Fact]
	public void the_tutorial_runs_from_the_smoke_marks_to_the_kill_and_back_to_the_menu()
	{
		Run("wait 3.5");
		help_con help = UnityEngine.Object.FindObjectOfType<help_con>();
		Run("wait 19.8");
		Assert.Equal(1, help.cur_step);
		// Turn the camera behind the tank, drive through the three smoke marks and stop.
		Run("axis Mouse_X 1", "wait 0.4333", "axis Mouse_X 0", "wait 0.5", "axis Vertical 1", "wait 17", "axis Vertical 0", "wait 3");
		Assert.Equal(4, help.cur_step);
		Assert.True(help.help_enemy.activeSelf);
		// Raise the camera and turn it onto the enemy's left side.
		Run("axis Mouse_Y -0.86", "wait 0.2", "axis Mouse_Y 0", "axis Mouse_X 1", "wait 0.7667", "axis Mouse_X 0", "wait 0.5");
		Assert.Equal(5, help.cur_step);
		Run("wait 9.5", "click aim_button", "wait 1");
		Assert.Equal(6, help.cur_step);
		Run("click fire_button", "wait 1");
		Assert.True(help.enemy_state_con.side_armor_l_hp < 280);
		Run("wait 38", "axis Horizontal 1", "wait 4", "axis Horizontal 0");
		Assert.Equal(8, help.cur_step);
		// The enemy now fights back; the first hit on the player moves on.
		for (int i = 0; i < 60 && help.cur_step == 8; i++) Run("wait 1");
		Assert.Equal(9, help.cur_step);
		help.help_enemy.SendMessage("do_dead");
		Run("wait 5.5");
		Assert.Equal(10, help.cur_step);
		Run("wait 9.2");
		Assert.Equal("main", Engine.CurrentScene);
	}

	[Fact]
	public void dying_in_the_tutorial_starts_it_again()
	{
		Run("wait 3.5");
		Player.SendMessage("do_dead");
		Run("wait 1.1");
		// The scene stays "help" after the player dies, so the tutorial reloads rather than
		// returning to the menu.
		Assert.Equal("help", Engine.CurrentScene);
	}

	[Fact]
	public void escape_recounts_the_terrain_tree_colours_from_the_light()
	{
		Mission(0);
		terrain_tree_light trees = Get<terrain_tree_light>("Terrain");
		Run("key escape", "wait 0.1");
		// Tree alpha is (clamp01(dot(up, -light)) + 0.7) × 0.7; a light pointing straight down
		// gives (1 + 0.7) × 0.7 = 1.19.
		float light = Mathf.Clamp01(Vector3.Dot(Vector3.up, -trees.light_dir));
		Assert.Equal((light + 0.7f) * 0.7f, trees.terrain_data.treeInstances[0].color.a, 4);
	}
}
