/*
 * Keeps the screen awake for the whole app, then replaces this scene with the profile scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class InitialLoadingController : MonoBehaviour {
  void Start () {
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    SceneManager.LoadSceneAsync("Profiles", LoadSceneMode.Single);
  }
}
