using UnityEngine;

public class Playhead : MonoBehaviour {

}
