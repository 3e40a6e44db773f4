/*
 * Spawns one-shot hit, fire, explosion and smoke effects by cloning prefab GameObjects at a given
 * point and activating the clone. Clones that carry an AudioSource get a random pitch between 0.6
 * and 1 and the global volume from config_ui.config.sound. Fallen trees take a separate path:
 * tree_go_down prepares a tree, records it in tree_array and schedules its destruction after 5
 * seconds. Meanwhile Update turns each recorded tree every frame, sinks it once it lies nearly
 * flat, and drops entries whose tree is gone. tree_array is created in Start, so tree_go_down
 * relies on Start having run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public class effect_manager : MonoBehaviour
{
    public GameObject tank_fire_effect;
    public GameObject hit_tank_effect;
    public GameObject hit_ground_effect;
    public GameObject tank_bomb_effect;
    public GameObject dead_smoke;
    public GameObject hit_smoke;
    /// <summary>
    /// Entries are tree_c objects pairing a tree with its tilt vector; filled by tree_go_down and
    /// pruned by Update.
    /// </summary>
    public UnityScript.Lang.Array tree_array;
    public AudioClip[] tree_sound;
    public void Start()
    {
        tree_array = new UnityScript.Lang.Array();
    }
    public void Update()
    {
        // The length is reread on every pass because entries are removed inside the loop.
        for (int a = 0; a < tree_array.length; ++a)
        {
            // The tree tests false once destroyed, which sends the entry to removal. While it
            // exists, dir is applied as world-space Euler rates of 35 degrees per second, plus a
            // 15 degrees per second spin about its own up axis.
            if ((tree_array[a] as tree_c).tree)
            {
                (tree_array[a] as tree_c).tree.transform.Rotate((tree_array[a] as tree_c).dir * Time.deltaTime
                                                                 * 35f, Space.World);
                (tree_array[a] as tree_c).tree.transform.Rotate(Vector3.up * Time.deltaTime
                                                                  * 15f);
                // A dot product below 0.1 means the tree's up axis is more than about 84 degrees
                // from vertical. From then on it sinks 0.6 units per second.
                if (Vector3.Dot((tree_array[a] as tree_c).tree.transform.up, Vector3.up) < 0.1f)
                {
                    Vector3 pos = (tree_array[a] as tree_c).tree.transform.position;
                    pos.y -= Time.deltaTime * 0.6f;
                    (tree_array[a] as tree_c).tree.transform.position = pos;
                }
            }
            else
            {
                // The post-decrement keeps the index on the element that shifts into slot a, so no
                // entry is skipped.
                tree_array.RemoveAt(a--);
            }
        }
    }
    public void do_tank_fire_effect(Vector3 pos, Vector3 dir)
    {
        // The clone keeps the prefab's rotation and is then turned to face dir. It is activated
        // only after pitch and volume are set.
        GameObject a = (GameObject)Instantiate(tank_fire_effect, pos, tank_fire_effect.transform.rotation);
        a.transform.forward=dir;
        a.GetComponent<AudioSource>().pitch=UnityEngine.Random.Range(0.6f, 1f);
        a.GetComponent<AudioSource>().volume=config_ui.config.sound;
        a.SetActive(true);
    }
    public void do_hit_tank_effect(Vector3 pos, Vector3 dir, GameObject tank)
    {
        GameObject a = (GameObject)Instantiate(hit_tank_effect, pos, hit_tank_effect.transform.rotation);
        a.transform.forward=dir;
        a.GetComponent<AudioSource>().pitch=UnityEngine.Random.Range(0.6f, 1f);
        a.GetComponent<AudioSource>().volume=config_ui.config.sound;
        a.SetActive(true);
        // A second clone of the smoke prefab is made at the hit point. It is parented to the hit
        // tank so it moves with it.
        GameObject b = (GameObject)Instantiate(hit_smoke, pos, hit_smoke.transform.rotation);
        b.transform.parent=tank.transform;
        b.SetActive(true);
    }
    public void do_hit_ground_effect(Vector3 pos, Vector3 dir)
    {
        GameObject a = (GameObject)Instantiate(hit_ground_effect, pos, hit_ground_effect.transform.rotation);
        a.transform.forward=dir;
        a.GetComponent<AudioSource>().pitch=UnityEngine.Random.Range(0.6f, 1f);
        a.GetComponent<AudioSource>().volume=config_ui.config.sound;
        a.SetActive(true);
    }
    public void do_tank_bomb_effect(Vector3 pos)
    {
        GameObject a = (GameObject)Instantiate(tank_bomb_effect, pos, tank_bomb_effect.transform.rotation);
        Vector3 angles = a.transform.localEulerAngles;
        // Random.Range with ints excludes the upper bound, so the yaw is a whole degree from 0 to
        // 359.
        angles.y = UnityEngine.Random.Range(0, 360);
        a.transform.localEulerAngles = angles;
        a.GetComponent<AudioSource>().pitch=UnityEngine.Random.Range(0.6f, 1f);
        a.GetComponent<AudioSource>().volume=config_ui.config.sound;
        a.SetActive(true);
    }
    public void do_dead_smoke(Vector3 pos)
    {
        GameObject a = (GameObject)Instantiate(dead_smoke, pos, dead_smoke.transform.rotation);
        Vector3 angles = a.transform.localEulerAngles;
        angles.y = UnityEngine.Random.Range(0, 360);
        a.transform.localEulerAngles = angles;
        a.GetComponent<AudioSource>().pitch=UnityEngine.Random.Range(0.6f, 1f);
        a.GetComponent<AudioSource>().volume=config_ui.config.sound;
        a.SetActive(true);
    }
    /// <summary>
    /// Takes the tree and the tank that felled it and sets the tree up as a falling, sounding
    /// object.
    /// </summary>
    public void tree_go_down(GameObject tree, Transform tank)
    {
        // With its collider off, the falling tree no longer takes part in collisions or raycasts.
        tree.GetComponent<Collider>().enabled=false;
        tree_c a = new tree_c();
        a.tree=tree;
        a.dir=(tree.transform.position - tank.position).normalized;
        // Scaling by a factor in [-0.5, 0.5] and renormalising only keeps or flips the
        // away-from-tank direction. A zero factor leaves just the sideways part.
        a.dir=a.dir * (0.5f - UnityEngine.Random.value);
        a.dir=a.dir.normalized;
        // Example: a tree straight ahead gives (0,0,1). A roll of 0.8 flips it to (0,0,-1). For an
        // unrotated tank, a roll of 0.25 then adds (0.5,0,0), which normalises to about
        // (0.45,0,-0.89).
        a.dir=a.dir + tank.right * (0.5f - UnityEngine.Random.value) * 2f;
        a.dir=a.dir.normalized;
        tree_array.push(a);
        tree.AddComponent(typeof(AudioSource));
        // A random clip is drawn from the whole array. An empty tree_sound array makes this index
        // fail.
        tree.GetComponent<AudioSource>().clip=tree_sound[UnityEngine.Random.Range(0, tree_sound.Length)];
        // The pitch ranges from 0.6 to 1.1.
        tree.GetComponent<AudioSource>().pitch=0.6f + UnityEngine.Random.value * 0.5f;
        tree.GetComponent<AudioSource>().volume=config_ui.config.sound;
        // The sound is fully 3D and stays at full volume within 10 units.
        tree.GetComponent<AudioSource>().minDistance=10f;
        tree.GetComponent<AudioSource>().spatialBlend=1;
        tree.GetComponent<AudioSource>().Play();
        // After 5 seconds the tree is destroyed, and Update then drops its entry.
        StartCoroutine_Auto(destroy_tree(tree));
    }
    public IEnumerator destroy_tree(GameObject tree)
    {
        yield return new WaitForSeconds(5);
        UnityEngine.Object.Destroy(tree);
    }
}
