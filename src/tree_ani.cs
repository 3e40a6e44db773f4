/*
 * Topples a tree away from a hit point with accelerating rotation, then sinks it into the ground.
 * tree_go_down starts this only once and destroys the object five seconds later.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// This class is responsible for the tree shot down animation
/// </summary>
[System.Serializable]
public class tree_ani : MonoBehaviour
{
    public bool is_down;
    public Vector3 down_dir;
    public float rand_dir;
    public float down_speed;
    public bool finished;

    public void Update()
    {
        if (is_down == true && finished == false)
        {
            // down_speed grows by 1.4 times its value per second, roughly exponentially: 15
            // becomes about 60 after one second.
            down_speed = down_speed + Time.deltaTime * down_speed * 1.4f;
            // Tips about the world axis down_dir, with rand_dir giving a random sign, while also
            // spinning 75 degrees per second around the tree's own up axis.
            transform.Rotate(new Vector3(down_dir.x, down_dir.y, down_dir.z) * Time.deltaTime * down_speed * rand_dir, Space.World);
            transform.Rotate(Vector3.up * Time.deltaTime * 75);
            // True once the tree's up axis points below horizontal; from then on it sinks one unit
            // per second.
            if (transform.position.y > (transform.up * 4 + transform.position).y)
            {
                finished = true;
            }
        }
        else if (is_down == true && finished == true)
        {
            Vector3 ud = transform.position;
            ud.y = transform.position.y - Time.deltaTime;
            transform.position = ud;
        }

    }

    public void tree_go_down(Vector3 pos)
    {
        if (is_down == false)
        {
            is_down = true;
            // Horizontal direction from the hit point to the tree.
            down_dir = (transform.position - new Vector3(pos.x, transform.position.y, pos.z)).normalized;
            down_speed = Random.Range(11.7f, 19.6f);
            rand_dir = Random.value;
            if (rand_dir <= 0.5f)
            {
                rand_dir = -1;
            }
            else
            {
                rand_dir = 1;
            }
            // Disabling the collider keeps later shots from hitting a falling tree.
            GetComponent<Collider>().enabled = false;
            StartCoroutine(tree_die());
        }
    }

    public IEnumerator tree_die()
    {
        yield return new WaitForSeconds(5);
        Destroy(gameObject);
    }
}
