/*
 * Drives an orthographic 2D camera. Each LateUpdate it eases toward a target on the vertical axis
 * while keeping its view inside a box collider's bounds. A coroutine can instead frame the span
 * between two checkpoints, and ZoomToFitPointOfInterest centers between the target and a point of
 * interest and zooms to fit both. All these paths share the same SmoothDamp velocity fields, so
 * running them in the same frame makes them pull on one velocity.
 */
using UnityEngine;
using System.Collections;

public class CameraFollow : MonoBehaviour {

	/// <summary>
	/// Velocity state that Mathf.SmoothDamp carries between calls for orthographic size.
	/// </summary>
	float _zoomVelocity;

	[HideInInspector]
	public Transform target;
	public float distance;

	[HideInInspector]
	public BoxCollider2D bounds;
	[HideInInspector]
	public Transform pointOfInterest;

	Camera _camera;
	IEnumerator _panRoutine;
	IEnumerator _zoomRoutine;

	public Vector2 minInset = Vector2.zero;
	public Vector3 maxInset = Vector2.zero;

	public Vector2 followOffset = Vector2.zero;
	public float followDampTime = 0.25f;
	public float zoomDampTime = 1f;

	public float minOrthographicSize = 15f;

	Vector3 _targetVelocity = Vector3.zero;

	void Awake() {
		_camera = GetComponent<Camera>();
	}

	void LateUpdate() {
		UpdateForTarget();
	}

	void UpdateForTarget() {
		if (target == null) {
			return;
		}

		// Only y follows the target, because x and z are copied from the camera. y is clamped so
		// the half-height stays inside bounds: for bounds 0..100 and size 15, y ranges over
		// 15..85.
		Vector3 position = target.transform.position;
		position.z = _camera.transform.position.z;
		position.x = _camera.transform.position.x;
		position.y = Mathf.Clamp(position.y, bounds.bounds.min.y + _camera.orthographicSize, bounds.bounds.max.y - _camera.orthographicSize);

		_camera.transform.position = Vector3.SmoothDamp(
			_camera.transform.position,
			position,
			ref _targetVelocity,
			followDampTime
		);
	}

	void ZoomToFitPointOfInterest() {
		float distance = Vector2.Distance(pointOfInterest.transform.position, target.transform.position);
		float visibleWidth = _camera.orthographicSize * _camera.aspect;

		Vector3 targetPosition = Vector3.Lerp(target.transform.position, pointOfInterest.transform.position, 0.5f);
		targetPosition.x = Mathf.Clamp(targetPosition.x, bounds.bounds.min.x + visibleWidth, bounds.bounds.max.x - visibleWidth);
		// Keeps the view's bottom edge at or above world y 0.
		targetPosition.y = Mathf.Max(targetPosition.y, _camera.orthographicSize);
		targetPosition.z = _camera.transform.position.z;

		// Turns the horizontal gap into a vertical half-extent by dividing by aspect.
		float verticalDistance = distance / _camera.aspect;
		// Also capping size by the center's height keeps the view's bottom from dropping below y
		// 0.
		float nonEmbiggenedSize = Mathf.Min(verticalDistance, targetPosition.y);
		float worthyOrthographicSize = Mathf.Max(nonEmbiggenedSize, minOrthographicSize);

		_camera.orthographicSize = Mathf.SmoothDamp(
			_camera.orthographicSize,
			worthyOrthographicSize,
			ref _zoomVelocity,
			followDampTime
		);

		_camera.transform.position = Vector3.SmoothDamp(
			_camera.transform.position,
			targetPosition,
			ref _targetVelocity,
			followDampTime * 3f
		);
	}

	public delegate void Completion();

	public IEnumerator ZoomToFitCheckpoints(Checkpoint[] checkpoints, bool animated, Completion completion) {
		Checkpoint startCheckpoint = checkpoints[0];
		Checkpoint endCheckpoint = checkpoints[1];
		float checkpointWidth = endCheckpoint.transform.position.x - startCheckpoint.transform.position.x;

		float cameraWidth = checkpointWidth + minInset.x + maxInset.x;
		// orthographicSize is half the view height. Checkpoints at 0 and 40 with insets of 5 give
		// a width of 50, and at aspect 2 the size is 12.5.
		float orthoTarget = cameraWidth / _camera.aspect / 2f;

		Vector3 cameraTarget = _camera.transform.position;
		cameraTarget.y = orthoTarget - orthoTarget / 3.38326f;
		cameraTarget.x = Mathf.Lerp(
			startCheckpoint.transform.position.x - minInset.x,
			endCheckpoint.transform.position.x + maxInset.x,
			0.5f
		);

		if (animated) {
			float distance = Vector2.Distance(_camera.transform.position, cameraTarget);
			// Stops within 0.1 units in x and y, one step per frame. Size is not checked here, so
			// it may still be easing.
			while (distance > 0.1f) {
				_camera.orthographicSize = Mathf.SmoothDamp(
					_camera.orthographicSize,
					orthoTarget,
					ref _zoomVelocity,
					followDampTime
				);
				_camera.transform.position = Vector3.SmoothDamp(
					_camera.transform.position,
					cameraTarget,
					ref _targetVelocity,
					followDampTime
				);

				distance = Vector2.Distance(_camera.transform.position, cameraTarget);

				yield return null;
			}
		} else {
			_camera.orthographicSize = orthoTarget;
			_camera.transform.position = cameraTarget;
		}

		// Called once, after either the animated or the instant path.
		if (completion != null) {
			completion();
		}
	}

	public float GetFieldOfView() {
		float vertical = this._camera.orthographicSize;
		float distance = Mathf.Abs(this._camera.transform.position.z);

		// Half-height over camera depth gives the half-angle, which is doubled. A size of 10 at z
		// = -10 gives 90 degrees.
		float angle = Mathf.Atan(vertical/distance) * Mathf.Rad2Deg * 2;
		return angle;
	}
}
