/*
 * Drives the profile menu scene, which cross-fades between three canvas groups: the play screen,
 * the profile picker and a parents screen holding a web view. Awake picks a quality level and
 * caches the groups. Start loads and sorts the saved profiles, builds one button per profile and
 * hides the picker. Each fade runs as a coroutine kept in _fadeRoutine, so a new fade can stop the
 * one before it. Profile names follow the "Spelare N" pattern, and N - 1 indexes the sprite
 * arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using com.adobe.mobile;

using UnityEngine;
using UnityEngine.UI;

public class ProfilesController : BaseSceneController
{
	public Button addProfileButton;
	public GameObject profileButtonPrefab;
	public Sprite[] profileSprites;
	public GameObject profileButtonsGroup;
	public GameObject playScreen;
	public Image profileImage;
	public float introAnimationDuration = 11.0f;
	public Sprite[] smallProfileSprites;
	public Button[] playScreenButtons;
	public GameObject profileScreen;
	public Button[] profileScreenButtons;
	public Button playButton;
	public GameObject forParentsScreen;

	private Profile[] _profiles;
	private CanvasGroup _playScreenCanvasGroup;
	private CanvasGroup _profileScreenCanvasGroup;
	private CanvasGroup _forParentsScreenCanvasGroup;
	private IEnumerator _fadeRoutine;
	private UniWebView _webView;

	/// <summary>
	/// Picks the quality level by name: "Fastest" by default, or "Fast" on screens above 250 dpi,
	/// so 326 dpi picks "Fast". If no configured level has that name, the current level stays.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		var qualitySetting = "Fastest";
		if (Screen.dpi > 250)
		{
			qualitySetting = "Fast";
		}
		print("Using quality: " + qualitySetting);
		for (var i = 0; i < QualitySettings.names.Length; ++i)
		{
			var qualityName = QualitySettings.names[i];
			if (qualityName == qualitySetting)
			{
				QualitySettings.SetQualityLevel(i);
				break;
			}
		}
		// Each of the three screens must carry a CanvasGroup, since the fades drive its alpha,
		// interactable and blocksRaycasts.
		_playScreenCanvasGroup = playScreen.GetComponent<CanvasGroup>();
		_profileScreenCanvasGroup = profileScreen.GetComponent<CanvasGroup>();
		_forParentsScreenCanvasGroup = forParentsScreen.GetComponent<CanvasGroup>();

		ADBMobile.SetContext();
	}

	public override void Start()
	{
		base.Start();

		// Must run before the buttons are built, because it fills _profiles.
		ConfigureForActiveProfile();

		InsertProfileButtonsForProfiles(_profiles);
		HideAddProfileButtonIfNeeded();
		// Profile and picker buttons stay disabled until FadeToProfiles turns them back on.
		DisableButtonsUntilIntroAnimationComplete();

		// The picker and parents screens start invisible, while the play screen keeps its scene
		// alpha.
		_profileScreenCanvasGroup.alpha = 0;
		_forParentsScreenCanvasGroup.alpha = 0;

		MusicPlayer.Instance.TransitionToState(MusicPlayer.State.Profiles);

		if (_previousStateTrackingString == "") {
			TrackState ("Profiles");
		}
	}

    /// <summary>
    /// Pausing the application closes the parents web view if one is open.
    /// </summary>
    public virtual void OnApplicationPause(bool isPaused)
    {
		base.OnApplicationPause(isPaused);
        CloseForParents();
    }

    private void ConfigureForActiveProfile()
    {
        var profile = Profile.activeProfile;
        // Turns the name into a zero-based sprite index, so "Spelare 3" gives 2. int.Parse throws
        // if no number follows that prefix.
        var index = int.Parse(profile.name.Replace("Spelare ", string.Empty)) - 1;
        profileImage.sprite = smallProfileSprites[index];
        
        // Sorting by name puts the buttons in order. With one-digit numbers, "Spelare 1" to
        // "Spelare 4" sort as expected.
        _profiles = Profile
                    .LoadAll()
                    .ToList()
                    .OrderBy(loadedProfile => loadedProfile.name)
                    .ToArray();

		TrackAction ("using " + profile.name);
    }

	private void DisableButtonsUntilIntroAnimationComplete()
	{
		var profileButtons = profileButtonsGroup.GetComponentsInChildren<Button>();
		foreach (var profileButton in profileButtons)
		{
			profileButton.interactable = false;
		}
		foreach (var button in profileScreenButtons)
		{
			button.interactable = false;
		}
	}

	public void OnPlay()
	{
		TrackAction ("play");
		LoadScene("Map");
	}

	public void AddProfile()
	{
		// Stops at four profiles. The new number is one past the count, so with two profiles the
		// new one is "Spelare 3". The profile is written to disk before its button is added.
		if (_profiles.Length < 4)
		{
			TrackAction ("add player");
			var name = "Spelare " + (_profiles.Length + 1);
			var profile = new Profile(name);
			profile.Save();

			var profilesList = _profiles.ToList();
			profilesList.Add(profile);
			_profiles = profilesList.ToArray();

			InsertProfileButtonForProfile(profile, animate: false);
			HideAddProfileButtonIfNeeded();
		}
	}

	public void OnGoToProfiles()
	{
		TrackAction ("choose player");
		StopRoutineIfRunning(_fadeRoutine);
		_fadeRoutine = FadeToProfiles();
		StartCoroutine(_fadeRoutine);
	}

	public void OnGoToPlayScreen()
	{
		TrackAction ("close");
		StopRoutineIfRunning(_fadeRoutine);
		_fadeRoutine = FadeToPlayScreen();
		StartCoroutine(_fadeRoutine);
	}

	public void ToggleForParents()
	{
		TrackAction ("for parents");
		var url = "http://media.broadcaster.example/download/flash/fiktion/spel/julkalendern2016/forforaldrar/index.html";
		StopRoutineIfRunning(_fadeRoutine);
		_fadeRoutine = FadeToForParents(url);
		StartCoroutine(_fadeRoutine);
	}

	/// <summary>
	/// Only tracks the action unless a web view exists. The view is destroyed and cleared, so the
	/// next ToggleForParents builds a fresh one.
	/// </summary>
	public void CloseForParents()
	{
		TrackAction ("close");
		if (_webView != null) {
			StopRoutineIfRunning(_fadeRoutine);
			_fadeRoutine = FadeToPlayScreen();
			StartCoroutine(_fadeRoutine);

			_webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
			DestroyImmediate(_webView.gameObject);
			_webView = null;
		}
	}

	private void ActivateProfile(Profile profile)
	{
		print("Setting profile as active.. (" + profile.name + ")");
		Profile.activeProfile = profile;	
	}

	private void InsertProfileButtonsForProfiles(Profile[] profiles)
	{
		foreach (var profile in profiles)
		{
			InsertProfileButtonForProfile(profile);
		}
	}

	private void InsertProfileButtonForProfile(Profile profile, bool animate = true)
	{
		var profileButtonGO = Instantiate(profileButtonPrefab);

		// Uses the same name-to-index rule as ConfigureForActiveProfile. The index picks the large
		// button sprite and is captured by the click handler.
		var index = int.Parse(profile.name.Replace("Spelare ", String.Empty)) - 1;
		var button = profileButtonGO.GetComponent<Button>();
		// A click makes this profile active, which also stores its name in PlayerPrefs. It then
		// shows the profile's small sprite and fades back to the play screen.
		button.onClick.AddListener(() => {
			TrackAction("select " + profile.name);
			this.ActivateProfile(profile);
			profileImage.sprite = smallProfileSprites[index];
			StartCoroutine(FadeToPlayScreen());
		});
		var image = profileButtonGO.GetComponent<Image>();
		image.sprite = profileSprites[index];

		var text = profileButtonGO.GetComponentInChildren<Text>();
		text.text = profile.name;
		text.color = Color.white;

		profileButtonGO.transform.SetParent(profileButtonsGroup.transform);
		profileButtonGO.transform.localScale = Vector3.one;

		// Keeps the add button after every profile button in the group.
		addProfileButton.transform.SetAsLastSibling();
	}

	private void HideAddProfileButtonIfNeeded()
	{
        // Once four profiles exist the add button is hidden, and nothing in this scene shows it
        // again.
        if (_profiles.Length >= 4)
		{
			addProfileButton.gameObject.SetActive(false);
		}
	}

	#region Coroutines

	/// <summary>
	/// Both screens stop taking input while fading. t grows by deltaTime / 0.1, so the fade lasts
	/// about a tenth of a second: at 60 fps each frame adds about 0.17, and the loop runs six or
	/// seven frames. SmoothStep from the current alpha eases toward the target, and the alphas are
	/// then snapped to exact values.
	/// </summary>
	private IEnumerator FadeToProfiles()
	{
		_playScreenCanvasGroup.interactable = false;
		_playScreenCanvasGroup.blocksRaycasts = false;
		_profileScreenCanvasGroup.interactable = false;
		_profileScreenCanvasGroup.blocksRaycasts = false;

		playButton.interactable = false;
		foreach (var button in playScreenButtons)
		{
			button.interactable = false;
		}

		float t = 0.0f;
		while (t <= 1.0f)
		{
			_profileScreenCanvasGroup.alpha = Mathf.SmoothStep(_profileScreenCanvasGroup.alpha, 1, t);
			_playScreenCanvasGroup.alpha = Mathf.SmoothStep(_playScreenCanvasGroup.alpha, 0, t);
			t += Time.deltaTime / 0.1f;
			yield return null;
		}

		_profileScreenCanvasGroup.alpha = 1;
		_playScreenCanvasGroup.alpha = 0;
		// The picker's buttons and raycasts come back only after the fade ends, so a tap cannot
		// land on a half-visible screen.
		var buttons = profileButtonsGroup.GetComponentsInChildren<Button>();
		foreach (var profileButton in buttons)
		{
			profileButton.interactable = true;
		}
		foreach (var button in profileScreenButtons)
		{
			button.interactable = true;
		}
		_profileScreenCanvasGroup.interactable = true;
		_profileScreenCanvasGroup.blocksRaycasts = true;

		TrackState ("choose player");
	}

	private IEnumerator FadeToPlayScreen()
	{
		_playScreenCanvasGroup.interactable = false;
		_playScreenCanvasGroup.blocksRaycasts = false;
		_profileScreenCanvasGroup.interactable = false;
		_profileScreenCanvasGroup.blocksRaycasts = false;

		var buttons = profileButtonsGroup.GetComponentsInChildren<Button>();
		foreach (var profileButton in buttons)
		{
			profileButton.interactable = false;
		}
		foreach (var button in profileScreenButtons)
		{
			button.interactable = false;
		}

		// Play screen buttons are enabled as this fade begins, but their group stays
		// non-interactable until it ends.
		playButton.interactable = true;
		foreach (var button in playScreenButtons)
		{
			button.interactable = true;
		}

		float t = 0.0f;
		while (t < 1)
		{
			_profileScreenCanvasGroup.alpha = Mathf.SmoothStep(_profileScreenCanvasGroup.alpha, 0, t);
			_playScreenCanvasGroup.alpha = Mathf.SmoothStep(_profileScreenCanvasGroup.alpha, 1, t);
			t += Time.deltaTime / 0.1f;
			yield return null;
		}

		_profileScreenCanvasGroup.alpha = 0;
		_playScreenCanvasGroup.alpha = 1;
		// Also hides the parents screen, which is why closing that screen ends with this fade.
		_forParentsScreenCanvasGroup.alpha = 0;

		_playScreenCanvasGroup.interactable = true;
		_playScreenCanvasGroup.blocksRaycasts = true;

		TrackState ("Profiles");
	}

	private IEnumerator FadeToForParents(string url)
	{
		var fadeFrom = 0f;
		var fadeTo = 1f;

		_playScreenCanvasGroup.interactable = false;
		_playScreenCanvasGroup.blocksRaycasts = false;
		_profileScreenCanvasGroup.interactable = false;
		_profileScreenCanvasGroup.blocksRaycasts = false;
		_forParentsScreenCanvasGroup.interactable = false;
		_forParentsScreenCanvasGroup.blocksRaycasts = false;

		// The web view is created only if none exists. Later opens reuse it until CloseForParents
		// destroys it.
		if (_webView == null) {
			var prefab = (GameObject)Resources.Load("UniWebViewObject");
			var go = Instantiate(prefab, forParentsScreen.transform);
			var scale = _forParentsScreenCanvasGroup.GetComponentInParent<CanvasScaler>().transform.localScale.x;
			// The insets are 150 units scaled by the root canvas scale, so a scale of 2 gives 300
			// on each edge.
			var inset = Mathf.RoundToInt(150 * scale);
			_webView = go.GetComponent<UniWebView> ();
			_webView.autoShowWhenLoadComplete = false;
			_webView.insets = new UniWebViewEdgeInsets (inset, inset, inset, inset);
			_webView.url = url;
			_webView.Load ();
			_webView.Show (false, UniWebViewTransitionEdge.None, 0.4f, null);
		}

		float t = 0.0f;
		while (t < 1)
		{
			// Runs on fixed 0-to-1 and 1-to-0 curves, while the other fades start from the current
			// alpha.
			_forParentsScreenCanvasGroup.alpha = Mathf.SmoothStep(fadeFrom, fadeTo, t);
			_playScreenCanvasGroup.alpha = Mathf.SmoothStep(fadeTo, fadeFrom, t);
			t += Time.deltaTime / 0.1f;
			yield return null;
		}

		_forParentsScreenCanvasGroup.alpha = 1;
		_playScreenCanvasGroup.alpha = 0;

		_forParentsScreenCanvasGroup.interactable = true;
		_forParentsScreenCanvasGroup.blocksRaycasts = true;

		TrackState ("for parents");
	}

	/// <summary>
	/// StopCoroutine needs the same IEnumerator instance that was passed to StartCoroutine, which
	/// is why each fade is stored in _fadeRoutine.
	/// </summary>
	private void StopRoutineIfRunning(IEnumerator routine)
	{
		if (routine != null)
		{
			StopCoroutine(routine);
		}
	}

	#endregion
}
