/*
 * Runs a scripted tutorial battle as a numbered stage machine held in cur_step. Start locks the
 * camera, hides the enemy and the aim and fire buttons, and launches the timed intro. Once Main is
 * called, check_state is polled every 0.3 s and tests only the condition for the current stage:
 * reaching smoke markers, aiming at armor, zooming, hitting armor, facing the enemy, taking
 * damage, then destroying it. Coroutines show help_info panels on timers and change cur_step and
 * the cam_con lock flags (cant_move, cant_aim, only_rot, in_aim) as stages change. The last stage
 * returns to the "main" scene through the loading scene.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;

[System.Serializable]
public class help_con : MonoBehaviour
{
    public GameObject help_enemy = null;
    public cam_con cam_con = null;
    /// <summary>
    /// Stage number from 0 to 10: 0 intro, 1 to 3 smoke markers, 4 aim at armor, 5 zoom, 6 fire, 7
    /// turn hull, 8 take a hit, 9 destroy the enemy, 10 ending. check_state tests only the branch
    /// matching this value.
    /// </summary>
    public int cur_step = 0;
    /// <summary>
    /// Indexed from 0 to 22 below, so it needs at least 23 entries; mark_smoke is indexed 0 to 2
    /// and needs at least 3.
    /// </summary>
    public GameObject[] help_info = null;
    public GameObject player_ui = null;
    public GameObject[] mark_smoke = null;
    public GameObject next_info = null;
    public GameObject aim_button = null;
    public GameObject fire_button = null;
    /// <summary>
    /// Filled in Start from help_enemy and read at stage 6 for the enemy's left side armor hit
    /// points.
    /// </summary>
    public state_con enemy_state_con = null;
    /// <summary>
    /// Filled in Start from help_enemy; the enemy AI stays off until stage 8 starts, is turned off
    /// when the player is hit, and is turned on again for the final fight.
    /// </summary>
    public ai_con ai_con = null;
    public IEnumerator Start()
    {
        enemy_state_con = help_enemy.GetComponent<state_con>();
        ai_con = help_enemy.GetComponent<ai_con>();
        help_enemy.SetActive(false);
        aim_button.SetActive(false);
        fire_button.SetActive(false);
        cam_con.enabled = false;
        cur_step = 0;
        // The intro coroutine is started before the short waits below, so its first panel appears
        // at once and its 5 s timings count from here.
        StartCoroutine(help_step_001());
        yield return new WaitForSeconds(.1f);
        // Hides the player HUD shortly after start; help_step_001 shows it again with panel 2,
        // about 10 s in.
        player_ui.SetActive(false);
        yield return new WaitForSeconds(.1f);
        // Needs a config_ui in the scene. It forces control style 0 and sets need_update so the
        // config side applies the change.
        config_ui config_ui = FindObjectOfType<config_ui>();
        config_ui.config.control_style = 0;
        config_ui.need_update = true;
        // Stores "help" as 1 in PlayerPrefs once the tutorial has started.
        PlayerPrefs.SetInt("help", 1);
    }

    /// <summary>
    /// Shows panels 0 to 3 for 5 s each. At about 20 s it shows panel 4, lights the first marker,
    /// sets stage 1 and unlocks camera movement and aim. Panel 4 is hidden 3 s later, or sooner by
    /// check_state if the marker is reached first.
    /// </summary>
    public IEnumerator help_step_001()
    {
        help_info[0].SetActive(true);
        yield return new WaitForSeconds(5);
        help_info[0].SetActive(false);
        help_info[1].SetActive(true);
        yield return new WaitForSeconds(5);
        help_info[1].SetActive(false);
        help_info[2].SetActive(true);
        player_ui.SetActive(true);
        yield return new WaitForSeconds(5);
        help_info[2].SetActive(false);
        help_info[3].SetActive(true);
        yield return new WaitForSeconds(5);
        help_info[3].SetActive(false);
        help_info[4].SetActive(true);
        mark_smoke[0].SetActive(true);
        cur_step = 1;
        cam_con.enabled = true;
        cam_con.cant_move = false;
        cam_con.cant_aim = false;

        yield return new WaitForSeconds(3);
        help_info[4].SetActive(false);
    }
    /// <summary>
    /// Polled by InvokeRepeating from Main. Each branch tests one stage's condition and, when it is
    /// met, moves to the next stage, either directly or through a coroutine that sets cur_step
    /// before its first yield. This stops the next poll, 0.3 s later, from running the same branch
    /// again.
    /// </summary>
    public void check_state()
    {
        if (cur_step == 1)
        {
            // The player's tank must come within 8 units of the marker. For example, a distance of
            // 7.5 advances the stage, while 8.0 does not.
            if (Vector3.Distance(cam_con.tank_con.transform.position, mark_smoke[0].transform.position) < 8)
            {
                help_info[4].SetActive(false);
                mark_smoke[0].SetActive(false);
                mark_smoke[1].SetActive(true);
                StartCoroutine(show_next_mark_info());
                cur_step = 2;
                // Plays a UI sound through the main camera. DontRequireReceiver means no error is
                // raised if nothing handles the message.
                Camera.main.SendMessage("sound_con_ui", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            if (cur_step == 2)
            {
                if (Vector3.Distance(cam_con.tank_con.transform.position, mark_smoke[1].transform.position) < 8)
                {
                    mark_smoke[1].SetActive(false);
                    mark_smoke[2].SetActive(true);
                    StartCoroutine(show_next_mark_info());
                    cur_step = 3;
                    Camera.main.SendMessage("sound_con_ui", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                if (cur_step == 3)
                {
                    if (Vector3.Distance(cam_con.tank_con.transform.position, mark_smoke[2].transform.position) < 8)
                    {
                        mark_smoke[2].SetActive(false);                        
                        cur_step = 4;
                        help_info[5].SetActive(true);
                        // born_enemy holds the tank in place for 1.5 s and then shows the enemy
                        // and the aim prompt, panel 6.
                        StartCoroutine(born_enemy());
                        Camera.main.SendMessage("sound_con_ui", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    if (cur_step == 4)
                    {
                        // Advances only when the camera's current aim target is tagged "armor_l".
                        // The camera then turns to face that object and aim is locked, so the
                        // player views the enemy's left armor.
                        if (cam_con.aimed_obj.tag == "armor_l")
                        {
                            help_info[6].SetActive(false);
                            help_info[7].SetActive(true);
                            cam_con.cant_aim = true;
                            cam_con.transform.forward = cam_con.aimed_obj.transform.position - cam_con.transform.position;
                            // show_aim sets cur_step to 5 before it first waits, so this branch
                            // runs only once.
                            StartCoroutine(show_aim());
                        }
                    }
                    else
                    {
                        if (cur_step == 5)
                        {
                            // Stage 5 waits for the player to enter aim mode, which the aim button
                            // shown by show_aim allows.
                            if (cam_con.in_aim)
                            {
                                help_info[9].SetActive(false);
                                help_info[10].SetActive(true);
                                fire_button.SetActive(true);
                                cur_step = 6;
                            }
                        }
                        else
                        {
                            if (cur_step == 6)
                            {
                                // Advances once the enemy's left side armor falls below 280 hit
                                // points. show_armor_damage then sets stage 7 at once.
                                if (enemy_state_con.side_armor_l_hp < 280)
                                {
                                    help_info[10].SetActive(false);
                                    help_info[11].SetActive(true);
                                    StartCoroutine(show_armor_damage());
                                }
                            }
                            else
                            {
                                if (cur_step == 7)
                                {
                                    // The dot product of the hull's forward vector and the unit
                                    // direction to the enemy must exceed 0.95. That means the hull
                                    // points within about 18 degrees of the enemy, since acos 0.95
                                    // is about 18.2 degrees.
                                    if (Vector3.Dot(cam_con.tank_con.transform.forward, (help_enemy.transform.position - cam_con.tank_con.transform.position).normalized) > .95f)
                                    {
                                        help_info[18].SetActive(false);
                                        help_info[19].SetActive(true);
                                        // Locks the player's movement and aim and starts the enemy
                                        // AI, so the player is fired on.
                                        cam_con.cant_move = true;
                                        cam_con.cant_aim = true;
                                        cur_step = 8;
                                        ai_con.enabled = true;
                                    }
                                }
                                else
                                {
                                    if (cur_step == 8)
                                    {
                                        // Once the player's tank reports damage, the AI is stopped
                                        // while show_last_help explains, and it is restarted
                                        // inside that coroutine.
                                        if (cam_con.tank_con.state_con.had_damage)
                                        {
                                            ai_con.enabled = false;
                                            StartCoroutine(show_last_help());
                                        }
                                    }
                                    else
                                    {
                                        // The final stage ends when the enemy object has been
                                        // deactivated.
                                        if (cur_step == 9 && !help_enemy.activeSelf)
                                        {
                                            StartCoroutine(help_end());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shows the "next" prompt for 2 s. It is started for each of the first two markers.
    /// </summary>
    public IEnumerator show_next_mark_info()
    {
        next_info.SetActive(true);
        yield return new WaitForSeconds(2);
        next_info.SetActive(false);
    }
    public IEnumerator born_enemy()
    {
        // Freezes tank movement while the enemy appears. Movement is unlocked again in
        // show_armor_damage.
        cam_con.cant_move = true;
        yield return new WaitForSeconds(1.5f);
        help_info[5].SetActive(false);
        help_enemy.SetActive(true);
        help_info[6].SetActive(true);
    }
    /// <summary>
    /// Sets stage 5 at once, then hides the HUD while panels 7 and 8 play for 2 s and 7 s. It ends
    /// by showing panel 9, the aim button and the HUD again.
    /// </summary>
    public IEnumerator show_aim()
    {
        player_ui.SetActive(false);
        cur_step = 5;
        yield return new WaitForSeconds(2);
        help_info[7].SetActive(false);
        help_info[8].SetActive(true);
        yield return new WaitForSeconds(7);
        help_info[8].SetActive(false);
        help_info[9].SetActive(true);
        aim_button.SetActive(true);
        player_ui.SetActive(true);
    }
    /// <summary>
    /// Sets stage 7 at once, then plays panels 11 to 17 over 37 s with the HUD hidden. It then
    /// shows panel 18 and frees movement and aim, leaves the camera in rotate only mode, leaves aim
    /// mode, and hides both buttons for the hull turning stage.
    /// </summary>
    public IEnumerator show_armor_damage()
    {
        cur_step = 7;
        player_ui.SetActive(false);
        yield return new WaitForSeconds(3);
        help_info[11].SetActive(false);
        help_info[12].SetActive(true);
        yield return new WaitForSeconds(10);
        help_info[12].SetActive(false);
        help_info[13].SetActive(true);
        yield return new WaitForSeconds(6);
        help_info[13].SetActive(false);
        help_info[14].SetActive(true);
        yield return new WaitForSeconds(4);
        help_info[14].SetActive(false);
        help_info[15].SetActive(true);
        yield return new WaitForSeconds(6);
        help_info[15].SetActive(false);
        help_info[16].SetActive(true);
        yield return new WaitForSeconds(4);
        help_info[16].SetActive(false);
        help_info[17].SetActive(true);
        yield return new WaitForSeconds(4);
        help_info[17].SetActive(false);
        help_info[18].SetActive(true);
        player_ui.SetActive(true);
        cam_con.cant_move = false;
        cam_con.cant_aim = false;
        cam_con.only_rot = true;
        cam_con.in_aim = false;
        fire_button.SetActive(false);
        aim_button.SetActive(false);
    }
    /// <summary>
    /// Sets stage 9 at once. After 4 s it restores full control and both buttons and restarts the
    /// enemy AI for the final fight, then clears panel 21 after another 4 s.
    /// </summary>
    public IEnumerator show_last_help()
    {
        cur_step = 9;
        help_info[19].SetActive(false);
        help_info[20].SetActive(true);
        yield return new WaitForSeconds(4);
        help_info[20].SetActive(false);
        help_info[21].SetActive(true);
        cam_con.cant_move = false;
        cam_con.cant_aim = false;
        cam_con.only_rot = false;
        ai_con.enabled = true;
        fire_button.SetActive(true);
        aim_button.SetActive(true);
        yield return new WaitForSeconds(4);
        help_info[21].SetActive(false);
    }
    public IEnumerator help_end()
    {
        // Stage 10 matches no branch in check_state, so polling has no further effect.
        cur_step = 10;
        help_info[21].SetActive(false);
        player_ui.SetActive(false);
        cam_con.cant_move = true;
        cam_con.cant_aim = true;
        help_info[22].SetActive(true);
        yield return new WaitForSeconds(6);
        help_info[22].SetActive(false);
        yield return new WaitForSeconds(2);
        // The static levelname tells the loading scene which scene to open after it.
        loading.levelname = "main";
        Application.LoadLevel("loading");
    }
    /// <summary>
    /// Starts polling check_state after 1 s and then every 0.3 s.
    /// </summary>
    public void Main()
    {
        InvokeRepeating("check_state", 1, .3f);
    }
}
