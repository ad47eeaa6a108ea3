/*
 * Runs the player as a state machine. SetState does the entry work of each state, Update does the
 * per-frame work of WALK, CRUSH and DEAD, and animation and physics callbacks move the player
 * between states. A left click snaps a target to a five-unit grid and, if EnergyManager has a
 * charged battery, spends it to teleport there, crushing a ground object at the target when the
 * crusher upgrade is owned. Falling below the level or behind the camera explodes the player, and
 * DEAD restarts the level. A Snapshot stores position, physics flags, battery state and
 * collectables for savepoints.
 */
using UnityEngine;
using System;



public class PlayerController : MonoBehaviour
{
    public enum State
    {
        BEAM_DISAPPEAR = 0,
        BEAM_APPEAR = 1,
        CANON_IN = 2,
        CRUSH = 3,
        DEAD = 4,
        EXPLODE = 5,
        LAND = 6,
        FALL = 7,
        WALK = 8,
    };

    // hooks to anchestors
    private Snapshot snapshot;
    private GameObject m_scoreCounter;
    private GameObject m_counterTween;



    // settings
    private float speed;
    private float hardcoreSpeed;
    /// <summary>
    /// Speeds up energy gain in EnergyManager, but only in hardcore levels.
    /// </summary>
    private float hardcoreChargingMultiplier;
    private float crushingSpeed;
    private float crushingDistance;



    // variables
    public State state = State.FALL;

    /// <summary>
    /// Refreshed by OnCollisionStay. WALK falls only once this is more than m_fallTriggerTime old.
    /// </summary>
    private float m_lastGroundCollision;
    private float m_fallTriggerTime = 0.2f;

    /// <summary>
    /// X position at which a crush run ends and the player falls.
    /// </summary>
    private float m_crushingBorder;

    private float m_trailRendererStartTime;
    /// <summary>
    /// Seconds the trail stays on after a beam, counted from m_trailRendererStartTime.
    /// </summary>
    private float m_trailRendererDuration = 0.35f;

    /// <summary>
    /// Grid-snapped point of the last click, used for the teleport, the click raycast and the deny
    /// markers.
    /// </summary>
    private Vector3 m_beamTarget;
    /// <summary>
    /// Cleared at the start of each unpaused Update and set only by a click on an active ground
    /// object while the crusher upgrade is owned.
    /// </summary>
    private GameObject m_objectToCrush;

    private GameObject m_camera;
    private tk2dSpriteAnimator m_animator;
    private EnergyManager m_energyManager;
    private Upgrades m_upgrades;
    private LevelManagement m_levelManagement;

    private BoxCollider m_boxCollider;
    private Vector3 m_normalBoxColliderSize;
    private Vector3 m_crushingBoxColliderSize;

    private bool m_paused;

    /// <summary>
    /// Set while the forward probe hits ground. It lengthens the probe and lets the walk clip
    /// restart just once when the way clears.
    /// </summary>
    private bool m_isBlocked;

    public GameObject disappear;
    public GameObject denyObject;
    public GameObject denyGroundObject;
    public ParticleSystem walkingDust;
    public ParticleSystem[] walkingDustParticles;
    public ParticleSystem beamParticle;
    public GameObject deathParticle;
    public int collected;
    public MeshRenderer meshRenderer;

    private Rigidbody m_rigidBody;
    private TrailRenderer m_trailRenderer;



    // return public values
    public float CrushingDistance() {
        return crushingDistance;
    }

    /// <summary>
    /// Counts a pickup, stopping at LevelManagement.maxCollectables.
    /// </summary>
    public void increaseCollected() {
        if (collected < m_levelManagement.maxCollectables)
        {
            collected++;
        }
    }

    /// <summary>
    /// Start calls this before Init because the speeds loaded here are used by SetState and Update.
    /// </summary>
    private void ReadSettings() {
        speed = Settings.GetPlayerWalkSpeed();
        hardcoreSpeed = Settings.GetPlayerHardcoreWalkSpeed();
        hardcoreChargingMultiplier = Settings.GetPlayerHardcoreChargingMultiplier();
        crushingSpeed = Settings.GetPlayerCrushSpeed();
        crushingDistance = Settings.GetPlayerCrushDistance();
    }

    /// <summary>
    /// Returns 1 outside hardcore levels, so normal charging runs at real time.
    /// </summary>
    public float GetHardcoreChargingMultiplier()
    {
        if (m_levelManagement.IsHardcoreLevel())
        {
            return hardcoreChargingMultiplier;
        }
        return 1.0f;
    }

