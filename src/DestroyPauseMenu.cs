/*
 * Destroys the assigned pause menu object when the cloud move-out ends.
 */
using UnityEngine;

public class DestroyPauseMenu : MonoBehaviour {

	public GameObject m_pauseMenu;

	public void OnCloudMoveOutEnd() {
		Destroy(m_pauseMenu);
	}
	
}
