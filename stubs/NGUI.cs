// Stand-in for the NGUI widgets the scripts use. Widgets keep their values; UIGrid, when enabled,
// orders its children by name and then disables itself; UIButtonActivate, on a button, shows its
// target when clicked; a click (OnClick) reaches a button only while the scene's UICamera is enabled,
// which the host checks.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UIProgressBar : UIWidget
{
	float current;
	/// <summary>The bar's fill, kept between 0 and 1.</summary>
	public float value { get => current; set => current = Mathf.Clamp01(value); }
}

public class UISlider : UIProgressBar { }

public class UITweener : MonoBehaviour
{
	public float factor;
	public bool playing;
	public void ResetToBeginning() { factor = 0; }
	public void PlayForward() { playing = true; }
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100;
	public void Update()
	{
		var children = transform.Cast<Transform>().OrderBy(t => t.name, System.StringComparer.InvariantCulture).ToList();
		for (int i = 0; i < children.Count; i++)
		{
			transform.children.Remove(children[i]);
			transform.children.Add(children[i]);
			children[i].localPosition = new Vector3(0, -i * cellHeight, 0);
		}
		enabled = false;
	}
}

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;
	public void OnClick() { if (target) target.SetActive(state); }
}

public class UICamera : MonoBehaviour { }
