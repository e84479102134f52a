/*
 * Represents one leg of the ship's flight path, built from a trigger, a start point and the lane's
 * cell size. Its end point and flight time are fixed at construction. Grid directions move one
 * cell right, up or diagonally, while a FollowWind trigger hands the curve and end point to its
 * wind renderer. Lane chains segments by feeding each target in as the next origin.
 */
using UnityEngine;

public class Segment {

	private Trigger _trigger;
	private Vector3 _origin;
	private float _gridSize;
	private Vector3 _target;
	private float _duration;
	private Lane _lane;

	public Segment(Trigger trigger, Vector3 origin, float gridSize, Lane lane) {
		_trigger = trigger;
		_origin = origin;
		_gridSize = gridSize;
		_lane = lane;

		_target = FinalTarget();
		_duration = Duration();
	}

	public Trigger trigger {
		get { return _trigger; }
	}

	public Vector3 origin {
		get { return _origin; }
	}

	public float gridSize {
		get { return _gridSize; }
	}

	public Vector3 target {
		get { return _target; }
	}

	public float duration {
		get { return _duration; }
	}

	/// <summary>
	/// Maps progress from 0 to 1 onto a point: x moves linearly and y uses SmoothStep, easing
	/// vertical motion at both ends. From (0,0) with a cell of 2, RightUp at progress 0.5 gives
	/// (1,1).
	/// </summary>
	public Vector3 PositionForProgress(float progress) {
		switch (_trigger.direction) {
		case Trigger.Direction.RightUp:
		case Trigger.Direction.Right:
		case Trigger.Direction.RightDown:
		case Trigger.Direction.Up:
			return new Vector3(Mathf.Lerp(_origin.x, _target.x, progress), Mathf.SmoothStep(_origin.y, _target.y, progress));
		case Trigger.Direction.FollowWind:
			return ((FollowWind)_trigger).windRenderer.PositionForProgress(progress);
		// Directions without a movement rule, here and below, give the world origin and a duration
		// of zero.
		default:
			return Vector3.zero;
		}
	}

	public void OnSegmentReached() {
		trigger.Activate(true);
	}

	private Vector3 FinalTarget() {
		switch (_trigger.direction) {
		case Trigger.Direction.RightUp:
		case Trigger.Direction.Right:
		case Trigger.Direction.RightDown:
		case Trigger.Direction.Up:
			return TargetForGridDirection();
		case Trigger.Direction.FollowWind:
			WindRenderer windRenderer = ((FollowWind)_trigger).windRenderer;
			return windRenderer.PositionForProgress(1f);
		default:
			return Vector3.zero;
		}
	}

	private Vector3 TargetForGridDirection() {
		// Offsets the origin by one cell in the trigger's direction: Right from (0,0) with a cell
		// of 2 ends at (2,0).
		Vector3 result = _origin;
		switch (_trigger.direction) {
		case Trigger.Direction.Right:
			result += new Vector3(_gridSize, 0);
			break;
		case Trigger.Direction.RightUp:
			result += new Vector3(_gridSize, _gridSize);
			break;
		case Trigger.Direction.RightDown:
			result += new Vector3(_gridSize, -_gridSize);
			break;
		case Trigger.Direction.Up:
			result += new Vector3(0, _gridSize);
			break;
		}

		float columns = (result.x - result.x) / _gridSize;
		float rows = (result.y - result.y) / _gridSize;
		result.x += Mathf.Round(columns) * _gridSize;
		result.y += Mathf.Round(rows) * _gridSize;
		return result;
	}

	private float Duration() {
		switch (_trigger.direction) {
		case Trigger.Direction.RightUp:
		case Trigger.Direction.Right:
		case Trigger.Direction.RightDown:
		case Trigger.Direction.Up:
			// A grid step always takes 1.5 s. Wind scales that by its renderer's divider for the
			// cell size, so a divider of 3 gives 4.5 s.
			return 1.5f;
		case Trigger.Direction.FollowWind:
			return 1.5f*((FollowWind)_trigger).windRenderer.SpeedDividerForGridSize(_gridSize);
		default:
			return 0;
		}
	}
}
