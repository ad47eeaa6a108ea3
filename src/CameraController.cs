/*
 * Scrolls the camera right along x in a mode chosen by state. START_LEVEL moves at normal speed
 * until SetTarget switches to FOLLOW, which chases a point m_targetDistance ahead of the target.
 * END_LEVEL slows to a stop, REWIND closes on the target in either direction, and WAITING holds
 * still until SetTarget. Pause stops all movement.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public enum State
	{
		FOLLOW = 0,
		START_LEVEL,
		END_LEVEL,
		REWIND,
		
		WAITING,
	}
	
	//private variables
	private GameObject target;
	public State state;
	private float m_currentSpeed;
	private float m_maxSpeed;
	
	private float m_normalSpeed;
	private float m_hardcoreSpeed;
	private bool m_paused;
	
	private float m_targetDistance;
	
	private float m_acceleration = 1.5f;
	
	private LevelManagement m_levelManagement;
	
	void ReadSettings()
	{
		m_normalSpeed = Settings.GetCameraSpeed();
		m_hardcoreSpeed = Settings.GetCameraHardcoreSpeed();
		m_targetDistance = Settings.GetCameraTargetDistance();
	}
	
	void Start() 
	{
		m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
		
		// Settings must be read first, because StartLevel copies the normal or hardcore speed into
		// m_maxSpeed.
		ReadSettings();
		m_paused = false;
		StartLevel();
	}
	
	public void SetTarget(GameObject targetObject)
	{
		target = targetObject;
		state = State.FOLLOW;
	}
	
	public void SetStartPosition(Vector3 position)
	{
		transform.position = position;
	}
	
	public void StartLevel()
	{
		target = null;
		state = State.START_LEVEL;
		m_maxSpeed = m_normalSpeed;
		if (m_levelManagement.IsHardcoreLevel())
		{
			m_maxSpeed = m_hardcoreSpeed;
		}
		m_currentSpeed = m_maxSpeed;
	}
	
	public void EndLevel()
	{
		state = State.END_LEVEL;
	}
	
	public float GetCurrentSpeedInPercent()
	{
		// Gives a ratio where 1 means max speed; with max 4 and current 6 it returns 1.5.
		return m_currentSpeed/m_maxSpeed;
	}
	
	//API
	public void Pause(bool pause)
	{
		m_paused = pause;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if (!m_paused)
		{
			switch (state)
			{
				case State.START_LEVEL:
					transform.position +=  Vector3.right*Time.deltaTime*m_normalSpeed;
					m_currentSpeed = m_normalSpeed;
					break;
				
				case State.FOLLOW:
				{
					Vector3 cameraPosition = transform.position;
					if (target)
					{
						TransitionCloud transition = target.GetComponent<TransitionCloud>();
						
						Transform targetTransform = target.GetComponent<Transform>();
						Vector3 playerPosition = targetTransform.position;
						if (playerPosition.x+m_targetDistance > cameraPosition.x)
						{
							float dist = (playerPosition.x+m_targetDistance - cameraPosition.x);
							// Without a TransitionCloud the gap is raised to at least m_maxSpeed.
							// For example, target x 10, distance 3 and camera x 12 give a gap of
							// 1, which becomes 4 with a max of 4.
							if (!transition && dist < m_maxSpeed)
							{
								dist = m_maxSpeed;
							}
							
							m_currentSpeed = dist;
							transform.position +=  Vector3.right*Time.deltaTime*dist;

							// A TransitionCloud in AWARDING with a gap under 1 parks the camera in
							// WAITING.
							if ((transition) && (transition.GetState() == TransitionCloud.State.AWARDING) && dist < 1)
							{
								state = State.WAITING;
							}
						}
						else
						{
							if (m_currentSpeed > m_maxSpeed)
							{
								// Excess speed decays toward m_maxSpeed at five times the excess
								// per second, and the camera never stops here.
								m_currentSpeed -= (m_currentSpeed-m_maxSpeed)*Time.deltaTime*5;
							}
							transform.position +=  Vector3.right*Time.deltaTime*m_currentSpeed;
						}
					}
				}
				break;
			
				case State.REWIND:
					Vector3 cameraPosition2 = transform.position;
					Vector3 playerPosition2 = target.GetComponent<Transform>().position;
					// This is twice the signed gap, so the camera moves left when it is past the
					// goal; a gap of -10 gives -20.
					float dist2 = (playerPosition2.x+m_targetDistance - cameraPosition2.x)*2;
					m_currentSpeed = dist2;
					transform.position +=  Vector3.right*Time.deltaTime*dist2;
					
					if (Mathf.Abs(dist2) < 2)
					{
						state = State.FOLLOW;
					}
					
					// Within 5 units, an inactive player is beamed back in.
					if (Mathf.Abs(dist2) < 5)
					{
						PlayerController pc = target.GetComponent<PlayerController>(); 
						if ((pc) && (!pc.gameObject.activeSelf))
						{
							pc.BeamInAfterDeath();
						}
					}
					break;
				
				case State.END_LEVEL:
					m_currentSpeed -= m_acceleration*Time.deltaTime;
					if (m_currentSpeed < 0)
					{
						m_currentSpeed = 0;
					}
					transform.position +=  Vector3.right*Time.deltaTime*m_currentSpeed;
					break;
				
				case State.WAITING:
					//should wait for SetTarget()
					break;
			}
		}
	}
}
