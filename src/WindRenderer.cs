/*
 * Draws and detects a wind current along a curve in local space. Update keeps spawning trail heads
 * just left and right of the curve. The colliders swap on each trigger entry to track whether the
 * ship is inside. The path queries map a progress value or a grid size onto the curve for other
 * components.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


[RequireComponent(typeof(BoxCollider2D))]
public class WindRenderer : MonoBehaviour {
  public Curves.CurveTypes curveType;
  public List<Vector2> controlPoints;

  public GameObject trailHeadPrefab;

  [HideInInspector]
  public FollowWind trigger;

  public GameObject triggerPrefab;
  public GameObject arrowPrefab;
  public GameObject slipstreamEnterSfxPrefab;

  public float minDelay = 0.5f;
  public float maxDelay = 1.25f;

  // General private variables
  private float timeSinceLastLeftHandSpawn;
  private float timeSinceLastRightHandSpawn;
  private float _leftHandSpawnInterval;
  private float _rightHandSpawnInterval;
  private bool shipIsInSlipstream;
  private float trailTime = 1.0f; // used to calculate how much delay there should be between spawning to not have them overlap

  private BoxCollider2D _exitCollider;
  private Collider2D[] _colliders;

  public void InitializeControlPoints(List<Vector2> prevControlPoints) {
    controlPoints = new List<Vector2>();
    controlPoints.Add(Vector2.zero);
    // Point 0 is always the local origin. The remaining points are copied from the previous list
    // by index or else placed 5 units apart upward; for example, Cubic from a two-point list gives
    // origin, previous[1], (0, 10), (0, 15).
    for (var i = 1; i < Curves.NumControlPoints(curveType); i++) {
      if (prevControlPoints != null && i < prevControlPoints.Count) {
        controlPoints.Add(prevControlPoints[i]);
      } else {
        controlPoints.Add(Vector2.zero + Vector2.up * i * 5f);
      }
    }
  }

  void Start() {
    _exitCollider = GetComponent<BoxCollider2D>();
    // The required box collider sits on the target point and serves as the exit collider.
    _exitCollider.offset = controlPoints[1];

    _colliders = GetComponents<Collider2D>();

    trailTime = trailHeadPrefab.GetComponent<TrailRenderer>().time;
    trigger = Instantiate(triggerPrefab, this.transform).GetComponent<FollowWind>();
    trigger.windRenderer = this;
  }

  void Update() {
    if (timeSinceLastLeftHandSpawn >= _leftHandSpawnInterval) {
      SpawnTrailHead(-1f);
      timeSinceLastLeftHandSpawn = 0f;
      // Waiting a full trail lifetime plus a random delay keeps consecutive heads on one side from
      // overlapping; for example, a 1 s lifetime and a 0.8 s delay give 1.8 s. Both intervals
      // start at zero, so both sides spawn on the first frame.
      _leftHandSpawnInterval = trailTime + Random.Range(minDelay, maxDelay);
    }

    if (timeSinceLastRightHandSpawn >= _rightHandSpawnInterval) {
      SpawnTrailHead(1f);
      timeSinceLastRightHandSpawn = 0f;
      _rightHandSpawnInterval = trailTime + Random.Range(minDelay, maxDelay);
    }

    timeSinceLastLeftHandSpawn += Time.deltaTime;
    timeSinceLastRightHandSpawn += Time.deltaTime;
  }

  public void Configure() {
    shipIsInSlipstream = false;
    _exitCollider.enabled = false;
    foreach (var collider in _colliders) {
      collider.enabled = (collider != _exitCollider);
    }
  }

  private void SpawnTrailHead(float offset) {
    // The offset shifts every control point along local x, which makes a parallel copy of the
    // curve.
    var offsetControlPoints = controlPoints.Select(p => {
      var offsetVector = new Vector2(offset, 0);
      return p += offsetVector;
    }
    ).ToList();

    var trail = Instantiate(trailHeadPrefab, transform.TransformPoint(offsetControlPoints[0]), Quaternion.identity, this.transform);
    var windTrailRenderer = trail.GetComponent<WindTrailHead>();
    windTrailRenderer.SetAlpha(shipIsInSlipstream ? 1f : 0.1f);
    windTrailRenderer.Animate(offsetControlPoints, curveType);
  }

  public void OnSlipstreamEnter() {
    Instantiate(slipstreamEnterSfxPrefab, this.transform);
  }

  private void OnTriggerEnter2D (Collider2D other) {
    // This is read before the flip. Entering while the exit collider is off means the ship is now
    // inside. Every collider then toggles, so only the exit collider can register the next entry.
    shipIsInSlipstream = !_exitCollider.enabled;
    foreach (var collider in _colliders) {
      collider.enabled = !collider.enabled;
    }
  }

  public Vector3 PositionForProgress(float progress) {
    Vector3 position = Vector3.zero;
    if (progress >= 1f) {
      position = controlPoints[1];
    } else if (progress <= 0f) {
      position = controlPoints[0];
    } else {
      position = Curves.AnimateAlongControlPoints(controlPoints, curveType, progress);
    }
    return transform.TransformPoint(position);
  }

  public int GridUnitsForGridSize(float gridSize) {
    // This uses the local target x, while Length measures in world units; for example, x 7.4 with
    // grid 2 gives 3.7, which rounds to 4.
    var result = controlPoints[1].x / gridSize;
    return Mathf.RoundToInt(result);
  }

  public float Length() {
    // Sums 20 straight segments, which can never be longer than the curve they approximate.
    int tesselation = 20;
    float length = 0f;
    Vector3 startPosition = PositionForProgress(0f);
    for (int i = 1; i <= tesselation; i++) {
      var newPosition = PositionForProgress((float)i / tesselation);
      length += Vector3.Distance(startPosition, newPosition);
      startPosition = newPosition;
    }

    return length;
  }

  public float SpeedDividerForGridSize(float gridSize) {
    return Length() / gridSize / 2f;
  }
}
