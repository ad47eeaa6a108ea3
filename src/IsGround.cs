/*
 * Saves this object's active flag and later restores it, reapplying the saved flag only when
 * usedByGeenie is set.
 */
using UnityEngine;

public class IsGround : MonoBehaviour
{
    struct Snapshot
    {
        public bool active;
    }

    Snapshot snapshot;
    public bool usedByGeenie;

    public void Start()
    {
    }
    public void CreateSnapshot()
    {
        snapshot.active = gameObject.activeSelf;
    }
    public void RestoreSnapshot()
    {
        if (usedByGeenie)
        {
            gameObject.SetActive(snapshot.active);
        }
        else
        {
            // Without usedByGeenie, restoring always reactivates the object, whatever was saved.
            gameObject.SetActive(true);
        }
    }
}
