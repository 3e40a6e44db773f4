/*
 * Serializable record of a player's progress, currency, per-item arrays, mode records, reward
 * state and lifetime and daily statistics. It holds fields only, with no defaults or methods, so
 * arrays stay null until something assigns them. Dates and times are kept as strings whose format
 * is set wherever they are written.
 */
using UnityEngine;
[System.Serializable]
public class player_data_c
{
public int last_used_tank;
public int last_team_mate;
public int lv;
public int exp;
public int coin;
public int medal;
public int gold;
public int gift;
/// <summary>
/// No array length is fixed here; readers must check the length before indexing.
/// </summary>
public int[] unlocked_tank;
public int[] player_bought_tank;
public int mission;
public int[] upgrade_armor;
public int[] upgrade_damage;
public int[] upgrade_speed;
public int[] upgrade_steer;
public int[] upgrade_acc;
public int[] upgrade_firerate;
public string[] survivor_mode_time;
public string boss_mode_time;
public int boss_mode_daily_played;
public int boss_mode_cur_lv;
public int boss_mode_cur_lv_win;
public string install_game_date;
public string last_login_date;
public int total_charged;
public int[] quest_reward_state;
public int[] charge_reward_state;
public string[] unlocked_achievement;
public int all_killed_tank;
public int all_played_survior_mode;
public int best_survior_mode_wave;
public int all_mission_win;
public int all_earned_coin;
public int all_upgrade;
public int all_earned_medal;
public int all_earned_exp;
/// <summary>
/// Shot and hit totals; together they can give an accuracy ratio such as 30 hits over 50 shots, or
/// 0.6.
/// </summary>
public int all_fire;
public int all_hit;
public int all_boss_mode_played;
public int all_boss_mode_win;
public int all_spend_coins;
public int all_spend_medal;
public int all_login_day;
public string today_start_game_time;
/// <summary>
/// The daily_ counters are separate fields from the all_ totals; nothing in this class resets
/// either set.
/// </summary>
public int daily_killed_tank;
public int daily_played_mission;
public int daily_upgrade;
public int daily_survior_mode;
public int daily_boss_mode;
public float daily_online_time;
public int daily_earned_coin;
public int daily_spend_coins;
public int daily_charged;
/// <summary>
/// Best and current rank are separate fields, so the best is not updated automatically when the
/// current rank changes.
/// </summary>
public int best_online_battle_rank;
public int cur_online_battle_rank;
public int all_online_battle_win;
public int all_online_battle;
public int all_online_battle_killed;
public int all_online_battle_team_win;
public int all_online_battle_team;
public int all_online_battle_death;
}
