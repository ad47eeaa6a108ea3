/*
 * Moves a level-transition cloud through a small state machine. A player entering it while WAITING
 * triggers EndLevel, which passes the collected items to LevelManagement, hides the player and
 * switches to AWARDING. In AWARDING, every frame stops all the PlaySoundOnStart sounds found at
 * Start. Other code chooses DELIVER or NEXT_LEVEL through SetState, which also clears any pause
 * set by Pause.
 */
using UnityEngine;

public class TransitionCloud : MonoBehaviour {

	private PlaySoundOnStart[] playOnStartToStop;

	public enum State
	{
		AWARDING,
		DELIVER,
		NEXT_LEVEL,
		WAITING
	}
	
	public GameObject player; 
	public Vector3 target; 

	private LevelManagement m_levelManagement;
	/// <summary>
	/// Starts as AWARDING, the enum's zero value, until SetState or EndLevel changes it.
	/// </summary>
	private State m_state; 
	private float m_maxSpeed = 10;
	private float m_acceleration = 5;
	private float m_currentSpeed = 0.0f; 
	private bool m_paused = false;
	public State state () {
		return m_state; 
	}
	
	public void SetState(State newState) {
		m_paused = false;
		m_state = newState; 
	}
	
	public State GetState() {
		return m_state;
	}

	void Start() {
		m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>(); 
		playOnStartToStop = FindObjectsOfType<PlaySoundOnStart>();
	}
	
	public void Pause(bool pause) {
		m_paused = pause; 
	}
	void Update () {
		if (m_paused)
			return;
			
		switch (m_state) {
			case State.AWARDING:
				StopPlayOnStart();
			break;	
			case State.WAITING:
				// waiting for level end trigger 
			break; 
			case State.DELIVER:
				Vector3 diff = target - transform.position; 
				// Each frame the cloud covers 2·deltaTime of the remaining gap, about 3.3% at 60
				// fps, so it slows as it nears the target. It stops once the distance is under
				// about 0.71, since that is where sqrMagnitude drops below 0.5.
				transform.position = transform.position + diff * Time.deltaTime *2.0f;
				if (diff.sqrMagnitude < 0.5f){
					m_levelManagement.ShowCloudExplosion(transform.position);
					GameObject deliveredPlayer = m_levelManagement.ShowPlayer(transform.position);
					GameObject.Find("Main Camera").GetComponent<CameraController>().SetTarget(deliveredPlayer);
					
					// Destroy takes effect at the end of the frame, so the StartPoint removal and
					// the world snapshot below still run.
					Destroy(this.gameObject);
					GameObject startpoint = GameObject.Find("StartPoint");
					Destroy(startpoint);
					Savepoint.CreateWorldSnapshot();
				} 
			break; 
			case State.NEXT_LEVEL:
				// Speed grows by 5 per second and caps at 10, which it reaches after 2 seconds.
				m_currentSpeed = m_currentSpeed + m_acceleration * Time.deltaTime; 
				if (m_currentSpeed > m_maxSpeed){
					m_currentSpeed = m_maxSpeed;
				} 
				transform.position = transform.position + Vector3.right * Time.deltaTime * m_currentSpeed;
			break; 
			default: 
			break;  
		}
	}
	
	public void EndLevel (GameObject player) {		
		m_levelManagement.currentlyUsedTransitionCloud = gameObject;
		m_levelManagement.SetCollectedForAwarding(player.GetComponent<PlayerController>().collected);
		m_levelManagement.ShowAwarding();
		if (player) {
			Vector3 position = player.GetComponent<Transform>().position;
			player.SetActive(false);
			m_levelManagement.ActivateBatteries(false);
			
			m_levelManagement.ShowCloudExplosion(position);
		}
		
		m_state = State.AWARDING;
		
		GameObject.Find("Main Camera").GetComponent<CameraController>().EndLevel();
	}
	
	void StopPlayOnStart () {
		for (int i = 0; i < playOnStartToStop.Length; i++) {
			playOnStartToStop[i].StopSound();
		}
	}
	
	void OnTriggerEnter (Collider other) {
		
		switch (m_state) {
			case State.WAITING:
				if (other.gameObject.GetComponent<PlayerController>()) {
					transform.GetChild(0).gameObject.GetComponent<Animation>().Play("CloudBounce");
					EndLevel(other.gameObject);
					AudioController.Play("ReachEndCloud");
				}
			break;
		}

	}
	
}
