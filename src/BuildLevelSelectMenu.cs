using UnityEngine;
using System;

public class BuildLevelSelectMenu : MonoBehaviour {

	private LevelDescription[] m_levelDescriptions;

	enum State {
		START,
		SELECT_LEVEL,
		LOAD_LEVEL,
		BUY_LEVEL_PACK,
		BACK
	}
	private State state;

	public GameObject buyButton;

	public UIGrid alignmentGrid;
	public GameObject scrollView;
	public GameObject levelSelectButton;
	public GameObject levelSelectPage;
	
	public string worldName;

	public UILabel captionLabel;
	public UILabel pageNumberLabel;

	private int m_numberOfPages;
	private int m_currentPage;

	private string starOnSprite;
	private string starOffSprite;

	public Animation cloudBlende;

	private int m_numberOfPageLevels = 10;

	private Vector3[] buttonPositions;

	public LevelSelectColorTween ls;

	private void CalculateButtonPosition() {
		
		buttonPositions = new Vector3[m_numberOfPageLevels];
		
		float firstLinePositionY = 88.25f;
		float firstLinePositionX = -344.0f;
		
		// calculate positions
		for(int i = 0; i < 2; i++) {
			float positionX = firstLinePositionX;
			for(int j = 0; j < 5; j++) {
				buttonPositions[j + i*5] = new Vector3(positionX, firstLinePositionY, 0);
				positionX += 172.0f;
			}
			firstLinePositionY -= 176.5f;
		}
	}

	public void MoveInClouds() {
		AudioController.StopMusic(2.0f);
		cloudBlende.Play("MoveIn");
	}

	public void MoveOutClouds() {
		cloudBlende.Play("MoveOut");
	}

