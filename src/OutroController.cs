/*
 * Switches music to the outro on start, and goes back to the Map scene when asked.
 */
using UnityEngine;

public class OutroController : BaseSceneController {

    public GameObject musicPrefab;
    private GameObject _music;

    void Start() {
        MusicPlayer.Instance.TransitionToState(MusicPlayer.State.Outro);
        MusicPlayer.Instance.PlayOutro();
    }

    public void BackToMenu() {
        TrackAction("map");
        LoadScene("Map");
    }
}
