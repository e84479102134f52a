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
		Vector2 from;
		if (card.StartsWith("slot")) from = slots[int.Parse(card.Substring(4))].transform.position;
		else
		{
			var drawer = toolbox.toolsDrawer;
			var home = card == "RightUp" ? drawer.leftTriggerSlot : card == "Right" ? drawer.middleTriggerSlot : card == "RightDown" ? drawer.rightTriggerSlot : null;
			if (home == null) { Debug.Log("no card '" + card + "'"); return false; }
			from = home.position;
		}
		Vector2 target = to == "drawer" ? new Vector2(Screen.width / 2f, Screen.height - 100) : (Vector2)slots[int.Parse(to)].transform.position;
		Debug.Log("[drag] " + card + " to " + to);
		toolbox.OnBeginDrag(new PointerEventData(EventSystem.current) { position = from });
		toolbox.OnDrag(new PointerEventData(EventSystem.current) { position = target, delta = target - from });
		toolbox.OnEndDrag(new PointerEventData(EventSystem.current) { position = target });
		return true;
	}

	/// <summary>Runs one typed command; false when the session should end.</summary>
	public static bool Command(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, 2);
		switch (parts[0])
		{
			case "": return true;
			case "quit": return false;
			case "wait": Engine.Run(float.Parse(parts[1], CultureInfo.InvariantCulture)); return true;
			case "click": Click(parts[1]); break;
			case "drag":
				var args = parts.Length > 1 ? parts[1].Split(' ') : new string[0];
				if (args.Length == 2) Drag(args[0], args[1]); else Debug.Log("drag CARD SLOT");
				break;
			default: Debug.Log("commands: click NAME, drag CARD SLOT, wait SECONDS, quit"); break;
		}
		Engine.Step();
		return true;
	}
}