    /// <summary>
    /// The state is assigned before its entry work runs, so a state whose entry calls SetState
    /// again ends in that later state.
    /// </summary>
    public void SetState(State newState)
    {
        state = newState;
        EnableWalkdust(false);
        switch (state)
        {
            case State.BEAM_APPEAR:
                m_animator.Play("Hendrik_Appear");
                beamParticle.Play();
                break;

            case State.BEAM_DISAPPEAR:
                // A marked object is exploded and hidden before the player moves, which frees the
                // target cell.
                if (m_objectToCrush)
                {
                    m_levelManagement.ShowCrushExplosion(m_objectToCrush.transform.position, m_objectToCrush.GetComponent<Crushable>().type);
                    m_objectToCrush.SetActive(false);
                }

                Instantiate(disappear, transform.position, new Quaternion());
                m_energyManager.GrayBatteries(true);
                TurnOnTrailRenderer();
                m_rigidBody.useGravity = false;
                collider.isTrigger = false;

                m_rigidBody.MovePosition(m_beamTarget);

                // Chains straight into BEAM_APPEAR, so the state never stays BEAM_DISAPPEAR after
                // this returns; m_isBlocked is cleared after the nested call.
                SetState(State.BEAM_APPEAR);
                m_isBlocked = false;
                break;

            case State.CANON_IN:
                m_animator.Stop();
                meshRenderer.enabled = false;
                m_levelManagement.ShowLandingDust(transform.position + Vector3.down + Vector3.back * 5);
                m_rigidBody.useGravity = false;
                m_rigidBody.velocity = Vector3.zero;
                // With gravity and velocity off and a trigger collider, the hidden player stays in
                // place.
                collider.isTrigger = true;
                break;

            case State.CRUSH:
                m_animator.Play("Hendrik_Crush");
                m_rigidBody.velocity = Vector3.right * crushingSpeed;
                m_rigidBody.useGravity = false;
                meshRenderer.enabled = true;
                // The normal collider comes back with the next fall, however crushing ends.
                m_boxCollider.size = m_crushingBoxColliderSize;
                break;

            case State.DEAD:
                // Calls ActivateBatteries(false); BeamInAfterDeath calls it with true.
                m_levelManagement.ActivateBatteries(false);
                break;

            case State.EXPLODE:
                m_levelManagement.ClearHints();
                m_levelManagement.ActivateBatteries(false);
                m_animator.Play("Hendrik_Explode");
                // After collisions are off, repeated EXPLODE entries skip this block, so the death
                // particle spawns once. While CloudsArePlaying is true, the block is skipped.
                if (!m_levelManagement.CloudsArePlaying() && m_rigidBody.detectCollisions == true)
                {
                    m_rigidBody.detectCollisions = false;
                    m_rigidBody.isKinematic = true;
                    Instantiate(deathParticle, transform.position, transform.rotation);
                }
                break;

            case State.FALL:
                m_energyManager.GrayBatteries(true);
                m_animator.Play("Hendrik_Fall");
                m_rigidBody.useGravity = true;
                m_rigidBody.isKinematic = false;
                m_rigidBody.velocity = Vector3.zero;
                collider.isTrigger = false;
                // Every fall restores the normal collider, which ends the crushing size.
                m_boxCollider.size = m_normalBoxColliderSize;
                break;

            case State.LAND:
                break;

            case State.WALK:
                // The land clip plays first, and AnimationFinished then starts the walk or run
                // loop.
                m_energyManager.GrayBatteries(false);
                m_animator.Play("Hendrik_Land");
                m_levelManagement.ShowLandingDust(transform.position + Vector3.down + Vector3.back * 1);
                EnableWalkdust(true);
                break;
        }
    }

    private void TurnOnTrailRenderer()
    {
        m_trailRendererStartTime = Time.time;
        m_trailRenderer.enabled = true;
    }

    public void SetCrushingBorder(float border)
    {
        m_crushingBorder = border;
    }

    /// <summary>
    /// Also pauses EnergyManager, so charging stops with the player.
    /// </summary>
    public void Pause(bool pause)
    {
        m_paused = pause;
        m_energyManager.Pause(pause);
    }

    // basic methods

    // initialization
    void Start()
    {
        m_scoreCounter = GameObject.Find("ScoreCounter");
        m_counterTween = GameObject.Find("CounterTween");
        ReadSettings();
        Init();
    }

