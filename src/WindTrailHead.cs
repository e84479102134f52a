/*
 * Moves a trail renderer's head along a curve set by Animate, covering the whole curve in one
 * trail lifetime. SetAlpha sets the tint alpha.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(TrailRenderer))]
public class WindTrailHead : MonoBehaviour {

  #region Unity functions

  void Awake() {
    // Caching the renderer in Awake lets SetAlpha work right after Instantiate, before Start runs.
    _trailRenderer = GetComponent<TrailRenderer>();
  }

  void Start() {
    GetOrCreateTrailRenderer().sortingLayerName = "Level";
  }

  #endregion

  #region Public functions

  public void Animate(List<Vector2> controlPoints, float speed, float elapsedTime, Curves.CurveTypes curveType) {
    _controlPoints = controlPoints;
    _curveType = curveType;
  }

  public void Animate(List<Vector2> controlPoints, Curves.CurveTypes curveType) {
    _controlPoints = controlPoints;
    _curveType = curveType;
  }

  public void SetAlpha(float alpha) {
    if (_trailRenderer != null) {
      // Reading material gives this renderer its own material instance, so the tint affects only
      // this head.
      var tintColor = _trailRenderer.material.GetColor("_TintColor");
      tintColor.a = alpha;
      _trailRenderer.material.SetColor("_TintColor", tintColor);
    }
  }

  #endregion

  #region Private functions

  private List<Vector2> _controlPoints;
  private Curves.CurveTypes _curveType;

  private TrailRenderer _trailRenderer;
  private float time;

  void Update () {
    transform.localPosition = Curves.AnimateAlongControlPoints(_controlPoints, _curveType, time);

    // For example, a 1.5 s trail reaches the target after 1.5 s; the curve functions clamp time,
    // so the head then stays there.
    time += Time.deltaTime / GetComponent<TrailRenderer>().time;
  }

  private TrailRenderer GetOrCreateTrailRenderer () {
    if (_trailRenderer == null) {
      _trailRenderer = GetComponent<TrailRenderer>();
    }
    return _trailRenderer;
  }

  #endregion
}
