/*
 * Tests for playing a level. They cover loading and equipping, laying cards into the lane, flying
 * the resulting path, winning, losing and retrying, the guide, camera framing and card rules. Each
 * test opens level 1 through OpenLevel, which provides the ship, level, toolbox and lane fields
 * used throughout. The level layout implied by the asserts has the ship start at (0, 10), each
 * slot moving it 5 units in x, and the goal at (40, 10).
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using State = BaseLevelController.State;

public class LevelTests : LevelTest
{
	/// <summary>
	/// The winning layout for level 1 across eight slots. The three nulls in slots 2 to 4 are left
	/// empty, and the lane turns them into a wind-following segment.
	/// </summary>
	static readonly string[] Solution = { "RightUp", "Right", null, null, null, "RightDown", "Right", "RightDown" };

	[Fact]
	public void J6_Load_EquipsTheLevelAndPlacesCards()
	{
		OpenLevel(1);
		Assert.Equal(new Vector3(0, 10, 0), ship.transform.position);
		Assert.Equal(new[] { "Level 1" }, SceneManager.loadedSceneNames);
		var follow = Camera.main.GetComponent<CameraFollow>();
		// The two horizontal insets together must equal 40 / 960 * 1280 - 40 ≈ 13.33, which is the
		// extra width at a 1280-wide screen.
		Assert.Equal(40f / 960 * 1280 - 40, follow.minInset.x + follow.maxInset.x, 3);
		// The drawer holds 2 RightUp, 3 Right and 3 RightDown cards at the start.
		Assert.Equal(new[] { 2, 3, 3 }, new[] { toolbox.toolsDrawer.leftTriggerSlot, toolbox.toolsDrawer.middleTriggerSlot, toolbox.toolsDrawer.rightTriggerSlot }.Select(s => s.childCount));
		Assert.Equal(Trigger.Direction.RightUp, lane.solution[0].direction);
		Assert.Null(lane.solution[2]);
		Assert.True(toolbox.playButton.interactable);
		Assert.False(toolbox.GetComponentInChildren<Lever>().GetComponent<Animator>().GetBool("On"));

		Host.Drag("RightUp", "0");
		Assert.Equal(Trigger.Direction.RightUp, SlotCards()[0].direction);
		Assert.Equal(1, toolbox.toolsDrawer.leftTriggerSlot.childCount);
		// Dropping a second card on slot 0 replaces the first one, which goes back to its drawer,
		// so the left drawer is again at 2.
		Host.Drag("Right", "0");
		Assert.Equal(Trigger.Direction.Right, SlotCards()[0].direction);
		Assert.Equal(2, toolbox.toolsDrawer.leftTriggerSlot.childCount);
		Host.Drag("slot0", "drawer");
		Assert.Null(SlotCards()[0]);
		Assert.Equal(3, toolbox.toolsDrawer.middleTriggerSlot.childCount);
		NoErrors();
	}

	[Fact]
	public void J7_Play_FliesTheLanesPathAndLightsTheCards()
	{
		OpenLevel(1);
		Lay(Solution);
		Play();
		Assert.False(toolbox.playButton.interactable);
		RunUntil(() => ship.state == Ship.State.Flying, 5f);
		Assert.Equal(State.Flying, level.currentState);
		Assert.True(toolbox.GetComponentInChildren<Lever>().GetComponent<Animator>().GetBool("On"));
		Assert.True(Logged("[sound] sfx-lever-pull"));
		Assert.Equal(0.6f, toolbox.lightPanel.glowImage.color.a, 3);
		// After RightUp (to y 15) and Right, the ship passes x 10 at y 15. Card 1 is lit while
		// card 5 is not yet lit.
		RunUntil(() => ship.transform.position.x >= 10f, 10f);
		Assert.Equal(15f, ship.transform.position.y, 0);
		Assert.True(SlotCards()[1].GetComponent<Animator>().GetBool("Active"));
		Assert.False(SlotCards()[5].GetComponent<Animator>().GetBool("Active"));
		Assert.True(Logged("[sound] music-in-game-flying"));
		NoErrors();
	}

	[Fact]
	public void J8_Win_SavesProgressThrowsTheAnchorAndReturnsToTheMap()
	{
		Profile.activeProfile.hasHeardIntro = true;
		OpenLevel(1);
		Lay(Solution);
		Play();
		RunUntil(() => level.currentState == State.Winning, 20f);
		// Winning level 1 is saved to disk at once: the profile is reloaded from its file to check
		// the finished index.
		Assert.Equal(1, Profile.Load(Profile.activeProfile.profileSavePath).gameState.highestFinishedLevelIndex);
		Assert.True(Logged("spel-success {"));
		Run(1f);
		Assert.True(SlotCards()[0].matchesSolution);
		Assert.NotNull(Find<Anchor>());
		Assert.NotEmpty(Find<Rope>().links);
		RunUntil(() => Find<Anchor>().grounded, 5f);
		Assert.True(Logged("[sound] music-in-game-win"));
		RunUntil(() => SceneManager.GetActiveScene().name == "Map", 10f);
		Run(1f);
		Assert.True(Logged("[sound] vo-level-1-completed"));
		// On the map, marker 1 is completed and marker 2 becomes unlocked.
		Assert.Equal(Marker.State.Completed, Find<MarkerPath>()._markers[1].state);
		Assert.Equal(Marker.State.Unlocked, Find<MarkerPath>()._markers[2].state);
		NoErrors();
	}

	[Fact]
	public void J9_LoseAndRetry_CrashesThenResetsTheLevel()
	{
		OpenLevel(1);
		// Three RightDown cards take the ship from y 10 down into the ground.
		Lay("RightDown", "RightDown", "RightDown");
		Play();
		RunUntil(() => level.currentState == State.Losing, 10f);
		Run(0.1f);
		Assert.True(Logged("[sound] sfx-crash-ground"));
		Assert.True(Logged("[sound] vo-crash-ground"));
		// Only one Ship exists while crashing, so the crash does not spawn a second ship.
		Assert.Equal(Ship.State.Crashing, Object.FindObjectsOfType<Ship>().Single().state);
		RunUntil(() => level.currentState == State.Equipping, 5f);
		Run(1f);
		Assert.Equal(new Vector3(0, 10, 0), ship.transform.position);
		Assert.Equal(Ship.State.Idle, ship.state);
		// Reset empties every slot and sends the RightDown cards home, so the right drawer holds 3
		// again.
		Assert.All(SlotCards(), c => Assert.Null(c));
		Assert.Equal(3, toolbox.toolsDrawer.rightTriggerSlot.childCount);
		Assert.True(toolbox.playButton.interactable);

		Lay("RightUp", "Right");
		Play();
		RunUntil(() => ship.state == Ship.State.Flying, 5f);
		// Pressing Play a second time while flying retries instead of starting again, and returns
		// to Equipping with the ship back at its start.
		Play();
		RunUntil(() => level.currentState == State.Equipping, 3f);
		Run(1f);
		Assert.Equal(new Vector3(0, 10, 0), ship.transform.position);
		NoErrors();
	}

	[Theory]
	[InlineData("water")]
	[InlineData("thunder")]
	[InlineData("balloon")]
	[InlineData("fly-away")]
	public void Losses_EachHazardCrashesTheShipWithItsSound(string kind)
	{
		OpenLevel(1);
		Play();
		RunUntil(() => ship.state == Ship.State.Flying, 5f);
		var flying = ship;
		// Clearing the segments stops steering, so the ship stays where the test puts it. Each
		// hazard is reached by placing the ship directly.
		flying.GetComponent<ShipSteering>().segments = null;
		var position = new Vector3(20, 28, 0);
		// Water reuses the terrain by moving its material to the Water layer, then puts the ship
		// at y 0. Thunder needs no setup and uses the default (20, 28).
		if (kind == "water")
		{
			Find<Ferr2DT_PathTerrain>().TerrainMaterial.gameObject.layer = LayerMask.NameToLayer("Water");
			position = new Vector3(20, 0, 0);
		}
		if (kind == "balloon")
		{
			var balloon = new GameObject("Balloon");
			balloon.AddComponent<BoxCollider2D>().isTrigger = true;
			balloon.AddComponent<EnvironmentTrigger>().type = EnvironmentTriggerType.Balloon;
			position = balloon.transform.position = new Vector3(30, 20, 0);
		}
		// y 100 is well above the top of the grid, which ends at 50.
		if (kind == "fly-away") position = new Vector3(20, 100, 0);
		flying.transform.position = position;
		RunUntil(() => level.currentState == State.Losing, 1f);
		Run(0.1f);
		Assert.Equal(Ship.State.Crashing, flying.state);
		// The balloon case checks only the crash state. No voice line is asserted for it.
		if (kind != "balloon") Assert.True(Logged("[sound] vo-crash-" + kind));
		if (kind == "thunder") Assert.True(flying.GetComponentInChildren<Animator>().GetBool("Electrified"));
	}

	[Fact]
	public void J10_Guide_FliesTheSolutionOneAtATimeThenFades()
	{
		OpenLevel(1);
		var guideButton = toolbox.timeline.irrblossButtonCanvasGroup;
		Assert.Equal(0f, guideButton.alpha);
		// Calling ShowIrrbloss twice must still leave exactly one guide.
		Find<TimelineController>().ShowIrrbloss();
		Find<TimelineController>().ShowIrrbloss();
		Run(0.1f);
		var guide = Find<Irrbloss>();
		Assert.Single(Object.FindObjectsOfType<Irrbloss>());
		Assert.Equal(guide.transform, Camera.main.GetComponent<CameraFollow>().target);
		// The guide flies the solution path: it is at y 20 by x 25 after the wind section, and it
		// hides near the goal (40, 10).
		RunUntil(() => guide.transform.position.x >= 25f, 10f);
		Assert.Equal(20f, guide.transform.position.y, 0);
		RunUntil(() => guide.currentState == Irrbloss.State.Hiding, 10f);
		Assert.True(Vector3.Distance(new Vector3(40, 10, 0), guide.transform.position) < 0.5f);
		var sound = guide.GetComponent<AudioSource>();
		// The guide fades its sound to zero before it is destroyed.
		RunUntil(() => guide == null, 3f);
		Assert.True(sound.volume <= 0f);
		NoErrors();
	}

	[Fact]
	public void J16_Camera_FollowsWithinBoundsPansAndKeepsTheParallax()
	{
		OpenLevel(1);
		var cameras = Find<CameraController>();
		var main = cameras.mainCamera;
		Assert.Equal(15f, main.orthographicSize, 2);
		Assert.Equal(17.5f, main.transform.position.x, 2);
		// The size is 15, and y is 15 - 15 / 3.38326, the form the zoom test below also uses.
		Assert.Equal(15f - 15f / 3.38326f, main.transform.position.y, 2);
		Run(0.1f);
		Assert.Equal(main.transform.position, cameras.nearParallaxCamera.transform.position);
		Assert.Equal(main.GetComponent<CameraFollow>().GetFieldOfView(), cameras.farParallaxCamera.fieldOfView);

		// A drag of -100 pixels in y raises the camera by 10. Repeated drags stop at y 30, written
		// as 50 - 15 - 5.
		var drag = new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(0, -100) };
		cameras.OnDrag(drag);
		Assert.Equal(15f - 15f / 3.38326f + 10f, main.transform.position.y, 2);
		cameras.OnDrag(drag);
		cameras.OnDrag(drag);
		Assert.Equal(50f - 15f - 5f, main.transform.position.y, 2);

		var target = new GameObject("Target").transform;
		target.position = new Vector3(0, 100, 0);
		cameras.SetTarget(target);
		Run(3f);
		// Following a target far above settles the camera at 35, which is 50 minus the half-height
		// of 15.
		Assert.Equal(50f - 15f, main.transform.position.y, 1);
		NoErrors();
	}

	[Fact]
	public void CameraControllerFollow_MovesItsControllerToTheTarget()
	{
		OpenLevel(1);
		var follow = Find<CameraController>().gameObject.AddComponent<CameraControllerFollow>();
		follow.target = new GameObject("Target").transform;
		follow.target.position = new Vector3(5, 6, 7);
		Run(3f);
		Assert.True(Vector3.Distance(new Vector3(5, 6, 0), Find<CameraController>().transform.position) < 0.01f);
	}

	[Fact]
	public void Segments_FollowCardsWindAndEndAtAnEmptySlot()
	{
		OpenLevel(1);
		// Picks one card of each kind straight from the drawers, without laying them.
		var cards = new[] { "RightUp", "Right", "RightDown" }.Select(n => DrawerCard(n)).ToArray();
		var path = lane.SegmentsForTriggers(new[] { cards[0], cards[1], null, null, null, cards[2], null, cards[1] }.ToList());
		// Slots 2 to 4 collapse into one FollowWind segment. The empty slot 6 ends the path, so
		// the Right card in slot 7 adds nothing.
		Assert.Equal(new[] { Trigger.Direction.RightUp, Trigger.Direction.Right, Trigger.Direction.FollowWind, Trigger.Direction.RightDown }, path.Select(s => s.trigger.direction));
		Assert.Equal(new Vector3(25, 20, 0), path[2].target);
		Assert.Equal(new Vector3(30, 15, 0), path[3].target);

		// A lane with no cards yields a single Up segment from the start to (0, 15).
		var empty = lane.SegmentsForTriggers(new Trigger[8].ToList());
		Assert.Equal(Trigger.Direction.Up, empty.Single().trigger.direction);
		Assert.Equal(new Vector3(0, 15, 0), empty.Single().target);
	}

	/// <summary>
	/// Returns the first card under the drawer slot for the named direction. Any name other than
	/// RightUp or Right falls through to the right slot.
	/// </summary>
	Trigger DrawerCard(string name)
	{
		var drawer = toolbox.toolsDrawer;
		var home = name == "RightUp" ? drawer.leftTriggerSlot : name == "Right" ? drawer.middleTriggerSlot : drawer.rightTriggerSlot;
		return home.GetComponentInChildren<Trigger>();
	}

	[Fact]
	public void Placement_IsRefusedOnALockedOrWindCard()
	{
		OpenLevel(1);
		Host.Drag("RightUp", "0");
		// Once slot 0 is locked, neither dropping another card on it nor dragging its card back to
		// the drawer has any effect.
		SlotCards()[0].Lock();
		Host.Drag("Right", "0");
		Assert.Equal(Trigger.Direction.RightUp, SlotCards()[0].direction);
		Assert.Equal(3, toolbox.toolsDrawer.middleTriggerSlot.childCount);
		Host.Drag("slot0", "drawer");
		Assert.Equal(Trigger.Direction.RightUp, SlotCards()[0].direction);

		// A wind card may go onto slot 3. A normal card then cannot replace it, and PlaceTrigger
		// returns false.
		var wind = Object.Instantiate(Find<WindRenderer>().triggerPrefab).GetComponent<Trigger>();
		Trigger replaced;
		Assert.True(lane.PlaceTrigger(wind, lane.GetComponentsInChildren<Slot>()[3], out replaced));
		Assert.False(lane.PlaceTrigger(DrawerCard("Right"), lane.GetComponentsInChildren<Slot>()[3], out replaced));
	}

	[Fact]
	public void AfterARun_CardsFromTheFirstMismatchGoHomeAndTheRightOnesLock()
	{
		OpenLevel(1);
		// Slot 1 holds RightDown where the solution has Right. Slot 5 matches the solution, but it
		// still counts as faulty because it comes after the first mismatch.
		Lay("RightUp", "RightDown", null, null, null, "RightDown");
		var faulty = lane.FaultyTriggers();
		Assert.Equal(new[] { Trigger.Direction.RightDown, Trigger.Direction.RightDown }, faulty.Select(t => t.direction));
		toolbox.LockAndResetTriggers();
		Run(1f);
		Assert.True(SlotCards()[0].matchesSolution);
		// The matching card in slot 0 is locked in place, and the faulty ones return to the right
		// drawer.
		Assert.True(lane.GetComponentsInChildren<Slot>()[0].isLocked());
		Assert.False(lane.GetComponentsInChildren<Slot>()[1].isLocked());
		Assert.Null(SlotCards()[1]);
		Assert.Equal(3, toolbox.toolsDrawer.rightTriggerSlot.childCount);
	}

	[Theory]
	[InlineData(40f, 10f, State.Winning)]
	[InlineData(41.1f, 10f, State.Losing)]
	public void Arrival_WinsOnlyWithinOneUnitOfTheGoal(float x, float y, State expected)
	{
		OpenLevel(1);
		level.Play();
		RunUntil(() => ship.state == Ship.State.Flying, 5f);
		ship.GetComponent<ShipSteering>().segments = null;
		ship.transform.position = new Vector3(x, y, 0);
		// Arrival is reported directly, with steering cleared. (40, 10) wins, and 41.1 (more than
		// a unit past the goal) loses.
		ship.onShipArrived(true);
		Assert.Equal(expected, level.currentState);
	}

	[Fact]
	public void GuideButton_ShowsAfterTheFifthLoss()
	{
		OpenLevel(1);
		// Each pass plays an empty lane, which crashes. The guide button stays hidden through the
		// first four losses and appears after the fifth.
		for (int loss = 1; loss <= 5; loss++)
		{
			Assert.Equal(0f, toolbox.timeline.irrblossButtonCanvasGroup.alpha);
			Play();
			RunUntil(() => level.currentState == State.Losing, 10f);
			RunUntil(() => level.currentState == State.Equipping, 5f);
			Run(1f);
		}
		Assert.Equal(1f, toolbox.timeline.irrblossButtonCanvasGroup.alpha, 2);
		Assert.True(toolbox.timeline.irrblossButtonCanvasGroup.interactable);
		Assert.True(Logged("[sound] sfx-crash-out-of-instructions"));
	}

	[Fact]
	public void PlayOrRetry_ActsOnlyWhileEquippingOrFlying()
	{
		// Loading the scene directly, without OpenLevel, leaves the level in Loaded, where
		// PlayOrRetry does nothing.
		Profile.activeProfile.gameState.currentLevelIndex = 1;
		Load("Level 1");
		Run(0.5f);
		var timeline = Find<TimelineController>();
		timeline.PlayOrRetry();
		Assert.Equal(State.Loaded, Find<BaseLevelController>().currentState);
		OpenLevel(1);
		timeline = Find<TimelineController>();
		timeline.PlayOrRetry();
		Assert.Equal(State.Flying, level.currentState);
		RunUntil(() => ship.state == Ship.State.Flying, 5f);
		// While flying, PlayOrRetry logs a retry and returns to Equipping.
		timeline.PlayOrRetry();
		Assert.True(Logged("spel-retry {"));
		RunUntil(() => level.currentState == State.Equipping, 2f);
	}

	[Fact]
	public void ZoomToFit_SizesAndPlacesTheCameraForTheCheckpointsAndInsets()
	{
		OpenLevel(1);
		var follow = Camera.main.GetComponent<CameraFollow>();
		follow.minInset = new Vector2(4, 0);
		follow.maxInset = new Vector2(12, 0);
		level.checkpoints[1].transform.position = new Vector3(56, 10, 0);
		Find<CameraController>().ZoomToFitCheckpoints(level.checkpoints, false);
		// With checkpoint 1 moved to x 56 and insets 4 and 12, the expected values fit a span from
		// -4 to 68. That span is 72 wide, so the size is 72 / (1280/720) / 2 = 20.25 and the span
		// is centred at x 32.
		float size = 72f / (1280f / 720f) / 2f;
		Assert.Equal(size, Camera.main.orthographicSize, 3);
		Assert.Equal(32f, Camera.main.transform.position.x, 3);
		Assert.Equal(size - size / 3.38326f, Camera.main.transform.position.y, 3);
	}
}
