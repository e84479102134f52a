/*
 * Moves its object in a repeating glide from its starting spot toward a point 10 units left and 2
 * units up. After each pass it jumps back and glides again, until Stop has been called; then it
 * destroys itself.
 */
using System.Collections;
using UnityEngine;

public class CutAnimation : MonoBehaviour {

	private Vector3 _originPosition;
	private Vector3 _target;
	private IEnumerator _animationRoutine;
	private bool _animate = true;

	private void Start () {
		_originPosition = transform.position;
		_target = transform.position;
		_target.x -= 10;
		_target.y += 2;
		_animationRoutine = Animate();
		StartCoroutine(_animationRoutine);
	}

	public void Stop() {
		_animate = false;
	}

	private IEnumerator Animate() {
		float distance = Vector2.Distance(transform.position, _target);

		while (distance >= 0.1f) {
			// Each frame covers 10 × deltaTime of the remaining gap, so the glide slows as it
			// nears the target. The loop ends once the XY gap is under 0.1.
			transform.position = Vector3.Lerp(transform.position, _target, 10 * Time.deltaTime);
			distance = Vector2.Distance(transform.position, _target);
			yield return null;
		}

		// Stop is only read here, so a pass that is already running always finishes before the
		// object is destroyed.
		if (_animate) {
			StartCoroutine(ResetIn(1.5f));
		}
		else {
			StartCoroutine(DestroyIn(1f));
		}
	}

	private IEnumerator ResetIn(float seconds) {
		yield return new WaitForSeconds(seconds);
		transform.position = _originPosition;
		_animationRoutine = Animate();
		StartCoroutine(_animationRoutine);
	}

	private IEnumerator DestroyIn(float seconds) {
		StopCoroutine(_animationRoutine);
		yield return new WaitForSeconds(seconds);
		Destroy(gameObject);
	}
}
