// Stand-in for the sprite add-on (tk2dSprite, tk2dClippedSprite, tk2dSpriteAnimator,
// tk2dUISpriteAnimator, tk2dSpriteAnimationClip): sprites keep what the game sets; an animator moves
// one sprite frame each engine frame, calls the event handler on frames with an event and the
// completion handler at the end of a clip that plays once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public string spriteName = "";
	public Color color = Color.white;
	public bool FlipX;
	public int SortingOrder;

	public void SetSprite(string name) { spriteName = name; }
}

public class tk2dClippedSprite : tk2dSprite
{
	/// <summary>The shown part of the sprite, in 0..1 of its width and height.</summary>
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}

public class tk2dSpriteAnimationFrame
{
	public bool triggerEvent;
	public int eventInt;
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name;
	public tk2dSpriteAnimationFrame[] frames = { new tk2dSpriteAnimationFrame() };
	public WrapMode wrapMode = WrapMode.Once;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	/// <summary>Host: the clips this animator knows.</summary>
	public List<tk2dSpriteAnimationClip> Library = new List<tk2dSpriteAnimationClip>();

	int m_frame;
	bool m_entered;
	bool m_paused;

	public tk2dSpriteAnimationClip CurrentClip;
	public bool Playing;

	public int CurrentFrame { get { return m_frame; } }

	tk2dSpriteAnimationClip Clip(string name)
	{
		foreach (tk2dSpriteAnimationClip clip in Library)
			if (clip.name == name)
				return clip;
		return new tk2dSpriteAnimationClip { name = name };
	}

	/// <summary>Starts the clip from its first frame; the clip that plays already plays on.</summary>
	public void Play(string name)
	{
		if (!Playing || CurrentClip.name != name)
			PlayFrom(name, 0f);
	}

	/// <summary>Starts the clip at the frame reached after that many seconds.</summary>
	public void PlayFrom(string name, float clipStartTime)
	{
		CurrentClip = Clip(name);
		m_frame = (int)(clipStartTime / Engine.FrameTime) % CurrentClip.frames.Length;
		m_entered = false;
		m_paused = false;
		Playing = true;
	}

	public void Stop() { Playing = false; }
	public void Pause() { m_paused = true; }
	public void Resume() { m_paused = false; }

	public void SetFrame(int currFrame)
	{
		if (CurrentClip != null)
			m_frame = Math.Max(0, Math.Min(currFrame, CurrentClip.frames.Length - 1));
		m_entered = true;
	}

	void Update()
	{
		if (!Playing || m_paused)
			return;
		if (m_entered)
			m_frame++;
		m_entered = true;
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (m_frame >= clip.frames.Length)
		{
			if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
				m_frame = 0;
			else
			{
				m_frame = clip.frames.Length - 1;
				Playing = false;
				if (AnimationCompleted != null)
					AnimationCompleted(this, clip);
				return;
			}
		}
		if (clip.frames[m_frame].triggerEvent && AnimationEventTriggered != null)
			AnimationEventTriggered(this, clip, m_frame);
	}
}

/// <summary>An animator on a UI sprite, playing its first clip (or a one-frame one).</summary>
public class tk2dUISpriteAnimator : tk2dSpriteAnimator
{
	public void Play() { Play(Library.Count > 0 ? Library[0].name : "Default"); }
}
