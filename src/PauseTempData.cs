using UnityEngine;

/// <summary>
/// Keeps a body's velocity while the level is paused.
/// </summary>
public class PauseTempData : MonoBehaviour
{
	public Vector3 velocity;
}
