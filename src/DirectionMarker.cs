/*
 * Empty behaviour with no members, usable only as a component on objects.
 */
using UnityEngine;

public class DirectionMarker : MonoBehaviour {
	
}
