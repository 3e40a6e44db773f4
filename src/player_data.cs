/*
 * Holds the save record and static session values shared across scenes. Awake writes the static hd
 * to PlayerPrefs as JSON if it is already set, or loads it otherwise, and other components then
 * read and change hd directly. read_data builds a new record from the inspector-filled
 * player_data_hand when no save exists. net_data_back parses a server reply into a cache and sets
 * device-ownership flags, and read_net_data_cache or read_from_str then replace hd and persist it.
 * check_exp turns accumulated exp into levels using the lv_exp table.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class player_data : MonoBehaviour {
	
	/// <summary>
	/// Shared save record; the whole game reads and mutates this static instance, and save_data
	/// writes it back to PlayerPrefs as JSON.
	/// </summary>
	[HideInInspector] static public player_data_c hd ;
	/// <summary>
	/// Inspector-set defaults used as the template for a new save; read_data overwrites this
	/// reference with the deserialized copy.
	/// </summary>
	public player_data_c player_data_hand;
	
	[HideInInspector] static public int cur_tank_id;
	[HideInInspector] static public int list_tank_id;
	[HideInInspector] static public int cur_team_mate_id;
	
	[HideInInspector] static public int cur_stage;
	[HideInInspector] static public int cur_mission;

	[HideInInspector] static public int mission_type; // 0 - normal , 1 - survial

	[HideInInspector] static public string player_name;
	[HideInInspector] static public string account;
	[HideInInspector] static public string account_name;


	[HideInInspector] static public bool change_sky;
	[HideInInspector] static public string server_url;
	[HideInInspector] static public string game_code;


	[HideInInspector] static public bool not_first_lunch;
	
	// data ********************
	public int[] id_list;
	public int[] unlock_id_need;
	public int[] tank_price;
	public int[] tank_medal;
	public string[] tank_name;
	public int[] cannot_upgrade_tank;

	
	// player level exp
	public int[] lv_exp;
	
	// tank item value : max value
	public float max_core;
	public float max_front;
	public float max_right;
	public float max_left;
	public float max_back;
	public float max_turret;
	public float max_damage;
	public float max_speed;
	public float max_acc;
	public float max_firerate;
	public float max_steer;
	/// <summary>
	/// Reward definitions; reward_con writes each entry's id and state at runtime, and entry i
	/// lines up with index i of hd.quest_reward_state.
	/// </summary>
	public reward_c[] quest_reward_info; // quest 
	public reward_c[] charge_reward_info;

	/// <summary>
	/// Server copy parsed by net_data_back; it only replaces hd when read_net_data_cache is called.
	/// </summary>
	[HideInInspector]
	public player_data_c player_data_cache;

	[HideInInspector]
	public string player_name_cache;


	

	/// <summary>
	/// Because hd is static it survives scene reloads, so a record already in memory is saved
	/// instead of being replaced by the older stored one.
	/// </summary>
	public virtual void Awake(){
		player_name = PlayerPrefs.GetString("player_name");
		if (hd != null){
			save_data();

		} else {
			read_data();
		}

		server_url = "http://first-server.example/w2tank_server/";
		server_url = "http://second-server.example/w2tank_server/";
		game_code = "WorldOfSteel:TankForce";

	}

	public virtual void check_exp() {
		// Carries overflow exp into levels: with lv_exp {100, 200, 300}, lv 0 and exp 350, it
		// becomes lv 1 exp 250, then lv 2 exp 50, and stops because lv never reaches the last
		// index, which therefore caps the level.
		while (hd.lv <lv_exp.Length-1 && hd.exp >= lv_exp[hd.lv]) {
			hd.exp -= lv_exp[hd.lv];
			hd.lv += 1;
		}	
	}	
	

	// Use this for initialization
	public virtual void Start () {
		print( JsonConvert.SerializeObject(hd) );


		check_exp();

	}
	
	public virtual void save_data () {
		
		PlayerPrefs.SetString("data",JsonConvert.SerializeObject(hd) );
		PlayerPrefs.SetString("player_name",player_name);


	}

	public virtual void read_data () {
		
		string str = PlayerPrefs.GetString("data");

		// A stored string shorter than two characters counts as no save; the inspector defaults
		// get an install time and are serialized so the same deserialize step below builds hd.
		if (str.Length < 2){
			player_data_hand.install_game_date = System.DateTime.Now.ToString();
			str = JsonConvert.SerializeObject(player_data_hand);

		}

		// Deserializing yields a new object for hd; last_login_date is set on it each load but
		// only reaches PlayerPrefs when save_data next runs.
		player_data_hand = JsonConvert.DeserializeObject<player_data_c>(str);
		hd = player_data_hand;


		hd.last_login_date = System.DateTime.Now.ToString();



	}

	/// <summary>
	/// Nothing is applied here: the reply must hold data for the current account, then the stored
	/// device_id decides the outcome; a different id, or no id yet, sends ui_new_data_on_server and
	/// sets account_con.indecide, while a matching id sets account_con.issetdataowner.
	/// </summary>
	public virtual void net_data_back(string str){

		// parse
		net_data_c net_data_hand = JsonConvert.DeserializeObject<net_data_c>(str);
		player_data_cache = JsonConvert.DeserializeObject<player_data_c>(net_data_hand.data ?? "");
		player_name_cache = net_data_hand.name;

		// check if have data bisaved on web
		if (!String.IsNullOrEmpty(net_data_hand.data) && net_data_hand.account_id == account && player_data_cache != null)
		{

			// check have device id
			if (PlayerPrefs.GetInt("device_id")!=0){

				// check if same device id
				if (PlayerPrefs.GetInt("device_id") != net_data_hand.device_id){
					gameObject.SendMessage("ui_new_data_on_server", SendMessageOptions.DontRequireReceiver);
					account_con.indecide = true;

				}else {
					account_con.issetdataowner = true;

				}
				

			} else {
				// A device with no id takes the number after the server's total_device, e.g. total
				// 2 gives id 3; 0 is the unset marker tested above.
				PlayerPrefs.SetInt("device_id", (net_data_hand.total_device + 1) );
				gameObject.SendMessage("ui_new_data_on_server", SendMessageOptions.DontRequireReceiver);
				account_con.indecide = true;
			}
			

		}


	}


	
	/// <summary>
	/// Replaces the live record and name with what net_data_back cached, then saves; does nothing
	/// if no cache was parsed.
	/// </summary>
	public virtual void read_net_data_cache(){

		if (player_data_cache != null){
			player_name = player_name_cache;
			hd = player_data_cache;
			save_data();

		}

	}

	public virtual string get_str_data(){
		return JsonConvert.SerializeObject(hd);


	}

	public virtual void read_from_str(string data){

		// Strings of 100 characters or fewer are ignored, and a null deserialize result leaves hd
		// unchanged.
		if (data.Length > 100){
			player_data_hand = JsonConvert.DeserializeObject<player_data_c>(data);
			if (player_data_hand != null){
				hd = player_data_hand;
				save_data();
			}

		}

	}
	
	public virtual void Main () {
		
	}
}


[Serializable]
public class reward_c {
	public string text;
	public int type; // 0 coin , 1 medal , 2 gold
	public int amount;
	public int id;
	public int state; // 0 not ready , 1 ready to collect , 2 collected

	public int quest_type; // 0 - all kill , 1 - all played , 2 - best survival wave , 3 - mission , 4 - player level , 5 - all boss kill
	public int quest_amount;
}
