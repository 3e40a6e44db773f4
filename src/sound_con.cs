/*
 * Plays a voice or feedback clip drawn at random from one of several arrays. Each wrapper method
 * passes its own array to do_sound. do_sound ignores a request while the last played clip is still
 * running, so clips never cut each other off on the single AudioSource. The AudioSource needs a
 * clip assigned from the start, since the first check reads its length.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class sound_con : MonoBehaviour
{
    public AudioClip[] sound_win;
    public AudioClip[] sound_been_hit;
    public AudioClip[] sound_hit;
    public AudioClip[] sound_reloading;
    public AudioClip[] sound_find_enemy;
    public AudioClip[] sound_idle;
    public AudioClip[] sound_move;
    public AudioClip[] sound_killed_enemy;
    public AudioClip[] sound_miss;
    public AudioClip[] sound_ready;
    public AudioClip[] sound_ui;
    /// <summary>
    /// Time.time when the current clip started.
    /// </summary>
    public float last_speak;
    public void Start()
    {
    }
    public void sound_con_battle_win()
    {
        do_sound(sound_win);
    }
    public void sound_con_been_hit()
    {
        do_sound(sound_been_hit);
    }
    public void sound_con_hit()
    {
        do_sound(sound_hit);
    }
    public void sound_con_reloading()
    {
        do_sound(sound_reloading);
    }
    public void sound_con_find_enemy()
    {
        do_sound(sound_find_enemy);
    }
    public void sound_con_idle()
    {
        do_sound(sound_idle);
    }
    public void sound_con_move()
    {
        do_sound(sound_move);
    }
    public void sound_con_killed_enemy()
    {
        do_sound(sound_killed_enemy);
    }
    public void sound_con_miss()
    {
        do_sound(sound_miss);
    }
    public void sound_con_ready()
    {
        do_sound(sound_ready);
    }
    public void sound_con_ui()
    {
        do_sound(sound_ui);
    }
    public void do_sound(AudioClip[] sound_in)
    {
        // Example: a 2.5 second clip started at t=10 blocks a call at t=11, but one at t=12.6
        // plays.
        if (!(Time.time - last_speak < GetComponent<AudioSource>().clip.length))
        {
            // A random clip is picked from the array. An empty array makes this index fail.
            GetComponent<AudioSource>().clip=sound_in[UnityEngine.Random.Range(0, sound_in.Length)];
            GetComponent<AudioSource>().volume=config_ui.config.sound;
            GetComponent<AudioSource>().Play();
            last_speak = Time.time;
        }
    }
}
