using UnityEngine;

/// <summary>
/// One slot of the player's energy bar: the filling shows the charge, the outline the slot.
/// EnergyManager sets the state and the sprites.
/// </summary>
public class Battery : MonoBehaviour
{
	public enum State
	{
		CHARGED,
		DISCHARGED
	}

	public GameObject filling;
	public GameObject outline;
	public State state = State.DISCHARGED;

	// Plays the slot's particle effect, if it has one, when the battery has just become full.
	public void DoLoadingEffect()
	{
		ParticleSystem effect = GetComponentInChildren<ParticleSystem>();
		if (effect)
		{
			effect.Play();
		}
	}
}
