/*
 * Measures the frame rate on unscaled real time and shows it in a hidden on-screen text object
 * that it creates only when first needed. Start also forces a full-screen resolution 720 pixels
 * high. Update counts frames and, about once per updateInterval, writes the average and the frame
 * time, then restarts the count.
 */
using UnityEngine;
using System;
using UnityScript.Lang;
using System.Linq;

[Serializable]
[ExecuteInEditMode]
public class ShowFps : MonoBehaviour {
	private GUIText gui;
	private float updateInterval = 1.0f;
	private double lastInterval;
	private int frames = 0;
	
	public virtual void Start () {
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
		
		// Keeps the aspect ratio at 720 rows. For example, 1920x1080 gives 1920*720.1/1080 =
		// 1280.1, which truncates to 1280.
		int tempWidth = (int)(Screen.width * (720.1f / Screen.height));
		print(tempWidth);
		Screen.SetResolution(tempWidth, 720, true);
	}
	
	public virtual void OnDisable () {
		if (gui)
			DestroyImmediate (gui.gameObject);
	}
	
	public virtual void Update () {
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval) {
			if (!gui) {
				GameObject go = new GameObject("FPS Display", typeof(GUIText));
				go.hideFlags = HideFlags.HideAndDontSave;
				go.transform.position = new Vector3(0,0,0);
				gui = go.GetComponent<GUIText>();
				gui.pixelOffset = new Vector2(5,55);
			}
			// This is the average over the interval just ended. For example, 61 frames over 1.01 s
			// gives 60.40 FPS and 16.6 ms.
			float fps = (float)(frames / (timeNow - lastInterval));
			float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
			gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS";
			frames = 0;
			lastInterval = timeNow;
		}
	}
	
	public virtual void Main () {
		
	}
}
