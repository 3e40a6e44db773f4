/*
 * Forwards a click to receiver by sending the method named func with the integer values.
 */
using UnityEngine;
using System;

[Serializable]
public class ui_message : MonoBehaviour {
	public GameObject receiver;
	public string func;
	public int values;
	public virtual void OnClick () {
		 receiver.SendMessage(func, values, SendMessageOptions.DontRequireReceiver);
	}


	public virtual void Main () {
		
	}
}
