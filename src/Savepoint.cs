/*
 * Saves and restores world state at checkpoints. When an object with a PlayerController enters a
 * savepoint's trigger, the savepoint stores its own position in a static field shared by all
 * savepoints, plays the save effects, and calls CreateWorldSnapshot. That method walks every
 * loaded GameObject, including inactive ones, and has each recognised component record its own
 * state. RestoreWorldSnapshot repeats the walk to put that state back. Each Savepoint is itself
 * one of those components and saves its active flag and position. Start must run before any
 * trigger, because it caches the particle system and sprite animator that the effects use.
 */
using UnityEngine;

public class Savepoint : MonoBehaviour {

	/// <summary>
	/// Holds the state saved for each instance. Storing activeSelf lets a restore re-enable a
	/// savepoint that was deactivated after the save.
	/// </summary>
	private struct Snapshot {
		public bool active;
		public Vector3 position;
	}
	
	private Snapshot snapshot;
	
	public void CreateSnapshot () {
		snapshot.active = this.gameObject.activeSelf;
		snapshot.position = this.transform.position;
	}
	
	public void RestoreSnapshot () {
		this.gameObject.SetActive(snapshot.active);
		this.transform.position = snapshot.position;
	}
	
	/// <summary>
	/// Shared by all savepoints: it holds the position of the last savepoint touched and is handed
	/// to the player snapshot. It stays Vector3.zero until a savepoint is touched.
	/// </summary>
	private static Vector3 savepointPosition;
	
	private ParticleSystem particleEffect;
	private tk2dSpriteAnimator animatedSprite;
	
	void Start () {
		particleEffect = GetComponentInChildren<ParticleSystem>();
		animatedSprite = GetComponentInChildren<tk2dSpriteAnimator>();
		// Registers the completion callback, so AnimationFinished runs whenever any clip on this
		// animator ends.
		animatedSprite.AnimationCompleted = AnimationFinished;
	}

	public static void CreateWorldSnapshot (bool setPlayerPosition = false) {

			// FindObjectsOfTypeAll also returns inactive objects, so disabled objects are included
			// in the snapshot.
			GameObject[] allObjects = Resources.FindObjectsOfTypeAll (typeof(GameObject)) as GameObject[];
			foreach (GameObject g in allObjects) {

				// Top-level objects, and everything under a root tagged PauseMenu, are skipped, so
				// a component is saved only when it sits below some parent.
				if (g.transform.root == g.transform || (g.transform.root.tag == "PauseMenu"))
				{
					continue;
					
				}

				AggressiveLooter aggressiveLooter = g.GetComponent <AggressiveLooter>();
				if (aggressiveLooter)
					aggressiveLooter.CreateSnapshot();

				BuildMark buildMark = g.GetComponent <BuildMark>();
				if (buildMark)
					buildMark.CreateSnapshot();
				
				Cactus cactus = g.GetComponent <Cactus>();
				if (cactus)
					cactus.CreateSnapshot();
	
				Canon canon = g.GetComponent <Canon>();
				if (canon)
					canon.CreateSnapshot();
				
				Collectable collectable = g.GetComponent <Collectable>();
				if (collectable)
					collectable.CreateSnapshot();
	
				DeadlyBlock deadlyBlock = g.GetComponent <DeadlyBlock>();
				if (deadlyBlock)
					deadlyBlock.CreateSnapshot();

				Dog dog = g.GetComponent <Dog>();
				if (dog)
					dog.CreateSnapshot();

				FireThrower fireThrower = g.GetComponent <FireThrower>();
				if (fireThrower)
					fireThrower.CreateSnapshot();

				Fish fish = g.GetComponent <Fish>();
				if (fish)
					fish.CreateSnapshot();

				Geenie geenie = g.GetComponent <Geenie>();
				if (geenie)
					geenie.CreateSnapshot();
				
				Grandma grandma = g.GetComponent <Grandma>();
				if (grandma)
					grandma.CreateSnapshot();
				
				IsGround isGround = g.GetComponent <IsGround>();
				if (isGround)
					isGround.CreateSnapshot();

				PlayerController playerController = g.GetComponent <PlayerController>();
				// The player receives the shared savepoint position plus the flag: savepoint
				// triggers pass true, and TransitionCloud's call passes the default false.
				if (playerController)
					playerController.CreateSnapshot(savepointPosition, setPlayerPosition);

				Propeller propeller = g.GetComponent <Propeller>();
				if (propeller)
					propeller.CreateSnapshot();

				Savepoint savepoint = g.GetComponent <Savepoint>();
				if (savepoint)
					savepoint.CreateSnapshot();

				Stamper stamper = g.GetComponent <Stamper>();
				if (stamper)
					stamper.CreateSnapshot();
			}
	
	}
	
