/*
 * Tests the level hazards by placing trigger boxes and bodies at world positions, moving the ship
 * or a body between them and stepping the engine, then checking body state, the camera, collider
 * flags and the sound lines in the log. Trigger and Body build the pieces, and two tests also call
 * Retry and check that each hazard is back at its start and fires again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HazardTests : LevelTest
{
	/// <summary>
	/// With the stub's default size the box is one unit square around the given position, so it
	/// meets another default box only when their centres are within one unit on both axes; the
	/// stub's Overlap counts touching edges too.
	/// </summary>
	static T Trigger<T>(string name, Transform parent, Vector3 position) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.position = position;
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Kinematic, so the stub's Integrate leaves the body where it is put; a trigger still reports
	/// it, because the stub pairs a trigger with any collider that has a body, but two such solid
	/// bodies never report each other since neither is dynamic.
	/// </summary>
	static Rigidbody2D Body(string name, Transform parent, Vector3 position, string tag = "Untagged")
	{
		var go = new GameObject(name);
		go.tag = tag;
		go.transform.SetParent(parent);
		go.transform.position = position;
		go.AddComponent<BoxCollider2D>();
		var body = go.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		return body;
	}

	/// <summary>
	/// Stones start at (60,40) and stop at (70,40); the stone at (50,45) and the block at (85,45)
	/// sit away from every box, so nothing fires until the ship is moved.
	/// </summary>
	[Fact]
	public void J15_StonesAndSnowBreakLooseOnTheirTriggersAndTheRetryResetsThem()
	{
		OpenLevel(1);
		var stones = new GameObject("RollingStones");
		stones.tag = "RollingStone";
		var rolling = stones.AddComponent<RollingStone>();
		rolling.sfxPrefab = Scenes.Sound("sfx-stones", 1);
		rolling.startTrigger = Trigger<StartTrigger>("StoneStart", stones.transform, new Vector3(60, 40, 0));
		rolling.endTrigger = Trigger<EndTrigger>("StoneEnd", stones.transform, new Vector3(70, 40, 0));
		var stone = Body("Stone", stones.transform, new Vector3(50, 45, 0), "RollingStone");

		var snow = new GameObject("SnowBlocks");
		snow.tag = "SnowBlock";
		var blocks = snow.AddComponent<SnowBlocks>();
		blocks.sfxPrefab = Scenes.Sound("sfx-snow", 1);
		blocks.glow = new GameObject("Glow").AddComponent<SpriteRenderer>();
		blocks.startTrigger = Trigger<StartTrigger>("SnowStart", snow.transform, new Vector3(80, 40, 0));
		var block = Body("Block", snow.transform, new Vector3(85, 45, 0));
		block.mass = 10;
		block.drag = 1;
		block.gameObject.AddComponent<SnowBlock>();
		// A step before moving the ship records the overlaps that already exist, so the ship's
		// move is the first new enter the triggers see.
		Run(0.1f);

		ship.transform.position = new Vector3(60, 40, 0);
		Run(0.1f);
		Assert.False(stone.isKinematic);
		Assert.True(stone.velocity.x > 0);
		Assert.True(Logged("[sound] sfx-stones"));
		Assert.Equal(stone.transform, Camera.main.GetComponent<CameraFollow>().pointOfInterest);
		ship.transform.position = new Vector3(70, 40, 0);
		Run(0.1f);
		ship.transform.position = new Vector3(75, 40, 0);
		Run(0.1f);
		Assert.Null(Camera.main.GetComponent<CameraFollow>().pointOfInterest);

		ship.transform.position = new Vector3(80, 40, 0);
		Run(0.3f);
		Assert.False(block.isKinematic);
		// Mass and drag were 10 and 1 before the trigger; the ranges, 10 ± 8 and 1 ± 0.2, are
		// centred on those values.
		Assert.InRange(block.mass, 2f, 18f);
		Assert.InRange(block.drag, 0.8f, 1.2f);
		Assert.True(block.transform.position.y < 45);
		Assert.True(blocks.glow.color.a < 1);
		Assert.True(Logged("[sound] sfx-snow"));
		block.transform.position = new Vector3(85, -100, 0);
		Run(0.05f);
		Assert.True(block.isKinematic);

		// Retry must undo both hazards: bodies kinematic and still at their authored positions,
		// the glow fully opaque, and the stone start trigger able to fire again for the ship.
		level.Retry();
		Run(1f);
		Assert.True(stone.isKinematic && block.isKinematic);
		Assert.True(stone.velocity == Vector2.zero && block.velocity == Vector2.zero);
		Assert.Equal(new Vector3(50, 45, 0), stone.transform.position);
		Assert.Equal(new Vector3(85, 45, 0), block.transform.position);
		Assert.Equal(1f, blocks.glow.color.a);
		ship.transform.position = new Vector3(60, 40, 0);
		Run(0.1f);
		Assert.False(stone.isKinematic);
		NoErrors();
	}

	/// <summary>
	/// Default boxes are one unit wide, so the player at x 5 (4.5 to 5.5) touches neither box at 0
	/// or 10; the path 0, 5, 0, 10, 5, 10, 5 enters the start box twice and the end box twice, yet
	/// each count stays at one.
	/// </summary>
	[Fact]
	public void Triggers_FireOnceForThePlayerUntilRearmed()
	{
		LoadTestScene();
		var start = Trigger<StartTrigger>("Start", null, new Vector3(0, 0, 0));
		var end = Trigger<EndTrigger>("End", null, new Vector3(10, 0, 0));
		int starts = 0, ends = 0;
		start.didTrigger = () => starts++;
		end.didTrigger = () => ends++;
		var stone = Body("Stone", null, new Vector3(0, 0, 0), "RollingStone");
		var player = Body("Player", null, new Vector3(5, 5, 0), "Player");
		Run(0.1f);
		foreach (var x in new[] { 0f, 5f, 0f, 10f, 5f, 10f, 5f })
		{
			player.transform.position = new Vector3(x, 0, 0);
			Run(0.05f);
		}
		Assert.Equal(1, starts);
		Assert.Equal(1, ends);
		// Configure rearms both triggers, and the path 0, 10, 5 then adds exactly one more to each
		// count.
		start.Configure();
		end.Configure();
		player.transform.position = new Vector3(0, 0, 0);
		Run(0.05f);
		player.transform.position = new Vector3(10, 0, 0);
		Run(0.05f);
		player.transform.position = new Vector3(5, 0, 0);
		Run(0.05f);
		Assert.Equal(2, starts);
		Assert.Equal(2, ends);
	}

	/// <summary>
	/// The untagged rock in the controller's box leaves the wind on; only the body tagged
	/// RollingStone turns the effector and renderer off.
	/// </summary>
	[Fact]
	public void WindController_StopsForAStoneAndStartsOnRetry()
	{
		OpenLevel(1);
		var controller = Trigger<WindController>("WindController", null, new Vector3(100, 0, 0));
		controller.tag = "WindController";
		controller.areaEffector = controller.gameObject.AddComponent<AreaEffector2D>();
		controller.windRenderer = Find<WindRenderer>();
		var rock = Body("Rock", null, new Vector3(100, 10, 0));
		Run(0.1f);
		rock.transform.position = new Vector3(100, 0, 0);
		Run(0.1f);
		Assert.True(controller.areaEffector.enabled && controller.windRenderer.enabled);
		var stone = Body("Stone", null, new Vector3(100, 0, 0), "RollingStone");
		Run(0.1f);
		Assert.False(controller.areaEffector.enabled || controller.windRenderer.enabled);
		// The stone leaves the box before the retry, so after it no stone overlaps the controller.
		stone.transform.position = new Vector3(100, 100, 0);
		level.Retry();
		Run(1f);
		Assert.True(controller.areaEffector.enabled && controller.windRenderer.enabled);
	}

	[Fact]
	public void WindCurrent_TrailsColliderFlipsAndTheShipsLeg()
	{
		OpenLevel(1);
		var wind = Find<WindRenderer>();
		var colliders = wind.GetComponents<BoxCollider2D>();
		Assert.Equal(new Vector2(15, 5), colliders[0].offset);
		Assert.False(colliders[0].enabled);
		Assert.True(colliders[1].enabled);
		Assert.Equal(wind, wind.trigger.windRenderer);
		Assert.Equal(wind.transform, wind.trigger.transform.parent);
		var copy = Object.Instantiate(wind.gameObject, new Vector3(100, 100, 0), Quaternion.identity);
		Engine.Step();
		Engine.Step();
		var heads = copy.GetComponentsInChildren<WindTrailHead>().Reverse().Take(2).ToArray();
		Assert.Equal(new[] { -1f, 1f }, heads.Select(h => h.transform.localPosition.x).OrderBy(x => x));
		Assert.All(heads, h => Assert.Equal(0.1f, h.GetComponent<TrailRenderer>().material.GetColor("_TintColor").a, 3));
		Object.Destroy(copy);
		Run(3f);
		Assert.InRange(wind.GetComponentsInChildren<WindTrailHead>().Length, 2, 4);

		Assert.Equal(3, wind.GridUnitsForGridSize(5));
		Assert.InRange(wind.Length(), 15.8f, 20f);

		// Cards go to slots 0 and 1, which makes the third segment the leg through the wind; its
		// duration is 1.5 × length / 5 / 2, so a length of 16 gives 2.4.
		Lay("RightUp", "Right");
		var leg = lane.Segments()[2];
		Assert.Equal(wind.trigger, leg.trigger);
		Assert.Equal(1.5f * wind.Length() / 5 / 2, leg.duration, 3);
		Assert.Equal(wind.PositionForProgress(1f), leg.target);
		Play();
		RunUntil(() => colliders[0].enabled, 10f);
		Run(0.1f);
		Assert.True(Logged("[sound] sfx-slipstream"));
		RunUntil(() => wind.GetComponentsInChildren<WindTrailHead>().Any(h => h.GetComponent<TrailRenderer>().material.GetColor("_TintColor").a == 1f), 2.6f);
		Assert.True(colliders[0].enabled);
		RunUntil(() => !colliders[0].enabled, 10f);
		Assert.True(colliders[1].enabled);

		// Two given points become four for a cubic, and the first, (1,1), comes back as the
		// origin.
		wind.curveType = Curves.CurveTypes.Cubic;
		wind.InitializeControlPoints(new List<Vector2> { Vector2.one, new Vector2(15, 5) });
		Assert.Equal(new[] { Vector2.zero, new Vector2(15, 5), new Vector2(0, 10), new Vector2(0, 15) }, wind.controlPoints);
	}

	/// <summary>
	/// With points (0,0), (8,0), (0,8), (8,8), Lin at 0.5 is the midpoint of the first two, and
	/// every type runs from the first point at 0 to the second at 1.
	/// </summary>
	[Fact]
	public void Curves_PointsAndDirectionsForEachType()
	{
		var points = new List<Vector2> { Vector2.zero, new Vector2(8, 0), new Vector2(0, 8), new Vector2(8, 8) };
		Assert.Equal(new Vector2(4, 0), Curves.AnimateAlongControlPoints(points, Curves.CurveTypes.Lin, 0.5f));
		Assert.Equal(new Vector2(1, 6), Curves.AnimateAlongControlPoints(points, Curves.CurveTypes.Quad, 0.5f));
		// The cubic value fits a Bézier from the first point to the second with the third and
		// fourth as controls: 0.375·(0,8) + 0.375·(8,8) + 0.125·(8,0) = (4,6).
		Assert.Equal(new Vector2(4, 6), Curves.AnimateAlongControlPoints(points, Curves.CurveTypes.Cubic, 0.5f));
		foreach (var type in new[] { Curves.CurveTypes.Lin, Curves.CurveTypes.Quad, Curves.CurveTypes.Cubic })
		{
			Assert.Equal(Vector2.zero, Curves.AnimateAlongControlPoints(points, type, 0f));
			Assert.Equal(new Vector2(8, 0), Curves.AnimateAlongControlPoints(points, type, 1f));
		}
		Assert.Equal(new[] { 2, 3, 4 }, new[] { Curves.CurveTypes.Lin, Curves.CurveTypes.Quad, Curves.CurveTypes.Cubic }.Select(Curves.NumControlPoints));
		Assert.Equal(new Vector2(1, 0), Curves.NormalizedDerivitiveForCurveType(points, 0.3f, Curves.CurveTypes.Lin));
		Assert.Equal(new Vector2(0, 1), Curves.NormalizedDerivitiveForCurveType(points, 0f, Curves.CurveTypes.Quad));
		// That same cubic's tangent at 0.5 is 0.75·(0,8) + 1.5·(8,0) + 0.75·(0,−8) = (12,0), which
		// normalises to (1,0).
		Assert.Equal(new Vector2(1, 0), Curves.NormalizedDerivitiveForCurveType(points, 0.5f, Curves.CurveTypes.Cubic));
	}

	[Fact]
	public void WindAndMachinery_PushTheirBodies()
	{
		LoadTestScene();
		var idle = Spawn<Machinery>("Idle");
		idle.soundPrefab = Scenes.Sound("sfx-machine", 1);
		idle.ApplyForce();
		Run(0.1f);
		Assert.False(Logged("[sound] sfx-machine"));

		var body = Body("Crate", null, Vector3.zero);
		body.isKinematic = false;
		body.gravityScale = 0;
		var machine = body.gameObject.AddComponent<Machinery>();
		machine.soundPrefab = Scenes.Sound("sfx-machine", 1);
		machine.direction = Vector2.up;
		machine.strength = 1;
		machine.forceMode = ForceMode2D.Impulse;
		machine.lifetime = 0.5f;
		// The crate is turned −90° and its upward push ends up along +x, so the direction is
		// applied in the body's rotated frame.
		body.rotation = -90;
		machine.ApplyForce();
		Run(1f);
		Assert.True(Logged("[sound] sfx-machine"));
		// With drag 0 and gravityScale 0, the stub's Integrate neither slows nor bends the crate,
		// so its final velocity holds only what the Machinery added.
		Assert.InRange(body.velocity.x, 29f, 33f);
		Assert.Equal(0f, body.velocity.y, 2);

		var blown = Body("Leaf", null, Vector3.zero);
		blown.isKinematic = false;
		blown.gravityScale = 0;
		var wind = Spawn<Wind>("Wind");
		// The list holds a null entry beside the leaf, and the leaf stays still for half a second
		// until the Wind's enabled flag is set.
		wind.affectedBodies = new[] { blown, null };
		Run(0.5f);
		Assert.Equal(Vector2.zero, blown.velocity);
		wind.enabled = true;
		Run(1f);
		Assert.True(blown.velocity.x > 0 && blown.velocity.y < 0);
	}
}
