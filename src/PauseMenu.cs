using UnityEngine;

// This scrip will be used to call animations which show and hide the pause menu (continue, restart, level select)
// and the behaviour when the user presses one of those buttons
public class PauseMenu : MonoBehaviour 
{
	#region state
	/// <summary>
	/// SHOW waits for the move-in to end before Escape is honoured. The three load states wait for
	/// the move-out to end, then change scene.
	/// </summary>
	private enum State
	{
		SHOW,
		DISABLED,
		ENABLED,
		LOAD_LEVELSELECT,
		LOAD_HELPMENU,
		RESTART
	};
	private State state;
	#endregion
	
	// Reference to LevelManagement.cs. It is needed to restart sounds after turening sound back on.
	private LevelManagement m_levelManagement;
	
	#region Button GameObjects
	public GameObject m_continueButton;
	public GameObject m_restartButton;
	public GameObject m_levelSelectButton;
	public GameObject m_soundButton;
	public GameObject m_helpButton;
	public GameObject m_clouds;
	#endregion
	
	// Use this for initialization
	void Start () 
	{
		// Requires an object named LevelManagement in the scene; Find returns null otherwise and
		// GetComponent throws.
		m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
		DisablePauseMenuButtons();
		state = State.DISABLED;
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch(state)
		{
		case State.SHOW:
		{
			// The continue button's clip stands in for all buttons, since every button starts its
			// clip at the same time.
			if(!m_continueButton.GetComponent<Animation>().isPlaying)
			{
				state = State.ENABLED;
			}
			
			break;
		}
		case State.ENABLED:
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				OnContinue();
			}
			
			break;
		}
		case State.LOAD_LEVELSELECT:
		{
			if(!m_continueButton.GetComponent<Animation>().isPlaying)
			{
				Application.LoadLevel("WorldSelectMenu");
			}
			break;
		}
		case State.LOAD_HELPMENU:
		{
			if(!m_continueButton.GetComponent<Animation>().isPlaying)
			{
				// levelToLoad is static, so the value is still set when the next scene starts.
				LevelManagement.levelToLoad = LevelManagement.m_currentLevel + 1;
				Application.LoadLevel("HelpMenu");
			}
			break;
		}
		case State.RESTART:
		{
			if(!m_continueButton.GetComponent<Animation>().isPlaying)
			{
				// Reloads the LevelManagement scene with levelToLoad set the same way as for the
				// help menu.
				LevelManagement.levelToLoad = LevelManagement.m_currentLevel + 1;
				Application.LoadLevel("LevelManagement");
			}
			break;
		}
		default:
		{
			break;
		}
		}
	}
	
	public void HidePauseMenu()
	{
		m_continueButton.GetComponent<Animation>().Play("MoveOut");
		m_restartButton.GetComponent<Animation>().Play("MoveOut");
		m_levelSelectButton.GetComponent<Animation>().Play("MoveOut");
		m_soundButton.GetComponent<Animation>().Play("MoveOut");
		m_helpButton.GetComponent<Animation>().Play("MoveOut");
		m_clouds.GetComponent<Animation>().Play("MoveOutWithEvent");
	}
	
	// Make all pause menu buttons invisible. This is necessary since they may will eventually still be visible
	// from the last move.
	public void DisablePauseMenuButtons()
	{
		m_continueButton.SetActive(false);
		m_restartButton.SetActive(false);
		m_levelSelectButton.SetActive(false);
		m_soundButton.SetActive(false);
		m_helpButton.SetActive(false);
	}
	
	public void ShowPauseMenu()
	{
		// Escape is ignored until the move-in clips finish and Update switches to ENABLED.
		state = State.SHOW;
		
		ShowButton(m_continueButton);
		ShowButton(m_restartButton);
		ShowButton(m_levelSelectButton);
		ShowButton(m_soundButton);
		ShowButton(m_helpButton);
		ShowButton(m_clouds);
	}
	
	// Toggle a button visible and play an animation smvoment
	private void ShowButton(GameObject _buttonToShow)
	{
		_buttonToShow.SetActive(true);
		// Stop first so a MoveOut still running from the last hide does not keep playing over
		// MoveIn.
		_buttonToShow.GetComponent<Animation>().Stop();
		_buttonToShow.GetComponent<Animation>().Play("MoveIn");
	}
	
	private void MoveOutElements()
	{
		// play fade out sound
		AudioController.StopMusic(2.0f);
		
		// There is no sound for the labels, so only buttons are moved out
		m_continueButton.GetComponent<Animation>().Play("MoveOut");
		m_levelSelectButton.GetComponent<Animation>().Play("MoveOut");
		m_restartButton.GetComponent<Animation>().Play("MoveOut");
		m_soundButton.GetComponent<Animation>().Play("MoveOut");
		m_helpButton.GetComponent<Animation>().Play("MoveOut");
	}
	
	public void OnContinue()
	{
		// Leaving ENABLED first stops Escape from calling this again while the menu slides out.
		state = State.DISABLED;
		HidePauseMenu();
	}
	
	public void OnRestart()
	{
		MoveOutElements();
		// The scene changes only once the continue button's MoveOut clip has ended.
		state = State.RESTART;
	}
	
	public void OnSelectLevel()
	{
		MoveOutElements();
		state = State.LOAD_LEVELSELECT;
	}
	
	public void OnHelp()
	{
		MoveOutElements();
		state = State.LOAD_HELPMENU;
	}
	
	public void OnSoundOnOff()
	{
		// Read before ToggleSound: a stored 0 means sound is off now and the toggle turns it on,
		// so the music restarts.
		bool turnOnSound = false;
		if(PlayerPrefs.GetInt("SoundOnOff") == 0)
			turnOnSound = true;
		
		GetComponent<AudioPrefs>().ToggleSound();
		
		if(turnOnSound)
		{
			m_levelManagement.PlayLevelMusic();
		}

	}
}
