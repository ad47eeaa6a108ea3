/*
 * Drives a cactus through IDLE, FALL and LAND, with each state playing its own animation. While
 * idle it checks every frame for support beneath it and falls if none is found. Landing on ground
 * below plays the land clip, and the end of that clip returns it to idle. While falling, it
 * deactivates objects it hits, other than ground and the player, and shows a puff at their
 * position. Snapshots save and restore its state, active flag and position.
 */
using UnityEngine;

public class Cactus : MonoBehaviour 
{
	public enum State
	{
		IDLE,
		FALL,
		LAND,
	}
	
	private struct Snapshot
	{
		public State     state;
		public bool      active;
		public Vector3   position;
	}
	
	//Private Variables
	private State            state;
	private Snapshot         snapshot;

	//References
	private tk2dSpriteAnimator  m_animator;
	
	private LevelManagement     m_levelManagement;

public void     CreateSnapshot()
	{
		snapshot.state = state;
		snapshot.active = gameObject.activeSelf;
		snapshot.position = transform.position;
	}
	
	public void     RestoreSnapshot()
	{
		SetState(snapshot.state);
		gameObject.SetActive(snapshot.active);
		transform.position = snapshot.position;
	}
	
	//API
	private void    SetState(State newState)
	{
		state = newState;
		if (m_animator)
		{
			switch (state)
			{
			case State.IDLE:
				m_animator.Play("CactusGuy_Idle");
				break;
			case State.FALL:
				m_animator.Play("CactusGuy_Fall");
				break;
			case State.LAND:
				m_animator.Play("CactusGuy_Land");
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start() 
	{ 
		m_animator = GetComponentInChildren<tk2dSpriteAnimator>();
		// Plain assignment replaces any handler already set on AnimationCompleted instead of
		// adding to it.
		m_animator.AnimationCompleted = AnimationFinished;
		
		m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
		SetState(State.IDLE);
	}
	
	// Update is called once per frame
	void Update() 
	{
		switch (state)
		{
			case State.IDLE:
			{
				RaycastHit hitInfo;
				// Only hits within 2.5 units below the pivot count. Ground or a Propeller there
				// keeps it idle, while anything else, or nothing, starts the fall.
				bool rayCastHit = Physics.Raycast(transform.position, Vector3.down, out hitInfo, 2.5f);
				if ((!rayCastHit)
				||   (rayCastHit && !hitInfo.collider.gameObject.GetComponent<IsGround>()
				                 && !hitInfo.collider.gameObject.GetComponent<Propeller>()))
				{
					SetState(State.FALL);
				}
			}
			 break;
		}
	}
	
	void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "CactusGuy_Land")
		{
			SetState(State.IDLE);
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.GetComponent<IsGround>())
		{
			if (state == State.FALL)
			{
				// It lands only when the ground's pivot is lower, e.g. ground at y 0 and cactus at
				// y 1.2. Touching ground whose pivot is higher leaves it falling.
				if (collision.gameObject.GetComponent<Transform>().position.y < transform.position.y)
				{
					SetState(State.LAND);
				}
			}
		}
		else if (!collision.gameObject.GetComponent<PlayerController>())
		{
			if (state == State.FALL)
			{
				collision.gameObject.SetActive(false);
				m_levelManagement.ShowCrushExplosion(collision.transform.position, Crushable.Type.PUFF);
			}
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (state == State.FALL)
		{
			if ( (collider.gameObject.GetComponent<Grandma>())
			  || (collider.gameObject.GetComponent<Savepoint>())
			  || (collider.gameObject.GetComponent<PopBalloon>())
			  || (collider.gameObject.GetComponent<Geenie>())
			  )
			{
				collider.gameObject.SetActive(false);
				m_levelManagement.ShowCrushExplosion(collider.transform.position, Crushable.Type.PUFF);
			}
		}
	}
}
