/*
 * Runs a guided first level on top of the base level controller. The tutorial starts when the
 * level first reaches Equipping. From then on, only the current step's slot and trigger colliders
 * stay enabled, and the animator's CurrentStep integer tracks progress. Update advances that
 * integer when a step's slot is filled or Play is pressed. A ghost copy of the ship keeps flying
 * the current lane program and is recreated each time it arrives, and LateUpdate keeps it faded
 * and sorted low.
 */
using System;

using UnityEngine;


public class TutorialLevelController : BaseLevelController {
  #region Private variables

  public Material grayscaleMaterial;
  public GameObject tutorialVOPrefab;

  private GameObject _tutorial;
  private Animator _tutorialAnimator;
  private bool _runningTutorial;
  private bool _havePressedPlay;
  private GameObject _ghost;

  private System.Collections.Generic.List<GameObject> _tutorialStepGameObjects = new System.Collections.Generic.List<GameObject>();
  private Slot[] _tutorialStepSlots = new Slot[3];
  private Trigger[] _tutorialStepTriggers = new Trigger[3];

  #endregion

  #region Unity functions

  void Update () {
    if (_runningTutorial) {
      // Steps 1 to 3 wait for their slot in _tutorialStepSlots (index step - 1) to be filled; step
      // 4 waits for Play.
      int currentStep = _tutorialAnimator.GetInteger("CurrentStep");
      switch (currentStep) {
      case 1:
        if (!_tutorialStepSlots[currentStep - 1].IsEmpty()) {
          FinishTutorialStep(currentStep);
        }
        break;

      case 2:
        if (!_tutorialStepSlots[currentStep - 1].IsEmpty()) {
          FinishTutorialStep(currentStep);
        }
        break;

      case 3:
        if (!_tutorialStepSlots[currentStep - 1].IsEmpty()) {
          FinishTutorialStep(currentStep);
        }
        break;

      case 4:
        if (_havePressedPlay) {
          FinishTutorialStep(currentStep);
        }
        break;

      default:
        print("Unhandled tutorial step!");
        break;
      }
    } else if (currentState == State.Equipping) {
      // Runs once, when the level first reaches Equipping; after this _runningTutorial is true and
      // this branch is skipped.
      ToggleTutorial(true);
      Instantiate(tutorialVOPrefab);
    } else if (currentState == State.Flying) {
      // While the ship is flying, the light panel is moved to the ship's screen position each
      // frame.
      Camera camera = _cameraController.mainCamera;
      Vector3 shipPosition = GetOrCreateShip().transform.position;
      LightPanel lightPanel = GetOrCreateToolbox().lightPanel;
      Vector3 shipScreenPosition = camera.WorldToScreenPoint(shipPosition);
      lightPanel.SetPosition(shipScreenPosition);
    }
  }

  void LateUpdate () {
    if (_ghost != null) {
      // The ghost is replaced on every arrival, so its styling is reapplied each frame to
      // whichever instance exists.
      var renderers = _ghost.GetComponentsInChildren<SpriteRenderer>();
      foreach (var renderer in renderers) {
        renderer.material = grayscaleMaterial;
        var color = renderer.color;
        color.a = 0.4f;
        renderer.color = color;
        renderer.sortingOrder = -10;
      }
    }
  }

  #endregion

  #region Base level controller overrides

  public override void Play ()
  {
    _havePressedPlay = true;
    base.Play ();
    GetOrCreateToolbox().GetComponentInChildren<Lever>().HideIcon(true);
  }

  /// <summary>
  /// This override is empty and does not call the base, so retrying does nothing in this level.
  /// </summary>
  public override void Retry ()
  {
  }

  protected override System.Collections.IEnumerator LoadTimelineSceneAsync ()
  {
    yield return StartCoroutine(base.LoadTimelineSceneAsync());

    _tutorial = GameObject.FindGameObjectWithTag("Tutorial");
    // Every child of the Tutorial-tagged object becomes one step and stays hidden until reached;
    // ToggleTutorial and FinishTutorialStep index this list.
    for (int i = 0; i < _tutorial.transform.childCount; ++i) {
      GameObject go = _tutorial.transform.GetChild(i).gameObject;
      go.SetActive(false);
      _tutorialStepGameObjects.Add(go);
    }
  }

