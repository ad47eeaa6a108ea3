/*
 * When a cloud move-out ends, disables the pause-menu buttons, hides this object and unpauses the
 * level, but only where a pause menu was found.
 */
using UnityEngine;

public class CloudEventHandler : MonoBehaviour {

	PauseMenu m_pauseMenu;
	LevelManagement m_levelManagement;

	void Start () {
		GameObject pauseMenuObject = GameObject.Find("PauseMenu");
		
		if(pauseMenuObject) {
			m_pauseMenu = pauseMenuObject.GetComponent<PauseMenu>();
			// Only looked up when a pause menu exists, so otherwise both references stay null and
			// OnMoveOutEnd only deactivates this object.
			m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
		}
	}

	public void OnMoveOutEnd() {
		if(m_pauseMenu)
			m_pauseMenu.DisablePauseMenuButtons();
		gameObject.SetActive(false);
		if(m_levelManagement)
			m_levelManagement.Pause(false);
	}
}
