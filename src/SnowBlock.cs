/*
 * A physics block that remembers its starting pose, so Configure can put it back frozen. While
 * falling, it freezes itself once it leaves the camera's wider neighbourhood.
 */
using UnityEngine;


public class SnowBlock : MonoBehaviour {
  [HideInInspector]
	public Rigidbody2D body;

	Camera _camera;
  Vector3 _spawnPosition;
  Quaternion _spawnRotation;

	void Start () {
    _spawnPosition = transform.position;
    _spawnRotation = transform.rotation;
    body = GetComponent<Rigidbody2D>();
	}

	void Update () {
    if (!body.isKinematic) {
      if (_camera == null) {
        _camera = Camera.main;
      }

      Vector3 screenPos = _camera.WorldToViewportPoint(transform.position);
      // Viewport coordinates run from 0 to 1 on screen, so this allows a full screen's margin on
      // each side; for example, x -1.2 counts as offscreen.
      bool isOffscreenX = screenPos.x < -1f || screenPos.x > 2f;
      bool isOffscreenY = screenPos.y < -1f || screenPos.y > 2f;
      bool isOffscreen = isOffscreenX || isOffscreenY;
      if (isOffscreen) {
        body.isKinematic = true;
      }
    }
  }

	public void Configure () {
		body.isKinematic = true;
		body.velocity = Vector2.zero;
		body.angularVelocity = 0f;
		transform.position = _spawnPosition;
		transform.rotation = _spawnRotation;
	}
}
