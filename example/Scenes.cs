// The host's scenes: in the engine each scene is a file made in its editor; here each is built
// in code, as plainly as the scripts need, with blank placeholder sprites and sounds.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public static class Scenes
{
	/// <summary>
	/// Level 0 and Levels 1 to 24 make 25 scenes, so this count sets how many level scenes are
	/// registered, how many markers the map builds and how tall its content is, and how many
	/// level-completed voice-overs the music player gets.
	/// </summary>
	public const int LevelCount = 25;
	/// <summary>
	/// Filled once by BuildPrefabs and read only when the Level, Wind and Timeline builders run.
	/// Host.Start calls RegisterAll before it loads any scene, so the fields are set by the time
	/// they are read.
	/// </summary>
	static GameObject _cardRightUp, _cardRight, _cardRightDown, _cardUp, _cardFollowWind, _ship, _irrbloss;

	/// <summary>Registers every scene in build order, the prefabs and the Resources.</summary>
	public static void RegisterAll()
	{
		// Turns off 2D collisions between each of the Rope, Trigger and Slot layers and each of
		// the 32 layers, these three included. Cards, slots and rope links therefore never collide
		// physically with anything, even though the cards and rope links carry solid boxes.
		for (int layer = 0; layer < 32; layer++)
			foreach (var name in new[] { "Rope", "Trigger", "Slot" })
				Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(name), layer);
		// Must come before any scene is built, because the builders registered below copy these
		// static prefab fields into the scripts' fields.
		BuildPrefabs();
		// The scenes are registered in order, and Host.Start then loads index 0, which is this
		// scene.
		SceneManager.Register("InitialLoading", () => new GameObject("InitialLoadingController").AddComponent<InitialLoadingController>());
		SceneManager.Register("Loading", Loading);
		SceneManager.Register("Profiles", Profiles);
		SceneManager.Register("Map", Map);
		// Level returns a builder rather than building now; the controller type chosen here also
		// selects the tutorial layout inside it.
		SceneManager.Register("Level 0", Level(typeof(TutorialLevelController)));
		// i runs from 1 to 24 and gives the scene names "Level 1" to "Level 24", all built from
		// the same plain layout.
		for (int i = 1; i < LevelCount; i++) SceneManager.Register("Level " + i, Level(typeof(BaseLevelController)));
		SceneManager.Register("Timeline", Timeline);
		SceneManager.Register("Outro", Outro);
	}

	#region Helpers

	/// <summary>
	/// A blank sprite whose only content is its name, enough for scripts that just assign or
	/// compare sprites.
	/// </summary>
	public static Sprite Sprite(string name) { return new Sprite { name = name }; }

	/// <summary>A sound prefab: a named blank clip of the given length, played on awake by RandomSfx.</summary>
	public static GameObject Sound(string name, float length, bool loops = false, bool playOnAwake = true)
	{
		// The builder makes a fresh clip and object each time. RandomSfx gets a single-entry clip
		// list, so its random pick always lands on this clip.
		return Engine.Prefab(() => {
			var clip = new AudioClip { name = name, length = length };
			var go = new GameObject(name);
			go.AddComponent<AudioSource>().clip = clip;
			var sfx = go.AddComponent<RandomSfx>();
			sfx.audioClips = new[] { clip };
			sfx.playOnAwake = playOnAwake;
			// Gives one-shot sounds a lifetime equal to their clip. For example,
			// Sound("sfx-card-pick", 0.2f) removes itself after 0.2 seconds, while looping music
			// keeps running until something else removes it.
			if (!loops) go.AddComponent<TimeDestruction>().time = length;
			return go;
		});
	}

	public static GameObject UI(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
	{
		// RectTransform is placed ahead of the extra components so that go.transform is a
		// RectTransform, which the cast on the next line relies on.
		var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		var rect = (RectTransform)go.transform;
		// Parenting with worldPositionStays false comes before the position is set, so x and y are
		// anchored offsets inside the parent. With no parent the object stays at the root.
		if (parent != null) rect.SetParent(parent, false);
		rect.anchoredPosition = new Vector2(x, y);
		rect.sizeDelta = new Vector2(width, height);
		return go;
	}

	public static Transform Canvas(string name)
	{
		// Centred at half the screen and as large as it, which is (640, 360) and 1280 by 720 with
		// the stub's default screen.
		return UI(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(Canvas), typeof(CanvasScaler)).transform;
	}

	/// <summary>
	/// Every button is 120 by 60 and carries a child Text whose text is the name. Host.Click can
	/// therefore find it either by object name or by that label, as in "click play".
	/// </summary>
	public static Button Button(string name, Transform parent, float x, float y, UnityAction onClick)
	{
		var go = UI(name, parent, x, y, 120, 60, typeof(Image), typeof(Button));
		UI("Label", go.transform, 0, 0, 120, 60, typeof(Text)).GetComponent<Text>().text = name;
		var button = go.GetComponent<Button>();
		// A null onClick leaves the button with no listener; clicking it then only invokes an
		// empty event.
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// Host's Drag and Pan build their PointerEventData from EventSystem.current.
	/// </summary>
	static void EventSystem() { new GameObject("EventSystem", typeof(EventSystem)); }

	static T Make<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		// Set after parenting, so x and y are offsets from the parent; z is always 0.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go.AddComponent<T>();
	}

	static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
	{
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return box;
	}

	#endregion

	#region Prefabs and resources

	/// <summary>
	/// FollowWind and Up are made but not put in the drawer: FollowWind goes to each wind current's
	/// triggerPrefab and Up to the lane's upTriggerPrefab. The music player and UniWebViewObject
	/// are registered by name as Resources rather than kept in fields.
	/// </summary>
	static void BuildPrefabs()
	{
		_cardRightUp = Card("RightUp", Trigger.Direction.RightUp);
		_cardRight = Card("Right", Trigger.Direction.Right);
		_cardRightDown = Card("RightDown", Trigger.Direction.RightDown);
		_cardUp = Card("Up", Trigger.Direction.Up);
		_cardFollowWind = Engine.Prefab(() => {
			var wind = Make<FollowWind>("FollowWind");
			wind.direction = Trigger.Direction.FollowWind;
			wind.activationSfxPrefab = Sound("sfx-wind-card", 0.5f);
			return wind.gameObject;
		});
		_ship = Ship();
		_irrbloss = Engine.Prefab(() => {
			var irrbloss = Make<Irrbloss>("Irrbloss");
			irrbloss.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "irrbloss", length = 5 };
			Make<ParticleSystem>("Sparkles", irrbloss.transform).startLifetime = 1f;
			return irrbloss.gameObject;
		});
		// The player is registered by this name.
		Resources.Register("MusicPlayer", MusicPlayer());
		Resources.Register("UniWebViewObject", Engine.Prefab(() => new GameObject("UniWebViewObject", typeof(RectTransform), typeof(UniWebView))));
	}

	/// <summary>
	/// Builds a draggable card as a UI object with a solid 80 by 80 box on the Trigger layer.
	/// Because of the layer rule in RegisterAll, that box never collides physically.
	/// </summary>
	static GameObject Card(string name, Trigger.Direction direction)
	{
		return Engine.Prefab(() => {
			var go = UI(name, null, 0, 0, 80, 80, typeof(Image), typeof(Animator));
			go.layer = LayerMask.NameToLayer("Trigger");
			Box(go, 80, 80, false);
			var trigger = go.AddComponent<Trigger>();
			trigger.direction = direction;
			// Both drop sounds are built with playOnAwake false, unlike the card's other sounds.
			trigger.droppedOnTimelineSfxPrefabs = new[] { Sound("sfx-card-drop", 0.3f, false, false), Sound("sfx-card-click", 0.2f, false, false) };
			trigger.droppedOnToolboxSfxPrefab = Sound("sfx-card-home", 0.3f);
			trigger.beginDragSfxPrefab = Sound("sfx-card-pick", 0.2f);
			trigger.activationSfxPrefab = Sound("sfx-card-light", 0.5f);
			return go;
		});
	}

	/// <summary>
	/// Builds the player's ship. A kinematic body with no gravity is moved only by scripts, not by
	/// forces. The ship carries a rope spawn one unit below its centre, which holds the rope
	/// template, and an anchor template.
	/// </summary>
	static GameObject Ship()
	{
		return Engine.Prefab(() => {
			var go = new GameObject("Ship");
			// Tagged "Player" so scripts that look for the player by tag find the ship.
			go.tag = "Player";
			var body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0;
			body.isKinematic = true;
			Box(go, 2, 2, false);
			var sfx = go.AddComponent<RandomShipSfx>();
			sfx.sfxPrefabs = new[] { Sound("sfx-ship-creak", 0.5f), Sound("sfx-ship-sail", 0.5f) };
			var ship = go.AddComponent<Ship>();
			go.AddComponent<ShipSteering>();
			var sprite = Make<SpriteRenderer>("Sprite", go.transform);
			sprite.gameObject.AddComponent<Animator>();
			ship.firstParticleSystem = Make<ParticleSystem>("Smoke", go.transform);
			ship.secondParticleSystem = Make<ParticleSystem>("Glow", go.transform);
			ship.winningGlowColorOverLifeTimeGradient = new Gradient();

			// A kinematic body with a DistanceJoint2D, placed at (0, -1) relative to the ship.
			var spawn = Make<Rigidbody2D>("RopeSpawn", go.transform, 0, -1);
			spawn.isKinematic = true;
			spawn.gameObject.AddComponent<DistanceJoint2D>();
			// Rope() is not wrapped in Engine.Prefab and builds its objects directly, once for
			// each ship that is built.
			spawn.gameObject.AddComponent<RopeSpawn>().ropePrefab = Rope();

			// The anchor template is a plain object made inside the ship builder. It sits on the
			// Rope layer, so it never collides, and both of its joints start disabled.
			ship.anchorPrefab = new GameObject("Anchor");
			ship.anchorPrefab.layer = LayerMask.NameToLayer("Rope");
			ship.anchorPrefab.AddComponent<Rigidbody2D>().isKinematic = true;
			ship.anchorPrefab.AddComponent<FixedJoint2D>().enabled = false;
			ship.anchorPrefab.AddComponent<HingeJoint2D>().enabled = false;
			Box(ship.anchorPrefab, 1, 1, false);
			ship.anchorPrefab.AddComponent<Anchor>().throwAnchorSoundPrefab = Sound("sfx-anchor-throw", 1f);
			return go;
		});
	}

	/// <summary>
	/// A rope object with a LineRenderer, plus one link template whose non-kinematic body, hinge
	/// and 0.2 by 0.5 box sit on the Rope layer.
	/// </summary>
	static GameObject Rope()
	{
		var rope = new GameObject("Rope");
		rope.AddComponent<LineRenderer>();
		var link = new GameObject("Link");
		link.layer = LayerMask.NameToLayer("Rope");
		link.AddComponent<Rigidbody2D>();
		link.AddComponent<HingeJoint2D>();
		Box(link, 0.2f, 0.5f, false);
		link.AddComponent<RopeLink>();
		rope.AddComponent<Rope>().ropeLinkPrefab = link;
		return rope;
	}

	/// <summary>
	/// The five mixer snapshots are blank objects that differ only by name. The music tracks
	/// flagged as looping get no TimeDestruction; the win and lose stings and the voice-overs
	/// expire after their stated lengths.
	/// </summary>
	static GameObject MusicPlayer()
	{
		return Engine.Prefab(() => {
			var player = new GameObject("MusicPlayer").AddComponent<MusicPlayer>();
			player.inGameIdleSnapshot = new AudioMixerSnapshot { name = "snapshot-in-game-idle" };
			player.inGameFlyingSnapshot = new AudioMixerSnapshot { name = "snapshot-in-game-flying" };
			player.inGameWinLoseSnapshot = new AudioMixerSnapshot { name = "snapshot-in-game-win-lose" };
			player.menuSnapshot = new AudioMixerSnapshot { name = "snapshot-menu" };
			player.loadingSnapshot = new AudioMixerSnapshot { name = "snapshot-loading" };
			player.inGameIdleMusic = Sound("music-in-game-idle", 60, true);
			player.inGameFlyingMusic = Sound("music-in-game-flying", 60, true);
			player.inGameWinMusic = Sound("music-in-game-win", 4);
			player.inGameLoseMusic = Sound("music-in-game-lose", 3);
			player.mapMusic = Sound("music-map", 60, true);
			player.mapWinMusic = Sound("music-map-win", 4);
			player.loadingMusic = Sound("music-loading", 60, true);
			player.profilesMusic = Sound("music-profiles", 60, true);
			player.outroMusic = Sound("music-outro", 60, true);
			player.introVO = Sound("vo-intro", 3);
			player.startFlyingVoiceOver = Sound("vo-start-flying", 1);
			// One voice-over per level, named "vo-level-0-completed" to "vo-level-24-completed",
			// so the array index matches the level number.
			player.levelCompletedVoiceOver = Enumerable.Range(0, LevelCount).Select(i => Sound("vo-level-" + i + "-completed", 2)).ToArray();
			player.crashThunderVO = Sound("vo-crash-thunder", 1);
			player.crashWaterVO = Sound("vo-crash-water", 1);
			player.crashGroundVO = Sound("vo-crash-ground", 1);
			player.crashFlyAwayVO = Sound("vo-crash-fly-away", 1);
			player.crashThunder = Sound("sfx-crash-thunder", 1);
			player.crashWater = Sound("sfx-crash-water", 1);
			player.crashGround = Sound("sfx-crash-ground", 1);
			player.crashFlyAway = Sound("sfx-crash-fly-away", 1);
			player.crashOutOfInstructions = Sound("sfx-crash-out-of-instructions", 1);
			player.slipstreamEnter = Sound("sfx-slipstream-enter", 1);
			return player.gameObject;
		});
	}

	#endregion

	#region Scenes

	static void Loading()
	{
		var controller = new GameObject("LoadingController");
		// The canvas is a child of the controller object, so removing the controller also removes
		// the canvas and its panel.
		var canvas = UI("LoadingCanvas", controller.transform, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(Canvas), typeof(CanvasScaler));
		UI("LoadingPanel", canvas.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup), typeof(Image));
		controller.AddComponent<LoadingController>().loadingCanvas = canvas.GetComponent<Canvas>();
	}

	/// <summary>
	/// Builds three full-screen CanvasGroup screens on one canvas (play, profile choice and
	/// for-parents) and hands them to ProfilesController, whose button callbacks switch between
	/// them. It also supplies four profile sprites named "profile 1" to "profile 4" and four small
	/// ones.
	/// </summary>
	static void Profiles()
	{
		var canvas = Canvas("ProfilesCanvas");
		var controller = new GameObject("ProfilesController").AddComponent<ProfilesController>();
		controller.profileSprites = Enumerable.Range(1, 4).Select(i => Sprite("profile " + i)).ToArray();
		controller.smallProfileSprites = Enumerable.Range(1, 4).Select(i => Sprite("small profile " + i)).ToArray();
		controller.profileButtonPrefab = Engine.Prefab(() => {
			var go = UI("ProfileButton", null, 0, 0, 200, 200, typeof(Image), typeof(Button));
			UI("Name", go.transform, 0, -80, 200, 40, typeof(Text));
			return go;
		});

		// Play is the first screen added to the canvas, so the profile and for-parents screens
		// come after it in the child order.
		var play = UI("PlayScreen", canvas, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup));
		controller.playScreen = play;
		controller.profileImage = UI("ProfileImage", play.transform, -500, 250, 120, 120, typeof(Image)).GetComponent<Image>();
		controller.playButton = Button("play", play.transform, 0, 0, controller.OnPlay);
		controller.playScreenButtons = new[] {
			Button("change player", play.transform, -500, 100, controller.OnGoToProfiles),
			Button("for parents", play.transform, 500, 250, controller.ToggleForParents),
		};

		var profiles = UI("ProfileScreen", canvas, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup));
		controller.profileScreen = profiles;
		controller.profileButtonsGroup = UI("ProfileButtons", profiles.transform, 0, 0, 1000, 200, typeof(HorizontalLayoutGroup));
		// The add button is placed in the same horizontal layout group that holds the profile
		// buttons.
		controller.addProfileButton = Button("add", controller.profileButtonsGroup.transform, 0, 0, controller.AddProfile);
		controller.profileScreenButtons = new[] { Button("close", profiles.transform, 500, 250, controller.OnGoToPlayScreen) };

		var parents = UI("ForParentsScreen", canvas, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup));
		controller.forParentsScreen = parents;
		// Only this button is not stored on the controller; it reaches the controller solely
		// through its listener.
		Button("close parents", parents.transform, 500, 250, controller.CloseForParents);
		EventSystem();
	}

	/// <summary>
	/// Builds a scroll view whose content holds one marker per level. Each marker's button click is
	/// wired to Marker.HandleClick, and a MarkerPath on the marker parent is handed to
	/// MapController.
	/// </summary>
	static void Map()
	{
		var canvas = Canvas("MapCanvas");
		var controller = new GameObject("MapController").AddComponent<MapController>();
		var scroll = UI("ScrollView", canvas, 0, 0, Screen.width, Screen.height, typeof(ScrollRect)).GetComponent<ScrollRect>();
		scroll.viewport = (RectTransform)UI("Viewport", scroll.transform, 0, 0, Screen.width, Screen.height).transform;
		// The content is LevelCount * 200 + 200 = 5200 pixels tall, one 200-pixel step per level
		// plus one spare step.
		scroll.content = (RectTransform)UI("Content", scroll.viewport, 0, 0, Screen.width, LevelCount * 200 + 200).transform;
		var path = UI("MarkerPath", scroll.content, 0, 0, Screen.width, LevelCount * 200 + 200);
		for (int i = 0; i < LevelCount; i++)
		{
			// Markers zigzag between x -150 and 150. For y, on a 720-pixel screen, marker 0 sits
			// at 100 - 360 = -260 and marker 24 at 100 + 4800 - 360 = 4540.
			var go = UI("Marker " + i, path.transform, (i % 2 == 0 ? -150 : 150), 100 + i * 200 - Screen.height / 2f, 150, 150, typeof(Button));
			var marker = go.AddComponent<Marker>();
			marker.background = UI("Background", go.transform, 0, 0, 150, 150, typeof(Image)).GetComponent<Image>();
			marker.glow = UI("Glow", go.transform, 0, 0, 200, 200, typeof(Image)).GetComponent<Image>();
			// The label is created with empty text, so Host.Click finds markers by object name, as
			// in "click Marker 3". Command splits a line into at most two parts, so the space in
			// the name survives.
			UI("Label", go.transform, 0, 0, 150, 60, typeof(Text));
			marker.lockedSprite = Sprite("marker locked");
			marker.unlockedSprite = Sprite("marker unlocked");
			marker.completedSprite = Sprite("marker completed");
			go.GetComponent<Button>().onClick.AddListener(marker.HandleClick);
		}
		controller.scrollView = scroll;
		controller.markerPath = path.AddComponent<MarkerPath>();
		// This button has no Text child, so it can only be clicked by its object name, "change
		// player".
		controller.changeProfileButton = UI("change player", canvas, -500, 250, 120, 120, typeof(Image), typeof(Button)).GetComponent<Button>();
		controller.changeProfileButton.onClick.AddListener(controller.SwitchProfile);
		controller.profileSprites = Enumerable.Range(1, 4).Select(i => Sprite("profile " + i)).ToArray();
		EventSystem();
	}

	/// <summary>
	/// A level: the tutorial's layout, or the plain one that Levels 1 to 24 share. Both start at
	/// (0, 10) with the goal 8 grid steps of 5 units to the right and a wind current on the way.
	/// </summary>
	public static Action Level(Type controllerType)
	{
		// Builds the level: bounds, controller and checkpoints, a layout-specific card budget,
		// solution and wind current, the camera rig, blackout overlays, the ground, and a raining
		// thunder cloud.
		return () => {
			bool tutorial = controllerType == typeof(TutorialLevelController);
			var go = new GameObject("Level");
			// A trigger box 100 by 60 offset by (20, 20) spans x from -30 to 70 and y from -10 to
			// 50. That covers the start at (0, 10), the goal at x 40 and the cloud at (20, 28).
			var bounds = Box(go, 100, 60, true);
			bounds.offset = new Vector2(20, 20);
			var level = (BaseLevelController)go.AddComponent(controllerType);
			level.shipPrefab = _ship;
			level.irrblossPrefab = _irrbloss;
			var start = Make<Checkpoint>("Start", null, 0, 10);
			// The goal lies 8 steps of 5 units to the right of the start. The tutorial goal is
			// also 5 units higher.
			var goal = Make<Checkpoint>("Goal", null, 40, tutorial ? 15 : 10);
			level.checkpoints = new[] { start, goal };
			if (tutorial)
			{
				level.numberOfRightUp = 0; level.numberOfRight = 3; level.numberOfRightDown = 0;
				// Eight entries, one per lane slot in the Timeline scene. The three Right cards at
				// slots 0, 1 and 7 match the three Right cards allowed above.
				level.solutionTriggers = new[] { _cardRight, _cardRight, null, null, null, null, null, _cardRight };
				var ghostly = (TutorialLevelController)level;
				ghostly.grayscaleMaterial = new Material { name = "Grayscale" };
				ghostly.tutorialVOPrefab = Sound("vo-tutorial", 3);
				// The current starts at (10, 10), ends 25 units right and 5 up, and uses (12.5,
				// 10) as the curve's third control point.
				Wind(10, 10, 25, 5);
			}
			else
			{
				level.numberOfRightUp = 2; level.numberOfRight = 3; level.numberOfRightDown = 3;
				// Uses one of the two RightUp cards, two of the three Right cards and two of the
				// three RightDown cards, so the drawer holds spare cards.
				level.solutionTriggers = new[] { _cardRightUp, _cardRight, null, null, null, _cardRightDown, _cardRight, _cardRightDown };
				Wind(10, 15, 15, 5);
			}

			// The main camera and two parallax cameras share one container, and the
			// CameraController sits on that container. Host.Pan drags this controller and reads
			// the main camera's height.
			var container = new GameObject("MainCameraContainer");
			var mainCamera = Make<Camera>("Main Camera", container.transform, 0, 0);
			// Pulled back to z -10. Its "MainCamera" tag is what Camera.main searches for, and
			// Camera.main also needs the camera enabled.
			mainCamera.transform.localPosition = new Vector3(0, 0, -10);
			mainCamera.gameObject.tag = "MainCamera";
			mainCamera.gameObject.AddComponent<CameraFollow>();
			// A black full-screen image attached to the camera.
			UI("CameraBlackout", mainCamera.transform, 0, 0, Screen.width, Screen.height, typeof(Image)).GetComponent<Image>().color = Color.black;
			var cameras = container.AddComponent<CameraController>();
			cameras.mainCamera = mainCamera;
			cameras.nearParallaxCamera = Make<Camera>("Near Parallax Camera", container.transform);
			cameras.farParallaxCamera = Make<Camera>("Far Parallax Camera", container.transform);

			var blackout = UI("Blackout", Canvas("LevelCanvas"), 0, 0, Screen.width, Screen.height, typeof(Image));
			// The level's blackout overlay starts fully transparent.
			blackout.GetComponent<Image>().color = Color.clear;
			blackout.AddComponent<Blackout>();

			var ground = new GameObject("Ground");
			ground.layer = LayerMask.NameToLayer("Ground");
			// The 120 by 8 box offset by (20, -3) spans x from -40 to 80 and has its top at y 1,
			// below the start height of 10.
			Box(ground, 120, 8, false).offset = new Vector2(20, -3);
			var groundMaterial = new GameObject("GroundMaterial");
			groundMaterial.layer = LayerMask.NameToLayer("Ground");
			groundMaterial.transform.SetParent(ground.transform);
			// The material object is a child of the ground on the same layer, and the terrain
			// script is given its transform.
			ground.AddComponent<Ferr2DT_PathTerrain>().TerrainMaterial = groundMaterial.transform;

			// At (20, 28), halfway to the goal and 18 units above the start, inside the level
			// bounds.
			var cloud = Make<EnvironmentTrigger>("ThunderCloud", null, 20, 28);
			cloud.type = EnvironmentTriggerType.ThunderCloud;
			Box(cloud.gameObject, 6, 4, true);
			var thunderCloud = cloud.gameObject.AddComponent<ThunderCloud>();
			thunderCloud.isRaining = true;
			// Looping, so the rain sound gets no TimeDestruction and keeps playing.
			thunderCloud.ambientRainSfxPrefab = Sound("sfx-rain", 10, true);
			EventSystem();
		};
	}

	/// <summary>A wind current from (x, y) that ends width units right and rise units up.</summary>
	static void Wind(float x, float y, float width, float rise)
	{
		// The tag and the Wind layer are how other code can find or filter wind currents. The
		// position is the curve's start.
		var go = new GameObject("WindCurrent");
		go.tag = "WindController";
		go.layer = LayerMask.NameToLayer("Wind");
		go.transform.position = new Vector3(x, y, 0);
		var wind = go.AddComponent<WindRenderer>();
		go.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		Box(go, 2, 2, true);
		go.AddComponent<EnvironmentTrigger>().type = EnvironmentTriggerType.Wind;
		wind.curveType = Curves.CurveTypes.Quad;
		// Three quadratic control points relative to the start: the origin, (width, rise) and
		// (width/2, 2*rise). For example, width 15 and rise 5 give (0, 0), (15, 5) and (7.5, 10).
		wind.controlPoints = new System.Collections.Generic.List<Vector2> { Vector2.zero, new Vector2(width, rise), new Vector2(width / 2, rise * 2) };
		// Wind currents hand out the FollowWind card, not one of the drawer's cards.
		wind.triggerPrefab = _cardFollowWind;
		wind.slipstreamEnterSfxPrefab = Sound("sfx-slipstream", 1);
		// Each trail head draws a one-second trail and is removed after two seconds.
		wind.trailHeadPrefab = Engine.Prefab(() => {
			var head = new GameObject("WindTrailHead");
			head.AddComponent<TrailRenderer>().time = 1f;
			head.AddComponent<WindTrailHead>();
			head.AddComponent<TimeDestruction>().time = 2f;
			return head;
		});
	}

	/// <summary>
	/// Builds the planning toolbox: a lane of eight slots, the drawer with three home slots, play
	/// and help buttons, a lever and two light panels. When the active scene is Level 0 it adds the
	/// tutorial overlay.
	/// </summary>
	static void Timeline()
	{
		var canvas = Canvas("TimelineCanvas");
		var controller = new GameObject("TimelineController").AddComponent<TimelineController>();
		// The Timeline, the ToolsDrawer, the play button and the lever are all children of the
		// toolbox. Host.Drag reaches the lane and the drawer through the toolbox.
		var toolbox = UI("Toolbox", canvas, 0, -260, Screen.width, 200).AddComponent<Toolbox>();
		toolbox.lightPanel = LightPanel("LightPanel", toolbox.transform);
		toolbox.planningLightPanel = LightPanel("PlanningLightPanel", toolbox.transform);

		var timeline = UI("Timeline", toolbox.transform, 0, 0, Screen.width, 200).AddComponent<Timeline>();
		toolbox.timeline = timeline;
		var lane = UI("Lane", timeline.transform, 0, 30, 940, 100, typeof(HorizontalLayoutGroup)).AddComponent<Lane>();
		lane.GetComponent<HorizontalLayoutGroup>().spacing = 20;
		for (int i = 0; i < 8; i++)
		{
			// Host.Drag indexes slots in child order, so "slot0" to "slot7" map to x -420 to 420.
			// The 120-pixel step is each slot's width of 100 plus the layout spacing of 20, and 8
			// * 100 + 7 * 20 gives the lane width of 940.
			var slot = UI("Slot " + i, lane.transform, -420 + i * 120, 0, 100, 100, typeof(Animator));
			slot.layer = LayerMask.NameToLayer("Slot");
			Box(slot, 100, 100, true);
			slot.AddComponent<Slot>();
		}
		lane.correctConfirmationSfxPrefab = Sound("sfx-correct", 0.5f);
		// The Up card is given to the lane rather than the drawer, so it cannot be dragged from a
		// home slot.
		lane.upTriggerPrefab = _cardUp;
		timeline.lane = lane;
		// Named "help", so "click help" runs ShowIrrbloss. Its CanvasGroup is given to the
		// timeline.
		var help = Button("help", timeline.transform, 560, 30, controller.ShowIrrbloss);
		timeline.irrblossButtonCanvasGroup = help.gameObject.AddComponent<CanvasGroup>();

		var drawer = UI("ToolsDrawer", toolbox.transform, 0, -60, 400, 80).AddComponent<ToolsDrawer>();
		drawer.rightUp = _cardRightUp;
		drawer.right = _cardRight;
		drawer.rightDown = _cardRightDown;
		// Host.Drag maps RightUp to the left home slot, Right to the middle one and RightDown to
		// the right one, at x -100, 0 and 100.
		drawer.leftTriggerSlot = UI("LeftTriggerSlot", drawer.transform, -100, 0, 80, 80).transform;
		drawer.middleTriggerSlot = UI("MiddleTriggerSlot", drawer.transform, 0, 0, 80, 80).transform;
		drawer.rightTriggerSlot = UI("RightTriggerSlot", drawer.transform, 100, 0, 80, 80).transform;
		toolbox.toolsDrawer = drawer;

		// Shares the name "play" with the play button in the Profiles scene, which is a different
		// scene.
		toolbox.playButton = Button("play", toolbox.transform, 560, -60, controller.PlayOrRetry);
		// The lever gets an Animator and a Lever component, but no Button, so Host.Click cannot
		// reach it.
		var lever = UI("Lever", toolbox.transform, -560, -60, 80, 80, typeof(Animator), typeof(Lever));
		UI("Icon", lever.transform, 0, 0, 40, 40, typeof(Image));

		controller.playButton = toolbox.playButton;
		controller.backToMenuButton = Button("back", canvas, -580, 320, controller.BackToMenu);
		controller.levelLabel = UI("LevelLabel", canvas, 0, 320, 200, 60, typeof(Text)).GetComponent<Text>();
		controller.sfxLeverPullPrefab = Sound("sfx-lever-pull", 0.5f);
		controller.sfxLeverPullTailPrefab = Sound("sfx-lever-pull-tail", 1f);

		// Checks the active scene's name, so the overlay appears only while "Level 0" is the
		// active scene when this builder runs.
		if (SceneManager.GetActiveScene().name == "Level 0")
		{
			var tutorial = UI("Tutorial", canvas, 0, 150, 600, 200, typeof(Animator));
			tutorial.tag = "Tutorial";
			// The overlay starts at step 1 and has four step texts beneath it.
			tutorial.GetComponent<Animator>().SetInteger("CurrentStep", 1);
			for (int i = 1; i <= 4; i++) UI("Step " + i, tutorial.transform, 0, 0, 600, 200, typeof(Text)).GetComponent<Text>().text = "Step " + i;
		}
	}

	/// <summary>
	/// A 100 by 200 panel holding a glow image and a light beam; the beam's image and its
	/// RectTransform are both handed to the panel.
	/// </summary>
	static LightPanel LightPanel(string name, Transform parent)
	{
		var go = UI(name, parent, 0, 0, 100, 200);
		var panel = go.AddComponent<LightPanel>();
		panel.glowImage = UI("Glow", go.transform, 0, 0, 100, 100, typeof(Image)).GetComponent<Image>();
		var beam = UI("LightBeam", go.transform, 0, 0, 60, 200, typeof(Image));
		panel.lightBeamImage = beam.GetComponent<Image>();
		panel.lightBeam = (RectTransform)beam.transform;
		return panel;
	}

	/// <summary>
	/// Only a back button wired to OutroController.BackToMenu, plus the event system.
	/// </summary>
	static void Outro()
	{
		var canvas = Canvas("OutroCanvas");
		var controller = new GameObject("OutroController").AddComponent<OutroController>();
		Button("back", canvas, -580, 320, controller.BackToMenu);
		EventSystem();
	}

	#endregion
}
