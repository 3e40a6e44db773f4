// Stand-in for the TOD_Sky sky asset: the day cycle's hour is the only value the scripts set.
using UnityEngine;

public class TOD_CycleParameters
{
	public float Hour = 12;
}

public class TOD_Sky : MonoBehaviour
{
	public TOD_CycleParameters Cycle = new TOD_CycleParameters();
}
