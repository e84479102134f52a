/*
 * Invokes didTrigger once, when a Player-tagged collider enters this 2D trigger. Configure re-arms
 * it.
 */
using UnityEngine;

public class StartTrigger : MonoBehaviour {

	public delegate void StartTriggerDidTrigger();

	public StartTriggerDidTrigger didTrigger;

	bool hasTriggered;

	void OnTriggerEnter2D(Collider2D other) {
		// A missing callback does not consume the single trigger.
		if (!this.hasTriggered && this.didTrigger != null && other.tag == "Player") {
			this.hasTriggered = true;
			this.didTrigger();
		}
	}

	public void Configure() {
		this.hasTriggered = false;
	}
}
