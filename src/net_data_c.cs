/*
 * Serializable record of an account id, a name, a data string and device counters.
 */
using UnityEngine;
[System.Serializable]
public class net_data_c
{
public string account_id;
public string name;
public string data;
public int device_id;
public int total_device;
}
