/*
 * Crumbles a stone once the player touches it: the fall clip's event frame turns off its collider
 * and starts particles, and the clip's end deactivates the stone.
 */
using UnityEngine;

public class CrumbleStone : MonoBehaviour {

    public ParticleSystem crumpleParticles;
	
	// Use this for initialization
	void Start () {
		// Any event frame in any clip on this animator runs DeactivateCollider.
		GetComponent<tk2dSpriteAnimator> ().AnimationEventTriggered = DeactivateCollider;
		GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = DestroyObject;
	}

    void DeactivateCollider(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
    {
		GetComponent<Collider> ().enabled = false;
        crumpleParticles.Play(true);
    }

	void DestroyObject(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
		gameObject.SetActive (false);
    }
	
	void OnCollisionEnter(Collision other) {
		PlayerController playerController = other.gameObject.GetComponent<PlayerController>();
		if (playerController) {
			GetComponent<tk2dSpriteAnimator>().Play("CrumbleStone_Fall");
		}
	}
}
