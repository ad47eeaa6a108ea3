/*
 * Tracks whether a PlayerController's collider is inside this object's trigger, exposed through
 * IsBlocked. CreateSnapshot saves the active flag, and RestoreSnapshot puts it back and clears the
 * blocked flag.
 */
using UnityEngine;

public class BuildMark : MonoBehaviour 
{
	private struct Snapshot
	{
		public bool active;
	}

	//private variables
	private bool        m_isBlocked;
	private Snapshot    snapshot;
	
	void Start() 
	{
		m_isBlocked = false;
	}

	public bool IsBlocked() { return m_isBlocked; }
	
	public void     CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
	}
	
	public void     RestoreSnapshot()
	{
		gameObject.SetActive(snapshot.active);
		m_isBlocked = false;
	}
	
	void OnTriggerEnter(Collider other)
	{
		PlayerController pc = other.gameObject.GetComponent<PlayerController>();
		if (pc)
		{
			m_isBlocked = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		PlayerController pc = other.gameObject.GetComponent<PlayerController>();
		if (pc)
		{
			m_isBlocked = false;
		}
	}
}
