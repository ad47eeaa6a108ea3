/*
 * Each frame, eases this object toward the target's position plus a fixed offset, smoothing x and
 * y separately with SmoothDamp. Pause and Activate each stop the motion independently, and Appear
 * snaps straight to the offset spot.
 */
using UnityEngine;

public class BatteryFollow : MonoBehaviour
{
    public Transform target;
    public float offsetX;
    public float offsetY;
    public float smoothTime = 0.001F;
    private bool isActive = true;

    private Transform thisTransform;
    /// <summary>
    /// Holds SmoothDamp's per-axis speed between frames; z is unused.
    /// </summary>
    private Vector3 velocity;

    private bool m_paused;

    public void Pause(bool pause)
    {
        m_paused = pause;
    }

    // Use this for initialization
    void Start()
    {
        thisTransform = transform;
    }

    void Update()
    {
        if (!m_paused)
        {
            if (target && isActive)
            {
                float x = target.position.x + offsetX;
                float y = target.position.y + offsetY;
                float posX = Mathf.SmoothDamp(thisTransform.position.x, x, ref velocity.x, smoothTime);
                float posY = Mathf.SmoothDamp(thisTransform.position.y, y, ref velocity.y, smoothTime);
                // Z is always set to zero, whatever the target's depth.
                thisTransform.position = new Vector3(posX, posY, 0);
            }
        }
    }

    public void Activate(bool input)
    {
        isActive = input;
    }

    public void Appear()
    {
        // Jumps with no smoothing and needs target assigned; velocity is left unchanged.
        transform.position = target.position + new Vector3(offsetX,offsetY,0);
    }

    private void disappear()
    {

    }
}
