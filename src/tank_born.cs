/*
 * Spawns tank prefabs from tank_all for the menu preview, the player, a helper, enemies and
 * teammates. Each spawn activates a clone and adjusts it: preview and player-driven tanks get
 * their AI off, player-driven ones are handed to the camera and battlefield_bianjie, and the
 * player and teammate get stat bonuses from upgrade levels in player_data.hd. Enemies and
 * teammates take spawn points from pos_all through get_next_pos, which keeps spawns away from the
 * current tank_con. born_ui_tank and born_player destroy the tank held in tank_con before
 * replacing it.
 */
using UnityEngine;
using System;

[Serializable]
public class tank_born : MonoBehaviour {
	public GameObject[] tank_all;
	public tank_con tank_con;
	/// <summary>
	/// Spawn points, cast back to Vector3 wherever they are read; get_next_pos returns indices into
	/// this list.
	/// </summary>
	public UnityScript.Lang.Array pos_all;
	/// <summary>
	/// Index of the previous spawn point, which the next pick must differ from.
	/// </summary>
	public int last_pos_id = 0;
	public Vector3 player_born_pos;

	// Use this for initialization
	public virtual void Start () {
		
	}
	
	/// <summary>
	/// Preview tank: kinematic so physics leaves it in place, AI off, and the camera is sent
	/// sound_con_idle.
	/// </summary>
	public virtual void born_ui_tank (int id) {
		if (tank_con) Destroy(tank_con.gameObject);
		
		GameObject org = (GameObject)Instantiate(tank_all[id], this.transform.position, this.transform.rotation );
		org.SetActive(true);
		tank_con = org.GetComponent<tank_con>();
		
		// disable ai
		ai_con ai_org = org.GetComponent<ai_con>();
		ai_org.enabled = false;
		
		// disable physic
		org.GetComponent<Rigidbody>().isKinematic = true;


		Camera.main.SendMessage("sound_con_idle", SendMessageOptions.DontRequireReceiver);

	}

	public virtual void born_help_player () {
		
		// Spawns tank_all[10] at this object's position without removing the current tank_con,
		// then makes it the tank the camera follows.
		GameObject org = (GameObject)Instantiate(tank_all[10], this.transform.position, this.transform.rotation );
		org.SetActive(true);
		tank_con = org.GetComponent<tank_con>();

		// give base larger size
		tank_con.paoguan_length = 2;



		// disable ai
		ai_con ai_org = org.GetComponent<ai_con>();
		ai_org.enabled = false;

		// change camera
		cam_con cam_con_org = FindObjectOfType<cam_con>();
		cam_con_org.tank_con = tank_con;
		cam_con_org.setup_player();

		// change top down
		battlefield_bianjie bj_org = FindObjectOfType<battlefield_bianjie>();
		if (bj_org) bj_org.player = org.transform;

	}

