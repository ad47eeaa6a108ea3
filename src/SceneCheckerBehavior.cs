/*
 * Holds three serialized flags with no logic; checkGroup defaults to false.
 */
using UnityEngine;

public class SceneCheckerBehavior : MonoBehaviour {

	public bool checkSnap;
	public bool checkRotation;
	public bool checkGroup = false;
	
}
