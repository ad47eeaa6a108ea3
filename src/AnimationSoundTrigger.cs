/*
 * Plays the sound named by a sprite animation frame event.
 */
using UnityEngine;

public class AnimationSoundTrigger : MonoBehaviour 
{
	void Start () 
	{
		var animator = GetComponentInChildren<tk2dSpriteAnimator>();
		animator.AnimationEventTriggered = HandleAnimationTrigger;
	}
	
	private void HandleAnimationTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		// Frames with event integer 1 play the sound their event string names, but only within 50
		// units of the camera along x.
		if(clip.frames[frame].eventInt == 1)
		{

			float distance = Mathf.Abs(transform.position.x - Camera.main.transform.position.x);
			float maxDist = 50.0f;

			if(distance < maxDist)
			{
				AudioController.Play(clip.frames[frame].eventInfo);
			}
		}
	}
}
