/*
 * Loads scene index TargetLevel SecondsToWait seconds after SwitchLevelDelayed, reaching
 * SwitchLevel by name through Invoke.
 */
using UnityEngine;

public class SwitchMenu : MonoBehaviour 
{
	public int TargetLevel;
	public float SecondsToWait = 0.5f;
	
	// Use this for initialization
	public void SwitchLevelDelayed () 
	{
		 Invoke("SwitchLevel", SecondsToWait);
	}

	private void SwitchLevel()
	{
		Application.LoadLevel(TargetLevel);
	}
	
}
