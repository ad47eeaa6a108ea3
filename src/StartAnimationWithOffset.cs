/*
 * Sets the default clip's speed and start time, fixed or random, then plays it if
 * playAutomatically is set.
 */
using UnityEngine;

public class StartAnimationWithOffset : MonoBehaviour {

	public float offsetTime;
	public bool randomOffset;
	public float speed = 1f;

	void Start () {
		if (GetComponent<Animation>()) {
			animation[animation.clip.name].speed = speed;
			if (randomOffset) {
				int offsetPercent = Random.Range(0, 200);
				// The offset is 0–199 percent of the length; for example, 150 gives 1.5 clip
				// lengths.
				animation[animation.clip.name].time = offsetPercent / 100f * animation[animation.clip.name].length;
			} else {
				animation[animation.clip.name].time = offsetTime;
			}
			if (animation.playAutomatically) {
				animation.Play();
			}
		}
	}
	
}
