/*
 * Manages the bottom toolbox panel. It slides the panel in, opens or closes the tools drawer, and
 * moves triggers between the drawer and the timeline lane by dragging. A drag begins by
 * hit-testing the Trigger layer under the pointer, follows the pointer while moving the planning
 * light panel along, and ends by hit-testing the Slot layer to place, swap or return the trigger.
 * Each frame, the main light panel fades once it passes the lane's last slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Toolbox : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public LightPanel lightPanel;
    public LightPanel planningLightPanel;
    public Timeline timeline;
    public ToolsDrawer toolsDrawer;
    public Button playButton;
    public delegate void Completion();
    /// <summary>
    /// The trigger under the pointer from OnBeginDrag until OnEndDrag clears it.
    /// </summary>
    Trigger _draggable;
    /// <summary>
    /// Starts true, so the drawer counts as open until ToggleToolbox closes it.
    /// </summary>
    bool _toolboxOpen = true;

    /// <summary>
    /// Lowers the panel by its own height, so that ShowToolbox, which raises it by the same amount,
    /// returns it to its laid-out position.
    /// </summary>
    void Awake() {
        var height = GetComponent<RectTransform>().rect.height;
        var position = GetComponent<RectTransform>().anchoredPosition;
        var destination = position;
        destination.y -= height;
        GetComponent<RectTransform>().anchoredPosition = destination;
    }
     
    void Update() {
        var lastSlotPositionX = timeline.lane.LastSlot().transform.position.x;
        float distanceToLastSlot = lastSlotPositionX - lightPanel.transform.position.x;
        // The distance is negative only when the light panel is right of the last slot. Alpha
        // falls from 1 at that point to 0 at 100 units past it; 50 units past gives 0.5, and Lerp
        // clamps anything further to 0.
        if (distanceToLastSlot < 0){
            lightPanel.SetAlpha(Mathf.Lerp(1.0f, 0.0f, Mathf.Abs(distanceToLastSlot) / 100.0f));
        }
    }

    public void Show(Completion completion) {
        StartCoroutine(ShowToolbox(completion));
    }

    public void SetActive(bool active, Completion completion) {
        timeline.lane.SetActive(active);
        toolsDrawer.SetActive(active);
        StartCoroutine(ToggleToolbox(active, completion));
    }

    public void EnablePlayButton(bool enabled) {
        playButton.interactable = enabled;
    }

    public void LockAndResetTriggers() {
        List<Trigger> faultyTriggers = timeline.lane.FaultyTriggers();
        foreach (Trigger trigger in faultyTriggers) {
            timeline.lane.RemoveTrigger(trigger);
            toolsDrawer.ResetTrigger(trigger);
        }
        timeline.lane.LockCorrectTriggers();
    }
        
    IEnumerator ToggleToolbox(bool open, Completion completion) {
        // A call with the current state returns at once, and its completion callback is not
        // invoked.
        if (_toolboxOpen == open) { yield break; }
        _toolboxOpen = open;
        var height = toolsDrawer.GetComponent<RectTransform>().rect.height;
        var initialPosition = toolsDrawer.GetComponent<RectTransform>().anchoredPosition;
        var destinationPosition = initialPosition;

        if (_toolboxOpen) {
            // Moving the drawer last among its siblings draws it above them while open; moving it
            // first puts it behind them when closed.
            toolsDrawer.transform.SetAsLastSibling();
            destinationPosition.y += height;
        } else {
            toolsDrawer.transform.SetAsFirstSibling();
            destinationPosition.y -= height;
        }

        float lerpValue = 0;
        while (lerpValue < 1) {
            // Each frame adds its share of a 0.5 s slide; at 60 fps that is about 30 frames. The
            // last step can pass 1, and Lerp clamps it to the destination.
            lerpValue += Time.deltaTime / 0.5f;
            toolsDrawer.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(initialPosition, destinationPosition, lerpValue);
            yield return null;
        }

        if (completion != null)
            completion();
    }


    IEnumerator ShowToolbox(Completion completion) {
        var height = GetComponent<RectTransform>().rect.height;
        var initialPosition = GetComponent<RectTransform>().anchoredPosition;
        var destination = initialPosition;
        destination.y += height;

        float lerpValue = 0;
        while (lerpValue < 1) {
            // Same slide as ToggleToolbox, but over 0.2 s.
            lerpValue += Time.deltaTime / 0.2f;
            GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(initialPosition, destination, lerpValue);
            yield return null;
        }

        if (completion != null)
            completion();
    }

    #region Drag & Drop
    public void OnBeginDrag(PointerEventData eventData) {
        // Shifting 1 by the layer index builds a mask that only hits colliders on the Trigger
        // layer.
        Collider2D collider = Physics2D.OverlapPoint(eventData.position, 1 << LayerMask.NameToLayer("Trigger"));
        if (collider == null)
            return;
        Trigger trigger = collider.GetComponent<Trigger>();
        if (trigger == null || !trigger.draggable)
            return;
        _draggable = trigger;
        // A trigger locked as matching the solution is still recorded, but OnDrag and OnEndDrag
        // return early for it, so it never moves.
        if (_draggable.matchesSolution)
            return;
        _draggable.OnPickedUp();
        // Reparenting to the toolbox lifts the trigger out of its drawer or lane slot so it can
        // follow the pointer.
        _draggable.transform.SetParent(gameObject.transform);
        planningLightPanel.Show(true, true);
    }

    public void OnDrag(PointerEventData eventData) {
        if (_draggable == null || _draggable.matchesSolution)
            return;
        float posY = eventData.position.y;
        float posX = eventData.position.x;
        var point = new Vector3(posX, posY, _draggable.transform.position.z);
        _draggable.transform.position = point;
        planningLightPanel.SetPosition(point);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (_draggable == null || _draggable.matchesSolution)
            return;
        Collider2D collider = Physics2D.OverlapPoint(eventData.position, 1 << LayerMask.NameToLayer("Slot"));
        if (collider != null) {
            Slot slot = collider.GetComponent<Slot>();
            if (slot != null) {
                Trigger previousTrigger = null;
                // If the slot already held a trigger, PlaceTrigger returns it through
                // previousTrigger, and it is sent back to the drawer.
                if (timeline.lane.PlaceTrigger(_draggable, slot , out previousTrigger)) {
                    _draggable.OnDroppedOnTimeline();
                    if (previousTrigger != null) {
                        timeline.lane.RemoveTrigger(previousTrigger);
                        toolsDrawer.ResetTrigger(previousTrigger);
                        previousTrigger.OnDroppedOnToolbox();
                    }
                } else {
                    // A rejected drop first tries to return the trigger to the lane; if the lane
                    // does not take it back, it goes to its drawer slot.
                    if (!timeline.lane.ResetTrigger(_draggable))
                        toolsDrawer.ResetTrigger(_draggable);
                    _draggable.OnDroppedOnToolbox();
                }
            }
        } else {
            // A drop outside every slot removes the trigger from the lane and returns it to the
            // drawer.
            timeline.lane.RemoveTrigger(_draggable);
            toolsDrawer.ResetTrigger(_draggable);
            _draggable.OnDroppedOnToolbox();
        }
        _draggable = null;
        planningLightPanel.Show(false, true);
    }
    #endregion
}
