/*
 * Draws a light beam, with an optional glow, on a UI canvas. It moves sideways to a given point,
 * stretches the beam to that point's height, and fades its images between alpha 0 and 0.6. Awake
 * hides it instantly, so it starts invisible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LightPanel : MonoBehaviour {

	public Image glowImage;
	public Image lightBeamImage;
	private Image[] _images;
	private Vector3 _canvasScale;
	public RectTransform lightBeam;

	private void Awake() {
		// Without a glow image, only the beam's alpha is ever changed.
		_images = (glowImage == null) ? new Image[] {lightBeamImage} : new Image[] {glowImage, lightBeamImage};
		_canvasScale = GetComponentInParent<CanvasScaler>().transform.localScale;
		Show(false, false);
	}

	public void Show(bool show, bool animated) {
		StartCoroutine(Fade(show, animated));	
	}

	public void SetPosition(Vector2 position) {
		Vector3 translation = transform.position;
		translation.x = position.x;
		transform.position = translation;
		if (glowImage) {
			Vector3 glowTranslation = glowImage.transform.position;
			glowTranslation.x = position.x;
			glowImage.transform.position = glowTranslation;
		}

		Vector2 size = lightBeam.sizeDelta;
		// Dividing by the canvas scale turns a world height into canvas units: y 5 at scale 0.01
		// gives a beam 500 units tall.
		size.y = position.y / _canvasScale.y;
		lightBeam.sizeDelta = size;
	}

	public void SetAlpha(float alpha) {
		foreach (Image image in _images) {
			Color color = image.color;
			color.a = alpha;
			image.color = color;
		}
	}

	private IEnumerator Fade(bool show, bool animated) {
		if (animated) {
			float t = 0;
			while (t < 1) {
				foreach (Image image in _images) {
					float alpha = show ? Mathf.Lerp(0, 0.6f, t) : Mathf.Lerp(0.6f, 0, t);
					Color color = image.color;
					color.a = alpha;
					image.color = color;
					t += Time.deltaTime/0.1f;
					yield return null;
				}
			}
		}

		// Whatever the animation reached, alpha ends at exactly 0.6 or 0.
		foreach (Image image in _images) {
			Color finalColor = image.color;
			finalColor.a = show ? 0.6f : 0f;
			image.color = finalColor;
		}
	}
}
