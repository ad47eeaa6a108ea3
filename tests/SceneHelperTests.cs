/*
 * Checks small scene helper components one at a time. Each test makes only the objects a component
 * needs, runs the engine and asserts the single change it makes. These cover reparenting,
 * self-removal, hiding, audio on start, animation offsets, delayed scene switches, the demo
 * controllers, pause-menu removal, sounds limited to the camera's range, sorting order and a
 * weight label.
 */
using UnityEngine;
using Xunit;

public class SceneHelperTests : GameTest
{
	[Fact]
	public void AttachToCameraPutsTheObjectUnderTheMainCamera()
	{
		GameObject camera = Make("Main Camera");
		AttachToCamera overlay = Make<AttachToCamera>("Overlay");
		Engine.Run();
		Assert.Equal(camera.transform, overlay.transform.parent);
	}

	[Fact]
	public void EffectsAndTimedObjectsRemoveThemselves()
	{
		ParticleSystem effect = Make<ParticleSystem>("Effect");
		effect.duration = 0.5f;
		effect.gameObject.AddComponent<AutoDestroyParticleSystem>();
		DestroyAfterTime timed = Make<DestroyAfterTime>("Timed");
		// Timeline: both objects exist after 20 frames. By 40 the effect with duration 0.5 is gone
		// and the timed object remains; by 70 that one is gone too. The false checks rely on
		// UnityEngine.Object comparing as false once destroyed.
		Engine.Run(20);
		Assert.True(effect && timed);
		Engine.Run(20);
		Assert.False(effect);
		Assert.True(timed);
		Engine.Run(30);
		Assert.False(timed);
	}

	[Fact]
	public void HideOnStartHidesItsRenderer()
	{
		MeshRenderer marker = Make<MeshRenderer>("Marker");
		marker.gameObject.AddComponent<HideOnStart>();
		Engine.Run();
		Assert.False(marker.enabled);
	}

	[Fact]
	public void MusicAndSoundStartWithTheirScene()
	{
		AudioController audio = Make<AudioController>("AudioController");
		Make<PlayMusicOnStart>("Music").audioID = "Menu";
		// NoMusic has no audioID, and the music must still end up as Menu.
		Make<PlayMusicOnStart>("NoMusic");
		Make<PlaySoundOnStart>("Sound").audioID = "Birds";
		Engine.Run();
		Assert.Equal("Menu", audio.music);
		Assert.True(audio.IsPlaying("Birds"));
	}

	[Fact]
	public void StartAnimationWithOffsetPlaysTheDefaultClipFromItsOffset()
	{
		Animation windmill = Animated("Windmill", null, 10f, "Turn");
		StartAnimationWithOffset offset = windmill.gameObject.AddComponent<StartAnimationWithOffset>();
		offset.offsetTime = 3f;
		offset.speed = 2f;
		Engine.Run();
		Assert.True(windmill.IsPlaying("Turn"));
		Assert.Equal(2f, windmill["Turn"].speed);
		// Expected time is the offset plus one frame played at speed 2, that is 3 + 2 × FrameTime,
		// compared to 4 decimal places.
		Assert.Equal(3f + 2f * Engine.FrameTime, windmill["Turn"].time, 4);
	}

	[Fact]
	public void SwitchMenuLoadsItsBuildIndexAfterTheDelay()
	{
		Engine.AddScene("Intro", null);
		Engine.AddScene("StartMenu", null);
		SwitchMenu switchMenu = Make<SwitchMenu>("Switch");
		// Scenes are indexed in the order they were added, so build index 1 is StartMenu. Nothing
		// loads within 25 frames after the call, and the load comes within 10 more.
		switchMenu.TargetLevel = 1;
		Engine.Run();
		switchMenu.SwitchLevelDelayed();
		Engine.Run(25);
		Assert.Null(Engine.LoadedScene);
		Assert.Equal("StartMenu", NextScene(10));
	}

	[Fact]
	public void DemoReloadBuildsTheOpenSceneAgain()
	{
		int built = 0;
		Engine.AddScene("Demo", () =>
		{
			built++;
			Make<tk2dDemoReloadController>("Reload");
		});
		Application.LoadLevel("Demo");
		Engine.Run(2);
		GameObject.Find("Reload").SendMessage("Reload");
		Engine.Run();
		// built counts runs of the Demo builder: one for the first load and one for Reload. The
		// index is 0 because Demo is the only scene added.
		Assert.Equal(2, built);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void DemoButtonSpinsAboutItsUpAxisUntilStopped()
	{
		tk2dDemoButtonController button = Make<tk2dDemoButtonController>("Button");
		button.SendMessage("SpinLeft");
		Engine.Run(60);
		Vector3 right = button.transform.right;
		// After 60 frames of SpinLeft, the right axis has turned 4 degrees about Vector3.up. After
		// StopSpinning it stays where it was.
		Assert.True(Vector3.Distance(Quaternion.AngleAxis(4f, Vector3.up) * Vector3.right, right) < 0.01f);
		button.SendMessage("StopSpinning");
		Engine.Run(60);
		Assert.Equal(right, button.transform.right);
	}

	[Fact]
	public void DestroyPauseMenuRemovesThePauseMenuWhenItsCloudsAreOut()
	{
		GameObject pauseMenu = Make("PauseMenu");
		DestroyPauseMenu clouds = Make<DestroyPauseMenu>("Clouds");
		clouds.m_pauseMenu = pauseMenu;
		clouds.SendMessage("OnCloudMoveOutEnd");
		Engine.Run();
		Assert.False(pauseMenu);
	}

	[Theory]
	[InlineData(10f, true)]
	[InlineData(80f, false)]
	public void AnimationSoundsPlayOnlyNearTheCamera(float x, bool heard)
	{
		AudioController audio = Make<AudioController>("AudioController");
		GameObject camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject door = At(Make("Door"), x, 0);
		door.AddComponent<AnimationSoundTrigger>();
		tk2dSpriteAnimator animator = door.AddComponent<tk2dSpriteAnimator>();
		animator.Library.Add(new tk2dSpriteAnimationClip { name = "Open", frames = new[] { new tk2dSpriteAnimationFrame { triggerEvent = true, eventInt = 1, eventInfo = "Creak" } } });
		animator.Play("Open");
		Engine.Run(2);
		Assert.Equal(heard, audio.IsPlaying("Creak"));
	}

	[Fact]
	public void ZSortingOrdersSpritesByPosition()
	{
		tk2dSprite sprite = At(Make("Sprite"), 3.7f, 2.2f).AddComponent<tk2dSprite>();
		sprite.gameObject.AddComponent<ZSorting>();
		SpriteRenderer plain = At(Make("Plain"), -2.5f, 1.9f).AddComponent<SpriteRenderer>();
		plain.gameObject.AddComponent<ZSorting>()._offset = 5;
		Engine.Run();
		// Expected orders: 1 for the tk2d sprite at (3.7, 2.2), and 9 for the plain renderer at
		// (-2.5, 1.9) with _offset 5.
		Assert.Equal(1, sprite.SortingOrder);
		Assert.Equal(9, plain.sortingOrder);
	}

	[Fact]
	public void WeightCounterShowsKilograms()
	{
		GUIText text = Make<GUIText>("Weight");
		WeightCounter counter = text.gameObject.AddComponent<WeightCounter>();
		Engine.Run();
		// The label reads 0 kg before any weight is set and updates at once on SetCollectedWeight,
		// without another frame.
		Assert.Equal("0 kg", text.text);
		counter.SetCollectedWeight(5);
		Assert.Equal("5 kg", text.text);
	}
}
