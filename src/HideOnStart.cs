using UnityEngine;
 
public class HideOnStart : MonoBehaviour
{
	private void Start()
	{
		//hide this gameObject in any case :)
		renderer.enabled = false;
	}
}
