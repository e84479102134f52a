// What every test shares: a clean engine with the example's scenes registered, a clean save
// folder, and the game's static state as at launch. Tests share the engine, so they run one at a
// time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	static GameTest() { Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath); }

	protected GameTest()
	{
		Engine.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		typeof(Profile).GetField("_activeProfile", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(BaseSceneController).GetField("_previousStateTrackingString", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
		Debug.quiet = true;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Scenes.RegisterAll();
		SceneManager.Register("Test", () => { });
	}

	/// <summary>A blank scene for the parts that no scene of the example holds.</summary>
	protected static void LoadTestScene() { Load("Test"); }

	protected static T Spawn<T>(string name = "Test") where T : Component { return new GameObject(name).AddComponent<T>(); }

	/// <summary>Loads a scene on its own, as when it is started in the editor, and runs a frame.</summary>
	protected static void Load(string scene, LoadSceneMode mode = LoadSceneMode.Single)
	{
		SceneManager.LoadSceneAsync(scene, mode);
		Engine.Run(0.05f);
	}

	protected static void Run(float seconds) { Engine.Run(seconds); }

	protected static bool Logged(string text) { return Debug.history.Any(l => l.Contains(text)); }

	protected static int Count(string text) { return Debug.history.Count(l => l.Contains(text)); }

	protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	protected static void NoErrors() { Assert.Empty(Engine.errors.Select(e => e.ToString())); }
}

/// <summary>A level opened on its own, as from its marker, and waiting for the player.</summary>
public abstract class LevelTest : GameTest
{
	protected BaseLevelController level;
	protected Toolbox toolbox;
	protected Lane lane;

	protected void OpenLevel(int index)
	{
		Profile.activeProfile.gameState.currentLevelIndex = index;
		Load("Level " + index);
		level = Find<BaseLevelController>();
		RunUntil(() => level.currentState == BaseLevelController.State.Equipping, 10f);
		toolbox = Find<Toolbox>();
		lane = toolbox.timeline.lane;
	}

	protected static void RunUntil(System.Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Engine.frameTime) Engine.Step();
		Assert.True(done());
	}

	protected Ship ship { get { return Object.FindObjectsOfType<Ship>().First(s => s.GetComponent<Collider2D>().enabled); } }

	protected Trigger[] SlotCards() { return lane.GetComponentsInChildren<Slot>().Select(s => s.GetComponentInChildren<Trigger>()).ToArray(); }

	protected void Lay(params string[] cards)
	{
		for (int i = 0; i < cards.Length; i++)
			if (cards[i] != null) Assert.True(Host.Drag(cards[i], i.ToString()));
	}

	protected void Play() { Assert.True(Host.Click("play")); }
}
