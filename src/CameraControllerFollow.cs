/*
 * Each frame eases this object's CameraController toward the target's x and y with a 0.25 s
 * SmoothDamp, keeping the controller's own z. Awake passes the bounds to CameraController before
 * that component's Start copies them on to CameraFollow.
 */
using UnityEngine;

public class CameraControllerFollow : MonoBehaviour 
{
	public Transform target;
	public BoxCollider2D bounds;
	
	private CameraController _cameraController;
	private Vector3 _targetVelocity = Vector3.zero;
	
	private void Awake ()
	{
		_cameraController = GetComponent<CameraController>();
		_cameraController.bounds = bounds;
	}

	private void Update ()
	{
		Vector3 position = target.position;
		position.z = _cameraController.transform.position.z;
		
		_cameraController.transform.position = Vector3.SmoothDamp(_cameraController.transform.position, position, ref _targetVelocity, 0.25f);
	}
}
