/*
 * Base class for scene controllers. Its Awake makes sure a LoadingController and the persistent
 * MusicPlayer exist. It pauses and resumes ADBMobile lifecycle collection along with the component
 * and the app. Scene changes go through LoadScene, which switches the music to its loading state
 * before passing the scene name to LoadingController. TrackState and TrackAction share one
 * normalisation step and one parameter builder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.adobe.mobile;
using UnityEngine.SceneManagement;
using System.Linq;
using System;

public abstract class BaseSceneController : MonoBehaviour
{
	/// <summary>
	/// The Loading scene is loaded only when no LoadingController instance exists. The MusicPlayer
	/// prefab from Resources is instantiated only when no MusicPlayer singleton exists, and the
	/// MusicPlayer's own Awake destroys any extra copy.
	/// </summary>
	public virtual void Awake()
	{
		if (LoadingController.instance == null)
		{
			StartCoroutine(LoadLoadingScene());
		}

		if (MusicPlayer.Instance == null)
		{
			Instantiate(Resources.Load("MusicPlayer"));
		}
	}

	public virtual void OnEnable()
	{
		ADBMobile.CollectLifecycleData();
	}

	public virtual void OnDisable()
	{
		ADBMobile.PauseCollectingLifecycleData();
	}
	
	public virtual void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			ADBMobile.PauseCollectingLifecycleData();
		}
		else
		{
			ADBMobile.CollectLifecycleData();
		}
	}

	public virtual void Start()
	{
	}
	
	public virtual void LoadScene(string sceneName)
	{
		MusicPlayer.Instance.TransitionToState(MusicPlayer.State.Loading);
		LoadingController.instance.LoadScene(sceneName);
	}

	private IEnumerator LoadSceneAsync(string sceneName)
	{
		AsyncOperation op = SceneManager.LoadSceneAsync (sceneName);
		yield return op;
	}

	/// <summary>
	/// Loads the scene named Loading on top of the current one, waits for the load to finish, then
	/// unloads that scene again.
	/// </summary>
	private IEnumerator LoadLoadingScene()
	{
		AsyncOperation op = SceneManager.LoadSceneAsync ("Loading", LoadSceneMode.Additive);
		yield return op;
		SceneManager.UnloadScene ("Loading");
	}

	/// <summary>
	/// Static, so every scene controller shares it. Only TrackState updates it, so actions report
	/// the last tracked state as the previous state, never the last action.
	/// </summary>
	protected static string _previousStateTrackingString = string.Empty;

	protected void TrackState(string state)
	{
		// The remap runs before lowercasing, so only the exact string Profiles becomes intro.
		// After that, for example, Level Select becomes level-select and is sent as level3
		// spel-level-select.
		state = RemappedState(state).ToLower ().Replace (" ", "-");
		var param = TrackingParams (state);
		var qualifiedActionString = param ["briberio_domain"] + ":" + param["briberio_level1"] + ":" + param["briberio_level2"] + ":" + param["briberio_level3"];

		ADBMobile.TrackState (qualifiedActionString, param);

		_previousStateTrackingString = qualifiedActionString;
	}

	protected void TrackAction(string action)
	{
		action = RemappedState(action).ToLower ().Replace (" ", "-");
		var param = TrackingParams (action);
		var qualifiedActionString = param ["briberio_domain"] + ":" + param["briberio_level1"] + ":" + param["briberio_level2"] + ":" + param["briberio_level3"];

		ADBMobile.TrackAction (qualifiedActionString, param);
	}

	private Dictionary<string, object> TrackingParams(string action)
	{
		Dictionary<string, object> returner = new Dictionary<string, object> ();
		returner.Add ("briberio_domain", "briberio.example");
		returner.Add ("briberio_level1", "barnkanalen");
		returner.Add ("briberio_level2", "selmas-saga");
		returner.Add ("briberio_level3", "spel-" + action);
		returner.Add ("briberio_contenttype", "spel");
		returner.Add ("briberio_appname", "julkalendern-selmas-saga");
		returner.Add ("briberio_previousstate", _previousStateTrackingString);
		return returner;
	}

	private string RemappedState(string state)
	{
		var map = new Dictionary<string, string> { { "Profiles", "intro" } };
		string newState;
		if (map.TryGetValue(state, out newState))
		{
			return newState;
		}
		return state;
	}

	private string TrackingParamsAsJSON(Dictionary<string, object> param)
	{
		string[] returnerArr = param
				.Select(d => string.Format("\"{0}\":\"{1}\"", d.Key, d.Value))
				.ToArray();
		
		string returner = ("{" + string.Join(",", returnerArr) + "}");
		return returner;
	}
}
