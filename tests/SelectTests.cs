/*
 * Tests the world select and level select menus against progress stored in PlayerPrefs.
 * WorldSelectScene and LevelSelectScene assemble each menu from named objects. The level select
 * also gets a page prefab and a button prefab, whose copies end up under its grid. Tests seed
 * unlock keys UnlockedLevelWorld_0N, per-level scores ScoreLevel_World_0N_L and purchase keys.
 * They then run the scene and check labels, locks, stars and the scene that loads next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SelectTests : GameTest
{
	static GameObject WorldButton(string name)
	{
		GameObject button = Button(name);
		foreach (string child in new[] { "WorldName", "counter", "Sprite", "Lock" })
			Make(child, button);
		return button;
	}

	static WorldSelect WorldSelectScene()
	{
		WorldSelect menu = Make<WorldSelect>("WorldSelect");
		menu.buyButton = Button("Buy");
		menu.cloudBlende = Clouds();
		menu.buttonWorldOfStones = WorldButton("Stones");
		menu.buttonBurningPlayground = WorldButton("Playground");
		menu.buttonLostDocuments = WorldButton("Documents");
		menu.buttonLockedSecrets = WorldButton("Secrets");
		menu.labelStoneWorldComplete = Make<UILabel>("StonesComplete");
		menu.labelPlayWorldComplete = Make<UILabel>("PlaygroundComplete");
		menu.labelDocumentsWorldComplete = Make<UILabel>("DocumentsComplete");
		menu.labelSecretsWorldComplete = Make<UILabel>("SecretsComplete");
		return menu;
	}

	/// <summary>
	/// A world counts as open only when its collider and UIButton are enabled and its Lock child is
	/// hidden.
	/// </summary>
	static bool Open(GameObject worldButton)
	{
		return worldButton.collider.enabled && worldButton.GetComponent<UIButton>().enabled && !worldButton.transform.Find("Lock").gameObject.activeSelf;
	}

	[Fact]
	public void WorldSelectShowsProgressAndWhichWorldsAreOpen()
	{
		for (int world = 1; world <= 4; world++)
			PlayerPrefs.SetInt("UnlockedLevelWorld_0" + world, world == 3 ? 0 : 1);
		PlayerPrefs.SetFloat("ScoreLevel_World_01_1", 1f);
		PlayerPrefs.SetFloat("ScoreLevel_World_01_2", 0.5f);
		PlayerPrefs.SetInt("iap_world_2", 1);
		PlayerPrefs.SetInt("SneakPeak3", 1);
		WorldSelect menu = WorldSelectScene();
		Engine.Run();

		// 5% fits the two stone scores summed over a world of 30 levels: (1 + 0.5) / 30 = 0.05.
		Assert.Equal("5%", menu.labelStoneWorldComplete.text);
		Assert.Equal("0%", menu.labelPlayWorldComplete.text);
		Assert.True(Open(menu.buttonWorldOfStones));
		Assert.True(Open(menu.buttonBurningPlayground));
		// A sneak peek opens world 3 only once its unlock key is above 0.
		Assert.False(Open(menu.buttonLostDocuments));
		Assert.True(menu.buttonLostDocuments.transform.Find("Lock").gameObject.activeSelf);
		Assert.Equal(Color.gray, menu.buttonLostDocuments.GetComponent<UIButton>().defaultColor);
		// World 4 is not owned, so it shows the demo stone sprite, has no collider and hides its
		// name.
		Assert.Equal("WorldSelect_StoneBlock_Demo", menu.buttonLockedSecrets.GetComponent<UISprite>().spriteName);
		Assert.False(menu.buttonLockedSecrets.collider.enabled);
		Assert.False(menu.buttonLockedSecrets.transform.Find("WorldName").gameObject.activeSelf);
		Assert.True(menu.buyButton.activeSelf);

		menu.OnLoadBurningPlayground();
		Assert.Equal("LevelselectPlayground", NextScene());
	}

	[Fact]
	public void OldScoresMoveToTheWorldKeysOnceAndTheHigherWins()
	{
		PlayerPrefs.SetFloat("ScoreLevel0", 0.5f);
		PlayerPrefs.SetFloat("ScoreLevel_World_01_1", 0.25f);
		PlayerPrefs.SetFloat("ScoreLevel31", 0.5f);
		PlayerPrefs.SetFloat("ScoreLevel_World_02_2", 1f);
		PlayerPrefs.SetFloat("ScoreLevel119", 0.75f);
		PlayerPrefs.SetInt("UnlockedLevelWorld_04", 30);
		WorldSelectScene();
		Engine.Run();

		Assert.Equal(0.5f, PlayerPrefs.GetFloat("ScoreLevel_World_01_1"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("ScoreLevel_World_02_2"));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("ScoreLevel_World_04_30"));
		Assert.False(PlayerPrefs.HasKey("ScoreLevel0") || PlayerPrefs.HasKey("ScoreLevel31") || PlayerPrefs.HasKey("ScoreLevel119"));
		// A score for a world's last level opens what follows it.
		Assert.Equal(31, PlayerPrefs.GetInt("UnlockedLevelWorld_04"));
	}

	[Theory]
	[InlineData("OnLoadWorldOfStones", "LevelselectStone")]
	[InlineData("OnBack", "StartMenu")]
	[InlineData("OnBuy", "LevelPack")]
	public void WorldSelectButtonsLoadTheirScenes(string button, string scene)
	{
		WorldSelect menu = WorldSelectScene();
		Engine.Run(40);
		menu.SendMessage(button);
		Assert.Equal(scene, NextScene());
		// OnBuy stores WorldSelectMenu as the shop's return scene; the other buttons are expected
		// to leave StartMenu.
		Assert.Equal(button == "OnBuy" ? "WorldSelectMenu" : "StartMenu", BuyLevelPack.menuToLoad);
	}

	/// <summary>
	/// Page and LevelButton are prefabs the menu copies. Each button carries a Label, a StarPanel
	/// of three stars and a hidden Lock, all of which the helpers below read by name.
	/// </summary>
	static BuildLevelSelectMenu LevelSelectScene(string world)
	{
		BuildLevelSelectMenu menu = Make<BuildLevelSelectMenu>("LevelSelect");
		menu.worldName = world;
		menu.buyButton = Button("Buy");
		menu.cloudBlende = Clouds();
		menu.alignmentGrid = Make<UIGrid>("Grid");
		menu.alignmentGrid.cellWidth = 1000f;
		menu.scrollView = Make("ScrollView");
		menu.scrollView.AddComponent<SpringPanel>().enabled = false;
		menu.captionLabel = Make<UILabel>("Caption");
		menu.pageNumberLabel = Make<UILabel>("PageNumber");
		menu.levelSelectPage = Engine.Prefab("Page");
		menu.levelSelectPage.AddComponent<UIPanel>();
		menu.levelSelectPage.AddComponent<BoxCollider>();
		Button("ArrowLeft", menu.levelSelectPage);
		Button("ArrowRight", menu.levelSelectPage);
		menu.levelSelectButton = Engine.Prefab("LevelButton");
		menu.levelSelectButton.AddComponent<UISprite>().spriteName = "LevelSelect_Button";
		menu.levelSelectButton.AddComponent<UIButton>();
		menu.levelSelectButton.AddComponent<BoxCollider>();
		menu.levelSelectButton.AddComponent<LoadLevelButtonData>();
		Make<UILabel>("Label", menu.levelSelectButton);
		GameObject stars = Make("StarPanel", menu.levelSelectButton);
		for (int i = 1; i <= 3; i++)
			Make<UISprite>("Star" + i, stars);
		Make<UISprite>("Lock", menu.levelSelectButton).gameObject.SetActive(false);
		return menu;
	}

	static List<GameObject> LevelButtons(BuildLevelSelectMenu menu)
	{
		// Flattens the pages under the grid into their level buttons in page order. Inactive ones
		// are included because GetComponentsInChildren is called with true.
		return menu.alignmentGrid.GetChildList().SelectMany(page => page.GetComponentsInChildren<LoadLevelButtonData>(true)).Select(data => data.gameObject).ToList();
	}

	static int StarsOn(GameObject button)
	{
		// A star counts as lit when its sprite name ends with _On.
		return button.transform.Find("StarPanel").GetComponentsInChildren<UISprite>().Count(star => star.spriteName.EndsWith("_On"));
	}

	static string Label(GameObject button)
	{
		return button.transform.Find("Label").GetComponent<UILabel>().text;
	}

	[Fact]
	public void LevelSelectBuildsPagesOfNumberedButtons()
	{
		// With 3 levels unlocked, levels 1 to 3 are open and level 4 is locked. There are 30
		// buttons on 3 pages.
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 3);
		PlayerPrefs.SetFloat("ScoreLevel_World_01_1", 1f);
		PlayerPrefs.SetFloat("ScoreLevel_World_01_2", 0.5f);
		BuildLevelSelectMenu menu = LevelSelectScene("The Broken Fields");
		Engine.Run();

		List<Transform> pages = menu.alignmentGrid.GetChildList();
		List<GameObject> buttons = LevelButtons(menu);
		Assert.Equal(3, pages.Count);
		Assert.Equal(30, buttons.Count);
		Assert.Equal("1/3", menu.pageNumberLabel.text);
		Assert.Equal(new[] { "1", "2", "3" }, buttons.Take(3).Select(Label));
		// Scores of 1, 0.5 and none give 3, 2 and 0 stars.
		Assert.Equal(new[] { 3, 2, 0 }, buttons.Take(3).Select(StarsOn));
		Assert.True(buttons[3].transform.Find("Lock").gameObject.activeSelf);
		Assert.False(buttons[3].collider.enabled);
		// Only the last button, level 30, uses the Hardcore sprite here.
		Assert.Equal("LevelSelect_Button_Hardcore", buttons[29].GetComponent<UISprite>().spriteName);
		// The first page hides its left arrow and the last page hides its right arrow.
		Assert.False(pages[0].Find("ArrowLeft").gameObject.activeSelf);
		Assert.False(pages[2].Find("ArrowRight").gameObject.activeSelf);

		Tap(pages[0].Find("ArrowRight").gameObject);
		Engine.Run(60);
		Assert.Equal("2/3", menu.pageNumberLabel.text);
		Tap(pages[1].Find("ArrowLeft").gameObject);
		Engine.Run(60);
		Assert.Equal("1/3", menu.pageNumberLabel.text);

		// buttons[1] is level 2. Tapping it sets the static level to 2 and loads LevelManagement,
		// the same path LevelTest.OpenLevel follows.
		Tap(buttons[1]);
		Assert.Equal(2, LevelManagement.levelToLoad);
		Assert.Equal("LevelManagement", NextScene());
	}

	[Fact]
	public void AWorldNotOwnedShowsDemoBlocksButItsFirstLevel()
	{
		// World 2 has 30 levels unlocked but is not owned. Only level 1 stays playable; every
		// other button shows the demo block with its collider off. The shop's return scene becomes
		// this world's level select.
		PlayerPrefs.SetInt("UnlockedLevelWorld_02", 30);
		BuildLevelSelectMenu menu = LevelSelectScene("Burning Playground");
		Engine.Run();

		List<GameObject> buttons = LevelButtons(menu);
		Assert.Equal("1", Label(buttons[0]));
		Assert.True(buttons[0].collider.enabled);
		Assert.All(buttons.Skip(1), button => Assert.Equal("LevelSelect_DemoBlock", button.GetComponent<UISprite>().spriteName));
		Assert.All(buttons.Skip(1), button => Assert.False(button.collider.enabled));
		Assert.Equal("LevelselectPlayground", BuyLevelPack.menuToLoad);
	}

	[Theory]
	[InlineData("OnBack", "WorldSelectMenu")]
	[InlineData("OnBuy", "LevelPack")]
	public void LevelSelectBackAndBuyLoadTheirScenes(string button, string scene)
	{
		BuildLevelSelectMenu menu = LevelSelectScene("Lost Documents");
		Engine.Run(40);
		menu.SendMessage(button);
		Assert.Equal(scene, NextScene());
	}
}
