/*
 * Tells whether a GameObject carries a PlayerController component.
 */
using UnityEngine;

public class Helper : MonoBehaviour 
{
	public static bool IsPlayer(GameObject _input)
	{
		return (_input.GetComponent<PlayerController>()) ? true : false;
	}
}
