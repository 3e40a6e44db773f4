using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class config_c {
	public int control_style = 0; // 0 - camera relative , 1 - stick snaps to forward / reverse
	public int invert_x = 1;
	public int invert_y = 1;
	public float control_sensitivity = 5;
	public float sound = 1;
}

/// <summary>
/// Holds the settings every scene reads. The static config is read from PlayerPrefs the first time
/// any script touches it, so it is set before any reader; setting need_update saves it.
/// </summary>
[Serializable]
public class config_ui : MonoBehaviour {

	static public config_c config = read_config();

	[HideInInspector] public bool need_update;

	public virtual void Awake () {
		config = read_config();
	}

	public static config_c read_config () {
		string str = PlayerPrefs.GetString("config");
		// No stored settings means the defaults.
		if (str.Length < 2) return new config_c();
		return JsonConvert.DeserializeObject<config_c>(str);
	}

	public virtual void Update () {
		if (need_update) {
			need_update = false;
			PlayerPrefs.SetString("config", JsonConvert.SerializeObject(config));
		}
	}

	public virtual void Main () {

	}
}