	private void Start () {
	
		Resources.UnloadUnusedAssets();
		GC.Collect();
	
		bool unlockCheck = false;

		#if UNITY_ANDROID
		
		if(BillingManager.IsPurchased(BillingManager.IAP_COMPLETE) || BillingManager.IsPurchased(BillingManager.IAP_WORLD_4) ) {
			if(buyButton) {
				buyButton.SetActive(false);
			}
		}
		
		#endif
		#if UNITY_IPHONE
		
		if(buyButton) {
			buyButton.SetActive(false);
		}
		
		#endif
		#if UNITY_WEBGL
		
		if(buyButton) {
			buyButton.SetActive(false);
		}
		
		#endif

		if(unlockCheck) {
			if(buyButton) {
				buyButton.SetActive(false);
			}
		}

		ls = (LevelSelectColorTween)FindObjectOfType(typeof(LevelSelectColorTween));

		state = State.START;
	
		m_numberOfPages = 0;
		m_currentPage = 1;
	
		if(worldName == "The Broken Fields") {
			BuyLevelPack.menuToLoad = "LevelselectStone";
			starOnSprite = "LevelSelect_StoneStar_On";
			starOffSprite = "LevelSelect_StoneStar_Off";
			unlockCheck = true;
		}else if(worldName == "Burning Playground") {
			BuyLevelPack.menuToLoad = "LevelselectPlayground";
			starOnSprite = "LevelSelect_PlayStar_On";
			starOffSprite = "LevelSelect_PlayStar_Off";
			#if UNITY_ANDROID
			
			if(BillingManager.IsPurchased(BillingManager.IAP_COMPLETE) || BillingManager.IsPurchased(BillingManager.IAP_WORLD_2) ) {
				unlockCheck = true;
			}
			
			#endif
		}else if(worldName == "Lost Documents") {
			BuyLevelPack.menuToLoad = "LevelselectDocuments";
			starOnSprite = "LevelSelect_DocStar_On";
			starOffSprite = "LevelSelect_DocStar_Off";
			#if UNITY_ANDROID
			
			if(BillingManager.IsPurchased(BillingManager.IAP_COMPLETE) || BillingManager.IsPurchased(BillingManager.IAP_WORLD_3) ) {
				unlockCheck = true;
			}
			
			#endif
		}else if(worldName == "Locked Secrets") {
			BuyLevelPack.menuToLoad = "LevelselectSecrets";
			starOnSprite = "LevelSelect_MetalStar_On";
			starOffSprite = "LevelSelect_MetalStar_Off";
			#if UNITY_ANDROID
			
			if(BillingManager.IsPurchased(BillingManager.IAP_COMPLETE) || BillingManager.IsPurchased(BillingManager.IAP_WORLD_4) ) {
				unlockCheck = true;
			}
			
			#endif
		}
	
	
		m_levelDescriptions = StageList.getLevelDescriptions(Settings.GetDevelopmentLevelsFlag());
		CalculateButtonPosition();
	
		GameObject levelSelectPageInstance = null;
	
		int visibleButtonCounter = 0;
	
		// create pages and button
		UISprite nextPageButton = null;
		for(int i = 0; i < m_levelDescriptions.Length; i++) {
		
			if(m_levelDescriptions[i].worldName == worldName) {
			
				if(visibleButtonCounter % m_numberOfPageLevels == 0) {

					levelSelectPageInstance = Instantiate(levelSelectPage) as GameObject;
					alignmentGrid.AddChild(levelSelectPageInstance.transform);
					levelSelectPageInstance.transform.localScale = Vector3.one;
					
					
					// register event handlers for left and right arrow
					levelSelectPageInstance.GetComponent<UIPanel>().depth = 1;
					UISprite[] sprites = levelSelectPageInstance.GetComponentsInChildren<UISprite>();
					foreach(UISprite sprite in sprites) {
						sprite.depth = 7;
						if(sprite.name == "ArrowLeft") {
							EventDelegate parameterLeft = new EventDelegate(this, "OnPreviousPage");
							sprite.GetComponent<UIButton>().onClick.Add(parameterLeft);

							if(visibleButtonCounter == 0) sprite.gameObject.SetActive(false);
						}
						if(sprite.name == "ArrowRight") {
							EventDelegate parameterRight = new EventDelegate(this, "OnNextPage");
							sprite.GetComponent<UIButton>().onClick.Add(parameterRight);

							nextPageButton = sprite;
						}
					}
				
					m_numberOfPages++;
				}
			
				GameObject buttonInstance = Instantiate(levelSelectButton) as GameObject;
			
				buttonInstance.transform.parent = levelSelectPageInstance.transform;
			
				buttonInstance.GetComponent<UISprite>().depth = 7;
			
				// register event handler for button
				EventDelegate.Parameter parameterButton = new EventDelegate.Parameter(buttonInstance, "gameObject");
				EventDelegate parameterMethod = new EventDelegate(this, "OnLoadLevel");
				parameterMethod.parameters.SetValue(parameterButton,0);
				buttonInstance.GetComponent<UIButton>().onClick.Add(parameterMethod);
			
				// set position
				buttonInstance.transform.localScale = Vector3.one;
				buttonInstance.transform.localPosition = buttonPositions[visibleButtonCounter % m_numberOfPageLevels];

				// set data
				LoadLevelButtonData levelData = buttonInstance.GetComponent<LoadLevelButtonData>();
				levelData.levelName = m_levelDescriptions[i].name;
				levelData.levelNumber = m_levelDescriptions[i].levelNumber;
			
				bool is1LevelUnlock = false;
				if (m_levelDescriptions[i].worldLevelNumber == 1) {
					is1LevelUnlock = true;
				}
			
				// set label
				if(unlockCheck || Settings.GetDevelopmentUnlockAll() || is1LevelUnlock) {
					if(m_levelDescriptions[i].hardcore) {
						UISprite sprite = buttonInstance.GetComponent<UISprite>();
						sprite.spriteName = sprite.spriteName + "_Hardcore";
					}
				
					// player has unlocked this level already
					if(m_levelDescriptions[i].worldLevelNumber <= PlayerPrefs.GetInt("UnlockedLevel" + m_levelDescriptions[i].languageKey) || Settings.GetDevelopmentUnlockAll()) {
					
						Transform labelTransform = buttonInstance.transform.Find("Label");
						labelTransform.GetComponent<UILabel>().depth = 8;
						labelTransform.GetComponent<UILabel>().text = (visibleButtonCounter + 1).ToString();
					
						string currentKey = "ScoreLevel_" + m_levelDescriptions[i].languageKey + "_" + m_levelDescriptions[i].worldLevelNumber;
						if(PlayerPrefs.HasKey(currentKey)) {
							float result = PlayerPrefs.GetFloat(currentKey);
							result = Mathf.Clamp(result, 0.0f, 1.0f);
							PlayerPrefs.SetFloat(currentKey, result);
							PlayerPrefs.Save();
						}
					
						int scorePercent = (int)(PlayerPrefs.GetFloat(currentKey) * 100);
						ShowStars(buttonInstance, scorePercent);
					} else {
						buttonInstance.collider.enabled = false;
						ShowLock(buttonInstance);
					}
				}
				else {
					buttonInstance.collider.enabled = false;
					UISprite sprite = buttonInstance.GetComponent<UISprite>();
					sprite.spriteName = "LevelSelect_DemoBlock";
					
					Transform starTransform = buttonInstance.transform.Find("StarPanel");
					starTransform.gameObject.SetActive(false);
					
					Transform labelTransform = buttonInstance.transform.Find("Label");
					labelTransform.gameObject.SetActive(false);
				}
			
				visibleButtonCounter++;
			}		
		}
	
		// hide next arrow button
		nextPageButton.gameObject.SetActive(false);
	
		foreach(Transform child in alignmentGrid.GetChildList()) {
			child.collider.enabled = true;
		}
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
		MoveOutClouds();
	}


