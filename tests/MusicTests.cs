/*
 * Tests for sound. They cover the persistent music player with its state crossfades, crash and
 * result sounds and voice lines, plus the smaller random and timed sound components. The player is
 * created from the MusicPlayer resource and reached through MusicPlayer.Instance. Most checks read
 * "[sound]" and "[mixer]" log lines, or count the AudioSources under the player that play a given
 * clip.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MusicTests : LevelTest
{
	/// <summary>
	/// Loads a fresh test scene before creating the player and returns the instance it registered.
	/// </summary>
	static MusicPlayer NewMusicPlayer()
	{
		LoadTestScene();
		Object.Instantiate(Resources.Load("MusicPlayer"));
		return MusicPlayer.Instance;
	}

	/// <summary>
	/// Counts the player's child sources whose clip has the given name. A value of 1 means that
	/// music is playing exactly once.
	/// </summary>
	static int Playing(MusicPlayer player, string sound)
	{
		return player.GetComponentsInChildren<AudioSource>().Count(s => s.clip.name == sound);
	}

	[Fact]
	public void J12_Outro_AfterTheLastDayAndBackToTheMap()
	{
		Profile.activeProfile.hasHeardIntro = true;
		OpenLevel(24);
		Lay("RightUp", "Right", null, null, null, "RightDown", "Right", "RightDown");
		Play();
		// Winning level 24 leads to the Outro scene instead of the map, with the win mixer
		// snapshot, outro music and the completed voice.
		RunUntil(() => SceneManager.GetActiveScene().name == "Outro", 30f);
		Run(0.5f);
		Assert.True(Logged("[mixer] snapshot-in-game-win-lose"));
		Assert.True(Logged("[sound] music-outro"));
		Assert.True(Logged("[sound] vo-level-24-completed"));
		Assert.True(Host.Click("back"));
		Run(2f);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
		Assert.True(Logged("spel-map {"));
		NoErrors();
	}

	[Fact]
	public void J13_MusicPlayer_CrossfadesAndPlaysEachSound()
	{
		var player = NewMusicPlayer();
		// A second copy of the prefab removes itself, leaving one player kept in the
		// DontDestroyOnLoad scene.
		Object.Instantiate(Resources.Load("MusicPlayer"));
		Run(0.1f);
		Assert.Single(Object.FindObjectsOfType<MusicPlayer>());
		Assert.Equal("DontDestroyOnLoad", player.gameObject.scene.name);

		player.TransitionToState(MusicPlayer.State.Map);
		player.TransitionToState(MusicPlayer.State.InGameFlying);
		Run(0.1f);
		Assert.True(Logged("[mixer] snapshot-menu"));
		Assert.True(Logged("[sound] music-in-game-flying"));
		Assert.True(Logged("[sound] vo-start-flying"));
		// About 1.2 s after the switch, the map music is gone and only the flying music remains.
		Run(1.1f);
		Assert.Equal(0, Playing(player, "music-map"));
		Assert.Equal(1, Playing(player, "music-in-game-flying"));

		// First checks that no crash sound has played yet, so the later checks only pass because
		// of the calls below.
		foreach (var crash in new[] { "thunder", "water", "ground", "fly-away" }) Assert.False(Logged("crash-" + crash));
		player.PlayCrash(MusicPlayer.Crash.Thunder);
		player.PlayCrash(MusicPlayer.Crash.Water);
		player.PlayCrash(MusicPlayer.Crash.Ground);
		player.PlayCrash(MusicPlayer.Crash.FlyAway);
		player.PlayShipOutOfInstructions();
		player.PlayInGameLose();
		player.PlayInGameWin();
		player.PlaySlipstreamEnter();
		Run(0.1f);
		foreach (var sound in new[] { "thunder", "water", "ground", "fly-away" }.SelectMany(c => new[] { "sfx-crash-" + c, "vo-crash-" + c })
			.Concat(new[] { "sfx-crash-out-of-instructions", "music-in-game-lose", "music-in-game-win", "sfx-slipstream-enter" }))
			Assert.True(Logged("[sound] " + sound), sound);

		bool completed = false;
		Profile.activeProfile.hasHeardIntro = true;
		Profile.activeProfile.gameState.currentLevelIndex = 3;
		// The callback runs after about 1 s, between 0.9 and 1.1. The completed voice and map-win
		// music play only once the map is loaded.
		player.CompletedLevel(3, () => completed = true);
		Run(0.9f);
		Assert.False(completed);
		Run(0.2f);
		Assert.True(completed);
		player.OnMapLoaded();
		Run(0.6f);
		Assert.True(Logged("[sound] vo-level-3-completed"));
		Assert.True(Logged("[sound] music-map-win"));
		NoErrors();
	}

	[Fact]
	public void SameStateTwice_StartsOneMusic()
	{
		var player = NewMusicPlayer();
		player.TransitionToState(MusicPlayer.State.Map);
		// Asking for the same state twice starts the map music only once.
		player.TransitionToState(MusicPlayer.State.Map);
		Run(2f);
		Assert.Equal(1, Playing(player, "music-map"));
		Assert.Equal(1, Count("[sound] music-map"));
	}

	[Fact]
	public void IntroVoice_PlaysOncePerProfileAndIsSaved()
	{
		var player = NewMusicPlayer();
		// The intro voice plays on the first map load only, even after a state change. The heard
		// flag is also saved to the profile file.
		player.OnMapLoaded();
		player.TransitionToState(MusicPlayer.State.Loading);
		player.OnMapLoaded();
		Run(1f);
		Assert.Equal(1, Count("[sound] vo-intro"));
		Assert.True(Profile.Load(Profile.activeProfile.profileSavePath).hasHeardIntro);
	}

	[Fact]
	public void CompletedVoice_IsNotPlayedAfterTheLastDay()
	{
		var player = NewMusicPlayer();
		Profile.activeProfile.hasHeardIntro = true;
		Profile.activeProfile.gameState.currentLevelIndex = 24;
		// Level 24 is the last day, so no completed voice or map-win music plays for it, and a
		// null callback is accepted.
		player.CompletedLevel(24, null);
		player.OnMapLoaded();
		Run(1f);
		Assert.False(Logged("[sound] vo-level-24-completed"));
		Assert.False(Logged("[sound] music-map-win"));
	}

	[Theory]
	[InlineData(Ship.State.Idle, 2)]
	[InlineData(Ship.State.Flying, 3)]
	public void RandomShipSfx_PlaysAtTheIntervalOfTheShipsState(Ship.State state, int sounds)
	{
		LoadTestScene();
		var sfx = Spawn<RandomShipSfx>();
		sfx.sfxPrefabs = new[] { Scenes.Sound("creak", 0.1f), Scenes.Sound("sail", 0.1f) };
		sfx.SetState(state);
		// Over 5.5 s the idle state plays 2 random sounds and the flying state plays 3. The first
		// clip is picked at least as often as the second.
		Run(5.5f);
		Assert.Equal(sounds, Count("[sound] creak") + Count("[sound] sail"));
		Assert.True(Count("[sound] creak") >= Count("[sound] sail"));
	}

	[Fact]
	public void SoundEffects_PickPlaySpawnAndDestroyThemselves()
	{
		LoadTestScene();
		var clips = new[] { "a", "b", "c" }.Select(n => new AudioClip { name = n, length = 1 }).ToArray();
		var prefab = Engine.Prefab(() => {
			var go = new GameObject("Random");
			go.AddComponent<AudioSource>();
			var random = go.AddComponent<RandomSfx>();
			random.audioClips = clips;
			random.minVolume = 0.2f; random.maxVolume = 0.4f;
			random.minPitch = 0.5f; random.maxPitch = 1.5f;
			random.minDelay = 0.5f; random.maxDelay = 1f;
			random.playOnAwake = true;
			return go;
		});
		var source = Object.Instantiate(prefab).GetComponent<AudioSource>();
		// The delay is between 0.5 and 1 s, so at 0.45 s the clip, volume and pitch are already
		// picked but nothing plays. By 1.05 s it is playing.
		Run(0.45f);
		Assert.Contains(source.clip, clips);
		Assert.Equal(AudioDataLoadState.Loaded, source.clip.loadState);
		Assert.InRange(source.volume, 0.2f, 0.4f);
		Assert.InRange(source.pitch, 0.5f, 1.5f);
		Assert.False(source.isPlaying);
		Run(0.6f);
		Assert.True(source.isPlaying);

		var ambient = Spawn<RandomAmbientSfx>();
		ambient.sfxPrefab = Scenes.Sound("wind", 10, true);
		ambient.interval = 1f;
		// With a 1 s interval, two ambient sounds are spawned as children within 2.5 s.
		Run(2.5f);
		Assert.Equal(2, ambient.transform.childCount);

		var timed = Spawn<TimeDestruction>();
		timed.time = 1f;
		// The object survives at 0.9 s and is gone by 1.1 s, so it is destroyed once its 1 s time
		// is up.
		Run(0.9f);
		Assert.True(timed != null);
		Run(0.2f);
		Assert.True(timed == null);

		var cloud = Engine.Prefab(() => new GameObject("Cloud").AddComponent<ThunderCloud>().gameObject);
		cloud.GetComponent<ThunderCloud>().ambientRainSfxPrefab = Scenes.Sound("rain", 10, true);
		// The flag is set on the prefab between the two copies, so only the second copy starts
		// raining and adds a rain child.
		var dry = Object.Instantiate(cloud);
		cloud.GetComponent<ThunderCloud>().isRaining = true;
		var raining = Object.Instantiate(cloud);
		Run(0.1f);
		Assert.Equal(0, dry.transform.childCount);
		Assert.Equal(1, raining.transform.childCount);

		var particles = new GameObject("Sparks").AddComponent<ParticleSystem>();
		particles.gameObject.AddComponent<ParticleSystemRandomSeed>();
		// Adding the seed component alone, with no Run, already leaves the system playing with a
		// nonzero seed.
		Assert.True(particles.isPlaying);
		Assert.NotEqual(0u, particles.randomSeed);
		NoErrors();
	}
}
