/*
 * Controls the player's ship, raising onShipArrived whenever a flight ends. ShipSteering passes
 * true when the segments run out, and this class passes false on a crash, a thunder cloud or a
 * balloon. TransitionToState sets the state and keeps physics in step with it. Collisions and
 * environment triggers choose the sound and outcome, and the winning sequence makes the ship glow
 * and throws an anchor on a rope from the child RopeSpawn.
 */
using UnityEngine;
using System.Collections;

public class Ship : MonoBehaviour {

	/// <summary>
	/// True means the ship used up its path; every call in this class passes false.
	/// </summary>
	public delegate void OnShipArrived(bool outOfInstructions = false);
	public OnShipArrived onShipArrived;

	public enum State {
		Idle,
		Flying,
		Crashing,
		NotDetermined
	}

	public GameObject anchorPrefab;
	public ParticleSystem firstParticleSystem;
	public ParticleSystem secondParticleSystem;
	public Gradient winningGlowColorOverLifeTimeGradient;

	/// <summary>
	/// NotDetermined lasts only until Awake, where Configure moves the ship to Idle.
	/// </summary>
	private State _currentState = State.NotDetermined;
	private Rigidbody2D _body;
	private RopeSpawn _ropeSpawn;
	private GameObject _toolPool;
	private RandomShipSfx _randomSfx;
	private bool electrified;

	public State state {
		get {
			return _currentState;
		}
	}

	private void Awake() {
		_body = GetComponent<Rigidbody2D>();
		_ropeSpawn = GetComponentInChildren<RopeSpawn>();
		_randomSfx = GetComponent<RandomShipSfx>();
		Configure();
	}

	private void OnDestroy() {
		Destroy(_toolPool);
	}

	private void Configure() {
		// A separate scene object that parents ropes thrown from this ship; OnDestroy removes it
		// together with the ship.
		_toolPool = new GameObject();
		_toolPool.name = "Tool Pool";

		_body.velocity = new Vector2(0, 0);
		transform.rotation = Quaternion.identity;
		TransitionToState(State.Idle);
	}

	public void TransitionToState(State state) {
		_currentState = state;
		_randomSfx.SetState(_currentState);
		// Physics moves the body only while Flying or Crashing; in every other state it is
		// kinematic.
		_body.isKinematic = !(_currentState == State.Flying || _currentState == State.Crashing);

		if (_currentState == State.Crashing) {
			Crash();
		}
	}

