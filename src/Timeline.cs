/*
 * Shows or hides the irrbloss button through its canvas group, either instantly or by a fade
 * lasting about 0.3 s; it starts hidden.
 */
using UnityEngine;
using System.Collections;

public class Timeline : MonoBehaviour {

	public Lane lane;
	public CanvasGroup irrblossButtonCanvasGroup;

	private void Start() {
		ShowIrrblossButton(false, false);
	}

	public void ShowIrrblossButton(bool show, bool animated) {
		float alpha = show ? 1 : 0;
		bool interactable = show ? true : false;
		if (animated) {
			StartCoroutine(AnimateIrrblossButton(alpha, interactable));
		}
		else {
			irrblossButtonCanvasGroup.alpha = alpha;
			irrblossButtonCanvasGroup.interactable = interactable;
		}
	}

	private IEnumerator AnimateIrrblossButton(float alpha, bool interactable) {
		float t = 0;
		while (t < 1) {
			// Lerping from the current alpha each frame makes the fade ease out. interactable
			// changes only when the fade ends, so a button that is fading out stays clickable
			// until then.
			float newAlpha = Mathf.Lerp(irrblossButtonCanvasGroup.alpha, alpha, t);
			irrblossButtonCanvasGroup.alpha = newAlpha;
			t += Time.deltaTime / 0.3f;
			yield return null;
		}
		irrblossButtonCanvasGroup.interactable = interactable;
	}
}
