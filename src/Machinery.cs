/*
 * Pushes a rigidbody along a direction for a set time, with an optional sound attached to the
 * object. ApplyForce starts the push only when a Rigidbody2D is present.
 */
using System.Collections;
using UnityEngine;

public class Machinery : MonoBehaviour
{
    public MachineType type;
	public float lifetime;
	public Vector2 direction = Vector2.right;
	
	public ForceMode2D forceMode;
	public float strength;
	
	public GameObject soundPrefab;
	
	private GameObject _soundEffect;
	private Rigidbody2D _body;
	
	private void Awake()
	{
		_body = GetComponent<Rigidbody2D>();
	}
	
	public void ApplyForce()
	{
		if (_body)
		{
			 StartCoroutine(Activate());
		}
	}
	
	private IEnumerator Activate()
	{
		ActivateSoundEffect();
		
		float currentTime = 0.0f;
		while (currentTime <= lifetime)
		{
			currentTime += Time.deltaTime;
			// The direction is turned by the body's rotation in degrees, so it follows the body:
			// right at 90° becomes up. The force is added once per physics step until lifetime
			// seconds have built up.
			var baseDirection = Quaternion.Euler(0, 0, _body.rotation) * direction;
			var force = baseDirection * strength;
			_body.AddForce(force, forceMode);
			yield return new WaitForFixedUpdate();
		}
	}
	
	private void ActivateSoundEffect()
	{
		if (soundPrefab == null)
		{
			return;
		}
		_soundEffect = Instantiate(soundPrefab, transform.position, Quaternion.identity);
		_soundEffect.transform.SetParent(transform);
	}
}

public enum MachineType
{
}
