/*
 * Spawns a copy of the sound prefab as a child every interval seconds while the component runs.
 */
using UnityEngine;

public class RandomAmbientSfx : MonoBehaviour {

	public GameObject sfxPrefab;
	public float interval = 2.5f;
	private float _timeSinceLast = 0f;

	void Update() {

		// The timer restarts at 0, so any time beyond the interval is dropped.
		if (this._timeSinceLast >= this.interval) {
			Instantiate(this.sfxPrefab, transform);
			this._timeSinceLast = 0f;
		}

		this._timeSinceLast += Time.deltaTime;
	}
}
