/*
 * Fades an Image to opaque and back. MakeBlackout fades in over about 0.3 seconds, runs the first
 * callback at full black, holds for the given duration, fades out over about 0.3 seconds and runs
 * the second callback. Both callbacks are optional.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Blackout : MonoBehaviour {

	private Image _image;

	void Awake() {
		_image = GetComponent<Image>();
	}

    public void MakeBlackout(float duration, Completion blackedOutCompletion, Completion completion) {
        StartCoroutine(FadeIn(() => {
            if (blackedOutCompletion != null) {
                blackedOutCompletion();
            }

            this.ExecuteIn(duration, () => {
                StartCoroutine(FadeOut(completion));
            });
        }));
    }

	private IEnumerator FadeIn(Completion completion) {
		float t = 0f;
		// t advances by deltaTime divided by 0.3, so the fade lasts about 0.3 seconds whatever the
		// frame rate.
		while (t < 1f) {
			float alpha = Mathf.Lerp(0f, 1f, t);
			Color color = _image.color;
			color.a = alpha;
			_image.color = color;

			t += Time.deltaTime / 0.3f;

			yield return null;
		}

		// The loop ends before alpha reaches 1, so the final value is set here.
		Color c = _image.color;
		c.a = 1f;
		_image.color = c;

        if (completion != null) {
            completion();
        }
	}

	private IEnumerator FadeOut(Completion completion) {
		float t = 0f;
		while (t < 1f) {
			float alpha = Mathf.Lerp(1f, 0f, t);
			Color color = _image.color;
			color.a = alpha;
			_image.color = color;

			t += Time.deltaTime / 0.3f;

			yield return null;
		}

		// As in FadeIn, alpha is set exactly, here to 0, after the loop.
		Color c = _image.color;
		c.a = 0f;
		_image.color = c;

        if (completion != null) {
            completion();
        }
	}

    public delegate void Completion();
}
