/*
 * Moves the ship along its segments each physics step while it is Flying. Progress on a segment
 * advances by deltaTime over that segment's duration, and onShipArrived(true) is called once the
 * ship runs past the last segment.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipSteering : MonoBehaviour {

	[HideInInspector]
	public List<Segment> segments;
	private int _currentSegment = 0;
	private float _progress = 0;
	private Ship _ship;
	[HideInInspector]
	public bool animateTriggers = true;

	private void Start () {
		_ship = GetComponent<Ship>();
	}

	private void FixedUpdate () {
		if (segments == null) return;

		if (_ship.state == Ship.State.Flying) {
			// Fires the first segment's trigger on the very first step, before any progress is
			// made.
			if (segments.Count > 0 && _currentSegment == 0 && _progress == 0) {
				Segment segment = segments[_currentSegment];
				if (animateTriggers) {
					segment.OnSegmentReached();
				}
			}

			if (_progress >= 1) {
				_progress = 0;
				_currentSegment++;

				if (_currentSegment < segments.Count) {
					Segment segment = segments[_currentSegment];
					if (animateTriggers) {
						segment.OnSegmentReached();
					}
				}
			}

			if (_currentSegment >= segments.Count) {
				_ship.onShipArrived(true);
				return;
			}

			Segment currentSegment = segments[_currentSegment];
			transform.position = currentSegment.PositionForProgress(_progress);
			// A 1.5 s segment at a 0.02 s fixed step takes 75 steps; any overshoot past 1 is
			// dropped when progress resets.
			_progress += Time.deltaTime/currentSegment.duration;
		}
	}
}
