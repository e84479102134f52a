/*
 * Gives one AudioSource a random clip, volume and pitch from inspector ranges. When playOnAwake is
 * set, it plays after a random delay. The delay is drawn in Awake, while the clip, volume and
 * pitch are set in Start before playback. When a min equals its max, as in the defaults, the value
 * is fixed.
 */
using UnityEngine;
using System.Collections;

public class RandomSfx : MonoBehaviour {

    private AudioSource _audioSource;

	public AudioClip[] audioClips;

	[Range(0f, 1.0f)]
    [Space(10)]
	public float maxVolume = 0.75f;
	[Range(0f, 1.0f)]
	public float minVolume = 0.75f;

    [Space(10)]
    [Range(-3f, 3f)]
	public float maxPitch = 1.0f;
	[Range(-3f, 3f)]
	public float minPitch = 1.0f;

    [Space(10)]
    public bool playOnAwake;
    [HideInInspector]
    public float randomDelay { get; private set; }
    [Space(10)]
    public float minDelay;
    public float maxDelay;

	// Use this for initialization
	void Awake () {
        _audioSource = GetComponent<AudioSource>();
        // Drawn once per instance, between minDelay and maxDelay inclusive.
        randomDelay = Random.Range(minDelay, maxDelay);
	}

    void Start() {
        SelectRandomSfx();
        SetRandomVolume();
        SetRandomPitch();

        // The clip, volume and pitch are already set here, so only the start time is delayed.
        if (playOnAwake) {
            StartCoroutine(PlayEffectInSeconds(randomDelay));    
        }
    }

	void SelectRandomSfx() {
		// With no clips, the source keeps whatever clip it already has.
		if (this.audioClips.Length > 0) {
			// The integer Range excludes its upper bound, so any index from 0 to Length-1 can be
			// chosen.
			var randomIndex = Random.Range(0, this.audioClips.Length);
			var clip = this.audioClips[randomIndex];
			// Unloaded clip data is loaded before the clip is assigned.
			if (clip.loadState == AudioDataLoadState.Unloaded) {
				clip.LoadAudioData();
			}
			this._audioSource.clip = clip;
		}
	}

	void SetRandomVolume() {
		this._audioSource.volume = Random.Range(this.minVolume, this.maxVolume);
	}

	void SetRandomPitch() {
		this._audioSource.pitch = Random.Range(this.minPitch, this.maxPitch);
	}

    IEnumerator PlayEffectInSeconds(float seconds) {
        yield return new WaitForSeconds(seconds);
        this._audioSource.Play();
    }
}
