/*
 * Plays the sound named by audioID when the behaviour starts, and keeps it so StopSound can end it
 * later.
 */
using UnityEngine;

public class PlaySoundOnStart : MonoBehaviour
{
    public string audioID;

    private AudioObject m_sound;

    public void Start()
    {
        // An empty or unset audioID plays nothing.
        if (!string.IsNullOrEmpty(audioID))
        {
            m_sound = AudioController.Play(audioID);
        }
    }

    public void StopSound()
    {
        // Play returns null while sound is muted or no controller exists, so there may be nothing
        // to stop.
        if (m_sound)
        {
            m_sound.Stop();
        }
    }
}
