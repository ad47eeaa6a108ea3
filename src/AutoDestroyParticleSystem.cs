using UnityEngine;

public class AutoDestroyParticleSystem : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();
		// Destroys the whole object once every particle has died.
		if (ps && !ps.IsAlive()) {
		    Destroy(gameObject);
		}
	}
}
