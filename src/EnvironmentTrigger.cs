/*
 * Component that stores one of three EnvironmentTriggerType values on its object.
 */
using UnityEngine;

public class EnvironmentTrigger : MonoBehaviour
{
	public EnvironmentTriggerType type;
}

public enum EnvironmentTriggerType
{
	ThunderCloud,
	Balloon,
	Wind
}
