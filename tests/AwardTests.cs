/*
 * Checks the screen that follows a finished level. FinishLevel plays a short level up to the award
 * buttons. Each test then reads the stars, counters, rating and stored prefs, or presses a button
 * and checks where the game goes. Level numbers given to PlayLevel are one-based, while
 * LevelManagement.m_currentLevel is zero-based: replaying level 1 leaves index 0, and the level
 * after level 3 is index 3, named 'The Broken Fields 4'.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AwardTests : LevelTest
{
	/// <summary>Plays a short level, with one of its two coins on the way and a sound of its own, up
	/// to the award screen's buttons, tapping the upgrade away.</summary>
	void FinishLevel(int level)
	{
		endX = 20f;
		// The coin at height 5 is on the hero's path and the one at 25 is not, so the score ends
		// at 1 of 2.
		levelContent = root =>
		{
			Box("Coin", root, 10, 5).AddComponent<Collectable>();
			Box("HighCoin", root, 10, 25).AddComponent<Collectable>();
			Make<PlaySoundOnStart>("Wind", root).audioID = "Wind";
		};
		PlayLevel(level);
		Assert.True(audio.IsPlaying("Wind"));
		// While the upgrade notice is shown, each frame a mouse press dismisses it; the wait ends
		// once the continue button is active, within 1500 frames.
		Assert.True(Wait(() =>
		{
			if (awarding.upgradeText.activeInHierarchy)
				Engine.MouseDown(Vector3.zero);
			return awarding.continueButton.gameObject.activeSelf;
		}, 1500));
	}

	bool Walking() { return HeroObject.activeSelf && Hero.state == PlayerController.State.WALK; }

	[Fact]
	public void TheAwardScreenUnlocksShowsTheUpgradeCountsAndRates()
	{
		FinishLevel(3);
		Assert.Equal(4, PlayerPrefs.GetInt("UnlockedLevelWorld_01"));
		Assert.Equal(3, PlayerPrefs.GetInt("LastPlayedLevel"));
		Assert.Equal("BatteryUpgrade", awarding.upgradeText.GetComponent<UILocalize>().key);
		Assert.Equal("Abrechnung_Battery", awarding.upgradeImage.GetComponent<tk2dSprite>().spriteName);
		// One coin of two gives 1/2 = 0.5: two of three stars, 'Awesome', and a stored score of
		// 0.5.
		Assert.Equal("1", awarding.scoreCounter.GetComponent<UILabel>().text);
		Assert.Equal("2", awarding.maxScoreCounter.GetComponent<UILabel>().text);
		Assert.Equal(new[] { true, true, false }, new[] { awarding.star1.activeSelf, awarding.star2.activeSelf, awarding.star3.activeSelf });
		Assert.Equal("Awesome", awarding.feedbackText.GetComponent<UILabel>().text);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("ScoreLevel_World_01_3"));
		Assert.False(audio.IsPlaying("Wind"));
		Assert.True(awarding.buyButton.gameObject.activeSelf);

		awarding.OnNextLevel();
		Assert.True(Wait(() => LevelManagement.m_currentLevel == 3 && Walking(), 900));
		Assert.False(awarding.gameObject.activeInHierarchy);
		Assert.Equal("The Broken Fields 4", management.stageNamePanel.GetComponentInChildren<UILabel>().text);
	}

	[Theory]
	[InlineData("OnReplay", null)]
	[InlineData("OnLoadWorldSelect", "WorldSelectMenu")]
	[InlineData("OnBuy", "LevelPack")]
	public void AwardButtonsReplayOrLeave(string button, string scene)
	{
		FinishLevel(1);
		// SendMessage calls the handler as a UI button would; a null scene means the level
		// restarts in place instead of loading a scene.
		awarding.SendMessage(button);
		if (scene == null)
			Assert.True(Wait(() => !awarding.gameObject.activeInHierarchy && Walking(), 900));
		else
			Assert.Equal(scene, NextScene(300));
		Assert.Equal(0, LevelManagement.m_currentLevel);
		// Only the buy button sends the shop back to the world select; the others keep the
		// StartMenu default set by the base class.
		Assert.Equal(button == "OnBuy" ? "WorldSelectMenu" : "StartMenu", BuyLevelPack.menuToLoad);
	}

	[Theory]
	[InlineData(0, 2, 0, "Okay")]
	[InlineData(1, 3, 1, "Great")]
	[InlineData(2, 2, 3, "Excellent")]
	public void StarsAndRatingFollowTheScoreAndOnlyABetterScoreIsStored(int collected, int max, int stars, string rating)
	{
		// With a stored best of 0.4, 0/2 and 1/3 (about 0.33) keep 0.4, while 2/2 stores 1.
		PlayerPrefs.SetFloat("ScoreLevel_World_01_1", 0.4f);
		OpenLevel(1);
		Engine.Run(3);
		// The award methods are driven directly, without playing: 0 of 2 gives no star and 'Okay',
		// 1 of 3 one star and 'Great', 2 of 2 three stars and 'Excellent'.
		awarding.SetMaxScore(max);
		awarding.SetCollected(collected);
		awarding.ShowRating();
		Assert.Equal(stars, new[] { awarding.star1, awarding.star2, awarding.star3 }.Count(star => star.activeSelf));
		Assert.Equal(rating, awarding.feedbackText.GetComponent<UILabel>().text);
		Assert.Equal(Math.Max(0.4f, (float)collected / max), PlayerPrefs.GetFloat("ScoreLevel_World_01_1"));
	}

	[Theory]
	[InlineData(29, "", "LevelselectStone")]
	[InlineData(29, "SneakPeak2", null)]
	[InlineData(30, "SneakPeak2", "LevelselectPlayground")]
	[InlineData(30, "iap_world_2", null)]
	[InlineData(59, "iap_world_2", "LevelselectPlayground")]
	[InlineData(60, "SneakPeak3", "LevelselectDocuments")]
	[InlineData(89, "SneakPeak4", null)]
	[InlineData(90, "iap_world_3", "LevelselectSecrets")]
	[InlineData(119, BillingManager.IAP_COMPLETE, null)]
	public void ThePurchaseGateStandsAtEachWorldsEnd(int finished, string owned, string shopBackTo)
	{
		// finished is the zero-based index just played. With nothing owned, leaving 29 opens the
		// LevelPack shop; SneakPeak2 lets play pass on to 30 but not beyond it, and iap_world_2
		// continues from 30 but still meets the gate after 59.
		if (owned != "")
			PlayerPrefs.SetInt(owned, 1);
		OpenLevel(1);
		Engine.Run(3);
		LevelManagement.m_currentLevel = finished;
		management.LoadNextLevel();
		Engine.Run();
		if (shopBackTo != null)
		{
			Assert.Equal("LevelPack", Engine.LoadedScene);
			Assert.Equal(shopBackTo, BuyLevelPack.menuToLoad);
		}
		else
		{
			Assert.Null(Engine.LoadedScene);
			// After the last level the first one follows.
			Assert.Equal((finished + 1) % 120, LevelManagement.m_currentLevel);
		}
	}
}
