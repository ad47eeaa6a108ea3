/*
 * Builds the world selection screen and sends the player onward after a cloud fade. Start first
 * migrates the old per-level score keys into per-world keys. It then sets each world button to
 * unbought, locked or unlocked from purchases, sneak peeks and PlayerPrefs progress, and fills the
 * completion labels. Handlers store a scene in menuToLoad and start the MoveIn animation, and
 * Update loads that scene once the animation stops.
 */
using UnityEngine;
using System;

public class WorldSelect : MonoBehaviour 
{
	/// <summary>
	/// SELECT_WORLD is idle; once the fade finishes, LOAD_WORLD loads menuToLoad and BACK loads
	/// StartMenu.
	/// </summary>
	enum State
	{
		SELECT_WORLD,
		LOAD_WORLD,
		BACK
	};
	private State state;
	
	// This is set when the a level pack button is pressed.
	// After the fade out animation has been played the player will be transitioned to the appropriate scene.
	private string menuToLoad;
	#region Button GameObjects
	public GameObject buyButton;
	#endregion
	
	// Cloud animation for fade out effect
	public Animation cloudBlende;
	
	public GameObject buttonWorldOfStones;
	public GameObject buttonBurningPlayground;
	public GameObject buttonLostDocuments;
	public GameObject buttonLockedSecrets;
	
	public UILabel labelStoneWorldComplete;
	public UILabel labelPlayWorldComplete;
	public UILabel labelDocumentsWorldComplete;
	public UILabel labelSecretsWorldComplete;
	

	
	void Start () 
	{
		// unload unused assets from levels and loading screen
		Resources.UnloadUnusedAssets();
		
		// collect garbage
		GC.Collect();
		
		// Must run before CountCollectedCollectables and UnlockLevelPacks, because both of them
		// read only the new ScoreLevel_World_NN_ keys.
		ConvertScoreLevelForNewLevelPacks();
		
		if(BillingManager.IsPurchased("iap_complete_secret_of_the_wind") || BillingManager.IsPurchased("iap_world_4"))
			{
				buyButton.SetActive(false);
			}
		
		state = State.SELECT_WORLD;
		
		// start the animation which blends the sceen in
		cloudBlende.Play("MoveOut");
	
		UnlockWorldButton(buttonWorldOfStones);
		
		// The world shows as unbought only when its pack, its sneak peek and the complete bundle
		// are all missing. Otherwise it stays locked until UnlockedLevelWorld_02 is above zero,
		// and GetInt reports 0 for an absent key.
		if (!(BillingManager.IsPurchased("iap_world_2")) && 
			!BillingManager.HasSneakPeak2 () &&
			!(BillingManager.IsPurchased("iap_complete_secret_of_the_wind")))
		{
			UnboughtWorldButton(buttonBurningPlayground);
		}
		else
		{
			LockWorldButton(buttonBurningPlayground);
			if(PlayerPrefs.GetInt("UnlockedLevelWorld_02") > 0) 
				UnlockWorldButton(buttonBurningPlayground);
		}
		
		if (!(BillingManager.IsPurchased("iap_world_3")) && 
			!BillingManager.HasSneakPeak3() &&
			!(BillingManager.IsPurchased("iap_complete_secret_of_the_wind")))
		{
			UnboughtWorldButton(buttonLostDocuments);
		}
		else
		{
			LockWorldButton(buttonLostDocuments);
			if(PlayerPrefs.GetInt("UnlockedLevelWorld_03") > 0) 
				UnlockWorldButton(buttonLostDocuments);
			
		}
		
		if (!(BillingManager.IsPurchased("iap_world_4")) && 
			!BillingManager.HasSneakPeak4 () &&
			!(BillingManager.IsPurchased("iap_complete_secret_of_the_wind")))
		{
			UnboughtWorldButton(buttonLockedSecrets);
		}
		else
		{
			LockWorldButton(buttonLockedSecrets);
			if(PlayerPrefs.GetInt("UnlockedLevelWorld_04") > 0) 
				UnlockWorldButton(buttonLockedSecrets);
		}

		// Runs after the purchase checks, so it enables these three buttons and hides their Lock
		// children, whatever state they were given above.
		if(Settings.GetDevelopmentUnlockAll())
		{
			UnlockWorldButton(buttonBurningPlayground);
			UnlockWorldButton(buttonLostDocuments);
			UnlockWorldButton(buttonLockedSecrets);
		}
		
		CountCollectedCollectables();
		
		UnlockLevelPacks();
		
		
	}
	
