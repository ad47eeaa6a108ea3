/*
 * Holds the level name and number that a level-select button loads.
 */
using UnityEngine;

public class LoadLevelButtonData : MonoBehaviour {

	public string levelName;
	public int levelNumber;
	
}
