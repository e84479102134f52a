/*
 * Switches the active scene to the one at a given build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Navigator : MonoBehaviour
{
    public void NavigateTo(int level)
    {
        SceneManager.LoadScene(level);
    }
}
