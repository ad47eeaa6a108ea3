/*
 * Runs a dog that flies without gravity and kills the player on contact until its Dog_Explode clip
 * completes. After that it falls, and its first contact while falling plays Dog_Puff, freezes its
 * body and spawns one collectable; the end of Dog_Puff deactivates it. RestoreSnapshot rebuilds
 * the rigidbody settings for the saved state and removes the spawned collectable when the saved
 * dog was active.
 */
using UnityEngine;
using System;

public class Dog : MonoBehaviour {

    public GameObject sprite;
    public GameObject collectable;

	private struct Snapshot {
		public bool active;
		public Vector3 position;
        public State state;
        public Vector3 velocity;
	};
	private Snapshot snapshot;

    private enum State {
        FALL,
        FLY
    };
    private State m_state;
    /// <summary>
    /// Holds the spawned collectable; a non-null value also stops a second one from spawning.
    /// </summary>
    private UnityEngine.Object dogCollectable;

    // Use this for initialization
    void Start () {
       	m_state = State.FLY;
        sprite.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AnimationCompleted;
        dogCollectable = null;
    }

    public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
		snapshot.position = transform.position;
        snapshot.state = m_state;
        snapshot.velocity = GetComponent<Rigidbody>().velocity;
	}

	public void RestoreSnapshot()
    {
        // Only a rewind to an active dog destroys the collectable, so the dog can drop it again.
        if (snapshot.active && dogCollectable) {
            Destroy(dogCollectable);
            dogCollectable = null;
        }
        gameObject.SetActive(snapshot.active);
        // Children get the same active flag as the dog itself.
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetActive(snapshot.active);
        }
		transform.position = snapshot.position;
        m_state = snapshot.state;
        switch (m_state)
        {
            // Flying: no gravity, saved velocity, and deadly on contact.
            case State.FLY: 
                sprite.GetComponent<tk2dSpriteAnimator>().Play("Dog_Idle");
                Rigidbody velocityRigidBody = GetComponent<Rigidbody>();
                velocityRigidBody.useGravity = false;
                velocityRigidBody.isKinematic = false;
                velocityRigidBody.detectCollisions = true;
                velocityRigidBody.velocity = snapshot.velocity;
                GetComponent<DeathCollider>().SetIsDeadly(true);
                break;
            // Falling: gravity on, saved velocity, and harmless.
            case State.FALL:
                sprite.GetComponent<tk2dSpriteAnimator>().Play("Dog_Fall");
                Rigidbody rigidBody = GetComponent<Rigidbody>();
                rigidBody.useGravity = true;
                rigidBody.isKinematic = false;
                rigidBody.detectCollisions = true;
                rigidBody.velocity = snapshot.velocity;
                GetComponent<DeathCollider>().SetIsDeadly(false);
                break;
        }
    }
	
    void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "Dog_Explode")
        {
            sprite.GetComponent<tk2dSpriteAnimator>().Play("Dog_Fall");
            m_state = State.FALL;
        }
        else if (clip.name == "Dog_Puff")
        {
            gameObject.SetActive(false);
        }
    }

    void OnCollisionStay(Collision other)
    {
        // Runs on every step of contact; the null check limits it to one collectable.
        if (m_state == State.FALL && dogCollectable == null)
        {
            sprite.GetComponent<tk2dSpriteAnimator>().Play("Dog_Puff");
            Rigidbody rigidBody = GetComponent<Rigidbody>();
            // Kinematic with collisions off, so the dog stays put while the puff plays.
            rigidBody.isKinematic = true;
            rigidBody.detectCollisions = false;
            dogCollectable = Instantiate(collectable, transform.position, new Quaternion());
        }
    }
}
