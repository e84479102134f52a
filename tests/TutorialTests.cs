/*
 * Plays the first level's tutorial by dragging cards into lane slots. Progress is read from the
 * tutorial animator's step, its numbered child panels, which slot colliders are enabled, and a
 * ghost ship. The ghost is the Ship whose collider is disabled, and it previews the lane's path in
 * grey.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TutorialTests : LevelTest
{
	GameObject tutorial { get { return GameObject.FindGameObjectWithTag("Tutorial"); } }
	int step { get { return tutorial.GetComponent<Animator>().GetInteger("CurrentStep"); } }
	/// <summary>
	/// Panels are numbered from 1, so child n-1 shows step n.
	/// </summary>
	bool StepShown(int n) { return tutorial.transform.GetChild(n - 1).gameObject.activeSelf; }
	/// <summary>
	/// Returns null when no ship has a disabled collider, which the tests use to check the ghost is
	/// gone.
	/// </summary>
	Ship ghost { get { return Object.FindObjectsOfType<Ship>().FirstOrDefault(s => !s.GetComponent<Collider2D>().enabled); } }

	[Fact]
	public void J11_Tutorial_WalksThroughItsStepsToTheGoal()
	{
		OpenLevel(0);
		Run(0.1f);
		Assert.True(tutorial.GetComponent<Animator>().enabled);
		Assert.True(Logged("[sound] vo-tutorial"));
		Assert.True(StepShown(1));
		Assert.False(toolbox.playButton.interactable);
		var slots = lane.GetComponentsInChildren<Slot>();
		// At the start only the first slot can take a card.
		Assert.Equal(new[] { true, false, false, false, false, false, false, false }, slots.Select(s => s.GetComponent<Collider2D>().enabled));

		Host.Drag("Right", "0");
		Run(0.1f);
		Assert.Equal(2, step);
		Assert.True(StepShown(2) && !StepShown(1));
		Assert.True(slots[1].GetComponent<Collider2D>().enabled);
		// The card placed for step 1 can no longer be dragged.
		Assert.False(SlotCards()[0].draggable);
		Assert.NotNull(ghost);
		Run(0.1f);
		var grey = ghost.GetComponentInChildren<SpriteRenderer>();
		Assert.Equal("Grayscale", grey.material.name);
		Assert.Equal(0.4f, grey.color.a, 3);
		// The ghost is drawn in grayscale at 0.4 alpha, behind other sprites.
		Assert.Equal(-10, grey.sortingOrder);

		Host.Drag("Right", "1");
		Run(0.1f);
		Host.Drag("Right", "7");
		Run(0.1f);
		// Cards in slots 1 and 7 bring the tutorial to step 4, which enables play.
		Assert.Equal(4, step);
		Assert.True(toolbox.playButton.interactable);

		level.Retry();
		Run(1f);
		Assert.Equal(BaseLevelController.State.Equipping, level.currentState);

		// Pressing play ends the tutorial: the animator stops, every panel hides, the lever icon
		// hides and the ghost is removed.
		Play();
		Run(0.1f);
		Assert.False(toolbox.GetComponentInChildren<Lever>().transform.FindChild("Icon").gameObject.activeSelf);
		Assert.False(tutorial.GetComponent<Animator>().enabled);
		Assert.All(Enumerable.Range(1, 4), n => Assert.False(StepShown(n)));
		Assert.Null(ghost);
		RunUntil(() => level.currentState == BaseLevelController.State.Winning, 20f);
		NoErrors();
	}

	[Fact]
	public void Step_WaitsWhileItsSlotIsEmpty()
	{
		OpenLevel(0);
		Run(0.1f);
		Host.Drag("Right", "3");
		Run(0.5f);
		// A card dropped on a slot that is not yet open is rejected, so the step stays at 1 and no
		// ghost appears.
		Assert.Equal(1, step);
		Assert.Null(SlotCards()[3]);
		Assert.Null(ghost);
	}

	[Fact]
	public void Ghost_RestartsWithTheLanesNewPathAfterAStep()
	{
		OpenLevel(0);
		Run(0.1f);
		Host.Drag("Right", "0");
		// Two seconds lets the ghost get airborne on its single segment.
		Run(2f);
		Assert.Equal(Ship.State.Flying, ghost.state);
		var before = ghost.GetComponent<ShipSteering>().segments;
		Assert.Single(before);
		Host.Drag("Right", "1");
		Run(0.1f);
		var after = ghost.GetComponent<ShipSteering>().segments;
		// After the second card the ghost restarts on the new path of right, right, then follow
		// wind, starting again from 0,10,0.
		Assert.Equal(new[] { Trigger.Direction.Right, Trigger.Direction.Right, Trigger.Direction.FollowWind }, after.Select(s => s.trigger.direction));
		Assert.Equal(new Vector3(0, 10, 0), after[0].origin);
	}
}
