/*
 * Gives the particle system a seed from the system tick count, then plays it.
 */
using System;
using UnityEngine;

public class ParticleSystemRandomSeed : MonoBehaviour
{
	private void Awake()
	{
		ParticleSystem particleSystem = GetComponent<ParticleSystem>();
		particleSystem.randomSeed = (uint)Environment.TickCount;
		particleSystem.Play();
	}
}
