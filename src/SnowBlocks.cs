/*
 * Releases a group of child snow blocks when a start trigger fires. It varies each block's mass
 * and drag, turns off kinematic so physics moves the blocks, plays a sound and fades the glow out.
 * Configure resets the trigger, glow and blocks, and needs Start to have collected the blocks
 * first.
 */
using UnityEngine;
using System.Collections;

public class SnowBlocks : MonoBehaviour
{
	public GameObject sfxPrefab;
	public StartTrigger startTrigger;
	public SpriteRenderer glow;

	private SnowBlock[] _snowBlocks;

	private void Start()
	{
		_snowBlocks = this.GetComponentsInChildren<SnowBlock>();
		startTrigger.didTrigger = HandleStartTriggerDidTrigger;
	}

	private void HandleStartTriggerDidTrigger()
	{
		foreach (SnowBlock snowBlock in _snowBlocks)
		{
			// Each trigger scales from the current values: mass to 20–180 %, so 1 becomes 0.2–1.8,
			// and drag to 80–120 %.
			snowBlock.body.mass = Random.Range(snowBlock.body.mass * 0.2f, snowBlock.body.mass * 1.8f);
			snowBlock.body.drag = Random.Range(snowBlock.body.drag * 0.8f, snowBlock.body.drag * 1.2f);
		}
		Break();
		StartCoroutine(FadeOutGlow());
	}

	public void Configure()
	{
		startTrigger.Configure();
		Color glowColor = glow.color;
		glowColor.a = 1;
		glow.color = glowColor;
		foreach (SnowBlock snowBlock in _snowBlocks)
		{
			snowBlock.Configure();
		}
	}

	public void Break()
	{
		Instantiate(sfxPrefab, transform);
		foreach (SnowBlock snowBlock in _snowBlocks)
		{
			snowBlock.body.isKinematic = false;	
		}
	}

	private IEnumerator FadeOutGlow(){
		var t = 0f;
		while (t < 1) {
			var alpha = Mathf.Lerp (1, 0, t);
			var color = glow.color;
			color.a = alpha;
			glow.color = color;
			t += Time.deltaTime / 0.5f;
			yield return null;
		}
	}
}
