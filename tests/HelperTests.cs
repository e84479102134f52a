/*
 * Tests for the smaller helper scripts. They cover web-view pages and the countdown, scene
 * navigation into a full exploration level, screen dressing (snow, progress bar, light panel,
 * blackout), the looping cut animation and the editor gizmo grid. Each test builds the objects it
 * needs in a test scene, advances game time with Run, and checks positions, colours, timings or
 * log lines. Most tests end with NoErrors, so an error logged anywhere along the way also fails
 * them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HelperTests : LevelTest
{
	[Fact]
	public void J17_WebViewScenes_ShowAFileTextOrAfterACountDown()
	{
		LoadTestScene();
		// The same page manager is used twice: first to load a file from streaming assets, then to
		// load raw HTML text. The single-WebView assertion checks that the second load reuses the
		// existing view instead of adding another.
		var pages = Spawn<LocalHTMLSceneManager>();
		pages.fileName = "about.html";
		pages.htmlText = "<p>Hej</p>";
		pages.LoadFromFile();
		var view = GameObject.Find("WebView").GetComponent<UniWebView>();
		Assert.Equal("file://" + Application.streamingAssetsPath + "/about.html", view.loadedUrl);
		Assert.True(view.toolBarShow && view.shown);
		pages.LoadFromText();
		Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "WebView");
		Assert.True(Logged("[webview] load html <p>Hej</p>"));

		var top = Spawn<TopSceneManager>();
		top.countDownText = Spawn<Text>("CountDown");
		top.webview = new GameObject("TopWebView");
		top.webview.SetActive(false);
		// After 1.05 s the text reads 9s, so the countdown starts at 10 s and rounds whole seconds
		// down. At 9.05 s it reads 1s, and the web view turns on once the tenth second has passed.
		Run(1.05f);
		Assert.Equal("Show web view in 9s", top.countDownText.text);
		Run(8f);
		Assert.Equal("Show web view in 1s", top.countDownText.text);
		Assert.False(top.webview.activeSelf);
		Run(1f);
		Assert.True(top.webview.activeSelf);
		Assert.Equal("Show web view in 0s", top.countDownText.text);
		// Running 2 s more shows that the text stays at 0s and does not go negative.
		Run(2f);
		Assert.Equal("Show web view in 0s", top.countDownText.text);
		NoErrors();
	}

	[Fact]
	public void J18_SceneHelpers_OpenScenesAndTheExplorationLevel()
	{
		LoadTestScene();
		// Navigating to index 3 is expected to open the Map scene within 0.1 s.
		Spawn<Navigator>().NavigateTo(3);
		Run(0.1f);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);

		// Registers a scene named Level, built around the exploration controller, so that
		// LoadGameCheckpoint has something to open.
		SceneManager.Register("Level", Scenes.Level(typeof(ToolExplorationController)));
		LoadTestScene();
		Spawn<EventSystem>();
		var menu = Spawn<MainMenuController>();
		Run(0.1f);
		menu.LoadGameCheckpoint(3);
		Run(2f);
		Assert.Equal("Level", SceneManager.GetActiveScene().name);
		var exploration = Find<ToolExplorationController>();
		RunUntil(() => exploration.currentState == BaseLevelController.State.Equipping, 10f);
		toolbox = Find<Toolbox>();
		lane = toolbox.timeline.lane;
		// These eight cards are the winning layout also used in LevelTests, with null for each
		// slot left empty.
		Lay("RightUp", "Right", null, null, null, "RightDown", "Right", "RightDown");
		Play();
		RunUntil(() => exploration.currentState == BaseLevelController.State.Winning, 20f);
		NoErrors();
	}

	[Fact]
	public void J19_ScreenDressing_SnowCutAnimationProgressLightAndBlackout()
	{
		LoadTestScene();
		var camera = Spawn<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		var intro = Spawn<IntroArrangement>();
		intro.leftSnow = new GameObject("LeftSnow").transform;
		intro.rightSnow = new GameObject("RightSnow").transform;
		var bar = Spawn<ProgressBar>();
		bar.image = bar.gameObject.AddComponent<RawImage>();
		Run(1f);
		// 5 * 1280 / 720 ≈ 8.889 is half the visible width for a view 5 units high at 1280x720.
		// Each snow edge should sit 0.5 beyond that on its own side.
		float halfWidth = 5f * 1280 / 720;
		Assert.Equal(-halfWidth - 0.5f, intro.leftSnow.position.x, 3);
		Assert.Equal(halfWidth + 0.5f, intro.rightSnow.position.x, 3);
		// The bar scrolls its texture at 0.5 per second in x and bobs in y by 0.1 * sin(time). At
		// time 1 this gives 0.5 and ≈0.084.
		Assert.Equal(Time.time * 0.5f, bar.image.uvRect.x, 3);
		Assert.Equal(Mathf.Sin(1f) * 0.1f, bar.image.uvRect.y, 2);

		var canvas = Scenes.Canvas("Canvas");
		var panelObject = Scenes.UI("Panel", canvas, 0, 0, 100, 100, typeof(Image));
		// The panel is kept inactive while its fields are assigned and reactivated only
		// afterwards, so the component starts with its image and beam already set.
		panelObject.SetActive(false);
		var panel = panelObject.AddComponent<LightPanel>();
		panel.lightBeamImage = panelObject.GetComponent<Image>();
		panel.lightBeam = (RectTransform)panel.transform;
		panelObject.SetActive(true);
		panel.Show(true, true);
		Run(0.2f);
		Assert.Equal(0.6f, panel.lightBeamImage.color.a, 3);
		// Setting position (300, 200) moves the panel to x 300 and makes the beam 200 high, so the
		// beam height follows the y value.
		panel.SetPosition(new Vector2(300, 200));
		Assert.Equal(300f, panel.transform.position.x);
		Assert.Equal(200f, panel.lightBeam.sizeDelta.y);
		panel.Show(false, true);
		Run(0.2f);
		Assert.Equal(0f, panel.lightBeamImage.color.a);

		var blackout = Scenes.UI("Blackout", canvas, 0, 0, 100, 100, typeof(Image)).AddComponent<Blackout>();
		blackout.GetComponent<Image>().color = Color.clear;
		float blackAt = 0, doneAt = 0;
		// The first callback fires when the screen is fully black (alpha 1). The second fires once
		// it has faded back out. The ranges below expect about 0.3 s to black and about 0.8 s more
		// to clear.
		blackout.MakeBlackout(0.5f, () => { blackAt = Time.time; Assert.Equal(1f, blackout.GetComponent<Image>().color.a); }, () => doneAt = Time.time);
		float start = Time.time;
		Run(1.5f);
		Assert.InRange(blackAt - start, 0.29f, 0.35f);
		Assert.InRange(doneAt - blackAt, 0.79f, 0.85f);
		Assert.Equal(0f, blackout.GetComponent<Image>().color.a);
		NoErrors();
	}

	[Fact]
	public void CutAnimation_LoopsUntilStoppedThenGoes()
	{
		LoadTestScene();
		var looping = Spawn<CutAnimation>("Looping");
		var stopped = Spawn<CutAnimation>("Stopped");
		// Both animations start. One is stopped after 0.05 s, while the other keeps looping.
		Run(0.05f);
		stopped.Stop();
		Run(1f);
		// About a second in, the looping one has reached near (-10, 2). By the next check it has
		// moved right past x -9, whereas the stopped one has been destroyed.
		Assert.True(Vector3.Distance(new Vector3(-10, 2, 0), looping.transform.position) < 0.1f);
		Run(1f);
		Assert.True(looping.transform.position.x > -9f);
		Assert.True(stopped == null);
		Run(3f);
		Assert.True(looping != null);
	}

	[Fact]
	public void J20_EditorGrid_DrawsAroundTheCheckpointsUnlessOff()
	{
		OpenLevel(1);
		level.gameObject.SendMessage("OnDrawGizmos");
		// 30 lines make up the grid. There are 17 horizontal lines for y -30 to 50 in steps of 5,
		// then 13 vertical lines for x -10 to 50 in steps of 5.
		Assert.Equal(30, Gizmos.lines.Count);
		var across = Gizmos.lines.Take(17).ToList();
		Assert.Equal(new Vector3(-10, -30, 0), across[0].from);
		Assert.Equal(new Vector3(50, -30, 0), across[0].to);
		Assert.Equal(Color.Lerp(Color.white, level.gridLineColor, 0.5f).r, across[8].color.r, 3);
		Assert.Equal(level.gridLineColor.r, across[7].color.r, 3);
		var down = Gizmos.lines.Skip(17).ToList();
		Assert.Equal(new Vector3(-10, -30, 0), down[0].from);
		Assert.Equal(new Vector3(50, 50, 0), down[12].to);

		Gizmos.lines.Clear();
		level.drawGrid = false;
		level.gameObject.SendMessage("OnDrawGizmos");
		Assert.Empty(Gizmos.lines);

		// Sending Reset renames the object and moves it back to the origin. The odd name and
		// position set first prove that both are overwritten.
		level.name = "GameObject";
		level.transform.position = new Vector3(3, 4, 0);
		level.gameObject.SendMessage("Reset");
		Assert.Equal("~~ GIZMO GRID ~~", level.name);
		Assert.Equal(Vector3.zero, level.transform.position);
	}
}
