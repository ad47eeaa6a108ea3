/*
 * Plays levels through the hero's core loop. It covers walking from the start cloud to the end
 * cloud, click beaming paid for with battery charges, deaths that rewind the camera to the last
 * savepoint, and the pause menu. Each test sets levelContent, holes or batterySlots before
 * PlayLevel or OpenLevel, then runs frames and waits on the hero's state and position, the
 * batteries and the camera.
 */
using UnityEngine;
using Xunit;

public class LevelPlayTests : LevelTest
{
	bool Walking() { return HeroObject.activeSelf && Hero.state == PlayerController.State.WALK; }

	[Fact]
	public void PlayALevelFromTheStartCloudToTheEndCloud()
	{
		PlayLevel(1);
		Assert.Equal("The Broken Fields 1", management.stageNamePanel.GetComponentInChildren<UILabel>().text);
		Assert.Equal("World01_Track_01", audio.music);
		// Level 1 shows only the first of four battery slots.
		Assert.Equal(new[] { true, false, false, false }, System.Array.ConvertAll(management.batteries, battery => battery.activeSelf));
		float x = HeroObject.transform.position.x;

		// After 150 frames the hero has moved over 10, the camera follows, and the first battery
		// is charged with its fill at full height.
		Engine.Run(150);
		Assert.True(HeroObject.transform.position.x > x + 10);
		Assert.Equal(CameraController.State.FOLLOW, cameraController.state);
		Battery battery = management.batteries[0].GetComponent<Battery>();
		Assert.Equal(Battery.State.CHARGED, battery.state);
		Assert.True(battery.filling.GetComponent<tk2dClippedSprite>().ClipRect.height >= 1f);

		// The end cloud leads to the award screen within 900 frames, after which the hero and the
		// Level object are gone.
		Assert.True(Wait(() => awarding.gameObject.activeInHierarchy, 900));
		Assert.False(HeroObject.activeSelf);
		Assert.False(GameObject.Find("Level"));
	}

	[Fact]
	public void AClickBeamsTheHeroOverAWallOnlyWithACharge()
	{
		levelContent = level => { Block(level, 30, 5); Block(level, 30, 10); };
		PlayLevel(1);
		// Right at the start there is no charge yet, so the click is denied with the Deny effect
		// and BeamDeny, and the hero keeps walking.
		Click(10, 5);
		Engine.Run();
		Assert.NotNull(GameObject.Find("Deny(Clone)"));
		Assert.True(audio.IsPlaying("BeamDeny"));
		Assert.True(Walking());

		// The two stacked blocks stop the hero at x 26 with one charge; the click at (35, 5)
		// beyond the wall puts him at 35 and spends it, and he walks on past 36.
		Assert.True(Wait(() => HeroObject.GetComponent<Rigidbody>().velocity.x == 0 && Walking()));
		Assert.Equal(26f, HeroObject.transform.position.x, 0);
		Assert.Equal(1, Energy.GetNumberOfChargedBatteries());
		Click(35, 5);
		Engine.Run();
		Assert.Equal(35f, HeroObject.transform.position.x, 1);
		Assert.Equal(0, Energy.GetNumberOfChargedBatteries());
		Assert.True(Wait(Walking));
		Engine.Run(30);
		Assert.True(HeroObject.transform.position.x > 36);
	}

	[Theory]
	[InlineData(1, false)]
	[InlineData(31, true)]
	public void BeamingIntoGroundNeedsTheCrusher(int level, bool crushes)
	{
		GameObject wall = null;
		levelContent = root => wall = Block(root, 20, 5);
		PlayLevel(level);
		Assert.True(Wait(Energy.IsBatteryCharged));
		// The click lands on the block: in level 1 the beam is denied with DenyGround and the
		// block stays, while in level 31 the block is crushed with CrushStone and the hero ends at
		// x 20.
		Click(20, 5);
		Engine.Run();
		Assert.Equal(!crushes, wall.activeSelf);
		Assert.Equal(crushes, HeroObject.transform.position.x == 20);
		Assert.Equal(!crushes, GameObject.Find("DenyGround(Clone)") != null);
		Assert.Equal(crushes, audio.IsPlaying("CrushStone"));
	}

