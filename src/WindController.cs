/*
 * Turns off an area effector and its wind renderer when an object tagged RollingStone enters the
 * trigger. Configure turns both back on.
 */
using UnityEngine;

public class WindController : MonoBehaviour
{
	public AreaEffector2D areaEffector;
	public WindRenderer windRenderer;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "RollingStone")
		{
			areaEffector.enabled = false;
			windRenderer.enabled = false;
		}
	}

	public void Configure()
	{
		areaEffector.enabled = true;
		windRenderer.enabled = true;
	}
}
