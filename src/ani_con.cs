/*
 * Animates a tank's tracks and engine sound and handles its death and tree contacts. While
 * can_control is set, Update scrolls the track textures by speed and steering and drives an
 * AudioSource from them; otherwise the engine is muted. tank_dead plays explosion and smoke
 * through the scene's effect_manager, then deactivates the tank after 5 s.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class ani_con : MonoBehaviour {
	public bool can_control;
	public float lvdai_speed = 0.07f;
	public bool is_hor;
	public Renderer track;
	public Renderer track_l;
	public float rt_speed;
	public float rt_steer;
	public float lvdai_offset;
	public effect_manager effect_manager;
	
	public virtual void Start () {
		effect_manager = FindObjectOfType<effect_manager>();
	}
	
	public virtual void Update () {
		if (can_control && track) {
			// Steering counts three times as much as speed. For example, rt_speed 10 at 0.02 s per
			// frame adds 10*0.02*0.07 = 0.014, and the offset resets to 0 once it reaches 1.
			lvdai_offset += ((rt_speed + (rt_steer * 3)) * Time.deltaTime) * lvdai_speed;
			if (!(lvdai_offset < 1)) {
				lvdai_offset = 0;
			}
			// is_hor picks whether the track textures scroll along U or along V.
			if (!is_hor) {
				track.material.SetTextureOffset("_MainTex", new Vector2(lvdai_offset, 0));
				track.material.SetTextureOffset("_BumpMap", new Vector2(lvdai_offset, 0));
				if (track_l) {
					track_l.material.SetTextureOffset("_MainTex", new Vector2(lvdai_offset, 0));
					track_l.material.SetTextureOffset("_BumpMap", new Vector2(lvdai_offset, 0));
				}
			}
			else {
				track.material.SetTextureOffset("_MainTex", new Vector2(0, lvdai_offset));
				track.material.SetTextureOffset("_BumpMap", new Vector2(0, lvdai_offset));
				if (track_l) {
					track_l.material.SetTextureOffset("_MainTex", new Vector2(0, lvdai_offset));
					track_l.material.SetTextureOffset("_BumpMap", new Vector2(0, lvdai_offset));
				}
			}
			// Idle gives a pitch of 3/7 ≈ 0.43, and pitch reaches the 1.1 cap once |speed|+|steer|
			// reaches 4.7.
			GetComponent<AudioSource>().pitch = Mathf.Clamp(((Mathf.Abs(rt_speed) + Mathf.Abs(rt_steer)) + 3) / 7, 0.4f, 1.1f);
			GetComponent<AudioSource>().volume = config_ui.config.sound;
		}
		else {
			GetComponent<AudioSource>().pitch = 1f;
			GetComponent<AudioSource>().volume = 0f;
		}
	}
	
	public virtual IEnumerator tank_dead () {
		can_control = false;
		effect_manager.do_tank_bomb_effect(transform.position + (Vector3.up * 3));
		effect_manager.do_dead_smoke(transform.position + (Vector3.up * 3));
		yield return new WaitForSeconds(5f);
		gameObject.SetActive(false);
	}
	
	public virtual void OnTriggerEnter (Collider other) {
		if (other.transform.tag == "tree" && effect_manager) {
			effect_manager.tree_go_down(other.gameObject, transform);
		}
	}
	
	public virtual void Main () {
		
	}
}