    /// <summary>
    /// Runs on each level start. It caches components, rebuilds the collider sizes, resets
    /// collectables and enters FALL. It initialises Upgrades before EnergyManager because charging
    /// reads the time table that Upgrades.Init builds.
    /// </summary>
    public void Init()
    {
        m_boxCollider = GetComponent<BoxCollider>();
        m_normalBoxColliderSize = m_boxCollider.size;
        m_crushingBoxColliderSize = m_boxCollider.size;
        // Only the height changes for crushing; width and depth stay the same.
        m_crushingBoxColliderSize.y = 1.5f;

        m_trailRendererStartTime = 0.0f;

        m_paused = false;

        m_isBlocked = false;

        m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();

        m_rigidBody = GetComponent<Rigidbody>();

        m_energyManager = GetComponent<EnergyManager>();

        m_upgrades = GetComponent<Upgrades>();

        m_trailRenderer = GetComponent<TrailRenderer>();
        m_trailRenderer.enabled = false;

        m_camera = GameObject.Find("Main Camera");

        m_animator = GetComponentInChildren<tk2dSpriteAnimator>();
        m_animator.AnimationCompleted = AnimationFinished;

        collected = 0;

        // On the first Init, EnergyManager has not found LevelManagement yet, so the GrayBatteries
        // call inside FALL does nothing.
        SetState(State.FALL);
        EnableWalkdust(false);

        RepositionBatteries();
        m_upgrades.Init(m_levelManagement);
        m_energyManager.Init();
        
    }


