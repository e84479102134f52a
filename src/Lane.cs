/*
 * Keeps one trigger per child slot of a lane, checks the placed triggers against a solution array
 * indexed the same way, and turns them into the path segments the ship flies. _slots and _triggers
 * are parallel lists, so slot i holds _triggers[i] or null; placement, removal and wind updates
 * all go through that shared index. SegmentsForTriggers walks from worldPositionMin and feeds each
 * segment's target in as the next origin. UpdateSlotsForSegments writes wind copies back into the
 * slots those segments cover.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Lane : MonoBehaviour {

	public Vector3 worldPositionMin;
	public Vector3 worldPositionMax;
	public Trigger[] solution;
	public GameObject correctConfirmationSfxPrefab;
	public GameObject upTriggerPrefab;

	private List<Slot> _slots;
	/// <summary>
	/// Start fills this with one null per slot so both lists stay the same length; index-based
	/// calls need Start to have run.
	/// </summary>
	private List<Trigger> _triggers = new List<Trigger>();

	private void Start () {
		_slots = new List<Slot>(GetComponentsInChildren<Slot>());
		for (int i = 0; i < _slots.Count; i++) {
			_triggers.Add(null);
		}
	}

	public void SetActive(bool active) {
		foreach (Trigger trigger in _triggers) {
			if (trigger == null) continue;
			trigger.draggable = active;
		}
	}

	public bool PlaceTrigger(Trigger trigger, Slot slot, out Trigger replacedTrigger) {
		int index = _slots.IndexOf(slot);

		// Placement is refused, with replacedTrigger null, when the slot already holds a wind
		// trigger or one matching the solution. Any other occupant is handed back to the caller
		// without being moved.
		Trigger existingTrigger = _triggers[index];
		if (existingTrigger != null) {
			if (existingTrigger.direction == Trigger.Direction.FollowWind || existingTrigger.matchesSolution) {
				replacedTrigger = null;
				return false;
			}
		}
		replacedTrigger = existingTrigger;

		// Clearing the trigger's old index first keeps it from sitting in two slots when it is
		// dragged from one slot to another.
		RemoveTrigger(trigger);
		_triggers[index] = trigger;
		trigger.transform.SetParent(slot.transform);
		trigger.transform.localPosition = Vector3.zero;
		trigger.transform.localScale = Vector3.one;
		return true;
	}

	public void RemoveTrigger(Trigger trigger) {
		int index = _triggers.IndexOf(trigger);
		if (index == -1) return;
		_triggers[index] = null;
	}

	/// <summary>
	/// Snaps a trigger back onto the slot it already occupies and returns false only when it is not
	/// in this lane. The placement result is ignored, so a wind or matching trigger is not moved
	/// but still returns true.
	/// </summary>
	public bool ResetTrigger(Trigger trigger) {
		int index = _triggers.IndexOf(trigger);
		if (index == -1) return false;

		Slot slot = _slots[index];
		Trigger replaced;
		PlaceTrigger(trigger, slot, out replaced);
		return true;
	}

	public void Retry() {
		foreach (Trigger trigger in _triggers) {
			if (trigger != null && trigger.direction != Trigger.Direction.FollowWind && !trigger.matchesSolution) {
				trigger.Activate(false);
			}
		}
	}

	/// <summary>
	/// Locks the run of slots from the first one whose contents match solution, meaning both are
	/// empty or both have the same direction. The first mismatch is deactivated and ends the walk;
	/// solution needs at least as many entries as there are slots.
	/// </summary>
	public void LockCorrectTriggers() {
		float delay = 0;
		for (int i = 0; i < _triggers.Count; i++) {
			Trigger myTrigger = _triggers[i];
			Trigger solutionTrigger = solution[i];
			bool match = false;

			if (myTrigger == null && solutionTrigger == null) {
				match = true;
			}
			else if (myTrigger != null && solutionTrigger != null && myTrigger.direction == solutionTrigger.direction) {
				match = true;
			}
			
			if (match) {
				if (myTrigger != null) {
					myTrigger.draggable = false;
				}
				bool wasLocked = _slots[i].isLocked();
				AnimateTrigger(myTrigger, _slots[i], delay);
				// Already-locked slots add no delay, and each newly locked slot pushes the next
				// one back 0.5 s. With slot 0 locked and slots 1 and 2 newly matching, the effects
				// fire at 0, 0 and 0.5 s.
				delay += wasLocked ? 0 : 0.5f;
			}
			else {
				if (myTrigger != null) {
					myTrigger.Activate(false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// addFollowing stays set after the first mismatch, so every trigger from that slot to the end
	/// is deactivated and returned, even ones that match.
	/// </summary>
	public List<Trigger> FaultyTriggers() {
		List<Trigger> faultyTriggers = new List<Trigger>();

		bool addFollowing = false;
		for (int i = 0; i < _triggers.Count; i++) {
			Trigger myTrigger = _triggers[i];
			Trigger solutionTrigger = solution[i];
			bool match = false;

			if (myTrigger == null && solutionTrigger == null) {
				match = true;
			}
			else if (myTrigger != null && solutionTrigger != null && myTrigger.direction == solutionTrigger.direction) {
				match = true;
			}

			if (!match || addFollowing) {
				if (myTrigger != null) {
					myTrigger.Activate(false);
					faultyTriggers.Add(myTrigger);
				}
				addFollowing = true;
			}
		}

		return faultyTriggers;
	}

	private void AnimateTrigger(Trigger trigger, Slot slot, float delay) {
		// After delay seconds this locks the trigger if there is one, locks the slot and spawns
		// the confirmation effect under it.
		this.ExecuteIn(delay, () => {
			if (trigger != null) {
				trigger.Lock();
			}
			slot.Lock();
			Instantiate(correctConfirmationSfxPrefab, slot.transform);
		});
	}

	public Slot LastSlot() {
		return _slots.Last();
	}

	public List<Segment> Segments() {
		return SegmentsForTriggers(_triggers);
	}

	public List<Segment> SegmentsForTriggers(List<Trigger> triggers) {
		Vector3 position = worldPositionMin;
		// One cell is the lane width split evenly among the slots: a lane from x 0 to x 12 with 6
		// slots gives cells of 2.
		float gridSize = (worldPositionMax.x - worldPositionMin.x) / _slots.Count;
		bool foundWind = false;
		List<Segment> segments = new List<Segment>();

		for (int i = 0; i < triggers.Count; i++) {
			Trigger trigger = triggers[i];
			foundWind = false;

			if (trigger != null && trigger.direction != Trigger.Direction.FollowWind) {
				Segment segment = new Segment(trigger, position, gridSize, this);
				segments.Add(segment);
				position = segment.target;
			}
			else {
				// Unfortunately due to the workings of OverlapPoint we can't just call this once in
				// start since these won't actually be placed wind renderers by that time - even if everything
				// is set up to be in-place
				Collider2D collider = Physics2D.OverlapPoint(position, 1 << LayerMask.NameToLayer("Wind"));
				// An empty or wind slot continues the path only if a wind object overlaps the
				// current end point on the Wind layer. Otherwise the loop stops, and later slots
				// add nothing.
				if (collider != null) {
					WindRenderer windRenderer = collider.GetComponent<WindRenderer>();
					Segment segment = new Segment(windRenderer.trigger, position, gridSize, this);
					segments.Add(segment);

					// Gymnastics to fast forward the for loop
					int triggerIncrement = windRenderer.GridUnitsForGridSize(segment.gridSize);
					// The loop's own i++ supplies the last step, so a wind spanning 3 cells that
					// starts at slot 2 moves i to 5, past the slots 2–4 it covers.
					i += triggerIncrement - 1;

					position = segment.target;
					foundWind = true;
				}

				if (!foundWind) {
					break;
				}
			}
		}

		// A lane whose first slot leads nowhere still yields one segment, built from the
		// up-trigger prefab at the start position.
		if (segments.Count == 0) {
			Segment segment = new Segment(upTriggerPrefab.GetComponent<Trigger>(), position, gridSize, this);
			segments.Add(segment);
		}

		return segments;
	}

	// Return the triggers replaced by wind to save them from being destroyed
	public List<Trigger> UpdateSlotsForSegments(List<Segment> segments) {
		// Clear out wind triggers
		for (int i = 0; i < _triggers.Count; i++) {
			// Wind copies from the previous run are destroyed at once and their slots emptied, so
			// only player triggers remain before the copies are placed again.
			Trigger trigger = _triggers[i];
			if (trigger != null && trigger.direction == Trigger.Direction.FollowWind) {
				DestroyImmediate(trigger.gameObject);
				_triggers[i] = null;
			}
		}

		List<Trigger> replacedTriggers = new List<Trigger>();

		int slotIndex = 0;
		foreach (Segment segment in segments) {
			if (segment.trigger.direction == Trigger.Direction.FollowWind) {
				// The cast relies on any trigger with the FollowWind direction being a FollowWind
				// component.
				FollowWind followWind = (FollowWind)segment.trigger;
				int triggerIncrement = followWind.windRenderer.GridUnitsForGridSize(segment.gridSize);

				// slotIndex mirrors the skipping in SegmentsForTriggers: a wind segment fills as
				// many consecutive slots as it spans, and displaced player triggers are collected
				// for the caller instead of being lost.
				for (int i = 0; i < triggerIncrement; i++) {
					GameObject triggerCopy = Instantiate(segment.trigger.gameObject);
					Trigger replacedTrigger;
					PlaceTrigger(triggerCopy.GetComponent<Trigger>(), _slots[slotIndex], out replacedTrigger);
					if (replacedTrigger != null) {
						replacedTriggers.Add(replacedTrigger);
					}
					slotIndex++;
				}
			}
			else {
				// A grid segment occupies exactly one slot.
				slotIndex++;
			}
		}

		return replacedTriggers;
	}
}
