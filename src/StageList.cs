using System.Collections.Generic;

/// <summary>
/// The levels of all four worlds in play order, with the upgrades the player collects on the way.
/// </summary>
public static class StageList
{
	public static int numberOfLevelsWorld1;
	public static int numberOfLevelsWorld2;
	public static int numberOfLevelsWorld3;
	public static int numberOfLevelsWorld4;

	private const int levelsPerWorld = 30;

	private static readonly string[] worldNames = { "The Broken Fields", "Burning Playground", "Lost Documents", "Locked Secrets" };

	// The upgrade handed out with a level (by levelNumber). Each one stays for all later levels: a
	// Battery adds a battery, a Charge raises the charging level, the Crusher lets the player beam into
	// blocks.
	private static readonly Dictionary<int, string> upgrades = new Dictionary<int, string>
	{
		{ 4, "BatteryUpgrade_2" },
		{ 8, "ChargeUpgrade_1" },
		{ 13, "BatteryUpgrade_3" },
		{ 20, "ChargeUpgrade_2" },
		{ 31, "CrusherUpgrade" },
		{ 61, "ChargeUpgrade_3" }
	};

	public static void DetermineWorldLevelCount()
	{
		numberOfLevelsWorld1 = 0;
		numberOfLevelsWorld2 = 0;
		numberOfLevelsWorld3 = 0;
		numberOfLevelsWorld4 = 0;

		foreach (LevelDescription level in getLevelDescriptions(false))
		{
			if (level.languageKey == "World_01")
				numberOfLevelsWorld1++;
			else if (level.languageKey == "World_02")
				numberOfLevelsWorld2++;
			else if (level.languageKey == "World_03")
				numberOfLevelsWorld3++;
			else if (level.languageKey == "World_04")
				numberOfLevelsWorld4++;
		}
	}

	/// <summary>
	/// A new list on every call. There are no separate development levels, so both lists are the same.
	/// </summary>
	public static LevelDescription[] getLevelDescriptions(bool developmentLevels)
	{
		List<LevelDescription> levels = new List<LevelDescription>();
		int batteries = 1;
		int chargingLevel = 0;
		int crusher = 0;

		for (int world = 1; world <= worldNames.Length; world++)
		{
			for (int worldLevel = 1; worldLevel <= levelsPerWorld; worldLevel++)
			{
				LevelDescription level = new LevelDescription();
				level.levelNumber = levels.Count + 1;
				level.worldLevelNumber = worldLevel;
				level.worldName = worldNames[world - 1];
				level.languageKey = "World_0" + world;
				level.name = "World_0" + world + "_Level_" + worldLevel.ToString("00");
				level.music = "World0" + world + "_Track_01";
				// The last level of each world is the hard one.
				level.hardcore = (worldLevel == levelsPerWorld);

				string upgrade;
				if (upgrades.TryGetValue(level.levelNumber, out upgrade))
				{
					level.upgrade = upgrade;
					if (upgrade.Contains("Battery"))
						batteries++;
					else if (upgrade.Contains("Charge"))
						chargingLevel++;
					else if (upgrade.Contains("Crusher"))
						crusher = 1;
				}
				level.batteries = batteries;
				level.chargingLevel = chargingLevel;
				level.crusher = crusher;

				levels.Add(level);
			}
		}
		return levels.ToArray();
	}
}
