/*
 * Waits 1 s, then loads the scene named by the static levelname, which callers set before loading
 * this scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class loading : MonoBehaviour
{
    [System.NonSerialized]
    public static string levelname;

	// Use this for initialization
	public IEnumerator Start ()
    {
        yield return new WaitForSeconds(1);
        Application.LoadLevel(levelname);
	}

    public void Main()
    {
    }
}
