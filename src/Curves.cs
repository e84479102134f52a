/*
 * Evaluates points and unit tangents on linear, quadratic and cubic curves given as control point
 * lists ordered start, target, then controls. The public methods reorder that list into Bezier
 * order (start, control, control, target) for the shared private formulas. The quadratic case is a
 * cubic whose two inner controls are both index 2.
 */
using System.Collections.Generic;

using UnityEngine;


public class Curves {
  public enum CurveTypes {
    Lin,
    Quad,
    Cubic
  }

  // Bezier with Cubic   : P0 = start, P1 = target, P2 & P3 = controll
  // Bezier with Quad    : P0 = start, P1 = target, P2 = control, (P2)
  // Bezier with Linear  : P0 = start, P1 = target
  public static Vector2 AnimateAlongControlPoints(List<Vector2> controlPoints, CurveTypes curveType, float time) {
    switch (curveType) {
    case CurveTypes.Lin:
      // Vector2.Lerp clamps time to 0..1, which matches the clamping inside the Bezier helpers.
      return Vector2.Lerp(controlPoints[0], controlPoints[1], time);

    case CurveTypes.Quad:
      return PointAlongBezier(controlPoints[0], controlPoints[2], controlPoints[2], controlPoints[1], time);

    default:
      return PointAlongBezier(controlPoints[0], controlPoints[2], controlPoints[3], controlPoints[1], time);
    }
  }

  /// <summary>
  /// Gives the list length each type reads from its control points, and -1 for any other value.
  /// </summary>
  public static int NumControlPoints(CurveTypes curveType) {
    switch(curveType) {
    case Curves.CurveTypes.Lin:
      return 2;
    case Curves.CurveTypes.Quad:
      return 3;
    case Curves.CurveTypes.Cubic:
      return 4;
    default:
      return -1;
    }
  }

  /// <summary>
  /// The linear case ignores time because a line's direction is constant; a zero-length derivative
  /// normalizes to the zero vector.
  /// </summary>
  public static Vector2 NormalizedDerivitiveForCurveType(List<Vector2> controlPoints, float time, CurveTypes curveType) {
    Vector2 deriv;
    switch(curveType) {
    case Curves.CurveTypes.Lin:
      deriv = controlPoints[1] - controlPoints[0];
      break;
    case Curves.CurveTypes.Quad:
      deriv = Derivitive(controlPoints[0], controlPoints[2], controlPoints[2], controlPoints[1], time);
      break;
    default:
      deriv = Derivitive(controlPoints[0], controlPoints[2], controlPoints[3], controlPoints[1], time);
      break;
    }
    return deriv.normalized;
  }

  //http://devmag.org.za/2011/04/05/bzier-curves-a-tutorial/
  private static Vector2 PointAlongBezier(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t) {
    // With t clamped, t = 0.5 weights the four points 0.125, 0.375, 0.375 and 0.125.
    t = Mathf.Clamp01(t);
    float oneMinusT = 1 - t;
    return oneMinusT * oneMinusT * oneMinusT * p0 +
           3f * oneMinusT * oneMinusT * t * p1 +
           3f * oneMinusT * t * t * p2 +
           t * t * t * p3;
  }

  private static Vector2 Derivitive(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t) {
    t = Mathf.Clamp01(t);
    float oneMinusT = 1 - t;
    return 3f * oneMinusT * oneMinusT * (p1 - p0) +
      6f * oneMinusT * t * (p2 - p1) +
      3f * t * t * (p3 - p2);
  }
}