	private void Crash() {
		// The impulse of (800, -800) shoves the ship right and down as it starts to fall.
		_body.AddForce(new Vector2(800, -800), ForceMode2D.Impulse);
		Animator anim = GetComponentInChildren<Animator>();
		if (anim != null) {
			anim.SetBool("Electrified", true);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		// Contacts are ignored once crashing, so the crash sound and callback are not repeated.
		if (_currentState == State.Crashing) return;

		// Terrain picks a ground or water sound from its material's layer, and terrain on any
		// other layer plays nothing. Any non-terrain object counts as ground.
		Ferr2DT_PathTerrain terrain = collision.gameObject.GetComponent<Ferr2DT_PathTerrain>();
		if (terrain != null) {
			int layer = terrain.TerrainMaterial.gameObject.layer;
			if (layer == LayerMask.NameToLayer("Ground")) {
				MusicPlayer.Instance.PlayCrash(MusicPlayer.Crash.Ground);
			}
			else if (layer == LayerMask.NameToLayer("Water")) {
				MusicPlayer.Instance.PlayCrash(MusicPlayer.Crash.Water);
			}
		}
		else {
			MusicPlayer.Instance.PlayCrash(MusicPlayer.Crash.Ground);
		}

		onShipArrived(false);
	}

	private void OnTriggerEnter2D(Collider2D other) {
		EnvironmentTrigger trigger = other.GetComponent<EnvironmentTrigger>();
		if (trigger != null) {
			HandleEnvironmentTrigger(trigger);
		}
	}

	private void HandleEnvironmentTrigger(EnvironmentTrigger trigger) {
		switch (trigger.type) {
		case EnvironmentTriggerType.ThunderCloud:
			// The electrified flag makes a thunder cloud count only once, even across repeated
			// trigger entries.
			if (!electrified) {
				electrified = true;
				Animator anim = GetComponentInChildren<Animator>();
				if (anim != null) {
					anim.SetBool("Electrified", true);
				}
				MusicPlayer.Instance.PlayCrash(MusicPlayer.Crash.Thunder);
				onShipArrived(false);
			}
			break;
		case EnvironmentTriggerType.Balloon:
			onShipArrived(false);
			break;
		case EnvironmentTriggerType.Wind:
			WindRenderer windRenderer = trigger.gameObject.GetComponent<WindRenderer>();
			windRenderer.OnSlipstreamEnter();
			break;
		default:
			print("Entered unknown environment trigger!");
			break;
		}
	}

	public IEnumerator Poof() {
		// Boosts the first particle system to start speed 1.5 and emission rate 200 for 0.3 s,
		// then restores the saved speed and rate.
		float speed = firstParticleSystem.startSpeed;
		ParticleSystem.EmissionModule emission = firstParticleSystem.emission;
		ParticleSystem.MinMaxCurve rate = emission.rate;
		firstParticleSystem.startSpeed = 1.5f;
		emission.rate = 200;
		yield return new WaitForSeconds(0.3f);
		firstParticleSystem.startSpeed = speed;
		emission.rate = rate;
	}

	public delegate void WinningSequenceCompletion();
	public IEnumerator WinningSequence(WinningSequenceCompletion completion) {
		WinningGlow();
		// Waits for the anchor's throw, aimed 0.2 left of and 4 units below the ship, before
		// calling completion.
		yield return StartCoroutine(ThrowAnchor(transform.position + new Vector3(-0.2f, -4.0f, 0)));
		completion();
	}

	private void WinningGlow() {
		secondParticleSystem.startLifetime = 3;
		secondParticleSystem.startSpeed = 8;
		secondParticleSystem.startSize = 13;

		Color color = secondParticleSystem.startColor;
		color.a = 0.35f;
		secondParticleSystem.startColor = color;

		ParticleSystem.ShapeModule shape = secondParticleSystem.shape;
		shape.radius = 10;

		ParticleSystem.EmissionModule emission = secondParticleSystem.emission;
		emission.rate = 10;

		ParticleSystem.SizeOverLifetimeModule sizeOverTime = secondParticleSystem.sizeOverLifetime;
		sizeOverTime.enabled = true;

		ParticleSystem.ColorOverLifetimeModule colorOverTime = secondParticleSystem.colorOverLifetime;
		colorOverTime.enabled = true;
		colorOverTime.color = winningGlowColorOverLifeTimeGradient;
	}

	private IEnumerator ThrowAnchor(Vector3 destination) {
		// The anchor is roped while still in flight, with waitUntilGrounded set so the rope keeps
		// growing until it lands. The returned enumerator is the anchor's own Throw routine.
		GameObject anchor = Instantiate(anchorPrefab, _ropeSpawn.transform.position, _ropeSpawn.transform.rotation);
		_ropeSpawn.GenerateRope(anchor.GetComponent<Rigidbody2D>(), _toolPool.transform, true);
		Anchor anchorComponent = anchor.GetComponent<Anchor>();
		return anchorComponent.Throw(destination, transform);
	}

	public void DetachRope() {
		_ropeSpawn.DetachRope();
	}

	private void SoundHorn() {
		SnowBlocks snowBlocks = FindObjectOfType<SnowBlocks>();
		if (snowBlocks != null) {
			float distance = Vector2.Distance(transform.position, snowBlocks.transform.position);
			// Snow blocks break only within 70 units of the ship.
			if (distance <= 70) {
				snowBlocks.Break();
			}
		}
	}
}
