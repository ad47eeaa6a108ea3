/// <summary>
/// Build flags and the tuning of camera, player and batteries.
/// </summary>
public static class Settings
{
	public static bool GetClearPlayerPrefsFlag()
	{
		return false;
	}

	public static bool GetDevelopmentLevelsFlag()
	{
		return false;
	}

	public static bool GetDevelopmentGUIFlag()
	{
		return false;
	}

	// Never set in a release: it would open worlds that were not bought.
	public static bool GetDevelopmentUnlockAll()
	{
		return false;
	}

	// The camera scrolls a little slower than the player walks: a walking player catches up with it,
	// and from then on it keeps pace with him.
	public static float GetCameraSpeed()
	{
		return 4.0f;
	}

	public static float GetCameraHardcoreSpeed()
	{
		return 6.0f;
	}

	// How far ahead of the player the camera centre stays.
	public static float GetCameraTargetDistance()
	{
		return 5.0f;
	}

	public static float GetPlayerWalkSpeed()
	{
		return 5.0f;
	}

	public static float GetPlayerHardcoreWalkSpeed()
	{
		return 7.5f;
	}

	public static float GetPlayerHardcoreChargingMultiplier()
	{
		return 1.5f;
	}

	public static float GetPlayerCrushSpeed()
	{
		return 20.0f;
	}

	public static float GetPlayerCrushDistance()
	{
		return 15.0f;
	}

	public static int GetNumberOfChargingUpgrades()
	{
		return 3;
	}

	// Seconds of walking to charge one battery: 2 at level 0, 0.4 less with each charging upgrade.
	public static float GetChargingTime(int chargingLevel)
	{
		return 2.0f - 0.4f * chargingLevel;
	}
}
