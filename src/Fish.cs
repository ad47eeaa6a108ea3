/*
 * Runs a fish that plays Fish_Scared when the player touches it. When that clip ends, the fish
 * turns into a trigger, plays Fish_Explode and casts eight 5-unit lines that scare any fish they
 * hit, so scares spread as a chain through packed fish. Fish_Explode's end deactivates it. The
 * snapshot pair keeps the active, scared and exploding flags plus the frame, and rebuilds the clip
 * and collider mode from them.
 */
using UnityEngine;

public class Fish : MonoBehaviour {

    private struct Snapshot {
		public bool active;
        public bool scared;
    public bool exploding;
		public int frame;
	};
	private Snapshot snapshot;	

    tk2dSpriteAnimator m_animator = null;
    /// <summary>
    /// Once set, Scare does nothing more, so chained line hits do not restart the clip.
    /// </summary>
    bool m_isScared = false;
    bool m_exploding = false;

    // Use this for initialization
    void Start () {
        m_exploding = false;
        m_isScared = false;
        m_animator = gameObject.GetComponentInChildren<tk2dSpriteAnimator>();
        m_animator.AnimationCompleted = AnimationFinished;
    }

    public void CreateSnapshot()
	{
		snapshot.active = gameObject.activeSelf;
        snapshot.scared = m_isScared;
        snapshot.exploding = m_exploding;
		if (m_animator)
		{
			snapshot.frame = m_animator.CurrentFrame;
		}
		else
		{
			snapshot.frame = 0;
		}
	}

	public void RestoreSnapshot()
	{
		gameObject.SetActive (snapshot.active);
        m_isScared = snapshot.scared;
        m_exploding = snapshot.exploding;
        // Exploding takes priority over scared, and only the exploding state makes the collider a
        // trigger.
        if (m_exploding)
        {
            GetComponent<Collider>().isTrigger = true;
            m_animator.Play("Fish_Explode");
            m_animator.SetFrame(snapshot.frame);
        }
        else if (m_isScared)
        {
            GetComponent<Collider>().isTrigger = false;
            m_animator.Play("Fish_Scared");
            m_animator.SetFrame(snapshot.frame);
        }
        else if (snapshot.active)
        {
            m_animator.Play("Fish_Idle");
            GetComponent<Collider>().isTrigger = false;
        }
	}
	
    void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "Fish_Scared")
        {
            // As a trigger the exploding fish no longer physically blocks anything.
            GetComponent<Collider>().isTrigger = true;
            m_animator.Play("Fish_Explode");
            m_exploding = true;
            // The lines cover a 3 by 3 grid of 5-unit cells; for a fish at (0,0) they end at
            // (0,5), (-5,5), (5,5), (-5,0), (5,0), (0,-5), (-5,-5) and (5,-5).
            Vector3 up = Vector3.up * 5.0f;
            Vector3 left = Vector3.left * 5.0f;
            Vector3 down = Vector3.down * 5.0f;
            Vector3 right = Vector3.right * 5.0f;

            CheckForScaring(transform.position, transform.position + up);
            CheckForScaring(transform.position + up, transform.position + up + left);
            CheckForScaring(transform.position + up, transform.position + up + right);
            CheckForScaring(transform.position, transform.position + left);
            CheckForScaring(transform.position, transform.position + right);
            CheckForScaring(transform.position, transform.position + down);
            CheckForScaring(transform.position + down, transform.position + down + left);
            CheckForScaring(transform.position + down, transform.position + down + right);
        }
        else if (clip.name == "Fish_Explode")
        {
            gameObject.SetActive(false);
        }
    }

    void CheckForScaring(Vector3 start, Vector3 end)
    {
        RaycastHit hit;
        // Linecast reports only the first collider on each segment.
        bool didHit = Physics.Linecast(start, end, out hit);
        if (didHit && hit.collider.gameObject.GetComponent<Fish>())
        {
            hit.collider.gameObject.GetComponent<Fish>().Scare();
        }
    }

    public void Scare()
    {
        if (!m_isScared)
        {
            m_isScared = true;
            m_animator.Play("Fish_Scared");
        }
    }
    void OnCollisionEnter(Collision collision)
    {
        PlayerController playerController = collision.gameObject.GetComponent<PlayerController>();
        if (playerController)
        {
            // Player contact sets the flag and plays the clip without checking it first.
            m_isScared = true;
            m_animator.Play("Fish_Scared");
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        Fish fish = collider.gameObject.GetComponent<Fish>();
        // A fish that touches this fish's trigger scares this one, if it is still calm.
        if (fish && !m_isScared)
        {
            Scare();
        }
    }
}
