/*
 * Self-removing effect: destroys its GameObject life seconds after Start. An optional light fades
 * out within 0.2 seconds. An optional particle system stops emitting 3 seconds before removal, so
 * its existing particles can finish.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class particle_con : MonoBehaviour
{
    public float life;
    public Light p_light;
    public ParticleSystem particle;
    public particle_con()
    {
        // The default lifetime is 4 seconds.
        life = 4;
    }
    public void Start()
    {
        UnityEngine.Object.Destroy(gameObject, life);
        if (p_light)
        {
            StartCoroutine_Auto(turn_off_light());
        }
        if (particle)
        {
            StartCoroutine_Auto(turn_off_particle());
        }
    }
    public IEnumerator turn_off_light()
    {
        yield return new WaitForSeconds(0.05f);
        // Example: an intensity of 8 goes to 4, 2 and 1, then 0.
        p_light.intensity*=0.5f;
        yield return new WaitForSeconds(0.05f);
        p_light.intensity*=0.5f;
        yield return new WaitForSeconds(0.05f);
        p_light.intensity*=0.5f;
        yield return new WaitForSeconds(0.05f);
        p_light.intensity=0f;
    }
    public IEnumerator turn_off_particle()
    {
        // With the default life of 4, emission stops after 1 second.
        yield return new WaitForSeconds(life - 3);
        particle.Stop();
    }
}
