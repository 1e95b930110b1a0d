// Stand-in for SpringPosition (NGUI 3.0.x): moves its object towards a target position each frame with a
// spring-like ease (strength per second), then disables itself once there.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;

	/// <summary>Starts (or retargets) the spring on the object and enables it.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (ignoreTimeScale && Time.timeScale > 0f) dt = dt / Time.timeScale;
		Vector3 current = worldSpace ? transform.position : transform.localPosition;
		float k = 1f - (float)System.Math.Exp(-strength * dt);
		Vector3 next = Vector3.Lerp(current, target, k);
		if ((next - target).magnitude < 0.001f) {
			next = target;
			enabled = false;
		}
		if (worldSpace) transform.position = next;
		else transform.localPosition = next;
	}
}
