using UnityEngine;

public class CloudEventHandler : MonoBehaviour {

	PauseMenu m_pauseMenu;
	LevelManagement m_levelManagement;

	void Start () {
		GameObject temp = GameObject.Find("PauseMenu");
		
		if(temp) {
			m_pauseMenu = temp.GetComponent<PauseMenu>();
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
