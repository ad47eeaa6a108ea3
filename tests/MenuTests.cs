/*
 * Tests the start, help and credits menus. Each scene is assembled by hand from named objects and
 * then started with Engine.Run. StartMenuScene wires a StartMenu to its logos, buy and sign-in
 * buttons, cloud cover, an audio controller prefab and a sound toggle. The tests send button
 * messages, taps or key releases, then check the next scene, PlayerPrefs and the audio controller.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	static StartMenu StartMenuScene()
	{
		StartMenu menu = Make<StartMenu>("StartMenu");
		menu.logoEpisode1 = Make("LogoEpisode1");
		menu.logoDemo = Make("LogoDemo");
		menu.buyButton = Button("Buy");
		menu.playServicesButton = Button("PlayServices");
		menu.playServicesButtonSprite = menu.playServicesButton.GetComponent<UISprite>();
		menu.cloudBlende = Clouds();
		menu.audioController = Engine.Prefab("AudioController").AddComponent<AudioController>();
		menu.gameObject.AddComponent<AudioPrefs>().soundButton = Toggle("SoundToggle", menu, "OnSoundOnOff");
		return menu;
	}

	[Theory]
	[InlineData("OnStart", "WorldSelectMenu")]
	[InlineData("OnHelp", "HelpMenu")]
	[InlineData("OnAbout", "AboutMenu")]
	[InlineData("OnBuy", "LevelPack")]
	public void StartMenuButtonsLoadTheirScenesOnceTheCloudsAreIn(string button, string scene)
	{
		// menuToLoad is static. It is preset here so the OnBuy case can show the start menu
		// replacing it with StartMenu as the shop's return scene, while the other buttons leave it
		// untouched.
		BuyLevelPack.menuToLoad = "WorldSelectMenu";
		StartMenu menu = StartMenuScene();
		Engine.Run();
		Assert.True(menu.logoDemo.activeSelf);
		Assert.False(menu.logoEpisode1.activeSelf);
		Assert.True(menu.buyButton.activeSelf);

		menu.SendMessage(button);
		Engine.Run(20);
		// After 20 frames nothing has loaded yet; the requested scene shows up only through
		// NextScene.
		Assert.Null(Engine.LoadedScene);
		Assert.Equal(scene, NextScene());
		Assert.Equal(button == "OnBuy" ? "StartMenu" : "WorldSelectMenu", BuyLevelPack.menuToLoad);
	}

	/// <summary>
	/// Owning world 2 or the complete pack shows the episode logo instead of the demo logo. Only
	/// the complete pack hides the buy button, and world 4 alone changes neither.
	/// </summary>
	[Theory]
	[InlineData("iap_world_2", true, true)]
	[InlineData("iap_world_4", false, false)]
	[InlineData(BillingManager.IAP_COMPLETE, true, false)]
	public void StartMenuShowsWhatIsOwned(string product, bool episodeLogo, bool buyButton)
	{
		PlayerPrefs.SetInt(product, 1);
		StartMenu menu = StartMenuScene();
		Engine.Run();
		Assert.Equal(episodeLogo, menu.logoEpisode1.activeSelf);
		Assert.Equal(!episodeLogo, menu.logoDemo.activeSelf);
		Assert.Equal(buyButton, menu.buyButton.activeSelf);
	}

	[Fact]
	public void EscapeInTheStartMenuQuits()
	{
		StartMenuScene();
		Engine.Run();
		// Escape is acted on when the key is released; the quit shows up as Engine.QuitRequested.
		Engine.KeyUp(KeyCode.Escape);
		Engine.Run();
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void PlayServicesButtonSignsInAndOut()
	{
		GoogleCloud.Init();
		StartMenu menu = StartMenuScene();
		Engine.Run();
		Assert.Equal("Button_Google_Off", menu.playServicesButtonSprite.spriteName);

		// The first call signs in, turns the sprite On and stores 1. A second call signs out and
		// stores 0.
		menu.OnPlayServices();
		Engine.Run(2);
		Assert.Equal("Button_Google_On", menu.playServicesButtonSprite.spriteName);
		Assert.Equal(1, PlayerPrefs.GetInt("GooglePlayServices"));

		menu.OnPlayServices();
		Engine.Run();
		Assert.Equal("Button_Google_Off", menu.playServicesButtonSprite.spriteName);
		Assert.Equal(0, PlayerPrefs.GetInt("GooglePlayServices"));
	}

	[Fact]
	public void SoundSwitchFlipsTheStoredSettingAndTheMusic()
	{
		// With SoundOnOff stored as 0, the menu starts with music off and sound muted. Each tap
		// flips the stored value. Turning sound off clears the music and makes
		// AudioController.Play return null.
		PlayerPrefs.SetInt("SoundOnOff", 0);
		StartMenu menu = StartMenuScene();
		Engine.Run();
		AudioController audio = StartMenu.audioControllerObject;
		UIToggle toggle = menu.GetComponent<AudioPrefs>().soundButton;
		Assert.False(toggle.value);
		Assert.False(audio.musicEnabled);
		Assert.True(audio.soundMuted);

		Tap(toggle.gameObject);
		Assert.Equal(1, PlayerPrefs.GetInt("SoundOnOff"));
		Assert.Equal("World01_Track_01", audio.music);
		Assert.False(audio.soundMuted);

		Tap(toggle.gameObject);
		Assert.Equal(0, PlayerPrefs.GetInt("SoundOnOff"));
		Assert.Null(audio.music);
		Assert.Null(AudioController.Play("ButtonPress"));
	}

	[Fact]
	public void SoundSwitchWithoutAStoredSettingChangesNothing()
	{
		StartMenu menu = StartMenuScene();
		Engine.Run();
		// With no stored key, a tap neither creates the key nor turns the music off.
		Tap(menu.GetComponent<AudioPrefs>().soundButton.gameObject);
		Assert.False(PlayerPrefs.HasKey("SoundOnOff"));
		Assert.True(StartMenu.audioControllerObject.musicEnabled);
	}

	[Fact]
	public void HelpMenuTurnsItsTwoPagesAndGoesBack()
	{
		HelpMenu help = Make<HelpMenu>("HelpMenu");
		help.alignmentGrid = Make<UIGrid>("Grid");
		help.alignmentGrid.cellWidth = 1000f;
		help.scrollView = Make("ScrollView");
		help.scrollView.AddComponent<SpringPanel>().enabled = false;
		help.pageNumberLabel = Make<UILabel>("PageNumber");
		help.cloudBlende = Clouds();
		Engine.Run(40);
		Assert.Equal("1/2", help.pageNumberLabel.text);

		// Previous on the first page keeps page 1, and Next on the last page stays on 2/2, so
		// paging is clamped to the two pages.
		help.OnPreviousPage();
		help.OnNextPage();
		Engine.Run(60);
		Assert.Equal("2/2", help.pageNumberLabel.text);
		help.OnNextPage();
		Engine.Run(60);
		Assert.Equal("2/2", help.pageNumberLabel.text);

		Engine.KeyUp(KeyCode.Escape);
		Assert.Equal("StartMenu", NextScene());
	}

	[Theory]
	[InlineData("time")]
	[InlineData("tap")]
	[InlineData("escape")]
	public void CreditsEndBackInTheStartMenu(string how)
	{
		CreditsMenu credits = Make<CreditsMenu>("Credits");
		credits.cloudBlende = Clouds();
		Engine.Run(40);
		if (how == "tap")
			Engine.MouseDown(Vector3.zero);
		if (how == "escape")
			Engine.KeyUp(KeyCode.Escape);
		// Left alone, the credits load nothing within 200 frames and then load StartMenu within a
		// further 200. A tap or Escape loads it within 40.
		if (how == "time")
		{
			Engine.Run(200);
			Assert.Null(Engine.LoadedScene);
		}
		Assert.Equal("StartMenu", NextScene(how == "time" ? 200 : 40));
	}
}