	public virtual void born_player () {
		if (tank_con) Destroy(tank_con.gameObject);
		
		// Spawns the selected tank at player_born_pos instead of this transform's position.
		GameObject org = (GameObject)Instantiate(tank_all[player_data.cur_tank_id], player_born_pos, this.transform.rotation );
		org.SetActive(true);
		tank_con = org.GetComponent<tank_con>();

		// give larger size
		tank_con.paoguan_length = 2;
		
		// disable ai
		ai_con ai_org = org.GetComponent<ai_con>();
		ai_org.enabled = false;
		
		// change camera
		cam_con cam_con_org = FindObjectOfType<cam_con>();

		cam_con_org.tank_con = tank_con;
		cam_con_org.setup_player();

		// get total data from data_con
		data_con temp_data = org.GetComponent<data_con>();

		// Skipped with no save loaded. Each upgrade level adds 5% of the prefab value: core_max_hp
		// 1000 with armor level 3 becomes 1000 + 1000 * 0.05 * 3 = 1150. The armor level scales
		// all six armor pools; every other stat has its own level.
		if (player_data.hd != null) {
			temp_data.core_max_hp += temp_data.core_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id];
			temp_data.front_armor_max_hp += temp_data.front_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id];
			temp_data.side_armor_r_max_hp += temp_data.side_armor_r_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id];
			temp_data.side_armor_l_max_hp += temp_data.side_armor_l_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id];
			temp_data.ass_armor_max_hp += temp_data.ass_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id];
			temp_data.turret_armor_max_hp += temp_data.turret_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_tank_id];

			temp_data.main_gun_damage += temp_data.main_gun_damage * 0.05f * player_data.hd.upgrade_damage[player_data.cur_tank_id];
			temp_data.max_speed += temp_data.max_speed * 0.05f * player_data.hd.upgrade_speed[player_data.cur_tank_id];

			temp_data.rot_speed += temp_data.rot_speed * 0.05f * player_data.hd.upgrade_steer[player_data.cur_tank_id];
			temp_data.main_gun_acc += temp_data.main_gun_acc * 0.05f * player_data.hd.upgrade_acc[player_data.cur_tank_id];
			temp_data.main_gun_firerate += temp_data.main_gun_firerate * 0.05f * player_data.hd.upgrade_firerate[player_data.cur_tank_id];

		}

		// change top down
		battlefield_bianjie bj_org = FindObjectOfType<battlefield_bianjie>();
		if (bj_org) bj_org.player = org.transform;

	}
	
	public virtual void born_enemy (int id, bool is_boss, float pow_multi) {
		// Requested ids are remapped: 11 spawns the model at index 10, and any id above 16 spawns
		// index 16.
		if (id == 11) id = 10;
		if (id > 16 ) id = 16;
		// get_next_pos needs a position other than the last one that is far enough from the
		// player, or it never returns.
		GameObject org = (GameObject)Instantiate(tank_all[id], (Vector3)pos_all[get_next_pos()], this.transform.rotation );
		org.SetActive(true);
		org.tag = "enemy";
		// Bosses are the same prefab scaled up by 10%.
		if (is_boss) org.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		

		// get total data from data_con
		data_con temp_data = org.GetComponent<data_con>();
		// pow_multi is handed to data_con unchanged.
		temp_data.pow_multi = pow_multi;

	}	
	
	public virtual void born_team_mate () {
		
		// Uses the same upgrade rule as born_player, indexed by cur_team_mate_id, and tags the
		// clone Player rather than enemy.
		GameObject org = (GameObject)Instantiate(tank_all[player_data.cur_team_mate_id], (Vector3)pos_all[get_next_pos()], this.transform.rotation );
		org.SetActive(true);
		org.tag = "Player";
		// get total data from data_con
		data_con temp_data = org.GetComponent<data_con>();
		if (player_data.hd != null) {
			temp_data.core_max_hp += temp_data.core_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_team_mate_id];
			temp_data.front_armor_max_hp += temp_data.front_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_team_mate_id];
			temp_data.side_armor_r_max_hp += temp_data.side_armor_r_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_team_mate_id];
			temp_data.side_armor_l_max_hp += temp_data.side_armor_l_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_team_mate_id];
			temp_data.ass_armor_max_hp += temp_data.ass_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_team_mate_id];
			temp_data.turret_armor_max_hp += temp_data.turret_armor_max_hp * 0.05f * player_data.hd.upgrade_armor[player_data.cur_team_mate_id];

			temp_data.main_gun_damage += temp_data.main_gun_damage * 0.05f * player_data.hd.upgrade_damage[player_data.cur_team_mate_id];
			temp_data.max_speed += temp_data.max_speed * 0.05f * player_data.hd.upgrade_speed[player_data.cur_team_mate_id];

			temp_data.rot_speed += temp_data.rot_speed * 0.05f * player_data.hd.upgrade_steer[player_data.cur_team_mate_id];
			temp_data.main_gun_acc += temp_data.main_gun_acc * 0.05f * player_data.hd.upgrade_acc[player_data.cur_team_mate_id];
			temp_data.main_gun_firerate += temp_data.main_gun_firerate * 0.05f * player_data.hd.upgrade_firerate[player_data.cur_team_mate_id];

		}

	}

	/// <summary>
	/// Starting from last_pos_id makes the loop run at least once; it then draws random indices in
	/// 0 to length-1 until one differs from the last and lies at least 10 units from the current
	/// tank, or from the last spawn point if there is none. Example: with points 5 and 20 units
	/// away, only the 20-unit one is accepted.
	/// </summary>
	public virtual int get_next_pos () {
		int next_pos;
		Vector3 player_pos;

		next_pos = last_pos_id;
		player_pos = (Vector3)pos_all[next_pos];

		if (tank_con) player_pos = tank_con.transform.position;

		while (last_pos_id == next_pos || Vector3.Distance( (Vector3)pos_all[next_pos], player_pos) < 10 ) {
			next_pos = UnityEngine.Random.Range(0, pos_all.length);
		}

		last_pos_id = next_pos;
		return next_pos;

	}


	
	public virtual void Main () {
		
	}
}
