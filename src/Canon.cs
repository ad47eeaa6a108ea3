/*
 * Runs a cannon that falls when nothing solid is under it, takes in a player who touches it, and
 * shoots that player out. A player collision calls AbsorbPlayer, which sets the player to CANON_IN
 * and m_hendrikInside to true. Update then switches a grounded IDLE cannon to SHOT. On the shot
 * clip's event frame, the player moves to the emitter and gets CRUSH, and when the clip completes
 * the cannon returns to IDLE. While falling, the cannon carries the absorbed player with it and
 * removes most things it hits, and the snapshot pair saves and rewinds its state, active flag and
 * position.
 */
using UnityEngine;
using System;

public class Canon : MonoBehaviour {

	/// <summary>
	/// Each value has its own clip, chosen in SetState.
	/// </summary>
	public enum State {
		IDLE,
		FALL,
		SHOT,
        LAND
	};

	private State state;

	private struct Snapshot {
		public State state;
		public bool active;
		public Vector3 position;
	};
	/// <summary>
	/// Holds one saved copy, written by CreateSnapshot and read by RestoreSnapshot.
	/// </summary>
	private Snapshot snapshot;	
	
	/// <summary>
	/// Its position is where the player is placed on the shot's launch frame.
	/// </summary>
	public GameObject emitter;

	tk2dSpriteAnimator m_animator = null;

	// private variables
	Transform m_playerTransform = null;
	PlayerController m_playerController = null;
    LevelManagement m_levelManagement;
    /// <summary>
    /// True from AbsorbPlayer until the launch event or a restore; Update and killHendrik act on
    /// the player only while it is set.
    /// </summary>
    bool m_hendrikInside = false;

    /// <summary>
    /// DeadlyBlock calls this just before deactivating the cannon, so a player inside explodes with
    /// it; an empty cannon does nothing.
    /// </summary>
    public void killHendrik()
    {
        if (m_hendrikInside)
        {
            m_playerController.SetState(PlayerController.State.EXPLODE);
        }
    }

    // Use this for initialization
    void Start () {
		m_animator = gameObject.GetComponentInChildren<tk2dSpriteAnimator>();
		
		// Plain assignment replaces any handler already set on the animator.
		m_animator.AnimationEventTriggered = HandleAnimationTrigger;
		m_animator.AnimationCompleted = AnimationFinished;

        // Needs a scene object named exactly "LevelManagement".
        m_levelManagement = GameObject.Find ("LevelManagement").GetComponent<LevelManagement>();
        m_hendrikInside = false;
		SetState (State.IDLE);
	}
	
	public void CreateSnapshot()
	{
		snapshot.state = state;
		// SHOT is saved as IDLE because RestoreSnapshot clears m_hendrikInside, so replaying the
		// shot would have no player to launch.
		if (state == State.SHOT)
			snapshot.state = State.IDLE;
		snapshot.active = gameObject.activeSelf;
		snapshot.position = transform.position;
	}

	public void RestoreSnapshot()
	{
        // Cleared before SetState so the rewound cannon starts empty and Update does not fire it.
        m_hendrikInside = false;
		SetState(snapshot.state);
		gameObject.SetActive (snapshot.active);
		transform.position = snapshot.position;
	}

	void SetState(State newState) {
		state = newState;
		// Before Start assigns m_animator, only the state is stored and no clip plays.
		if (m_animator)
		{
			switch (state)
			{
			case State.IDLE: 
				m_animator.Play("Canon_Idle");
				break;
			case State.FALL: 
				m_animator.Play("Canon_Fall");
				break;
            case State.LAND:
			    m_animator.Play("Canon_Land");
			    break;
			case State.SHOT: 
				m_animator.Play("Canon_Shot");
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch (state)
		{
		case State.IDLE: 
			RaycastHit hit;
			// Probes 2.5 units straight down from the cannon's pivot.
			bool didHit = Physics.Raycast(transform.position, Vector3.down, out hit, 2.5f);
            // Falls if the ray hits nothing, or hits an object with neither IsGround nor
            // Propeller, such as a loose crate.
            if (!didHit || (didHit && !hit.collider.gameObject.GetComponent<IsGround> () && !hit.collider.gameObject.GetComponent<Propeller> ())) {
				SetState (State.FALL);
			}
            else if (m_hendrikInside)
            {
                // Fires only when grounded; a cannon falling with a player keeps them until
                // landing returns it to IDLE.
                SetState(State.SHOT);
            }
			break;
		case State.FALL: 
			if (m_hendrikInside)
			{
				m_playerTransform.position = this.transform.position;
			}
			break;
		}
	}
	
	public void AbsorbPlayer(PlayerController playerController, Transform playerTransform) {
		m_playerController = playerController;
		m_playerTransform = playerTransform;

        if (m_playerController)
        {
            // Border is the cannon's x plus the player's crushing distance, e.g. x 10 and distance
            // 30 give 40.
            m_playerController.SetCrushingBorder(this.transform.position.x + m_playerController.CrushingDistance());
            m_playerController.SetState(PlayerController.State.CANON_IN);
            m_hendrikInside = true;
        }

	}
	
	void HandleAnimationTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) {
		// Event code 0 is the launch frame; code 1 plays the sound named in eventInfo.
		if (clip.frames [frame].eventInt == 0) {
			m_playerTransform.position = emitter.transform.position;
			m_playerController.SetState (PlayerController.State.CRUSH);
			m_hendrikInside = false;
		}
		else if (clip.frames [frame].eventInt == 1)
		{
			AudioController.Play(clip.frames [frame].eventInfo);
		}
	}

    void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        if (clip.name == "Canon_Land")
        {
            SetState(State.IDLE);
        }
        else if (clip.name == "Canon_Shot")
        {
            SetState(State.IDLE);
        }
    }

    void OnCollisionEnter(Collision collision)
	{
		PlayerController playerController = collision.gameObject.GetComponent<PlayerController>();
		if (playerController) {
			AbsorbPlayer(
				collision.gameObject.GetComponent<PlayerController> (),
				collision.gameObject.GetComponent<Transform> ()
			);
		} else if (collision.gameObject.GetComponent<IsGround> ()) {
			if (state == State.FALL) {
                // Lands only on ground whose pivot lies below the cannon's pivot.
                if (collision.gameObject.GetComponent<Transform>().position.y < this.transform.position.y)
                {
                    SetState(State.LAND);
                }
            }
		}
        else if (!collision.gameObject.GetComponent<PlayerController>() && state == State.FALL)
        {
            collision.gameObject.SetActive(false);
            m_levelManagement.ShowCrushExplosion(collision.transform.position, Crushable.Type.PUFF);
        }
	}

    void OnTriggerEnter(Collider collider)
    {
        // These trigger-only objects are removed only while the cannon is falling.
        if (state == State.FALL && (
                collider.gameObject.GetComponent<Grandma>() ||
                collider.gameObject.GetComponent<Savepoint>() || 
                collider.gameObject.GetComponent<PopBalloon>() ||
                collider.gameObject.GetComponent<Geenie>()
        ))
        {
            collider.gameObject.SetActive(false);
            m_levelManagement.ShowCrushExplosion(collider.transform.position, Crushable.Type.PUFF);
        }
    }
}
