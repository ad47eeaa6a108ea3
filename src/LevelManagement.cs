/*
 * Runs the level-playing scene. Start caps the frame rate, works out world boundaries from the
 * stage list and builds the object pools. It then looks up the UI objects, loads the awarding
 * scene additively, picks a level index (a draft level named in PlayerPrefs, or levelToLoad minus
 * one) and starts loading that level. Update acts as a state machine: ShowAwarding or the public
 * awarding flags start a cloud-cover animation, and each follow-up step waits until that animation
 * has stopped. When an additive level load completes, Update sets up music, background,
 * collectable count, the stage-name panel and the transition clouds. The static level index and
 * cutscene flags carry progress across full scene loads.
 */
using UnityEngine;

public class LevelManagement : MonoBehaviour
{
    public AudioController audioController;
    
    /// <summary>
    /// Prefab that CreateStartCloud and CreateEndCloud clone for every level they set up.
    /// </summary>
    public GameObject transitionCloud;
    /// <summary>
    /// Cleared in Start and by every additive load in LoadCurrentLevel. UpdateStartCloudTarget
    /// dereferences it, so it has to be assigned before a non-first load finishes.
    /// </summary>
    public GameObject currentlyUsedTransitionCloud;
    /// <summary>
    /// Starts as the prefab assigned in the inspector, which CreatePools clones. Start then
    /// overwrites it with the pooled clone, so CreatePools has to run before that reassignment.
    /// </summary>
    public GameObject player;
    public GameObject batteryTutorialLabel;
    public GameObject stageNamePanel;
    public GameObject loadingPanel;
    public GameObject pauseButton;
    public GameObject counter;
    /// <summary>
    /// Recomputed by CountCollectables each time a level load finishes, then passed to the awarding
    /// logic as the maximum score.
    /// </summary>
    public int maxCollectables;
    /// <summary>
    /// Screen-edge sprites whose alpha Update fades out every frame and raises when the player
    /// drops behind the camera. The bottom sprite always copies the top sprite's colour.
    /// </summary>
    public tk2dSprite deathCornerTop;
    public tk2dSprite deathCornerBottom;
    public GameObject batteryContainer;
    /// <summary>
    /// Filled in Start from every Battery component under batteryContainer, including inactive
    /// ones. Its order is the slot order that UpdateBatteryOffset uses.
    /// </summary>
    [HideInInspector]
    public GameObject[] batteries;

    /// <summary>
    /// Requests set from outside this class while the awarding scene is shown. Update handles at
    /// most one per frame, in this order: next level, replay, world select, buy menu. It resets
    /// each flag as it takes it.
    /// </summary>
    public bool LoadNextLevelFromAwarding;
    public bool ReplayLevelFromAwarding;
    public bool LoadWorldSelectFromAwarding;
    public bool LoadBuyMenuFromAwarding;

    /// <summary>
    /// Stays active until the first frame after the first level load is processed. Update then
    /// deactivates it and unloads unused assets.
    /// </summary>
    public GameObject dummyExplosions;

    public GameObject cloudExplosion;
    public GameObject documentsExplosion;
    public GameObject landingDust;
    public GameObject metalExplosion;
    public GameObject playboxExplosion;
    public GameObject stoneExplosion;
    public GameObject puffExplosion;

    // Pools
    private GameObject[] m_cloudExplosionPool;
    /// <summary>
    /// Pools filled once by CreatePools. The player, cloud and dust pools hold one instance each,
    /// and each crush-explosion pool holds five.
    /// </summary>
    private GameObject[] m_documentsExplosionPool;
    private GameObject[] m_dustPool;
    private GameObject[] m_metalExplosionPool;
    private GameObject[] m_playboxExplosionPool;
    private GameObject[] m_playerPool;
    private GameObject[] m_stoneExplosionPool;
    private GameObject[] m_puffExplosionPool;

    /// <summary>
    /// Found on the first completed level load, by the names "Logic" and "Awarding" inside the
    /// additively loaded awarding scene.
    /// </summary>
    private Awarding m_awarding;
    private GameObject m_awardingScene;
    private Animation m_cloudBlende;
    private GameObject m_scoreCounter;
    private GameObject m_scoreMaxCounter;
    private PauseMenu m_pauseMenu;
    /// <summary>
    /// Pending-transition flags. Each is set together with a cloud animation and consumed by Update
    /// once that animation stops.
    /// </summary>
    private bool m_showAwarding;
    private bool m_hideAwarding;
    private bool m_loadLevelSelectMenu;
    private bool m_loadBuyMenu;
    private GameObject m_background;
    /// <summary>
    /// Last music ID requested while music was enabled. It lets PlayMusic skip restarting the track
    /// that is already playing.
    /// </summary>
    private string m_currentMusicAudioID = string.Empty;

    /// <summary>
    /// Set by LoadCurrentLevel and polled by Update. It is nulled after completion has been
    /// handled, so the setup runs once per load.
    /// </summary>
    private AsyncOperation m_loadLevelOperation;

    /// <summary>
    /// True from the start of an additive load until Update has processed its completion. While
    /// true it suppresses the death-corner check and the dummy-explosion cleanup.
    /// </summary>
    private bool m_firstUpdate;
    private bool m_paused;
    /// <summary>
    /// Set when a level finishes loading and cleared by ShowPlayer, so the death corner cannot
    /// appear before the player has been placed.
    /// </summary>
    private bool m_deathCornerBlocked;

    private GameObject m_mainCamera;
    private GameObject m_awardingSceneCamera;

    private LevelDescription[] m_levelDescriptions;
    private GameObject m_sceneLabel;
    private GameObject m_crusherLabel;
    private GameObject m_chargeLabel;
    private GameObject m_batteryLabel;
    private GameObject m_development;
    private GameObject m_fpsLabel;
    private float m_lastFPSUpdate;
    private int m_fpsCounter;
    /// <summary>
    /// Zero-based index into m_levelDescriptions. Being static, it keeps its value across scene
    /// loads.
    /// </summary>
    public static int m_currentLevel;
    /// <summary>
    /// When true, Start skips draft mode and LoadCurrentLevel skips the start cutscene, then clears
    /// the flag.
    /// </summary>
    public static bool IgnoreStartCutscene;
    /// <summary>
    /// Camera height that CreateStartCloud uses for the camera's start position.
    /// </summary>
    private float verticalCamPos = 12.5f;

    /// <summary>
    /// Cumulative level counts. For example, with 10 levels in world 1 and 12 in world 2,
    /// endOfWorld1 is 10 and endOfWorld2 is 22. Index endOfWorld1 - 1 (9) is then the last level of
    /// world 1, and index 10 is the first level of world 2.
    /// </summary>
    private int endOfWorld1;
    private int endOfWorld2;
    private int endOfWorld3;
    private int endOfWorld4;

