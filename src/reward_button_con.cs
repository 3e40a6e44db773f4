/*
 * Fills one reward row from a reward_c: amount, text and currency icon, the visible state marker,
 * and a GameObject name that encodes state and id for ordering. The entry id is copied into the
 * collect button's ui_message, so a click sends that index back to the collect handler.
 */
using UnityEngine;
using System;

[Serializable]
public class reward_button_con : MonoBehaviour {
	public GameObject collect_button;
	public GameObject collected_mark;
	public GameObject not_ready_mark;
	public UILabel reward_uilabel;
	public UILabel text_uilabel;
	public UISprite reward_sprite;

	public int quest_id;
	// Use this for initialization
	public virtual void Start () {
		
	}
	
	public virtual void reward_setup (reward_c reward_state_in) {
		reward_uilabel.text = reward_state_in.amount.ToString() ;
		text_uilabel.text = reward_state_in.text;
		if (reward_state_in.type == 0){
			reward_sprite.spriteName = "coin";

		} else if (reward_state_in.type == 1){
			reward_sprite.spriteName = "medal"; 

		} else if (reward_state_in.type == 2){
			reward_sprite.spriteName = "gold"; 

		}
		quest_id = reward_state_in.id;

		// Zero-padding keeps ids two characters wide, so 7 becomes 07 and compares before 10 by
		// name.
		if (quest_id < 10){
			base.gameObject.name = "0" + quest_id;
		} else {
			base.gameObject.name = quest_id.ToString();
		}

		if (reward_state_in.state == 0){
			collect_button.SetActive(false);
			collected_mark.SetActive(false);
			not_ready_mark.SetActive(true);

		} else if (reward_state_in.state == 1){
			collect_button.SetActive(true);
			collected_mark.SetActive(false);
			not_ready_mark.SetActive(false);

			// The prefixes change name order: plain digit names come first, then names starting
			// with _, then names starting with z.
			base.gameObject.name = "_" + base.gameObject.name;

		} else if (reward_state_in.state == 2){
			collect_button.SetActive(false);
			collected_mark.SetActive(true);
			not_ready_mark.SetActive(false);

			base.gameObject.name = "z" + base.gameObject.name;

		}

		// setup button
		ui_message msg_com = collect_button.GetComponent<ui_message>();
		msg_com.values = quest_id;

	}

	public virtual void Main () {
		
	}
}
