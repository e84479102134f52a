/*
 * Flies an anchor to a point and can later pin it to another body with a 2D fixed joint. Throw
 * spawns a sound parented to the ship, makes the body kinematic so physics stops moving it, and
 * stamps the start time. It then returns the movement enumerator, which the caller must run as a
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class Anchor : MonoBehaviour
{
	[HideInInspector]
	public bool grounded;
	
	public GameObject throwAnchorSoundPrefab;

	private GameObject _throwAnchorSoundEffect;
	private FixedJoint2D _fixedJoint;
	private Collider2D _collider;
	private float startTime;
	private float duration = 7.0f;
	
	private void Awake()
	{
		_fixedJoint = GetComponent<FixedJoint2D>();
		_collider = GetComponent<Collider2D>();
		grounded = false;
	}

	public void AttachOn(Rigidbody2D otherBody, bool disableCollider)
	{
    	_collider.enabled = !disableCollider;
		_fixedJoint.connectedBody = otherBody;
		_fixedJoint.enabled = true;
	}

	public IEnumerator Throw(Vector3 destination, Transform ship)
	{
		ActivateSoundEffect(ship);
		
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		body.isKinematic = true;
		startTime = Time.time;
		return MoveToDestination(destination);
	}

    private IEnumerator MoveToDestination(Vector3 destination)
    {
        var distance = Vector3.Distance(transform.position, destination);
        while (distance >= 0.1f)
        {
            // t reaches 1 after duration seconds. Lerping from the current position closes the
            // fraction t of the remaining gap each frame, so 3.5 s in it closes half of it.
            // grounded turns true once the anchor is within 0.1 units.
            var t = (Time.time - startTime) / duration;
            transform.position = Vector3.Lerp(transform.position, destination, t);
            distance = Vector3.Distance(transform.position, destination);
            yield return null;
        }
        grounded = true;
    }

	private void ActivateSoundEffect(Transform ship)
	{
		_throwAnchorSoundEffect = Instantiate(throwAnchorSoundPrefab, transform.position, Quaternion.identity);
		_throwAnchorSoundEffect.transform.SetParent(ship);
	}
}
