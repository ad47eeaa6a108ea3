/*
 * Runs once at startup: sets frame rate and sleep behaviour, initialises services, picks the
 * localization language from the system language, writes default saved progress when needed, keeps
 * the audio controller and back-button object alive across scenes, then loads the PreLoading
 * scene.
 */
using UnityEngine;

public class AppEntry : MonoBehaviour {

	public AudioController audioController;
	public GameObject backButtonHandler;

	string[] supportedLanguages = new string[]{"English","German","Portuguese","Italian","Spanish","French","Japanese","Korean","Chinese","Russian"};
		
	// Use this for initialization
	void Start () 
	{			
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		StageList.DetermineWorldLevelCount();
		GoogleCloud.Init();

		bool foundLanguage = false;

		TextAsset textAsset = (TextAsset) Resources.Load("Localization", typeof(TextAsset)); 
		Localization.LoadCSV(textAsset, false);

		// Chinese is skipped even when it is the system language, so that system falls back to
		// English; a match stores the language in PlayerPrefs and in Localization.
		foreach(string language in supportedLanguages)
		{
			if(language == Application.systemLanguage.ToString())
			{
				if(language == SystemLanguage.Chinese.ToString())
					continue;

				Localization.language = language;
				PlayerPrefs.SetString("Language", language);

				Localization.systemLanguage = language;

				foundLanguage = true;
				break;
			}
		}

		if(!foundLanguage)
		{
			PlayerPrefs.SetString("Language", SystemLanguage.English.ToString());
			Localization.language = SystemLanguage.English.ToString();
		}


		// Defaults are written when the settings flag asks for a reset or no unlock key exists
		// yet, without wiping or saving.
		if(Settings.GetClearPlayerPrefsFlag() || !PlayerPrefs.HasKey("UnlockedLevelWorld_01"))
		{
			CreateNewPlayerPrefs(false, false);
		}


		SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();
		DontDestroyOnLoad(backButtonHandler);

		StartMenu.audioControllerObject = Instantiate(audioController) as AudioController;	
		DontDestroyOnLoad (StartMenu.audioControllerObject.gameObject);

		BillingManager.Init();

		Application.LoadLevel("PreLoading");
		
	}
	
	public static void CreateNewPlayerPrefs(bool deleteAll = true, bool save = true)
	{
		// Draft mode and draft level name are read before any wipe and put back only when draft
		// mode was 1.
		int lastDraftMode = PlayerPrefs.GetInt("DraftMode");
		string lastDraftLevel = PlayerPrefs.GetString("DraftLevelName");
		
		if(deleteAll)
			PlayerPrefs.DeleteAll();
		
		if(lastDraftMode == 1)
		{
			PlayerPrefs.SetInt("DraftMode", lastDraftMode);
			PlayerPrefs.SetString("DraftLevelName", lastDraftLevel);
		}
		
		
		PlayerPrefs.SetInt("UnlockedLevelWorld_01", 1);
		PlayerPrefs.SetInt("UnlockedLevelWorld_02", 1);
		PlayerPrefs.SetInt("UnlockedLevelWorld_03", 1);
		PlayerPrefs.SetInt("UnlockedLevelWorld_04", 1);
		
		PlayerPrefs.SetInt("LastPlayedLevel", -1);
		PlayerPrefs.SetInt("SoundOnOff", 1);
		
		if(save)
			PlayerPrefs.Save();
	}
}
