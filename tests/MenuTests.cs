/*
 * Drives the main menu as a player would, through Host commands for waits, clicks, UI messages and
 * typed text. Each test edits the base class's save, and Menu stores it before the start screen
 * loads; a test stores it by hand when it must read the menu before that screen appears.
 * Assertions read labels, visibility and the static player_data.hd. Each expected number is traced
 * from the save fields the test sets.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>The main menu's jobs, driven as a player does through the host's commands.</summary>
public class MenuTests : GameTest
{
	[Fact]
	public void first_start_opens_the_tutorial_and_marks_it_seen_so_the_next_start_opens_the_menu()
	{
		// With no help flag stored, a fresh start reaches the tutorial scene within 3.5 s, and
		// that scene stores help = 1.
		Run("wait 3.5");
		Assert.Equal("help", Engine.CurrentScene);
		Assert.Equal(1, PlayerPrefs.GetInt("help"));

		// Host.Start is called without Restart, so the statics keep their values and only the
		// stored help flag changes where this start lands.
		Host.Start(prefs);
		Run("wait 3.5");
		Assert.Equal("main", Engine.CurrentScene);
	}

	[Fact]
	public void menu_start_checks_the_file_once_then_shows_the_save_on_the_start_screen()
	{
		save.last_used_tank = 3;
		save.mission = 18;
		save.exp = 250;
		save.all_fire = 8;
		save.all_hit = 2;
		PlayerPrefs.SetInt("help", 1);
		PlayerPrefs.SetString("data", JsonConvert.SerializeObject(save));
		// The save is stored by hand instead of through Menu so the label can be read mid-load:
		// file check at 3.5 s, LOADING... at 6.5 s, start screen by 7 s.
		Run("wait 3.5");
		Assert.Equal("CHECKING FILE...", Label("loading_label"));
		Assert.False(Shown("start_ui_org"));
		Run("wait 3");
		Assert.Equal("LOADING...", Label("loading_label"));
		Run("wait 0.5");
		Assert.True(Shown("start_ui_org"));
		Assert.Equal("tank_03(Clone)", Get<tank_born>("tank_born").tank_con.name);
		// 250 exp buys level 1 for 100 and leaves 150 of the 220 needed next; 2 hits in 8 shots
		// give 25.00 %.
		Assert.Equal("LV.1", Label("lv_uilabel"));
		Assert.Equal("150/220", Label("exp_uilabel"));
		Assert.Equal("2000", Label("coin_uilabel"));
		Assert.Equal("100 %", Label("stage_com_uilabel_0"));
		Assert.Equal("50 %", Label("stage_com_uilabel_1"));
		Assert.Equal("25.00 %", Label("info_hit_rate_uilabel"));
		Assert.True(Shown("rating_bar"));

		// After a trip to a mission and back the label reads LOADING... at once, so the file check
		// is not repeated on the return.
		Run("send UI go_mission", "wait 2", "send HUD ui_quit", "wait 3");
		Assert.Equal("main", Engine.CurrentScene);
		Assert.Equal("LOADING...", Label("loading_label"));
	}

	[Fact]
	public void browsing_respawns_the_preview_and_shows_its_stats_with_upgrades_clamped_at_the_list_ends()
	{
		// Armour level 4 on tank 2 gives the +160 in its core label, and the two bars take 800 and
		// 800 + 160 over the same divisor.
		save.upgrade_armor[2] = 4;
		Menu();
		// Previous at tank 0 keeps the id at 0, so the list does not wrap.
		Run("send UI ui_previous_tank");
		Assert.Equal(0, player_data.cur_tank_id);
		Run("click next_button", "click next_button");
		Assert.Equal(2, player_data.cur_tank_id);
		Assert.Equal("tank_02(Clone)", Get<tank_born>("tank_born").tank_con.name);
		// Unity destroys objects at the end of a frame, so one step passes before the test counts
		// previews; one tank clone must remain.
		Run("wait 0.1");
		Assert.Single(Engine.AllObjects(), g => g.name.StartsWith("tank_") && g.name.EndsWith("(Clone)"));
		Assert.Equal("WOLF", Label("tank_name_uilabel"));
		Assert.Equal("800+160", Label("tank_core_uilabel"));
		Assert.Equal(800f / 3450f, Get<UIProgressBar>("core_org_uiprogressbar").value, 4);
		Assert.Equal(960f / 3450f, Get<UIProgressBar>("core_upgrade_uiprogressbar").value, 4);
		// Twenty steps from tank 2 stop at the last id, 17, where the next button hides.
		for (int i = 0; i < 20; i++) Run("send UI ui_next_tank");
		Assert.Equal(17, player_data.cur_tank_id);
		Assert.False(Shown("next_button"));
	}

	[Fact]
	public void a_tank_is_unlocked_with_medals_then_bought_with_coins()
	{
		// Unlocking tank 1 takes 20 of the 25 medals, and buying it takes 3000 of the 5000 coins.
		save.medal = 25;
		save.coin = 5000;
		Menu();
		Run("click next_button");
		Assert.True(Shown("unlock_button"));
		Run("click unlock_button");
		Assert.Contains(1, player_data.hd.unlocked_tank);
		Assert.Equal(5, player_data.hd.medal);
		Assert.True(Shown("buy_button"));
		Run("click buy_button");
		Assert.Contains(1, player_data.hd.player_bought_tank);
		Assert.Equal(2000, player_data.hd.coin);
		Assert.True(Shown("upgrade_button"));
		// The purchase is already in the stored save right after the click.
		Assert.Contains("\"player_bought_tank\":[0,1]", PlayerPrefs.GetString("data"));
	}

	[Fact]
	public void short_of_currency_plays_the_error_and_opens_the_add_bar_and_tank_17_needs_level_20_or_25_dollars()
	{
		save.coin = 1000000;
		save.unlocked_tank = Enumerable.Range(0, 18).ToArray();
		Menu();
		Run("click next_button", "click next_button");
		Assert.True(Shown("lock") == false && Shown("buy_button"));
		Run("send UI ui_unlock_tank");
		Assert.True(Shown("add_medal_bar"));
		Assert.Contains("[sound] error_audio at volume 1", reports);

		for (int i = 0; i < 15; i++) Run("click next_button");
		Assert.True(Shown("vip_lock"));
		// The save's level is below 20 and nothing has been charged, so tank 17 is not bought even
		// with 1000000 coins, and the gold bar opens.
		Run("send UI ui_buy_tank");
		Assert.DoesNotContain(17, player_data.hd.player_bought_tank);
		Assert.True(Shown("add_gold_bar"));
		player_data.hd.total_charged = 25;
		Run("send UI ui_buy_tank");
		Assert.Contains(17, player_data.hd.player_bought_tank);

		// Clearing the unlocked list shows on the next browse: tank 16 then displays its lock.
		player_data.hd.unlocked_tank = new[] { 0 };
		Run("click previous_button");
		Assert.True(Shown("lock"));
	}

	[Fact]
	public void upgrades_cost_by_price_and_level_and_the_row_hides_at_level_10()
	{
		save.upgrade_firerate[0] = 9;
		save.coin = 3000;
		Menu();
		Assert.False(Shown("upgrade_armor_coin_uilabel"));
		Run("click upgrade_button");
		// Tank 0 costs 2000: armour level 1 is 2000 x 0.068 = 136.
		Assert.Equal("136", Label("upgrade_armor_coin_uilabel"));
		// Index 0 is armour: 3000 - 136 = 2864, and the next level costs 2 x 136 = 272.
		Run("send UI ui_upgrade_tank 0");
		Assert.Equal(2864, player_data.hd.coin);
		Assert.Equal("LV.1", Label("upgrade_armor_cur_lv_uilabel"));
		Assert.Equal("+30", Label("upgrade_armor_cur_value_uilabel"));
		Assert.Equal("272", Label("upgrade_armor_coin_uilabel"));
		// Fire rate level 10: 2000 x 0.073 x 10 = 1460.
		Run("send UI ui_upgrade_tank 5");
		// Index 5 is fire rate: 2864 - 1460 = 1404. At level 10 both its row and its cost label
		// hide.
		Assert.Equal(1404, player_data.hd.coin);
		Assert.False(Shown("upgrade_firerate_root") || Shown("upgrade_firerate_coin_uilabel"));
		Assert.Equal(2, player_data.hd.all_upgrade);
		// With 10 coins the damage upgrade (index 1) is refused, its level stays 0 and the coin
		// bar opens.
		player_data.hd.coin = 10;
		Run("send UI ui_upgrade_tank 1");
		Assert.Equal(0, player_data.hd.upgrade_damage[0]);
		Assert.True(Shown("add_coin_bar"));
	}

	[Fact]
	public void the_team_mate_on_show_blocks_play_and_one_tank_needs_more_tanks()
	{
		Menu();
		Assert.Equal("NEED MORE TANKS", Label("team_mate_uilabel"));
		Assert.False(Shown("set_team_mate_button"));
		player_data.hd.player_bought_tank = new[] { 0, 1 };
		player_data.hd.unlocked_tank = new[] { 0, 1 };
		Run("click next_button", "click set_team_mate_button");
		Assert.Equal(1, player_data.cur_team_mate_id);
		Assert.Equal("BADGER", Label("team_mate_uilabel"));
		// While the preview shows the team mate itself, that tank is marked unusable and play is
		// hidden; browsing back to tank 0 brings the mission button back.
		Assert.True(Shown("can_not_use"));
		Assert.False(Shown("mission_button"));
		Run("click previous_button");
		Assert.True(Shown("mission_button"));
	}

	[Fact]
	public void stage_and_mission_select_follow_progress_and_open_the_mission_with_its_type()
	{
		// With mission 17 the test expects stage 2 to show missions 0 to 4 done, mission 5 open
		// with neither mark, and mission 6 locked.
		save.mission = 17;
		Menu();
		Assert.False(Shown("stage_button_1"));
		Run("click mission_button", "click stage_button_1");
		Assert.Equal("STAGE - 2", Label("stage_name_uilabel"));
		Assert.True(Shown("mission_com_4"));
		Assert.False(Shown("mission_com_5") || Shown("mission_lock_5"));
		Assert.True(Shown("mission_lock_6"));
		Run("click mission_button_6");
		Assert.Contains("[sound] error_audio at volume 1", reports);
		Assert.Equal("main", Engine.CurrentScene);
		Run("click mission_button_5", "wait 0.1");
		Assert.Equal(1, player_data.mission_type);
		Assert.Equal("loading", Engine.CurrentScene);
		Run("wait 1");
		Assert.Equal("mission", Engine.CurrentScene);
	}

	[Fact]
	public void survival_and_boss_open_by_progress_keep_cooldowns_reset_for_gold_and_enter_their_scenes()
	{
		save.mission = 2;
		save.gold = 50;
		save.last_team_mate = 1;
		// The stamps lie 1 h 30 s and 2 h 30 s in the past, so the labels show 22:59: of a 24 h
		// wait and 9:59: of a 12 h wait.
		save.survivor_mode_time[0] = DateTime.Now.AddHours(-1).AddSeconds(-30).ToString();
		save.boss_mode_time = DateTime.Now.AddHours(-2).AddSeconds(-30).ToString();
		Menu();
		Run("click survior_button", "click boss_mode_button");
		Assert.True(Shown("survival_lock_bar") && Shown("boss_lock_bar"));
		Assert.False(Shown("survivor_start_button") || Shown("boss_mode_go_button"));
		Assert.StartsWith("22:59:", Label("survivor_time_uilabel"));
		Assert.StartsWith("9:59:", Label("boss_mode_time_uilabel"));
		// Both resets run while mission 2 still locks the modes. They cost 8 and 35 gold, as the
		// later gold check shows, and the hidden start buttons leave the menu in place.
		Run("send UI ui_reset_survival_mode", "send UI ui_reset_boss_mode", "wait 1");
		Run("click survivor_start_button", "click boss_mode_go_button", "wait 1.1");
		Assert.Equal("main", Engine.CurrentScene);

		player_data.hd.mission = 3;
		player_data.hd.player_bought_tank = new[] { 0, 1 };
		Run("click survior_button", "click boss_mode_button");
		Assert.True(Shown("survivor_bar") && Shown("survivor_start_button") && Shown("boss_mode_go_button"));
		Assert.Equal(50 - 8 - 35, player_data.hd.gold);
		// The 7 gold left is short of the 35 a boss reset costs, so the gold bar opens.
		Run("send UI ui_reset_boss_mode");
		Assert.True(Shown("add_gold_bar"));

		Run("click survivor_start_button", "wait 1.1");
		Assert.Equal(3, player_data.mission_type);
		Assert.Equal("mission", Engine.CurrentScene);
	}

	[Fact]
	public void currency_converts_gifts_are_collected_and_ads_and_ratings_open_their_pages()
	{
		save.gold = 100;
		Menu();
		Run("send UI ui_convert_coin 2");
		// Option 2 turns 90 of the 100 gold into 6000 coins, and the 10 gold left is too little
		// for option 1.
		Assert.Equal((10, 8000), (player_data.hd.gold, player_data.hd.coin));
		Run("send UI ui_convert_coin 1");
		Assert.True(Shown("add_gold_bar"));
		Run("send UI ui_convert_medal 1");
		Assert.Equal((40, 10800, 80), (player_data.hd.gold, player_data.hd.coin, player_data.hd.medal));
		Run("click collect_gift_button");
		Assert.Equal((1, 12800, 80), (player_data.hd.gift, player_data.hd.coin, player_data.hd.gold));
		Assert.False(Shown("collect_gift_button"));
		// The gift has already been collected, so sending its command again adds no coins.
		Run("send UI ui_collect_gift 2");
		Assert.Equal(12800, player_data.hd.coin);
		Run("send UI ui_choose_star 3", "send UI ui_choose_star 4", "send UI ui_open_ad 1");
		Assert.Equal(2, reports.Count(r => r.StartsWith("[open] ")));
		Run("send UI ui_quit_game");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void renaming_is_free_up_to_level_2_then_costs_100_gold()
	{
		save.gold = 150;
		Menu();
		Run("click change_name_free_button", "type input_name_uilabel Ace", "send UI ui_set_name");
		Assert.Equal(("Ace", 150), (player_data.player_name, player_data.hd.gold));
		Assert.Equal("ID:Ace", Label("id_uilabel"));
		Assert.Equal("Ace", PlayerPrefs.GetString("player_name"));
		// Level 3 is past the free limit, and refresh_ui lets the menu show the paid rename
		// button.
		player_data.hd.lv = 3;
		Run("send UI refresh_ui", "click change_name_button", "type input_name_uilabel Bolt", "send UI ui_set_name");
		Assert.Equal(("Bolt", 50), (player_data.player_name, player_data.hd.gold));
		Run("type input_name_uilabel Cid", "send UI ui_set_name");
		Assert.Equal("Bolt", player_data.player_name);
		Assert.True(Shown("add_gold_bar"));
	}

	[Fact]
	public void quest_and_charge_rewards_follow_progress_list_ready_rows_first_and_credit_once_collected()
	{
		save.all_killed_tank = 60;
		save.total_charged = 5;
		Menu();
		Run("wait 0.1");
		var rows = Host.Find("grid_org").transform.Cast<Transform>().Select(t => t.name).Where(n => n != "reward_button_org").ToList();
		// Row names carry the state: collectible rows start with '_' and come first, and a
		// collected row is renamed with a 'z' prefix.
		Assert.Equal(new[] { "_00", "_01", "02", "03" }, rows.Take(4));
		Assert.True(Shown("quest_available_mark") && Shown("charge_availabel_mark_01"));
		// The first quest pays 500 coins (2000 to 2500) and sets its state to 2.
		Run("click grid_org/_00/collect_button");
		Assert.Equal(2500, player_data.hd.coin);
		Assert.Equal(2, player_data.hd.quest_reward_state[0]);
		Assert.NotNull(Host.Find("grid_org/z00"));
		Run("click charge_grid_org/_00/collect_button");
		Assert.Equal(110, player_data.hd.gold);
		Assert.False(Shown("charge_availabel_mark_01"));
	}

	[Fact]
	public void settings_are_read_before_any_reader_and_saved_when_asked_and_the_fps_shows()
	{
		PlayerPrefs.SetString("config", "{\"control_style\":1,\"invert_x\":-1,\"invert_y\":1,\"control_sensitivity\":3,\"sound\":0.3}");
		Menu();
		Assert.Equal((1, -1, 0.3f), (config_ui.config.control_style, config_ui.config.invert_x, config_ui.config.sound));
		Assert.Contains("[sound] engine at volume 0.3", reports);
		// Setting need_update stores the config within one step, and Json.NET writes the float 1
		// as 1.0.
		config_ui.config.sound = 1;
		Get<config_ui>("UI").need_update = true;
		Run("wait 0.1");
		Assert.Contains("\"sound\":1.0", PlayerPrefs.GetString("config"));
		Assert.EndsWith("FPS", Get<GUIText>("FPS_Display").text);
	}
}
