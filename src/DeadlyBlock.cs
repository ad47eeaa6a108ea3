/*
 * Trigger volume that removes what enters it. Crushable objects without a Propeller and cannons
 * are deactivated with a puff, and fireballs explode. Its snapshot covers only the active flag.
 */
using UnityEngine;
using System;

public class DeadlyBlock : MonoBehaviour {

	private struct Snapshot {
		public bool active;
	};
	private Snapshot snapshot;

    LevelManagement m_levelManagement;

    // Use this for initialization
    void Start () {
        m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
	}

	public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
	}

	public void RestoreSnapshot()
	{
		gameObject.SetActive (snapshot.active);
	}
	
	void OnTriggerEnter(Collider collider) {
        Crushable crushable = collider.gameObject.GetComponent<Crushable>();
        Propeller propeller = collider.gameObject.GetComponent<Propeller>();
        // A Propeller is spared even if it is also Crushable.
        if (crushable && !propeller) {
            collider.gameObject.SetActive(false);
            m_levelManagement.ShowCrushExplosion(collider.transform.position, Crushable.Type.PUFF);
        }

        Canon cannon = collider.gameObject.GetComponent<Canon>();
        if (cannon) {
            // Kills any player inside before the cannon is switched off.
            cannon.killHendrik();
            collider.gameObject.SetActive(false);
            m_levelManagement.ShowCrushExplosion(collider.transform.position, Crushable.Type.PUFF);
        }

        // The three checks are independent, so one object can match several of them.
        FireBall fireBall = collider.gameObject.GetComponent<FireBall>();
        if (fireBall)
        {
            fireBall.explode();
        }
	}
}
