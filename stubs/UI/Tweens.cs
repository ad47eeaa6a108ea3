// Stand-in for the UI add-on's tweens (TweenAlpha, TweenScale): each runs its factor from 0 to 1
// over its duration once played forward, then turns itself off.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float tweenFactor;

	public void ResetToBeginning() { tweenFactor = 0f; }

	public void PlayForward() { enabled = true; }

	void Update()
	{
		tweenFactor = Mathf.Clamp(tweenFactor + Time.deltaTime / duration, 0f, 1f);
		if (tweenFactor >= 1f)
			enabled = false;
	}
}

public class TweenAlpha : UITweener { }

public class TweenScale : UITweener { }
