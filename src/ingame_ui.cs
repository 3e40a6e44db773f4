/*
 * Drives the in-battle HUD and the end of a battle. Once Main is called, update_ui refreshes the
 * mission label every 0.2 s from game_manager counts, based on player_data.mission_type.
 * game_finished plays the result sequence, with reward labels revealed one by one to UI clicks,
 * and then calls quit_game. quit_game may show an interstitial ad and returns to "main" through
 * the loading scene. battle_end and inquit make each of these two sequences run at most once.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;

[System.Serializable]
public class ingame_ui : MonoBehaviour {
    public AudioClip win_sound;
    public AudioClip lose_sound;
    public AudioClip ui_sound;
    public GameObject music=null;
    public GameObject player_ui = null;
    public UILabel mission_uilabel = null;
    public UITweener info_tweener = null;
    public UILabel info_uilabel = null;
    public game_manager game_manager = null;
    /// <summary>
    /// Set by quit_game so that a second quit request, from the button or from game_finished, does
    /// nothing.
    /// </summary>
    public bool inquit = false;
    public GameObject final_bar = null;
    public GameObject title = null;
    public GameObject final_reward = null;
    public UILabel coin_uilabel = null;
    public UILabel medal_uilabel = null;
    public UILabel exp_uilabel = null;
    public GameObject mission_complete = null;
    public GameObject mission_failed = null;
    /// <summary>
    /// Set by game_finished so that only the first win or loss report plays the result sequence.
    /// </summary>
    public bool battle_end = false;
    public cam_con cam_con = null;
    // Use this for initialization
    public void Start()
    {
        inquit = false;
        final_bar.SetActive(false);
        cam_con = FindObjectOfType<cam_con>();
    }

    public void update_ui()
    {
        // Types 0 to 2 show kills over total, type 3 shows the survival wave, and type 4 shows
        // bosses killed. Any other value leaves the label unchanged.
        if (player_data.mission_type <= 2)
        {
            mission_uilabel.text = "MISSION: " + game_manager.killed_enemy + "/" + game_manager.total_enemy;
        }
        else
        {
            if (player_data.mission_type == 3)
            {
                mission_uilabel.text = "WAVE: " + game_manager.survior_wave;
            }
            else
            {
                if (player_data.mission_type == 4)
                {
                    mission_uilabel.text = "BOSS: " + game_manager.killed_enemy + "/" + game_manager.total_enemy;
                }
            }
        }
    }
    /// <summary>
    /// Requests an interstitial at the start so one can be loaded by the time quit_game shows it,
    /// about 8 s later. Each step below reveals one element with a UI sound at roughly 0.2 s
    /// intervals, then the win or fail banner, then closes the bar and quits.
    /// </summary>
    public IEnumerator game_finished(int coin,int medal,int exp,bool iswin)
    {
        if (!battle_end)
        {
            battle_end = true;
            music.SetActive(false);
            get_ad();
            if (cam_con)
            {
                cam_con.enabled = false;
            }
            // "f0" on an int gives plain whole-number text; for example, a coin value of 150
            // becomes "+150".
            coin_uilabel.text = "+" + coin.ToString("f0");
            medal_uilabel.text = "+" + medal.ToString("f0");
            exp_uilabel.text = "+" + exp.ToString("f0") + " EXP";
            player_ui.SetActive(false);
            yield return new WaitForSeconds(1.5f);
            if (iswin)
            {
                // Clips are played at the camera's position at the configured sound volume.
                AudioSource.PlayClipAtPoint(win_sound, cam_con.transform.position , config_ui.config.sound);
            }
            else
            {
                AudioSource.PlayClipAtPoint(lose_sound, cam_con.transform.position, config_ui.config.sound);
            }
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            final_bar.SetActive(true);
            yield return new WaitForSeconds(.2f);
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            title.SetActive(true);
            yield return new WaitForSeconds(.2f);
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            final_reward.SetActive(true);
            yield return new WaitForSeconds(.2f);
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            coin_uilabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(.2f);
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            medal_uilabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(.2f);
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            exp_uilabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(.6f);
            if (iswin)
            {
                mission_complete.SetActive(true);
            }
            else
            {
                mission_failed.SetActive(true);
            }
            yield return new WaitForSeconds(.5f);
            AudioSource.PlayClipAtPoint(ui_sound, cam_con.transform.position , config_ui.config.sound);
            yield return new WaitForSeconds(.4f);
            if (iswin)
            {
                Camera.main.SendMessage("sound_con_battle_win", SendMessageOptions.DontRequireReceiver);
            }
            yield return new WaitForSeconds(3);
            final_bar.SetActive(false);
            yield return new WaitForSeconds(1);            
            StartCoroutine(quit_game());
        }
    }

    /// <summary>
    /// Pausing sets timeScale to 0, which also stops every WaitForSeconds in this component's
    /// coroutines.
    /// </summary>
    public void ui_pause()
    {
        Time.timeScale = 0;
    }

    public void ui_resume()
    {
        Time.timeScale = 1;
    }

    public void ui_quit()
    {
        // Time scale is restored first because quit_game waits with WaitForSeconds, which would
        // never finish while the game is paused.
        Time.timeScale = 1;
        StartCoroutine(quit_game());
    }
    /// <summary>
    /// Stops the music and camera control, hides the HUD, waits 1 s and loads "main" through the
    /// loading scene. Only the first call does anything.
    /// </summary>
    public IEnumerator quit_game()
    {
        if (!inquit)
        {
            show_ad();
            music.SetActive(false);
            if (cam_con)
            {
                cam_con.enabled = false;
            }
            inquit = true;
            player_ui.SetActive(false);
            yield return new WaitForSeconds(1);
            loading.levelname = "main";
            Application.LoadLevel("loading");
        }
    }

    public void do_info_report(string str)
    {
        info_uilabel.text = str;
        info_tweener.ResetToBeginning();
        info_tweener.PlayForward();
    }
    /// <summary>
    /// Returns true once the local clock is more than 1 s past a fixed moment parsed with the
    /// invariant culture.
    /// </summary>
    public bool check_show_ad_time()
    {
        bool show;
        show = false;
        System.TimeSpan t = System.DateTime.Now - System.DateTime.Parse("10/15/2016 1:00:00 AM", System.Globalization.CultureInfo.InvariantCulture);
        if (t.TotalSeconds > 1)
        {
            show = true;
        }
        return show;
    }
    public void get_ad()
    {
        // Starts loading an interstitial; show_ad displays it only if it has finished loading.
        Prime31.AdMobAndroid.requestInterstitial("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
    }
    public void show_ad()
    {
        // Ads are shown only to players whose total_charged is 0, and only when player data is
        // loaded and an interstitial is ready.
        if (player_data.hd != null)
        {
            if (player_data.hd.total_charged == 0 && check_show_ad_time())
            {
                if (Prime31.AdMobAndroid.isInterstitialReady())
                {
                    Prime31.AdMobAndroid.displayInterstitial();
                }

            }
        }
    }
    public void Main()
    {
        // Refreshes the mission label at once and then every 0.2 s.
        InvokeRepeating("update_ui", 0, .2f);
    }
}
