// The host's part that is not a scene: starting the game, and turning typed commands into the
// touches the engine would pass to the scripts.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
	/// <summary>Registers the scenes and loads the first one, as the engine does at launch.</summary>
	public static void Start()
	{
		Scenes.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}

	/// <summary>Taps the active button whose object name or label is name.</summary>
	public static bool Click(string name)
	{
		var buttons = UnityEngine.Object.FindObjectsOfType<Button>()
			.Where(b => b.name == name || b.GetComponentsInChildren<Text>().Any(t => t.text == name)).ToList();
		var button = buttons.FirstOrDefault(b => b.IsInteractable());
		if (button == null)
		{
			Debug.Log(buttons.Any() ? "'" + name + "' is not interactable" : "no button '" + name + "'");
			return false;
		}
		Debug.Log("[click] " + name);
		button.onClick.Invoke();
		return true;
	}

	/// <summary>
	/// Drags a card: from a drawer home slot (by direction: RightUp, Right, RightDown) or from a
	/// lane slot (slotN), to lane slot N or back to the drawer ("drawer").
	/// </summary>
	public static bool Drag(string card, string to)
	{
		var toolbox = UnityEngine.Object.FindObjectOfType<Toolbox>();
		if (toolbox == null) { Debug.Log("no timeline here"); return false; }
		var slots = toolbox.timeline.lane.GetComponentsInChildren<Slot>();
		Vector2? At(string index)
		{
			int i;
			if (!int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) Debug.Log("drag CARD SLOT");
			else if (i < 0 || i >= slots.Length) Debug.Log("no slot " + index);
			else return slots[i].transform.position;
			return null;
		}
		Vector2? from;
		if (card.StartsWith("slot")) from = At(card.Substring(4));
		else
		{
			var drawer = toolbox.toolsDrawer;
			var home = card == "RightUp" ? drawer.leftTriggerSlot : card == "Right" ? drawer.middleTriggerSlot : card == "RightDown" ? drawer.rightTriggerSlot : null;
			if (home == null) { Debug.Log("no card '" + card + "'"); return false; }
			from = home.position;
		}
		if (from == null) return false;
		Vector2? target = to == "drawer" ? new Vector2(Screen.width / 2f, Screen.height - 100) : At(to);
		if (target == null) return false;
		Debug.Log("[drag] " + card + " to " + to);
		toolbox.OnBeginDrag(new PointerEventData(EventSystem.current) { position = from.Value });
		toolbox.OnDrag(new PointerEventData(EventSystem.current) { position = target.Value, delta = target.Value - from.Value });
		toolbox.OnEndDrag(new PointerEventData(EventSystem.current) { position = target.Value });
		return true;
	}

	/// <summary>Drags the level view up or down by pixels, as a finger on the level would.</summary>
	public static bool Pan(float pixels)
	{
		var cameras = UnityEngine.Object.FindObjectOfType<CameraController>();
		if (cameras == null) { Debug.Log("no timeline here"); return false; }
		var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		cameras.OnBeginDrag(new PointerEventData(EventSystem.current) { position = centre });
		cameras.OnDrag(new PointerEventData(EventSystem.current) { position = centre + new Vector2(0, pixels), delta = new Vector2(0, pixels) });
		cameras.OnEndDrag(new PointerEventData(EventSystem.current) { position = centre + new Vector2(0, pixels) });
		Debug.Log("[pan] " + pixels + ": camera at y " + cameras.mainCamera.transform.position.y.ToString("0.##", CultureInfo.InvariantCulture));
		return true;
	}

	/// <summary>Runs one typed command; false when the session should end.</summary>
	public static bool Command(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, 2);
		float number = 0;
		bool numbered = parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		switch (parts[0])
		{
			case "": return true;
			case "quit": return false;
			case "wait": if (!numbered) goto default; Engine.Run(number); return true;
			case "click": if (parts.Length < 2) goto default; Click(parts[1]); break;
			case "pan": if (!numbered) goto default; Pan(number); break;
			case "drag":
				var args = parts.Length > 1 ? parts[1].Split(' ') : new string[0];
				if (args.Length == 2) Drag(args[0], args[1]); else Debug.Log("drag CARD SLOT");
				break;
			default: Debug.Log("commands: click NAME, drag CARD SLOT, pan PIXELS, wait SECONDS, quit"); break;
		}
		Engine.Step();
		return true;
	}
}
