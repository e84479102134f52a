/*
 * Acts as a drop target for one trigger. Its Animator's MatchesSolution flag serves as the lock
 * record, so Lock and isLocked share that value.
 */
using UnityEngine;

public class Slot : MonoBehaviour {

	public delegate void OnSlotUpdated();
	public OnSlotUpdated onSlotUpdated;

	[HideInInspector]
	public bool animateWhenEmpty;

	public bool IsEmpty() {
		Trigger trigger = GetComponentInChildren<Trigger>();
		return trigger == null || trigger.direction == Trigger.Direction.None;
	}

	public void Lock() {
		// Disabling the collider stops further drops onto a locked slot.
		GetComponent<Collider2D>().enabled = false;
		GetComponent<Animator>().SetBool("MatchesSolution", true);
	}

	public bool isLocked() {
		return GetComponent<Animator>().GetBool("MatchesSolution");
	}
}
