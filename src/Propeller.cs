/*
 * Saves the object's active flag and world rotation so that RestoreSnapshot can put both back.
 */
using UnityEngine;

public class Propeller : MonoBehaviour
{
    struct Snapshot
    {
        public bool active;
        public Quaternion rotation;
    }

    Snapshot snapshot;

    public void CreateSnapshot()
    {
        snapshot.active = gameObject.activeSelf;
        snapshot.rotation = transform.rotation;
    }
    /// <summary>
    /// Called before CreateSnapshot, this applies the struct's default values and deactivates the
    /// object.
    /// </summary>
    public void RestoreSnapshot()
    {
        gameObject.SetActive(snapshot.active);
        transform.rotation = snapshot.rotation;
    }
}
