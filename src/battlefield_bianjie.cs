using UnityEngine;
using System;

/// <summary>
/// The battlefield's top-down boundary; tank_born points it at the player's tank.
/// </summary>
[Serializable]
public class battlefield_bianjie : MonoBehaviour {
	public Transform player;

	public virtual void Main () {

	}
}
