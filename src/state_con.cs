/*
 * Tracks a tank's hit points per armor section and for the core, applies incoming damage, and
 * triggers turret-broken and death handling. Hit points are filled from data_con when its
 * data_ready message arrives. get_damage routes each hit by pos_type, and do_dead notifies
 * tank_con, ani_con and game_manager depending on tag and is_player. A visibility flag set by
 * been_found lapses 20 s later. check_state, scheduled by Main, handles falling out of the world
 * and flip recovery.
 */
using UnityEngine;

[System.Serializable]
public class tank_damage_c{
	public float damage ;
	public int pos_type ;
}



// pos_type : 0 front, 1 right , 2 left ,3 ass ,4 turret ,5 core
[System.Serializable]
public class state_con : MonoBehaviour {
	public float core_hp = 1000;
	public float front_armor_hp ;
	public float side_armor_r_hp ;
	public float side_armor_l_hp ;
	public float ass_armor_hp ;
	public float turret_armor_hp ;
	public bool isdead;
	public bool isturretbroken;
	
	
	public tank_con tank_con;
	public ani_con ani_con;
	public ai_con ai_con;
	public data_con	data_con;
	
	public bool can_be_see;
	public float hide_time;
	public bool is_player;
	
	public game_manager game_manager;
	
	public void Start (){
		

		// Caches sibling components; ani_con, ai_con and game_manager are null-checked before use.
		tank_con = GetComponent<tank_con>();
		ani_con = GetComponent<ani_con>();
		ai_con = GetComponent<ai_con>();
		data_con = GetComponent<data_con>();
		
		game_manager = FindObjectOfType<game_manager>();
	}
	
	/// <summary>
	/// Refills all sections to their maximums and revives the tank.
	/// </summary>
	public void  data_ready (){
		
		core_hp = data_con.core_max_hp ;
		front_armor_hp  = data_con.front_armor_max_hp ;
		side_armor_r_hp = data_con.side_armor_r_max_hp ;
		side_armor_l_hp = data_con.side_armor_l_max_hp ;
		ass_armor_hp = data_con.ass_armor_max_hp ;
		turret_armor_hp = data_con.turret_armor_max_hp ;
		isdead = false;
	}
	
	public void Update (){
		if(!isdead && can_be_see){
			hide_time+=Time.deltaTime;
			// can_be_see expires 20 s after the last been_found.
			if(hide_time > 20) can_be_see = false;
		}
	}
	
	public float flip_count ;
	public void check_state (){
		// Below y -20, a huge core hit kills the tank through the normal damage path.
		if(transform.position.y < -20 ){
			tank_damage_c fall_damage = new tank_damage_c();
			fall_damage.damage = 9999999;
			fall_damage.pos_type = 5;
			get_damage(fall_damage);
		}
		// flipped over
		if(Vector3.Dot(transform.up , Vector3.up) < 0)
		{
			// Counts per call, once a second when scheduled by Main. It is not reset while
			// upright, so separate flips add up. On the third count the tank is lifted 3 units and
			// levelled.
			flip_count += 1;
			if(flip_count >= 3){
				transform.position = new Vector3(transform.position.x , transform.position.y+3 , transform.position.z);	
				transform.forward = new Vector3(transform.forward.x , 0 , transform.forward.z);
				flip_count = 0;
			}
		}
		
	}
	
	public bool had_damage;
	
	/// <summary>
	/// A section with positive hit points absorbs the whole hit, even past zero, and the core takes
	/// hits only after that. For example, front 50 hit for 300 leaves front at -250 and the core
	/// untouched. isdead blocks damage after death.
	/// </summary>
	public void get_damage (tank_damage_c damage_in ){
		if(!isdead){
			had_damage = true;

			if(damage_in.pos_type == 0) {
				if(front_armor_hp > 0)front_armor_hp-=damage_in.damage ;
				else core_hp -= damage_in.damage;
			}
			else if(damage_in.pos_type == 1){
				if(side_armor_r_hp > 0)side_armor_r_hp-=damage_in.damage ;		
				else core_hp -= damage_in.damage;
			}
			else if(damage_in.pos_type == 2) {
				if(side_armor_l_hp > 0)side_armor_l_hp-=damage_in.damage ;	
				else core_hp -= damage_in.damage;
			}
			else if(damage_in.pos_type == 3) {
				if(ass_armor_hp > 0)ass_armor_hp-=damage_in.damage ;	
				else core_hp -= damage_in.damage;
			}
			else if(damage_in.pos_type == 4) {
				if(turret_armor_hp > 0)turret_armor_hp-=damage_in.damage ;
				else core_hp -= damage_in.damage;
			}
			else if(damage_in.pos_type == 5) {
				if(core_hp > 0) core_hp-=damage_in.damage ;	
			}
	
			
			//if the turret has broken
			if(turret_armor_hp <= 0 && !isturretbroken){
				if(game_manager && is_player) game_manager.player_turret_broken();
				tank_con.turret_broken();
				isturretbroken = true;
			}
			if( core_hp<=0 ) do_dead();	
			if(ai_con) ai_con.ai_get_damage();
			
			if(tank_con.mark_con) Camera.main.SendMessage("sound_con_been_hit" , SendMessageOptions.DontRequireReceiver);
	
		}
		
	}

	public void do_dead (){
		isdead = true;
		
		if(tank_con) tank_con.tank_dead();
		if(ani_con) StartCoroutine( ani_con.tank_dead() );
		
		// An enemy reports its final_pow score. Retagging to dead afterwards stops later tag
		// checks from matching.
		if(game_manager && tag == "enemy") StartCoroutine(game_manager.enemy_dead( (int)data_con.final_pow));
		else if(game_manager && is_player) game_manager.player_dead();
		else if(game_manager && tag == "Player" && !is_player) game_manager.team_mate_dead();
		
		tag = "dead";
	}
	
	
	public void been_found (){
		can_be_see = true;
		hide_time = 0;
	}
	
	public void Main(){
		// Runs check_state first after 0.5 s and then every second.
		InvokeRepeating("check_state" , 0.5f , 1);
	}
}
