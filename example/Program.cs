// The host's part for the game's first scene: it builds the scene (AppEntry with its audio
// controller prefab and back-button object), runs frames until AppEntry asks for its next scene, and
// prints what came back. Prefs are kept in a file (the first argument, or PlayerPrefs.txt beside the
// program), so a second run finds them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Engine.Reset();
		Engine.PrefsFile = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		SystemLanguage language;
		Engine.Language = Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;

		GameObject audioPrefab = Engine.Prefab("AudioController");
		AudioController audioController = audioPrefab.AddComponent<AudioController>();
		GameObject backButtonHandler = new GameObject("BackButtonHandler");
		backButtonHandler.AddComponent<AndroidBackButtonHandler>();
		AppEntry entry = new GameObject("AppEntry").AddComponent<AppEntry>();
		entry.audioController = audioController;
		entry.backButtonHandler = backButtonHandler;

		if (!Engine.RunUntil(() => Engine.LoadedScene != null, 60))
		{
			Console.WriteLine("AppEntry asked for no scene.");
			return 1;
		}
		Engine.Shutdown();

		Console.WriteLine("Scene asked for: " + Engine.LoadedScene);
		Console.WriteLine("Language: " + Localization.language);
		Console.WriteLine("Prefs (" + Engine.PrefsFile + "):");
		foreach (KeyValuePair<string, object> pref in Engine.Prefs)
			Console.WriteLine("  " + pref.Key + " = " + pref.Value);
		return 0;
	}
}
