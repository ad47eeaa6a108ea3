/*
 * Explodes any player entering the trigger, unless the player is in CRUSH, as a launched player
 * is.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour {

    void OnTriggerEnter(Collider collider)
    {
        Die(collider.gameObject);
    }

    void Die(GameObject _object)
    {
        PlayerController playerController = _object.GetComponent<PlayerController>();
        if (playerController && playerController.state != PlayerController.State.CRUSH)
        {
            playerController.SetState(PlayerController.State.EXPLODE);
        }
    }
}
