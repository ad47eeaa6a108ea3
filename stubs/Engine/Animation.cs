// Stand-in for the game engine's animation and particles (UnityEngine: legacy Animation,
// AnimationState, AnimationClip, Animator, ParticleSystem, ParticleEmitter). Clips and effects run on
// frame time for the length the host gave them (one frame when it gave none).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name;
		public float length;
		public float time;
		public float speed = 1f;
		internal bool m_playing;
		internal string m_endMessage;
	}

	public class Animation : Behaviour, IEnumerable, IFrameTicker
	{
		List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;

		/// <summary>Host: gives the object a clip of this length; endMessage, if any, is sent to the
		/// object when the clip ends, as a clip event would. The first clip given is the default.</summary>
		public void AddClip(string name, float length, string endMessage = null)
		{
			AnimationState state = State(name);
			state.length = length;
			state.m_endMessage = endMessage;
			if (clip == null)
				clip = new AnimationClip { name = name };
		}

		AnimationState State(string name)
		{
			foreach (AnimationState s in m_states)
				if (s.name == name)
					return s;
			AnimationState state = new AnimationState { name = name, length = Engine.FrameTime };
			m_states.Add(state);
			return state;
		}

		public AnimationState this[string name] { get { return State(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states)
					if (s.m_playing)
						return true;
				return false;
			}
		}

		/// <summary>Whether the named clip is playing.</summary>
		public bool IsPlaying(string name) { return State(name).m_playing; }

		public bool Play() { return clip != null && Play(clip.name); }

		/// <summary>Stops the other clips; the named one plays on from its time.</summary>
		public bool Play(string name)
		{
			AnimationState state = State(name);
			foreach (AnimationState s in m_states)
				if (s != state && s.m_playing)
					Rewind(s);
			state.m_playing = true;
			return true;
		}

		public void CrossFade(string name) { Play(name); }

		public void Stop()
		{
			foreach (AnimationState s in m_states)
				Rewind(s);
		}

		static void Rewind(AnimationState s)
		{
			s.m_playing = false;
			s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }

		void IFrameTicker.Tick(float deltaTime)
		{
			if (!enabled)
				return;
			foreach (AnimationState s in m_states.ToArray())
			{
				if (!s.m_playing)
					continue;
				s.time += deltaTime * s.speed;
				if (s.time >= s.length - 1e-5f)
				{
					Rewind(s);
					if (s.m_endMessage != null)
						gameObject.SendMessage(s.m_endMessage);
				}
			}
		}

		internal override void OnCopied()
		{
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState s in m_states)
				states.Add(new AnimationState { name = s.name, length = s.length, time = s.time, speed = s.speed, m_playing = s.m_playing, m_endMessage = s.m_endMessage });
			m_states = states;
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
	}

	public class ParticleSystem : Component, IFrameTicker
	{
		bool m_playing;
		bool m_paused;
		float m_time;

		/// <summary>Host: how long one play lasts.</summary>
		public float duration = Engine.FrameTime;
		/// <summary>Plays whenever its object becomes active.</summary>
		public bool playOnAwake = true;

		public bool isPlaying { get { return m_playing && !m_paused; } }
		public bool IsAlive() { return m_playing; }

		public void Play() { Play(true); }

		/// <summary>Resumes a paused play, or starts a new one.</summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (!system.m_playing)
					system.m_time = 0f;
				system.m_playing = true;
				system.m_paused = false;
			}
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.m_paused = system.m_playing;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? (IEnumerable<ParticleSystem>)GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		internal override void OnActivated()
		{
			if (playOnAwake)
			{
				m_playing = true;
				m_paused = false;
				m_time = 0f;
			}
		}

		void IFrameTicker.Tick(float deltaTime)
		{
			if (!m_playing || m_paused)
				return;
			m_time += deltaTime;
			if (m_time >= duration - 1e-5f)
				Stop();
		}
	}

	public class ParticleEmitter : Behaviour
	{
		/// <summary>How many bursts were emitted.</summary>
		public int emitted;

		public void Emit() { emitted++; }
	}
}
