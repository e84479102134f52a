/*
 * Keeps one persistent music player that switches audio mixer snapshots and music per game state,
 * and spawns one-shot music, voice-over and effect objects as its children. TransitionToState
 * alternates between two music slots, so the new state's music starts while the previous music is
 * destroyed just after the snapshot crossfade. Level-complete and intro voice-over and the win
 * music are held in two fields, so the next state change fades them out. CompletedLevel sets a
 * flag that OnMapLoaded reads to play the matching voice-over once the map is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MusicPlayer : MonoBehaviour
{
	public delegate void Completion();

	public enum State
	{
		NotDetermined,
		InGameIdle,
		InGameFlying,
		InGameWinLose,
		Map,
		Loading,
		Profiles,
		Outro,
	}

	public enum Crash
	{
		Thunder,
		Water,
		Ground,
		FlyAway
	}
	
	/// <summary>
	/// Starts as NotDetermined, the default enum value, so the first call with any other state
	/// always runs.
	/// </summary>
	private State _currentState;
	[Header("Snapshot")]
	public AudioMixerSnapshot inGameIdleSnapshot;
	public AudioMixerSnapshot inGameFlyingSnapshot;
	public AudioMixerSnapshot inGameWinLoseSnapshot;
	public AudioMixerSnapshot menuSnapshot;
	public AudioMixerSnapshot loadingSnapshot;
	[Header("Music")]
	public GameObject inGameIdleMusic;
	public GameObject inGameFlyingMusic;
	public GameObject inGameWinMusic;
	public GameObject inGameLoseMusic;
	[Space(10)]
	public GameObject mapMusic;
	public GameObject mapWinMusic;
	[Space(10)]
	public GameObject loadingMusic;
	[Space(10)]
	public GameObject profilesMusic;
	[Space(10)]
	public GameObject outroMusic;
	[Header("Voice Over")]
	public GameObject introVO;
	public GameObject startFlyingVoiceOver;
	public GameObject[] levelCompletedVoiceOver;
	[Space(10)]
	public GameObject crashThunderVO;
	public GameObject crashWaterVO;
	public GameObject crashGroundVO;
	public GameObject crashFlyAwayVO;
	[Header("SFX")]
	public GameObject crashThunder;
	public GameObject crashWater;
	public GameObject crashGround;
	public GameObject crashFlyAway;
	public GameObject crashOutOfInstructions;
	[Space(10)]
	public GameObject slipstreamEnter;
	
	private static MusicPlayer instance = null;
	public static MusicPlayer Instance{ get {return instance;}}

	private bool playWinVoOnMapLoaded = false;

	private GameObject _completedLevelVO;
	private GameObject _completedLevelMusic;
	private GameObject[] _music = new GameObject[2];
	/// <summary>
	/// Index of the slot holding the current music. Starting at 1 makes the first transition fill
	/// slot 0.
	/// </summary>
	private int _lastBufferIndex = 1;
	private float _transitionDuration = 1f;
	
	private void Awake ()
	{
		// keep only the first instance alive
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	public void TransitionToState(State state)
	{
		// A request for the current state does nothing, so the same music is not restarted.
		if (state != _currentState)
		{
			_currentState = state;
			SnapshotForState(state).TransitionTo(_transitionDuration);

			int newIndex = _lastBufferIndex == 1 ? 0 : 1;
			_music[newIndex] = Instantiate(SoundPrefabForState(state));
			_music[newIndex].transform.SetParent(transform);
			// The old music lives 0.1 s past the 1 s snapshot transition before it is destroyed.
			Destroy(_music[_lastBufferIndex], _transitionDuration + .1f);
			_lastBufferIndex = newIndex;

			if (_completedLevelVO != null)
				StartCoroutine(FadeOutAudio(_completedLevelVO.GetComponent<AudioSource>()));
			if (_completedLevelMusic != null)
				StartCoroutine(FadeOutAudio(_completedLevelMusic.GetComponent<AudioSource>()));
			// Cleared once handed to a fade, so a second state change does not fade them again.
			_completedLevelVO = null;
			_completedLevelMusic = null;
			
			switch (_currentState)
			{
				case State.InGameFlying:
					var vo = Instantiate(startFlyingVoiceOver);
					vo.transform.SetParent (transform);
					break;
			}
		}
	}

	public void CompletedLevel(int levelNumber, Completion completion)
	{
		SnapshotForState(State.InGameWinLose).TransitionTo(_transitionDuration);

		GameObject newMusic = Instantiate(inGameWinMusic);
		float length = newMusic.GetComponent<AudioSource>().clip.length;

		newMusic.transform.SetParent(transform);

		// The completion is scheduled through ExecuteIn with the clip length minus 3 seconds; for
		// example, a 10 s clip gives 7 s.
		this.ExecuteIn(length - 3f, () => {
			if (completion != null)
				completion.Invoke();
		});

		GameState state = Profile.activeProfile.gameState;
		// Arms the map voice-over only for level indices below 24. PlayOutro uses element 24 of
		// levelCompletedVoiceOver itself.
		playWinVoOnMapLoaded = state.currentLevelIndex < 24;
	}

	public void PlayInGameWin()
	{
		SnapshotForState(State.InGameWinLose).TransitionTo(_transitionDuration);
		GameObject newMusic = Instantiate(inGameWinMusic);
		newMusic.transform.SetParent(transform);
	}

	public void PlayInGameLose()
	{
		SnapshotForState(State.InGameWinLose).TransitionTo(_transitionDuration);
		GameObject newMusic = Instantiate(inGameLoseMusic);
		newMusic.transform.SetParent(transform);
	}

	public void PlayShipOutOfInstructions()
	{
		Instantiate(crashOutOfInstructions, transform);
	}
	
	public void PlayOutro()
	{
		// Stored in the completed-level fields so the next TransitionToState fades both out.
		_completedLevelMusic = Instantiate(outroMusic);
		_completedLevelVO = Instantiate(levelCompletedVoiceOver[24]);
		
		_completedLevelVO.transform.SetParent(transform);
		_completedLevelMusic.transform.SetParent(transform);
	}
	
	public void PlayCrash(Crash crash)
	{
		switch (crash)
		{
			case Crash.Thunder:
				var thunderSound = Instantiate(crashThunder);
				thunderSound.transform.SetParent(transform);
				var thunderVo = Instantiate(crashThunderVO);
				thunderVo.transform.SetParent(transform);
				break;
			case Crash.Water:
				var waterSound = Instantiate(crashWater);
				waterSound.transform.SetParent(transform);
				var waterVo = Instantiate(crashWaterVO);
				waterVo.transform.SetParent(transform);
				break;
			case Crash.Ground:
				var groundSound = Instantiate(crashGround);
				groundSound.transform.SetParent(transform);
				var groundVo = Instantiate(crashGroundVO);
				groundVo.transform.SetParent(transform);
				break;
			case Crash.FlyAway:
				var flyAwaySound = Instantiate(crashFlyAway);
				flyAwaySound.transform.SetParent(transform);
				var flyAwayVo = Instantiate(crashFlyAwayVO);
				flyAwayVo.transform.SetParent(transform);
				break;
		}
	}
	
	public void PlaySlipstreamEnter()
	{
		var slipstream = Instantiate(slipstreamEnter);
		slipstream.transform.SetParent (transform);
	}
	
	public void OnMapLoaded()
	{
		TransitionToState(State.Map);
		
		Profile profile = Profile.activeProfile;
		// A profile that has not heard the intro gets it once, and that flag is saved. Otherwise
		// the win voice-over plays if CompletedLevel armed it.
		if (!profile.hasHeardIntro)
		{
			_completedLevelVO = Instantiate(introVO);
			_completedLevelVO.transform.SetParent(transform);
			profile.hasHeardIntro = true;
			profile.Save();
		}
		else if (playWinVoOnMapLoaded)
		{
			//Hack: Play completed level voice after we start playing the map music
			this.ExecuteIn(.5f, () => {
				// The index is read when the delayed call runs, not when it was scheduled.
				int index = profile.gameState.currentLevelIndex;
				_completedLevelVO = Instantiate(levelCompletedVoiceOver[index]);
				_completedLevelVO.transform.SetParent(transform);

				_completedLevelMusic = Instantiate(mapWinMusic);
				_completedLevelMusic.transform.SetParent(transform);
			});
			// Cleared right away, so a second map load before the delay does not schedule another
			// voice-over.
			playWinVoOnMapLoaded = false;
		}
	}
	
	private AudioMixerSnapshot SnapshotForState(State state)
	{
		// Profiles shares the flying snapshot and Outro shares the win/lose snapshot.
		// NotDetermined has no snapshot and logs an error.
		switch(state)
		{
		case State.InGameIdle:
			return inGameIdleSnapshot;
		case State.InGameFlying:
		case State.Profiles:
			return inGameFlyingSnapshot;
		case State.InGameWinLose:
		case State.Outro:
			return inGameWinLoseSnapshot;
		case State.Map:
			return menuSnapshot;
		case State.Loading:
			return loadingSnapshot;
		default:
			Debug.LogError("No Audio Mixer Snapshot for state " + state);
			return null;
		}
	}
	
	private GameObject SoundPrefabForState(State state)
	{
		// InGameWinLose has no prefab here; its music is spawned by PlayInGameWin, PlayInGameLose
		// and CompletedLevel instead.
		switch (state)
		{
		case State.InGameIdle:
			return inGameIdleMusic;
		
		case State.InGameFlying:
			return inGameFlyingMusic;
			
		case State.Map:
			return mapMusic;
		
		case State.Loading:
			return loadingMusic;
		
		case State.Profiles:
			return profilesMusic;
		
		case State.Outro:
			return outroMusic;
		
		default:
			Debug.LogError("No Sound Prefab for state " + state);
			return null;
		}
	}
	
	private IEnumerator FadeOutAudio(AudioSource audioSource)
	{
		int target = 0;

		if (audioSource != null)
		{
			// Volume drops by 0.05 per frame, so full volume reaches zero in about 20 frames,
			// after which the object is destroyed.
			while (audioSource.volume > target)
			{
				audioSource.volume -= 0.05f;
				yield return null;
			}
			
			Destroy(audioSource.gameObject);
		}
	}
}
