// Stand-in for the audio add-on (AudioController, AudioObject, SingletonMonoBehaviour): nothing is
// heard; what plays is kept as AudioObjects under the controller until it is stopped. Music that
// is turned off is held, and resumes when music is turned on again.
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	static T s_instance;

	/// <summary>The first one that woke in the scene.</summary>
	public static T Instance { get { return s_instance; } }

	public static bool DoesInstanceExist() { return s_instance != null; }

	void Awake()
	{
		if (s_instance == null)
			s_instance = (T)this;
	}
}

public class AudioObject : MonoBehaviour
{
	public string audioID;
	internal bool m_stopped;

	public void Stop()
	{
		m_stopped = true;
		Destroy(gameObject);
	}
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
	bool m_soundMuted;
	AudioObject m_music;

	/// <summary>Turning music off holds the music; turning it on again resumes it.</summary>
	public bool musicEnabled = true;

	/// <summary>Muting stops the sounds that play.</summary>
	public bool soundMuted
	{
		get { return m_soundMuted; }
		set
		{
			m_soundMuted = value;
			if (value)
				foreach (AudioObject sound in GetComponentsInChildren<AudioObject>(true))
					if (sound != m_music)
						Stop(sound);
		}
	}

	/// <summary>The music that plays, or null.</summary>
	public string music { get { return musicEnabled && m_music && !m_music.m_stopped ? m_music.audioID : null; } }

	/// <summary>Whether a sound of that id plays.</summary>
	public bool IsPlaying(string audioID)
	{
		foreach (AudioObject sound in GetComponentsInChildren<AudioObject>(true))
			if (sound.audioID == audioID && !sound.m_stopped && sound != m_music)
				return true;
		return false;
	}

	AudioObject Create(string audioID)
	{
		GameObject go = new GameObject("AudioObject " + audioID);
		go.transform.parent = transform;
		AudioObject sound = go.AddComponent<AudioObject>();
		sound.audioID = audioID;
		return sound;
	}

	static void Stop(AudioObject sound)
	{
		if (sound && !sound.m_stopped)
			sound.Stop();
	}

	/// <summary>A sound, unless sound is muted.</summary>
	public static AudioObject Play(string audioID)
	{
		AudioController controller = Instance;
		return controller && !controller.m_soundMuted ? controller.Create(audioID) : null;
	}

	/// <summary>Replaces the music while music is enabled.</summary>
	public static AudioObject PlayMusic(string audioID)
	{
		AudioController controller = Instance;
		if (!controller || !controller.musicEnabled)
			return null;
		Stop(controller.m_music);
		controller.m_music = controller.Create(audioID);
		return controller.m_music;
	}

	public static void StopMusic(float fadeOut)
	{
		if (Instance)
			Stop(Instance.m_music);
	}

	public static bool IsMusicEnabled() { return Instance && Instance.musicEnabled; }
}
