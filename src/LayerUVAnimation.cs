using UnityEngine;

public class LayerUVAnimation : MonoBehaviour 
{
	GameObject				m_camera;
	CameraController		m_cameraController;
	private 	bool 			m_paused;
	
	Vector2 uvOffset = Vector2.zero;
	float uvAnimationRate = 0.3f;

	private void Start()
	{
		m_paused	= false;
		m_camera 	= GameObject.Find("Main Camera");
		m_cameraController = m_camera.GetComponent<CameraController>();
	}
	
	// When this object gets paused then setting to true so it stops acting
	public void Pause(bool pause)
	{
		m_paused = pause;
	}
	
	private void Update() 
	{
		// The layer scrolls only while the camera moves, at a rate matched to its current speed.
		if(!m_paused && m_cameraController.state != CameraController.State.WAITING)
		{
			// The current camera speed in percent
			var	value = m_cameraController.GetCurrentSpeedInPercent();
			
			// Scale based upon distance	
			uvOffset.x = Mathf.Repeat(uvOffset.x +  (value * Time.deltaTime * (1 / transform.position.z)) * uvAnimationRate, 1);
			// Accessing renderer.material gives this object its own material instance, so other
			// layers keep their offsets.
			renderer.material.SetTextureOffset("_MainTex", uvOffset);
		}
	}
}
