/*
 * Sets up and referees one battle. Start places the battlefield, gathers nearby spawn points,
 * spawns the player side and sizes the enemy force. born_enemy spawns waves as coroutines, and
 * check_enemy, polled every second once Main runs, advances waves from the kill counters that
 * enemy_dead raises. Mission types 0–2 use two waves, type 3 uses endless survival waves, and type
 * 4 spawns nothing here and ends after four kills. game_finished pays coin, medals and experience
 * into player_data.hd and hands the totals to ingame_ui.
 */
using UnityEngine;
using System.Collections;

public class game_manager : MonoBehaviour {

	public bool none_battlefield;
	public bool ishelp;
	public Transform battlefield;
	public Transform born_pos_collect;
	public tank_born tank_born;
	public int wave ;
	public int total_enemy;
	public int first_wave;
	public int killed_enemy;
	public bool battlefinished;

	//survior
	public int survior_wave;
	public int finished_wave;
	public int cur_wave_enemy_count;
	public int cur_wave_killed_enemy;

	public ingame_ui ingame_ui;

	public virtual void Start () {

		// When a TOD_Sky exists and change_sky is set, the hour is drawn with even odds from
		// 14.5–18.1 or from 5.8–10.1.
		TOD_Sky sk =  FindObjectOfType<TOD_Sky>();
		if(sk && player_data.change_sky){
			if(Random.value > 0.5f)
			sk.Cycle.Hour = Random.Range(14.5f,18.1f);
			else
			sk.Cycle.Hour = Random.Range(5.8f,10.1f);
		}

		Vector3 battlefieldpos;
		
		// Random.Range with int bounds excludes the maximum, so a moved battlefield lands with x
		// in 225–674 and z in 305–754.
		if(none_battlefield || (player_data.cur_stage ==0 && player_data.cur_mission == 0 && player_data.mission_type <= 2))
			battlefieldpos = battlefield.position;
		else
			battlefieldpos = new Vector3( Random.Range(225,675), 0 ,Random.Range(305,755));

		battlefield.position = battlefieldpos;
		tank_born.pos_all = new UnityScript.Lang.Array();
		foreach(Transform  m in born_pos_collect){
			// Only spawn points strictly inside a 220 by 220 square around the battlefield are
			// kept. The closest of these becomes the player spawn, but only if it is nearer than
			// the position tank_born already holds.
			if( m.position.x < battlefieldpos.x + 110 && m.position.x > battlefieldpos.x - 110 &&
			   m.position.z < battlefieldpos.z + 110 && m.position.z > battlefieldpos.z - 110   ){

				if(Vector3.Distance(tank_born.player_born_pos,battlefieldpos) > Vector3.Distance(m.position,battlefieldpos)){
					tank_born.player_born_pos = m.position;
				}

				tank_born.pos_all.Add(m.position);
			}
		}

		if(!ishelp){
			tank_born.born_player();
			if( player_data.cur_team_mate_id != player_data.cur_tank_id)
			tank_born.born_team_mate();
		}
		else{

			tank_born.born_help_player();

		}

		Camera.main.SendMessage("sound_con_ready",SendMessageOptions.DontRequireReceiver);//get start voice
		// The level index is stage * 12 + mission. Stage 1, mission 3 gives index 15, so 5 +
		// 15/12.1 = 6.24 and total_enemy is 6.
		if( player_data.cur_stage * 12 + player_data.cur_mission < 7 )
			total_enemy = (int)(2 + player_data.cur_mission/1.7f);
		else
			total_enemy = (int)(5 + (player_data.cur_stage * 12 + player_data.cur_mission) / 12.1f);

		// Forty percent of 6 is 2.4, so two enemies come in the first wave. Totals of 1 or 2 round
		// down to 0 and are raised to 1.
		first_wave = (int)(total_enemy * 0.4f);
		if(first_wave == 0)
		first_wave  = 1;

		if(player_data.mission_type == 4)//boss mode code,must modify when changing enemies
		total_enemy = 4;

		survior_wave = 1;
		finished_wave = 0;
		cur_wave_enemy_count = 2 ;
		cur_wave_killed_enemy = 0;
		killed_enemy = 0;
		battlefinished = false;
		if(player_data.mission_type < 4 && !ishelp)
		StartCoroutine(born_enemy());

	}

