/*
 * Tests for the level map. Each one writes a profile's progress, saves it, loads the Map scene and
 * then inspects the marker states, clicks and scroll position. OpenMap marks levels 0 to finished
 * as done and sets the current level before loading, so the map reads only saved state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests : GameTest
{
	/// <summary>
	/// A finished value of -1 finishes nothing, which gives a fresh profile.
	/// </summary>
	static Marker[] OpenMap(int finished, int current)
	{
		var state = Profile.activeProfile.gameState;
		for (int i = 0; i <= finished; i++) state.FinishLevelIndex(i);
		state.currentLevelIndex = current;
		Profile.activeProfile.Save();
		Load("Map");
		Run(0.2f);
		return Find<MarkerPath>()._markers;
	}

	[Fact]
	public void J5_Map_ShowsProgressAndOpensThePickedLevel()
	{
		// With levels 0 to 2 finished, markers 0 to 2 are completed, 3 is unlocked and every later
		// marker is only available.
		var markers = OpenMap(2, 2);
		Assert.Equal("start", markers[0].GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.Equal("24", markers[24].GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.Equal(new[] { Marker.State.Completed, Marker.State.Completed, Marker.State.Completed, Marker.State.Unlocked, Marker.State.Available },
			markers.Take(5).Select(m => m.state));
		Assert.Equal(Marker.State.Available, markers[24].state);
		Assert.Equal("profile 1", Find<MapController>().changeProfileButton.image.sprite.name);
		Assert.True(Logged("[sound] music-map"));

		// Clicking marker 4 (available) fails, while marker 3 (unlocked) opens Level 3 and becomes
		// the current level.
		Assert.False(Host.Click("4"));
		Assert.True(Host.Click("3"));
		Run(2f);
		Assert.Equal(3, Profile.activeProfile.gameState.currentLevelIndex);
		Assert.Equal("Level 3", SceneManager.GetActiveScene().name);
		Assert.True(Logged("spel-select-level-3 {"));
		NoErrors();
	}

	[Fact]
	public void SwitchProfile_OpensProfiles()
	{
		OpenMap(-1, 0);
		Host.Click("change player");
		Run(2f);
		Assert.Equal("Profiles", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Markers_ANewProfileHasOnlyTheFirstDayUnlocked()
	{
		var markers = OpenMap(-1, 0);
		Assert.Equal(Marker.State.Unlocked, markers[0].state);
		Assert.All(markers.Skip(1), m => Assert.Equal(Marker.State.Available, m.state));
	}

	[Fact]
	public void UnlockedLevel_NeverPassesTheAvailableOne()
	{
		var state = new GameState();
		// Finishing the last level, index 24, keeps both the available and the unlocked index at
		// 24 instead of moving past it.
		state.FinishLevelIndex(24);
		Assert.Equal(24, state.highestAvailableLevelIndex);
		Assert.Equal(24, state.highestUnlockedLevelIndex);
	}

	[Fact]
	public void Clicks_OnLockedOrAvailableMarkersOpenNothing()
	{
		var markers = OpenMap(-1, 0);
		// A locked marker and an available marker both ignore clicks, so the map stays open and
		// the current level stays at 0.
		markers[5].state = Marker.State.Locked;
		markers[5].HandleClick();
		markers[6].HandleClick();
		Run(2f);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
		Assert.Equal(0, Profile.activeProfile.gameState.currentLevelIndex);
	}

	[Theory]
	[InlineData(0, 0f)]
	[InlineData(12, -2140f)]
	[InlineData(24, -4480f)]
	public void Scroll_CentresTheCurrentLevelWithinTheContent(int current, float expected)
	{
		OpenMap(current - 1, current);
		Assert.Equal(expected, Find<MapController>().scrollView.content.anchoredPosition.y, 1);
	}
}
