/*
 * Runs a scripted rockfall. The stones wait, kinematic, at their recorded spawn points until the
 * start trigger fires; then they are pushed and the camera follows them until the end trigger
 * fires. Configure puts everything back for another run.
 */
using System.Linq;

using UnityEngine;


public class RollingStone : MonoBehaviour {
  public StartTrigger startTrigger;
  public EndTrigger endTrigger;
  public GameObject sfxPrefab;

  void Start () {
    _stones = GetComponentsInChildren<Rigidbody2D>();
    // Spawn positions are stored in the same order as _stones, so index i in both arrays refers to
    // the same stone.
    _spawnPositions = _stones.Select(stone => stone.transform.position).ToArray();

    startTrigger.didTrigger = HandleStartTriggerDidTrigger;
    endTrigger.didTrigger = HandleEndTriggerDidTrigger;

    Configure();
  }

  /// <summary>
  /// Makes the stones kinematic again, stops them and puts them back at their spawn.
  /// </summary>
  public void Configure() {
    for (int i = 0; i < _stones.Length; i++) {
      Rigidbody2D stone = _stones[i];
      stone.isKinematic = true;
      stone.velocity = Vector2.zero;
      stone.angularVelocity = 0f;
      stone.transform.position = _spawnPositions[i];
    }
    startTrigger.Configure();
    endTrigger.Configure();
  }

  void HandleStartTriggerDidTrigger() {
    for (int i = 0; i < _stones.Length; i++) {
      GameObject.Instantiate(sfxPrefab, this.transform);
      Rigidbody2D stone = _stones[i];
      stone.isKinematic = false;
      // An impulse of 100 pushes each stone along positive x at once, and one sound instance is
      // spawned per stone.
      stone.AddForce(new Vector2(100.0f, 0.0f), ForceMode2D.Impulse);
    }

    Camera.main.GetComponent<CameraFollow>().pointOfInterest = _stones[0].transform;
  }

  void HandleEndTriggerDidTrigger() {
    Camera.main.GetComponent<CameraFollow>().pointOfInterest = null;
  }

  Rigidbody2D[] _stones;
  Vector3[] _spawnPositions;
}
