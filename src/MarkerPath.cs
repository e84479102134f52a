/*
 * Owns the map's child markers. Awake collects and labels them in hierarchy order and routes their
 * clicks back here. UpdateMarkers sets each marker's state from three progress thresholds, and
 * clicks reach onMarkerClick as the marker's position in that order.
 */
using UnityEngine;


public class MarkerPath : MonoBehaviour {
  public delegate void OnMarkerClick(int markerIndex);

  public OnMarkerClick onMarkerClick;

  Transform[] _markerTransforms;
  public Marker[] _markers;

  void Awake () {
    _markerTransforms = GetComponentsInChildren<Transform>();
    _markers = GetComponentsInChildren<Marker>();

    for (int i = 0; i < _markers.Length; i++) {
      Marker currMarker = _markers[i];
      currMarker.onClick = HandleOnMarkerClick;
      currMarker.GetComponentInChildren<UnityEngine.UI.Text>().text = i == 0 ? "start" : i.ToString();
    }
  }

  public void UpdateMarkers (int highestUnlockedLevelIndex, int highestFinishedLevelIndex, int highestAvailableLevelIndex) {
    for (int i = 0; i < _markers.Length; i++) {
      Marker currMarker = _markers[i];
      currMarker.index = i;
      // Thresholds are tested in order, so finished wins. For example, finished 2, unlocked 3 and
      // available 5 give markers 0-2 completed, 3 unlocked, 4-5 available and 6 onward locked.
      if (i <= highestFinishedLevelIndex) {
        currMarker.state = Marker.State.Completed;
        if (i != 0) {
          Vector3 objRotation = currMarker.background.transform.eulerAngles;
          // Every completed background except the start marker gets a fresh random tilt on each
          // call.
          objRotation.z = Random.Range(0f, 360f);
          currMarker.background.transform.eulerAngles = objRotation;
        }
      } else if (i <= highestUnlockedLevelIndex) {
        currMarker.state = Marker.State.Unlocked;
      } else if (i <= highestAvailableLevelIndex) {
        currMarker.state = Marker.State.Available;
      } else {
        currMarker.state = Marker.State.Locked;
      }
    }
  }

  void HandleOnMarkerClick (Marker marker) {
    if (onMarkerClick != null) {
      int index = System.Array.IndexOf(_markers, marker);
      onMarkerClick(index);
    }
  }
}
