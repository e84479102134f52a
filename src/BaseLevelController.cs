/*
 * Runs one level: it loads the level, lets the player equip triggers, flies the ship and settles
 * the win or loss. TransitionToState is the hub, and each case starts camera, toolbox, music and
 * ship work. Later steps often run in completion callbacks or delayed actions that call
 * TransitionToState again. The ship, toolbox and blackout are found or created lazily and cached.
 * The ship reports its arrival through HandleOnShipArrived, which picks Winning or Losing. Every
 * level needs at least two checkpoints: index 0 is where the ship starts and index 1 is the goal.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BaseLevelController : BaseSceneController {

	/// <summary>
	/// The usual flow is Loading, Loaded, Equipping, then Flying, then Winning or Losing. Losing
	/// leads back to Equipping through Retry. NotDetermined is only the initial value.
	/// </summary>
	public enum State {
		Equipping,
		Flying,
		Winning,
		Losing,
		NotDetermined,
		Loading,
		Loaded,
	}

    public State currentState { get { return _currentState; } }

	public GameObject shipPrefab;
    public GameObject irrblossPrefab;
	private GameObject _ship;
	private Toolbox _toolbox;
    private Blackout _blackout;

	protected CameraController _cameraController;

	private State _currentState = State.NotDetermined;

    /// <summary>
    /// Counts losses for the lifetime of this controller and is never reset here. Once it reaches
    /// the constant below, each later loss shows the irrbloss button again.
    /// </summary>
    private int _numberOfFailures;
    private const int _numberOfFailuresBeforeIrrblossShown = 5;

	[Header("Tools")]

	[Space(10)]
	public int numberOfRightUp = 5;
	/// <summary>
	/// These three counts go to the tools drawer in the Loaded state, in the order right-up, right,
	/// right-down.
	/// </summary>
	public int numberOfRight = 5;
	public int numberOfRightDown = 5;

	/// <summary>
	/// Only the first two entries are read, as the start position and the goal. Code that reads
	/// indices 0 and 1 fails with fewer than two.
	/// </summary>
	[Space(10)]
	public Checkpoint[] checkpoints;
	/// <summary>
	/// Incremented on each win. Nothing else in this class reads it.
	/// </summary>
	[HideInInspector]
	public int currentCheckpointIndex;

	[Header("Solution")]
	public GameObject[]	solutionTriggers = new GameObject[8];

	/// <summary>
	/// Builds a new array on every read. A null prefab entry stays null, so each entry keeps its
	/// slot position when handed to the lane.
	/// </summary>
	private Trigger[] _solutionTriggers {
		get {
			var triggers = this.solutionTriggers.Select((GameObject triggerPrefab) => {
                if (triggerPrefab == null) {
                    return null;
                } else {
					return triggerPrefab.GetComponent<Trigger>();
				}
			});
			return triggers.ToArray();
		}
	}
	/// <summary>
	/// Horizontal distance from the start checkpoint to the goal. For example, start x=2 and goal
	/// x=38 gives 36.
	/// </summary>
	protected float levelDistance {
		get { 
			return checkpoints[1].transform.position.x - checkpoints[0].transform.position.x;
		}
	}


	[Space(10)]
	public bool		drawGrid = true;
	public Color	gridLineColor = new Color(0.4f, 0.4f, 0.3f, 1f);



	public delegate void Completion();

	/// <summary>
	/// The camera's movement bounds come from this object's BoxCollider2D. The object named
	/// MainCameraContainer must exist when Awake runs.
	/// </summary>
	public override void Awake() {
		base.Awake();
		this._cameraController = GameObject.Find("MainCameraContainer").GetComponent<CameraController>();
		this._cameraController.bounds = GetComponent<BoxCollider2D>();
	}

    /// <summary>
    /// Waits one frame before starting the Loading transition.
    /// </summary>
    IEnumerator Start() {
		base.Start();

        yield return null;
        this.TransitionToState(State.Loading);
    }

	void Update() {
		// Only checks while both the level and the ship are in their flying states.
		if (this._currentState == State.Flying) {
			Ship s = this.GetOrCreateShip().GetComponent<Ship>();
			if (s.state == Ship.State.Flying) {
				var shipPosition = s.transform.position;
				var camera = this._cameraController.mainCamera;

				Vector3 viewPortPosition = camera.WorldToViewportPoint(shipPosition);
				// The ship counts as gone once it passes 5% beyond the right, bottom or top edge
				// of the viewport, for example at viewport x 1.06. The left edge is not checked.
				bool right = viewPortPosition.x > 1.05f;
				bool vertical = viewPortPosition.y < -0.05 || viewPortPosition.y > 1.05f;
				bool outside = (right || vertical);

				var panel = GetOrCreateToolbox().lightPanel;
				Vector3 screenPoint = camera.WorldToScreenPoint(shipPosition);

				// The light panel follows the ship's screen position every frame while it flies.
				panel.SetPosition(screenPoint);
                if (outside) {
                    MusicPlayer.Instance.PlayCrash(MusicPlayer.Crash.FlyAway);
                    // Reports a failed arrival, which ends in HandleOnShipArrived and the Losing
                    // state.
                    GetOrCreateShip().GetComponent<Ship>().onShipArrived(false);
                }
			}
		}

	}

	/// <summary>
	/// Loads the Timeline scene additively and merges it into the active scene, so its objects,
	/// including the one named Toolbox, become part of this scene. Only after that does it move to
	/// Loaded.
	/// </summary>
	protected virtual IEnumerator LoadTimelineSceneAsync() {
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Timeline", LoadSceneMode.Additive);
		yield return asyncLoad;

        Scene currentScene = SceneManager.GetActiveScene();
        Scene timelineScene = SceneManager.GetSceneByName("Timeline");
        SceneManager.MergeScenes(timelineScene, currentScene);
		this.TransitionToState(State.Loaded);
	}

    public virtual void Play() {
		this.TransitionToState(State.Flying);
	}

	/// <summary>
	/// The lane reset, return to Equipping and light panel reset run only once the screen is fully
	/// black. The fade back in follows after 0.5 seconds.
	/// </summary>
	public virtual void Retry() {
        this.GetOrCreateBlackout().MakeBlackout(0.5f, () => {
            GetOrCreateToolbox().timeline.lane.Retry();
            this.TransitionToState(State.Equipping);
			this.GetOrCreateToolbox().lightPanel.SetPosition(this.GetOrCreateShip().transform.position);
			this.GetOrCreateToolbox().lightPanel.Show(false, true);
        }, null);
	}

	/// <summary>
	/// Calls Configure on every SnowBlock-tagged object that has the component. Objects without the
	/// component are skipped.
	/// </summary>
	void ResetSnowBlocks() {
		var snowBlocks = GameObject.FindGameObjectsWithTag("SnowBlock");
		if (snowBlocks != null) {
			foreach (var o in snowBlocks) {
				var snowBlock = o.GetComponent<SnowBlocks>();
				if (snowBlock != null) {
					snowBlock.Configure();
				}
			}
		}
	}

	void ResetRollingStones() {
		var rollingStones = GameObject.FindGameObjectsWithTag("RollingStone");
		if (rollingStones != null) {
			foreach (var o in rollingStones) {
				var rollingStone = o.GetComponent<RollingStone>();
				if (rollingStone != null) {
					rollingStone.Configure();
				}
			}
		}
	}

	/// <summary>
	/// One WindController-tagged object may carry a renderer, a controller, or both, and each
	/// present component is reconfigured.
	/// </summary>
	void ResetWindController() {
		var windControllers = GameObject.FindGameObjectsWithTag("WindController");

		if (windControllers != null) {
			foreach (var o in windControllers) {
				var windRenderer = o.GetComponent<WindRenderer>();
				if (windRenderer != null) {
					windRenderer.Configure();
				}
				var windController = o.GetComponent<WindController>();
				if (windController != null) {
					windController.Configure();
				}
			}
		}
	}

	/// <summary>
	/// The switch runs even if the state did not change, so entering the same state again repeats
	/// all of its side effects.
	/// </summary>
	protected virtual void TransitionToState(State state) {
		var oldState = this._currentState;
		if (this._currentState != state) {
			this._currentState = state;
		}

        switch (this._currentState) {
            case State.Loading:
				{
	                // The ship is placed at checkpoint 0, and the camera moves onto it in x and y
	                // while keeping its own z.
	                SpawnShip();

					var newPos = GetOrCreateShip().transform.position;
					newPos.z = this._cameraController.mainCamera.transform.position.z;
					this._cameraController.mainCamera.transform.position = newPos;

	                this._cameraController.mainCamera.orthographicSize = 20f;

					this._cameraController.DestroyBlackout();

                    MusicPlayer.Instance.TransitionToState(MusicPlayer.State.InGameIdle);

	                StartCoroutine(LoadTimelineSceneAsync());
					break;
	            }
			case State.Loaded:
	            {
					// Derives the camera insets so that the level span lines up with the timeline
					// lane on screen.
					var canvasRect = ((RectTransform)GetOrCreateToolbox().transform).rect;
					var trackRect = ((RectTransform)GetOrCreateToolbox().timeline.lane.transform).rect;
					var triggerRect = ((RectTransform)GetOrCreateToolbox().timeline.lane.GetComponentInChildren<Slot>().transform).rect;

					// Adding and then subtracting the slot width leaves the track width plus the
					// layout spacing.
					var availableWidth = trackRect.width + triggerRect.width + GetOrCreateToolbox().timeline.lane.GetComponent<HorizontalLayoutGroup>().spacing;
					availableWidth -= triggerRect.width;

					var widthDiff = canvasRect.width - availableWidth;
					var expectedCameraContainerWidth = availableWidth / canvasRect.width;
					// For example, canvas 1000, track 700 and spacing 20 give an available width
					// of 720 and a ratio of 0.72. With a level distance of 36, the screen is 50
					// units wide and diff is 14.
					var expectedScreenWidthInWorldCoordinates = this.levelDistance / expectedCameraContainerWidth;
					var diff = expectedScreenWidthInWorldCoordinates - this.levelDistance;

					var scale = GetOrCreateToolbox().transform.GetComponentInParent<CanvasScaler>().transform.localScale;
					var trackOffset = GetOrCreateToolbox().timeline.lane.GetComponentInChildren<Slot>().transform.position.x / scale.x;
					var trackDiff = trackOffset / widthDiff;
					// trackDiff splits the extra width between the two sides. With the slot at
					// x/scale=140 and widthDiff 280, trackDiff is 0.5, so the min and max insets
					// are both 7.
					this._cameraController.cameraFollow.minInset = new Vector2(diff * trackDiff, 0f);
					this._cameraController.cameraFollow.maxInset = new Vector2(diff * (1f - trackDiff), 0f);


                    GetOrCreateToolbox().toolsDrawer.SetNumberOfTriggers(this.numberOfRightUp, this.numberOfRight, this.numberOfRightDown);

					// The lane maps its positions onto the world span from checkpoint 0 to
					// checkpoint 1.
					GetOrCreateToolbox().timeline.lane.worldPositionMin = this.checkpoints[0].transform.position;
					GetOrCreateToolbox().timeline.lane.worldPositionMax = this.checkpoints[1].transform.position;
					GetOrCreateToolbox().timeline.lane.solution = this._solutionTriggers;

                    // After 1 second, the camera zooms to the checkpoints, then the toolbox is
                    // shown. Only then does the level enter Equipping.
                    this.ExecuteIn(1f, () => {
					    this._cameraController.ZoomToFitCheckpoints(this.checkpoints, true, () => {
						    GetOrCreateToolbox().Show(() => {
							    this.TransitionToState(State.Equipping);
						    });
					    });
                    });
					break;
	            }
            case State.Equipping:
                {
					// Coming from Loaded keeps the ship that Loading spawned. From any other
					// state, the old ship is destroyed and a new one is placed at the start.
					this.SpawnShip(oldState != State.Loaded);
					this.GetOrCreateShip().GetComponent<Ship>().TransitionToState(Ship.State.Idle);

                    this._cameraController.SetTarget(null);
					this._cameraController.pannable = true;

					this._cameraController.ZoomToFitCheckpoints(this.checkpoints, false);

					this._cameraController.cameraFollow.pointOfInterest = null;

					// Moving hazards are reset on every entry to Equipping, so each attempt starts
					// from the same layout.
					this.ResetSnowBlocks();
					this.ResetRollingStones();
					this.ResetWindController();

                    MusicPlayer.Instance.TransitionToState(MusicPlayer.State.InGameIdle);

					GetOrCreateToolbox().SetActive(true, () => {
						GetOrCreateToolbox().GetComponentInChildren<Lever>().Toggle(false);
						GetOrCreateToolbox().EnablePlayButton(true);
					});
					break;
				}
			case State.Flying:
                {
					// The camera stops panning and returns to the origin first. The lane segments
					// are handed to the ship's steering only after that pan completes.
					this._cameraController.SetTarget(null);
					this._cameraController.pannable = false;

					StartCoroutine(this._cameraController.PanToOrigin(() => {
                        GetOrCreateToolbox().GetComponentInChildren<Lever>().Toggle(true);

						var segments = GetOrCreateToolbox().timeline.lane.Segments();
						var steering = GetOrCreateShip().GetComponent<ShipSteering>();
						steering.segments = segments;

						var screenPos = this._cameraController.mainCamera.WorldToScreenPoint(GetOrCreateShip().transform.position);
						GetOrCreateToolbox().lightPanel.SetPosition(screenPos);
						GetOrCreateToolbox().lightPanel.Show(true, true);

						// The ship starts flying and the camera follows it only once the toolbox
						// has been hidden.
						GetOrCreateToolbox().SetActive(false, () => {
							this._cameraController.SetTarget(GetOrCreateShip().transform);
							GetOrCreateShip().GetComponent<Ship>().TransitionToState(Ship.State.Flying);

							MusicPlayer.Instance.TransitionToState(MusicPlayer.State.InGameFlying);
							GetOrCreateToolbox().EnablePlayButton(true);
						});
					}));

					break;
                }
			case State.Winning:
				{
                    // Marks the current level finished and saves the profile before any animation
                    // starts.
                    ++this.currentCheckpointIndex;

					var gameState = Profile.activeProfile.gameState;
					gameState.FinishLevelIndex(gameState.currentLevelIndex);
					Profile.activeProfile.Save();

					var ship = GetOrCreateShip().GetComponent<Ship>();
					ship.TransitionToState(Ship.State.Idle);

					GetOrCreateToolbox().LockAndResetTriggers();

                    GetOrCreateToolbox().EnablePlayButton(false);

					// The chain runs in order: the ship's winning sequence, the level-completed
					// music, the blackout, then the scene load. If no Blackout is found, no scene
					// is loaded.
					StartCoroutine(ship.WinningSequence(() => {
                        MusicPlayer.Instance.CompletedLevel(Profile.activeProfile.gameState.currentLevelIndex, () => {
                            var blackout = GetOrCreateBlackout();
                            if (blackout != null) {
                                blackout.MakeBlackout(0.5f, () => {
                                    // Level index 24 loads the Outro scene, and every other index
                                    // returns to the Map.
                                    if (Profile.activeProfile.gameState.currentLevelIndex == 24) {
                                        base.LoadScene("Outro");    
                                    } else {
                                        base.LoadScene("Map");
                                    }
                                }, null);
                            }
                        });
                    }));

					break;
				}
            case State.Losing:
                {
					this.GetOrCreateShip().GetComponent<Ship>().TransitionToState(Ship.State.Crashing);
					MusicPlayer.Instance.PlayInGameLose();
                    // The play button stays disabled until Retry brings the level back to
                    // Equipping.
                    _numberOfFailures++;
                    GetOrCreateToolbox().EnablePlayButton(false);
                    // Retry starts after 2 seconds. The inner 0.5-second timer starts when Retry
                    // is called, not when its blackout ends.
                    this.ExecuteIn(2f, () => {
                        Retry();
                        this.ExecuteIn(0.5f, () => {
                            GetOrCreateToolbox().lightPanel.Show(false, true);
							GetOrCreateToolbox().LockAndResetTriggers();
                            // With the threshold of 5, the fifth loss and every later one shows
                            // the irrbloss button.
                            if (_numberOfFailures >= _numberOfFailuresBeforeIrrblossShown) {
                                GetOrCreateToolbox().timeline.ShowIrrblossButton(true, true);
                            }
                        });
                    });
                    break;
                }
        }
	}

    /// <summary>
    /// A failed search leaves the cache null, so the next call searches again.
    /// </summary>
    private Blackout GetOrCreateBlackout() {
        if (this._blackout != null) {
            return this._blackout;
        }

        this._blackout = FindObjectOfType<Blackout>();

        return this._blackout;
    }

	/// <summary>
	/// A new ship has its arrival callback wired to HandleOnShipArrived. Any replacement ship made
	/// here gets the same wiring.
	/// </summary>
	protected GameObject GetOrCreateShip() {
		if (this._ship != null) {
			return this._ship;
		}

		this._ship = Instantiate(this.shipPrefab);
		var ship = this._ship.GetComponent<Ship>();

		ship.onShipArrived = HandleOnShipArrived;

		print("Instatiating ship");

		return this._ship;
	}

	/// <summary>
	/// The field is cleared right after Destroy, so the next call creates a fresh ship at once. A
	/// false argument only moves the existing ship back to checkpoint 0.
	/// </summary>
	void SpawnShip(bool destroyCurrent = true) {
		if (destroyCurrent && this._ship != null) {
			print("Destroying current ship..");
			Destroy(this._ship);
			this._ship = null;
		}

		print("Spawning ship..");
		this.GetOrCreateShip().transform.position = this.checkpoints[0].transform.position;
	}

	/// <summary>
	/// Within 1 unit of the goal counts as a win. For example, a distance of 0.8 wins and 1.2
	/// loses, whatever the value of outOfInstructions.
	/// </summary>
	private void HandleOnShipArrived(bool outOfInstructions = false) {
		var c = this.checkpoints[1];
		var checkpointPos = c.transform.position;

		var dist = Vector3.Distance(checkpointPos, this.GetOrCreateShip().transform.position);
		print("Anchored " + dist + " from checkpoint..");
		if (dist <= 1f) {
			this.TrackAction("success");
			this.TransitionToState(State.Winning);
		} else {
			this.TrackAction("failure");
            if (outOfInstructions) {
                MusicPlayer.Instance.PlayShipOutOfInstructions();
            }
			this.TransitionToState(State.Losing);
		}
	}
		

	/// <summary>
	/// Looks the Toolbox up by object name and caches it. Callers need it to exist, which it does
	/// after the Timeline scene merge.
	/// </summary>
	protected Toolbox GetOrCreateToolbox() {
		if (this._toolbox != null) {
			return this._toolbox;
		}

		this._toolbox = GameObject.Find("Toolbox").GetComponent<Toolbox>();

		return this._toolbox;
	}

	/// <summary>
	/// Spawns the irrbloss as a child at the origin of the first segment of the solution path and
	/// makes the camera follow it. The solution must produce at least one segment.
	/// </summary>
	public void ShowIrrbloss() {
        var segments = this.GetOrCreateToolbox().timeline.lane.SegmentsForTriggers(this._solutionTriggers.ToList());
        var origin = segments[0].origin;
        var irrblossObject = Instantiate(this.irrblossPrefab, origin, Quaternion.identity, transform);
        var irrbloss = irrblossObject.GetComponent<Irrbloss>();
        irrbloss.segments = segments;
        irrbloss.TransitionToState(Irrbloss.State.Flying);
        this._cameraController.SetTarget(irrblossObject.transform);
	}

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor. It renames an object
	/// that still has the default name and moves it to the origin.
	/// </summary>
	void Reset() {
		if (this.name == "GameObject") {
			this.name = "~~ GIZMO GRID ~~";
		}
		this.transform.position = Vector3.zero;
	}

	void OnDrawGizmos() {
		if (!this.drawGrid) {
			return;
		}

		var min = this.checkpoints[0].transform.position;
		var max = this.checkpoints[1].transform.position;

		int size = 8;
		int padding = 2;
		// The grid cell size is one eighth of the level distance. For checkpoints at x=0 and x=16,
		// spacing is 2.
		float spacing = (max.x - min.x) / size;

		Color centerLineColor = Color.Lerp(Color.white, this.gridLineColor, 0.5f);

		// Draws 17 horizontal lines spanning 8 cells above and below the start. With spacing 2,
		// each runs from x=-4 to x=20, two cells past each checkpoint.
		for (int i = -size; i <= size; i++) {
			Vector3 start = new Vector3(min.x - (spacing * padding), min.y + (spacing * i));
			Vector3 end = new Vector3(start.x + (spacing * (size + padding * 2)), start.y);

			Gizmos.color = this.gridLineColor;
			if (i == 0) {
				Gizmos.color = centerLineColor;
			}

			Gizmos.DrawLine(start, end);
		}

		// Draws 13 vertical lines, from 2 cells before the start to 2 cells past the goal. The
		// line through the start uses the lighter center colour.
		for (int i = -padding; i <= size + padding; i++) {
			Vector3 start = new Vector3(min.x + (spacing * i), min.y - (spacing * size));
			Vector3 end = new Vector3(start.x, min.y + (spacing * size));

			Gizmos.color = this.gridLineColor;
			if (i == 0) {
				Gizmos.color = centerLineColor;
			}

			Gizmos.DrawLine(start, end);
		}
	}
}
