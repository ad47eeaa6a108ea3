using UnityEngine;

/// <summary>
/// Reparents itself under the object named "Main Camera" so it scrolls with the view; if no such
/// object exists it stays where it is.
/// </summary>
public class AttachToCamera : MonoBehaviour 
{
	//Private Variables
	GameObject m_mainCamera; 
	
	// Use this for initialization
	void Start () 
	{
		//attach to main-camera
		m_mainCamera = GameObject.Find ("Main Camera");
		if (m_mainCamera) {
			gameObject.transform.parent = m_mainCamera.transform;		
		}
	}
}
