/*
 * Floats a boss body around its start point and carries detached turrets along with it. Start
 * records each turret's local offset, unparents it, and scales its hp and gun damage by level.
 * Update bobs the body, eases it toward random_pos and re-places every turret, and change_pos
 * picks a new random_pos.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class boss_con : MonoBehaviour {
	public GameObject[] turret;
	public Vector3 org_pos;
	public Vector3[] t_pos;
	public Vector3 random_pos;
	public float next_change;
	
	public virtual void Start () {
		t_pos = new Vector3[turret.Length];
		org_pos = transform.position;
		random_pos = transform.position;
		for (int i = 0; i < turret.Length; i++) {
			t_pos[i] = turret[i].transform.localPosition;
			turret[i].transform.parent = null;
			data_con turret_data = turret[i].GetComponent<data_con>();
			// Both values grow 45% per level. For example, level 2 gives 600*2.1025 = 1261.5 hp
			// and 147.2 damage.
			turret_data.core_max_hp = 600 * Mathf.Pow(1.45f, player_data.hd.boss_mode_cur_lv);
			turret_data.main_gun_damage = 70 * Mathf.Pow(1.45f, player_data.hd.boss_mode_cur_lv);
		}
	}
	
	public virtual void Update () {
		Vector3 pos = transform.position;
		pos.y += Mathf.Cos(Time.time) * Time.deltaTime;
		transform.position = pos;
		transform.position = Vector3.Lerp(transform.position, random_pos, Time.deltaTime * 0.1f);
		for (int j = 0; j < turret.Length; j++) {
			turret[j].transform.position = transform.TransformPoint(t_pos[j]);
		}
	}
	
	public virtual void change_pos () {
		if (Time.time <= next_change) {
			return;
		}
		// Picks a new point at most once every 3.1-7.3 s, within ±10.2 on x and ±40.2 on z of the
		// start position.
		next_change = Time.time + UnityEngine.Random.Range(3.1f, 7.3f);
		random_pos = (org_pos + new Vector3(UnityEngine.Random.Range(-10.2f, 10.2f), 0f, UnityEngine.Random.Range(-40.2f, 40.2f)));
	}
	
	public virtual void Main () {
		InvokeRepeating("change_pos", 1f, 0.3f);
	}
}
