/*
 * Grandma pickup: a player entering its trigger charges the player's battery and plays a collect
 * clip, which hides the object when it ends. Saving and restoring a snapshot of its active state
 * resets it, back on the idle clip.
 */
using UnityEngine;

public class Grandma : MonoBehaviour
{
	struct Snapshot
	{
		public bool active;
	}

	Snapshot snapshot;
	tk2dSpriteAnimator animator;
	// Start is called before the first frame update
	void Start()
	{
		animator = gameObject.GetComponentInChildren<tk2dSpriteAnimator>();
		// Assignment replaces any handler already set on this animator.
		animator.AnimationCompleted = AnimationFinished;
	}

	public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
	}

	public void RestoreSnapshot()
	{
		gameObject.SetActive(snapshot.active);
		if (animator)
		{
			animator.Play("Grandma_Idle");
		}
	}

	void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// Only the collect clip hides the object; idle completions are ignored.
		if (clip.name == "Grandma_Collect")
		{
			gameObject.SetActive(false);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		PlayerController p = other.gameObject.GetComponent<PlayerController>();
		if (p)
		{
			p.GetComponent<EnergyManager>().ChargeBattery();
			animator.Play("Grandma_Collect");
			AudioController.Play("CollectGranny");
		}
	}
}
