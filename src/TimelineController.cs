/*
 * Handles the level screen's buttons: shows the current level index in a label, returns to the
 * map, starts or retries the flight, and asks the level for a hint. Each action is tracked before
 * it runs. The level controller is found by type on first use and cached, so later calls reuse the
 * same instance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TimelineController : BaseSceneController {
    public Button backToMenuButton;
    public Text levelLabel;
    public GameObject sfxLeverPullPrefab;
    public GameObject sfxLeverPullTailPrefab;
    public Button playButton;
    BaseLevelController _levelController;
    int _maximumNumberOfIrrbloss = 1;

    void Start() {
        // Index 0 hides the label, though its text is still set below.
        levelLabel.enabled = Profile.activeProfile.gameState.currentLevelIndex != 0;
        levelLabel.text = "Dag " + Profile.activeProfile.gameState.currentLevelIndex;
    }
        
    public void BackToMenu() {
        TrackAction("map");
        LoadScene("Map");
    }
        
    public void PlayOrRetry() {
        // Only the Equipping and Flying states react; any other state leaves the button untouched.
        switch (GetBaseLevelController().currentState) {
            case BaseLevelController.State.Equipping:
                TrackAction("play");
                GetBaseLevelController().Play();
                playButton.interactable = false;
                Instantiate(sfxLeverPullPrefab, transform);
                Instantiate(sfxLeverPullTailPrefab, transform);
                break;
            case BaseLevelController.State.Flying:
                TrackAction("retry");
                GetBaseLevelController().Retry();
                playButton.interactable = false;
                break;
        }
    }

    public void ShowIrrbloss() {
        TrackAction("help");
        Irrbloss[] irrblosss = FindObjectsOfType<Irrbloss>();
        // Counts the Irrbloss objects in flight; with the limit of 1, a hint is shown only while
        // none is flying.
        int number = irrblosss.Where(i => i.currentState == Irrbloss.State.Flying).ToList().Count;
        if (number < _maximumNumberOfIrrbloss) {
            GetBaseLevelController().ShowIrrbloss();
        }
    }

    BaseLevelController GetBaseLevelController() {
        // Unity's null check also treats a destroyed controller as null, so the lookup runs again
        // once it is gone.
        if (_levelController == null) {
            _levelController = FindObjectOfType(typeof(BaseLevelController)) as BaseLevelController;
        }
        return _levelController;
    }
}
