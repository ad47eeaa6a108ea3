/*
 * When the player enters this trigger, it plays the Dog_Explode animation, turns on gravity for
 * the parent rigidbody, stops the player's velocity and makes the parent DeathCollider harmless.
 * Both parent components are looked up once in Start.
 */
using UnityEngine;
 
public class PopBalloon : MonoBehaviour
{
	public  GameObject sprite;

	private Rigidbody m_parentRigidbody;
	private DeathCollider dogDeath;

	private void Start()
	{
		m_parentRigidbody 	= GetComponentInParent<Rigidbody>();
		dogDeath			= GetComponentInParent<DeathCollider>();
	}
	
	private void OnTriggerEnter(Collider other) 
	{
		PlayerController controller 	= other.gameObject.GetComponent<PlayerController>();
		Rigidbody playerRigidbody 	= other.gameObject.GetComponent<Rigidbody>();
		
		if(controller)
		{
			//Explode Balloon
			sprite.GetComponent<tk2dSpriteAnimator>().Play("Dog_Explode");
			m_parentRigidbody.useGravity = true;
			playerRigidbody.velocity = Vector3.zero;
			dogDeath.SetIsDeadly(false);
		}			
	}
}