	public static void RestoreWorldSnapshot () {

			// Uses the same scan and skip rule as CreateWorldSnapshot, so only objects that could
			// have been saved are restored.
			GameObject[] allObjects = Resources.FindObjectsOfTypeAll (typeof(GameObject)) as GameObject[];
			foreach (GameObject g in allObjects) {

				if (g.transform.root == g.transform || (g.transform.root.tag == "PauseMenu"))
				{
					continue;
					
				}
	
				AggressiveLooter aggressiveLooter = g.GetComponent <AggressiveLooter>();
				if (aggressiveLooter)
					aggressiveLooter.RestoreSnapshot();
				
				BuildMark buildMark = g.GetComponent <BuildMark>();
				if (buildMark)
					buildMark.RestoreSnapshot();
				
				Canon canon = g.GetComponent <Canon>();
				if (canon)
					canon.RestoreSnapshot();

				Cactus cactus = g.GetComponent <Cactus>();
				if (cactus)
					cactus.RestoreSnapshot();
				
				Collectable collectable = g.GetComponent <Collectable>();
				if (collectable)
					collectable.RestoreSnapshot();

				DeadlyBlock deadlyBlock = g.GetComponent <DeadlyBlock>();
				if (deadlyBlock)
					deadlyBlock.RestoreSnapshot();

				Dog dog = g.GetComponent <Dog>();
				if (dog)
					dog.RestoreSnapshot();

				FireThrower fireThrower = g.GetComponent <FireThrower>();
				if (fireThrower)
					fireThrower.RestoreSnapshot();

				Fish fish = g.GetComponent <Fish>();
				if (fish)
					fish.RestoreSnapshot();
				
				Grandma grandma = g.GetComponent <Grandma>();
				if (grandma)
					grandma.RestoreSnapshot();

				Geenie geenie = g.GetComponent <Geenie>();
				if (geenie)
					geenie.RestoreSnapshot();

				IsGround isGround = g.GetComponent <IsGround>();
				if (isGround)
					isGround.RestoreSnapshot();

				PlayerController playerController = g.GetComponent <PlayerController>();
				if (playerController)
					playerController.RestoreSnapshot();

				Propeller propeller = g.GetComponent <Propeller>();
				if (propeller)
					propeller.RestoreSnapshot();

				Savepoint savepoint = g.GetComponent <Savepoint>();
				if (savepoint)
					savepoint.RestoreSnapshot();

				Stamper stamper = g.GetComponent <Stamper>();
				if (stamper)
					stamper.RestoreSnapshot();
			}
	
	}
	
	void AnimationFinished (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		// Only the end of the turn-on clip switches the sprite to the on clip; any other clip
		// ending does nothing.
		if (clip.name == "TimeMachine_TurnOn") {
			animatedSprite.Play("TimeMachine_On");
		}
	}
		
	void OnTriggerEnter (Collider other) {
		PlayerController player = other.gameObject.GetComponent<PlayerController>();
		if (player) {
            // Set before the snapshot, so the player snapshot gets this savepoint's position and
            // not the previous one.
            savepointPosition = this.transform.position;
			DoSaveEffect();
			CreateWorldSnapshot(true);
			
			AudioController.Play("ActivateTimeMachine");
		}
	}
	
	void DoSaveEffect () {
		string particleAnimationName = "TimeMachineSave";
		string spriteAnimationName = "TimeMachine_TurnOn";
		
		Animation particleAnimation = particleEffect.GetComponent<Animation>();
		particleAnimation.animation.CrossFade(particleAnimationName);
		
		animatedSprite.Play(spriteAnimationName);
	}
}
