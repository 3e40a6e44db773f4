/*
 * Empty component: its Start and Update do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class fire_trial_con : MonoBehaviour
{
    public void Start()
    {
    }
    public void Update()
    {
    }
}
