/*
 * Drives an AI tank by writing steering and aim into its tank_con. ai, which Main schedules every
 * 0.2 s after 1 s, picks the nearest enemy by tag and chooses an action code, and Update turns
 * that code into move_dir each frame. The codes are 0 stop, 1 and 3 drive forward toward way_pos,
 * 2 turn in place, and 4 reverse. check_stuck, restarted by ai, runs a timed escape manoeuvre, and
 * ai_get_damage reacts to hits. While in_get_out is set, ai leaves the escape's actions alone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class ai_con : MonoBehaviour {
	public float view_range = 280f;
	public float attack_range = 160f;
	public GameObject target;
	public string enemy_tag = "Player";
	public int action;
	public float target_dis;
	public GameObject[] all_target;
	public tank_con tank_con;
	public float dog_time;
	public float next_move_time;
	public Vector3 way_pos;
	public Vector3 last_check_pos;
	public int stuck_count;
	public bool in_get_out;
	
	public virtual void Start () {
		tank_con = GetComponent<tank_con>();
	}
	
	public virtual void ai () {
		// The enemy side is taken from this object's own tag, so the same script serves both
		// teams.
		if (transform.tag == "Player") {
			enemy_tag = "enemy";
		}
		else {
			enemy_tag = "Player";
		}
		if (tank_con.can_control && (enabled && gameObject.activeSelf)) {
			if (target) {
				// A target whose tag no longer matches the enemy tag is dropped, and the tank
				// stops for this tick.
				if (target.tag != enemy_tag) {
					target = null;
					action = 0;
					return;
				}
				target_dis = Vector3.Distance(transform.position, target.transform.position);
				if (target_dis > view_range) {
					target = null;
				}
				else if (target_dis < view_range && target_dis > attack_range) {
					if (!in_get_out) {
						action = 1;
						way_pos = target.transform.position;
						StartCoroutine("check_stuck");
					}
				}
				else if (target_dis <= attack_range) {
					attack_target();
					// dog_time and next_move_time both delay a new decision, and once both have
					// passed the next one is 2.5-4.6 s away. The roll holds still above 0.3 (70%),
					// runs a random flank from 0.1 to 0.3 (20%), and otherwise charges the target
					// (10%).
					if (Time.time - dog_time > 0 && Time.time - next_move_time > 0) {
						next_move_time = Time.time + UnityEngine.Random.Range(2.5f, 4.6f);
						find_enemy();
						float rand = UnityEngine.Random.value;
						if (rand > 0.3f) {
							action = 0;
						}
						else if (rand > 0.1f) {
							action = 3;
							count_random_run();
						}
						else {
							action = 1;
							way_pos = target.transform.position;
						}
					}
					StartCoroutine("check_stuck");
				}
			}
			else {
				find_enemy();
				if (target) {
					// Re-enters once with the newly found target so it acts this tick; the
					// recursion ends because target is now set.
					ai();
					return;
				}
				action = 0;
			}
		}
	}
	
	public virtual void find_enemy () {
		// Only a strictly closer, active candidate inside view_range replaces the target; if none
		// qualifies, target keeps its previous value.
		target_dis = 999999;
		all_target = GameObject.FindGameObjectsWithTag(enemy_tag);
		foreach (GameObject candidate in all_target) {
			float dis = Vector3.Distance(transform.position, candidate.transform.position);
			if (dis < target_dis && dis < view_range && candidate.activeSelf) {
				target = candidate;
				target_dis = dis;
			}
		}
	}
	
	public virtual IEnumerator check_stuck () {
		// Compares against the position saved on the previous call. Standing still while action is
		// 1, 3 or 4 counts as a stall, and the sixth stall in a row starts the escape.
		if (Vector3.Distance(transform.position, last_check_pos) < 0.1f && action != 0 && action != 2) {
			stuck_count++;
			if (stuck_count > 5 && !in_get_out) {
				stuck_count = 0;
				in_get_out = true;
				// Postpones new decisions for 4 s. The tank reverses for 1.5 s toward a point
				// 5.5-8.9 units to one side, drives forward for 2 s, then clears in_get_out.
				dog_time = Time.time + 4f;
				next_move_time = Time.time + 4f;
				if (UnityEngine.Random.value > 0.5f) {
					way_pos = transform.position + (transform.right * UnityEngine.Random.Range(5.5f, 8.9f));
				}
				else {
					way_pos = transform.position - (transform.right * UnityEngine.Random.Range(5.5f, 8.9f));
				}
				action = 4;
				yield return new WaitForSeconds(1.5f);
				action = 3;
				yield return new WaitForSeconds(2f);
				in_get_out = false;
			}
		}
		else {
			stuck_count = 0;
		}
		last_check_pos = transform.position;
	}
	
	public virtual void Update () {
		if (tank_con.can_control && target) {
			// Gives the direction to way_pos in the tank's local frame; its x component is the
			// steering input, and a positive value means way_pos lies to the right.
			Vector3 aim_dir = (way_pos - transform.position).normalized;
			aim_dir = transform.InverseTransformDirection(aim_dir);
			aim_dir = aim_dir.normalized;
			aim_dir.y = 0f;
			if (action == 0) {
				tank_con.move_dir = Vector3.zero;
			}
			else if (action == 1) {
				tank_con.move_dir = new Vector3(aim_dir.x, 0f, 0.6f);
			}
			else if (action == 2) {
				// Zero forward drive combined with steering toward way_pos turns the tank on the
				// spot.
				tank_con.move_dir.z = 0f;
				tank_con.move_dir.x = aim_dir.x;
			}
			else if (action == 3) {
				tank_con.move_dir = new Vector3(aim_dir.x, 0f, 0.6f);
			}
			if (action == 4) {
				tank_con.move_dir = new Vector3(aim_dir.x, 0f, -0.4f);
			}
			if (target) {
				// Aims 1.5 units above the target's origin.
				tank_con.aim_pos = target.transform.position + Vector3.up * 1.5f;
			}
		}
	}
	
	public virtual void attack_target () {
		if (tank_con.can_control && check_can_attack()) {
			tank_con.tank_fire(true);
		}
	}
	
	public virtual bool check_can_attack () {
		bool can_attack = false;
		if (target) {
			if (tank_con.aimed_obj) {
				// Fires only when the object tank_con reports as aimed at has the target as its
				// root; otherwise the tank is sent to close in.
				if (tank_con.aimed_obj.transform.root == target.transform) {
					can_attack = true;
				}
				else if (!in_get_out) {
					action = 1;
				}
			}
			else if (!in_get_out) {
				action = 1;
			}
		}
		return can_attack;
	}
	
	public virtual void ai_get_damage () {
		// A hit blocks new decisions in ai's attack branch for 2 to 3 s.
		dog_time = Time.time + UnityEngine.Random.value + 2f;
		float go_info = UnityEngine.Random.value;
		// The tank flees sideways on a 30% roll or when within 30 units. Otherwise it turns to
		// face the target if misaligned, and stops if not.
		if (go_info > 0.7f || target_dis <= 30f) {
			if (!in_get_out) {
				action = 3;
				count_random_run();
			}
		}
		else if (!in_get_out) {
			if (should_re_pose()) {
				action = 2;
				way_pos = target.transform.position;
				return;
			}
			action = 0;
		}
	}
	
	public virtual void count_random_run () {
		float side;
		if (UnityEngine.Random.value > 0.5f) {
			side = 1f;
		}
		else {
			side = -1f;
		}
		if (target && target_dis > 50f) {
			// With a target beyond 50, the point is at the midpoint between the tanks, pushed sideways
			// by 20-70% of the distance, e.g. 100 away gives 20 to 70.
			way_pos = ((transform.position + target.transform.position) / 2f) + (transform.right * side * UnityEngine.Random.Range(target_dis * 0.2f, target_dis * 0.7f));
		}
		else {
			// With no target, or one within 50 units, the point is 25.2-60.2 units straight to one
			// side.
			way_pos = transform.position + (transform.right * side * UnityEngine.Random.Range(25.2f, 60.2f));
		}
	}
	
	public virtual bool should_re_pose () {
		bool re_pose = false;
		if (target) {
			// A dot below 0.9 means the target is more than about 26 degrees off the tank's
			// forward direction.
			float dot = Vector3.Dot(transform.forward, (target.transform.position - transform.position).normalized);
			if (dot < 0.9f) {
				re_pose = true;
			}
			else {
				re_pose = false;
			}
		}
		return re_pose;
	}
	
	public virtual void Main () {
		InvokeRepeating("ai", 1f, 0.2f);
	}
}
