using UnityEngine;

/// <summary>
/// A background layer of the level. It has no motion of its own for a pause to hold.
/// </summary>
public class ParallaxMoving : MonoBehaviour
{
	public void Pause(bool pause)
	{
	}
}
