using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;

/// <summary>
/// Signs the player in through Social and keeps the save on the game server at
/// player_data.server_url: load, save and purchase records are form posts, and a load is answered
/// with the JSON of net_data_c.
/// </summary>
[Serializable]
public class account_con : MonoBehaviour {

	[HideInInspector] static public bool islogin;
	[HideInInspector] static public bool server_ready;
	// This device owns the server copy and may overwrite it.
	[HideInInspector] static public bool issetdataowner;
	// A server copy from another device waits for the player to choose.
	[HideInInspector] static public bool indecide;

	public player_data player_data;

	public virtual void Awake () {
		if (!this.player_data) this.player_data = GetComponent<player_data>();
	}

	public virtual void account_con_do_login () {
		Social.localUser.Authenticate( (bool success) => {
			if (success) {
				player_data.account = Social.localUser.id;
				player_data.account_name = Social.localUser.userName;
				islogin = true;
				gameObject.SendMessage("ui_account_login_success", SendMessageOptions.DontRequireReceiver);
				StartCoroutine(account_con_do_load_data());
			}
		});
	}

	public virtual void account_con_do_logout () {
		islogin = false;
		server_ready = false;
		issetdataowner = false;
		indecide = false;
	}

	public virtual IEnumerator account_con_do_load_data () {
		WWWForm form = new WWWForm();
		form.AddField("account", player_data.account);
		form.AddField("game_code", player_data.game_code);
		WWW www = new WWW(player_data.server_url + "load", form);
		yield return www;
		if (!String.IsNullOrEmpty(www.error)) {
			print("load failed: " + www.error);
			yield break;
		}
		server_ready = true;
		this.player_data.net_data_back(www.text);
		net_data_c net_data_hand = JsonConvert.DeserializeObject<net_data_c>(www.text);
		// With no save on the server this device becomes its owner and saves at once.
		if (net_data_hand != null && String.IsNullOrEmpty(net_data_hand.data)) {
			if (PlayerPrefs.GetInt("device_id") == 0) PlayerPrefs.SetInt("device_id", net_data_hand.total_device + 1);
			issetdataowner = true;
			StartCoroutine(account_con_do_save_data());
		}
		gameObject.SendMessage("refresh_ui", SendMessageOptions.DontRequireReceiver);
	}

	public virtual IEnumerator account_con_do_save_data () {
		WWWForm form = new WWWForm();
		form.AddField("account", player_data.account);
		form.AddField("game_code", player_data.game_code);
		form.AddField("name", player_data.player_name);
		form.AddField("data", this.player_data.get_str_data());
		form.AddField("device_id", PlayerPrefs.GetInt("device_id"));
		return post(player_data.server_url + "save", form);
	}

	public virtual void account_con_report_score (int id, int score) {
		Social.ReportScore(score, "leaderboard_" + id, (bool success) => {});
	}

	public virtual void account_con_unlock_achievement (int id) {
		Social.ReportProgress("achievement_" + id, 100.0, (bool success) => {});
	}

	public virtual void account_con_record_iap (string product_id, int charged, int total_charged, int gold_before) {
		WWWForm form = new WWWForm();
		form.AddField("account", player_data.account);
		form.AddField("game_code", player_data.game_code);
		form.AddField("product_id", product_id);
		form.AddField("charged", charged);
		form.AddField("total_charged", total_charged);
		form.AddField("gold_before", gold_before);
		form.AddField("device_id", PlayerPrefs.GetInt("device_id"));
		StartCoroutine(post(player_data.server_url + "record_iap", form));
	}

	public virtual IEnumerator post (string url, WWWForm form) {
		WWW www = new WWW(url, form);
		yield return www;
		if (!String.IsNullOrEmpty(www.error)) print("post failed: " + www.error);
	}

	public virtual void Main () {

	}
}
