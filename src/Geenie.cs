/*
 * Runs a builder that waits until the player enters its trigger, then visits each hiddenObjects
 * entry in order and builds there before vanishing. Start hides every target, marks it as used by
 * the builder, and places a build-mark copy beside it, linked through an added BuildMarkLink.
 * Update moves the builder between targets and reveals each target on arrival, unless its mark is
 * blocked or it is an already collected Collectable. AnimationFinished then sends it to the next
 * target, or to FINISHED after the last one. Pause stops Update, and the snapshot pair saves and
 * rewinds state, target index, position and active flag.
 */
using UnityEngine;

public class Geenie : MonoBehaviour {
    
    public GameObject buildMark;

    public GameObject[] hiddenObjects;

    public enum State {
        IDLE,
        ESCAPE,
        ONTHEWAY,
        WORKING,
        FINISHED
    };

    private tk2dSpriteAnimator animator;
    private State m_state;
    /// <summary>
    /// Index of the current target; it equals hiddenObjects.Length once every target is done.
    /// </summary>
    private int m_targetIndex;
    /// <summary>
    /// Set by IDLE and by each Build completion, and cleared by Update's WORKING branch once it has
    /// handled a target.
    /// </summary>
    private bool workIsFinished;

    private Vector3 startPos;
    /// <summary>
    /// Lerp factor for the current leg, from 0 at the start to 1 at the target.
    /// </summary>
    private float wayProgress;
    /// <summary>
    /// Added per second to wayProgress, so every leg takes about 0.25 s whatever its length, or
    /// less if the 1-unit arrival test stops it early.
    /// </summary>
    private float movingSpeed = 4.0f;

    private struct Snapshot {
		public bool active;
        public State state;
        public int targetIndex;
		public Vector3 position;
	};
	private Snapshot snapshot;

    private bool m_paused;

    private void SetState(State state) 
    {
        m_state = state;
        switch (m_state)
        {
            case State.IDLE:
                // IDLE also resets m_targetIndex, so a restore to IDLE overrides the restored
                // index.
                workIsFinished = true;
                animator.Play("BusyBuilder_Idle");
                m_targetIndex = 0;
                break;
            case State.ESCAPE:
                animator.Play("BusyBuilder_Escape");
                break;
            case State.ONTHEWAY:
                animator.Play("BusyBuilder_Fly");
                break;
            case State.WORKING:
                animator.Play("BusyBuilder_Build");
                break;
            case State.FINISHED:
                animator.Play("BusyBuilder_Finished");
                break;
        }
    }

    public void CreateSnapshot()
    {
        snapshot.active = gameObject.activeSelf;
        snapshot.targetIndex = m_targetIndex;
        snapshot.state = m_state;
        snapshot.position = transform.position;
    }

    public void RestoreSnapshot()
    {
        gameObject.SetActive(snapshot.active);
        transform.position = snapshot.position;
        m_targetIndex = snapshot.targetIndex;
        SetState(snapshot.state);
    }

    public void Pause(bool pause)
    {
        m_paused = pause;
    }