	[Fact]
	public void AClickLeftOfTheStartBeamsToTheNearestCellThere()
	{
		PlayLevel(1);
		Assert.True(Wait(Energy.IsBatteryCharged));
		// A click at (-3, 7) puts the hero at (-5, 5).
		Click(-3, 7);
		Engine.Run();
		Assert.Equal(-5f, HeroObject.transform.position.x, 1);
		Assert.Equal(5f, HeroObject.transform.position.y, 1);
	}

	[Fact]
	public void EverySlotOwnedFillsAndComesBackFullAfterADeath()
	{
		batterySlots = 3;
		// Holes past the savepoint at 35 kill the hero after all three slots have charged; after
		// the rewind he comes back with all three still charged.
		holes = new[] { 45f, 50f, 55f };
		levelContent = level =>
		{
			GameObject savepoint = Box("Savepoint", level, 35, 5);
			savepoint.AddComponent<Savepoint>();
			Make<ParticleSystem>("Effect", savepoint).gameObject.AddComponent<Animation>();
			Sprite(savepoint);
		};
		PlayLevel(20);
		Assert.True(Wait(() => Energy.GetNumberOfChargedBatteries() == 3));
		Assert.True(Wait(() => cameraController.state == CameraController.State.REWIND, 900));
		Assert.True(Wait(() => HeroObject.activeSelf));
		Assert.Equal(3, Energy.GetNumberOfChargedBatteries());
	}

	[Fact]
	public void ABeamSpendsTheTopChargeAndMovesTheChargeInProgressDown()
	{
		PlayLevel(4);
		tk2dClippedSprite first = management.batteries[0].GetComponent<Battery>().filling.GetComponent<tk2dClippedSprite>();
		tk2dClippedSprite second = management.batteries[1].GetComponent<Battery>().filling.GetComponent<tk2dClippedSprite>();
		// The wait needs one full charge and a second fill above 0.4; the beam takes the full
		// charge, and the first slot goes DISCHARGED yet shows the in-progress fill, while the
		// second empties.
		Assert.True(Wait(() => Energy.GetNumberOfChargedBatteries() == 1 && second.ClipRect.height > 0.4f));
		float inProgress = second.ClipRect.height;
		Click(HeroObject.transform.position.x + 10, 10);
		Engine.Run();
		Assert.Equal(0, Energy.GetNumberOfChargedBatteries());
		Assert.Equal(Battery.State.DISCHARGED, management.batteries[0].GetComponent<Battery>().state);
		// The charge went on for the click's frame before the beam took it.
		Assert.InRange(first.ClipRect.height, inProgress, inProgress + 0.01f);
		Assert.Equal(0f, second.ClipRect.height);
	}

	[Fact]
	public void LeftBehindTheHeroDiesAndTheCameraRewindsToWhereHeBeamsIn()
	{
		// The three-block wall at x 30 stops the hero until he dies.
		levelContent = level => { Block(level, 30, 5); Block(level, 30, 10); Block(level, 30, 15); };
		OpenLevel(1);
		Engine.Run(2);
		// Where the start cloud delivers the hero is the level's first savepoint.
		Assert.True(Wait(() => cameraController.state == CameraController.State.FOLLOW, 900));
		Vector3 start = HeroObject.transform.position;
		Assert.True(Wait(() => Hero.state == PlayerController.State.EXPLODE, 900));
		Assert.True(Wait(() => cameraController.state == CameraController.State.REWIND));
		Assert.False(HeroObject.activeSelf);
		Assert.True(Wait(() => HeroObject.activeSelf));
		// After the rewind the hero reappears exactly where the start cloud set him down.
		Assert.Equal(start, HeroObject.transform.position);
		Assert.True(Wait(Walking));
	}

