/*
 * Scrolls the raw image's texture sideways by scrollSpeed UV units per second and bobs it
 * vertically. _animationTime grows at a tenth of real time and is then divided by 0.1, so the
 * vertical offset works out to 0.1 × sin(elapsed seconds).
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

	public RawImage image;
	[HideInInspector]
	public RectTransform rectTransform;

	public float scrollSpeed = 0.5f;
	private float _yOffset = 0.1f;
	private float _animationTime;

	private void Awake () {
		rectTransform = GetComponent<RectTransform>();
	}

	private void Update () {
		_animationTime += Time.deltaTime * 0.1f;

		float x = Time.time*scrollSpeed;
		float sin = Mathf.Sin(_animationTime/_yOffset);
		float y = sin*_yOffset;
		image.uvRect = new Rect(x, y, image.uvRect.width, image.uvRect.height);
	}
}
