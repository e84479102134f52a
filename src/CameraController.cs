/*
 * Drives the main camera and two parallax cameras. Every LateUpdate, after Update moves have run,
 * both parallax cameras copy the main camera's position and the CameraFollow field of view.
 * ZoomToFitCheckpoints hands the zoom to CameraFollow and records where the camera ends up as the
 * origin. When animated, it then pans to the top of the bounds, down to the bottom and back.
 * Vertical dragging scrolls the camera inside the bounds collider, which must be assigned before
 * Start copies it into CameraFollow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public delegate void Completion();

	public Camera mainCamera;
	public Camera nearParallaxCamera;
	public Camera farParallaxCamera;
	public bool panToShowLevel;
	
	[HideInInspector] public CameraFollow cameraFollow;
	[Space(10)]
	public float panSpeed = 0.5f;
	
	[HideInInspector] public bool pannable;
	[HideInInspector] public BoxCollider2D bounds;
	
	private Vector3 _mainCameraOrigin = Vector3.zero;
	private Vector3 _panVelocity = Vector3.zero;
	
	private void Awake ()
	{
		cameraFollow = mainCamera.GetComponent<CameraFollow>();
	}

	private void Start ()
	{
		cameraFollow.bounds = bounds;
	}

	private void LateUpdate ()
	{
		nearParallaxCamera.fieldOfView = cameraFollow.GetFieldOfView();
		nearParallaxCamera.transform.position = mainCamera.transform.position;
		
		farParallaxCamera.fieldOfView = cameraFollow.GetFieldOfView();
		farParallaxCamera.transform.position = mainCamera.transform.position;
	}
	
	public void ZoomToFitCheckpoints(Checkpoint[] checkpoints, bool animated, Completion completion = null)
	{
		// Only the first two checkpoints are read, so the array needs at least two. The far
		// parallax camera is centred between them and keeps its own depth.
		Vector3 middle = Vector3.Lerp(checkpoints[0].transform.position, checkpoints[1].transform.position, .5f);
		farParallaxCamera.transform.position = new Vector3(middle.x, middle.y, farParallaxCamera.transform.position.z);
		StartCoroutine(cameraFollow.ZoomToFitCheckpoints(checkpoints, animated, () => {
			_mainCameraOrigin = mainCamera.transform.position;
			
			if (animated)
				StartCoroutine(PanToShowLevel(completion));
			else if (completion != null)
				completion.Invoke();
		}));
	}
	
	public void SetTarget (Transform target)
	{
		cameraFollow.target = target;
	}

	public void DestroyBlackout ()
	{
		Image blackout = mainCamera.GetComponentInChildren<Image>();
		StartCoroutine(FadeOutBlackout(blackout, () => {}));
	}

	private IEnumerator FadeOutBlackout (Image blackout, Completion completion)
	{
		float t = 0;
		while (t < 1.0f)
		{
			float alpha = Mathf.Lerp(1.0f, 0.0f, t);
			Color color = blackout.color;
			color.a = alpha;
			blackout.color = color;
			// t grows by deltaTime/0.5, so the fade lasts about half a second, roughly 30 frames
			// at 60 fps.
			t += Time.deltaTime / 0.5f;
			yield return null;
		}
		// The last loop pass runs with t still below 1, so alpha is set to exactly zero here.
		Color c = blackout.color;
		c.a = 0.0f;
		blackout.color = c;
		if (completion != null)
		{
			completion();
		}
	}
	
	private IEnumerator PanToShowLevel (Completion completion)
	{
		if (panToShowLevel)
		{
			Vector3 topVisiblePos = mainCamera.transform.position;
			// Highest camera y whose view stays under the top of the bounds; for example, max y 50
			// and orthographic size 10 give 40.
			topVisiblePos.y = bounds.bounds.max.y - mainCamera.orthographicSize;
			
			yield return StartCoroutine(PanTo(topVisiblePos));
			
			Vector3 bottomVisiblePos = mainCamera.transform.position;
			bottomVisiblePos.y = bounds.bounds.min.y + mainCamera.orthographicSize;
			
			yield return StartCoroutine(PanTo(bottomVisiblePos));
			
			yield return StartCoroutine(PanToOrigin(null));
		}
		
		if (completion != null)
			completion.Invoke();
	}

	private IEnumerator PanTo (Vector3 position)
	{
		// Vector2.Distance ignores z, so the loop ends once the camera is within 0.1 units in x
		// and y. _panVelocity is shared with PanToOrigin.
		float distance = Vector2.Distance(mainCamera.transform.position, position);
		
		while (distance > 0.1f)
		{
			mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, position, ref _panVelocity, cameraFollow.followDampTime);
			distance = Vector2.Distance(mainCamera.transform.position, position);
			yield return null;
		}
	}

	public IEnumerator PanToOrigin(Completion completion)
	{
		while (Vector2.Distance(mainCamera.transform.position, _mainCameraOrigin) > 0.1f)
		{
			mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, _mainCameraOrigin, ref _panVelocity, 0.25f);
			yield return null;
		}

		if (completion != null)
			completion.Invoke();
	}

	//EVENT SYSTEM INTERFACES

	public void OnBeginDrag(PointerEventData eventData)
	{
		
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (pannable && bounds != null)
		{
			Vector2 topMiddle = new Vector2(mainCamera.transform.position.x, mainCamera.transform.position.y + mainCamera.orthographicSize);
			Vector2 bottomMiddle = new Vector2(mainCamera.transform.position.x, mainCamera.transform.position.y - mainCamera.orthographicSize);
			// The camera moves only while both the top-middle and bottom-middle points of the view
			// lie inside the collider.
			bool inBounds = bounds.OverlapPoint(topMiddle) && bounds.OverlapPoint(bottomMiddle);
			if (inBounds)
			{
				// The drag delta is inverted and scaled, so a 20 pixel upward drag moves the
				// camera down 2 units.
				mainCamera.transform.position += new Vector3(0f, eventData.delta.y * -0.1f, 0f);
				
				Vector3 position = mainCamera.transform.position;
				// The clamp keeps a 5 unit margin inside the bounds; for example, min y 0 and size
				// 10 give a lowest camera centre of 15.
				float min = bounds.bounds.min.y + mainCamera.orthographicSize + 5f;
				float max = bounds.bounds.max.y - mainCamera.orthographicSize - 5f;
				position.y = Mathf.Clamp(mainCamera.transform.position.y, min, max);
				mainCamera.transform.position = position;
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	}
}
