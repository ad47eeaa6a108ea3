using UnityEngine;

/// <summary>
/// A looter placed in a level. Savepoints record and restore its active flag and position.
/// </summary>
public class AggressiveLooter : MonoBehaviour
{
	private struct Snapshot
	{
		public bool active;
		public Vector3 position;
	}
	private Snapshot snapshot;

	// It has no motion of its own for a pause to hold.
	public void Pause(bool pause)
	{
	}

	public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
		snapshot.position = transform.position;
	}

	public void RestoreSnapshot()
	{
		gameObject.SetActive(snapshot.active);
		transform.position = snapshot.position;
	}
}
