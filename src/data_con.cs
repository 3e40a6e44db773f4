/*
 * Holds a tank's combat stats, derives a cooldown, accuracy values and a power score from them,
 * and then sends a data_ready message to its own GameObject. Stats come either from inspector
 * values or from a data_c passed to receive_data. state_con copies its hit points from here when
 * data_ready arrives.
 */
using UnityEngine;
using System.Collections;
using System;


[System.Serializable]
public class data_c{
	public float armor_core ;
	public float armor_front ;
	public float armor_right ;
	public float armor_left ;
	public float armor_ass ;
	public float armor_turret ;
	public float c_main_gun_damage;
	public float c_main_gun_acc;
	public float c_main_gun_firerate;	
	public float c_max_speed;
	public float c_steer;
}

[System.Serializable]
public class data_con : MonoBehaviour {
	public float core_max_hp = 0 ;
	public float front_armor_max_hp = 0 ;
	public float side_armor_r_max_hp =0 ;
	public float side_armor_l_max_hp =0 ;
	public float ass_armor_max_hp =0 ;
	public float turret_armor_max_hp =0 ;
	public float max_speed = 7;
	public float rot_speed = 50;
	public float main_gun_damage = 300;
	public float main_gun_acc = 10;
	public float main_gun_firerate = 11;
	public int aim_speed = 400;

	public float view_dis;
	public float hide_value ;

	public float main_gun_cd;
	public float main_gun_acc_time = 1.3f;
	public float main_gun_acc_bias;
	public float pow_multi = 1;
	public float final_pow;
	/// <summary>
	/// After 0.1 s, scales every armor value and the gun damage by pow_multi; speeds and rates are
	/// left unscaled. If receive_data runs before this delay ends, its values get scaled too.
	/// </summary>
	public System.Collections.IEnumerator  Start (){
		yield return new WaitForSeconds(0.1f);
		
		
		core_max_hp *= pow_multi;
		front_armor_max_hp *= pow_multi;
		side_armor_r_max_hp *= pow_multi;
		side_armor_l_max_hp *= pow_multi;
		ass_armor_max_hp *= pow_multi;
		turret_armor_max_hp *=pow_multi;
		main_gun_damage *=pow_multi;		
		// Fire rate is per minute. A rate of 11 gives ≈ 5.45 s, and a rate of 0 gives an infinite
		// float.
		main_gun_cd = 60/main_gun_firerate; 
		// With acc 10, acc_time is 2.6 and bias ≈ 0.333. Higher accuracy moves them toward 2.1 and
		// 0.
		main_gun_acc_time = 3.1f - main_gun_acc/(main_gun_acc+10);
		main_gun_acc_bias = 1 - main_gun_acc/(main_gun_acc+5);
		
		// With the default gun and speed values and zero armor, this is 700 + 1500 + 1500 + 1000 +
		// 2200 = 6900.
		final_pow = core_max_hp + front_armor_max_hp + side_armor_r_max_hp + side_armor_l_max_hp + ass_armor_max_hp + turret_armor_max_hp  + max_speed*100.0f + rot_speed*30.0f + main_gun_damage*5.0f + main_gun_acc*100.0f + main_gun_firerate*200.0f;
		
		gameObject.SendMessage("data_ready" , SendMessageOptions.DontRequireReceiver);
	}
	
	
	/// <summary>
	/// Recomputes the cooldown and accuracy values but not pow_multi scaling or final_pow, then
	/// announces readiness at once.
	/// </summary>
	public void receive_data ( data_c data_in ){
		core_max_hp = data_in.armor_core ;
		front_armor_max_hp = data_in.armor_front ;
		side_armor_l_max_hp = data_in.armor_left ;
		side_armor_r_max_hp = data_in.armor_right ;
		ass_armor_max_hp = data_in.armor_ass ;
		turret_armor_max_hp = data_in.armor_turret ;	
		main_gun_damage = data_in.c_main_gun_damage ;
		main_gun_acc = data_in.c_main_gun_acc ;
		main_gun_firerate = data_in.c_main_gun_firerate;
		max_speed = data_in.c_max_speed;
		rot_speed = data_in.c_steer;	
		main_gun_cd = 60/main_gun_firerate;
		main_gun_acc_time = 3.1f - main_gun_acc/(main_gun_acc+10);
		main_gun_acc_bias = 1 - main_gun_acc/(main_gun_acc+5);
		
		gameObject.SendMessage("data_ready" , SendMessageOptions.DontRequireReceiver);
	}
}