	private void ShowStar(Transform star, bool unlocked)
	{
		UISprite sprite = star.GetComponent<UISprite>();
		if (unlocked)
		{
			sprite.spriteName = starOnSprite;
			sprite.MarkAsChanged();
		}
		else {
			sprite.spriteName = starOffSprite;
			sprite.MarkAsChanged();
		}
	}
	
	private void ShowStars(GameObject button, int result)
	{
		
		Transform starPanel = button.transform.Find("StarPanel");
		
		Transform star1 = starPanel.Find("Star1");
		ShowStar(star1, result > 0);
		
		Transform star2 = starPanel.Find("Star2");
		ShowStar(star2, result >= 50);
		
		Transform star3 = starPanel.Find("Star3");
		ShowStar(star3, result >= 100);
	}
	
	private void ShowLock(GameObject button)
	{
		
		Transform starPanel = button.transform.Find("StarPanel");
		starPanel.gameObject.SetActive(false);
		
		Transform labelTransform = button.transform.Find("Label");
		labelTransform.gameObject.SetActive(false);
		
		Transform lockTransform = button.transform.Find("Lock");
		lockTransform.gameObject.SetActive(true);

		UISprite sprite = lockTransform.gameObject.GetComponent<UISprite>();
		sprite.depth = 7;
	}
	
	private void Update () {
	
		float x = -scrollView.transform.localPosition.x;
	
		m_currentPage = (int)((x + alignmentGrid.cellWidth / 2.0) / alignmentGrid.cellWidth) + 1;
		pageNumberLabel.text = m_currentPage.ToString() + "/" + m_numberOfPages;
	
		if(state == State.START) {
			if(!cloudBlende.isPlaying) {
				state = State.SELECT_LEVEL;	
			}
		}
		else if(state == State.LOAD_LEVEL) {
			if(!cloudBlende.isPlaying) {
				#if UNITY_IPHONE
				Application.LoadLevel("LevelManagement");
				#elif UNITY_WEBGL
				Application.LoadLevel("LevelManagement");
				#else
				Application.LoadLevel("LevelManagement");
				#endif
				
			}
		}
		else if(state == State.BACK) {
			if(!cloudBlende.isPlaying) {
				Application.LoadLevel("WorldSelectMenu");
			}
		}
		else if(state == State.BUY_LEVEL_PACK)
		{
			if(!cloudBlende.isPlaying) {
				#if UNITY_ANDROID
				Application.LoadLevel("LevelPack");
				#endif
				#if UNITY_WEBGL
				Application.LoadLevel("LevelPack");
				#endif
			}
			
		}
	
		if(Input.GetKeyUp(KeyCode.Escape)) {
			OnBack();
		}
	}
	
	public void OnLoadLevel(GameObject button) {
	
		LoadLevelButtonData levelData = button.GetComponent<LoadLevelButtonData>();
	
		LevelManagement.levelToLoad = levelData.levelNumber;
	
		state = State.LOAD_LEVEL;
		MoveInClouds();
	}
	
	public void OnBack() {
		if(!cloudBlende.isPlaying) {
			state = State.BACK;
			MoveInClouds();
		}
	}
	
	public void OnBuy() {
		state = State.BUY_LEVEL_PACK;
		MoveInClouds();
	}
	
	public void OnNextPage() {
	
		SpringPanel springPanel = scrollView.GetComponent<SpringPanel>();
	
		springPanel.target += new Vector3(-alignmentGrid.cellWidth, 0);
		springPanel.enabled = true;
	
	}
	
	public void OnPreviousPage() {
	
		SpringPanel springPanel = scrollView.GetComponent<SpringPanel>();
	
		springPanel.target += new Vector3(alignmentGrid.cellWidth, 0);
		springPanel.enabled = true;
	
	}
}