	[Fact]
	public void ASavepointRecordsTheLevelThatComesBackAfterADeath()
	{
		GameObject stamped = null, coin = null, savepoint = null;
		// The holes kill the hero after he has passed the savepoint at 15 and the coin at 25.
		holes = new[] { 35f, 40f, 45f };
		levelContent = level =>
		{
			savepoint = Box("Savepoint", level, 15, 5);
			savepoint.AddComponent<Savepoint>();
			Make<ParticleSystem>("Effect", savepoint).gameObject.AddComponent<Animation>();
			Sprite(savepoint);
			stamped = Make("Stamped", level);
			stamped.AddComponent<Stamper>();
			coin = Box("Coin", level, 25, 5);
			coin.AddComponent<Collectable>();
		};
		PlayLevel(1);
		Assert.True(Wait(() => HeroObject.transform.position.x > 18));
		Assert.True(audio.IsPlaying("ActivateTimeMachine"));
		// Stamped is turned off after the savepoint fired, so the rewind is expected to bring it
		// back.
		stamped.SetActive(false);
		Assert.True(Wait(() => !coin.activeSelf));
		Assert.Equal(1, Hero.collected);

		Assert.True(Wait(() => cameraController.state == CameraController.State.REWIND, 900));
		Assert.True(Wait(() => HeroObject.activeSelf));
		Assert.True(stamped.activeSelf);
		// The coin comes back uncollected, and the count and score label go back to 0.
		Assert.True(coin.activeSelf);
		Assert.False(coin.GetComponent<Collectable>().isCollected());
		Assert.Equal(0, Hero.collected);
		Assert.Equal("0", GameObject.Find("ScoreCounter").GetComponent<UILabel>().text);
		Assert.Equal(savepoint.transform.position, HeroObject.transform.position);
	}

	[Fact]
	public void PauseFreezesTheLevelAndContinueResumesIt()
	{
		// Sound is on, so a track plays and the sound button has something to switch.
		PlayerPrefs.SetInt("SoundOnOff", 1);
		PlayLevel(1);
		Engine.Run(30);
		Vector3 velocity = HeroObject.GetComponent<Rigidbody>().velocity;
		// Thirty frames let the pause take hold; the next 30 must leave the hero and camera still,
		// with his velocity kept in PauseTempData and the end cloud's bounce at speed 0.
		management.OnClick();
		Engine.Run(30);
		Vector3 hero = HeroObject.transform.position, camera = cameraController.transform.position;
		Engine.Run(30);
		Assert.Equal(hero, HeroObject.transform.position);
		Assert.Equal(camera, cameraController.transform.position);
		Assert.Equal(velocity, HeroObject.GetComponent<PauseTempData>().velocity);
		Assert.Equal(0f, GameObject.Find("EndCloud").GetComponentInChildren<Animation>()["CloudBounce"].speed);
		Assert.True(pauseMenu.m_restartButton.activeSelf);
		// With its collider off, Tap ignores the pause button while the game is paused.
		Assert.False(management.pauseButton.collider.enabled);

		// The first tap turns the music off, and the second brings back World01_Track_01.
		Tap(pauseMenu.GetComponent<AudioPrefs>().soundButton.gameObject);
		Assert.Null(audio.music);
		Tap(pauseMenu.GetComponent<AudioPrefs>().soundButton.gameObject);
		Assert.Equal("World01_Track_01", audio.music);

		// Escape resumes: the restart button hides, the pause button takes taps again and the hero
		// moves on.
		Engine.KeyDown(KeyCode.Escape);
		Engine.Run();
		Assert.True(Wait(() => !pauseMenu.m_restartButton.activeSelf));
		Assert.True(management.pauseButton.collider.enabled);
		Engine.Run(10);
		Assert.True(HeroObject.transform.position.x > hero.x + 0.5f);
	}

	[Fact]
	public void CloudsMovingOutWhereNoPauseMenuIsJustHide()
	{
		// Only the clouds exist here, with a move-out clip that ends in an OnMoveOutEnd event;
		// without a pause menu they must just deactivate within 30 frames.
		Animation clouds = Make<Animation>("PauseClouds");
		clouds.AddClip("MoveOutWithEvent", 0.25f, "OnMoveOutEnd");
		clouds.gameObject.AddComponent<CloudEventHandler>();
		Engine.Run();
		clouds.Play("MoveOutWithEvent");
		Assert.True(Wait(() => !clouds.gameObject.activeSelf, 30));
	}

	[Theory]
	[InlineData("OnRestart", "LevelManagement")]
	[InlineData("OnSelectLevel", "WorldSelectMenu")]
	[InlineData("OnHelp", "HelpMenu")]
	public void PauseMenuButtonsLoadTheirScenes(string button, string scene)
	{
		PlayLevel(2);
		// Escape opens the pause menu; each button loads its scene, and levelToLoad is 2, the
		// level being played.
		Engine.KeyUp(KeyCode.Escape);
		Engine.Run(30);
		pauseMenu.SendMessage(button);
		Assert.Equal(scene, NextScene());
		Assert.Equal(2, LevelManagement.levelToLoad);
	}
}
