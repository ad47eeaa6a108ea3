/*
 * Keeps game progress from PlayerPrefs in step with one Google Play saved-game snapshot titled
 * "BA_PlayerPrefs". Init copies the per-world level counts from StageList and subscribes the
 * static handlers, so it has to run before connecting; without it the world loops do nothing and
 * no handler reacts. After a successful connection the handler asks for that snapshot and for the
 * list of saves. Either a loaded snapshot or a list without it sets cloudSavePermission, and
 * saving is gated on that flag. Saving turns purchase flags, unlocked levels and existing scores
 * into JSON, and loading merges them back without lowering local values.
 */
using UnityEngine;
using SimpleJSON;

public class GoogleCloud : MonoBehaviour
{
	/// <summary>
	/// Bounds the flat keys ScoreLevel0 through ScoreLevel119 that are scanned on both save and
	/// load.
	/// </summary>
	public static int numberOfLevels = 120;
	/// <summary>
	/// Stays 0 until Init copies it from StageList, and the matching world loop runs zero times
	/// until then.
	/// </summary>
	public static int numberOfLevelsWorld1;
	public static int numberOfLevelsWorld2;
	public static int numberOfLevelsWorld3;
	public static int numberOfLevelsWorld4;
	
	/// <summary>
	/// Starts false and is set true only by ActionGameSaveLoaded or ActionAvailableGameSavesLoaded.
	/// An upload can therefore happen only after the cloud snapshot was read or found to be absent.
	/// </summary>
	public static bool cloudSavePermission;

	public static void Init()
	{
		numberOfLevelsWorld1 = StageList.numberOfLevelsWorld1;
		numberOfLevelsWorld2 = StageList.numberOfLevelsWorld2;
		numberOfLevelsWorld3 = StageList.numberOfLevelsWorld3;
		numberOfLevelsWorld4 = StageList.numberOfLevelsWorld4;

		// These are additions with +=, so calling Init twice would run each handler twice per
		// event.
		GooglePlayConnection.ActionConnectionResultReceived 		+= ActionConnectionResultReceived;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded 			+= ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult 			+= ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionConflict 					+= ActionConflict;
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded 	+= ActionAvailableGameSavesLoaded;
	}
	
	/// <summary>
	/// Connects to google services without input from user
	/// </summary>
	public static void ConnectDirectly()
	{
		// Connect google play services directly. Bardo Origins will never ask about google play services with this method.
		if (PlayerPrefs.GetInt ("GooglePlayServices") == 1 && GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED && GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so nothing connects here until a
			// successful connection has stored 1.
			GooglePlayConnection.Instance.Connect();
		}
	}
	
	/// <summary>
	/// Connects to google play services
	/// </summary>
	public static void Connect()
	{
		// Works as a toggle: a disconnected or unconfigured state connects, a connected state
		// disconnects, and a call while connecting is ignored.
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
		{
			if(GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.State == GPConnectionState.STATE_UNCONFIGURED)
			{
				GooglePlayConnection.Instance.Connect();
			}
			else if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
			{
				GooglePlayConnection.Instance.Disconnect();
				// Clearing the flag stops ConnectDirectly from reconnecting on its own later.
				PlayerPrefs.SetInt("GooglePlayServices", 0);
			}
		}
	}
	
	public static void LoadPlayerPrefsFromGoogleCloud()
	{
		// The result arrives asynchronously in ActionGameSaveLoaded, which does the merge.
		GooglePlaySavedGamesManager.Instance.LoadSpanshotByName("BA_PlayerPrefs");
	}
	
