/*
 * Moves an object along a list of segments, one at a time, at twice the normal rate. After the
 * last segment it stops particle emission, fades its audio and destroys itself. It waits for the
 * longest particle lifetime first, so particles already emitted can finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Irrbloss : MonoBehaviour {

	public enum State {
		NotDetermined,
		Flying,
        Hiding,
	}


	public State currentState;

	[HideInInspector]
	public List<Segment> segments;

	private int _currentSegment;
	private float _progress;
	private float _lifetime;
	private AudioSource _audioSource;

	void Start () {
		this._audioSource = GetComponent<AudioSource>();
		var particles = GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in particles) {
			// The largest start lifetime among child particle systems sets the destroy delay used
			// when hiding.
			this._lifetime = Mathf.Max(this._lifetime, particle.startLifetime);
		}
	}

	void FixedUpdate () {
		if (this.currentState == State.Flying) {
			// Overshoot past 1 is dropped when moving to the next segment.
			if (this._progress >= 1f) {
				this._progress = 0f;
				++this._currentSegment;
			}

			// This state change and the audio fade happen only once, since FixedUpdate stops
			// moving the object once it is no longer flying.
			if (this._currentSegment >= this.segments.Count) {
                this.TransitionToState(State.Hiding);
                StartCoroutine(FadeOutAudio());
				return;
			}

			var segment = this.segments[this._currentSegment];
			transform.position = segment.PositionForProgress(this._progress);

			// The factor 2 halves each segment's time. A segment with duration 2 is crossed in
			// about 1 second.
			this._progress += (Time.deltaTime / segment.duration) * 2f;
		}
	}

    public void TransitionToState(State state) {
        this.currentState = state;
        if (this.currentState == State.Hiding) {
            var particles = GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles) {
                var emission = particle.emission;
                emission.rate = 0f;
            }

            Destroy(gameObject, this._lifetime);
        }
    }

    private IEnumerator FadeOutAudio() {
        int target = 0;
        // Lowers the volume by 0.05 per frame, so full volume fades out in about 20 frames.
        while (this._audioSource.volume > target) {
            this._audioSource.volume -= 0.05f;
            yield return null;
        }
    }
}
