/*
 * Counts down once per second after a one-second delay, updating the label, and turns on the web
 * view object at zero.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TopSceneManager : MonoBehaviour
{
    public GameObject webview;
    public Text countDownText;

    int countDown = 10;

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("Show", 1.0f, 1.0f);
    }

    void Show() {

        // Decremented before display, so the first text reads 9s and the view appears on the tenth
        // tick.
        countDown--;

        countDownText.text = "Show web view in " + countDown + "s";

        if (countDown == 0)
        {
            webview.SetActive(true);
            CancelInvoke();
        }
        
        
    }
}