    /// <summary>
    /// When the appear clip ends, gravity turns on and the player falls only if still in
    /// BEAM_APPEAR. When the land clip ends, the walk or run loop starts. When the explode clip
    /// ends, the player goes to DEAD.
    /// </summary>
    private void AnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "Hendrik_Appear")
        {
            m_rigidBody.useGravity = true;

            if (state == State.BEAM_APPEAR)
            {
                SetState(State.FALL);
            }
        }

        else if (clip.name == "Hendrik_Land")
        {
            if (m_levelManagement.IsHardcoreLevel())
            {
                m_animator.Play("Hendrik_Run");
            }
            else
            {
                m_animator.Play("Hendrik_Walk");
            }
        }

        else if (clip.name == "Hendrik_Explode") {
            // hendrik is exploded, not visible anymore to player
            SetState(State.DEAD);
        }

    }

    private void RepositionBatteries()
    {
    }

    // basic running
    void Update()
    {
        // While paused, nothing runs here, including input, state work and the out-of-bounds
        // check.
        if (!m_paused)
        {
            // set zsorting
            GetComponentInChildren<ZSorting>().Sort();

            RepositionBatteries();

            m_objectToCrush = null;

            // Mouse Input test
             if (UICamera.hoveredObject && !UICamera.hoveredObject.GetComponent<UIRoot>()) {}
                else if (Input.GetMouseButtonDown(0))
                {
                    // Both axes snap to the nearest multiple of 5. For example, Floor((7.4 + 2.5)
                    // / 5) * 5 gives 5, 7.6 gives 10, and 2.5 rounds up to 5.
                    m_beamTarget = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    m_beamTarget.z = 0.0f;

                    // carefully round with 5 x offset and 5 y offset
                    m_beamTarget.x = (int) Math.Floor((m_beamTarget.x + 2.5f) / 5) * 5;
                    m_beamTarget.y = (int) Math.Floor((m_beamTarget.y + 2.5f) / 5) * 5;


                    // If there is no charged battery, or the state is EXPLODE, DEAD or CANON_IN,
                    // the no-battery marker is shown.
                    if (m_energyManager.IsBatteryCharged() && state != State.EXPLODE && state != State.DEAD && state != State.CANON_IN)
                    {
                        // Empty space or a non-ground object beams directly. A ground cell beams
                        // only when materialCrusher is at least 1; otherwise the ground marker is
                        // shown.
                        GameObject clickedObject = GetClickedGameObject();

                        if (clickedObject == null)
                        {
                            PerformBeam();
                        }
                        else {
                            Upgrades upgrades = GetComponent<Upgrades>();

                            IsGround isGround = clickedObject.GetComponent<IsGround>();
                            if (isGround)
                            {
                                if (upgrades.materialCrusher >= 1)
                                {
                                    // An inactive object is not marked, but the beam still
                                    // happens.
                                    if (clickedObject.activeSelf) {
                                        m_objectToCrush = clickedObject;
                                    }
                                    PerformBeam();
                                }
                                else
                                {
                                    DenyBeamNoWalk();
                                }
                            }
                            else
                            {
                                PerformBeam();
                            }
                        }
                    }
                    else {
                        DenyBeamNoBattery();
                    }
                }

            // States Section
            switch (state)
            {
                case State.WALK:
                    RaycastHit rayCastHit;





                    // The forward probe reaches 1.5 units, or 1.75 while blocked, so a player
                    // stopped at a wall does not flip between standing and walking.
                    float distanceMultiplicator = 1.5f;
                    if (m_isBlocked)
                    {
                        distanceMultiplicator = 1.75f;
                    }

                    bool rayHit = Physics.Linecast(transform.position, transform.position + Vector3.right * distanceMultiplicator, out rayCastHit);
                    if (rayHit && rayCastHit.collider.gameObject.GetComponent<IsGround>())
                    {
                        m_isBlocked = true;
                        m_animator.Play("Hendrik_Stand");
                        EnableWalkdust(false);
                        m_rigidBody.velocity = Vector3.zero;

                        if (rayCastHit.collider.gameObject.GetComponent<Fish>()) {
                            rayCastHit.collider.gameObject.GetComponent<Fish>().Scare();
                        }
                    }
                    else
                    {
                        // The walk or run clip restarts only on the frame the way clears.
                        if (m_isBlocked)
                        {
                            m_isBlocked = false;
                            
                            if (m_levelManagement.IsHardcoreLevel())
                            {
                                m_animator.Play("Hendrik_Run");
                            }
                            else {
                                m_animator.Play("Hendrik_Walk");
                            }
                        }
                        EnableWalkdust(true);

                        if (m_levelManagement.IsHardcoreLevel())
                        {
                            m_rigidBody.velocity = Vector3.right * hardcoreSpeed;
                        }
                        else
                        {
                            m_rigidBody.velocity = Vector3.right * speed;
                        }
                    }

                    // Ground or a fish below the feet counts as support; a miss or any other hit
                    // leads to the fall check.
                    rayHit = Physics.Linecast(transform.position, transform.position + Vector3.down * 2.5f, out rayCastHit);

                    if (!rayHit || rayHit && 
                        !rayCastHit.collider.gameObject.GetComponent<IsGround>() &&
                        !rayCastHit.collider.gameObject.GetComponent<Fish>()) {
                        // For example, with the last ground contact at 10.0 s, FALL starts on the
                        // first frame after 10.2 s.
                        if ( Time.time > m_lastGroundCollision + m_fallTriggerTime ) {
                            SetState(State.FALL);
                        }
                    }
                    break;

                case State.CRUSH:
                    // Sets the velocity each frame, holding the run at crushingSpeed.
                    m_rigidBody.velocity = Vector3.right * crushingSpeed;

                    if (transform.position.x >= m_crushingBorder)
                    {
                        collider.isTrigger = false;
                        m_boxCollider.size = m_normalBoxColliderSize;
                        SetState(State.FALL);
                    }
                    break;

                case State.DEAD:
                    // Waits until the clouds stop before hiding the player, moving it to the
                    // snapshot position and restarting the level.
                    if (!m_levelManagement.CloudsArePlaying())
                    {
                        gameObject.SetActive(false);


                        // restore old position, so the gameobject is in same state as before it got activated
                        transform.position = snapshot.position; 

                        m_levelManagement.RestartLevel();
                    }
                    break;
            }

            if (Time.time > m_trailRendererStartTime + m_trailRendererDuration)
            {
                m_trailRenderer.enabled = false;
            }

            bool rewinding = m_camera.GetComponent<CameraController>().state == CameraController.State.REWIND;

            Vector3 position = m_camera.GetComponent<Transform>().position;

            // The player explodes when below y -15 or more than 26.5 units left of the camera,
            // unless the camera rewinds. This check runs every frame, so EXPLODE is entered again
            // while the player stays out of bounds.
            if ( transform.position.y < -15.0f || transform.position.x < position.x - 26.5f ) {
                if ( ! rewinding )
                    SetState(State.EXPLODE);
            }
        }
    }

    private void PerformBeam() {
        m_energyManager.DischargeBattery();
        m_rigidBody.velocity = Vector3.zero;
        SetState(State.BEAM_DISAPPEAR);
    }

    /// <summary>
    /// Both deny methods put their marker at z -1 on the snapped target and play the same sound.
    /// </summary>
    private void DenyBeamNoBattery()
    {
        Vector3 position = m_beamTarget;
        position.z = -1;
        Instantiate(denyObject, position, new Quaternion());
        AudioController.Play("BeamDeny");
    }

    private void DenyBeamNoWalk() {
        Vector3 position = m_beamTarget;
        position.z = -1;
        Instantiate(denyGroundObject, position, new Quaternion());
        AudioController.Play("BeamDeny");
    }

    private GameObject GetClickedGameObject()
    {
        RaycastHit hit;
        // The ray goes through the snapped target rather than the cursor, so it picks whatever
        // sits at the grid point.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(m_beamTarget);

        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        if (Physics.Raycast(ray, out hit))
        {
            return hit.transform.gameObject;
        }


        return null;
    }

    /// <summary>
    /// Shows the collected count and replays the counter tween from its start.
    /// </summary>
    public void UpdateScores() {
        m_scoreCounter.GetComponent<UILabel>().text = "" + collected;

        m_counterTween.GetComponent<TweenScale>().ResetToBeginning();
        m_counterTween.GetComponent<TweenScale>().PlayForward();
    }


    /// <summary>
    /// When setSavepointPosition is true, the given position is stored; otherwise the current one
    /// is. The battery count, energy, physics flags and collectables are copied as they are now.
    /// </summary>
    public void CreateSnapshot(Vector3 position, bool setSavepointPosition)
    {
        
        snapshot.active = gameObject.activeSelf;
        
        // save last savepoint
        if(!setSavepointPosition)
            snapshot.position = transform.position;     // save last position
        else
            snapshot.position = position;

        snapshot.detectCollisions = m_rigidBody.detectCollisions;
        snapshot.isKinematic = m_rigidBody.isKinematic;

        snapshot.numberOfChargedBatteries = m_energyManager.GetNumberOfChargedBatteries();
        snapshot.energyAccumulation = m_energyManager.GetEnergyAccumulation();

        snapshot.collected = collected;
    }

    public void RestoreSnapshot()
    {
        meshRenderer.enabled = true;
        // Left inactive here; BeamInAfterDeath reactivates the player.
        gameObject.SetActive(false);

        transform.position = snapshot.position;

        m_rigidBody.detectCollisions = snapshot.detectCollisions;
        m_rigidBody.isKinematic = snapshot.isKinematic;

        // Count before energy: the count setter empties every slot above it, and the energy setter
        // then draws the partial slot on top.
        m_energyManager.SetNumberOfChargedBatteries(snapshot.numberOfChargedBatteries);
        m_energyManager.SetEnergyAccumulation(snapshot.energyAccumulation);

        collected = snapshot.collected;
        UpdateScores();
    }

    /// <summary>
    /// Restores the world, reactivates the player and the battery display, and beams the player in
    /// at the restored position.
    /// </summary>
    public void BeamInAfterDeath() {

        Savepoint.RestoreWorldSnapshot();

        gameObject.SetActive(true);
        m_levelManagement.ActivateBatteries(true);
        SetState(State.BEAM_APPEAR);
    }


    private void EnableWalkdust(bool _input)
    {
    }


    // collission dedection
    void OnCollisionStay(Collision collision)
    {
        // In WALK or LAND, ground contact only refreshes the time the fall check reads.
        if ( state == State.WALK || state == State.LAND)
        {
            if (collision.gameObject.GetComponent<IsGround>())
            {
                m_lastGroundCollision = Time.time;
            }
        }
        else if (state == State.FALL)
        {
            GameObject other = collision.gameObject;
            Vector3 otherPosition = other.GetComponent<Transform>().position;

            // Landing needs the other object's origin to be below the player's origin.
            if ( otherPosition.y < transform.position.y  ) {
                if (collision.gameObject.GetComponent<IsGround>())
                {
                    m_lastGroundCollision = Time.time;
                    SetState(State.WALK);
                }
            }
        }
    }

    /// <summary>
    /// Only a crush run reacts to triggers. A canon is checked first and takes the player;
    /// otherwise a crushable is exploded and hidden.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (state == State.CRUSH)
        {
            Canon canonScript = collider.gameObject.GetComponent<Canon>();
            Crushable crushableScript = collider.gameObject.GetComponent<Crushable>();

            if (canonScript)
            {
                canonScript.AbsorbPlayer(this, transform);
            }
            else if (crushableScript)
            {
                m_levelManagement.ShowCrushExplosion(crushableScript.transform.position, crushableScript.type);
                crushableScript.gameObject.SetActive(false);
            }
        }
    }

    // private classes

    struct Snapshot
    {
        /// <summary>
        /// Held by value in the snapshot field. CreateSnapshot writes it, and RestoreSnapshot and
        /// the DEAD branch of Update read it.
        /// </summary>
        public bool active;
        public Vector3 position;
        public bool detectCollisions;
        public bool isKinematic;
        public int numberOfChargedBatteries;
        public float energyAccumulation;
        public int collected;
    };
}
