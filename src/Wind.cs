/*
 * Pushes each listed body with a constant force every physics step, skipping missing or destroyed
 * bodies. It starts disabled, so other code must enable it. With the defaults, the force is (6000,
 * -600).
 */
using UnityEngine;

public class Wind : MonoBehaviour 
{
	private const float multiplier = 100f;
	public Vector2 direction = new Vector2(1, -0.1f);
	public float strength = 60;
	public float drag = 1f;

	public Rigidbody2D[] affectedBodies;

	private void Awake()
	{
		this.enabled = false;
	}

	void FixedUpdate ()
	{
		foreach (Rigidbody2D rb in affectedBodies)
		{
			if (rb)
			{
				var force = direction * strength * multiplier;
				rb.AddForce(force, ForceMode2D.Force);
			}
		}
	}
}
