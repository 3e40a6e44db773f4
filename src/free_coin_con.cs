/*
 * Runs a free-coin timer that grows longer with each claim. A claim stamps "freetime", raises the
 * "nextmulti" counter and sends 65 coins by message. Start resets the counter to 0 once more than
 * 5400 seconds have passed since the last claim. Both times are kept as DateTime strings in
 * PlayerPrefs. The button appears only when the wait is over and an AdMob interstitial is loaded.
 */
using UnityEngine;

public class free_coin_con : MonoBehaviour {
	
	public UILabel next_time_uilabel;
	public GameObject free_coin_button;

	public virtual void Start () {
		
		get_ad();
		
		free_coin_button.SetActive(false);
		next_time_uilabel.gameObject.SetActive(false);
		
		if(string.IsNullOrEmpty(PlayerPrefs.GetString("freetime")))
		PlayerPrefs.SetString("freetime",System.DateTime.Now.ToString());
		
		if(string.IsNullOrEmpty(PlayerPrefs.GetString("setmultitime")))
		PlayerPrefs.SetString("setmultitime",System.DateTime.Now.ToString());
	
		System.TimeSpan player_time_gap = System.DateTime.Now - System.DateTime.Parse(PlayerPrefs.GetString("setmultitime"));
		if(player_time_gap.TotalSeconds > 5400)
		PlayerPrefs.SetInt("nextmulti",0);

	}

	public virtual void check_time() {
		
		System.TimeSpan timegap = System.DateTime.Now - System.DateTime.Parse(PlayerPrefs.GetString("freetime"));
		int nextmulti = PlayerPrefs.GetInt("nextmulti");
		// The wait is 35 + 15·n² seconds. With n = 2 it is 95 s, so 40 s after the last claim the
		// label reads 55 s.
		int timetonext = (int)(35 + nextmulti * nextmulti * 15 - timegap.TotalSeconds); 
		
		if(timetonext < 0)timetonext = 0;
		next_time_uilabel.text = "FREE COINS IN:" + timetonext + " s";
		// The test uses the unrounded value because the int cast truncates. With 0.4 s left the
		// label already shows 0, but the button stays hidden.
		if(35 + nextmulti * nextmulti * 15 - timegap.TotalSeconds <= 0){
		
		if(check_ad_ready()){
			free_coin_button.SetActive(true);
			next_time_uilabel.gameObject.SetActive(false);
		}else{
			free_coin_button.SetActive(false);
			next_time_uilabel.gameObject.SetActive(false);
		}
		
		}else{
			if(check_ad_ready()){
				free_coin_button.SetActive(false);
				next_time_uilabel.gameObject.SetActive(true);
			}else{
				free_coin_button.SetActive(false);
				next_time_uilabel.gameObject.SetActive(false);
			}
		}

	}

	public virtual void ui_free_coin () {

		free_coin_button.SetActive(false);
		PlayerPrefs.SetString("freetime",System.DateTime.Now.ToString());
	
		gameObject.SendMessage("ui_add_coin",65,SendMessageOptions.DontRequireReceiver);
		
		int nextmulti = PlayerPrefs.GetInt("nextmulti");
		nextmulti ++;
		PlayerPrefs.SetInt("nextmulti",nextmulti);
		
		PlayerPrefs.SetString("setmultitime",System.DateTime.Now.ToString());
		show_ad_inter();
	}

	public virtual void get_ad(){
		Prime31.AdMobAndroid.requestInterstitial("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");//这是内插广告
	}

	public virtual void show_ad_inter(){

		// Players with any charged amount get no ad, and a fresh interstitial is requested either
		// way.
		if(Prime31.AdMobAndroid.isInterstitialReady() && player_data.hd.total_charged == 0)
		Prime31.AdMobAndroid.displayInterstitial();

		get_ad();
	}

	public virtual bool check_ad_ready(){
		
		return Prime31.AdMobAndroid.isInterstitialReady();
	}

	public virtual void Main () {
		InvokeRepeating("check_time",1,1);
	}
}
