/// <summary>
/// One level of the stage list: its scene, its place in its world and what the player brings into it.
/// </summary>
public class LevelDescription
{
	public string name;
	public string worldName;
	public string languageKey;

	// levelNumber counts from 1 over all levels, worldLevelNumber from 1 within the world.
	public int levelNumber;
	public int worldLevelNumber;

	public bool hardcore;

	// Empty, or the upgrade the player gets with this level.
	public string upgrade = string.Empty;
	public int batteries;
	public int chargingLevel;
	public int crusher;

	public string music;

	// Scenes played before and after the level; empty for none.
	public string cutsceneStart = string.Empty;
	public string cutsceneEnd = string.Empty;
}
