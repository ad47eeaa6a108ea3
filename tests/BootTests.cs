/*
 * Starts the game from its first scene and checks what booting leaves behind: default prefs, the
 * language choice, the objects kept for later scenes, immersive mode and the registered in-app
 * products. It also checks the back button's quit dialog. FirstScene builds the objects the boot
 * code is wired to, and each test then runs frames until a scene is requested.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	/// <summary>The first scene: AppEntry, its audio controller prefab and the back-button object.</summary>
	static AppEntry FirstScene()
	{
		AppEntry entry = Make<AppEntry>("AppEntry");
		entry.audioController = Engine.Prefab("AudioController").AddComponent<AudioController>();
		entry.backButtonHandler = Make("BackButtonHandler");
		entry.backButtonHandler.AddComponent<AndroidBackButtonHandler>();
		return entry;
	}

	[Fact]
	public void BootPreparesTheGameAndAsksForPreLoading()
	{
		Engine.Language = SystemLanguage.German;
		AppEntry entry = FirstScene();

		// By the handoff to PreLoading, each of the four worlds has 1 unlocked level,
		// LastPlayedLevel is -1 and sound is on.
		Assert.Equal("PreLoading", NextScene());
		for (int world = 1; world <= 4; world++)
			Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevelWorld_0" + world));
		Assert.Equal(-1, PlayerPrefs.GetInt("LastPlayedLevel"));
		Assert.Equal(1, PlayerPrefs.GetInt("SoundOnOff"));
		Assert.Equal("German", PlayerPrefs.GetString("Language"));
		Assert.Equal("German", Localization.language);
		// The table has no German column: the first one is shown.
		Assert.Equal("Quit", Localization.Get("Quit_Title"));
		// Unity's bool test on a destroyed object is false, so the AppEntry object must be gone
		// while the back-button handler is still found.
		Assert.False(entry);
		Assert.NotNull(GameObject.Find("BackButtonHandler"));
		Assert.True(StartMenu.audioControllerObject);
		Assert.True(SA_Singleton<ImmersiveMode>.instance.immersive);
		// Products are registered in this order: the complete pack first, then worlds 2 to 4.
		Assert.Equal(new[] { BillingManager.IAP_COMPLETE, BillingManager.IAP_WORLD_2, BillingManager.IAP_WORLD_3, BillingManager.IAP_WORLD_4 },
			AndroidInAppPurchaseManager.instance.Products);
	}

	[Theory]
	[InlineData(SystemLanguage.Chinese)]
	[InlineData(SystemLanguage.Unknown)]
	public void UnsupportedLanguagesFallBackToEnglish(SystemLanguage language)
	{
		Engine.Language = language;
		FirstScene();
		NextScene();
		Assert.Equal("English", Localization.language);
		Assert.Equal("English", PlayerPrefs.GetString("Language"));
		// Chinese and Unknown both end in English, in the prefs and in the active language, with
		// no system language recorded.
		Assert.Null(Localization.systemLanguage);
	}

	[Fact]
	public void BootKeepsExistingPrefs()
	{
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 7);
		PlayerPrefs.SetInt("SoundOnOff", 0);
		FirstScene();
		NextScene();
		Assert.Equal(7, PlayerPrefs.GetInt("UnlockedLevelWorld_01"));
		Assert.Equal(0, PlayerPrefs.GetInt("SoundOnOff"));
		// With prefs already present, boot keeps their values and does not add the world-2 key
		// either.
		Assert.False(PlayerPrefs.HasKey("UnlockedLevelWorld_02"));
	}

	[Fact]
	public void BackButtonAsksBeforeQuitting()
	{
		Make<AndroidBackButtonHandler>("BackButtonHandler");
		Engine.KeyUp(KeyCode.Escape);
		Engine.Run();
		// A second Escape while the dialog is open still leaves exactly one dialog.
		Engine.KeyUp(KeyCode.Escape);
		Engine.Run();
		AndroidDialog dialog = Assert.Single(Object.FindObjectsOfType<AndroidDialog>());
		Assert.Equal(new[] { "Quit", "Do you really want to quit?", "Yes", "No" }, new[] { dialog.title, dialog.message, dialog.yes, dialog.no });

		// No closes the dialog without quitting; a later Escape opens a fresh one, and Yes
		// requests the quit.
		dialog.Answer(AndroidDialogResult.NO);
		Engine.Run();
		Assert.Empty(Object.FindObjectsOfType<AndroidDialog>());
		Assert.False(Engine.QuitRequested);

		Engine.KeyUp(KeyCode.Escape);
		Engine.Run();
		Assert.Single(Object.FindObjectsOfType<AndroidDialog>()).Answer(AndroidDialogResult.YES);
		Assert.True(Engine.QuitRequested);
	}
}
