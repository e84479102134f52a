/*
 * A persistent singleton that switches scenes behind a loading overlay. LoadScene fades the
 * overlay in, and the fade's callback starts an additive load that replaces and unloads the
 * previously active scene before hiding the overlay. Both coroutines share the load start time, so
 * the fade counts toward the 1.5 second limit.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using UnityEngine.Analytics;


public class LoadingController : BaseSceneController {
	public delegate void Completion();

  #region Public variables

  public Canvas loadingCanvas;
	public bool loadingComplete;

  public static LoadingController instance
	{
		get
		{
			return _instance;
		}
	}

  #endregion

  #region Base class overrides

  /// <summary>
  /// A second instance destroys its own object, so the first one created stays reachable through
  /// instance across scene changes.
  /// </summary>
  public override void Awake () {
    loadingCanvas.enabled = false;

    if (_instance != null && _instance != this) {
      Destroy(gameObject);
    } else {
      _instance = this;
    }

    DontDestroyOnLoad(this.gameObject);
  }

  public override void LoadScene(string sceneName) {
    _loadStartTime = Time.time;
    // Destroying the current event system stops UI input to the outgoing scene while the overlay
    // fades in.
    if (EventSystem.current.gameObject != null) {
      Destroy(EventSystem.current.gameObject);
    }
		StartCoroutine(FadeToLoading(() => {
			StartCoroutine(LoadSceneAsync(sceneName));
		}));
  }

  #endregion

  #region Private variables

  // In seconds!
  float _loadStartTime;

  static LoadingController _instance;

  #endregion

  #region Private functions

  private IEnumerator LoadSceneAsync(string sceneName) {
    AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		operation.allowSceneActivation = false;

		// Waits until loading reaches 90% or 1.5 seconds have passed since the request, whichever
		// comes first.
		while (operation.progress < 0.9f && Time.time - _loadStartTime < 1.5f) {
			yield return null;
		}

    operation.allowSceneActivation = true;

    while (!operation.isDone) {
      yield return null;
    }

    // GetActiveScene still returns the outgoing scene here, because the new scene is only made
    // active on the next line.
    SceneManager.UnloadScene(SceneManager.GetActiveScene());
    SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

    CanvasGroup canvasGroup = loadingCanvas.GetComponentInChildren<CanvasGroup>();
    canvasGroup.alpha = 0f;
		loadingCanvas.enabled = false;

		TrackState(sceneName);
  }

	private IEnumerator FadeToLoading(Completion completion) {
    loadingCanvas.enabled = true;

    CanvasGroup canvasGroup = loadingCanvas.GetComponentInChildren<CanvasGroup>();
		float lerpTime = 0f;
		while (lerpTime < 1f) {
			var lerpedAlpha = Mathf.Lerp(0f, 1f, lerpTime);
			canvasGroup.alpha = lerpedAlpha;
			// Dividing by 0.1 makes the fade take about 0.1 seconds, which is roughly six frames
			// at 60 frames per second.
			lerpTime += Time.deltaTime / 0.1f;
			yield return null;
		}
		canvasGroup.alpha = 1f;

		if (completion != null) {
			completion();
		}
  }

	#endregion
}
