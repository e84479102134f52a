/*
 * Loads the Level scene when the main menu asks for a checkpoint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : BaseSceneController {

	public void LoadGameCheckpoint(int checkpointIndex) {
		base.LoadScene("Level");
	}
}