	public virtual IEnumerator  born_enemy() {
		if(player_data.mission_type <= 2){
		//wave control
		if(wave == 0){
			yield return new WaitForSeconds(3);
			ingame_ui.do_info_report("START FIRST WAVE !");
			Camera.main.SendMessage("sound_con_find_enemy",SendMessageOptions.DontRequireReceiver);
			for(int i=0;i < first_wave;i++){
				tank_born.born_enemy(get_enemy_type(),false,0.48f);
			yield return new WaitForSeconds(3);
			}
		}
		else if(wave == 1){
			yield return new WaitForSeconds(3);
			ingame_ui.do_info_report("START LAST WAVE !");
			Camera.main.SendMessage("sound_con_find_enemy",SendMessageOptions.DontRequireReceiver);
		for(int i=0;i < total_enemy - first_wave;i++){
			// For types 1 and 2 the final spawn of the last wave is a boss of type 11 + stage. The
			// else below belongs to this mission-type test.
			if(player_data.mission_type == 1 ||player_data.mission_type == 2)
			if(i == total_enemy  - first_wave - 1){
				ingame_ui.do_info_report("BOSS APPEARED !");
				tank_born.born_enemy(11 + player_data.cur_stage,true,0.45f + 0.2f * player_data.mission_type);
			}else{
				tank_born.born_enemy(get_enemy_type(),false,0.48f);
				}
			else
				tank_born.born_enemy(get_enemy_type(),false,0.48f);
				yield return new WaitForSeconds(3);
			}
			
		}
			
		}else if(player_data.mission_type == 3){//survior

			// finished_wave stops a second coroutine from spawning a wave that has already
			// started.
			if(finished_wave != survior_wave){
				finished_wave = survior_wave;
			yield return new WaitForSeconds(3);
				ingame_ui.do_info_report("START WAVE-" + survior_wave + " !");
			Camera.main.SendMessage("sound_con_find_enemy",SendMessageOptions.DontRequireReceiver);
			for(int i=0;i < cur_wave_enemy_count;i++){
				tank_born.born_enemy(get_survior_enemy_type(),false,0.4f);
			yield return new WaitForSeconds(3);
			}

			}

		}

	}

	public virtual int get_survior_enemy_type(){
		int type = (int) (17.1f* survior_wave/11.1f);
		// Random.Range excludes the upper bound, so the type is one of the three values below the
		// base. At wave 5, 17.1*5/11.1 = 7.7, so the base is 7 and the type is 4–6. Wave 1 gives
		// −2–0, which is clamped to 0.
		type = Random.Range(type - 3,type);
		type = Mathf.Clamp(type,0,16);
		return type;
	}

	public virtual int get_enemy_type(){
		// This uses the same spread scaled by level index. Index 15 gives 5.33, so the base is 5
		// and the type is 2–4.
		int type = (int) (17.1f* (player_data.cur_stage * 12 + player_data.cur_mission)/48.1f);
		type = Random.Range(type - 3,type);
		type = Mathf.Clamp(type,0,16);
		return type;
	}
	
	public virtual IEnumerator  enemy_dead(int pow) {
		ingame_ui.do_info_report("KILLED ONE ENEMY !");

		killed_enemy ++;
		cur_wave_killed_enemy ++;
		if(player_data.hd != null)
		player_data.hd.all_killed_tank++;
		
		print("enemy done!");
		yield return new WaitForSeconds(1.5f);
		Camera.main.SendMessage("sound_con_killed_enemy",SendMessageOptions.DontRequireReceiver);//get killed voice
	}

	public virtual void check_enemy(){

		if(player_data.mission_type <= 2 && !ishelp){
			// Reaching total_enemy kills in wave 1 ends the battle as a win.
			if(wave == 0 && killed_enemy >= first_wave){
				wave = 1;
				StartCoroutine(born_enemy());
			}else if(wave == 1 && killed_enemy >= total_enemy)
			game_finished(true);
		}else if(player_data.mission_type == 3 && !ishelp){
			if(cur_wave_killed_enemy >= cur_wave_enemy_count){
				survior_wave ++;
				cur_wave_killed_enemy = 0;
				// At wave 2 the next size is 2 + 1.67, which truncates to 3 enemies. From wave 10
				// on, the clamp holds it at 10.
				cur_wave_enemy_count = (int)(2 + Mathf.Clamp(survior_wave/1.2f,1f,8f));
				StartCoroutine(born_enemy());
				print("start wave:" + survior_wave);
			}

		}else if(player_data.mission_type == 4 && !ishelp){
			if(killed_enemy >= total_enemy)
			game_finished(true);

		}
		
	}

	public virtual void team_mate_dead(){
		ingame_ui.do_info_report("TEAM MATE DEAD !");
	}

	public virtual void player_dead(){
		ingame_ui.do_info_report("YOU DEAD !");
		// In help mode, death reloads the help scene through the loading scene instead of ending
		// the battle.
		if(ishelp){
		loading.levelname = "help";
		Application.LoadLevel("loading");
		}else
		game_finished(false);
	}

	public virtual void player_turret_broken(){
		ingame_ui.do_info_report("TURRET BROKEN !");
	}