	// return true if any key was updates
	bool ConvertScoreLevel(int startLevel, int endLevel, string newScoreKey)
	{
		// Moves each old ScoreLevel<i> value, for i from startLevel to endLevel, to newScoreKey
		// plus a 1-based position, keeps the higher score when the new key already exists, and
		// deletes the old key. For example, start 30 maps ScoreLevel30 to ScoreLevel_World_02_1.
		// Returns true if any key moved.
		bool anyKeyUpdated = false;
		
		int counter = 1;
		for(int i = startLevel; i <= endLevel; ++i)
		{
			string key = "ScoreLevel"+i;
			if(PlayerPrefs.HasKey(key))
			{
				// get exiting value and new key
				float v = PlayerPrefs.GetFloat(key);
				string k = newScoreKey+counter;
				
				// if there was already an entry in the new layout take best one
				if(PlayerPrefs.HasKey(k))
				{
					float x = PlayerPrefs.GetFloat(k);
					if(x > v)
					{
						v = x;
					}
				}
				
				PlayerPrefs.SetFloat(k, v);
				// Deleting the old key means a second run finds nothing, so each score migrates
				// only once.
				PlayerPrefs.DeleteKey(key);
				
				anyKeyUpdated = true;
			}
			// Counts up even for missing keys, so the position stays equal to i - startLevel + 1.
			counter++;
		}
		
		return anyKeyUpdated;
	}
	
	void ConvertScoreLevelForNewLevelPacks()
	{
		bool anyKeyUpdated = false;
		// Each range covers 30 levels; |= still calls all four conversions after one of them
		// returns true.
		anyKeyUpdated |= ConvertScoreLevel(0, 29, "ScoreLevel_World_01_");
		anyKeyUpdated |= ConvertScoreLevel(30, 59, "ScoreLevel_World_02_");
		anyKeyUpdated |= ConvertScoreLevel(60, 89, "ScoreLevel_World_03_");
		anyKeyUpdated |= ConvertScoreLevel(90, 119, "ScoreLevel_World_04_");
		
		
		// Saves locally and uploads to the cloud only when a key actually moved, so later launches
		// skip both.
		if(anyKeyUpdated)
		{
			PlayerPrefs.Save();
			GoogleCloud.SavePlayerPrefsToGoogleCloud();
		}
	}
	
	
	void UnlockLevelPacks()
	{
		// Raises a world's unlock count from exactly 30 to 31 once its 30th level has a score; any
		// other count is left alone.
		if(PlayerPrefs.HasKey("ScoreLevel_World_01_30") && PlayerPrefs.GetInt("UnlockedLevelWorld_01") == 30)
		{
			PlayerPrefs.SetInt("UnlockedLevelWorld_01", 31);
		}
		if(PlayerPrefs.HasKey("ScoreLevel_World_02_30") && PlayerPrefs.GetInt("UnlockedLevelWorld_02") == 30)
		{
			PlayerPrefs.SetInt("UnlockedLevelWorld_02", 31);
		}
		if(PlayerPrefs.HasKey("ScoreLevel_World_03_30") && PlayerPrefs.GetInt("UnlockedLevelWorld_03") == 30)
		{
			PlayerPrefs.SetInt("UnlockedLevelWorld_03", 31);
		}
		if(PlayerPrefs.HasKey("ScoreLevel_World_04_30") && PlayerPrefs.GetInt("UnlockedLevelWorld_04") == 30)
		{
			PlayerPrefs.SetInt("UnlockedLevelWorld_04", 31);
		}
	}
	
	void CountCollectedCollectables()
	{
		LevelDescription[] levelDescriptions = StageList.getLevelDescriptions(false);
		int worldstoneCount = 0; 
		float worldstoneCollectables = 0;
		int playgroundCount = 0;
		float playgroundCollectables = 0;
		int documentsCount = 0;
		float documentsCollectables = 0;
		int secretsCount = 0;
		float secretsCollectables = 0;
		
		foreach(LevelDescription desc in levelDescriptions)
		{
			// Builds the same key format the migration writes, for example ScoreLevel_World_02_1
			// for world level 1.
			string key = "ScoreLevel_" + desc.languageKey + "_" + desc.worldLevelNumber;
			

			if(desc.languageKey == "World_01")
			{
				worldstoneCount++;
				if(PlayerPrefs.HasKey(key))
				{
					worldstoneCollectables += PlayerPrefs.GetFloat(key);
				}
			}
			else if(desc.languageKey == "World_02")
			{
				playgroundCount++;
				if(PlayerPrefs.HasKey(key))
				{
					playgroundCollectables += PlayerPrefs.GetFloat(key);
				}
			}
			else if(desc.languageKey == "World_03")
			{
				documentsCount++;
				if(PlayerPrefs.HasKey(key))
				{
					documentsCollectables += PlayerPrefs.GetFloat(key);
				}
			}
			else if(desc.languageKey == "World_04")
			{
				secretsCount++;
				if(PlayerPrefs.HasKey(key))
				{
					secretsCollectables += PlayerPrefs.GetFloat(key);
				}
			}
		}
		
		// Average stored score per level, where levels without a key count as zero. For example,
		// 30 levels whose scores sum to 15 give 0.5, which the int cast below shows as 50%.
		float worldstonePercentage = worldstoneCollectables / worldstoneCount;
		float playgroundPercentage = playgroundCollectables / playgroundCount;
		float documentsPercentage = documentsCollectables / documentsCount;
		float secretsPercentage = secretsCollectables / secretsCount;
		
		labelStoneWorldComplete.text = (int)(worldstonePercentage*100.0f) + "%";
		labelPlayWorldComplete.text = (int)(playgroundPercentage*100.0f) + "%";
		labelDocumentsWorldComplete.text = (int)(documentsPercentage*100.0f) + "%";
		labelSecretsWorldComplete.text = (int)(secretsPercentage*100.0f) + "%";
	}
	
