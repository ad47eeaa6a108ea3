/*
 * Builds small levels around one hazard or prop each, plays or opens them, and waits on the
 * states, sounds and spawned objects that show the hazard worked. Each test sets levelContent
 * before PlayLevel or OpenLevel, and the lambda stores the objects to check in the test's locals.
 * Clip and Solid are local helpers. Clip makes a sprite animation with one event frame. Solid
 * makes a non-trigger box that Body gives a Rigidbody, so it falls and collides.
 */
using UnityEngine;
using Xunit;

public class HazardTests : LevelTest
{
	PlayerController.State State { get { return Hero.state; } }

	static tk2dSpriteAnimationClip Clip(string name, int frames, int eventFrame, int eventInt = 0, string eventInfo = "")
	{
		// Every frame carries eventInt and eventInfo, but only the frame at eventFrame triggers:
		// Clip("Canon_Shot", 3, 1) gives three frames with the event on the second.
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name, frames = new tk2dSpriteAnimationFrame[frames] };
		for (int i = 0; i < frames; i++)
			clip.frames[i] = new tk2dSpriteAnimationFrame { triggerEvent = i == eventFrame, eventInt = eventInt, eventInfo = eventInfo };
		return clip;
	}

	static GameObject Solid(string name, GameObject level, float x, float y)
	{
		GameObject go = Box(name, level, x, y, 4, false);
		Body(go);
		return go;
	}

	[Fact]
	public void ACactusWithoutSupportFallsAndCrushesWhatItLandsOn()
	{
		GameObject cactus = null, crate = null;
		levelContent = level =>
		{
			crate = Box("Crate", level, 40, 5, 4, false);
			cactus = Solid("Cactus", level, 40, 15);
			Sprite(cactus);
			cactus.AddComponent<Cactus>();
		};
		OpenLevel(1);
		Engine.Run(2);
		// The cactus starts 10 above the crate with nothing between them; the crate is deactivated
		// with CrushPuff, and 120 frames later the cactus rests at 4.5, checked to one decimal.
		Assert.True(Wait(() => !crate.activeSelf, 300));
		Assert.True(audio.IsPlaying("CrushPuff"));
		Engine.Run(120);
		Assert.Equal(4.5f, cactus.transform.position.y, 1);
	}

	[Fact]
	public void ACannonTakesTheHeroInAndFiresHimThroughCrushables()
	{
		GameObject crate = null;
		levelContent = level =>
		{
			Canon(level);
			crate = Box("Crate", level, 30, 10);
			// The crate at x 30 lies past the emitter at x 24, in the hero's line of flight; for
			// this type the test expects the CrushPaper sound.
			crate.AddComponent<Crushable>().type = Crushable.Type.DOCUMENTS;
		};
		PlayLevel(1);
		// Inside the cannon the hero is hidden; fired out he is in CRUSH, deactivates the crate,
		// then falls at or past x 35.
		Assert.True(Wait(() => State == PlayerController.State.CANON_IN));
		Assert.False(Hero.meshRenderer.enabled);
		Assert.True(Wait(() => State == PlayerController.State.CRUSH));
		Assert.True(Wait(() => !crate.activeSelf));
		Assert.True(audio.IsPlaying("CrushPaper"));
		Assert.True(Wait(() => State == PlayerController.State.FALL));
		Assert.True(HeroObject.transform.position.x >= 35);
	}

	/// <summary>A cannon at x 20 that fires the hero out at (24, 10).</summary>
	static void Canon(GameObject level)
	{
		GameObject canon = Solid("Canon", level, 20, 5);
		Sprite(canon).Library.Add(Clip("Canon_Shot", 3, 1));
		canon.AddComponent<Canon>().emitter = At(Make("Emitter", canon), 24, 10);
	}

	[Fact]
	public void ABeamOutOfACrushGivesTheHeroHisSizeBack()
	{
		// The Canon method fits levelContent directly, since it takes the level object.
		levelContent = Canon;
		PlayLevel(1);
		// Beaming out needs a charged battery as well as the CRUSH state; after the click the hero
		// walks again with his collider back at 2 by 4 by 2.
		Assert.True(Wait(() => State == PlayerController.State.CRUSH && Energy.IsBatteryCharged()));
		Click(30, 10);
		Engine.Run();
		Assert.True(Wait(() => State == PlayerController.State.WALK));
		Assert.Equal(new Vector3(2, 4, 2), HeroObject.GetComponent<BoxCollider>().size);
	}

	[Fact]
	public void AFireThrowerThrowsFireballsThatKillTheHero()
	{
		levelContent = level =>
		{
			GameObject thrower = Solid("FireThrower", level, 40, 5);
			// Sixty looping frames with the event on the first, carrying 1 and 'FireThrow', so the
			// event comes round on every loop; the test expects the FireThrow sound.
			tk2dSpriteAnimationClip throwing = Clip("FireThrower_Throw", 60, 0, 1, "FireThrow");
			throwing.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
			Sprite(thrower).Library.Add(throwing);
			FireThrower fireThrower = thrower.AddComponent<FireThrower>();
			fireThrower.m_emitterLeft = At(Make("Left", thrower), 36, 5);
			// Turned 180 degrees about y, the left emitter faces negative x, which is why the
			// first fireball clone is expected to move left after three frames.
			fireThrower.m_emitterLeft.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			fireThrower.m_emitterRight = At(Make("Right", thrower), 44, 5);
			fireThrower.fireBall = Engine.Prefab("FireBall");
			fireThrower.fireBall.AddComponent<BoxCollider>();
			// Without gravity the fireball flies straight.
			Body(fireThrower.fireBall).useGravity = false;
			fireThrower.fireBall.AddComponent<FireBall>().fireBallExplosion = Engine.Prefab("FireBallExplosion");
		};
		OpenLevel(1);
		Engine.Run(3);
		Assert.True(GameObject.Find("FireBall(Clone)").GetComponent<Rigidbody>().velocity.x < 0);
		Assert.True(audio.IsPlaying("FireThrow"));
		// The hero must explode within 900 frames, and an explosion clone must exist.
		Assert.True(Wait(() => HeroObject.activeSelf && State == PlayerController.State.EXPLODE, 900));
		Assert.NotNull(GameObject.Find("FireBallExplosion(Clone)"));
	}

	[Fact]
	public void ScaredFishExplodeInAChainAndClearTheWay()
	{
		GameObject low = null, high = null;
		levelContent = level =>
		{
			// Two fish stacked at x 20, both counted as ground, stand in the way; both must be
			// deactivated, then the hero passes x 25.
			foreach (float y in new[] { 5f, 10f })
			{
				GameObject fish = Box("Fish", level, 20, y, 5, false);
				fish.AddComponent<IsGround>();
				Sprite(fish);
				fish.AddComponent<Fish>();
				if (y == 5f) low = fish; else high = fish;
			}
		};
		PlayLevel(1);
		Assert.True(Wait(() => !low.activeSelf && !high.activeSelf));
		Assert.True(Wait(() => HeroObject.transform.position.x > 25));
	}

	[Fact]
	public void PoppingADogsBalloonDropsItHarmlesslyAndItPuffsIntoACollectable()
	{
		GameObject dog = null;
		levelContent = level =>
		{
			// The dog hangs at height 15 with gravity off and a DeathCollider, above a balloon
			// child at height 5 on the hero's path.
			dog = Solid("Dog", level, 20, 15);
			dog.GetComponent<Rigidbody>().useGravity = false;
			dog.AddComponent<DeathCollider>();
			Dog dogScript = dog.AddComponent<Dog>();
			dogScript.sprite = Sprite(dog).gameObject;
			dogScript.collectable = Engine.Prefab("DogCoin");
			Box("Balloon", dog, 20, 5).AddComponent<PopBalloon>().sprite = dogScript.sprite;
		};
		PlayLevel(1);
		// Popping turns gravity on; the dog then leaves a DogCoin clone and is deactivated while
		// the hero still walks, so landing did not kill him.
		Assert.True(Wait(() => dog.GetComponent<Rigidbody>().useGravity));
		Assert.True(Wait(() => GameObject.Find("DogCoin(Clone)") != null));
		Assert.True(Wait(() => !dog.activeSelf));
		Assert.Equal(PlayerController.State.WALK, State);
	}

	[Fact]
	public void AGeenieFleesAndRevealsItsHiddenObjectsOneByOne()
	{
		GameObject geenie = null, step = null, coin = null;
		levelContent = level =>
		{
			step = Block(level, 40, 10);
			coin = Box("Coin", level, 45, 10);
			coin.AddComponent<Collectable>();
			geenie = Box("Geenie", level, 15, 5);
			Sprite(geenie);
			Geenie geenieScript = geenie.AddComponent<Geenie>();
			geenieScript.hiddenObjects = new[] { step, coin };
			geenieScript.buildMark = Engine.Prefab("BuildMark");
			geenieScript.buildMark.AddComponent<BuildMark>();
		};
		PlayLevel(1);
		// At start the step and coin are hidden, with one BuildMark for each; once the Geenie is
		// gone both show, no marks remain, and each is flagged usedByGeenie.
		Assert.False(step.activeSelf || coin.activeSelf);
		Assert.Equal(2, Object.FindObjectsOfType<BuildMark>().Length);
		Assert.True(Wait(() => !geenie.activeSelf));
		Assert.True(step.activeSelf && coin.activeSelf);
		Assert.Empty(Object.FindObjectsOfType<BuildMark>());
		Assert.True(step.GetComponent<IsGround>().usedByGeenie && coin.GetComponent<Collectable>().usedByGeenie);
	}

	[Fact]
	public void GrandmaChargesABatteryAndLeaves()
	{
		GameObject grandma = null;
		levelContent = level =>
		{
			grandma = Box("Grandma", level, 5, 5);
			Sprite(grandma);
			grandma.AddComponent<Grandma>();
		};
		PlayLevel(1);
		// Once Grandma is gone, one battery is charged, the hero is still left of x 5, and
		// CollectGranny is playing.
		Assert.True(Wait(() => !grandma.activeSelf));
		Assert.Equal(1, Energy.GetNumberOfChargedBatteries());
		Assert.True(HeroObject.transform.position.x < 5);
		Assert.True(audio.IsPlaying("CollectGranny"));
	}

	[Fact]
	public void ACrumbleStoneGivesWayUnderTheHero()
	{
		GameObject stone = null;
		// The hole at x 20 is filled by the stone at height 0, so the hero walks onto it.
		holes = new[] { 20f };
		levelContent = level =>
		{
			stone = Box("CrumbleStone", level, 20, 0, 5, false);
			stone.AddComponent<IsGround>();
			stone.AddComponent<tk2dSpriteAnimator>().Library.Add(Clip("CrumbleStone_Fall", 10, 5));
			stone.AddComponent<CrumbleStone>().crumpleParticles = Make<ParticleSystem>("Dust", stone);
			stone.GetComponent<CrumbleStone>().crumpleParticles.duration = 1f;
		};
		PlayLevel(1);
		// The collider turns off first, with the dust playing, then the stone deactivates and the
		// hero explodes below -15.
		Assert.True(Wait(() => !stone.GetComponent<Collider>().enabled));
		Assert.True(stone.GetComponent<CrumbleStone>().crumpleParticles.isPlaying);
		Assert.True(Wait(() => !stone.activeSelf));
		Assert.True(Wait(() => State == PlayerController.State.EXPLODE));
		Assert.True(HeroObject.transform.position.y < -15);
	}

	[Fact]
	public void ADeadlyBlockRemovesCrushablesAndExplodesFireballs()
	{
		GameObject crate = null, ball = null;
		levelContent = level =>
		{
			Box("DeadlyBlock", level, 50, 10).AddComponent<DeadlyBlock>();
			crate = Solid("Crate", level, 50, 20);
			crate.AddComponent<Crushable>();
			ball = Box("FireBall", level, 60, 10, 1, false);
			Body(ball).useGravity = false;
			ball.AddComponent<FireBall>().fireBallExplosion = Engine.Prefab("Burst");
		};
		OpenLevel(1);
		// The crate starts 10 above the block, and 40 frames let it come down before the fireball
		// at x 60 is sent left at 10 units a second.
		Engine.Run(40);
		ball.GetComponent<Rigidbody>().velocity = Vector3.left * 10;
		// !ball uses Unity's object truth test, so the fireball must be destroyed, not just
		// deactivated, and its Burst clone must exist.
		Assert.True(Wait(() => !crate.activeSelf && !ball));
		Assert.NotNull(GameObject.Find("Burst(Clone)"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DeathCollidersAndTriggersKillTheHeroOnTouch(bool trigger)
	{
		levelContent = level =>
		{
			// The flag makes the box a trigger or a solid collider, which picks DeathTrigger or
			// DeathCollider; either way the hero explodes between x 5 and 9, short of x 10.
			GameObject spikes = Box("Spikes", level, 10, 5, 4, trigger);
			if (trigger)
				spikes.AddComponent<DeathTrigger>();
			else
				spikes.AddComponent<DeathCollider>();
		};
		PlayLevel(1);
		Assert.True(Wait(() => State == PlayerController.State.EXPLODE));
		Assert.InRange(HeroObject.transform.position.x, 5f, 9f);
	}

	[Fact]
	public void SceneryTurnsAndScrollsUntilPausedAndSavepointsKeepThePropellersTurn()
	{
		GameObject propeller = null;
		MeshRenderer layer = null;
		levelContent = level =>
		{
			propeller = Make("Propeller", level);
			propeller.AddComponent<Propeller>();
			propeller.AddComponent<Rotate>().speed = 90f;
			layer = At(Make("Layer", level), 0, 0).AddComponent<MeshRenderer>();
			layer.transform.position = new Vector3(0, 0, 10);
			layer.gameObject.AddComponent<LayerUVAnimation>();
		};
		PlayLevel(1);
		// The snapshot is taken before the turn is measured, so restoring it brings back savedTurn
		// exactly.
		Savepoint.CreateWorldSnapshot();
		Vector3 savedTurn = propeller.transform.right;
		Engine.Run(30);
		// 90 degrees a second, clockwise, for half a second.
		Assert.True(Vector3.Distance(Quaternion.AngleAxis(-45f, Vector3.forward) * savedTurn, propeller.transform.right) < 0.01f);
		// The layer's texture offset has moved on in x while the level runs.
		Vector2 offset = layer.material.GetTextureOffset("_MainTex");
		Assert.True(offset.x > 0);

		// While paused, 30 frames change neither the propeller's turn nor the texture offset.
		management.Pause(true);
		Vector3 turn = propeller.transform.right;
		Engine.Run(30);
		Assert.Equal(turn, propeller.transform.right);
		Assert.Equal(offset.x, layer.material.GetTextureOffset("_MainTex").x);

		management.Pause(false);
		// Restoring after unpausing returns the propeller to the direction it had at the snapshot.
		Savepoint.RestoreWorldSnapshot();
		Assert.Equal(savedTurn, propeller.transform.right);
	}

	[Fact]
	public void HintsShowAtTheirTriggersAndClearWhenTheHeroDies()
	{
		MeshRenderer sign = null;
		levelContent = level =>
		{
			HintTrigger hint = Box("Hint", level, 10, 5).AddComponent<HintTrigger>();
			hint.textToDisplay = "World_02";
			hint.hintTextAnchor = At(Make("Anchor", level), 12, 9).transform;
			sign = Make<MeshRenderer>("Sign", level);
			// Along the path from x 10 to 40 lie: a hint, show sign, hide sign, a second hint
			// without anchor, show sign again, then spikes.
			Box("ShowSign", level, 15, 5).AddComponent<ActivateTrigger>().meshesLinked = new[] { sign };
			ActivateTrigger hide = Box("HideSign", level, 20, 5).AddComponent<ActivateTrigger>();
			hide.triggerType = ActivateTrigger.TriggerType.DEACTIVATE;
			hide.meshesLinked = new[] { sign };
			Box("Hint2", level, 25, 5).AddComponent<HintTrigger>().textToDisplay = "World_03";
			Box("ShowSign2", level, 30, 5).AddComponent<ActivateTrigger>().meshesLinked = new[] { sign };
			Box("Spikes", level, 40, 5).AddComponent<DeathTrigger>();
		};
		PlayLevel(1);
		UILabel label = GameObject.Find("HintTag").GetComponent<UILabel>();
		Assert.Equal("", label.text);
		Assert.False(sign.enabled);
		// The key World_02 shows as 'Burning Playground'; one frame later the label sits at the
		// anchor (12, 9).
		Assert.True(Wait(() => label.text == "Burning Playground"));
		Engine.Run();
		Assert.Equal(new Vector3(12, 9, 0), label.transform.localPosition);
		Assert.True(Wait(() => sign.enabled));
		Assert.True(Wait(() => !sign.enabled));
		// By the time the sign is hidden, the label is empty again, before World_03 shows as 'Lost
		// Documents'.
		Assert.Equal("", label.text);
		Assert.True(Wait(() => sign.enabled && label.text == "Lost Documents"));

		// Dying at the spikes empties the label, hides the sign and resets the label's follow
		// target.
		Assert.True(Wait(() => State == PlayerController.State.EXPLODE));
		Assert.Equal("", label.text);
		Assert.False(sign.enabled);
		Assert.False(label.GetComponent<UIFollowTarget>().isInit);
	}
}