	// Use this for initialization
	void Start () {
        animator = gameObject.GetComponentInChildren<tk2dSpriteAnimator>();
        animator.AnimationCompleted = AnimationFinished;
        SetState(State.IDLE);
        // Each target is hidden and gets a build mark with the same parent and position.
        for (int i = 0; i < hiddenObjects.Length; ++i)
        {
            hiddenObjects[i].SetActive(false);
            IsGround ground = hiddenObjects[i].GetComponent<IsGround>();
            if (ground)
            {
                ground.usedByGeenie = true;
            }
            Collectable collectable = hiddenObjects[i].GetComponent<Collectable>();
            if (collectable)
            {
                collectable.usedByGeenie = true;
            }
            BuildMarkLink buildMarkLink = hiddenObjects[i].AddComponent<BuildMarkLink>();
            GameObject buildMarkInstance = Instantiate(buildMark, hiddenObjects[i].transform.position, new Quaternion()) as GameObject;
            buildMarkInstance.transform.parent = hiddenObjects[i].transform.parent;
            buildMarkLink.buildMark = buildMarkInstance;
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (!m_paused)
        {
            switch (m_state)
            {
                // ESCAPE lasts until the next unpaused Update, which starts the first leg from the
                // current position.
                case State.ESCAPE:
                    SetState(State.ONTHEWAY);
                    InitNextWay();
                    break;
                case State.ONTHEWAY:
                    // With no target left, travel ends in FINISHED.
                    if (m_targetIndex < hiddenObjects.Length)
                    {
                        Vector3 target = hiddenObjects[m_targetIndex].transform.position;
                        wayProgress += movingSpeed * Time.deltaTime;
                        transform.position = Vector3.Lerp(startPos, target, wayProgress);
                        // Arrival is within 1 unit of the target's position.
                        if (Vector3.Distance(transform.position, target) < 1.0f)
                        {
                            SetState(State.WORKING);
                        }
                    }
                    else
                    {
                        SetState(State.FINISHED);
                    }
                    break;
                case State.WORKING:
                    // workIsFinished is already true on arrival, so the target is revealed on the
                    // first WORKING frame; the Build clip plays on, and its end starts the next
                    // leg.
                    if (workIsFinished)
                    {
                        // The mark is hidden whether or not it is blocked.
                        GameObject currentBuildMark = hiddenObjects[m_targetIndex].GetComponent<BuildMarkLink>().buildMark;
                        currentBuildMark.SetActive(false);
                        // A blocked mark leaves the target hidden, but the index still advances.
                        if (!currentBuildMark.GetComponent<BuildMark>().IsBlocked())
                        {
                            Collectable collectable = hiddenObjects[m_targetIndex].GetComponent<Collectable>();
                            if (collectable)
                            {
                                // A collected Collectable stays hidden.
                                if (!collectable.isCollected())
                                {
                                    hiddenObjects[m_targetIndex].SetActive(true);
                                }
                            } 
                            else
                            {
                                hiddenObjects[m_targetIndex].SetActive(true);
                            }
                        }
                        // The next leg starts from the current target; its end point is read by
                        // ONTHEWAY.
                        m_targetIndex++;
                        workIsFinished = false;
                        InitNextWay();
                    }
                    break;
            }
        }
	}
    private void InitNextWay()
    {
        wayProgress = 0.0f;
        startPos = transform.position;
    }

    void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "BusyBuilder_Escape")
        {
            SetState(State.ONTHEWAY);
        }
        else if (clip.name == "BusyBuilder_Build")
        {
            workIsFinished = true;
            // After the last reveal the index equals Length, so the builder finishes instead of
            // flying on.
            if (m_targetIndex >= hiddenObjects.Length)
            {
                SetState(State.FINISHED);
            }
            else
            {
                SetState(State.ONTHEWAY);
            }
        }
        else if (clip.name == "BusyBuilder_Finished")
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each player entry sets ESCAPE without resetting the index, so the route resumes from the
    /// current target.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if (other.gameObject.GetComponent<PlayerController>())
        {
            SetState(State.ESCAPE);
        }
    }

    /// <summary>
    /// Editor view: a 2-unit wire cube at each target and a line from the builder through the
    /// targets in order. Null entries are skipped, and a null entry also drops the line to the
    /// entry after it.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        for (int i = 0; i < hiddenObjects.Length; ++i)
        {
            if (hiddenObjects[i])
            {
                Gizmos.DrawWireCube(hiddenObjects[i].transform.position, Vector3.one * 2.0f);
                if (i == 0)
                {
                    Gizmos.DrawLine(transform.position, hiddenObjects[i].transform.position);
                }
                else
                {
                    if (hiddenObjects[i - 1])
                    {
                        Gizmos.DrawLine(hiddenObjects[i - 1].transform.position, hiddenObjects[i].transform.position);
                    }
                }
            }
        }
    }
}
