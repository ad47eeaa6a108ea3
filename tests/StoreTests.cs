/*
 * Tests the level-pack shop and the cloud save. The tests drive the AndroidInAppPurchaseManager
 * and GooglePlaySavedGamesManager instances directly, setting prices, recording purchases and
 * creating snapshots. ShopScene initialises billing, runs 3 frames, sets three prices on the store
 * instance and builds the BuyLevelPack scene. The cloud tests sign in through SignIn, then check
 * how PlayerPrefs and the snapshot named CloudSave are merged and written back.
 */
using SimpleJSON;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	/// <summary>
	/// The snapshot name that the save is read from and written to.
	/// </summary>
	const string CloudSave = "BA_PlayerPrefs";

	static GameObject ShopButton(string name)
	{
		GameObject button = Button(name);
		button.AddComponent<UIButtonScale>();
		Make<UILabel>("Caption", button);
		Make<UILabel>("Price", button);
		return button;
	}

	static BuyLevelPack ShopScene()
	{
		BillingManager.Init();
		// The store instance is read only after these frames, so prices are set on the one that
		// BillingManager.Init leaves in place.
		Engine.Run(3);
		AndroidInAppPurchaseManager store = AndroidInAppPurchaseManager.instance;
		store.SetPrice(BillingManager.IAP_COMPLETE, "4,99 €");
		store.SetPrice(BillingManager.IAP_WORLD_2, "1,99 €");
		store.SetPrice(BillingManager.IAP_WORLD_3, "2,49 €");
		BuyLevelPack shop = Make<BuyLevelPack>("LevelPack");
		shop.NextPriceLabel = Make<UILabel>("NextPrice");
		shop.CompletePriceLabel = Make<UILabel>("CompletePrice");
		shop.ThanksLabel = Make<UILabel>("Thanks");
		shop.BuyNextButton = ShopButton("BuyNext");
		shop.BuyCompleteButton = ShopButton("BuyComplete");
		shop.cloudBlende = Clouds();
		return shop;
	}

	static bool Greyed(GameObject button)
	{
		// A button counts as greyed when its UIButton is off, its first child (the Caption label)
		// is gray and its sprite is the inactive one.
		return !button.GetComponent<UIButton>().enabled && button.transform.GetChild(0).GetComponent<UILabel>().color.Equals(Color.gray)
			&& button.GetComponent<UISprite>().spriteName == "LevelPack_BuyButton_Inactive";
	}

	[Fact]
	public void ShopSellsOnlyWhatThePlayerPaidFor()
	{
		BuyLevelPack.menuToLoad = "LevelselectStone";
		BuyLevelPack shop = ShopScene();
		Engine.Run();
		Assert.Equal("4,99 €", shop.CompletePriceLabel.text);
		Assert.Equal("1,99 €", shop.NextPriceLabel.text);

		// Pressing buy without a recorded purchase changes nothing: nothing becomes owned, no
		// thanks text appears and no scene loads.
		shop.OnBuyNext();
		shop.OnBuyComplete();
		Engine.Run(3);
		Assert.False(BillingManager.IsPurchased(BillingManager.IAP_WORLD_2));
		Assert.False(BillingManager.IsPurchased(BillingManager.IAP_COMPLETE));
		Assert.Equal("", shop.ThanksLabel.text);
		Assert.Null(Engine.LoadedScene);

		// Once the store records world 2, the shop stores it and greys both buttons. It thanks the
		// player and loads LevelselectPlayground, not the menuToLoad set above.
		AndroidInAppPurchaseManager.instance.RecordPurchase(BillingManager.IAP_WORLD_2);
		Engine.Run();
		Assert.Equal(1, PlayerPrefs.GetInt(BillingManager.IAP_WORLD_2));
		Assert.True(Greyed(shop.BuyNextButton) && Greyed(shop.BuyCompleteButton));
		Assert.Equal("Thank you for your purchase!", shop.ThanksLabel.text);
		Assert.Equal("LevelselectPlayground", NextScene());
	}

	[Fact]
	public void ShopOffersTheNextWorldNotOwnedAndGoesBackWhereItWasOpened()
	{
		BuyLevelPack.menuToLoad = "WorldSelectMenu";
		PlayerPrefs.SetInt(BillingManager.IAP_WORLD_2, 1);
		PlayerPrefs.SetInt("SneakPeak3", 1);
		BuyLevelPack shop = ShopScene();
		Engine.Run(40);
		// With world 2 owned and SneakPeak3 set, world 3 becomes the next offer and the complete
		// pack is greyed.
		Assert.Equal("2,49 €", shop.NextPriceLabel.text);
		Assert.True(Greyed(shop.BuyCompleteButton));
		Assert.Equal(Localization.Get("Buy_ShareFeedback"), shop.ThanksLabel.text);

		// Escape returns to whatever menuToLoad held.
		Engine.KeyUp(KeyCode.Escape);
		Assert.Equal("WorldSelectMenu", NextScene());
	}

	static void SignIn()
	{
		GoogleCloud.Init();
		GoogleCloud.Connect();
		Engine.Run(3);
	}

	static void CloudHolds(string json)
	{
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(CloudSave, "", null, json, 0);
	}

	[Fact]
	public void SigningInMergesTheCloudSaveAndSavingWritesItBack()
	{
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 5);
		PlayerPrefs.SetInt("UnlockedLevelWorld_02", 9);
		PlayerPrefs.SetFloat("ScoreLevel_World_01_1", 0.9f);
		PlayerPrefs.SetInt(BillingManager.IAP_WORLD_3, 1);
		// The merge takes the higher unlock count (8 over 5, 9 over 4) and the higher score (0.9
		// over 0.5). It adds a score found only in the cloud and drops a zero score. Purchases
		// combine, so a 1 on either side wins.
		CloudHolds("{\"UnlockedLevelWorld_01\":\"8\",\"UnlockedLevelWorld_02\":\"4\",\"ScoreLevel_World_01_1\":\"" + 0.5f + "\",\"ScoreLevel_World_01_2\":\"" + 0.75f + "\","
			+ "\"ScoreLevel_World_01_3\":\"0\",\"iap_world_2\":\"1\",\"iap_world_3\":\"0\"}");
		SignIn();

		Assert.Equal(8, PlayerPrefs.GetInt("UnlockedLevelWorld_01"));
		Assert.Equal(9, PlayerPrefs.GetInt("UnlockedLevelWorld_02"));
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("ScoreLevel_World_01_1"));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("ScoreLevel_World_01_2"));
		Assert.False(PlayerPrefs.HasKey("ScoreLevel_World_01_3"));
		Assert.Equal(1, PlayerPrefs.GetInt(BillingManager.IAP_WORLD_2));
		Assert.Equal(1, PlayerPrefs.GetInt(BillingManager.IAP_WORLD_3));
		Assert.Equal(1, PlayerPrefs.GetInt("GooglePlayServices"));

		// Saving writes world 4's purchase key as 0 even though it was never set. Scores are
		// written only where they exist locally.
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
		JSONNode saved = JSON.Parse(GooglePlaySavedGamesManager.Instance.SavedData(CloudSave));
		Assert.Equal(8, saved["UnlockedLevelWorld_01"].AsInt);
		Assert.Equal(1, saved[BillingManager.IAP_WORLD_3].AsInt);
		Assert.Equal(0, saved[BillingManager.IAP_WORLD_4].AsInt);
		Assert.Equal(0.75f, saved["ScoreLevel_World_01_2"].AsFloat);
		Assert.True(saved["ScoreLevel_World_02_1"] == null);
	}

	[Fact]
	public void SavingWaitsUntilTheCloudIsKnownToHoldNoSave()
	{
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 5);
		// Before sign-in the cloud's contents are unknown, so saving writes nothing. After a
		// sign-in that finds no save, the same call writes.
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
		Assert.Null(GooglePlaySavedGamesManager.Instance.SavedData(CloudSave));

		SignIn();
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
		Assert.Equal(5, JSON.Parse(GooglePlaySavedGamesManager.Instance.SavedData(CloudSave))["UnlockedLevelWorld_01"].AsInt);
	}

	[Fact]
	public void ACloudSaveThatCouldNotBeReadIsNotOverwritten()
	{
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 2);
		CloudHolds("{\"UnlockedLevelWorld_01\":\"8\"}");
		// An unreachable cloud during sign-in means the save was never read. A later save must
		// keep the cloud's 8 rather than write the local 2.
		GooglePlaySavedGamesManager.Instance.unreachable = true;
		SignIn();
		GooglePlaySavedGamesManager.Instance.unreachable = false;
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
		Assert.Equal(8, JSON.Parse(GooglePlaySavedGamesManager.Instance.SavedData(CloudSave))["UnlockedLevelWorld_01"].AsInt);
	}

	[Fact]
	public void ACloudSaveThatIsNoJsonChangesNothing()
	{
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 5);
		// Malformed JSON leaves every local value as it was and adds no keys.
		CloudHolds("{ UnlockedLevelWorld_01: 8");
		SignIn();
		Assert.Equal(5, PlayerPrefs.GetInt("UnlockedLevelWorld_01"));
		Assert.False(PlayerPrefs.HasKey(BillingManager.IAP_WORLD_2));
	}

	[Fact]
	public void SigningInAgainSignsOutAndConnectDirectlyFollowsTheOptIn()
	{
		SignIn();
		// Connect while already connected signs out and stores 0.
		GoogleCloud.Connect();
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
		Assert.Equal(0, PlayerPrefs.GetInt("GooglePlayServices"));

		// ConnectDirectly connects only while GooglePlayServices holds 1.
		GoogleCloud.ConnectDirectly();
		Engine.Run();
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);

		PlayerPrefs.SetInt("GooglePlayServices", 1);
		GoogleCloud.ConnectDirectly();
		Engine.Run();
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
	}
}
