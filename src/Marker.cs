/*
 * A level map button whose state property drives both its look and whether it can be clicked. Only
 * Unlocked and Completed markers are interactable. HandleClick repeats that check before it stores
 * the marker's index as the active profile's current level and notifies onClick.
 */
using UnityEngine;
using UnityEngine.UI;


public class Marker : MonoBehaviour {
  public enum State {
    Locked,
    Unlocked,
    Available,
    Completed,
    Undefined
  }

  public delegate void OnClick (Marker marker);

  public State state {
    get
    {
      return _state;
    }
    set
    {
      // Visuals change only when the state changes. The field starts as Undefined, so the first
      // real state assigned always applies its visuals, and assigning Undefined later changes
      // nothing visible.
      if (value != _state) {
        _state = value;
        switch (_state) {
        case State.Locked:
          GetComponent<Button>().interactable = false;
          background.sprite = lockedSprite;
          _text.enabled = false;
          glow.enabled = false;
          break;
        case State.Unlocked:
          GetComponent<Button>().interactable = true;
          background.sprite = unlockedSprite;
          _text.enabled = true;
          _text.color = new Color(34f / 255, 34f / 255, 34f / 255);
          glow.enabled = true;
          break;
        case State.Available:
          // Available markers show a faded number but cannot be clicked.
          GetComponent<Button>().interactable = false;
          background.sprite = unlockedSprite;
          _text.enabled = true;
          _text.color = new Color(34f / 255, 34f / 255, 34f / 255, 0.61f);
          glow.enabled = false;
          break;
        case State.Completed:
          GetComponent<Button>().interactable = true;
          background.sprite = completedSprite;
          background.rectTransform.sizeDelta = new Vector2(170, 170);
          _text.enabled = true;
          _text.color = new Color(186f / 255, 142f / 255, 10f / 255);
          glow.enabled = false;
          break;
        default:
          break;
        }
      }
    }
  }

  public int index;
  public OnClick onClick;

  public Image background;
  public Sprite unlockedSprite;
  public Sprite lockedSprite;
  public Sprite completedSprite;
  public Image glow;

  Text _text;
  State _state = State.Undefined;

  void Awake() {
    _text = GetComponentInChildren<Text>();
  }

  public void HandleClick () {
    if (state == State.Completed || state == State.Unlocked) {
      if (onClick != null) {
        // The current level is stored only when a listener exists, and it is stored before the
        // listener runs, so the handler already sees the new index.
        Profile.activeProfile.gameState.currentLevelIndex = index;
        onClick(this);
      }
    }
  }
}
