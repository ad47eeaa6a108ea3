/*
 * Holds upgrade levels and a charging-time table. Init fills them from Settings and
 * LevelManagement, and EnergyManager reads the table through ChargingTime.
 */
using UnityEngine;

public class Upgrades : MonoBehaviour {

    // public
    public int materialCrusher = 0;
    public int chargingLevel = 0;
    public int multiCharge = 0;

    // battery stuff
    public int batteries = 1;
    private int numberOfChargingUpgrades = 0;
    private float[] chargingTimes;


    // methods
    public float ChargingTime()
    {
        return chargingTimes[chargingLevel];
    }

    public void Init(LevelManagement levelManagement)
    {
        numberOfChargingUpgrades = Settings.GetNumberOfChargingUpgrades();
        // Holds level 0 plus one entry per upgrade, so chargingLevel must stay within 0 to
        // numberOfChargingUpgrades.
        chargingTimes = new float[numberOfChargingUpgrades + 1];

        for (int i = 0; i <= numberOfChargingUpgrades; i++)
        {
            chargingTimes[i] = Settings.GetChargingTime(i);
        }


        batteries = levelManagement.GetDevelopmentLevelBatteries();
        chargingLevel = levelManagement.GetDevelopmentChargingLevel();
        materialCrusher = levelManagement.GetDevelopmentCrusher();

    }
}
