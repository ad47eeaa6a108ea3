/*
 * Explodes a player touching this collider on each physics step while deadly, unless the player is
 * inside a cannon.
 */
using UnityEngine;

public class DeathCollider : MonoBehaviour {

    private bool isDeadly = true;

    void OnCollisionStay(Collision collision)
    {
        if (isDeadly)
        {
            Die(collision.gameObject);
        }
    }

    void Die(GameObject _object)
    {
        PlayerController playerController = _object.GetComponent<PlayerController>();
        if (playerController && playerController.state != PlayerController.State.CANON_IN)
        {
            playerController.SetState(PlayerController.State.EXPLODE);
        }
    }

    /// <summary>
    /// Dog turns this off when restored to its falling state.
    /// </summary>
    public void SetIsDeadly(bool input)
    {
        isDeadly = input;
    }
}
