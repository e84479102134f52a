/*
 * A trigger that can be dragged onto the timeline. It plays sound effects on pick-up, drop and
 * activation, and sets Animator flags for its active and locked states. Lock marks it as matching
 * the solution, and the drag handlers then keep it in place. FollowWind triggers skip the active
 * and arrow-lock animations.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowWind : Trigger {
    [HideInInspector]
    public WindRenderer windRenderer;

    void Start() {}
}

public class Trigger : MonoBehaviour {
    public enum Direction {
        None,
        RightUp,
        Right,
        RightDown,
        FollowWind,
        Up,
    }
    public Direction direction;
    [HideInInspector]
    public bool draggable = true;
    [HideInInspector]
    public bool matchesSolution;

    [Header("SFX")]
    public GameObject[] droppedOnTimelineSfxPrefabs;
    public GameObject droppedOnToolboxSfxPrefab;
    public GameObject beginDragSfxPrefab;
    public GameObject activationSfxPrefab;
    Vector3 _soundListenerPosition;

    public Animator arrowAnimator;

    public void OnPickedUp() {
        PlaySfx(beginDragSfxPrefab);
    }

    public void OnDroppedOnToolbox() {
        PlaySfx(droppedOnToolboxSfxPrefab);
    }

    public void OnDroppedOnTimeline() {
        PlaySfx(droppedOnTimelineSfxPrefabs);
    }

    public void Activate(bool activate) {
        Animate(activate);
        if (activate) {
            PlayActivationSfx();
        }
    }

    public void Lock() {
        matchesSolution = true;
        GetComponent<Animator>().SetBool("MatchesSolution", true);
        // Locking also clears Active, so any running activation animation stops.
        GetComponent<Animator>().SetBool("Active", false);
        if (arrowAnimator != null && direction != Direction.FollowWind) {
            arrowAnimator.SetBool("MatchesSolution", true);
        }
    }
    
    void Animate(bool animate) {
        if (direction != Direction.FollowWind) {
            GetComponent<Animator>().SetBool("Active", animate);
            if (arrowAnimator != null) {
                arrowAnimator.SetBool("Active", animate);
            }
        }
    }

    void PlayActivationSfx() {
        if (activationSfxPrefab) {
            Instantiate(activationSfxPrefab, transform);
        }
    }

    void PlaySfx(GameObject[] sfxPrefabs) {
        float totalDelay = 0.0f; 
        // The delays add up: prefabs with random delays of 0.1 and 0.3 play at 0.1 s and 0.4 s,
        // one after another.
        foreach (GameObject sfxPrefab in sfxPrefabs) {
            GameObject instance = Instantiate(sfxPrefab, _soundListenerPosition, Quaternion.identity);
            totalDelay += instance.GetComponent<RandomSfx>().randomDelay;
            // Each iteration declares its own instance, so each delayed callback plays its own
            // sound.
            this.ExecuteIn(totalDelay, () => {
                instance.GetComponent<AudioSource>().Play();
            });
        }
    }
    void PlaySfx(GameObject sfxPrefab) {
        // A missing prefab plays nothing.
        if (sfxPrefab == null) { return; }
        GameObject instance = Instantiate(sfxPrefab, _soundListenerPosition, Quaternion.identity);
        instance.GetComponent<RandomSfx>().playOnAwake = true;
    }
}
