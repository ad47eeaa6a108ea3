/*
You can call the function CreateSnapshot to save the active state of the gameObject related to this.
Calling RestoreSnapshot sets the gameObject back to the saved active state.
*/
using UnityEngine;

public class Stamper : MonoBehaviour
{
	struct Snapshot
	{
		public bool active;
	}
	
	// Save the information that we require (this is the active bool for the gameObject)
	private Snapshot snapshot;
	
	/// <summary>
	/// Only activeSelf is stored; each call overwrites the one earlier snapshot.
	/// </summary>
	public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
	}
	
	public void RestoreSnapshot()
	{
		// Before any CreateSnapshot call the default is false, so this hides the object.
		gameObject.SetActive(snapshot.active);
	}
	
}
