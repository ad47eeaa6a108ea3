/*
 * Fireball that explodes on any collision, killing a player it hits, and destroys itself without
 * exploding once it drops below y -10, unless paused.
 */
using UnityEngine;

public class FireBall : MonoBehaviour {
    
    public GameObject fireBallExplosion;
    private bool m_paused;

    // Use this for initialization
    void Start() {
        m_paused = false;
    }

    public void Pause(bool pause)
    {
        m_paused = pause;
    }

    // Update is called once per frame
    void Update() {
        if (!m_paused)
        {
            // Only the height is checked, so a fireball can travel sideways indefinitely.
            if (transform.position.y < -10f)
            {
                Destroy(gameObject);
            }
        }
    }
    
    /// <summary>
    /// Spawns the explosion at the current position before removing the fireball.
    /// </summary>
    public void explode() {
        Instantiate(fireBallExplosion, transform.position, new Quaternion());
        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        PlayerController playerController = collision.gameObject.GetComponent<PlayerController>();
        if (playerController)
        {
             playerController.SetState(PlayerController.State.EXPLODE);
        }
        // Explodes whatever was hit, player or not.
        explode();
    }
}
