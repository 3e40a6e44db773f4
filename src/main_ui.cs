/*
 * Drives the main menu of a tank game: it picks and shows the current tank, and draws its stats,
 * upgrade costs, stage progress, currencies and mode cooldowns from the shared player_data. It
 * also spends or grants coins, medals and gold when the player buys, unlocks or upgrades a tank.
 * Most changes follow one order: update player_data, call save_data, call refresh_ui to redraw,
 * and, when the change affects the account, call ui_save_data_online. refresh_ui reads the stats
 * of the tank that tank_born has spawned, so born_ui_tank must run before it whenever the current
 * tank changes. Scene changes work by setting loading.levelname and loading the "loading" scene,
 * and account_con handles login, cloud saves, score reports and achievements.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class main_ui : MonoBehaviour
{
	public AudioClip error_audio;

	public AudioClip coin_audio;

	/// <summary>
	/// Spawns the display tank; refresh_ui reads base stats from its tank_con.data_con, so it must
	/// hold the current tank when the UI is redrawn.
	/// </summary>
	public tank_born tank_born;

	/// <summary>
	/// Shared store of currencies, progress, per-tank upgrade levels, the tank list and price
	/// tables; nearly every method here reads or writes it.
	/// </summary>
	public player_data player_data;

	/// <summary>
	/// Account and server link whose islogin, server_ready and issetdataowner flags decide whether
	/// online saves, score reports and achievement checks run.
	/// </summary>
	public account_con account_con;

	public GameObject start_ui_org;

	public GameObject main_ui_org;

	/// <summary>
	/// Camera whose local yaw Update eases toward 0 degrees while start_game is set and toward 10
	/// degrees otherwise.
	/// </summary>
	public GameObject cam;

	public GameObject add_gold_bar;

	public GameObject add_coin_bar;

	public GameObject add_medal_bar;

	public GameObject loading_bar;

	public UILabel loading_label;

	public GameObject buy_lock;

	public GameObject cannot_upgrade_uilabel;

	public GameObject vip_lock;

	public UILabel vip_recharged_uilabel;

	public UILabel data_local_name_label;

	public UILabel data_local_lv_label;

	public UILabel data_local_mission_label;

	public UILabel data_local_killed_label;

	public UILabel data_local_survival_label;

	public UILabel data_local_recharged_label;

	public UILabel data_local_tanks_label;

	public UILabel data_server_name_label;

	public UILabel data_server_lv_label;

	public UILabel data_server_mission_label;

	public UILabel data_server_killed_label;

	public UILabel data_server_survival_label;

	public UILabel data_server_recharged_label;

	public UILabel data_server_tanks_label;

	public GameObject boss_lock_mark;

	public GameObject survival_lock_mark;

	public GameObject boss_lock_bar;

	public GameObject survival_lock_bar;

	public GameObject check_data_button;

	public GameObject new_data_bar;

	public GameObject server_button_collect;

	public GameObject login_online_button_collect;

	public GameObject change_name_free_button;

	public GameObject change_name_button;

	public GameObject info_login_button;

	public GameObject info_logout_button;

	public UILabel input_name_uilabel;

	public GameObject change_name_bar;

	public UILabel info_player_name_uilabel;

	public UILabel info_account_uilabel;

	public UILabel info_player_lv_uilabel;

	public UILabel info_enemies_killed_uilabel;

	public UILabel info_survival_mode_played_uilabel;

	public UILabel info_survival_best_score_uilabel;

	public UILabel info_mission_completed_uilabel;

	public UILabel info_boss_killed_uilabel;

	public UILabel info_hit_rate_uilabel;

	public GameObject boss_mode_go_button;

	public UILabel boss_mode_time_uilabel;

	public GameObject can_not_use;

	public GameObject set_team_mate_button;

	public UILabel team_mate_uilabel;

	public GameObject rating_bar;

	public GameObject collect_gift_button;

	public GameObject survivor_start_button;

	public UILabel survivor_best_uilabel;

	public UILabel survivor_time_uilabel;

	public UILabel survival_reset_price_uilabel;

	public GameObject mission_button;

	public GameObject survior_button;

	public GameObject boss_mode_button;

	public GameObject online_battle_button;

	public UILabel boss_mode_boss_killed_uilabel;

	public UILabel coin_uilabel;

	public UILabel medal_uilabel;

	public UILabel gold_uilabel;

	public UILabel lv_uilabel;

	public UILabel exp_uilabel;

	public UILabel id_uilabel;

	public UILabel tank_price_uilabel;

	public GameObject buy_button;

	public UILabel tank_medal_uilabel;

	public GameObject unlock_button;

	/// <summary>
	/// Padlock shown by refresh_ui when the current tank is neither owned, unlocked nor unlockable;
	/// the @ is needed because lock is a C# keyword.
	/// </summary>
	public GameObject @lock;

	public GameObject next_button;

	public GameObject previous_button;

	public GameObject upgrade_button;

	public GameObject upgrade_bar;

	public GameObject mission_bar;

	public GameObject stage_bar;

	public GameObject survivor_bar;

	public GameObject boss_bar;

	public UILabel total_charge_uilabel;

	public UILabel tank_name_uilabel;

	public UILabel tank_core_uilabel;

	public UILabel tank_front_uilabel;

	public UILabel tank_right_uilabel;

	public UILabel tank_left_uilabel;

	public UILabel tank_back_uilabel;

	public UILabel tank_turret_uilabel;

	public UILabel tank_damage_uilabel;

	public UILabel tank_speed_uilabel;

	public UILabel tank_steer_uilabel;

	public UILabel tank_acc_uilabel;

	public UILabel tank_firerate_uilabel;

	public UIProgressBar core_org_uiprogressbar;

	public UIProgressBar core_upgrade_uiprogressbar;

	public UIProgressBar front_org_uiprogressbar;

	public UIProgressBar front_upgrade_uiprogressbar;

	public UIProgressBar right_org_uiprogressbar;

	public UIProgressBar right_upgrade_uiprogressbar;

	public UIProgressBar left_org_uiprogressbar;

	public UIProgressBar left_upgrade_uiprogressbar;

	public UIProgressBar back_org_uiprogressbar;

	public UIProgressBar back_upgrade_uiprogressbar;

	public UIProgressBar turret_org_uiprogressbar;

	public UIProgressBar turret_upgrade_uiprogressbar;

	public UIProgressBar damage_org_uiprogressbar;

	public UIProgressBar damage_upgrade_uiprogressbar;

	public UIProgressBar speed_org_uiprogressbar;

	public UIProgressBar speed_upgrade_uiprogressbar;

	public UIProgressBar steer_org_uiprogressbar;

	public UIProgressBar steer_upgrade_uiprogressbar;

	public UIProgressBar acc_org_uiprogressbar;

	public UIProgressBar acc_upgrade_uiprogressbar;

	public UIProgressBar firerate_org_uiprogressbar;

	public UIProgressBar firerate_upgrade_uiprogressbar;

	public GameObject upgrade_armor_root;

	public UILabel upgrade_armor_cur_lv_uilabel;

	public UILabel upgrade_armor_cur_value_uilabel;

	public UILabel upgrade_armor_next_uilabel;

	public UILabel upgrade_armor_coin_uilabel;

	public GameObject upgrade_damage_root;

	public UILabel upgrade_damage_cur_lv_uilabel;

	public UILabel upgrade_damage_cur_value_uilabel;

	public UILabel upgrade_damage_next_uilabel;

	public UILabel upgrade_damage_coin_uilabel;

	public GameObject upgrade_speed_root;

	public UILabel upgrade_speed_cur_lv_uilabel;

	public UILabel upgrade_speed_cur_value_uilabel;

	public UILabel upgrade_speed_next_uilabel;

	public UILabel upgrade_speed_coin_uilabel;

	public GameObject upgrade_steer_root;

	public UILabel upgrade_steer_cur_lv_uilabel;

	public UILabel upgrade_steer_cur_value_uilabel;

	public UILabel upgrade_steer_next_uilabel;

	public UILabel upgrade_steer_coin_uilabel;

	public GameObject upgrade_acc_root;

	public UILabel upgrade_acc_cur_lv_uilabel;

	public UILabel upgrade_acc_cur_value_uilabel;

	public UILabel upgrade_acc_next_uilabel;

	public UILabel upgrade_acc_coin_uilabel;

	public GameObject upgrade_firerate_root;

	public UILabel upgrade_firerate_cur_lv_uilabel;

	public UILabel upgrade_firerate_cur_value_uilabel;

	public UILabel upgrade_firerate_next_uilabel;

	public UILabel upgrade_firerate_coin_uilabel;

	/// <summary>
	/// One label per stage, each stage covering 12 missions; start_refresh fills each with that
	/// stage's completion percentage.
	/// </summary>
	public UILabel[] stage_com_uilabel;

	public UILabel stage_name_uilabel;

	/// <summary>
	/// Indexed by mission slot within the selected stage; refresh_mission also indexes mission_com
	/// with this array's length, so both arrays need at least as many entries as this one.
	/// </summary>
	public GameObject[] mission_lock;

	public GameObject[] mission_com;

	/// <summary>
	/// Chooses the camera yaw target in Update; set by ui_start_game and cleared by
	/// ui_quit_to_start.
	/// </summary>
	public bool start_game;


	public main_ui()
	{
	}

	public virtual IEnumerator Start()
	{
		// Both menu roots stay hidden while the loading bar runs; only start_ui_org is shown again
		// at the end of this coroutine.
		start_ui_org.SetActive(false);
		main_ui_org.SetActive(false);
		QualitySettings.shadowDistance = 35f;
		start_game = false;
		// Lets 0.1 s pass before player_data is read and the tank is spawned.
		yield return new WaitForSeconds(0.1f);
		// Finds the list position of the last used tank so next and previous step from there; if
		// the id is missing, list_tank_id keeps its old value.
		for (int i = 0; i < this.player_data.id_list.Length; i++)
		{
			if (this.player_data.id_list[i] == player_data.hd.last_used_tank)
			{
				player_data.list_tank_id = i;
				break;
			}
		}
		player_data.cur_tank_id = player_data.hd.last_used_tank;
		player_data.cur_team_mate_id = player_data.hd.last_team_mate;
		// The tank is spawned before start_refresh because refresh_ui reads the spawned tank's
		// stats.
		this.tank_born.born_ui_tank(player_data.cur_tank_id);
		start_refresh();
		StartCoroutine_Auto(report_score());
		StartCoroutine_Auto(check_achievement());
		// Only uploads when account_con reports login, server ready and data ownership; otherwise
		// this call does nothing.
		ui_save_data_online();
		loading_bar.SetActive(true);
		// Only the first launch after startup shows the extra 2.5 s "CHECKING FILE..." step; later
		// calls skip it because the flag is set just below.
		if (!player_data.not_first_lunch)
		{
			loading_label.text = "CHECKING FILE...";
			yield return new WaitForSeconds(2.5f);
		}
		player_data.not_first_lunch = true;
		loading_label.text = "LOADING...";
		yield return new WaitForSeconds(0.5f);
		start_ui_org.SetActive(true);
		loading_bar.SetActive(false);
	}

	public virtual void Update()
	{
		if (start_game)
		{
			// Mathf.Lerp clamps t to 0..1, so at 60 fps t is 0.25 and a yaw of 10 drops to 7.5 in
			// one frame; at or below 15 fps t reaches 1 and the yaw snaps to the target.
			float y = Mathf.Lerp(cam.transform.localEulerAngles.y, 0f, Time.deltaTime * 15f);
			Vector3 localEulerAngles = cam.transform.localEulerAngles;
			localEulerAngles.y = y;
			cam.transform.localEulerAngles = localEulerAngles;
			return;
		}
		float y2 = Mathf.Lerp(cam.transform.localEulerAngles.y, 10f, Time.deltaTime * 15f);
		Vector3 localEulerAngles2 = cam.transform.localEulerAngles;
		localEulerAngles2.y = y2;
		cam.transform.localEulerAngles = localEulerAngles2;
	}

	public virtual void ui_start_game()
	{
		start_game = true;
	}

	public virtual void ui_quit_to_start()
	{
		start_game = false;
	}

	/// <summary>
	/// Full redraw used at startup and after loading server data: refresh_ui, then stage
	/// percentages, mission slots, the rating prompt and the info panel counters.
	/// </summary>
	public virtual void start_refresh()
	{
		refresh_ui();
		for (int i = 0; i < stage_com_uilabel.Length; i++)
		{
			// Each stage holds 12 missions: the missions past this stage's start, clamped to
			// 0..12, are scaled to a percentage. For mission 18, stage 0 gives 12/11.99999*100,
			// shown as "100 %", and stage 1 gives 6/11.99999*100, shown as "50 %".
			stage_com_uilabel[i].text = (Mathf.Clamp(player_data.hd.mission - i * 12, 0, 12) / 11.99999f * 100).ToString("f0") + " %";
		}
		refresh_mission();
		// The rating bar opens only while the gift flag is still 0 and at least 4 missions are
		// done; ui_collect_gift sets the flag to 1, which stops it.
		if (player_data.hd.gift == 0 && player_data.hd.mission >= 4)
		{
			rating_bar.SetActive(true);
		}
		info_player_lv_uilabel.text = player_data.hd.lv.ToString();
		info_enemies_killed_uilabel.text = player_data.hd.all_killed_tank.ToString();
		info_survival_mode_played_uilabel.text = player_data.hd.all_played_survior_mode.ToString();
		info_survival_best_score_uilabel.text = "WAVE - " + player_data.hd.best_survior_mode_wave.ToString();
		info_mission_completed_uilabel.text = player_data.hd.mission.ToString();
		info_boss_killed_uilabel.text = player_data.hd.all_boss_mode_win.ToString();
		// The 0.0001 added to the fire count keeps the division finite when nothing has been fired
		// yet, which gives "0.00 %"; 45 hits from 60 shots gives "75.00 %".
		info_hit_rate_uilabel.text = (player_data.hd.all_hit * 100f / (player_data.hd.all_fire + 0.0001f)).ToString("f2") + " %";
		// Passes the refresh on to any component on this GameObject with a ui_refresh_reward
		// method; DontRequireReceiver avoids an error if none exists.
		gameObject.SendMessage("ui_refresh_reward", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Marks each mission slot of the selected stage as done, open or locked, using the mission
	/// count offset by cur_stage*12.
	/// </summary>
	public virtual void refresh_mission()
	{
		stage_name_uilabel.text = "STAGE - " + (player_data.cur_stage + 1).ToString();
		for (int i = 0; i < mission_lock.Length; i++)
		{
			// With mission 14 and stage 1 the offset is 2: slots 0 and 1 are marked done, slot 2
			// shows neither lock nor check and is playable, and later slots stay locked. With
			// stage 2 the offset is -10, so every slot is locked.
			if (player_data.hd.mission - player_data.cur_stage * 12 > i)
			{
				mission_lock[i].SetActive(false);
				mission_com[i].SetActive(true);
			}
			else if (player_data.hd.mission - player_data.cur_stage * 12 == i)
			{
				// This is the next mission to play, the same slot that ui_select_mission accepts
				// when the offset equals its id.
				mission_lock[i].SetActive(false);
				mission_com[i].SetActive(false);
			}
			else
			{
				mission_lock[i].SetActive(true);
				mission_com[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Computes the remaining cooldown for survival mode, per current tank, and boss mode, shared,
	/// from stored start time strings, then either shows the start button or the countdown label.
	/// </summary>
	public virtual void refresh_survivor_time()
	{
		int survival_seconds_left = 0;
		// A string of two characters or fewer, such as the empty string written by
		// ui_reset_survival_mode, counts as no cooldown, so 0 seconds are left.
		if (player_data.hd.survivor_mode_time[player_data.cur_tank_id].Length > 2)
		{
			// The cooldown is 86400 s, 24 hours, after the stored time. The current time goes
			// through ToString and Parse so it is in the same text form as the stored value before
			// the two are subtracted.
			TimeSpan survival_left = DateTime.Parse(player_data.hd.survivor_mode_time[player_data.cur_tank_id]).AddSeconds(86400.0) - DateTime.Parse(DateTime.Now.ToString());
			survival_seconds_left = (int)survival_left.TotalSeconds;
		}
		int hours = 0;
		int minutes = 0;
		int seconds = 0;
		if (survival_seconds_left > 0)
		{
			// Splits seconds into h:m:s; 5000 s gives 1, 23 and 20. The parts are not zero-padded,
			// so 3725 s shows as "1:2:5".
			hours = survival_seconds_left / 3600;
			minutes = (survival_seconds_left - hours * 3600) / 60;
			seconds = survival_seconds_left - hours * 3600 - minutes * 60;
		}
		survivor_time_uilabel.text = hours.ToString() + ":" + minutes.ToString() + ":" + seconds;
		// Zero or negative time left means the mode is ready: the start button replaces the
		// countdown.
		if (survival_seconds_left <= 0)
		{
			survivor_start_button.SetActive(true);
			survivor_time_uilabel.gameObject.SetActive(false);
		}
		else
		{
			survivor_start_button.SetActive(false);
			survivor_time_uilabel.gameObject.SetActive(true);
		}
		int boss_seconds_left = 0;
		if (player_data.hd.boss_mode_time.Length > 2)
		{
			// Boss mode uses one shared timestamp with a 43200 s (12 hour) cooldown, counted and
			// shown the same way as survival above.
			TimeSpan boss_left = DateTime.Parse(player_data.hd.boss_mode_time).AddSeconds(43200.0) - DateTime.Parse(DateTime.Now.ToString());
			boss_seconds_left = (int)boss_left.TotalSeconds;
		}
		hours = 0;
		minutes = 0;
		seconds = 0;
		if (boss_seconds_left > 0)
		{
			hours = boss_seconds_left / 3600;
			minutes = (boss_seconds_left - hours * 3600) / 60;
			seconds = boss_seconds_left - hours * 3600 - minutes * 60;
		}
		boss_mode_time_uilabel.text = hours.ToString() + ":" + minutes.ToString() + ":" + seconds;
		if (boss_seconds_left <= 0)
		{
			boss_mode_go_button.SetActive(true);
			boss_mode_time_uilabel.gameObject.SetActive(false);
		}
		else
		{
			boss_mode_go_button.SetActive(false);
			boss_mode_time_uilabel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fills the two columns of the "new data on server" dialog: local values on the left, the
	/// cached server copy on the right. The tank count is the length of each bought-tank array.
	/// </summary>
	public virtual void refresh_new_data_ui()
	{
		data_local_name_label.text = player_data.player_name;
		data_local_lv_label.text = player_data.hd.lv.ToString();
		data_local_mission_label.text = player_data.hd.mission.ToString();
		data_local_killed_label.text = player_data.hd.all_killed_tank.ToString();
		data_local_survival_label.text = "WAVE - " + player_data.hd.best_survior_mode_wave.ToString();
		data_local_recharged_label.text = player_data.hd.total_charged.ToString();
		data_local_tanks_label.text = player_data.hd.player_bought_tank.Length.ToString();
		data_server_name_label.text = this.player_data.player_name_cache;
		data_server_lv_label.text = this.player_data.player_data_cache.lv.ToString();
		data_server_mission_label.text = this.player_data.player_data_cache.mission.ToString();
		data_server_killed_label.text = this.player_data.player_data_cache.all_killed_tank.ToString();
		data_server_survival_label.text = "WAVE - " + this.player_data.player_data_cache.best_survior_mode_wave.ToString();
		data_server_recharged_label.text = this.player_data.player_data_cache.total_charged.ToString();
		data_server_tanks_label.text = this.player_data.player_data_cache.player_bought_tank.Length.ToString();
	}

	/// <summary>
	/// Rebuilds the tank screen for cur_tank_id. It first sets every button to a default state,
	/// then hides or shows parts by ownership, team mate, unlock and upgrade rules, then writes
	/// stats, bars and upgrade costs.
	/// </summary>
	public virtual void refresh_ui()
	{
		info_player_name_uilabel.text = player_data.player_name;
		info_account_uilabel.text = player_data.account_name;
		// Logged-in controls need both a stored account string and an active login; the server
		// buttons also need server_ready.
		if (!string.IsNullOrEmpty(player_data.account) && account_con.islogin)
		{
			info_login_button.SetActive(false);
			info_logout_button.SetActive(true);
			login_online_button_collect.SetActive(true);
			if (account_con.server_ready)
			{
				server_button_collect.SetActive(true);
			}
			else
			{
				server_button_collect.SetActive(false);
			}
		}
		else
		{
			info_login_button.SetActive(true);
			info_logout_button.SetActive(false);
			login_online_button_collect.SetActive(false);
		}
		// A free rename is offered up to level 2 or while no name is set, the same test that
		// ui_set_name uses to decide whether to charge gold.
		if (player_data.hd.lv <= 2 || string.IsNullOrEmpty(player_data.player_name))
		{
			change_name_free_button.SetActive(true);
			change_name_button.SetActive(false);
		}
		else
		{
			change_name_free_button.SetActive(false);
			change_name_button.SetActive(true);
		}
		// These lock marks use the same thresholds as ui_open_boss_mode (two bought tanks) and
		// ui_open_survival_mode (three missions), so the mark matches what opening the mode does.
		if (player_data.hd.player_bought_tank.Length >= 2)
		{
			boss_lock_mark.SetActive(false);
		}
		else
		{
			boss_lock_mark.SetActive(true);
		}
		if (player_data.hd.mission >= 3)
		{
			survival_lock_mark.SetActive(false);
		}
		else
		{
			survival_lock_mark.SetActive(true);
		}
		lv_uilabel.text = "LV." + player_data.hd.lv.ToString();
		// The exp target is lv_exp looked up by the current level, so lv_exp needs an entry for
		// every reachable level.
		exp_uilabel.text = player_data.hd.exp.ToString() + "/" + player_data.lv_exp[player_data.hd.lv].ToString();
		id_uilabel.text = "ID:" + player_data.player_name;
		coin_uilabel.text = player_data.hd.coin.ToString();
		medal_uilabel.text = player_data.hd.medal.ToString();
		gold_uilabel.text = player_data.hd.gold.ToString();
		tank_price_uilabel.text = player_data.tank_price[player_data.cur_tank_id].ToString();
		tank_medal_uilabel.text = player_data.hd.medal.ToString() + " / " + player_data.tank_medal[player_data.cur_tank_id].ToString();
		total_charge_uilabel.text = player_data.hd.total_charged.ToString() + " $";
		tank_name_uilabel.text = this.player_data.tank_name[player_data.cur_tank_id];
		// The survival reset price grows with the tank's list position: 8 + 2*index, so index 3
		// costs 14 gold. ui_reset_survival_mode charges the same amount.
		survival_reset_price_uilabel.text = (8 + player_data.list_tank_id * 2).ToString();
		team_mate_uilabel.text = this.player_data.tank_name[player_data.cur_team_mate_id];
		boss_mode_boss_killed_uilabel.text = player_data.hd.all_boss_mode_win.ToString();
		vip_recharged_uilabel.text = "YOU HAVE RECHARGED : " + player_data.hd.total_charged.ToString() + " $";
		// Everything below starts from this default state, with play and navigation buttons
		// visible and purchase controls hidden; the checks after it only switch parts on or off
		// from here, so this block must stay first.
		buy_button.SetActive(false);
		unlock_button.SetActive(false);
		@lock.SetActive(false);
		mission_button.SetActive(true);
		survior_button.SetActive(true);
		boss_mode_button.SetActive(true);
		online_battle_button.SetActive(true);
		next_button.SetActive(true);
		previous_button.SetActive(true);
		upgrade_button.SetActive(true);
		set_team_mate_button.SetActive(true);
		can_not_use.SetActive(false);
		cannot_upgrade_uilabel.SetActive(false);
		vip_lock.SetActive(false);
		buy_lock.SetActive(false);
		if (player_data.hd.gift == 0)
		{
			collect_gift_button.SetActive(true);
		}
		else
		{
			collect_gift_button.SetActive(false);
		}
		// With more than one tank bought, a tank set as team mate cannot also be the driven tank:
		// every mode button and open mode bar is hidden and can_not_use is shown.
		if (player_data.hd.player_bought_tank.Length > 1)
		{
			if (player_data.cur_tank_id == player_data.cur_team_mate_id)
			{
				mission_button.SetActive(false);
				survior_button.SetActive(false);
				boss_mode_button.SetActive(false);
				online_battle_button.SetActive(false);
				set_team_mate_button.SetActive(false);
				can_not_use.SetActive(true);
				boss_bar.SetActive(false);
				upgrade_bar.SetActive(false);
				mission_bar.SetActive(false);
				stage_bar.SetActive(false);
				survivor_bar.SetActive(false);
				boss_bar.SetActive(false);
			}
		}
		else
		{
			// With one tank or none bought there is no one to pick as team mate, so the button is
			// removed and the label is replaced.
			set_team_mate_button.SetActive(false);
			team_mate_uilabel.text = "NEED MORE TANKS";
		}
		// A tank that is not bought loses every play and upgrade control; which purchase control
		// appears then depends on whether it is unlocked or its prerequisite tank is unlocked.
		if (!RuntimeServices.op_Member((object)player_data.cur_tank_id, (IList)player_data.hd.player_bought_tank))
		{
			upgrade_button.SetActive(false);
			upgrade_bar.SetActive(false);
			mission_button.SetActive(false);
			mission_bar.SetActive(false);
			stage_bar.SetActive(false);
			survior_button.SetActive(false);
			survivor_bar.SetActive(false);
			boss_mode_button.SetActive(false);
			boss_bar.SetActive(false);
			online_battle_button.SetActive(false);
			set_team_mate_button.SetActive(false);
			cannot_upgrade_uilabel.SetActive(false);
			if (RuntimeServices.op_Member((object)player_data.cur_tank_id, (IList)player_data.hd.unlocked_tank))
			{
				buy_button.SetActive(true);
				// Tank 17 also shows the VIP and buy locks unless the player has level 20 or 25
				// recharged, the same test ui_buy_tank applies.
				if (player_data.cur_tank_id == 17)
				{
					if (player_data.hd.lv < 20 && player_data.hd.total_charged < 25)
					{
						vip_lock.SetActive(true);
						buy_lock.SetActive(true);
					}
					else
					{
						vip_lock.SetActive(false);
						buy_lock.SetActive(false);
					}
				}
			}
			else if (RuntimeServices.op_Member((object)this.player_data.unlock_id_need[player_data.cur_tank_id], (IList)player_data.hd.unlocked_tank))
			{
				// The prerequisite tank from unlock_id_need is unlocked, so this tank can be
				// unlocked with medals through ui_unlock_tank.
				unlock_button.SetActive(true);
			}
			else
			{
				@lock.SetActive(true);
			}
		}
		// Tanks in cannot_upgrade_tank keep their other controls but swap the upgrade button for a
		// notice; this runs after the ownership checks, so it applies to both owned and unowned
		// tanks.
		if (RuntimeServices.op_Member((object)player_data.cur_tank_id, (IList)this.player_data.cannot_upgrade_tank))
		{
			upgrade_button.SetActive(false);
			cannot_upgrade_uilabel.SetActive(true);
		}
		// Next is hidden at the last list position, matching the clamp in ui_next_tank. Previous
		// is hidden when the current tank id, not the list position, is 0.
		if (player_data.list_tank_id == this.player_data.id_list.Length - 1)
		{
			next_button.SetActive(false);
		}
		if (player_data.cur_tank_id == 0)
		{
			previous_button.SetActive(false);
		}
		survivor_best_uilabel.text = "WAVE - " + player_data.hd.best_survior_mode_wave.ToString();
		refresh_survivor_time();
		// Each stat reads "base+bonus", with a bonus of 5% of base per upgrade level; a core of
		// 1000 at armor level 4 shows "1000+200". One armor level applies to all six armor parts.
		tank_core_uilabel.text = this.tank_born.tank_con.data_con.core_max_hp.ToString() + "+" + (this.tank_born.tank_con.data_con.core_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		tank_front_uilabel.text = this.tank_born.tank_con.data_con.front_armor_max_hp.ToString() + "+" + (this.tank_born.tank_con.data_con.front_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		tank_right_uilabel.text = this.tank_born.tank_con.data_con.side_armor_r_max_hp.ToString() + "+" + (this.tank_born.tank_con.data_con.side_armor_r_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		tank_left_uilabel.text = this.tank_born.tank_con.data_con.side_armor_l_max_hp.ToString() + "+" + (this.tank_born.tank_con.data_con.side_armor_l_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		tank_back_uilabel.text = this.tank_born.tank_con.data_con.ass_armor_max_hp.ToString() + "+" + (this.tank_born.tank_con.data_con.ass_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		tank_turret_uilabel.text = this.tank_born.tank_con.data_con.turret_armor_max_hp.ToString() + "+" + (this.tank_born.tank_con.data_con.turret_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		tank_damage_uilabel.text = this.tank_born.tank_con.data_con.main_gun_damage.ToString() + "+" + (this.tank_born.tank_con.data_con.main_gun_damage * 0.05f * player_data.hd.upgrade_damage[player_data.cur_tank_id]).ToString("f0");
		tank_speed_uilabel.text = this.tank_born.tank_con.data_con.max_speed.ToString("f1") + "+" + (this.tank_born.tank_con.data_con.max_speed * 0.05f * player_data.hd.upgrade_speed[player_data.cur_tank_id]).ToString("f1");
		tank_steer_uilabel.text = this.tank_born.tank_con.data_con.rot_speed.ToString("f1") + "+" + (this.tank_born.tank_con.data_con.rot_speed * 0.05f * player_data.hd.upgrade_steer[player_data.cur_tank_id]).ToString("f1");
		tank_acc_uilabel.text = this.tank_born.tank_con.data_con.main_gun_acc.ToString("f1") + "+" + (this.tank_born.tank_con.data_con.main_gun_acc * 0.05f * player_data.hd.upgrade_acc[player_data.cur_tank_id]).ToString("f1");
		tank_firerate_uilabel.text = this.tank_born.tank_con.data_con.main_gun_firerate.ToString("f1") + "+" + (this.tank_born.tank_con.data_con.main_gun_firerate * 0.05f * player_data.hd.upgrade_firerate[player_data.cur_tank_id]).ToString("f1");
		// Each pair of bars shows the base and the upgraded value as a fraction of the player_data
		// maximum for that stat: core 1000, level 4, max 2000 gives 0.5 and 0.6.
		core_org_uiprogressbar.value = this.tank_born.tank_con.data_con.core_max_hp / this.player_data.max_core;
		core_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.core_max_hp + this.tank_born.tank_con.data_con.core_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]) / this.player_data.max_core;
		front_org_uiprogressbar.value = this.tank_born.tank_con.data_con.front_armor_max_hp / this.player_data.max_front;
		front_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.front_armor_max_hp + this.tank_born.tank_con.data_con.front_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]) / this.player_data.max_front;
		right_org_uiprogressbar.value = this.tank_born.tank_con.data_con.side_armor_r_max_hp / this.player_data.max_right;
		right_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.side_armor_r_max_hp + this.tank_born.tank_con.data_con.side_armor_r_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]) / this.player_data.max_right;
		left_org_uiprogressbar.value = this.tank_born.tank_con.data_con.side_armor_l_max_hp / this.player_data.max_left;
		left_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.side_armor_l_max_hp + this.tank_born.tank_con.data_con.side_armor_l_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]) / this.player_data.max_left;
		back_org_uiprogressbar.value = this.tank_born.tank_con.data_con.ass_armor_max_hp / this.player_data.max_back;
		back_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.ass_armor_max_hp + this.tank_born.tank_con.data_con.ass_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]) / this.player_data.max_back;
		turret_org_uiprogressbar.value = this.tank_born.tank_con.data_con.turret_armor_max_hp / this.player_data.max_turret;
		turret_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.turret_armor_max_hp + this.tank_born.tank_con.data_con.turret_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]) / this.player_data.max_turret;
		damage_org_uiprogressbar.value = this.tank_born.tank_con.data_con.main_gun_damage / this.player_data.max_damage;
		damage_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.main_gun_damage + this.tank_born.tank_con.data_con.main_gun_damage * 0.05f * player_data.hd.upgrade_damage[player_data.cur_tank_id]) / this.player_data.max_damage;
		speed_org_uiprogressbar.value = this.tank_born.tank_con.data_con.max_speed / this.player_data.max_speed;
		speed_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.max_speed + this.tank_born.tank_con.data_con.max_speed * 0.05f * player_data.hd.upgrade_speed[player_data.cur_tank_id]) / this.player_data.max_speed;
		steer_org_uiprogressbar.value = this.tank_born.tank_con.data_con.rot_speed / this.player_data.max_steer;
		steer_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.rot_speed + this.tank_born.tank_con.data_con.rot_speed * 0.05f * player_data.hd.upgrade_steer[player_data.cur_tank_id]) / this.player_data.max_steer;
		acc_org_uiprogressbar.value = this.tank_born.tank_con.data_con.main_gun_acc / this.player_data.max_acc;
		acc_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.main_gun_acc + this.tank_born.tank_con.data_con.main_gun_acc * 0.05f * player_data.hd.upgrade_acc[player_data.cur_tank_id]) / this.player_data.max_acc;
		firerate_org_uiprogressbar.value = this.tank_born.tank_con.data_con.main_gun_firerate / this.player_data.max_firerate;
		firerate_upgrade_uiprogressbar.value = (this.tank_born.tank_con.data_con.main_gun_firerate + this.tank_born.tank_con.data_con.main_gun_firerate * 0.05f * player_data.hd.upgrade_firerate[player_data.cur_tank_id]) / this.player_data.max_firerate;
		upgrade_armor_cur_lv_uilabel.text = "LV." + player_data.hd.upgrade_armor[player_data.cur_tank_id].ToString();
		upgrade_armor_cur_value_uilabel.text = "+" + (this.tank_born.tank_con.data_con.core_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id]).ToString("f0");
		// The preview shows the next level and its total bonus: core 1000 at level 4 reads "LV.5
		// +250".
		upgrade_armor_next_uilabel.text = "LV." + (player_data.hd.upgrade_armor[player_data.cur_tank_id] + 1).ToString() + "  +" + (this.tank_born.tank_con.data_con.core_max_hp * 0.05f * (player_data.hd.upgrade_armor[player_data.cur_tank_id] + 1)).ToString("f0");
		// Upgrade cost is tank price times a per-stat rate times the next level: 0.068 armor,
		// 0.089 damage, 0.045 speed, 0.055 steer, 0.032 accuracy, 0.073 fire rate. A 10000 price
		// at armor level 2 costs 10000*0.068*3 = 2040. ui_upgrade_tank uses the same rates.
		upgrade_armor_coin_uilabel.text = (this.player_data.tank_price[player_data.cur_tank_id] * 0.068f * (player_data.hd.upgrade_armor[player_data.cur_tank_id] + 1)).ToString("f0");
		// At level 10 the row is hidden. ui_upgrade_tank does not check the level itself, so this
		// row is what stops further upgrades from the menu.
		if (player_data.hd.upgrade_armor[player_data.cur_tank_id] >= 10)
		{
			upgrade_armor_root.SetActive(false);
		}
		else
		{
			upgrade_armor_root.SetActive(true);
		}
		upgrade_damage_cur_lv_uilabel.text = "LV." + player_data.hd.upgrade_damage[player_data.cur_tank_id].ToString();
		upgrade_damage_cur_value_uilabel.text = "+" + (this.tank_born.tank_con.data_con.main_gun_damage * 0.05f * player_data.hd.upgrade_damage[player_data.cur_tank_id]).ToString("f0");
		upgrade_damage_next_uilabel.text = "LV." + (player_data.hd.upgrade_damage[player_data.cur_tank_id] + 1).ToString() + "  +" + (this.tank_born.tank_con.data_con.main_gun_damage * 0.05f * (player_data.hd.upgrade_damage[player_data.cur_tank_id] + 1)).ToString("f0");
		upgrade_damage_coin_uilabel.text = (this.player_data.tank_price[player_data.cur_tank_id] * 0.089f * (player_data.hd.upgrade_damage[player_data.cur_tank_id] + 1)).ToString("f0");
		if (player_data.hd.upgrade_damage[player_data.cur_tank_id] >= 10)
		{
			upgrade_damage_root.SetActive(false);
		}
		else
		{
			upgrade_damage_root.SetActive(true);
		}
		upgrade_speed_cur_lv_uilabel.text = "LV." + player_data.hd.upgrade_speed[player_data.cur_tank_id].ToString();
		upgrade_speed_cur_value_uilabel.text = "+" + (this.tank_born.tank_con.data_con.max_speed * 0.05f * player_data.hd.upgrade_speed[player_data.cur_tank_id]).ToString("f1");
		upgrade_speed_next_uilabel.text = "LV." + (player_data.hd.upgrade_speed[player_data.cur_tank_id] + 1).ToString() + "  +" + (this.tank_born.tank_con.data_con.max_speed * 0.05f * (player_data.hd.upgrade_speed[player_data.cur_tank_id] + 1)).ToString("f1");
		upgrade_speed_coin_uilabel.text = (this.player_data.tank_price[player_data.cur_tank_id] * 0.045f * (player_data.hd.upgrade_speed[player_data.cur_tank_id] + 1)).ToString("f0");
		if (player_data.hd.upgrade_speed[player_data.cur_tank_id] >= 10)
		{
			upgrade_speed_root.SetActive(false);
		}
		else
		{
			upgrade_speed_root.SetActive(true);
		}
		upgrade_steer_cur_lv_uilabel.text = "LV." + player_data.hd.upgrade_steer[player_data.cur_tank_id].ToString();
		upgrade_steer_cur_value_uilabel.text = "+" + (this.tank_born.tank_con.data_con.rot_speed * 0.05f * player_data.hd.upgrade_steer[player_data.cur_tank_id]).ToString("f1");
		upgrade_steer_next_uilabel.text = "LV." + (player_data.hd.upgrade_steer[player_data.cur_tank_id] + 1).ToString() + "  +" + (this.tank_born.tank_con.data_con.rot_speed * 0.05f * (player_data.hd.upgrade_steer[player_data.cur_tank_id] + 1)).ToString("f1");
		upgrade_steer_coin_uilabel.text = (this.player_data.tank_price[player_data.cur_tank_id] * 0.055f * (player_data.hd.upgrade_steer[player_data.cur_tank_id] + 1)).ToString("f0");
		if (player_data.hd.upgrade_steer[player_data.cur_tank_id] >= 10)
		{
			upgrade_steer_root.SetActive(false);
		}
		else
		{
			upgrade_steer_root.SetActive(true);
		}
		upgrade_acc_cur_lv_uilabel.text = "LV." + player_data.hd.upgrade_acc[player_data.cur_tank_id].ToString();
		upgrade_acc_cur_value_uilabel.text = "+" + (this.tank_born.tank_con.data_con.main_gun_acc * 0.05f * player_data.hd.upgrade_acc[player_data.cur_tank_id]).ToString("f1");
		upgrade_acc_next_uilabel.text = "LV." + (player_data.hd.upgrade_acc[player_data.cur_tank_id] + 1).ToString() + "  +" + (this.tank_born.tank_con.data_con.main_gun_acc * 0.05f * (player_data.hd.upgrade_acc[player_data.cur_tank_id] + 1)).ToString("f1");
		upgrade_acc_coin_uilabel.text = (this.player_data.tank_price[player_data.cur_tank_id] * 0.032f * (player_data.hd.upgrade_acc[player_data.cur_tank_id] + 1)).ToString("f0");
		if (player_data.hd.upgrade_acc[player_data.cur_tank_id] >= 10)
		{
			upgrade_acc_root.SetActive(false);
		}
		else
		{
			upgrade_acc_root.SetActive(true);
		}
		upgrade_firerate_cur_lv_uilabel.text = "LV." + player_data.hd.upgrade_firerate[player_data.cur_tank_id].ToString();
		upgrade_firerate_cur_value_uilabel.text = "+" + (this.tank_born.tank_con.data_con.main_gun_firerate * 0.05f * player_data.hd.upgrade_firerate[player_data.cur_tank_id]).ToString("f1");
		upgrade_firerate_next_uilabel.text = "LV." + (player_data.hd.upgrade_firerate[player_data.cur_tank_id] + 1).ToString() + "  +" + (this.tank_born.tank_con.data_con.main_gun_firerate * 0.05f * (player_data.hd.upgrade_firerate[player_data.cur_tank_id] + 1)).ToString("f1");
		upgrade_firerate_coin_uilabel.text = (this.player_data.tank_price[player_data.cur_tank_id] * 0.073f * (player_data.hd.upgrade_firerate[player_data.cur_tank_id] + 1)).ToString("f0");
		if (player_data.hd.upgrade_firerate[player_data.cur_tank_id] >= 10)
		{
			upgrade_firerate_root.SetActive(false);
		}
		else
		{
			upgrade_firerate_root.SetActive(true);
		}
	}

	public virtual void ui_set_team_mate()
	{
		// Makes the shown tank the team mate; when more than one tank is bought, the redraw then
		// blocks driving that same tank.
		player_data.cur_team_mate_id = player_data.cur_tank_id;
		refresh_ui();
	}

	public virtual void ui_next_tank()
	{
		// Moves one step through id_list and clamps at the last entry, so pressing next at the end
		// reloads the same tank.
		player_data.list_tank_id++;
		if (player_data.list_tank_id >= this.player_data.id_list.Length)
		{
			player_data.list_tank_id = this.player_data.id_list.Length - 1;
		}
		// List position and tank id are separate: id_list maps the position to the id that the
		// price, name and upgrade arrays are indexed by.
		player_data.cur_tank_id = this.player_data.id_list[player_data.list_tank_id];
		this.tank_born.born_ui_tank(player_data.cur_tank_id);
		refresh_ui();
	}

	public virtual void ui_previous_tank()
	{
		// Clamps at the first list entry, then respawns and redraws just as ui_next_tank does.
		player_data.list_tank_id--;
		if (player_data.list_tank_id < 0)
		{
			player_data.list_tank_id = 0;
		}
		player_data.cur_tank_id = this.player_data.id_list[player_data.list_tank_id];
		this.tank_born.born_ui_tank(player_data.cur_tank_id);
		refresh_ui();
	}

	public virtual void ui_unlock_tank()
	{
		// Unlocking needs the prerequisite tank from unlock_id_need to be unlocked and enough
		// medals for this tank; either failure opens the medal bar.
		if (RuntimeServices.op_Member((object)this.player_data.unlock_id_need[player_data.cur_tank_id], (IList)player_data.hd.unlocked_tank) && player_data.hd.medal >= this.player_data.tank_medal[player_data.cur_tank_id])
		{
			player_data.hd.medal = player_data.hd.medal - this.player_data.tank_medal[player_data.cur_tank_id];
			UnityScript.Lang.Array val = null;
			// The int array is copied into a UnityScript Array, the id is appended, and ToBuiltin
			// turns it back into a new int[] that replaces the stored one.
			val = new UnityScript.Lang.Array((IEnumerable)player_data.hd.unlocked_tank);
			val.Add((object)player_data.cur_tank_id);
			// Saved locally before the redraw and before the online upload, so the uploaded data
			// already includes the new tank.
			player_data.hd.unlocked_tank = val.ToBuiltin(typeof(int)) as int[];
			save_data();
			refresh_ui();
			ui_save_data_online();
		}
		else
		{
			no_medal();
		}
	}

	/// <summary>
	/// Buying needs the tank to be unlocked and enough coins for its price; a failure on either
	/// opens the coin bar.
	/// </summary>
	public virtual void ui_buy_tank()
	{
		if (RuntimeServices.op_Member((object)player_data.cur_tank_id, (IList)player_data.hd.unlocked_tank) && player_data.hd.coin >= this.player_data.tank_price[player_data.cur_tank_id])
		{
			if (player_data.cur_tank_id == 17)
			{
				// For tank 17, level 20 or 25 $ recharged allows the purchase. A player
				// short on both gets the gold prompt.
				if (player_data.hd.lv >= 20 || (float)player_data.hd.total_charged >= 25f)
				{
					// Coins are deducted and the id is appended to the bought list in the same way
					// as ui_unlock_tank's medal path.
					player_data.hd.coin = player_data.hd.coin - this.player_data.tank_price[player_data.cur_tank_id];
					UnityScript.Lang.Array val = null;
					val = new UnityScript.Lang.Array((IEnumerable)player_data.hd.player_bought_tank);
					val.Add((object)player_data.cur_tank_id);
					player_data.hd.player_bought_tank = val.ToBuiltin(typeof(int)) as int[];
					save_data();
					refresh_ui();
					ui_save_data_online();
				}
				else
				{
					no_gold();
					play_no_sound();
				}
			}
			else
			{
				player_data.hd.coin = player_data.hd.coin - this.player_data.tank_price[player_data.cur_tank_id];
				UnityScript.Lang.Array val2 = null;
				val2 = new UnityScript.Lang.Array((IEnumerable)player_data.hd.player_bought_tank);
				val2.Add((object)player_data.cur_tank_id);
				player_data.hd.player_bought_tank = val2.ToBuiltin(typeof(int)) as int[];
				save_data();
				refresh_ui();
				ui_save_data_online();
			}
		}
		else
		{
			no_coin();
		}
	}

	/// <summary>
	/// id selects the stat: 0 armor, 1 damage, 2 speed, 3 steer, 4 accuracy, 5 fire rate; any other
	/// id does nothing. Each branch only runs the local save, not ui_save_data_online.
	/// </summary>
	public virtual void ui_upgrade_tank(int id)
	{
		if (id == 0)
		{
			// The cost is compared as a float and uses the same formula as the coin label in
			// refresh_ui.
			if (player_data.hd.coin >= (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.068f * (float)(player_data.hd.upgrade_armor[player_data.cur_tank_id] + 1))
			{
				// The float difference is cast back to int, which drops the fraction. For price
				// 1234 the cost 83.912 leaves 5000 coins at 4916, the same as the "84" label.
				player_data.hd.coin = (int)((float)player_data.hd.coin - (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.068f * (float)(player_data.hd.upgrade_armor[player_data.cur_tank_id] + 1));
				player_data.hd.upgrade_armor[player_data.cur_tank_id] = player_data.hd.upgrade_armor[player_data.cur_tank_id] + 1;
				// Counts every successful upgrade across all stats and tanks.
				player_data.hd.all_upgrade = player_data.hd.all_upgrade + 1;
				save_data();
				refresh_ui();
			}
			else
			{
				no_coin();
			}
		}
		else if (id == 1)
		{
			if (player_data.hd.coin >= (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.089f * (float)(player_data.hd.upgrade_damage[player_data.cur_tank_id] + 1))
			{
				player_data.hd.coin = (int)((float)player_data.hd.coin - (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.089f * (float)(player_data.hd.upgrade_damage[player_data.cur_tank_id] + 1));
				player_data.hd.upgrade_damage[player_data.cur_tank_id] = player_data.hd.upgrade_damage[player_data.cur_tank_id] + 1;
				player_data.hd.all_upgrade = player_data.hd.all_upgrade + 1;
				save_data();
				refresh_ui();
			}
			else
			{
				no_coin();
			}
		}
		else if (id == 2)
		{
			if (player_data.hd.coin >= (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.045f * (float)(player_data.hd.upgrade_speed[player_data.cur_tank_id] + 1))
			{
				player_data.hd.coin = (int)((float)player_data.hd.coin - (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.045f * (float)(player_data.hd.upgrade_speed[player_data.cur_tank_id] + 1));
				player_data.hd.upgrade_speed[player_data.cur_tank_id] = player_data.hd.upgrade_speed[player_data.cur_tank_id] + 1;
				player_data.hd.all_upgrade = player_data.hd.all_upgrade + 1;
				save_data();
				refresh_ui();
			}
			else
			{
				no_coin();
			}
		}
		else if (id == 3)
		{
			if (player_data.hd.coin >= (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.055f * (float)(player_data.hd.upgrade_steer[player_data.cur_tank_id] + 1))
			{
				player_data.hd.coin = (int)((float)player_data.hd.coin - (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.055f * (float)(player_data.hd.upgrade_steer[player_data.cur_tank_id] + 1));
				player_data.hd.upgrade_steer[player_data.cur_tank_id] = player_data.hd.upgrade_steer[player_data.cur_tank_id] + 1;
				player_data.hd.all_upgrade = player_data.hd.all_upgrade + 1;
				save_data();
				refresh_ui();
			}
			else
			{
				no_coin();
			}
		}
		else if (id == 4)
		{
			if (player_data.hd.coin >= (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.032f * (float)(player_data.hd.upgrade_acc[player_data.cur_tank_id] + 1))
			{
				player_data.hd.coin = (int)((float)player_data.hd.coin - (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.032f * (float)(player_data.hd.upgrade_acc[player_data.cur_tank_id] + 1));
				player_data.hd.upgrade_acc[player_data.cur_tank_id] = player_data.hd.upgrade_acc[player_data.cur_tank_id] + 1;
				player_data.hd.all_upgrade = player_data.hd.all_upgrade + 1;
				save_data();
				refresh_ui();
			}
			else
			{
				no_coin();
			}
		}
		else if (id == 5)
		{
			if (player_data.hd.coin >= (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.073f * (float)(player_data.hd.upgrade_firerate[player_data.cur_tank_id] + 1))
			{
				player_data.hd.coin = (int)((float)player_data.hd.coin - (float)this.player_data.tank_price[player_data.cur_tank_id] * 0.073f * (float)(player_data.hd.upgrade_firerate[player_data.cur_tank_id] + 1));
				player_data.hd.upgrade_firerate[player_data.cur_tank_id] = player_data.hd.upgrade_firerate[player_data.cur_tank_id] + 1;
				player_data.hd.all_upgrade = player_data.hd.all_upgrade + 1;
				save_data();
				refresh_ui();
			}
			else
			{
				no_coin();
			}
		}
	}

	/// <summary>
	/// Plays the error sound and opens the gold purchase bar; no_medal and no_coin do the same for
	/// their own bars.
	/// </summary>
	public virtual void no_gold()
	{
		play_no_sound();
		add_gold_bar.SetActive(true);
	}

	public virtual void no_medal()
	{
		play_no_sound();
		add_medal_bar.SetActive(true);
	}

	public virtual void no_coin()
	{
		play_no_sound();
		add_coin_bar.SetActive(true);
	}

	/// <summary>
	/// Only changes which stage's mission slots are drawn; missions are still checked against the
	/// total count when chosen.
	/// </summary>
	public virtual void ui_select_stage(int id)
	{
		player_data.cur_stage = id;
		refresh_mission();
	}

	/// <summary>
	/// id is the slot within the current stage, logged with print before the check.
	/// </summary>
	public virtual void ui_select_mission(int id)
	{
		MonoBehaviour.print(id);
		// A mission can be played if it is completed or is the next one: stage 1 slot 2 needs a
		// mission count of at least 14.
		if (player_data.hd.mission >= player_data.cur_stage * 12 + id)
		{
			player_data.cur_mission = id;
			player_data.mission_type = 0;
			// Slots 5 and 11 of each stage get mission types 1 and 2; all other slots use type 0.
			if (id == 5)
			{
				player_data.mission_type = 1;
			}
			else if (id == 11)
			{
				player_data.mission_type = 2;
			}
			go_mission();
		}
		else
		{
			play_no_sound();
		}
	}

	public virtual void go_mission()
	{
		// Stores the chosen tank and team mate so the next Start selects them again.
		player_data.hd.last_used_tank = player_data.cur_tank_id;
		player_data.hd.last_team_mate = player_data.cur_team_mate_id;
		// change_sky is false only for the very first mission, stage 0 slot 0.
		if (player_data.cur_mission == 0 && player_data.cur_stage == 0)
		{
			player_data.change_sky = false;
		}
		else
		{
			player_data.change_sky = true;
		}
		// The static target name is set before loading the "loading" scene; the other mode
		// launchers follow the same pattern.
		loading.levelname = "mission";
		Application.LoadLevel("loading");
	}

	public virtual void ui_go_survior_mode()
	{
		player_data.hd.last_used_tank = player_data.cur_tank_id;
		player_data.hd.last_team_mate = player_data.cur_team_mate_id;
		// Mission type 3 marks survival; it uses the same "mission" target scene as normal
		// missions.
		player_data.mission_type = 3;
		player_data.change_sky = true;
		loading.levelname = "mission";
		Application.LoadLevel("loading");
	}

	public virtual void ui_go_boss_mode()
	{
		player_data.hd.last_used_tank = player_data.cur_tank_id;
		player_data.hd.last_team_mate = player_data.cur_team_mate_id;
		// Mission type 4 and the separate "boss_mode" target scene are used for boss fights.
		player_data.mission_type = 4;
		player_data.change_sky = true;
		loading.levelname = "boss_mode";
		Application.LoadLevel("loading");
	}

	public virtual void save_data()
	{
		this.player_data.save_data();
	}

	public virtual void ui_convert_medal(int id)
	{
		// Grants a bundle scaled by id with no cost check: id 2 adds 60 gold, 5600 coins and 160
		// medals.
		player_data.hd.gold = player_data.hd.gold + 30 * id;
		player_data.hd.coin = player_data.hd.coin + 2800 * id;
		player_data.hd.medal = player_data.hd.medal + 80 * id;
		save_data();
		refresh_ui();
		play_add_sound();
	}

	public virtual void ui_convert_coin(int id)
	{
		// Trades 45 gold for 3000 coins per unit; id 3 needs 135 gold and gives 9000 coins.
		if (player_data.hd.gold >= 45 * id)
		{
			player_data.hd.gold = player_data.hd.gold - 45 * id;
			player_data.hd.coin = player_data.hd.coin + 3000 * id;
			save_data();
			refresh_ui();
			play_add_sound();
		}
		else
		{
			no_gold();
		}
	}

	public virtual void ui_add_coin(int values)
	{
		// Adds the amount as given, then saves and redraws; the medal and gold versions below work
		// the same way.
		player_data.hd.coin = player_data.hd.coin + values;
		save_data();
		refresh_ui();
		play_add_sound();
	}

	public virtual void ui_add_medal(int values)
	{
		player_data.hd.medal = player_data.hd.medal + values;
		save_data();
		refresh_ui();
		play_add_sound();
	}

	public virtual void ui_add_gold(int values)
	{
		player_data.hd.gold = player_data.hd.gold + values;
		save_data();
		refresh_ui();
		play_add_sound();
	}

	public virtual void ui_quit_game()
	{
		Application.Quit();
	}

	public virtual void ui_help()
	{
		player_data.change_sky = false;
		// Mission type 99 together with the "help" target scene opens the help scene.
		player_data.mission_type = 99;
		loading.levelname = "help";
		Application.LoadLevel("loading");
	}

	public virtual void ui_open_ad(int id)
	{
		// Opens one of three store pages; any other id does nothing.
		if (id == 0)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.skyfight");
		}
		else if (id == 1)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.navalfight");
		}
		else if (id == 2)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.flightfight");
		}
	}

	public virtual void ui_collect_gift(int id)
	{
		// id 0 grants 2000 coins and 40 gold without checking the flag, id 1 only marks the gift
		// as taken, and id 2 grants the reward only while the flag is still 0.
		if (id == 0)
		{
			player_data.hd.gift = 1;
			player_data.hd.coin = player_data.hd.coin + 2000;
			player_data.hd.gold = player_data.hd.gold + 40;
		}
		else if (id == 1)
		{
			player_data.hd.gift = 1;
		}
		else if (id == 2 && player_data.hd.gift == 0)
		{
			player_data.hd.gift = 1;
			player_data.hd.coin = player_data.hd.coin + 2000;
			player_data.hd.gold = player_data.hd.gold + 40;
		}
		// Saves and redraws for every id, including ids that change nothing; the redraw hides the
		// gift button once the flag is 1.
		save_data();
		refresh_ui();
	}

	public virtual void ui_choose_star(int id)
	{
		// Ratings of 4 or higher open the store page; lower ratings do nothing.
		if (id >= 4)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.armorgame");
		}
	}

	public virtual void play_no_sound()
	{
		// Plays the clip at the main camera's position at the configured volume, so a camera
		// tagged MainCamera must exist.
		AudioSource.PlayClipAtPoint(error_audio, Camera.main.transform.position, config_ui.config.sound);
	}

	public virtual void play_add_sound()
	{
		AudioSource.PlayClipAtPoint(coin_audio, Camera.main.transform.position, config_ui.config.sound);
	}

	public virtual void ui_change_name()
	{
		change_name_bar.SetActive(true);
	}

	public virtual void ui_set_name()
	{
		// A free rename (level 2 or lower, or no name yet) writes PlayerPrefs and uploads but does
		// not call save_data; the paid path below also saves.
		if (player_data.hd.lv <= 2 || string.IsNullOrEmpty(player_data.player_name))
		{
			// The name is taken from the input label as typed, with no length or content check.
			player_data.player_name = input_name_uilabel.text;
			PlayerPrefs.SetString("player_name", player_data.player_name);
			change_name_bar.SetActive(false);
			refresh_ui();
			ui_save_data_online();
		}
		else if (player_data.hd.gold >= 100)
		{
			// A paid rename costs 100 gold, deducted before the name is written.
			player_data.hd.gold = player_data.hd.gold - 100;
			player_data.player_name = input_name_uilabel.text;
			PlayerPrefs.SetString("player_name", player_data.player_name);
			change_name_bar.SetActive(false);
			save_data();
			refresh_ui();
			ui_save_data_online();
		}
		else
		{
			no_gold();
		}
	}

	public virtual void ui_reset_boss_mode()
	{
		if (player_data.hd.gold >= 35)
		{
			// Clearing the timestamp makes its length zero, so refresh_survivor_time treats boss
			// mode as ready.
			player_data.hd.boss_mode_time = string.Empty;
			player_data.hd.gold = player_data.hd.gold - 35;
			save_data();
			refresh_ui();
		}
		else
		{
			no_gold();
		}
	}

	public virtual void ui_reset_survival_mode()
	{
		// The price matches the survival_reset_price_uilabel text: 8 + 2 times the list position
		// of the current tank.
		if (player_data.hd.gold >= 8 + player_data.list_tank_id * 2)
		{
			// Only the current tank's survival timer is cleared; other tanks keep their cooldowns.
			player_data.hd.survivor_mode_time[player_data.cur_tank_id] = string.Empty;
			player_data.hd.gold = player_data.hd.gold - (8 + player_data.list_tank_id * 2);
			save_data();
			refresh_ui();
		}
		else
		{
			no_gold();
		}
	}

	public virtual void ui_login_account()
	{
		this.account_con.account_con_do_login();
	}

	public virtual void ui_logout_account()
	{
		// The local account fields are cleared after logout so the redraw shows the login button
		// again.
		this.account_con.account_con_do_logout();
		player_data.account = string.Empty;
		player_data.account_name = string.Empty;
		refresh_ui();
	}

	public virtual void ui_account_login_success()
	{
		refresh_ui();
	}

	public virtual void ui_check_data_online()
	{
		// Starts the server load and, at the same time, hides the check button for 10 s so
		// repeated presses cannot start overlapping loads.
		StartCoroutine_Auto(this.account_con.account_con_do_load_data());
		StartCoroutine_Auto(do_delay_check_data_button());
	}

	public virtual IEnumerator do_delay_check_data_button()
	{
		check_data_button.SetActive(false);
		yield return new WaitForSeconds(10f);
		check_data_button.SetActive(true);
	}

	public virtual void ui_save_data_online()
	{
		// Uploads only when all three account flags are set; if any is off, the call does nothing.
		if (account_con.islogin && account_con.server_ready && account_con.issetdataowner)
		{
			StartCoroutine_Auto(this.account_con.account_con_do_save_data());
		}
	}

	public virtual void ui_new_data_on_server()
	{
		// The comparison labels are filled before the dialog opens, so it never shows stale
		// values.
		refresh_new_data_ui();
		new_data_bar.SetActive(true);
	}

	public virtual void ui_confirm_save()
	{
		// Taking ownership of the data sets issetdataowner, which later ui_save_data_online calls
		// require, and then uploads the local data over the server copy.
		account_con.indecide = false;
		account_con.issetdataowner = true;
		StartCoroutine_Auto(this.account_con.account_con_do_save_data());
		new_data_bar.SetActive(false);
	}

	public virtual void ui_confirm_load()
	{
		account_con.indecide = false;
		account_con.issetdataowner = true;
		// The cached server data is applied first, then start_refresh redraws everything, then the
		// result is uploaded with ownership set.
		this.player_data.read_net_data_cache();
		new_data_bar.SetActive(false);
		start_refresh();
		StartCoroutine_Auto(this.account_con.account_con_do_save_data());
	}

	public virtual void ui_open_boss_mode()
	{
		// Boss mode opens only with at least two bought tanks; otherwise the lock explanation bar
		// is shown.
		if (player_data.hd.player_bought_tank.Length >= 2)
		{
			boss_bar.SetActive(true);
		}
		else
		{
			boss_lock_bar.SetActive(true);
		}
	}

	public virtual void ui_open_survival_mode()
	{
		// Survival opens once three missions are done, matching the lock mark in refresh_ui.
		if (player_data.hd.mission >= 3)
		{
			survivor_bar.SetActive(true);
		}
		else
		{
			survival_lock_bar.SetActive(true);
		}
	}

	public virtual IEnumerator report_score()
	{
		// Login is checked once at the start; the five score slots 0 to 4 are then sent 0.3 s
		// apart.
		if (account_con.islogin)
		{
			this.account_con.account_con_report_score(0, player_data.hd.all_killed_tank);
			yield return new WaitForSeconds(0.3f);
			this.account_con.account_con_report_score(1, player_data.hd.best_survior_mode_wave);
			yield return new WaitForSeconds(0.3f);
			this.account_con.account_con_report_score(2, player_data.hd.all_boss_mode_win);
			yield return new WaitForSeconds(0.3f);
			this.account_con.account_con_report_score(3, player_data.hd.mission);
			yield return new WaitForSeconds(0.3f);
			this.account_con.account_con_report_score(4, player_data.hd.lv);
		}
	}

	public virtual IEnumerator check_achievement()
	{
		// Checks 14 achievement ids in turn, 0.2 s apart: ids 0-4 for kills of 10, 50, 100, 200
		// and 500, ids 5-7 for survival waves of 4, 8 and 12, and ids 8-13 for 12 to 72 missions
		// in steps of 12.
		if (account_con.islogin)
		{
			if (player_data.hd.all_killed_tank >= 10)
			{
				this.account_con.account_con_unlock_achievement(0);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.all_killed_tank >= 50)
			{
				this.account_con.account_con_unlock_achievement(1);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.all_killed_tank >= 100)
			{
				this.account_con.account_con_unlock_achievement(2);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.all_killed_tank >= 200)
			{
				this.account_con.account_con_unlock_achievement(3);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.all_killed_tank >= 500)
			{
				this.account_con.account_con_unlock_achievement(4);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.best_survior_mode_wave >= 4)
			{
				this.account_con.account_con_unlock_achievement(5);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.best_survior_mode_wave >= 8)
			{
				this.account_con.account_con_unlock_achievement(6);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.best_survior_mode_wave >= 12)
			{
				this.account_con.account_con_unlock_achievement(7);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.mission >= 12)
			{
				this.account_con.account_con_unlock_achievement(8);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.mission >= 24)
			{
				this.account_con.account_con_unlock_achievement(9);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.mission >= 36)
			{
				this.account_con.account_con_unlock_achievement(10);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.mission >= 48)
			{
				this.account_con.account_con_unlock_achievement(11);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.mission >= 60)
			{
				this.account_con.account_con_unlock_achievement(12);
			}
			yield return new WaitForSeconds(0.2f);
			if (player_data.hd.mission >= 72)
			{
				this.account_con.account_con_unlock_achievement(13);
			}
		}
	}

	public virtual void Main()
	{
		// Repeats refresh_survivor_time every second after a one-second delay, so both countdown
		// labels keep ticking.
		InvokeRepeating("refresh_survivor_time", 1f, 1f);
	}
}
