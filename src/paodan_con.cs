/*
 * Moves a projectile along its facing at a fixed speed for lifetime seconds, then destroys it 2.2
 * s after it stops. A separate coroutine fades its tint in steps.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class paodan_con : MonoBehaviour {
	public float lifetime;
	public float speed = 800;
	public float start_time ;
	public IEnumerator  Start (){
		
		// Update compares against this to stop movement; destruction follows lifetime + 2.2 s
		// after start.
		start_time = Time.time;
		yield return  new WaitForSeconds(lifetime);
		
		
		yield return new WaitForSeconds(0.2f);
		
		
		
		yield return new WaitForSeconds(2);
		Destroy(gameObject);
	}
	
	public void Update (){
		// After lifetime ends the object stays in place, still present, until it is destroyed.
		if(Time.time-start_time < lifetime)transform.Translate(transform.forward *speed*Time.deltaTime , Space.World);
	}
	
	/// <summary>
	/// Must be started as a coroutine. It steps the _TintColor alpha 1 → 0.7 → 0.4 → 0.2 → 0 at 0.4
	/// s intervals, about 1.6 s in all.
	/// </summary>
	public IEnumerator  change_alpha (){
		Color color_a = new Color();
		
		color_a = new Color(1,1,1,1.0f);
		GetComponent<Renderer>().material.SetColor("_TintColor" , color_a);
		yield return new WaitForSeconds(0.4f);
		
		color_a = new Color(1,1,1,0.7f);
		GetComponent<Renderer>().material.SetColor("_TintColor" , color_a);
		yield return new WaitForSeconds(0.4f);
		
		color_a = new Color(1,1,1,0.4f);
		GetComponent<Renderer>().material.SetColor("_TintColor" , color_a);
		yield return new WaitForSeconds(0.4f);
		
		color_a = new Color(1,1,1,0.2f);
		GetComponent<Renderer>().material.SetColor("_TintColor" , color_a);
		yield return new WaitForSeconds(0.4f);
		
		color_a = new Color(1,1,1,0.0f);
		GetComponent<Renderer>().material.SetColor("_TintColor" , color_a);
	}
}
