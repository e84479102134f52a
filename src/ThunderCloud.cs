/*
 * Spawns the ambient rain sound as a child once at start, and only when isRaining is set.
 */
using UnityEngine;

public class ThunderCloud : MonoBehaviour
{
	public GameObject ambientRainSfxPrefab;
	public bool isRaining;
	
	private void Start ()
	{
		if (isRaining)
		{
			Instantiate(ambientRainSfxPrefab, transform);
		}
	}
}