  #endregion

  #region Private functions

  private void ToggleTutorial(bool run) {
    _runningTutorial = run;
    _tutorialAnimator = _tutorial.GetComponent<Animator>();
    _tutorialAnimator.enabled = _runningTutorial;
    if (_runningTutorial) {
      Slot[] slots = GetOrCreateToolbox().GetComponentsInChildren<Slot>();
      foreach (Slot slot in slots) {
        var collider = slot.GetComponentInChildren<Collider2D>();
        collider.enabled = false;
      }

      Trigger[] triggers = GetOrCreateToolbox().GetComponentsInChildren<Trigger>();
      foreach (Trigger trigger in triggers) {
        var collider = trigger.GetComponentInChildren<Collider2D>();
        collider.enabled = false;
      }

      // Indices 0, 1 and 7 pick the three step slots, so the toolbox needs at least eight slots.
      _tutorialStepSlots[0] = slots[0];
      _tutorialStepSlots[1] = slots[1];
      _tutorialStepSlots[2] = slots[7];
      _tutorialStepTriggers = triggers;

      _tutorialStepSlots[0].GetComponentInChildren<Collider2D>().enabled = true;
      _tutorialStepTriggers[0].GetComponentInChildren<Collider2D>().enabled = true;
      _tutorialStepGameObjects[0].SetActive(true);
      GetOrCreateToolbox().EnablePlayButton(false);
    } else {
      foreach (GameObject go in _tutorialStepGameObjects) {
        // _runningTutorial is false at this point, so every step object is hidden.
        go.SetActive(_runningTutorial);
      }
      Destroy(_ghost);
      _ghost = null;
    }
  }

  private void FinishTutorialStep(int step) {
    // With four step objects: step 1 shows object 1 and enables slot 1 and trigger 1; step 3 takes
    // the else branch and enables Play; step 4 ends the tutorial.
    if (step >=_tutorialStepGameObjects.Count) {
      ToggleTutorial(false);
      return;
    }

    _tutorialStepGameObjects[step - 1].SetActive(false);
    _tutorialStepGameObjects[step].SetActive(true);

    if (step < _tutorialStepSlots.Length) {
      _tutorialStepSlots[step - 1].GetComponentInChildren<Collider2D>().enabled = false;
      _tutorialStepSlots[step].GetComponentInChildren<Collider2D>().enabled = true;
      _tutorialStepTriggers[step].GetComponentInChildren<Collider2D>().enabled = true;
    } else {
      GetOrCreateToolbox().EnablePlayButton(true);
    }

    // Update reads this value on the next frame, so setting it moves Update's switch to the next
    // case.
    _tutorialAnimator.SetInteger("CurrentStep", step + 1);
    GetOrCreateToolbox().timeline.lane.SetActive(false);
    // Restarting the ghost makes it replay the lane's current segments after each completed step.
    HandleOnGhostArrived();
  }

  private GameObject GetOrCreateGhost() {
    if (_ghost == null) {
      // The clone reports its arrival back here, and its collider is disabled, so it does not
      // collide.
      _ghost = GameObject.Instantiate(GetOrCreateShip());
      _ghost.GetComponent<ShipSteering>().animateTriggers = false;
      _ghost.GetComponent<Ship>().onShipArrived = HandleOnGhostArrived;
      _ghost.GetComponent<Collider2D>().enabled = false;
    }
    return _ghost;
  }

  private void HandleOnGhostArrived(bool outOfInstructions = false) {
    Destroy(_ghost);
    _ghost = null;

    // Each arrival replaces the ghost with a fresh clone that flies the lane's latest segments, so
    // the preview loops.
    var segments = GetOrCreateToolbox().timeline.lane.Segments();
    GetOrCreateGhost().GetComponent<ShipSteering>().segments = segments;
    GetOrCreateGhost().GetComponent<Ship>().TransitionToState(Ship.State.Flying);
  }

  #endregion
}
