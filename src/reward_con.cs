/*
 * Builds and updates the quest and charge reward lists. Start clones one template button per entry
 * in player_data.quest_reward_info and charge_reward_info, numbering each entry by its array
 * index. The refresh methods compare progress counters in player_data.hd with each entry's
 * quest_amount, update the per-index state arrays in hd, redraw every button, and show the
 * availability markers when any reward is ready. The collect handlers receive that index from a
 * button's ui_message, mark the reward collected, add its amount to the matching currency, save
 * and refresh.
 */
using UnityEngine;
using System;

[Serializable]
public class reward_con : MonoBehaviour {
	public player_data player_data;
	public GameObject reward_button_org;
	public GameObject charge_reward_button_org;

	public GameObject grid_org;
	public GameObject charge_grid_org;
	public reward_button_con[] reward_button_con_all;
	public reward_button_con[] charge_reward_button_con;

	public GameObject quest_available_mark;
	public GameObject charge_availabel_mark_01;
	public GameObject charge_availabel_mark_02;
	// Use this for initialization
	public virtual void Start () {

		// Button arrays are sized from the definitions, and the refresh methods use the same
		// indices into hd.quest_reward_state and hd.charge_reward_state, so those saved arrays
		// need at least as many entries.
		reward_button_con_all = new reward_button_con[this.player_data.quest_reward_info.Length];
		GameObject org2 = null;

		for (int i=0; i < this.player_data.quest_reward_info.Length; i++) {
			// Each clone takes the template's parent and scale so it lands in the same grid as the
			// template.
			org2 = (GameObject)Instantiate(reward_button_org, reward_button_org.transform.position, reward_button_org.transform.rotation );
			org2.transform.parent = reward_button_org.transform.parent;
			org2.transform.localScale = reward_button_org.transform.localScale;
			org2.SetActive(true);

			// The id is the array index; reward_setup passes it to the button so a click reports
			// which entry to collect.
			this.player_data.quest_reward_info[i].id = i; 

			reward_button_con con = org2.GetComponent<reward_button_con>();
			con.reward_setup( this.player_data.quest_reward_info[i] );

			reward_button_con_all[i] = con;
		}







		grid_org.SetActive(true);

		// charge reward

		charge_reward_button_con = new reward_button_con[this.player_data.charge_reward_info.Length];
		for (int i=0; i < this.player_data.charge_reward_info.Length; i++) {
			org2 = (GameObject)Instantiate(charge_reward_button_org, charge_reward_button_org.transform.position, charge_reward_button_org.transform.rotation );
			org2.transform.parent = charge_reward_button_org.transform.parent;
			org2.transform.localScale = charge_reward_button_org.transform.localScale;
			org2.SetActive(true);

			this.player_data.charge_reward_info[i].id = i; 

			reward_button_con con = org2.GetComponent<reward_button_con>();
			con.reward_setup( this.player_data.charge_reward_info[i] );

			charge_reward_button_con[i] = con;
		}

		charge_grid_org.SetActive(true);




	}

	public virtual void ui_refresh_reward () {
		refresh_quest_reward_state();
		refresh_charge_reward_state();

		
	}

	public virtual void refresh_charge_reward_state () {
		// An entry becomes ready (1) once total_charged reaches its quest_amount, and a collected
		// entry (2) stays 2; below the threshold the state is set to 0 whatever it was. Example:
		// quest_amount 500 and total_charged 600 turn state 0 into 1.
		bool available_to_collect = false;

		for (int i=0; i < this.player_data.charge_reward_info.Length; i++) {
			if (player_data.hd.total_charged >= this.player_data.charge_reward_info[i].quest_amount) {
				if (player_data.hd.charge_reward_state[i] == 0) player_data.hd.charge_reward_state[i] = 1;
				
			} else {
				player_data.hd.charge_reward_state[i] = 0;

			}
			if (player_data.hd.charge_reward_state[i] == 1) available_to_collect = true;
		}

		// Buttons are redrawn from the states just computed before the markers are switched.
		refresh_charge_reward_button();
		
		if (available_to_collect){
			charge_availabel_mark_01.SetActive(true);
			charge_availabel_mark_02.SetActive(true);
		} else {
			charge_availabel_mark_01.SetActive(false);
			charge_availabel_mark_02.SetActive(false);
		}

		
	}



