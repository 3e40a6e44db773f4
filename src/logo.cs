/// <summary>
/// After a two-second wait, chooses the help or main level and records it in loading.levelname
/// before switching to the loading scene.
/// </summary>
[System.Serializable]
public class logo : UnityEngine.MonoBehaviour
{
    public virtual System.Collections.IEnumerator Start()
    {
        yield return new UnityEngine.WaitForSeconds(2f);
        // GetInt returns 0 when no "help" key is stored, so a run without that key goes to help.
        if (UnityEngine.PlayerPrefs.GetInt("help") == 0)
        {
            loading.levelname = "help";
        }
        else
        {
            loading.levelname = "main";
        }
        UnityEngine.Application.LoadLevel("loading");
    }

    public virtual void Main()
    {
    }
}
