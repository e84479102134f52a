/*
 * Holds the drawer's stock of triggers under one parent transform per direction and returns
 * triggers to their home parent. SetNumberOfTriggers instantiates the requested counts and appends
 * them to the list without clearing it, so a second call adds to the existing stock. SetActive
 * sets draggable on each trigger in that list, and the toolbox drag handlers check that flag
 * before a pick-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    public class ToolsDrawer : MonoBehaviour {
        [Header("Trigger prefabs")]
        public GameObject rightUp;
        public GameObject right;
        public GameObject rightDown;
        [Header("Trigger slots")]
        public Transform leftTriggerSlot;
        public Transform middleTriggerSlot;
        public Transform rightTriggerSlot;        
        List<Trigger> _triggers = new List<Trigger>();

        public void SetActive(bool active) {
		    foreach (Trigger trigger in _triggers) {
			    trigger.draggable = active;
		    }
	    }
        
        public void SetNumberOfTriggers(int numRightUp, int numRight, int numRightDown) {
            for (int i = 0; i < numRightUp; ++i) {
                Trigger trigger = Instantiate(rightUp).GetComponent<Trigger>();
                // Passing false keeps the prefab's local position and scale relative to the new
                // parent, rather than its world placement.
                trigger.transform.SetParent(leftTriggerSlot, false);
                _triggers.Add(trigger);
            }
            for (int i = 0; i < numRight; ++i) {
                Trigger trigger = Instantiate(right).GetComponent<Trigger>();
                trigger.transform.SetParent(middleTriggerSlot, false);
                _triggers.Add(trigger);
            }
            for (int i = 0; i < numRightDown; ++i) {
                Trigger trigger = Instantiate(rightDown).GetComponent<Trigger>();
                trigger.transform.SetParent(rightTriggerSlot, false);
                _triggers.Add(trigger);
            }   
        }

        public void ResetTrigger(Trigger trigger) {
            trigger.transform.SetParent(TriggerSlotForTrigger(trigger), false);
            // Zeroing the local position stacks returned triggers at the slot's centre.
            trigger.transform.localPosition = Vector3.zero;
        }

        Transform TriggerSlotForTrigger(Trigger trigger) {
            // Only the three drawer directions have a slot. None, FollowWind and Up return null,
            // and SetParent with null moves the trigger to the scene root.
            switch (trigger.direction) {
                case Trigger.Direction.RightUp: {
                    return leftTriggerSlot;
                }
                case Trigger.Direction.Right: {
                    return middleTriggerSlot;
                }
                case Trigger.Direction.RightDown: {
                    return rightTriggerSlot;
                }
                default: {
                    return null;
                }
            }
        }
    }
