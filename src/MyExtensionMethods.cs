/*
 * Runs an action after a delay, using a coroutine on the given MonoBehaviour, so the delay follows
 * scaled game time.
 */
using UnityEngine;
using System.Collections;

public static class MyExtensionMethods {

	public delegate void Action();

	public static void ExecuteIn(this MonoBehaviour obj, float seconds, Action action) {
		// The coroutine belongs to obj, so the action does not run if obj is destroyed or disabled
		// first.
		obj.StartCoroutine(WaitAndExecute(seconds, action));
	}

	private static IEnumerator WaitAndExecute(float seconds, Action action) {
		yield return new WaitForSeconds(seconds);
		action();
	}

}