    #region Public methods

    /// <summary>
    /// One-based: Start loads index levelToLoad - 1, so a value of 3 loads index 2.
    /// LoadCurrentLevel and LoadNextLevel store current index + 1 here before switching to a
    /// cutscene scene, so that when this scene starts again it resumes at that level.
    /// </summary>
    public static int levelToLoad = 0; //Level to load, set from the LevelSelect Menu
    void Start()
    {
        // vSync is turned off so that the 60 fps target takes effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        endOfWorld1 = StageList.numberOfLevelsWorld1;
        endOfWorld2 = endOfWorld1 + StageList.numberOfLevelsWorld2;
        endOfWorld3 = endOfWorld2 + StageList.numberOfLevelsWorld3;
        endOfWorld4 = endOfWorld3 + StageList.numberOfLevelsWorld4;

        m_lastFPSUpdate = 0f;
        LoadNextLevelFromAwarding = false;
        ReplayLevelFromAwarding = false;
        LoadWorldSelectFromAwarding = false;
        LoadBuyMenuFromAwarding = false;

        // The battery slots are the Battery objects under the container.
        batteries = System.Array.ConvertAll(batteryContainer.GetComponentsInChildren<Battery>(true), battery => battery.gameObject);

        // The stage list has to exist before anything indexes it, and the pools have to exist
        // before GetPoolObject reads m_playerPool further down.
        LoadStageList();
        PreloadResources();
        CreatePools();

        // GameObject.Find returns only active objects, so these scene objects must be active when
        // Start runs.
        m_pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
        m_cloudBlende = GameObject.Find("CloudBlende").GetComponent<Animation>();
        m_cloudBlende.Play("SetIn");

        m_development = GameObject.Find("Development");

        m_sceneLabel = GameObject.Find("SceneLabel");
        m_crusherLabel = GameObject.Find("CrusherUpgradeLabel");
        m_chargeLabel = GameObject.Find("ChargeUpgradeLabel");
        m_batteryLabel = GameObject.Find("BatteryUpgradeLabel");
        m_fpsLabel = GameObject.Find("FPSLabel");
        // Without the development GUI flag the panel is destroyed. Update touches m_development
        // only when that flag is set.
        if (!Settings.GetDevelopmentGUIFlag())
        {
            Destroy(m_development);
        }
        m_background = GameObject.Find("BackgroundFrameworkMain");
        m_scoreCounter = GameObject.Find("ScoreCounter");
        m_scoreMaxCounter = GameObject.Find("ScoreMax");

        currentlyUsedTransitionCloud = null;

        m_firstUpdate = true;
        m_paused = false;

        // The awarding scene is loaded additively here. Its objects are looked up by name when the
        // first level load completes.
        Application.LoadLevelAdditive("Awarding_02");
        m_showAwarding = false;
        m_hideAwarding = false;
        m_loadLevelSelectMenu = false;
        m_loadBuyMenu = false;

        // The single player instance is still inactive after CreatePools, so the search returns
        // it. Activating it here lets its components initialise before it is hidden again on level
        // load.
        player = GetPoolObject(m_playerPool);
        player.SetActive(true);
        for (int i = 0; i < batteries.Length; i++)
        {
            batteries[i].GetComponent<BatteryFollow>().target = player.transform;
        }
        // Batteries stay hidden until ShowPlayer reveals them with the player.
        ActivateBatteries(false);

        // Check if the next level has to be a draft level
        if ((PlayerPrefs.GetInt("DraftMode") == 1) && !IgnoreStartCutscene)
        {
			// Resetting the flag makes a draft request apply to one start only.
			PlayerPrefs.SetInt("DraftMode", 0);
			string draftLevelName = PlayerPrefs.GetString("DraftLevelName");

            // Creates the audio controller if none exists and keeps it alive across later scene
            // loads.
            if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                AudioController ac = Instantiate(audioController) as AudioController;
                DontDestroyOnLoad(ac.gameObject);
            }

            // Matches the draft name against scene names. If nothing matches, m_currentLevel keeps
            // whatever static value it already had.
            for (int i = 0; i < m_levelDescriptions.Length; i++)
            {
                if (m_levelDescriptions[i].name == draftLevelName)
                {
                    m_currentLevel = i;
                    break;
                }
            }
            
            LoadCurrentLevel();
        }
        else
        {
            // Load the next level here
            m_currentLevel = levelToLoad - 1;
            LoadCurrentLevel();
        }
	}

    /// <summary>
    /// Returns the zero-based index, not the one-based levelToLoad.
    /// </summary>
    public int currentLevel()
    {
        return m_currentLevel;
    }

    public Animation CloudBlende()
    {
        return m_cloudBlende;
    }

    /// <summary>
    /// Builds a fresh description list on every call and scans all of it. It returns true if any
    /// entry's name equals sceneName.
    /// </summary>
    public static bool IsSceneInStageList( string sceneName )
    {
        bool level = false;
        LevelDescription[] levelDescriptions = StageList.getLevelDescriptions(Settings.GetDevelopmentLevelsFlag());
        foreach (LevelDescription levelDescription in levelDescriptions)
        {
            if (levelDescription.name == sceneName)
            {
                level = true;
            }
        }
        return level;
    }

    #endregion


    #region Private methods


    /// <summary>
    /// Loads lazily, so the getters below still work if they are called before Start.
    /// </summary>
    private void LoadStageList()
    {
        if (m_levelDescriptions == null)
        {
            m_levelDescriptions = StageList.getLevelDescriptions(Settings.GetDevelopmentLevelsFlag());
        }

    }

    /// <summary>
    /// Finds the first HintTag in the scene, detaches its follow target and blanks its label. It
    /// then deactivates every ActivateTrigger so no hint can fire again.
    /// </summary>
    public void ClearHints()
    {
        HintTag hintTag = GameObject.FindObjectOfType<HintTag>();
        hintTag.GetComponent<UIFollowTarget>().Init(null);

        UILabel label = hintTag.GetComponent<UILabel>();
        label.text = string.Empty;

        ActivateTrigger[] activateTriggers = GameObject.FindObjectsOfType<ActivateTrigger>();
        foreach (ActivateTrigger activateTrigger in activateTriggers)
        {
            activateTrigger.SetActive(false);
        }
    }

    /// <summary>
    /// True only when a next level exists, it names a non-empty upgrade key, and that key is not
    /// stored in PlayerPrefs as a nonzero value. A key that is missing or stored as 0 counts as not
    /// yet earned.
    /// </summary>
    public bool HasNextLevelUpgrade()
    {
        int nextLevelIndex = m_currentLevel + 1;
        if (nextLevelIndex >= m_levelDescriptions.Length)
        {
            return false;
        }

        string upgrade = m_levelDescriptions[nextLevelIndex].upgrade;
        if (upgrade == string.Empty)
        {
            return false;
        }

        if (PlayerPrefs.HasKey(upgrade) && (PlayerPrefs.GetInt(upgrade) != 0))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the next level's upgrade key, or an empty string when the current level is the last
    /// one.
    /// </summary>
    public string GetNextLevelUpgrade()
    {
        int nextLevelIndex = m_currentLevel + 1;
        if (nextLevelIndex >= m_levelDescriptions.Length)
        {
            return string.Empty;
        }

        return m_levelDescriptions[nextLevelIndex].upgrade;
    }

    public LevelDescription[] LevelDescriptions()
    {
        return m_levelDescriptions;
    }

    /// <summary>
    /// These development getters reload the stage list if needed and read the current level's
    /// configured values.
    /// </summary>
    public int GetDevelopmentLevelBatteries()
    {
        LoadStageList();
        return m_levelDescriptions[m_currentLevel].batteries;
    }

    public int GetDevelopmentChargingLevel()
    {
        LoadStageList();
        return m_levelDescriptions[m_currentLevel].chargingLevel;
    }

    public int GetDevelopmentCrusher()
    {
        LoadStageList();
        return m_levelDescriptions[m_currentLevel].crusher;
    }

    /// <summary>
    /// Out-of-range indices (for example -1) return false instead of indexing the array.
    /// </summary>
    public bool IsHardcoreLevel()
    {
        LoadStageList();
        if ((m_currentLevel < 0) || (m_currentLevel >= m_levelDescriptions.Length))
        {
            return false;
        }

        return m_levelDescriptions[m_currentLevel].hardcore;
    }

    /// <summary>
    /// Moves the camera back to x = 0 and keeps its height and depth. m_mainCamera is only set once
    /// a level has loaded.
    /// </summary>
    public void ResetCamera()
    {
        Vector3 cameraPosition = m_mainCamera.transform.position;
        m_mainCamera.transform.position = new Vector3(0.0f, cameraPosition.y, cameraPosition.z);
    }

    public bool CloudsArePlaying()
    {
        return m_cloudBlende.isPlaying;
    }

    public void SetInClouds()
    {
        m_cloudBlende.Play("SetIn");
    }

    /// <summary>
    /// When enabling, the offsets are recomputed before Appear so the batteries start from their
    /// correct slots.
    /// </summary>
    public void ActivateBatteries(bool active)
    {
        batteryContainer.SetActive(active);
        if (active)
        {
            UpdateBatteryOffset();
            for (int i = 0; i < batteries.Length; i++)
            {
                batteries[i].GetComponent<BatteryFollow>().Appear();
            }
        }
    }

    /// <summary>
    /// Centres the player's battery count around the player, spaced 1.8 apart and 4 units above.
    /// With 3 batteries the offsets are 0 - 1.8 = -1.8, then 0, then 1.8. With 2 they are -0.9 and
    /// 0.9. Slots beyond the count are deactivated.
    /// </summary>
    public void UpdateBatteryOffset()
    {
        float offset = 1.8f;
        int batteryCount = player.GetComponent<Upgrades>().batteries;

        for (int i = 0; i < batteries.Length; i++)
        {
            if (i < batteryCount) {
                batteries[i].SetActive(true);
                BatteryFollow batteryFollow = batteries[i].GetComponent<BatteryFollow>();
                batteryFollow.offsetX = (i * offset) - ((batteryCount - 1) * (offset / 2.0f));
                batteryFollow.offsetY = 4.0f;
            } else {
                batteries[i].SetActive(false);
            }
        }
    }

	/// <summary>
	/// Starts the cloud cover and flags the request. Update then calls ActivateAwarding every frame
	/// until the clouds stop.
	/// </summary>
	public void ShowAwarding()
    {
        MoveInClouds();
        m_showAwarding = true;
	}

    public void MoveInClouds()
    {
        // The overlay is activated first because the clip cannot play on an inactive object.
        m_cloudBlende.gameObject.SetActive(true);
        m_cloudBlende.Play("MoveIn");
    }

    public void MoveOutClouds()
    {
        m_cloudBlende.Play("MoveOut");
    }
    
    public void MoveOutCloudsWithEvent()
    {
        m_cloudBlende.Play("MoveOutWithEvent");
    }
    #endregion

    #region Private methods

    void PreloadResources()
    {
    }

    /// <summary>
    /// Fills the first amount slots of container with inactive clones whose emitters are disabled,
    /// parented under ObjectsPool. container must have at least amount slots.
    /// </summary>
    private void CreateExplosionPool(GameObject original, GameObject[] container, int amount)
    {
        GameObject everyObjectsPool = GameObject.Find("ObjectsPool");
        for (int i = 0; i < amount; i++)
        {
            GameObject instance = Instantiate(original) as GameObject;
            instance.SetActive(false);
            var emitter = instance.particleEmitter;
            emitter.enabled = false;
            container[i] = instance;
            instance.transform.parent = everyObjectsPool.transform;
        }
    }

    private void CreatePools()
    {
        // Every pooled instance is parented under this object. A scene object named ObjectsPool
        // must therefore exist and be active.
        GameObject everyObjectsPool = GameObject.Find("ObjectsPool");

        {
            m_playerPool = new GameObject[1];
            GameObject instance = Instantiate(player) as GameObject;
            instance.SetActive(false);
            instance.transform.parent = everyObjectsPool.transform;
            // Renaming the clone to "Player" keeps the clone suffix out of its name.
            instance.name = "Player";
            m_playerPool[0] = instance;
        }

        {
            m_cloudExplosionPool = new GameObject[1];
            GameObject instance = Instantiate(cloudExplosion) as GameObject;
            instance.SetActive(false);
            instance.transform.parent = everyObjectsPool.transform;
            m_cloudExplosionPool[0] = instance;
        }

        {
            m_dustPool = new GameObject[1];
            GameObject instance = Instantiate(landingDust) as GameObject;
            instance.SetActive(false);
            instance.transform.parent = everyObjectsPool.transform;
            m_dustPool[0] = instance;
        }

        {
            m_documentsExplosionPool = new GameObject[5];
            CreateExplosionPool(documentsExplosion, m_documentsExplosionPool, 5);
        }

        {
            m_metalExplosionPool = new GameObject[5];
            CreateExplosionPool(metalExplosion, m_metalExplosionPool, 5);
        }

        {
            m_playboxExplosionPool = new GameObject[5];
            CreateExplosionPool(playboxExplosion, m_playboxExplosionPool, 5);
        }

        {
            m_stoneExplosionPool = new GameObject[5];
            CreateExplosionPool(stoneExplosion, m_stoneExplosionPool, 5);
        }

        {
            m_puffExplosionPool = new GameObject[5];
            CreateExplosionPool(puffExplosion, m_puffExplosionPool, 5);
        }
    }

    /// <summary>
    /// Returns the first inactive instance, or null when every instance is active. An instance
    /// becomes reusable once something deactivates it.
    /// </summary>
    private GameObject GetPoolObject(GameObject[] container)
    {
        GameObject instance = null;
        for (int i = 0; i < container.Length; i++)
        {
            if (!container[i].activeSelf)
            {
                instance = container[i];
                break;
            }
        }
        return instance;
    }

    public void SetCollectedForAwarding(int collected)
    {
        m_awarding.SetCollected(collected);
    }

    /// <summary>
    /// Resets the player for a new start at position: controller and energy reset, physics on,
    /// velocity zero, batteries shown. It also lifts the death-corner block.
    /// </summary>
    public GameObject ShowPlayer(Vector3 position)
    {
        // Unity's object truth test, so nothing happens when no player exists.
        if (player)
        {
            m_deathCornerBlocked = false;
            player.SetActive(true);
            player.transform.position = position;
            player.GetComponent<PlayerController>().Init();
            player.GetComponent<EnergyManager>().Init();
            player.GetComponent<Rigidbody>().isKinematic = false;
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            ActivateBatteries(true);
        }
        return player;
    }

    /// <summary>
    /// The dust pool holds one instance, so a request made while that instance is still active
    /// shows nothing.
    /// </summary>
    public void ShowLandingDust(Vector3 position)
    {
        GameObject instance = GetPoolObject(m_dustPool);
        if (instance)
        {
            instance.SetActive(true);
            instance.transform.position = position;
            instance.particleSystem.Play();
        }
    }

    public void ShowCloudExplosion(Vector3 position)
    {
        GameObject instance = GetPoolObject(m_cloudExplosionPool);
        if (instance)
        {
            instance.SetActive(true);
            instance.transform.position = position;
            instance.particleSystem.Play();
        }
    }

    /// <summary>
    /// The sound plays even when no pooled explosion is free. A type not listed in the switch gives
    /// neither sound nor effect.
    /// </summary>
    public void ShowCrushExplosion(Vector3 position, Crushable.Type type)
    {
        GameObject instance = null;
        switch (type)
        {
            case Crushable.Type.DOCUMENTS:
                instance = GetPoolObject(m_documentsExplosionPool);
                AudioController.Play("CrushPaper");
                break;
            case Crushable.Type.METAL:
                instance = GetPoolObject(m_metalExplosionPool);
                AudioController.Play("CrushMetal");
                break;
            case Crushable.Type.PLAYBLOCK:
                instance = GetPoolObject(m_playboxExplosionPool);
                AudioController.Play("CrushPlayBlock");
                break;
            case Crushable.Type.STONE:
                AudioController.Play("CrushStone");
                instance = GetPoolObject(m_stoneExplosionPool);
                break;
            case Crushable.Type.PUFF:
                AudioController.Play("CrushPuff");
                instance = GetPoolObject(m_puffExplosionPool);
                break;
        }

        if (instance)
        {
            instance.SetActive(true);
            instance.transform.position = position;

            // Children may have been deactivated by an earlier use, so they are switched back on
            // before emitting.
            foreach (Transform child in instance.transform)
            {
                child.gameObject.SetActive(true);
            }

            // The root emitter was disabled when the pool was built, so it is enabled before Emit.
            var emitter = instance.particleEmitter;
            emitter.enabled = true;
            emitter.Emit();
            ParticleEmitter[] childEmitters = instance.GetComponentsInChildren<ParticleEmitter>();
            for (int i = 0; i < childEmitters.Length; i++)
            {
                childEmitters[i].gameObject.SetActive(true);
                childEmitters[i].enabled = true;
                childEmitters[i].Emit();
            }
        }
    }

    /// <summary>
    /// Counts one frame per call. Once at least a second has passed since the last refresh, it
    /// shows the count and resets it, so 58 calls in that second display "FPS: 58". The labels
    /// refresh only while a player exists.
    /// </summary>
    private void updateDevelopmentInfo()
    {
        // Increase the FPS-Counter
        m_fpsCounter++;

        if (m_sceneLabel)
        {
            // Update the Scene-Label
            m_sceneLabel.GetComponent<GUIText>().text = "Scene: " +  m_levelDescriptions[m_currentLevel].name;
            if ( player )
            {
                // Update the Player-Infos
                m_crusherLabel.GetComponent<GUIText>().text = "Crusher: " + player.GetComponent<Upgrades>().materialCrusher;
                m_chargeLabel.GetComponent<GUIText>().text = "Charge: " + player.GetComponent<Upgrades>().chargingLevel ;
                m_batteryLabel.GetComponent<GUIText>().text = "Batteries: " + player.GetComponent<Upgrades>().batteries;

                // Update the FPS-Info
                if (Time.time >= (m_lastFPSUpdate + 1f))
                {
                    m_fpsLabel.GetComponent<GUIText>().text = "FPS: " + m_fpsCounter;
                    m_lastFPSUpdate = Time.time;
                    m_fpsCounter = 0;

                }
            }
        }
    }

    public void UnlockNextLevels()
	{
        // Unlock the next level
		int nextLevel = m_currentLevel + 1;
        // Stores, per world key ("UnlockedLevel" + languageKey), the highest world-level number
        // reached, and only ever raises it. For example, if the next level's number is 4, a stored
        // 2 becomes 4 and a stored 6 stays 6.
        if (nextLevel < m_levelDescriptions.Length)
        {
            string unlockKey = "UnlockedLevel" + m_levelDescriptions[nextLevel].languageKey;
            if (PlayerPrefs.GetInt(unlockKey) < m_levelDescriptions[nextLevel].worldLevelNumber)
            {
                PlayerPrefs.SetInt(unlockKey, m_levelDescriptions[nextLevel].worldLevelNumber);
            }
        }
        // Written even when nextLevel is past the last level. The prefs are saved to disk before
        // the cloud save call.
        PlayerPrefs.SetInt("LastPlayedLevel", nextLevel);
        PlayerPrefs.Save();

        // If playerprefs are to be saved, do it here because it's a good spot to save progress
        GoogleCloud.SavePlayerPrefsToGoogleCloud();
    }

    /// <summary>
    /// If the level has a start cutscene and it is not being skipped, the cutscene scene replaces
    /// this one and levelToLoad remembers the level. Otherwise an additive async load starts and
    /// Update handles its completion.
    /// </summary>
    void LoadCurrentLevel(bool asynchronously = true)
	{
		if (!IgnoreStartCutscene && m_levelDescriptions [m_currentLevel].cutsceneStart != string.Empty) {
            levelToLoad = m_currentLevel + 1;
			Application.LoadLevel( m_levelDescriptions[m_currentLevel].cutsceneStart );
		}  else {
            IgnoreStartCutscene = false;
            // Reset the current transition image
            currentlyUsedTransitionCloud = null;
            m_firstUpdate = true;

            m_loadLevelOperation = Application.LoadLevelAdditiveAsync(m_levelDescriptions[m_currentLevel].name);
        }
	}
    
    /// <summary>
    /// Hands control to the camera's rewind state. No scene is reloaded here.
    /// </summary>
    public void RestartLevel() {
        m_mainCamera.GetComponent<CameraController>().SetTarget(player);
        m_mainCamera.GetComponent<CameraController>().state = CameraController.State.REWIND;
    }

    /// <summary>
    /// Purchase gates. Finishing the last level of a world needs the full pack, that world's pack
    /// or a sneak peek. Finishing the first level of the next world needs the full pack or that
    /// world's pack. With endOfWorld1 = 10, leaving index 9 checks the sneak peek and leaving index
    /// 10 does not. A blocked player is sent to the purchase scene, with the menu name it should
    /// return to.
    /// </summary>
    public void LoadNextLevel()
    {
        if (m_currentLevel == endOfWorld1 - 1 &&
            !BillingManager.IsPurchased("iap_complete_secret_of_the_wind") &&
            !BillingManager.IsPurchased("iap_world_2") &&
            !BillingManager.HasSneakPeak2())
        {
            BuyLevelPack.menuToLoad = "LevelselectStone";
            Application.LoadLevel("LevelPack");
            return;
        }
        else if (m_currentLevel == endOfWorld1 &&
            !BillingManager.IsPurchased("iap_complete_secret_of_the_wind") &&
            !BillingManager.IsPurchased("iap_world_2"))
        {
            BuyLevelPack.menuToLoad = "LevelselectPlayground";
            Application.LoadLevel("LevelPack");
            return;
        }
        else if (m_currentLevel == endOfWorld2 - 1 &&
            !BillingManager.IsPurchased("iap_complete_secret_of_the_wind") &&
            !BillingManager.IsPurchased("iap_world_3") &&
            !BillingManager.HasSneakPeak3())
        {
            BuyLevelPack.menuToLoad = "LevelselectPlayground";
            Application.LoadLevel("LevelPack");
            return;
        }
        else if (m_currentLevel == endOfWorld2 &&
            !BillingManager.IsPurchased("iap_complete_secret_of_the_wind") &&
            !BillingManager.IsPurchased("iap_world_3"))
        {
            BuyLevelPack.menuToLoad = "LevelselectDocuments";
            Application.LoadLevel("LevelPack");
            return;
        }
        else if (m_currentLevel == endOfWorld3 - 1 &&
            !BillingManager.IsPurchased("iap_complete_secret_of_the_wind") &&
            !BillingManager.IsPurchased("iap_world_4") &&
            !BillingManager.HasSneakPeak4())
        {
            BuyLevelPack.menuToLoad = "LevelselectDocuments";
            Application.LoadLevel("LevelPack");
            return;
        }
        else if (m_currentLevel == endOfWorld3 &&
            !BillingManager.IsPurchased("iap_complete_secret_of_the_wind") &&
            !BillingManager.IsPurchased("iap_world_4"))
        {
            BuyLevelPack.menuToLoad = "LevelselectSecrets";
            Application.LoadLevel("LevelPack");
            return;
        }


        // In the next level now
        m_currentLevel++;

        // Past the last level, play wraps around to index 0.
        if ( m_currentLevel >= m_levelDescriptions.Length )
        {
            m_currentLevel = 0;
        }

        // Load next Level
        if (m_currentLevel > 0 && m_levelDescriptions[m_currentLevel-1].cutsceneEnd != string.Empty) {
            // The end cutscene belongs to the level just finished (index - 1). After a wrap to 0
            // it is skipped and level 0 loads directly.
            levelToLoad = m_currentLevel + 1;
            Application.LoadLevel( m_levelDescriptions[m_currentLevel-1].cutsceneEnd );
        } else {
            LoadCurrentLevel();
        }
    }

    /// <summary>
    /// Destroys every active root object except audio objects, audio controllers, the listed
    /// service objects and the framework roots named below. Child objects are skipped because
    /// destroying their roots removes them. Unused assets are then unloaded and a collection is
    /// forced.
    /// </summary>
    void DestroyAllLevelObjects()
    {
        Object[] objects = FindObjectsOfType(typeof(GameObject));
        foreach (Object obj in objects)
        {
            GameObject gameObj = (GameObject)obj;
            AudioObject audioObject = gameObj.GetComponent<AudioObject>();
            // Don't destroy audio objects
            if (audioObject)
            {
                continue;
            }
            // Don't destroy other audio controller
            AudioController audioController = gameObj.GetComponent<AudioController>();
            if (audioController)
            {
                continue;
            }

            // Persistent service and plugin objects are matched by exact name, or by a name
            // fragment for one family, and left alone.
            if ((gameObj.name == "AndroidInAppPurchaseManager") ||
                (gameObj.name == "SPFacebook") ||
                (gameObj.name == "UnityFacebookSDKPlugin") ||
                (gameObj.name == "BackButtonHandler") ||
                (gameObj.name == "AndroidNotificationManager") ||
                (gameObj.name.Contains("GooglePlay")) ||
                (gameObj.name == "ImmersiveMode"))
            {
                continue;
            }

            Transform t = gameObj.GetComponent<Transform>();
            // Only destroy the rootObjects if not the framweork is cleared (e.g. level frame)
            if (t.name != "LevelFrame"
                && t.name != "Development"
                && t.name != "New Game Object"
                && t.name != "Awarding"
                && t == t.root)
            {
                Destroy(gameObj);
            }
        }
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Uses the same filter as DestroyAllLevelObjects, without the AudioObject exemption. Root
    /// objects are destroyed only if their x position is below -50.
    /// </summary>
    public void DestroyAllObjectsBehind()
    {
        Object[] objects = FindObjectsOfType(typeof(GameObject));
        foreach (Object obj in objects)
        {
            GameObject gameObj = (GameObject)obj;
            Transform t = gameObj.GetComponent<Transform>();

            // Don't destroy other audio controller
            AudioController audioController = gameObj.GetComponent<AudioController>();
            if (audioController)
            {
                continue;
            }

            if ((gameObj.name == "AndroidInAppPurchaseManager") ||
                (gameObj.name == "SPFacebook") ||
                (gameObj.name == "UnityFacebookSDKPlugin") ||
                (gameObj.name == "BackButtonHandler") ||
                (gameObj.name == "AndroidNotificationManager") ||
                (gameObj.name.Contains("GooglePlay")) ||
                (gameObj.name == "ImmersiveMode"))
            {
                continue;
            }

            // Only destroy the rootObjects if not the framweork is cleared (e.g. level frame)
            if (t.name != "LevelFrame"
                && t.name != "Development"
                && t.name != "New Game Object"
                && t.name != "Awarding"
                && t == t.root)
            {
                if( t.position.x < -50 ) Destroy(gameObj);
            }
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// With a StartPoint in the level, the current cloud goes into DELIVER and heads for it.
    /// Otherwise it goes into AWARDING and heads for the TapPoint, which must then exist.
    /// </summary>
    void UpdateStartCloudTarget()
    {
        GameObject startPoint = GameObject.Find("StartPoint");
        if (startPoint)
        {
            Vector3 startPosition = startPoint.GetComponent<Transform>().position;

            TransitionCloud transCloud = currentlyUsedTransitionCloud.GetComponent<TransitionCloud>();
            transCloud.SetState(TransitionCloud.State.DELIVER);
            transCloud.target = startPosition;
        }
        else
        {
            // Move to TAP Point
            GameObject tapPoint = GameObject.Find("TapPoint");
            Vector3 tapPosition = tapPoint.GetComponent<Transform>().position;

            TransitionCloud transCloud = currentlyUsedTransitionCloud.GetComponent<TransitionCloud>();
            transCloud.SetState(TransitionCloud.State.AWARDING);
            transCloud.target = tapPosition;        
        }
    }

    /// <summary>
    /// Spawns the start cloud 15 units left of StartPoint and sets it to deliver to that point. It
    /// stores the camera and starts it at the start point's x, verticalCamPos and z = -5.
    /// StartPoint must exist here.
    /// </summary>
    void CreateStartCloud()
    {
        GameObject startPoint = GameObject.Find("StartPoint");
        Vector3 startPosition = startPoint.GetComponent<Transform>().position;

        GameObject startCloud = Instantiate(transitionCloud, startPosition, new Quaternion()) as GameObject;
        startCloud.GetComponent<Transform>().position = startPosition + Vector3.left * 15;
        startCloud.name = "StartCloud";
        TransitionCloud transCloud = startCloud.GetComponent<TransitionCloud>();
        transCloud.SetState(TransitionCloud.State.DELIVER);
        transCloud.target = startPosition;

        m_mainCamera = GameObject.Find("Main Camera");
        CameraController cameraCtrl = m_mainCamera.GetComponent<CameraController>();
        cameraCtrl.SetStartPosition( new Vector3(startPosition.x, verticalCamPos, -5.0f) );
        cameraCtrl.StartLevel();
    }

    /// <summary>
    /// Places a waiting cloud at EndPoint and removes the marker object. Levels without an EndPoint
    /// get no end cloud.
    /// </summary>
    void CreateEndCloud()
    {
        GameObject endPoint = GameObject.Find("EndPoint");
        if (endPoint)
        {
            GameObject endCloud = Instantiate(transitionCloud, endPoint.GetComponent<Transform>().position, new Quaternion()) as GameObject;
            endCloud.name = "EndCloud";
            TransitionCloud transCloud = endCloud.GetComponent<TransitionCloud>();
            transCloud.SetState(TransitionCloud.State.WAITING);
            Destroy(endPoint);
        }
    }

    /// <summary>
    /// Moves the level's Background material onto the persistent background while keeping the
    /// current scroll offset of _MainTex, so the scroll does not jump. The level's own background
    /// object is then destroyed.
    /// </summary>
    void ReplaceBackground()
    {
        Background newBackground = (Background)FindObjectOfType(typeof(Background));
        if (newBackground)
        {
            Vector2 currentTextureOffset = m_background.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex");

            m_background.GetComponent<MeshRenderer>().material = newBackground.GetComponent<MeshRenderer>().material;
            m_background.GetComponent<MeshRenderer>().material.SetTextureOffset("_MainTex", currentTextureOffset);

            Destroy(newBackground.gameObject);
        }
    }

    public void PlayLevelMusic()
    {
        PlayMusic(m_levelDescriptions[m_currentLevel].music);
    }

    /// <summary>
    /// With music disabled, nothing is played or recorded. A later call made after music is enabled
    /// will therefore start the track.
    /// </summary>
    void PlayMusic(string audioID)
    {
        if (AudioController.IsMusicEnabled())
        {
            if (m_currentMusicAudioID != audioID)
            {
                AudioController.PlayMusic(audioID);
            }
            m_currentMusicAudioID = audioID;
        }
    }

    /// <summary>
    /// Disables the pause button's collider while paused. It then walks every active GameObject,
    /// except those under a root tagged PauseMenu, and freezes or resumes each known component
    /// type.
    /// </summary>
    public void Pause(bool pause)
    {
        // Set the PauseFlag
        pauseButton.collider.enabled = !pause;
        m_paused = pause;
        // Iterate through all objects
        GameObject[] objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject gameObj in objects)
        {
            // Ignore Pausemenu-Elements
            if (gameObj.transform.root.tag == "PauseMenu")
            {
                continue;
            }

            // Pause Animations
            Animation animation = gameObj.GetComponent<Animation>();
            if (animation)
            {
                foreach (AnimationState animationState in animation)
                {
                    if (m_paused)
                    {
                        animationState.speed = 0.0f;
                    }
                    else
                    {
                        // On resume, animations restore their custom StartAnimationWithOffset
                        // speed, or 1 when there is none.
                        StartAnimationWithOffset startOffset = gameObj.GetComponent<StartAnimationWithOffset>();
                        if (startOffset)
                        {
                            animationState.speed = startOffset.speed;
                        }
                        else
                        {
                            animationState.speed = 1.0f;
                        }

                    }
                }

            }

            // Animator speed
            Animator animator = gameObj.GetComponent<Animator>();
            if (animator)
            {
                if (m_paused)
                {
                    animator.speed = 0.0f;
                }
                else
                {
                    animator.speed = 1.0f;
                }
            }

            // Aggressive Looter
            AggressiveLooter aggressiveLooter = gameObj.GetComponent<AggressiveLooter>();
            if (aggressiveLooter)
            {
                aggressiveLooter.Pause(m_paused);
            }

            // BatteryFollow
            BatteryFollow batteryFollow = gameObj.GetComponent<BatteryFollow>();
            if (batteryFollow)
            {
                batteryFollow.Pause(m_paused);
            }

            // CameraController
            CameraController cameraController = gameObj.GetComponent<CameraController>();
            if (cameraController)
            {
                cameraController.Pause(m_paused);
            }

            // Firepit
            FireBall fireBall = gameObj.GetComponent<FireBall>();
            if (fireBall)
            {
                fireBall.Pause(m_paused);
            }

            // Geenie (Object)
            Geenie genieObj = gameObj.GetComponent<Geenie>();
            if (genieObj)
            {
                genieObj.Pause(m_paused);
            }

            // LayerUVAnimation
            LayerUVAnimation layerUVAnimation = gameObj.GetComponent<LayerUVAnimation>();
            if (layerUVAnimation)
            {
                layerUVAnimation.Pause(m_paused);
            }

            // ParallaxMoving
            ParallaxMoving parallaxMoving = gameObj.GetComponent<ParallaxMoving>();
            if (parallaxMoving)
            {
                parallaxMoving.Pause(m_paused);
            }

            // Pause Particle-System
            var particles = gameObj.GetComponent<ParticleEmitter>();
            if (particles)
            {
                particles.enabled = !m_paused;
            }

            // Pause Particle-System
            var particleSystem = gameObj.GetComponent<ParticleSystem>();
            if (particleSystem)
            {
                if (m_paused == true)
                {
                    particleSystem.Pause(true);
                }
                else
                {
                    particleSystem.Play(true);
                }

            }

            // PlayerController
            PlayerController playerController = gameObj.GetComponent<PlayerController>();
            if (playerController)
            {
                playerController.Pause(m_paused);
            }

            // Pause Rigidbody-Physics
            Rigidbody body = gameObj.GetComponent<Rigidbody>();
            if (body)
            {
                // The velocity is kept in PauseTempData and restored on resume, except for
                // kinematic bodies. UI panels with rigidbodies are left untouched, and every other
                // rigidbody object is expected to carry PauseTempData.
                PauseTempData tempData = gameObj.GetComponent<PauseTempData>();
                UIPanel panel = gameObj.GetComponent<UIPanel>();
                if (panel == null)
                {
                    if (m_paused)
                    {
                        tempData.velocity = body.velocity;
                        body.Sleep();
                    }
                    else
                    {
                        body.WakeUp();
                        if (!body.isKinematic)
                        {
                            body.velocity = tempData.velocity;
                        }
                    }
                }
            }

            // Rotate
            Rotate rotate = gameObj.GetComponent<Rotate>();
            if (rotate)
            {
                rotate.Pause(m_paused);
            }

            // Layer-Animation (2DToolkit)
            tk2dSpriteAnimator toolkitSpriteAnimator = gameObj.GetComponent<tk2dSpriteAnimator>();
            if (toolkitSpriteAnimator)
            {
                if (m_paused)
                {
                    toolkitSpriteAnimator.Pause();
                }
                else
                {
                    toolkitSpriteAnimator.Resume();
                }
            }

            // TransitionCloub
            TransitionCloud transitionCloud = gameObj.GetComponent<TransitionCloud>();
            if (transitionCloud)
            {
                transitionCloud.Pause(m_paused);
            }

        }
    }

    /// <summary>
    /// Destroys every object carrying AttachToCamera under the main camera, so level-specific
    /// camera attachments do not carry into the awarding view.
    /// </summary>
    void DestroyCameraAttachedObjects()
    {
        AttachToCamera[] objects = m_mainCamera.GetComponentsInChildren<AttachToCamera>();
        foreach (AttachToCamera obj in objects)
        {
            Destroy(obj.gameObject);
        }
    }

    /// <summary>
    /// Runs each frame while the awarding request is pending and acts once the cover animation has
    /// stopped. Clearing m_showAwarding makes the setup happen once.
    /// </summary>
    private void ActivateAwarding()
    {
        // Check if the Clouds are already loaded
        if (!CloudsArePlaying())
        {
            // Disable the Tooltig GUI
            batteryTutorialLabel.SetActive(false);
            ClearHints();

            // Show the awarding scene
            m_awardingScene.SetActive(true);

            DestroyAllLevelObjects();

            MoveOutClouds();

            DestroyCameraAttachedObjects();

            // Reset the State
            m_showAwarding = false;
            pauseButton.SetActive(false);
            counter.SetActive(false);

            m_awarding.StartAwarding();
        }
    }

    /// <summary>
    /// Waits for the clouds, then resets the camera and the awarding state, restores the HUD and
    /// continues with LoadNextLevel. Both the next-level and replay requests end up here.
    /// </summary>
    private void DeactivateAwarding()
    {
        // Check if the clouds are already loaded
        if (!CloudsArePlaying())
        {
            // Reet the camera position
            ResetCamera();

            // Reset the awardingStates
            m_awarding.SetState(Awarding.State.DISABLED);

            // Hide the awarding-Scene
            m_awardingScene.SetActive(false);
            m_hideAwarding = false;
            pauseButton.SetActive(true);
            counter.SetActive(true);

            // Load the next Level
            LoadNextLevel();
        }
    }

    /// <summary>
    /// Waits until the cover animation ends before the full scene switch.
    /// </summary>
    private void LoadLevelSelectMenu()
    {
        // Load new clouds
        if (!CloudsArePlaying())
        {
            m_loadLevelSelectMenu = false;
            Application.LoadLevel("WorldSelectMenu");
        }
    }

    private void LoadBuyMenu()
    {
        if (!CloudsArePlaying())
        {
            m_loadBuyMenu = false;
            Application.LoadLevel("LevelPack");
        }
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, and only components whose
    /// transform has a parent are counted. The score label is reset to 0 and the max label shows
    /// the count.
    /// </summary>
    int CountCollectables()
    {
        int counter = 0;

        // Collectables
        Collectable[] collectables = Resources.FindObjectsOfTypeAll(typeof(Collectable)) as Collectable[];
        foreach (Collectable collectable in collectables)
        {
            if (collectable.transform.root != collectable.transform)
            {
                counter++;
            }
        }

        // Dogs
        Dog[] dogs = Resources.FindObjectsOfTypeAll(typeof(Dog)) as Dog[];
        foreach (Dog dog in dogs)
        {
            if (dog.transform.root != dog.transform)
            {
                counter++;
            }
        }

        if (m_scoreCounter)
        {
            m_scoreCounter.GetComponent<UILabel>().text = "0";
            m_scoreMaxCounter.GetComponent<UILabel>().text = counter.ToString();
        }

        return counter;
    }

    /// <summary>
    /// Only one branch of the chain below runs per frame. Awarding requests and pending transitions
    /// take precedence over gameplay input, the death corner and load completion.
    /// </summary>
    void Update()
    {
        // Update Development-Info
        if (Settings.GetDevelopmentGUIFlag())
        {
            updateDevelopmentInfo();
        }

        // Each awarding request is honoured only while the awarding scene is active. It starts the
        // cloud cover and leaves the actual switch to a later frame.
        if (m_showAwarding)
        {
            ActivateAwarding();
        }
        else if (m_awardingScene && m_awardingScene.activeSelf && LoadNextLevelFromAwarding)
        {
            LoadNextLevelFromAwarding = false;

            MoveInClouds();
            m_hideAwarding = true;
        }
        else if (m_awardingScene && m_awardingScene.activeSelf && ReplayLevelFromAwarding)
        {
            ReplayLevelFromAwarding = false;

            MoveInClouds();
            m_hideAwarding = true;
        }
        else if (m_awardingScene && m_awardingScene.activeSelf && LoadWorldSelectFromAwarding)
        {
            // Music fades over 2 seconds before a full scene switch.
            AudioController.StopMusic(2.0f);
            LoadWorldSelectFromAwarding = false;

            MoveInClouds();
            m_loadLevelSelectMenu = true;
        }
        else if (m_awardingScene && m_awardingScene.activeSelf && LoadBuyMenuFromAwarding)
        {
            AudioController.StopMusic(2.0f);
            LoadBuyMenuFromAwarding = false;
            MoveInClouds();
            BuyLevelPack.menuToLoad = "WorldSelectMenu";
            m_loadBuyMenu = true;
        }
        else if (m_hideAwarding)
        {
            DeactivateAwarding();
        }
        else if (m_loadLevelSelectMenu)
        {
            LoadLevelSelectMenu();
        }
        else if (m_loadBuyMenu)
        {
            LoadBuyMenu();
        }
        else
        {
            // Check input only if it's a develeopment build
            if (Settings.GetDevelopmentGUIFlag())
            {
                if (Input.GetKeyDown( "d" ))
                {
                    // Toggle Development GUI
                    m_development.SetActive(!m_development.activeSelf);
                }

                if (Input.GetKeyDown("n"))
                {
                    player.SetActive(false);

                    DestroyAllLevelObjects();

                    m_firstUpdate = true;

                    LoadNextLevel();
                }

                if (Input.GetKeyDown("p"))
                {
                    Pause(!m_paused);
                }
            }

            float currentAlpha = deathCornerTop.color.a;
            // The alpha drops 2.5 per second, so a full-strength corner fades out in 0.4 s unless
            // it is raised again below.
            currentAlpha -= Time.deltaTime * 2.5f;
            if (currentAlpha < 0)
            {
                currentAlpha = 0;
            }
            deathCornerTop.color = new Color(1, 1, 1, currentAlpha);
            deathCornerBottom.color = deathCornerTop.color;

            // Skipped until the camera has been found, during awarding, right after a load, and
            // until ShowPlayer runs.
            if (m_mainCamera && !m_awardingScene.activeSelf && !m_showAwarding && !m_hideAwarding && !m_firstUpdate && !m_deathCornerBlocked)
            {
                bool rewinding = (m_mainCamera.GetComponent<CameraController>().state == CameraController.State.REWIND);
                Vector3 cameraPosition = m_mainCamera.transform.position;
                Vector3 playerPosition = player.transform.position;

                float locX = playerPosition.x - cameraPosition.x;
                float boundA = -25;
                float boundB = -12.5f;
                float clampRange = boundA - boundB;

                if (locX < boundB && !rewinding)
                {
                    // Alpha is (locX + 12.5) / -12.5, clamped to the range 0 to 1. A player 18.75
                    // units behind the camera gives 0.5, and 25 units or more gives full alpha.
                    // Nothing is shown while the camera is rewinding.
                    currentAlpha = Mathf.Clamp((locX - boundB) / clampRange, 0, 1);
                    deathCornerTop.color = new Color(1, 1, 1, currentAlpha);
                    deathCornerBottom.color = deathCornerTop.color;
                }
            }

            // Deactivated on the first frame after the first load completes, then unused assets
            // are unloaded.
            if (!m_firstUpdate && dummyExplosions.activeSelf)
            {
                dummyExplosions.SetActive(false);
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }

            // Check if the level is loaded
            if ((m_loadLevelOperation != null) && (m_loadLevelOperation.isDone))
            {
				// Runs once per finished additive load: music, background swap, then the
				// collectable count that the awarding logic receives further down.
				PlayMusic(m_levelDescriptions[m_currentLevel].music);
                ReplaceBackground();
				maxCollectables = CountCollectables ();

                // First Time => Move out Cloud and Add next cloud to startpoint
                if (m_firstUpdate)
                {
                    // Show stage-Name panel and start animation
                    stageNamePanel.SetActive(true);

                    // The panel shows the localized world name followed by the level's number
                    // within its world, for example name + " 3".
                    string key = m_levelDescriptions[m_currentLevel].languageKey;
                    string levelName = Localization.Get(key) + " " + m_levelDescriptions[m_currentLevel].worldLevelNumber;
                    stageNamePanel.GetComponentInChildren<UILabel>().text = levelName;
                    TweenAlpha tween = stageNamePanel.GetComponent<TweenAlpha>();
                    tween.enabled = true;
                    tween.ResetToBeginning();
                    tween.PlayForward();

                    // Hide the player
                    player.SetActive(false);

                    // Get References first pass
                    if (!m_mainCamera)
                    {
                        // The camera and awarding references are fetched once, on the first load.
                        // The awarding scene is hidden straight after being found.
                        m_mainCamera = GameObject.Find("Main Camera");
                        m_awardingSceneCamera = GameObject.Find("AwardingCamera");
                        m_awardingSceneCamera.SetActive(false);
                        m_awardingScene = GameObject.Find("Awarding");
                        GameObject awardingObject = GameObject.Find("Logic");
                        m_awarding = awardingObject.GetComponent<Awarding>();
                        m_awardingScene.SetActive(false);
                    }

                    // The start cloud is created before the cloud cover moves away.
                    CreateStartCloud();
                    MoveOutCloudsWithEvent();

                    // Switch of the deathcorner
                    deathCornerTop.color = new Color(1, 1, 1, 0);
                    deathCornerBottom.color = deathCornerTop.color;
                    // The death corner starts hidden and stays blocked until ShowPlayer places the
                    // player.
                    m_deathCornerBlocked = true;
                }

                // Relies on m_awarding having been found during the first-load setup.
                m_awarding.SetMaxScore(maxCollectables);
                CreateEndCloud();

                if (!m_firstUpdate)
                {
                    UpdateStartCloudTarget();
                }

                // Clearing the operation makes this block run once per load.
                m_loadLevelOperation = null;
                m_firstUpdate = false;
            }

            // Escape-Button
            if (!m_paused
                && Input.GetKeyUp(KeyCode.Escape)
                && m_awardingScene
                && !m_awardingScene.activeSelf)
            {
                // Escape opens the pause menu only when not already paused and while the awarding
                // scene is present but hidden.
                OnClick();
            }
        }
    }

    /// <summary>
    /// Ignored while any cloud animation is playing. Otherwise it freezes the scene first and then
    /// shows the pause menu.
    /// </summary>
    public void OnClick()
    {
        if (!m_cloudBlende.isPlaying)
        {
            Pause(true);
            m_pauseMenu.ShowPauseMenu();
        }
    }

    /// <summary>
    /// Hides the stage-name panel that Update shows and fades in when a level finishes loading.
    /// </summary>
    public void OnStageNameAlphaFinished()
    {
        stageNamePanel.SetActive(false);
    }

    #endregion
}
