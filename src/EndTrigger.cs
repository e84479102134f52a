/*
 * Invokes didTrigger once, when a Player-tagged collider leaves this 2D trigger. Configure re-arms
 * it.
 */
using UnityEngine;

public class EndTrigger : MonoBehaviour {

	public delegate void EndTriggerDidTrigger();

	public EndTriggerDidTrigger didTrigger;

	bool hasTriggered;

	void OnTriggerExit2D(Collider2D other) {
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
