/*
 * Checks that starting from InitialLoading turns off screen sleep and replaces that scene with
 * Profiles within 0.1 simulated seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void J1_Start_KeepsTheScreenAwakeAndOpensProfiles()
	{
		Load("InitialLoading");
		Run(0.1f);

		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Contains("Profiles", SceneManager.loadedSceneNames);
		Assert.DoesNotContain("InitialLoading", SceneManager.loadedSceneNames);
		NoErrors();
	}
}
