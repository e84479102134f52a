/*
 * Drives the profile screens end to end with simulated clicks and timed runs. The tests check the
 * active profile, the order of the profile buttons, screen fades read from CanvasGroup alpha,
 * scene switches, and the log lines written by analytics and the web view. Most tests begin with
 * StartGame, which loads the first scene and runs long enough for ProfilesController to exist
 * before Find looks it up. Saved profiles and the active-profile preference survive an engine
 * reset, and the first test relies on that.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProfilesTests : GameTest
{
	/// <summary>
	/// Collects the label of each Button under the profile buttons group and keeps only labels with
	/// the profile-name prefix, which filters out buttons with other labels. The result keeps child
	/// order, so comparing arrays also checks display order.
	/// </summary>
	static string[] ProfileButtonNames()
	{
		return Find<ProfilesController>().profileButtonsGroup.GetComponentsInChildren<Button>()
			.Select(b => b.GetComponentInChildren<Text>().text).Where(t => t.StartsWith("Spelare")).ToArray();
	}

	static void StartGame()
	{
		// Run advances the simulated clock, and one second gives InitialLoading time to bring up
		// Profiles.
		Load("InitialLoading");
		Run(1f);
	}

	[Fact]
	public void J3_Profiles_DefaultAddPickRememberAndPlay()
	{
		StartGame();
		// On a first start a default profile is created and made active.
		Assert.Equal("Spelare 1", Profile.activeProfile.name);
		Assert.Equal(new[] { "Spelare 1" }, ProfileButtonNames());
		// Click reports false here, because the profile name cannot be clicked from the play
		// screen.
		Assert.False(Host.Click("Spelare 1"));

		Assert.True(Host.Click("change player"));
		Run(0.5f);
		Assert.Equal(1f, Find<ProfilesController>().profileScreen.GetComponent<CanvasGroup>().alpha);
		// Play stays disabled on the profile screen until a profile is picked.
		Assert.False(Find<ProfilesController>().playButton.interactable);
		Assert.True(Host.Click("add"));
		Assert.Equal(new[] { "Spelare 1", "Spelare 2" }, ProfileButtonNames());
		Assert.True(Host.Click("Spelare 2"));
		Run(0.5f);
		Assert.Equal("Spelare 2", Profile.activeProfile.name);
		Assert.Equal(1f, Find<ProfilesController>().playScreen.GetComponent<CanvasGroup>().alpha);
		// Picking a profile switches back to the play screen and shows the picture that matches
		// that profile.
		Assert.Equal("small profile 2", Find<ProfilesController>().profileImage.sprite.name);

		Assert.True(Host.Click("play"));
		Run(3f);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);

		// A new start loads the saved profiles and the picked one.
		Engine.Reset();
		// Clears the cached static active profile through reflection, so the next read loads it
		// from the stored preference instead of memory.
		typeof(Profile).GetField("_activeProfile", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		// Registers the scenes again so the reset engine can load them.
		Scenes.RegisterAll();
		StartGame();
		Assert.Equal("Spelare 2", Profile.activeProfile.name);
		Assert.Equal(new[] { "Spelare 1", "Spelare 2" }, ProfileButtonNames());
		NoErrors();
	}

	[Fact]
	public void J2_LoadingScreen_SetsItselfUpAndSwitchesScenes()
	{
		// Loads Profiles directly, skipping InitialLoading, so this shows the Profiles scene sets
		// up the loading controller and music player itself.
		Load("Profiles");
		Run(0.2f);
		Assert.NotNull(LoadingController.instance);
		Assert.NotNull(MusicPlayer.Instance);
		Assert.Equal(new[] { "Profiles" }, SceneManager.loadedSceneNames);
		// Kept to check that clicking play removes the old EventSystem at once, before the scene
		// changes.
		var oldEventSystem = EventSystem.current;

		Host.Click("play");
		Run(0.1f);
		Assert.True(LoadingController.instance.loadingCanvas.enabled);
		Assert.Equal(1f, LoadingController.instance.loadingCanvas.GetComponentInChildren<CanvasGroup>().alpha);
		// Unity's == null is true for a destroyed object, so this passes once the EventSystem is
		// destroyed even though the reference remains.
		Assert.True(oldEventSystem == null);
		Assert.Equal(new[] { "Profiles" }, SceneManager.loadedSceneNames);

		// After 1.6 s in total, Map has replaced Profiles and the loading canvas is disabled and
		// faded to zero.
		Run(1.5f);
		Assert.Equal(new[] { "Map" }, SceneManager.loadedSceneNames);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
		Assert.False(LoadingController.instance.loadingCanvas.enabled);
		Assert.Equal(0f, LoadingController.instance.loadingCanvas.GetComponentInChildren<CanvasGroup>().alpha);
		Assert.True(Logged("TrackState briberio.example:barnkanalen:selmas-saga:spel-map"));
		NoErrors();
	}

	[Fact]
	public void J4_ForParents_OpensAndClosesTheWebView()
	{
		StartGame();
		var profiles = Find<ProfilesController>();
		Host.Click("for parents");
		Run(0.5f);
		// The web view is created as a child of the for-parents screen when that screen opens.
		var view = profiles.forParentsScreen.GetComponentInChildren<UniWebView>();
		Assert.True(view.shown);
		Assert.EndsWith("forforaldrar/index.html", view.loadedUrl);
		Assert.Equal(150, view.insets.top);
		Assert.Equal(1f, profiles.forParentsScreen.GetComponent<CanvasGroup>().alpha);

		Host.Click("close parents");
		Run(0.5f);
		// Closing destroys the web view and fades back to the play screen.
		Assert.Null(profiles.forParentsScreen.GetComponentInChildren<UniWebView>());
		Assert.True(Logged("[webview] hide"));
		Assert.Equal(0f, profiles.forParentsScreen.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(1f, profiles.playScreen.GetComponent<CanvasGroup>().alpha);

		Host.Click("for parents");
		Run(0.5f);
		// With the page opened again, pausing alone is enough to remove the web view.
		Engine.Pause(true);
		Assert.Null(profiles.forParentsScreen.GetComponentInChildren<UniWebView>());
		NoErrors();
	}

	[Fact]
	public void J14_Analytics_ScreensActionsAndLifecycle()
	{
		StartGame();
		Assert.True(Logged("[analytics] SetContext"));
		Assert.True(Logged("[analytics] TrackState briberio.example:barnkanalen:selmas-saga:spel-intro {"));
		Assert.True(Logged("[analytics] CollectLifecycleData"));
		Host.Click("play");
		Run(3f);
		Assert.True(Logged("TrackAction briberio.example:barnkanalen:selmas-saga:spel-play {"));
		// The play action carries the app name and, as previous state, the intro state tracked
		// before it.
		Assert.True(Logged("briberio_appname=julkalendern-selmas-saga, briberio_previousstate=briberio.example:barnkanalen:selmas-saga:spel-intro}"));
		Assert.True(Logged("[analytics] PauseCollectingLifecycleData"));
		// Clears the log so the next checks see only what pause and resume write, not the pause
		// line logged on leaving for Map.
		Debug.history.Clear();
		Engine.Pause(true);
		Assert.True(Logged("[analytics] PauseCollectingLifecycleData"));
		Engine.Pause(false);
		Assert.True(Logged("[analytics] CollectLifecycleData"));
		NoErrors();
	}

	[Fact]
	public void AddProfile_RefusesTheFifthAndHidesTheAddButton()
	{
		StartGame();
		Host.Click("change player");
		Run(0.5f);
		// Four adds on top of the default profile ask for five profiles, but only four get stored.
		for (int i = 0; i < 4; i++) Find<ProfilesController>().AddProfile();
		Assert.Equal(4, Profile.LoadAll().Length);
		Assert.False(Find<ProfilesController>().addProfileButton.gameObject.activeSelf);
	}

	[Fact]
	public void ProfileButtons_AreInNameOrder()
	{
		// Saved before start in reverse order, so the button order shows sorting by name rather
		// than save order.
		new Profile("Spelare 3").Save();
		new Profile("Spelare 2").Save();
		StartGame();
		Assert.Equal(new[] { "Spelare 1", "Spelare 2", "Spelare 3" }, ProfileButtonNames());
	}

	[Fact]
	public void ActiveProfile_FallsBackToADefaultWhenItsFileIsMissing()
	{
		// Confirms no file exists for the third profile before the preference is pointed at it.
		Assert.Null(Profile.Load(Path.Combine(Application.persistentDataPath, "profiles", "Spelare_3")));
		PlayerPrefs.SetString("active_profile", "Spelare 3");
		// Reading the active profile with its file missing falls back to the default, rewrites the
		// preference and saves the default so it can be loaded.
		Assert.Equal("Spelare 1", Profile.activeProfile.name);
		Assert.Equal("Spelare 1", PlayerPrefs.GetString("active_profile"));
		Assert.NotNull(Profile.Load(Profile.activeProfile.profileSavePath));
	}

	[Fact]
	public void Tracking_RemapsLowersDashesAndCarriesThePreviousStateFromStatesOnly()
	{
		StartGame();
		Host.Click("change player");
		Run(0.5f);
		Debug.history.Clear();
		Host.Click("add");
		Host.Click("Spelare 2");
		Run(0.5f);
		Assert.True(Logged("TrackAction briberio.example:barnkanalen:selmas-saga:spel-add-player {"));
		// The picked name is lowercased with its space turned into a dash. The previous state is
		// choose-player, the state tracked when the profile screen opened, not the add action.
		Assert.True(Logged("spel-select-spelare-2, briberio_contenttype=spel, briberio_appname=julkalendern-selmas-saga, briberio_previousstate=briberio.example:barnkanalen:selmas-saga:spel-choose-player}"));
		// The intro state tracked after picking still reports choose-player, because actions do
		// not update the previous state.
		Assert.True(Logged("spel-intro, briberio_contenttype=spel, briberio_appname=julkalendern-selmas-saga, briberio_previousstate=briberio.example:barnkanalen:selmas-saga:spel-choose-player}"));
	}

	[Fact]
	public void CloseForParents_WithNoPageOpenDoesNothing()
	{
		StartGame();
		Host.Click("change player");
		Run(0.5f);
		// Closing without an open page neither hides a web view nor leaves the profile screen.
		Find<ProfilesController>().CloseForParents();
		Run(0.5f);
		Assert.False(Logged("[webview] hide"));
		Assert.Equal(1f, Find<ProfilesController>().profileScreen.GetComponent<CanvasGroup>().alpha);
	}
}
