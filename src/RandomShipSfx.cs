/*
 * Spawns the ship's sound prefabs in turn, one per interval, with the interval set by ship state
 * through SetState.
 */
using UnityEngine;

public class RandomShipSfx : MonoBehaviour
{
	public GameObject[] sfxPrefabs;
	[Space(10)]
	public float idleSoundInterval = 2.5f;
	public float flyingSoundInterval = 1.5f;
	
	private float _currentInterval;
	private int _currentSfxIndex;

	private float _timeSinceLast;
	
	private void Update()
	{
		// _currentInterval starts at 0, so a sound spawns every frame until SetState runs. The
		// modulo cycles through the prefabs, so with three the fourth play reuses the first. At
		// least one prefab is required.
		if (_timeSinceLast >= _currentInterval)
		{
			Instantiate(sfxPrefabs[_currentSfxIndex % sfxPrefabs.Length], transform.position, Quaternion.identity);
			_currentSfxIndex++;
			_timeSinceLast = 0;
		}
		
		_timeSinceLast += Time.deltaTime;
	}
	
	public void SetState(Ship.State state)
	{ 
		// Only Idle uses the idle interval. Every other state uses the flying interval.
		_currentInterval = state == Ship.State.Idle ? idleSoundInterval : flyingSoundInterval;
	}
}
