// Stands in for NGUI's SpringPosition (NGUI, the UI library the game was built with, is not here).
// While enabled it pulls the object's local position towards 'target', faster with a larger strength,
// and stops (disables itself) once it is there.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		Transform t = transform;
		Vector3 pos = Vector3.Lerp(t.localPosition, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		if ((pos - target).sqrMagnitude < 0.0001f)
		{
			pos = target;
			enabled = false;
		}
		t.localPosition = pos;
	}
}