	public virtual void game_finished(bool iswin){
		// battlefinished turns every later call into a no-op, so rewards are paid only once.
		if(!battlefinished){
			battlefinished = true;
			int hit_coin = 0 ;
			int hit_medal = 0;
			int hit_exp = 0;
			
			if(iswin){
				if(player_data.mission_type <= 2){
					player_data.hd.all_mission_win = player_data.hd.all_mission_win + 1;
					// Only clearing the furthest unlocked level unlocks the next one and pays 200
					// + 50 × the new level plus the type bonus. Stage 0, mission 3 at type 0 gives
					// 400 coins. Replays pay 50 + 100 × stage.
					if(player_data.cur_stage * 12 + player_data.cur_mission == player_data.hd.mission){
						player_data.hd.mission = player_data.cur_stage * 12 + player_data.cur_mission + 1;
						hit_coin = 200 + player_data.hd.mission * 50;
						
						if(player_data.mission_type == 1){
							hit_coin += 1000 + player_data.cur_stage * 500;
							hit_medal += 20+ player_data.cur_stage * 30;
							hit_exp += 30 + player_data.cur_stage * 25;
						}else if(player_data.mission_type == 2){
							hit_coin +=1500 + player_data.cur_stage * 700;
							hit_medal += 35 + player_data.cur_stage * 70;
							hit_exp += 45 + player_data.cur_stage * 35;
						}
					}else{
						hit_coin = 50 + player_data.cur_stage * 100;

					}
						// Every type 0–2 win also adds 2 + 2 medals per kill and 5 + level index
						// experience.
						hit_medal += 2 + killed_enemy * 2;
						hit_exp += 5 + player_data.cur_stage * 12 + player_data.cur_mission;

				}
				
				if(player_data.mission_type == 4){//boss mode code,must modify when changing enemies
					// Boss rewards grow 1.2× per boss level, so level 2 pays 1728 coins and 43
					// medals.
					hit_coin += (int)(1200 * Mathf.Pow(1.2f,player_data.hd.boss_mode_cur_lv));
					hit_medal += (int)(30 * Mathf.Pow(1.2f,player_data.hd.boss_mode_cur_lv));
					hit_exp += 20;
					player_data.hd.boss_mode_cur_lv_win = player_data.hd.boss_mode_cur_lv_win + 1;
					player_data.hd.all_boss_mode_win = player_data.hd.all_boss_mode_win + 1;
				}
				
			}else{
				// A survival loss still counts as a win for the result screen. The best wave
				// records completed waves (survior_wave − 1), and the current tank's survival time
				// is stamped.
				if(player_data.mission_type == 3){
					iswin = true;
					hit_exp = survior_wave * 4;
					hit_coin = killed_enemy * 57 + (survior_wave - 1) * 200;
					hit_medal = killed_enemy * 2;
					if(player_data.hd.best_survior_mode_wave < (survior_wave - 1))
						player_data.hd.best_survior_mode_wave = (survior_wave - 1);

					player_data.hd.all_played_survior_mode = player_data.hd.all_played_survior_mode + 1;
					player_data.hd.survivor_mode_time[player_data.cur_tank_id] = System.DateTime.Now.ToString();
				}else if(player_data.mission_type == 4){
					hit_coin += 350;
					hit_medal += 2;
					hit_exp += 5;
				}
				else{
					// Any other loss pays 10 coins and 1 medal per kill.
					hit_coin += 10*killed_enemy;
					hit_medal += killed_enemy ;
					hit_exp += 3;
				}		
			}

			player_data.hd.coin = player_data.hd.coin + hit_coin;
			player_data.hd.medal =player_data.hd.medal + hit_medal;
			player_data.hd.exp =player_data.hd.exp + hit_exp;
			player_data.hd.all_earned_exp =player_data.hd.all_earned_exp + hit_exp;
			player_data.hd.all_earned_coin =player_data.hd.all_earned_coin + hit_coin;
			player_data.hd.all_earned_medal = player_data.hd.all_earned_medal + hit_medal;

			if(player_data.mission_type == 4){//boss mode code,must modify when changing enemies

				player_data.hd.boss_mode_daily_played = player_data.hd.boss_mode_daily_played + 1;
				player_data.hd.all_boss_mode_played = player_data.hd.all_boss_mode_played + 1;
				// After two boss plays the daily count resets and boss_mode_time is stamped. Five
				// wins at one level raise the level, up to 5.
				if(player_data.hd.boss_mode_daily_played >=2){
					player_data.hd.boss_mode_time = System.DateTime.Now.ToString();
					player_data.hd.boss_mode_daily_played = 0;
				}

				if(player_data.hd.boss_mode_cur_lv_win >= 5){
					player_data.hd.boss_mode_cur_lv = player_data.hd.boss_mode_cur_lv + 1;
					player_data.hd.boss_mode_cur_lv = Mathf.Clamp(player_data.hd.boss_mode_cur_lv,0,5);
					player_data.hd.boss_mode_cur_lv_win = 0;
				}

			}

			StartCoroutine(ingame_ui.game_finished(hit_coin,hit_medal,hit_exp,iswin));
		}

	}

	public virtual void Main () {
		InvokeRepeating("check_enemy",1,1);
	}
}
