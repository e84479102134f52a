/*
 * Sets the lever's Animator On flag and shows or hides its child object named Icon.
 */
using UnityEngine;

public class Lever : MonoBehaviour {

	public void Toggle(bool on) {
		Animator animator = GetComponent<Animator>();
		animator.SetBool("On", on);
	}

	public void HideIcon(bool hide) {
		transform.FindChild("Icon").gameObject.SetActive(!hide);
	}
}
