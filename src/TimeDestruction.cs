using UnityEngine;

public class TimeDestruction : MonoBehaviour {

    public float time;
    private float _startTime;

	// Use this for initialization
	void Start () {
        this._startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
	    // Destroys the object once time seconds have passed since Start. A time of zero or less
	    // destroys it on the first Update.
	    if ((Time.time - this._startTime) >= time) {
            Destroy(gameObject);
        }
	}
}