	/// <summary>
	/// Disables input, keeps a white tint and swaps in the demo sprite. The button needs children
	/// named WorldName, counter and Sprite, because each Find result is used without a check.
	/// </summary>
	private void UnboughtWorldButton(GameObject button)
	{
		button.collider.enabled = false;
		button.GetComponent<UIButton>().enabled = false;
		button.GetComponent<UIButton>().defaultColor = Color.white;
		button.GetComponent<UISprite>().spriteName = "WorldSelect_StoneBlock_Demo";
		
		Transform child = button.transform.Find("WorldName");
		child.gameObject.SetActive(false);
		child = button.transform.Find("counter");
		child.gameObject.SetActive(false);
		child = button.transform.Find("Sprite");
		child.gameObject.SetActive(false);
	}

	/// <summary>
	/// Disables input, tints the button gray and shows its Lock child, which must exist.
	/// </summary>
	private void LockWorldButton(GameObject button)
	{
		button.collider.enabled = false;
		button.GetComponent<UIButton>().enabled = false;
		button.GetComponent<UIButton>().defaultColor = Color.gray;
		
		Transform child = button.transform.Find("Lock");
		child.gameObject.SetActive(true);
	}
	
	private void UnlockWorldButton(GameObject button)
	{
		button.collider.enabled = true;
		button.GetComponent<UIButton>().enabled = true;
		button.GetComponent<UIButton>().defaultColor = Color.white;
		
		Transform child = button.transform.Find("Lock");
		child.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 	
	{
		// Waits for the MoveIn fade started by FadeOut or OnBack to finish before it changes the
		// scene.
		if(state == State.LOAD_WORLD)
		{
			if(!cloudBlende.isPlaying)
			{
				Application.LoadLevel(menuToLoad);
			}
		}
		else if(state == State.BACK)
		{
			if(!cloudBlende.isPlaying)
			{
				Application.LoadLevel("StartMenu");
			}
		}
		
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			OnBack();
		}
	}
	
	/// <summary>
	/// Has no isPlaying check, unlike OnBack, so every call sets LOAD_WORLD and plays MoveIn, even
	/// in the middle of a fade.
	/// </summary>
	private void FadeOut()
	{
		AudioController.StopMusic(2.0f);
		state = State.LOAD_WORLD;
		
		cloudBlende.Play("MoveIn");
	}
	
	public void OnBack()
	{
		// Back presses during the opening fade or a running fade-out do nothing, so an earlier
		// LOAD_WORLD is never replaced by BACK.
		if(!cloudBlende.isPlaying)
		{
			AudioController.StopMusic(2.0f);
			state = State.BACK;
			
			cloudBlende.Play("MoveIn");
		}
	}
	
	public void OnBuy()
	{
		// Passes the WorldSelectMenu scene name to BuyLevelPack through its static field, then
		// fades to the LevelPack scene.
		BuyLevelPack.menuToLoad = "WorldSelectMenu";
		menuToLoad = "LevelPack";
		FadeOut();
	}
	
	public void OnLoadWorldOfStones()
	{
		menuToLoad = "LevelselectStone";
		FadeOut();
	}
	
	public void OnLoadBurningPlayground()
	{
		menuToLoad = "LevelselectPlayground";
		FadeOut();
	}
	
	public void OnLoadLostDocuments()
	{
		menuToLoad = "LevelselectDocuments";
		FadeOut();
	}
	
	public void OnLoadLockedSecrets()
	{
		menuToLoad = "LevelselectSecrets";
		FadeOut();
	}
}
