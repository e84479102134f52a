/*
 * Spawns a rope from this object to a destination body and ties the two with a DistanceJoint2D,
 * which stays disabled until the rope is complete. GenerateRope either builds every link at once,
 * or, when asked to wait, leaves FixedUpdate to lengthen the rope each physics step until the
 * destination's Anchor reports grounded.
 */
using UnityEngine;

public class RopeSpawn : MonoBehaviour {

	public GameObject ropePrefab;

	private DistanceJoint2D _distanceJoint;
	private Rigidbody2D _body;
	public Rope _rope;
	private bool _generate;
	private Rigidbody2D _destination;

	private void Awake() {
		_distanceJoint = GetComponent<DistanceJoint2D>();
		_distanceJoint.enabled = false;
		_body = GetComponent<Rigidbody2D>();
	}

	private void FixedUpdate() {
		if (_generate) {
			Rigidbody2D lastBody = _rope.links.Count == 0 ? _body : _rope.links[_rope.links.Count - 1].GetComponent<Rigidbody2D>();
			if (!_destination.GetComponent<Anchor>().grounded) {
				// The target is where the anchor will be one step ahead, so the rope is never
				// shorter than the flying anchor's next position. The loop depends on each
				// GenerateLink call increasing length.
				Vector2 nextPosition = new Vector2(_destination.position.x, _destination.position.y) + _destination.velocity*Time.deltaTime;
				float distance = Vector2.Distance(transform.position, nextPosition);
				while (_rope.length < distance) {
					_rope.GenerateLink(lastBody);
					_rope.AttachFinalLink(_destination);
				}
			}
			else {
				_generate = false;
				_distanceJoint.connectedBody = _destination;
				_distanceJoint.enabled = true;
			}
		}
	}

	public void GenerateRope(Rigidbody2D destination, Transform parent, bool waitUntilGrounded) {
		_rope = Instantiate(ropePrefab, transform.position, Quaternion.identity).GetComponent<Rope>();
		_rope.transform.SetParent(parent);
		_destination = destination;
		// Parenting the destination under the rope makes it move with the rope's transform.
		_destination.transform.SetParent(_rope.transform);
		if (waitUntilGrounded) {
			_generate = waitUntilGrounded;
		}
		else {
			Rigidbody2D prevBody = _rope.links.Count == 0 ? _body : _rope.links[_rope.links.Count - 1].GetComponent<Rigidbody2D>();
			float distance = Vector2.Distance(transform.position, _destination.transform.position);
			while (_rope.length < distance) {
				_rope.GenerateLink(prevBody);
			}
			_distanceJoint.connectedBody = _destination;
			_distanceJoint.enabled = true;
			_rope.AttachFinalLink(_destination);
		}
	}

	public void DetachRope() {
		if (_rope != null) {
			// The joint is released before the rope detaches, so it no longer holds the
			// destination at a fixed distance.
			_distanceJoint.enabled = false;
			_distanceJoint.connectedBody = null;
			_rope.Detach();
		}
	}
}
