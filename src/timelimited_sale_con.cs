/*
 * Runs a repeating time-limited offer stored in PlayerPrefs under tl_start_time. Main schedules
 * tl_refresh_time every second; it shows the countdown to 48 time_scale units past the start, then
 * calls tl_refresh_enter_button to decide whether the offer is open. Three purchase flags in
 * PlayerPrefs hide their buttons once set, and when all three are set, or the stored start is far
 * out of range, the start is moved and the flags cleared.
 */
using UnityEngine;
using System;

[Serializable]
public class timelimited_sale_con : MonoBehaviour {
	public GameObject time_limited_button;
	public GameObject time_limited_bar;
	public UILabel button_time_label;
	public UILabel bar_time_label;
	public string start_time;
	public float time_left;
	public int hour_c;	
	public int minute_c;	
	public int sec_c;	
	/// <summary>
	/// Seconds per unit of the offer timing; 3600 makes the windows below 48, 24 and 72 hours.
	/// </summary>
	public int time_scale = 3600;
	public GameObject button_time_799;
	public GameObject button_time_1899;
	public GameObject button_time_2999;
	// Use this for initialization
	public virtual void Start () {
		// start_time
		if (PlayerPrefs.GetString("tl_start_time").Length < 1){
			PlayerPrefs.SetString("tl_start_time", System.DateTime.Now.ToString());
		}
		start_time = PlayerPrefs.GetString("tl_start_time");
		time_limited_button.SetActive(false);
		time_limited_bar.SetActive(false);

		// check and refresh iap buttons
		tl_refresh_iap_button();

	}
	
	public virtual void tl_refresh_time () {
		TimeSpan gap;

		// Both times go through ToString and Parse so they share the stored string's precision;
		// the gap runs to start plus 48 units.
		gap = DateTime.Parse(PlayerPrefs.GetString("tl_start_time")).AddSeconds(48 * time_scale) - DateTime.Parse(System.DateTime.Now.ToString()) ;

		int total_time_left;

		total_time_left = (int) ( gap.TotalSeconds );

		// At zero or below, the last values stay on the labels. Example: 10000 seconds gives 2 h,
		// 46 min, 40 s, shown as 2:46:40 with no zero padding.
		if (total_time_left > 0){
			// hour
			hour_c = total_time_left/3600;


			// min
			minute_c = (total_time_left - hour_c * 3600)/60;

			// sec 
			sec_c = total_time_left - (hour_c * 3600)- (minute_c * 60);

		}

		
		string time_text = hour_c + ":" + minute_c + ":" + sec_c;

		button_time_label.text = time_text;
		bar_time_label.text = "END IN " + time_text;

		tl_refresh_enter_button();
		
	}
	public virtual void tl_refresh_iap_button () {
		if (PlayerPrefs.GetInt("time_799") == 0) button_time_799.SetActive(true);
		else button_time_799.SetActive(false);

		if (PlayerPrefs.GetInt("time_1899") == 0) button_time_1899.SetActive(true);
		else button_time_1899.SetActive(false);

		if (PlayerPrefs.GetInt("time_2999") == 0) button_time_2999.SetActive(true);
		else button_time_2999.SetActive(false);

	}
	
	public virtual void tl_refresh_enter_button () {
		TimeSpan gap;

		// Here the gap is start minus now, so it turns negative once the start has passed; two
		// hours after the start it is -7200.
		gap = DateTime.Parse(PlayerPrefs.GetString("tl_start_time")) - DateTime.Parse(System.DateTime.Now.ToString()) ;

		int total_time_left;

		total_time_left = (int) ( gap.TotalSeconds );

		time_left = total_time_left / 3600;


		// Open from the start until 48 units later; once all three items are bought, the offer
		// closes and the next start is set 24 units ahead.
		if (total_time_left <= 0 && total_time_left > -(48 * time_scale) ){ // time is counting down
			time_limited_button.SetActive(true);

			if (tl_check_soldout() ) {
				PlayerPrefs.SetString("tl_start_time", System.DateTime.Now.AddSeconds(24*time_scale).ToString()); // 24 hours to refresh
				tl_reset_iap();
				time_limited_button.SetActive(false);
				time_limited_bar.SetActive(false);

			}
			

		} else {
			time_limited_button.SetActive(false);
			time_limited_bar.SetActive(false);

			// Outside the window, a start more than 72 units past or more than 24 units ahead
			// restarts the cycle 10 seconds from now; gaps in between just wait.
			if (total_time_left < -(72 * time_scale) || total_time_left > 24 * time_scale) {
				PlayerPrefs.SetString("tl_start_time", System.DateTime.Now.AddSeconds(10).ToString());
				start_time = PlayerPrefs.GetString("tl_start_time");
				tl_reset_iap();
			}


		}

		
	}

	public virtual void tl_reset_iap () {

		PlayerPrefs.SetInt("time_799", 0);
		PlayerPrefs.SetInt("time_1899", 0);
		PlayerPrefs.SetInt("time_2999", 0);
		tl_refresh_iap_button();
		
	}

	/// <summary>
	/// True only when all three purchase flags are nonzero.
	/// </summary>
	public virtual bool tl_check_soldout () {
		bool all_sold_out;
		all_sold_out = false;
		if (PlayerPrefs.GetInt("time_799") != 0 && PlayerPrefs.GetInt("time_1899") != 0 && PlayerPrefs.GetInt("time_2999") != 0 ) { // soldout
			all_sold_out = true;


		}
		return all_sold_out;


		
	}


	public virtual void Main () {
		// Schedules tl_refresh_time 0.05 seconds after this call and every second after that.
		InvokeRepeating("tl_refresh_time", 0.05f, 1);



	}
}