	public static void SavePlayerPrefsToGoogleCloud()
	{ 
		// Without permission the method returns silently and nothing is saved.
		if (cloudSavePermission)
		{ 
			JSONClass node = new JSONClass();
			// Each value is stored as a string, and a missing key is written as "0".
			node.Add("iap_complete_secret_of_the_wind", new JSONData(getPlayerPrefsInt("iap_complete_secret_of_the_wind")));
			node.Add("iap_world_2", new JSONData(getPlayerPrefsInt("iap_world_2")));
			node.Add("iap_world_3", new JSONData(getPlayerPrefsInt("iap_world_3")));
			node.Add("iap_world_4", new JSONData(getPlayerPrefsInt("iap_world_4")));
			node.Add("SneakPeak2", new JSONData(getPlayerPrefsInt("SneakPeak2")));
			node.Add("SneakPeak3", new JSONData(getPlayerPrefsInt("SneakPeak3")));
			node.Add("SneakPeak4", new JSONData(getPlayerPrefsInt("SneakPeak4")));
			node.Add("UnlockedLevelWorld_01", new JSONData(getPlayerPrefsInt("UnlockedLevelWorld_01")));
			node.Add("UnlockedLevelWorld_02", new JSONData(getPlayerPrefsInt("UnlockedLevelWorld_02")));
			node.Add("UnlockedLevelWorld_03", new JSONData(getPlayerPrefsInt("UnlockedLevelWorld_03")));
			node.Add("UnlockedLevelWorld_04", new JSONData(getPlayerPrefsInt("UnlockedLevelWorld_04")));
			
			// Per-world keys are numbered from 1, and only keys that already exist are written, so
			// unplayed levels are left out of the JSON.
			for (int i = 1; i <= numberOfLevelsWorld1; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_01_" + i;
				
				if(PlayerPrefs.HasKey(keyScoreLevel) == true)
				{
					node.Add(keyScoreLevel, new JSONData(getPlayerPrefsFloat(keyScoreLevel)));
				}
			}
			
			for (int i = 1; i <= numberOfLevelsWorld2; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_02_" + i;
				
				if(PlayerPrefs.HasKey(keyScoreLevel) == true)
				{
					node.Add(keyScoreLevel, new JSONData(getPlayerPrefsFloat(keyScoreLevel)));
				}
			}
			
			for (int i = 1; i <= numberOfLevelsWorld3; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_03_" + i;
				
				if(PlayerPrefs.HasKey(keyScoreLevel) == true)
				{
					node.Add(keyScoreLevel, new JSONData(getPlayerPrefsFloat(keyScoreLevel)));
				}
			}
			
			for (int i = 1; i <= numberOfLevelsWorld4; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_04_" + i;
				
				if(PlayerPrefs.HasKey(keyScoreLevel) == true)
				{
					node.Add(keyScoreLevel, new JSONData(getPlayerPrefsFloat(keyScoreLevel)));
				}
			}
			
			// The flat keys start at 0, unlike the world keys; with 120 levels the last one is
			// ScoreLevel119.
			for (int i = 0; i < numberOfLevels; i++)
			{
				string keyScoreLevel = "ScoreLevel" + i;
				
				if(PlayerPrefs.HasKey(keyScoreLevel) == true)
				{
					node.Add(keyScoreLevel, new JSONData(getPlayerPrefsFloat(keyScoreLevel)));
				}
			}
			
			MakeScreenshotAndSavePlayerPrefs(node.ToString());
		}
	}
	
	private static string getPlayerPrefsInt(string key)
	{
		if(PlayerPrefs.HasKey(key) == true)
		{
			return PlayerPrefs.GetInt(key).ToString();
		}
		
		return "0";
	}
	
	private static string getPlayerPrefsFloat(string key)
	{
		if(PlayerPrefs.HasKey(key) == true)
		{
			return PlayerPrefs.GetFloat(key).ToString();
		}
		
		return "0.0";
	}
	
	/// <summary>
	/// Makes a screenshot and saves the player prefs in one snapshot file onto google play
	/// The screenshot isnt used but required to save in google cloud
	/// </summary>
	private static void MakeScreenshotAndSavePlayerPrefs(string playerPrefsJSON)
	{
		// The texture is 2x2 and its pixels are never set.
		int width = 2;
		int height = 2;
		
		var screenshot	= new Texture2D(width, height, TextureFormat.RGB24, false);
		// The description carries the local time of the save.
		string     description = "Modified data at: " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");
		string     fileName    = "BA_PlayerPrefs";
		
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(fileName,  description, screenshot, playerPrefsJSON, 0);
		Destroy(screenshot);
	}
	
	private static void SetIAP(string product, JSONNode node)
	{
		// Only a cloud value of exactly 1 is written, so the cloud can set a purchase flag but
		// never clear one.
		int value = node[product].AsInt;

		if(value == 1)
		{
			PlayerPrefs.SetInt(product, value);
		}
	}
	
	private static void SetUnlockedWorldLevel(string world, JSONNode node)
	{
		// A missing local key reads as 0. For example, local 5 and cloud 8 store 8, while cloud 3
		// keeps 5.
		int myValue = PlayerPrefs.GetInt(world);
		int gpValue = node[world].AsInt;

		if(gpValue > myValue)
		{
			PlayerPrefs.SetInt(world, gpValue);
		}	
	}
	
