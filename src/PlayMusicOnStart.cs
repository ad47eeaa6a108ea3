/*
 * Starts the music named by audioID on start, unless audioID is empty.
 */
using UnityEngine;

public class PlayMusicOnStart : MonoBehaviour
{
    public string audioID;

    public void Start()
    {
        if (!string.IsNullOrEmpty(audioID))
        {
            AudioController.PlayMusic(audioID);
        }
    }
}
