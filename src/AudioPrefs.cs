/*
 * Restores the saved sound on/off choice into the toggle and AudioController at startup;
 * ToggleSound saves the toggle's value and applies it, one flag driving both music and mute.
 */
using UnityEngine;

public class AudioPrefs : MonoBehaviour 
{
	//Audios
	public AudioController           audioController;
	
	//Buttons
	public UIToggle                  soundButton;
	
	// Use this for initialization
	void Start () 
	{
		audioController = FindObjectOfType<AudioController>();
		
		// Sound defaults to on when nothing is stored yet.
		bool sound = true;
		if (PlayerPrefs.HasKey("SoundOnOff")) {
			sound = PlayerPrefs.GetInt("SoundOnOff") == 1;
		}
		if (soundButton) {
			soundButton.value = sound;
		}
		audioController.musicEnabled = sound;
		audioController.soundMuted = !sound;
	}
	
	public void ToggleSound()
	{
		PlayerPrefs.SetInt("SoundOnOff", soundButton.value ? 1 : 0);
		audioController.musicEnabled = soundButton.value;
		audioController.soundMuted = !soundButton.value;
	}
}
