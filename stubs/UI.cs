// Stand-in for the Unity engine's UI and event system (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events): UI objects keep their settings; a RectTransform's anchored position is its
// local position, its rect is centred on it. Nothing is drawn; the host turns typed commands into
// clicks and drags.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent : ICopyable
	{
		readonly List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
		object ICopyable.Copy()
		{
			var copy = (UnityEvent)System.Activator.CreateInstance(GetType());
			copy._listeners.AddRange(_listeners);
			return copy;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic { public Sprite sprite; }
	public class RawImage : Graphic { public Rect uvRect = new Rect(0, 0, 1, 1); }
	public class Text : Graphic { public string text = ""; }

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public Image image { get { return GetComponent<Image>(); } }

		/// <summary>Interactable, and so are all the canvas groups above it.</summary>
		public bool IsInteractable()
		{
			if (!interactable) return false;
			// Every CanvasGroup up to the root counts here; Unity stops climbing at a group with
			// ignoreParentGroups set, a field this stub's CanvasGroup lacks.
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.gameObject.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable) return false;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform viewport;
		public RectTransform content;
	}

	public class CanvasScaler : Behaviour { }
	public class HorizontalLayoutGroup : Behaviour { public float spacing; }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static readonly List<EventSystem> _enabled = new List<EventSystem>();
		public static EventSystem current { get { _enabled.RemoveAll(e => !e); return _enabled.LastOrDefault(); } }
		void OnEnable() { _enabled.Add(this); }
		void OnDisable() { _enabled.Remove(this); }
	}

	public class PointerEventData
	{
		public Vector2 position;
		public Vector2 delta;
		/// <summary>
		/// The event system argument is dropped here; Unity keeps it on the event data.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
