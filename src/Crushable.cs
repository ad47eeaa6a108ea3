/*
 * Tags an object with a Type; ShowCrushExplosion also takes this enum.
 */
using UnityEngine;

public class Crushable : MonoBehaviour 
{
	public enum Type
	{
		DOCUMENTS = 0,
		METAL,
		PLAYBLOCK,
		STONE,
		
		PUFF,
	}
	
	public Type type;
}
