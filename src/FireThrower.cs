/*
 * Runs an enemy that keeps playing its throw clip while idle and spawns a fireball on each event
 * frame. The fireball leaves the left or the right emitter depending on the sprite's flip, and a
 * sound plays if the enemy is near the camera. Like Canon, it falls when the ray finds no ground,
 * lands on ground below it, and removes most things it hits while falling. Its snapshots also keep
 * the animation frame, so a rewind resumes the throw cycle where it was.
 */
using UnityEngine;
using System;

public class FireThrower : MonoBehaviour {
    
    /// <summary>
    /// Units per second, applied as the fireball's Rigidbody velocity.
    /// </summary>
    public float fireBallSpeed = 20f;

    public GameObject fireBall;
    public GameObject m_emitterLeft;

    public GameObject m_emitterRight;

    public enum State {
        IDLE,
        FALL,
        LAND
    };

	private State state;
	
	/// <summary>
	/// Clip time passed to PlayFrom in Start, which shifts where the first throw loop begins.
	/// </summary>
	public float throwOffset;
	private Transform m_emitterTransform = null;

    private struct Snapshot {
		public State state;
		public bool active;
		public Vector3 position;
		public int frame;
	};
	private Snapshot snapshot;	
	
	tk2dSpriteAnimator m_animator = null;
    tk2dSprite m_sprite = null;
    LevelManagement m_levelManagement;
	
	void SetState(State newState) {
		state = newState;
		if( m_animator ) {
			switch(state) {
			case State.IDLE: 
				// Idle means throwing: the idle state plays the throw clip.
				m_animator.Play( "FireThrower_Throw" ); 
				break;
			case State.FALL: 
				m_animator.Play( "FireThrower_Fall" ); 
				break;
            case State.LAND:
                m_animator.Play("FireThrower_Land");
                break;
			}
		}
	}

    // Use this for initialization
    void Start() {
        m_sprite = gameObject.GetComponentInChildren<tk2dSprite>();
        m_animator = gameObject.GetComponentInChildren<tk2dSpriteAnimator>();
        
        m_animator.AnimationEventTriggered = ThrowFire;
        m_animator.AnimationCompleted = AnimationFinished;

        m_levelManagement = GameObject.Find ("LevelManagement").GetComponent<LevelManagement>();
		
		// The state is set directly rather than through SetState, whose Play would restart the
		// clip and drop the offset.
		m_animator.PlayFrom("FireThrower_Throw", throwOffset);
        state = State.IDLE;
    }

    // Update is called once per frame
    void Update() {
		switch (state)
		{
		case State.IDLE: 
			RaycastHit hit;
			bool didHit = Physics.Raycast(transform.position, Vector3.down, out hit, 2.5f);
            // Same fall test as Canon: no hit, or a hit on something that is neither ground nor
            // Propeller.
            if (!didHit || (didHit && !hit.collider.gameObject.GetComponent<IsGround> () && !hit.collider.gameObject.GetComponent<Propeller> ())) {
				SetState (State.FALL);
			}
			break;
		}
	}
	
	public void CreateSnapshot()
	{
		snapshot.state = state;
		snapshot.active = gameObject.activeSelf;
		snapshot.position = transform.position;
		if (m_animator)
		{
			// The frame is stored so RestoreSnapshot can put the clip back at the same point.
			snapshot.frame = m_animator.CurrentFrame;
		}
		else
		{
			snapshot.frame = 0;
		}
	}

	public void RestoreSnapshot()
	{
		// SetState restarts the clip and SetFrame then moves it to the saved frame; reversing the
		// order would lose the frame.
		SetState(snapshot.state);
		gameObject.SetActive (snapshot.active);
		transform.position = snapshot.position;
		if (m_animator)
		{
			m_animator.SetFrame(snapshot.frame);
		}
	}
	
	void ThrowFire(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) {
		// Every event frame throws; its eventInfo names the sound.
		string soundToPlay = clip.frames [frame].eventInfo;
        Transform outputTransform = m_emitterLeft.transform;
        // A flipped sprite throws from the right emitter.
        if(m_sprite.FlipX)
            outputTransform = m_emitterRight.transform;

        GameObject bullet = Instantiate(fireBall, outputTransform.position, transform.rotation) as GameObject;
        // Speed applies along the emitter's own right axis, so the emitter's rotation sets the
        // direction.
        bullet.GetComponent<Rigidbody>().velocity = outputTransform.right * fireBallSpeed;

        // Only horizontal distance counts, e.g. enemy x 120 and camera x 80 give 40, which is
        // under 50, so the sound plays.
        float distance = Mathf.Abs(transform.position.x - Camera.main.transform.position.x);
        float maxDistance = 50.0f;
        if (distance < maxDistance)
        {
            AudioController.Play(soundToPlay);
        }
	}

    void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "FireThrower_Land")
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
                // Lands only on ground whose pivot lies below its own.
                if (collision.gameObject.GetComponent<Transform>().position.y < this.transform.position.y)
                {
                    SetState(State.LAND);
                }
            }
        }
        else if (!collision.gameObject.GetComponent<PlayerController>() && state == State.FALL)
        {
            print("FAAAAALLLLL");
            collision.gameObject.SetActive(false);
            m_levelManagement.ShowCrushExplosion(collision.transform.position, Crushable.Type.PUFF);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // These trigger-only objects are removed only while falling.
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
