/*
 * Moves two snow objects sideways to just beyond the left and right edges of the main camera's
 * view, keeping their y and z.
 */
using UnityEngine;

public class IntroArrangement : MonoBehaviour
{
	public Transform leftSnow;
	public Transform rightSnow;

	private void Start()
	{
		Camera camera = Camera.main;
		
		// Summing absolute z values gives the view depth when camera and snow sit on opposite
		// sides of z = 0, e.g. camera at -10 and snow at 0 give 10.
		var z = Mathf.Abs(leftSnow.position.z) + Mathf.Abs(camera.transform.position.z);
		var bottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, z));
		Vector3 leftSnowPosition = leftSnow.position;
		leftSnowPosition.x = bottomLeft.x - 0.5f;
		leftSnow.position = leftSnowPosition;
		
		var bottomRight = camera.ViewportToWorldPoint(new Vector3(1, 0, z));
		Vector3 rightSnowPosition = rightSnow.position;
		rightSnowPosition.x = bottomRight.x + 0.5f;
		rightSnow.position = rightSnowPosition;
	}
}
