/*
 * Marks a level position and holds an inspector-set array of slot indices.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {

	public int[] requiredSlotIndices;

}
