/*
 * Sets up the level map for the active profile. Marker clicks become scene loads, marker states
 * follow the saved progress, and the scroll view opens centered on the current level's marker.
 * Start depends on MarkerPath having collected its markers in Awake.
 */
using UnityEngine;
using UnityEngine.UI;


public class MapController : BaseSceneController {
  #region Public variables

  public ScrollRect scrollView;
  public MarkerPath markerPath;
  [Space(10)]
  public Button changeProfileButton;
  public Sprite[] profileSprites;

  #endregion

  #region Private variables

  private Camera _camera;

  #endregion

  #region Base class overrides

  public override void Start () {
    base.Start();

    markerPath.onMarkerClick = HandleOnMarkerClick;

    Profile profile = Profile.activeProfile;
    int highestFinishedLevelIndex = profile.gameState.highestFinishedLevelIndex;
    int highestUnlockedLevelIndex = profile.gameState.highestUnlockedLevelIndex;
    int highestAvailableLevelIndex = profile.gameState.highestAvailableLevelIndex;
    // The profile name is a fixed prefix followed by a 1-based number, so a name ending in 3
    // selects sprite 2; int.Parse throws if the rest is not an integer.
    int profileIndex = int.Parse(profile.name.Replace("Spelare ", string.Empty)) - 1;

    changeProfileButton.image.sprite = profileSprites[profileIndex];
    markerPath.UpdateMarkers(highestUnlockedLevelIndex, highestFinishedLevelIndex, highestAvailableLevelIndex);

    MusicPlayer.Instance.OnMapLoaded();

    float scaleFactor = scrollView.GetComponentInParent<CanvasScaler>().transform.localScale.x;
    Vector3 markerPosition = markerPath._markers[profile.gameState.currentLevelIndex].transform.position;
    float viewportHeight = scrollView.viewport.rect.height;
    // Dividing by the canvas scale turns world y into canvas units. For example, y 1200 at scale 2
    // is 600, and an 800-high viewport centers it at 200, which is then clamped to the scrollable
    // range.
    float verticalPosition = markerPosition.y * (1 / scaleFactor) - viewportHeight / 2f;
    verticalPosition = Mathf.Clamp(verticalPosition, 0, scrollView.content.rect.height - viewportHeight);

    scrollView.content.anchoredPosition = new Vector2(0, -verticalPosition);
  }

    #endregion

  #region Private functions

  private void HandleOnMarkerClick(int markerIndex) {
    string levelName = "Level " + markerIndex;

    TrackAction("select " + levelName);
    LoadScene(levelName);
  }

  public void SwitchProfile() {
    TrackAction("choose player");
    LoadScene("Profiles");
  }

  #endregion
}
