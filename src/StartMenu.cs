using UnityEngine;
using System;

public class StartMenu : MonoBehaviour 
{
	#region static
	/// <summary>
	/// Static so the single instance outlives scene changes; Start creates it only while this is
	/// null.
	/// </summary>
	public static AudioController audioControllerObject = null;
	#endregion
	
	#region state
	private enum State
	{
		START,
		LOAD_SCENE
	};
	private State state;
	
	// This is set when the start, continue or about button is pressed.
	// After the fade out animation has been played the player will be transitioned to the appropriate scene.
	private string menuToLoad;
	#endregion
	
	public GameObject logoEpisode1;
	public GameObject logoDemo;
	public GameObject buyButton;

	public GameObject playServicesButton;
	public UISprite playServicesButtonSprite;
	
	// Cloud animation for fade out effect
	public Animation cloudBlende;
	
	public AudioController audioController;

	// Use this for initialization
	void Start () 
	{
		// unload unused assets from levels and loading screen
		Resources.UnloadUnusedAssets();
		
		// collect garbage
		GC.Collect();
		
		// Either purchase removes the buy button; WorldSelect checks the same pair.
		if(BillingManager.IsPurchased("iap_complete_secret_of_the_wind") || BillingManager.IsPurchased("iap_world_4"))
			buyButton.SetActive(false);
		
		if(BillingManager.IsPurchased("iap_complete_secret_of_the_wind") || BillingManager.IsPurchased("iap_world_2"))
		{
			logoDemo.SetActive(false);
			logoEpisode1.SetActive(true);
		}
		else
		{
			logoDemo.SetActive(true);
			logoEpisode1.SetActive(false);
		}
				
		// Create audio controller after start in order to not accidentally start a new musc from ScoreMenuMapselect
		// aftet this menu.
		if(audioControllerObject == null)
		{
			audioControllerObject = Instantiate(this.audioController) as AudioController;
			// Kept across scene loads, so returning to this menu reuses it instead of creating
			// another.
			DontDestroyOnLoad(audioControllerObject.gameObject);
		}
		
		GoogleCloud.ConnectDirectly();
		
		state = State.START;
		
		// play fade in
		cloudBlende.Play("MoveOut");
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(state == State.LOAD_SCENE)
		{
			// The scene loads only after the cloud MoveIn has covered the screen.
			if(!cloudBlende.isPlaying)
			{
				Application.LoadLevel (menuToLoad);
			}
		}
		
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			// Refreshed every frame, so the sprite follows connection changes made elsewhere.
			playServicesButtonSprite.spriteName = "Button_Google_On";
		}
		else
		{
			playServicesButtonSprite.spriteName = "Button_Google_Off";
		}
		
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	private void FadeOut()
	{
		AudioController.StopMusic(2.0f);
		state = State.LOAD_SCENE;
		
		cloudBlende.Play("MoveIn");
	}
	
	public void OnStart()
	{
		menuToLoad = "WorldSelectMenu";
		FadeOut();
	}
	
	public void OnContinue()
	{
		
	}
	
	public void OnAbout()
	{
		menuToLoad = "AboutMenu";
		FadeOut();
	}
	
	public void OnHelp()
	{
		menuToLoad = "HelpMenu";
		FadeOut();
	}
	
	public void OnBuy()
	{
		// Set before the fade, so BuyLevelPack holds "StartMenu" when LevelPack loads.
		BuyLevelPack.menuToLoad = "StartMenu";
		menuToLoad = "LevelPack";
		FadeOut();
	}
	
	public void OnPlayServices()
	{
		GoogleCloud.Connect();
	}
	
	public void OnSoundOnOff()
	{
		// With no stored value nothing toggles, and the music stays as it is.
		if(!PlayerPrefs.HasKey("SoundOnOff"))
			return;		// no settings file found
		
		bool turnOnSound = false;
		// Read before ToggleSound: 0 means sound is off now and is about to be turned on.
		if(PlayerPrefs.GetInt("SoundOnOff") == 0)
			turnOnSound = true;
		
		GetComponent<AudioPrefs>().ToggleSound();
		
		if(turnOnSound)
		{
			AudioController.PlayMusic("World01_Track_01");
		}

	}
}
