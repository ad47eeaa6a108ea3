/*
 * Builds in code the scenes a level runs in, so that tests can play real levels. OpenLevel
 * registers BuildLevel under each name in StageList.getLevelDescriptions(false), and also
 * registers the awarding and LevelManagement builders. It then sets the level to load and builds
 * the frame at once. BuildFrame fills LevelManagement's fields and builds a separate pause-menu
 * root. BuildLevel runs whenever a level scene loads: it lays the ground row, places the start and
 * end points, and then calls levelContent. batterySlots is read inside OpenLevel, while endX,
 * holes and levelContent are read only when a level scene is built.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The level-play scenes as the game joins them: the LevelManagement scene (framework under
/// LevelFrame, pause menu under a root tagged PauseMenu), the awarding scene it loads beside itself,
/// and level scenes of 5-unit ground blocks whose content each test adds.
/// </summary>
public abstract class LevelTest : GameTest
{
	/// <summary>
	/// Replaced on each BuildFrame call, so it always refers to the most recently built frame.
	/// </summary>
	protected LevelManagement management;
	protected CameraController cameraController;
	protected Animation cloudBlende;
	protected PauseMenu pauseMenu;
	/// <summary>
	/// Set only by OpenLevel; BuildFrame alone does not create an audio controller.
	/// </summary>
	protected AudioController audio;
	/// <summary>
	/// Stays null until a load of Awarding_02 runs BuildAwarding.
	/// </summary>
	protected Awarding awarding;
	/// <summary>Adds a test's objects to each level scene, under the level's root.</summary>
	protected Action<GameObject> levelContent;
	/// <summary>
	/// X of the EndPoint; the ground row runs 40 units past it on both ends. With the default 60,
	/// blocks sit at x = -40, -35, …, 100, which makes 29 blocks.
	/// </summary>
	protected float endX = 60f;
	/// <summary>Where the ground row has no block.</summary>
	protected float[] holes = new float[0];
	/// <summary>How many battery slots the frame's container holds.</summary>
	protected int batterySlots = 4;

	/// <summary>
	/// These read management.player on every call, so they follow whatever LevelManagement holds
	/// there at that moment, not a value captured when the frame was built.
	/// </summary>
	protected GameObject HeroObject { get { return management.player; } }
	protected PlayerController Hero { get { return management.player.GetComponent<PlayerController>(); } }
	protected EnergyManager Energy { get { return management.player.GetComponent<EnergyManager>(); } }

	/// <summary>Opens the LevelManagement scene on that level (1-based), as level select does.</summary>
	protected void OpenLevel(int level)
	{
		// Loading any of these level names by name runs BuildLevel, which reads the test's fields
		// at that later time.
		foreach (LevelDescription description in StageList.getLevelDescriptions(false))
			Engine.AddScene(description.name, BuildLevel);
		Engine.AddScene("Awarding_02", BuildAwarding);
		Engine.AddScene("LevelManagement", BuildFrame);
		// A static field, so it must be set before the frame runs. Tapping a level button in
		// SelectTests is expected to set this same field.
		LevelManagement.levelToLoad = level;
		// The boot's audio controller, kept over scene loads.
		audio = Make<AudioController>("AudioController");
		// Kept across scene loads, so the scenes loaded after the frame still have this
		// controller.
		UnityEngine.Object.DontDestroyOnLoad(audio);
		// The LevelManagement scene is built directly here instead of being loaded. The
		// registration above serves any later load of it.
		BuildFrame();
	}

	/// <summary>Opens the level and runs until the start cloud has brought the hero and he walks.</summary>
	protected void PlayLevel(int level)
	{
		OpenLevel(level);
		// Fails unless the hero object is active and its controller is in WALK before Wait's bound
		// of 900 runs out.
		Assert.True(Wait(() => HeroObject.activeSelf && Hero.state == PlayerController.State.WALK, 900));
	}

	/// <summary>
	/// A ground block as the level builder lays it. It is a 5-unit box centred on (x, y), so blocks
	/// 5 apart touch edge to edge. It carries IsGround and a STONE Crushable.
	/// </summary>
	protected static GameObject Block(GameObject parent, float x, float y)
	{
		GameObject block = At(Make("Block", parent), x, y);
		block.AddComponent<IsGround>();
		block.AddComponent<BoxCollider>().size = new Vector3(5, 5, 5);
		block.AddComponent<Crushable>().type = Crushable.Type.STONE;
		return block;
	}

	/// <summary>An object with a box of the given size, a trigger unless solid.</summary>
	protected static GameObject Box(string name, GameObject parent, float x, float y, float size = 4f, bool trigger = true)
	{
		GameObject go = At(Make(name, parent), x, y);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(size, size, size);
		// Left as a trigger unless the caller passes trigger = false.
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>A falling body of the level, as the pause expects it.</summary>
	protected static Rigidbody Body(GameObject go)
	{
		go.AddComponent<PauseTempData>();
		return go.AddComponent<Rigidbody>();
	}

	/// <summary>A sprite animator on a child, as the level's animated objects have it.</summary>
	protected static tk2dSpriteAnimator Sprite(GameObject parent)
	{
		GameObject sprite = Make("Sprite", parent);
		sprite.AddComponent<tk2dSprite>();
		return sprite.AddComponent<tk2dSpriteAnimator>();
	}

	/// <summary>The screen point a player taps to point at this world point.</summary>
	protected static void Click(float x, float y)
	{
		// Projects the world point through Camera.main and presses the mouse there. Camera.main
		// needs the MainCamera tag that BuildFrame gives its camera, so call this only after the
		// frame exists.
		Engine.MouseDown(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
	}

	/// <summary>
	/// Recreates the LevelManagement scene. The LevelFrame root holds the manager, camera, cloud
	/// cover, HUD, batteries and effect prefabs; the pause UI goes under a second root. Each call
	/// replaces management, cameraController, cloudBlende and pauseMenu.
	/// </summary>
	void BuildFrame()
	{
		GameObject frame = Make("LevelFrame");
		management = Make<LevelManagement>("LevelManagement", frame);
		At(Make("ObjectsPool", frame), 0, 100);
		GameObject camera = Make("Main Camera", frame);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 15f;
		cameraController = camera.AddComponent<CameraController>();
		// The move-out clip names OnMoveOutEnd, and a CloudEventHandler sits on the same object so
		// that event has a receiver.
		cloudBlende = Clouds(frame);
		cloudBlende.AddClip("SetIn", 0f);
		cloudBlende.AddClip("MoveOutWithEvent", 0.5f, "OnMoveOutEnd");
		cloudBlende.gameObject.AddComponent<CloudEventHandler>();
		Make<MeshRenderer>("BackgroundFrameworkMain", frame);
		Make<UILabel>("ScoreCounter", frame);
		Make<UILabel>("ScoreMax", frame);
		Make<TweenScale>("CounterTween", frame);
		GameObject hint = Make("HintTag", frame);
		hint.AddComponent<UILabel>();
		hint.AddComponent<HintTag>();
		hint.AddComponent<UIFollowTarget>();

		// The transition cloud gets a 4-unit trigger box and a 0.5-length CloudBounce animation.
		management.transitionCloud = Engine.Prefab("TransitionCloud");
		management.transitionCloud.AddComponent<TransitionCloud>();
		BoxCollider cloudBox = management.transitionCloud.AddComponent<BoxCollider>();
		cloudBox.size = new Vector3(4, 4, 4);
		cloudBox.isTrigger = true;
		Animated("Cloud", management.transitionCloud, 0.5f, "CloudBounce");
		// management.player starts as the hero built by HeroPrefab; the Hero and Energy properties
		// read it from here.
		management.player = HeroPrefab();
		management.batteryTutorialLabel = Make("BatteryTutorial", frame);
		management.stageNamePanel = Make("StageName", frame);
		management.stageNamePanel.AddComponent<TweenAlpha>();
		Make<UILabel>("Label", management.stageNamePanel);
		management.loadingPanel = Make("Loading", frame);
		management.pauseButton = Make("PauseButton", frame);
		management.pauseButton.AddComponent<BoxCollider>();
		management.counter = Make("Counter", frame);
		management.deathCornerTop = Make<tk2dSprite>("DeathCornerTop", frame);
		management.deathCornerBottom = Make<tk2dSprite>("DeathCornerBottom", frame);
		management.batteryContainer = Make("Batteries", frame);
		// One Battery per slot, each with a Filling child (clipped sprite and animator) and an
		// Outline sprite. batterySlots is read now, so a subclass must set it before OpenLevel.
		for (int i = 0; i < batterySlots; i++)
		{
			Battery battery = Make<Battery>("Battery", management.batteryContainer);
			battery.gameObject.AddComponent<BatteryFollow>();
			battery.filling = Make("Filling", battery.gameObject);
			battery.filling.AddComponent<tk2dClippedSprite>();
			battery.filling.AddComponent<tk2dUISpriteAnimator>();
			battery.outline = Make<tk2dSprite>("Outline", battery.gameObject).gameObject;
		}
		management.dummyExplosions = Make("DummyExplosions", frame);
		// Seven effect prefabs: the first two carry a ParticleSystem and the other five a legacy
		// ParticleEmitter.
		management.cloudExplosion = Effect<ParticleSystem>("CloudExplosion");
		management.landingDust = Effect<ParticleSystem>("LandingDust");
		management.documentsExplosion = Effect<ParticleEmitter>("DocumentsExplosion");
		management.metalExplosion = Effect<ParticleEmitter>("MetalExplosion");
		management.playboxExplosion = Effect<ParticleEmitter>("PlayboxExplosion");
		management.stoneExplosion = Effect<ParticleEmitter>("StoneExplosion");
		management.puffExplosion = Effect<ParticleEmitter>("PuffExplosion");

		// The pause UI is a root separate from LevelFrame. Its buttons are children of this root,
		// not of the PauseMenu object, which only holds references to them.
		GameObject ui = Make("New Game Object");
		ui.tag = "PauseMenu";
		pauseMenu = Make<PauseMenu>("PauseMenu", ui);
		// The sound toggle is handed to AudioPrefs on the menu, with pauseMenu and OnSoundOnOff
		// passed to Toggle.
		pauseMenu.gameObject.AddComponent<AudioPrefs>().soundButton = Toggle("SoundToggle", pauseMenu, "OnSoundOnOff", ui);
		// Each pause button gets MoveIn and MoveOut clips of length 0.25.
		pauseMenu.m_continueButton = Animated("Continue", ui, 0.25f, "MoveIn", "MoveOut").gameObject;
		pauseMenu.m_restartButton = Animated("Restart", ui, 0.25f, "MoveIn", "MoveOut").gameObject;
		pauseMenu.m_levelSelectButton = Animated("LevelSelect", ui, 0.25f, "MoveIn", "MoveOut").gameObject;
		pauseMenu.m_soundButton = Animated("Sound", ui, 0.25f, "MoveIn", "MoveOut").gameObject;
		pauseMenu.m_helpButton = Animated("Help", ui, 0.25f, "MoveIn", "MoveOut").gameObject;
		// The pause clouds add a MoveOutWithEvent clip naming OnMoveOutEnd, with a
		// CloudEventHandler beside it, matching the frame's cloud cover.
		Animation pauseClouds = Animated("PauseClouds", ui, 0.25f, "MoveIn");
		pauseClouds.AddClip("MoveOutWithEvent", 0.25f, "OnMoveOutEnd");
		pauseClouds.gameObject.AddComponent<CloudEventHandler>();
		pauseMenu.m_clouds = pauseClouds.gameObject;
	}

	/// <summary>
	/// Returns the prefab's GameObject rather than the component, because the manager's effect
	/// fields hold GameObjects.
	/// </summary>
	static GameObject Effect<T>(string name) where T : Component, new()
	{
		GameObject effect = Engine.Prefab(name);
		effect.AddComponent<T>();
		return effect;
	}

	/// <summary>
	/// The hero prefab has a 2×4×2 box and a Rigidbody with PauseTempData (through Body). It also
	/// has energy, upgrade and controller components, and a sprite child whose MeshRenderer the
	/// controller holds. The controller's disappear, deny and death objects are plain prefabs.
	/// </summary>
	static GameObject HeroPrefab()
	{
		GameObject hero = Engine.Prefab("Hero");
		hero.AddComponent<BoxCollider>().size = new Vector3(2, 4, 2);
		Body(hero);
		hero.AddComponent<TrailRenderer>();
		hero.AddComponent<EnergyManager>();
		hero.AddComponent<Upgrades>();
		PlayerController controller = hero.AddComponent<PlayerController>();
		tk2dSpriteAnimator sprite = Sprite(hero);
		sprite.gameObject.AddComponent<ZSorting>();
		controller.meshRenderer = sprite.gameObject.AddComponent<MeshRenderer>();
		controller.beamParticle = Make<ParticleSystem>("Beam", hero);
		controller.disappear = Engine.Prefab("Disappear");
		controller.denyObject = Engine.Prefab("Deny");
		controller.denyGroundObject = Engine.Prefab("DenyGround");
		controller.deathParticle = Engine.Prefab("DeathParticle");
		return hero;
	}

	/// <summary>
	/// Runs each time a level scene loads. Tests may therefore change endX, holes or levelContent
	/// after OpenLevel, as long as they do it before the level scene is built.
	/// </summary>
	void BuildLevel()
	{
		GameObject level = Make("Level");
		// x steps by 5 from -40 up to endX + 40 inclusive. Holes are matched by exact float
		// equality, so an entry only removes a block if it equals one of these values. For
		// example, holes = { 20f } drops the block at x = 20 and leaves a gap from 17.5 to 22.5.
		for (float x = -40f; x <= endX + 40f; x += 5f)
			if (Array.IndexOf(holes, x) < 0)
				Block(level, x, 0);
		// Blocks are centred on y = 0, so their tops are at 2.5. StartPoint at y = 10 and EndPoint
		// at y = 5 both lie above the ground.
		At(Make("StartPoint", level), 0, 10);
		At(Make("EndPoint", level), endX, 5);
		// levelContent is optional; when it is null the level is bare ground between the two
		// points.
		if (levelContent != null)
			levelContent(level);
	}

	/// <summary>
	/// Builds the awarding scene. It contains a camera and an Awarding component whose fields
	/// receive the animated texts, stars, counters, particles and four buttons. Sets the awarding
	/// field, so tests can reach it only after this scene has loaded.
	/// </summary>
	void BuildAwarding()
	{
		GameObject root = Make("Awarding");
		Make<Camera>("AwardingCamera", root);
		awarding = Make<Awarding>("Logic", root);
		awarding.upgradeText = Animated("UpgradeText", root, 0.25f, "MoveIn", "MoveOut").gameObject;
		awarding.upgradeText.AddComponent<UILabel>();
		awarding.upgradeText.AddComponent<UILocalize>();
		awarding.upgradeHeading = Animated("UpgradeHeading", root, 0.25f, "MoveIn", "MoveOut").gameObject;
		awarding.feedbackText = Make("FeedbackText", root);
		awarding.feedbackText.AddComponent<UILabel>();
		awarding.feedbackText.AddComponent<UILocalize>();
		awarding.feedbackAnimation = Animated("FeedbackAnimation", root, 0.25f, "MoveIn").gameObject;
		awarding.counterAnchor = Make("CounterAnchor", root);
		awarding.counterAnimation = Animated("CounterAnimation", root, 0.25f, "MoveIn").gameObject;
		awarding.star1 = Animated("Star1", root, 0.25f, "Pop").gameObject;
		awarding.star2 = Animated("Star2", root, 0.25f, "Pop").gameObject;
		awarding.star3 = Animated("Star3", root, 0.25f, "Pop").gameObject;
		awarding.tapToProceed = Make("TapToProceed", root);
		awarding.particleEffect1 = Make<ParticleSystem>("Particles1", root).gameObject;
		awarding.particleEffect2 = Make<ParticleSystem>("Particles2", root).gameObject;
		awarding.upgradeImage = Animated("UpgradeImage", root, 0.25f, "UpgradePopUp").gameObject;
		awarding.upgradeImage.AddComponent<tk2dSprite>();
		awarding.scoreCounter = Make<UILabel>("Score", root).gameObject;
		awarding.maxScoreCounter = Make<UILabel>("MaxScore", root).gameObject;
		awarding.continueButton = AwardButton("Next", root);
		awarding.replayButton = AwardButton("Replay", root);
		awarding.menuButton = AwardButton("Menu", root);
		awarding.buyButton = AwardButton("Buy", root);
	}

	/// <summary>
	/// Returns the UIButton itself, on an object with a 0.25-length MoveIn clip, because Awarding's
	/// button fields hold UIButtons.
	/// </summary>
	static UIButton AwardButton(string name, GameObject root)
	{
		return Animated(name, root, 0.25f, "MoveIn").gameObject.AddComponent<UIButton>();
	}
}