	private static void SetLevelScore(string level, JSONNode node)
	{
		if(node[level] != null)
		{
			float myValue = 0.0f;

			if(PlayerPrefs.HasKey(level) == true)
			{
				myValue = PlayerPrefs.GetFloat(level);
			}
		
			float gpValue = node[level].AsFloat;
			// The value must be positive and higher than the local one. For example, no local key
			// (0.0) and cloud 12.5 store 12.5, while cloud 0 creates no key.
			if(gpValue > 0 && gpValue > myValue)
			{
				PlayerPrefs.SetFloat(level, gpValue);
			}
		}
	}
	
	/// <summary>
	/// Loads the player prefs from a JSON string onto the current PlayerPrefs
	/// It only sets values if the value from google play is higher then the current value
	/// This check is made for values 
	/// </summary>
	private static void LoadPlayerPrefsFromJSON(string jsonString)
	{
		// If parsing yields null, nothing is changed and PlayerPrefs.Save is not called.
		JSONNode node = JSON.Parse(jsonString);

		if(node != null)
		{	
			SetIAP("iap_complete_secret_of_the_wind", node); 
			SetIAP("iap_world_2", node);
			SetIAP("iap_world_3", node);
			SetIAP("iap_world_4", node);
			SetIAP("SneakPeak2", node);
			SetIAP("SneakPeak3", node);
			SetIAP("SneakPeak4", node);
			
			SetUnlockedWorldLevel("UnlockedLevelWorld_01", node);
			SetUnlockedWorldLevel("UnlockedLevelWorld_02", node);
			SetUnlockedWorldLevel("UnlockedLevelWorld_03", node);
			SetUnlockedWorldLevel("UnlockedLevelWorld_04", node);
			
			for (int i = 1; i <= numberOfLevelsWorld1; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_01_" + i;
	
				SetLevelScore(keyScoreLevel, node);
			}
			
			for (int i = 1; i <= numberOfLevelsWorld2; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_02_" + i;
	
				SetLevelScore(keyScoreLevel, node);
			}
			
			for (int i = 1; i <= numberOfLevelsWorld3; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_03_" + i;
	
				SetLevelScore(keyScoreLevel, node);
			}
			
			for (int i = 1; i <= numberOfLevelsWorld4; i++)
			{
				string keyScoreLevel = "ScoreLevel_World_04_" + i;
	
				SetLevelScore(keyScoreLevel, node);
			}
			
			for (int i = 0; i < numberOfLevels; i++)
			{
				string keyScoreLevel = "ScoreLevel" + i;
	
				SetLevelScore(keyScoreLevel, node);
			}
			
			// Writes all merged values to disk once, after every key has been processed.
			PlayerPrefs.Save();
		}
	}
	
	private static void ActionConnectionResultReceived (GooglePlayConnectionResult result) 
	{
		if(result.IsSuccess) 
		{
			// This result comes back through ActionGameSaveLoaded, and the list of saves through
			// ActionAvailableGameSavesLoaded.
			LoadPlayerPrefsFromGoogleCloud();
			GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
			// Storing 1 lets ConnectDirectly reconnect automatically on later calls.
			PlayerPrefs.SetInt ("GooglePlayServices", 1);
		}
	}
	
	///	<summary>
	/// If no save snapshot exists on google play yet, saving to the cloud is allowed
	/// </summary>
	private static void ActionAvailableGameSavesLoaded(GooglePlayResult result)
	{
		bool snapshotExists = false;

		if (result.IsSucceeded)
		{
			//Search for Bardo Origins save snapshot file
			foreach (GP_SnapshotMeta snapshot in GooglePlaySavedGamesManager.Instance.AvailableGameSaves)
			{
				// The title must match the name used by the load and save calls exactly.
				if (snapshot.Title == "BA_PlayerPrefs")
				{
					snapshotExists = true;

					break;
				}
			}
		}
		
		//If the listing shows no snapshot with the title, then a new one may be created
		if(result.IsSucceeded && !snapshotExists)
		{
			// If the snapshot exists, permission is left to ActionGameSaveLoaded. Nothing here
			// sets the flag back to false.
			cloudSavePermission = true;
		}
	}

	private static void ActionGameSaveResult(GP_SpanshotLoadResult result)
	{
		
	}
	
	/// <summary>
	/// Loads the PlayerPrefs from google play if there is data available
	/// </summary>
	private static void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
	{
		if(result.IsSucceeded)
		{
			// The merge happens before permission is granted, so the next save already includes
			// the values taken from the cloud.
			LoadPlayerPrefsFromJSON(result.Snapshot.stringData);	

			cloudSavePermission = true;
		}
	}
	
	private static void ActionConflict(GP_SnapshotConflict result)
	{
		// Every conflict is resolved with result.Snapshot, without comparing or merging its data
		// with the other version.
		result.Resolve(result.Snapshot);
	}
}
