/*
 * Keeps a pool of 20 direction markers cloned from the template ez under the template's parent,
 * one marker per slot of mark_con.enemy_all. Each frame every marker is aimed at its enemy, parked
 * when that enemy is missing or lies almost straight ahead or behind, and shrunk to 0.3 while
 * cam_con.in_aim is set.
 */
using UnityEngine;

[System.Serializable]
public class dir_mark : MonoBehaviour {

	public mark_con mark_con;
	public GameObject ez;
	public GameObject[] dir_mark_all;
	public float dot_value;
	public cam_con cam_con;

	public virtual void Start () {
		dir_mark_all = new GameObject[20];
		for(int i=0;i<20;i++){
			dir_mark_all[i] = (GameObject)Instantiate(ez,ez.transform.position,ez.transform.rotation);
			dir_mark_all[i].transform.parent = ez.transform.parent;
			dir_mark_all[i].transform.localScale = ez.transform.localScale;
			dir_mark_all[i].SetActive(true);
		}
		ez.SetActive(false);
	}

	public virtual void Update () {
		for(int i=0;i<dir_mark_all.Length;i++){
			// Enemies past slot 20 get no marker, and markers past the end of enemy_all stay
			// parked.
			if(i < mark_con.enemy_all.Length && mark_con.enemy_all[i]){
				dir_mark_all[i].transform.forward = (mark_con.enemy_all[i].transform.position + Vector3.up * 3 - (transform.position + transform.forward * 1)).normalized;
				dot_value = Vector3.Dot(dir_mark_all[i].transform.forward,transform.forward);
				// An absolute dot above 0.98 means the marker points within about 11.5 degrees of
				// the facing axis, forward or backward, so it is moved to local y 700.
				if(dot_value > 0.98f || dot_value < -0.98f)
					dir_mark_all[i].transform.localPosition = new Vector3(0,700,0);
				else{
					Vector3 pos = Vector3.zero;
					pos.z = 0.5f;
					dir_mark_all[i].transform.localPosition = pos;
				}
			}else
				dir_mark_all[i].transform.localPosition = new Vector3(0,700,0);

			if(cam_con.in_aim)
				dir_mark_all[i].transform.localScale = new Vector3(0.3f,0.3f,0.3f);
			else
				dir_mark_all[i].transform.localScale = new Vector3(1,1,1);
		}
	}
}
