/*
 * Holds a reference to a buildMark object for other components.
 */
using UnityEngine;

public class BuildMarkLink : MonoBehaviour 
{
	//Public Variables
	public GameObject           buildMark;
}
