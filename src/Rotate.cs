/*
Used to rotate the wind mill (not dynamic, hard-set in world)
 */ 

using UnityEngine;
 
public class Rotate : MonoBehaviour
{
	public 	float speed = 20;
	
	private bool 	m_paused;

	private void Start()
	{
		m_paused = false;
	}

	// When this object gets paused to setting to true so it stops acting
	public void Pause(bool pause)
	{
		// While paused, Update skips rotation entirely.
		m_paused = pause;
	}
	
	private void Update()
	{
		if(!m_paused)
		{
			// Negative z turns clockwise at speed degrees per second, frame-rate independent.
			transform.Rotate(new Vector3(0,0,-speed * Time.deltaTime));
		}
	}
}
