using UnityEngine;

/// <summary>
/// An item the player picks up by touching it. It hides once collected; a savepoint can bring it back.
/// </summary>
public class Collectable : MonoBehaviour
{
	private struct Snapshot
	{
		public bool active;
		public bool collected;
	}
	private Snapshot snapshot;

	private bool m_collected;

	// Set by the Geenie when this item is one it reveals.
	public bool usedByGeenie;

	public bool isCollected()
	{
		return m_collected;
	}

	public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
		snapshot.collected = m_collected;
	}

	public void RestoreSnapshot()
	{
		gameObject.SetActive(snapshot.active);
		m_collected = snapshot.collected;
	}

	void OnTriggerEnter(Collider other)
	{
		PlayerController player = other.gameObject.GetComponent<PlayerController>();
		if (player && !m_collected)
		{
			m_collected = true;
			player.increaseCollected();
			player.UpdateScores();
			gameObject.SetActive(false);
		}
	}
}