	public virtual void refresh_quest_reward_state () {
		// Each quest_type selects the hd counter to compare: 0 all_killed_tank, 1
		// all_played_survior_mode, 2 best_survior_mode_wave, 3 mission, 4 lv, 5 all_boss_mode_win;
		// the state rules match the charge version, and any other type keeps its saved state.
		bool available_to_collect = false;

		for (int i=0; i < this.player_data.quest_reward_info.Length; i++) {

			if (this.player_data.quest_reward_info[i].quest_type == 0 ) { // all kill 
				if (player_data.hd.all_killed_tank >= this.player_data.quest_reward_info[i].quest_amount) {
					if (player_data.hd.quest_reward_state[i] == 0) player_data.hd.quest_reward_state[i] = 1;
					
				} else {
					player_data.hd.quest_reward_state[i] = 0;

				}

			} else if (this.player_data.quest_reward_info[i].quest_type == 1 ) { // all played
				if (player_data.hd.all_played_survior_mode >= this.player_data.quest_reward_info[i].quest_amount) {
					if (player_data.hd.quest_reward_state[i] == 0) player_data.hd.quest_reward_state[i] = 1;
					
				} else {
					player_data.hd.quest_reward_state[i] = 0;

				}


			} else if (this.player_data.quest_reward_info[i].quest_type == 2 ) { // survival best
				if (player_data.hd.best_survior_mode_wave >= this.player_data.quest_reward_info[i].quest_amount) {
					if (player_data.hd.quest_reward_state[i] == 0) player_data.hd.quest_reward_state[i] = 1;
					
				} else {
					player_data.hd.quest_reward_state[i] = 0;

				}


			} else if (this.player_data.quest_reward_info[i].quest_type == 3 ) { // best mission
				if (player_data.hd.mission >= this.player_data.quest_reward_info[i].quest_amount) {
					if (player_data.hd.quest_reward_state[i] == 0) player_data.hd.quest_reward_state[i] = 1;
					
				} else {
					player_data.hd.quest_reward_state[i] = 0;

				}


			} else if (this.player_data.quest_reward_info[i].quest_type == 4 ) { // rank
				if (player_data.hd.lv >= this.player_data.quest_reward_info[i].quest_amount) {
					if (player_data.hd.quest_reward_state[i] == 0) player_data.hd.quest_reward_state[i] = 1;
					
				} else {
					player_data.hd.quest_reward_state[i] = 0;

				}

				
			} else if (this.player_data.quest_reward_info[i].quest_type == 5 ) { // boss
				if (player_data.hd.all_boss_mode_win >= this.player_data.quest_reward_info[i].quest_amount) {
					if (player_data.hd.quest_reward_state[i] == 0) player_data.hd.quest_reward_state[i] = 1;
					
				} else {
					player_data.hd.quest_reward_state[i] = 0;

				}
			}
			// Any entry in state 1 lights the marker, including one whose type was not recomputed
			// above.
			if (player_data.hd.quest_reward_state[i] == 1) available_to_collect = true;
		}

		refresh_quest_reward_button();

		if (available_to_collect){
			quest_available_mark.SetActive(true);
		} else {
			quest_available_mark.SetActive(false);
		}

		
	}

	public virtual void refresh_quest_reward_button () {
		
		for (int i=0; i < this.player_data.quest_reward_info.Length; i++) {
			// Copying the saved state into the shared definition keeps reward_c in step with hd
			// before reward_setup redraws the row.
			this.player_data.quest_reward_info[i].id = i; 
			this.player_data.quest_reward_info[i].state = player_data.hd.quest_reward_state[i];
			reward_button_con_all[i].reward_setup(this.player_data.quest_reward_info[i]);
		}

		// The grid component is enabled after the row names change, and refresh_ui goes to the
		// components on this GameObject without error if none handles it.
		grid_org.GetComponent<UIGrid>().enabled = true;

		gameObject.SendMessage("refresh_ui", SendMessageOptions.DontRequireReceiver);


		
	}


	/// <summary>
	/// Expects the button to be clickable only in state 1. For example type 1 with amount 5 adds 5
	/// to hd.medal; after saving, the refresh keeps the state at 2 while the counter still meets
	/// quest_amount.
	/// </summary>
	public virtual void ui_collect_reward (int id) {
		player_data.hd.quest_reward_state[id] = 2;
		if (this.player_data.quest_reward_info[id].type == 0) player_data.hd.coin += this.player_data.quest_reward_info[id].amount;
		if (this.player_data.quest_reward_info[id].type == 1) player_data.hd.medal += this.player_data.quest_reward_info[id].amount;
		if (this.player_data.quest_reward_info[id].type == 2) player_data.hd.gold += this.player_data.quest_reward_info[id].amount;

		player_data.save_data();
		refresh_quest_reward_state();

	}

	/// <summary>
	/// Charge counterpart of ui_collect_reward; an entry whose type is outside 0 to 2 is still
	/// marked collected but pays nothing.
	/// </summary>
	public virtual void ui_collect_charge_reward (int id) {
		player_data.hd.charge_reward_state[id] = 2;
		if (this.player_data.charge_reward_info[id].type == 0) player_data.hd.coin += this.player_data.charge_reward_info[id].amount;
		if (this.player_data.charge_reward_info[id].type == 1) player_data.hd.medal += this.player_data.charge_reward_info[id].amount;
		if (this.player_data.charge_reward_info[id].type == 2) player_data.hd.gold += this.player_data.charge_reward_info[id].amount;

		player_data.save_data();
		refresh_charge_reward_state();
		
	}

	public virtual void refresh_charge_reward_button () {
		for (int i=0; i < this.player_data.charge_reward_info.Length; i++) {
			this.player_data.charge_reward_info[i].id = i; 
			this.player_data.charge_reward_info[i].state = player_data.hd.charge_reward_state[i];
			charge_reward_button_con[i].reward_setup(this.player_data.charge_reward_info[i]);
		}

		charge_grid_org.GetComponent<UIGrid>().enabled = true;

		gameObject.SendMessage("refresh_ui", SendMessageOptions.DontRequireReceiver);


		
	}

	
	public virtual void Main () {
		
	}
}
