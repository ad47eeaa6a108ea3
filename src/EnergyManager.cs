/*
 * Tracks energy gathered while walking and turns it into charged battery slots, drawing each slot
 * in LevelManagement.batteries as empty, partly filled or charged. Update adds time while the
 * player walks, and UpdateBatteries turns each full ChargingTime of it into one more charged slot.
 * DischargeBattery spends the highest slot when the player beams. Init must run before charging
 * because it looks up LevelManagement, PlayerController and Upgrades; PlayerController.Init calls
 * it right after Upgrades.Init. How many slots may charge comes from Upgrades.batteries, while
 * drawing covers the whole LevelManagement array.
 */
using UnityEngine;

public class EnergyManager : MonoBehaviour {

    // references to gameObjects
    public GameObject batteryObject;

    // some variables
    private float m_energyAccumulation;

    private PlayerController m_playerController;
    private Upgrades m_upgrades;

    /// <summary>
    /// Slots 0 to this count minus one are full, and the slot at this index is the one being
    /// filled.
    /// </summary>
    private int m_numberOfChargedBatteries;

    private LevelManagement m_levelManagement;

    private bool m_paused;

    /// <summary>
    /// True on frames where Update adds energy, false once walking stops or every owned slot is
    /// full; left as it was while paused.
    /// </summary>
    private bool isLoading;



    // return values
    public bool GetPause()
    {
        return m_paused;
    }

    public bool GetIsLoading() {
        return isLoading;
    }

    public int GetNumberOfChargedBatteries()
    {
        return m_numberOfChargedBatteries;
    }

    /// <summary>
    /// Redraws every slot from the new count and clears any partial fill, so a restore must set
    /// this before the energy.
    /// </summary>
    public void SetNumberOfChargedBatteries(int numberOfChargedBatteries)
    {
        m_numberOfChargedBatteries = numberOfChargedBatteries;
        InitiateBatteries();
    }

    public float GetEnergyAccumulation()
    {
        return m_energyAccumulation;
    }

    public void SetEnergyAccumulation(float energyAccumulation)
    {
        m_energyAccumulation = energyAccumulation;
        UpdateBatteries();
    }

    // public methods
    public void Pause(bool pause)
    {
        m_paused = pause;
    }


    // mehtods
    
    // initialization
    void Start() {
    }

    /// <summary>
    /// Resets pause, energy and count, and looks up LevelManagement only when none is cached yet.
    /// </summary>
    public void Init()
    {
        m_paused = false;

        if(!m_levelManagement)
        m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
        
        m_energyAccumulation = 0.0f;
        m_numberOfChargedBatteries = 0;

        m_playerController = gameObject.GetComponent<PlayerController>();
        m_upgrades = gameObject.GetComponent<Upgrades>();
        InitiateBatteries();
    }

    /// <summary>
    /// Resets the visuals of all slots. For example, a count of 2 with four slots fills slots 0 and
    /// 1 with playing animation and empties slots 2 and 3 with stopped animation.
    /// </summary>
    private void InitiateBatteries()
    {
        for (int i = 0; i < m_levelManagement.batteries.Length; i++)
        {
            Battery battery = m_levelManagement.batteries[i].GetComponent<Battery>();
            battery.filling.GetComponent<tk2dClippedSprite>().SetSprite("Battery_Filling");
            battery.outline.GetComponent<tk2dSprite>().SetSprite("Battery_Empty");

            if (i < m_numberOfChargedBatteries)
            {
                battery.filling.GetComponent<tk2dUISpriteAnimator>().Play();
                battery.state = Battery.State.CHARGED;
                battery.filling.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            }
            else
            {
                battery.filling.GetComponent<tk2dUISpriteAnimator>().Stop();
                battery.state = Battery.State.DISCHARGED;
                battery.filling.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0.0f, 0.0f, 1.0f, 0.0f);
            }
        }
    }

    // basic running
    void Update() {

        if (!m_paused)
        {
            // Energy grows only while walking with a slot still free. In a hardcore level, a
            // multiplier of 2 fills a 1.2 s charging time in 0.6 s.
            if (m_playerController.state == PlayerController.State.WALK && m_numberOfChargedBatteries < m_upgrades.batteries)
            {
                m_energyAccumulation += Time.deltaTime * m_playerController.GetHardcoreChargingMultiplier();

                isLoading = true;
                UpdateBatteries();
            }
            else {
                isLoading = false;
            }
        }
    }

    /// <summary>
    /// Clips the current slot's filling to the charged fraction, e.g. 0.6 s accumulated with a 1.2
    /// s charging time shows half a battery. Draws nothing once every owned slot is charged.
    /// </summary>
    private void FillCurrentBattery()
    {
        if (m_numberOfChargedBatteries >= m_upgrades.batteries)
            return;

        float filling = m_energyAccumulation / m_upgrades.ChargingTime();

        GameObject currentBattery = m_levelManagement.batteries[m_numberOfChargedBatteries];
        Battery currentBatteryScript = currentBattery.GetComponent<Battery>();

        tk2dClippedSprite currentClippedSprite = currentBatteryScript.filling.GetComponent<tk2dClippedSprite>();
        currentClippedSprite.ClipRect = new Rect(0.0f, 0.0f, 1, filling);
    }

    /// <summary>
    /// Draws the partial slot and charges it once the energy reaches one ChargingTime, keeping the
    /// rest. For example, a time of 1.2 and an energy of 1.5 leave 0.3, raise the count and show
    /// the next slot a quarter full. At most one slot is charged per call.
    /// </summary>
    private void UpdateBatteries()
    {
        FillCurrentBattery();

        if (m_energyAccumulation >= m_upgrades.ChargingTime())
        {
            m_energyAccumulation -= m_upgrades.ChargingTime();

            Battery battery = m_levelManagement.batteries[m_numberOfChargedBatteries].GetComponent<Battery>();
            battery.filling.GetComponent<tk2dUISpriteAnimator>().Play();
            battery.state = Battery.State.CHARGED;
            AudioController.Play("Battery_Loading");
            battery.DoLoadingEffect();

            m_numberOfChargedBatteries++;
            // Redraws the leftover on the next slot, if one is owned.
            FillCurrentBattery();
        }
    }

    /// <summary>
    /// Adds exactly one ChargingTime, so the current slot charges at once and its partial energy
    /// carries over to the next slot.
    /// </summary>
    public void ChargeBattery()
    {
        if (m_numberOfChargedBatteries < m_upgrades.batteries)
        {
            m_energyAccumulation += m_upgrades.ChargingTime();
            UpdateBatteries();
        } 
    }

    /// <summary>
    /// Only discharged slots swap sprites. Before Init has found LevelManagement, this does
    /// nothing.
    /// </summary>
    public void GrayBatteries(bool gray)
    {

        if (m_levelManagement)
        {
            for (int i = 0; i < m_levelManagement.batteries.Length; i++)
            {
                Battery battery = m_levelManagement.batteries[i].GetComponent<Battery>();
                if (m_levelManagement.batteries[i].GetComponent<Battery>().state == Battery.State.DISCHARGED)
                {
                    if (gray)
                    {
                        battery.filling.GetComponent<tk2dClippedSprite>().SetSprite("Battery_Blocked");
                    }
                    else
                    {
                        battery.filling.GetComponent<tk2dClippedSprite>().SetSprite("Battery_Filling");
                    }
                }
            }
        }
    }

    public bool IsBatteryCharged()
    {
        if (m_numberOfChargedBatteries > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Frees the highest charged slot and moves the fill in progress down into it. For example,
    /// with three owned slots, two charged and slot 2 at 0.4, the count drops to 1, slot 1 takes
    /// the 0.4 clip and slot 2 is emptied. The energy is untouched, so charging continues on slot
    /// 1.
    /// </summary>
    public void DischargeBattery()
    {
           if (m_numberOfChargedBatteries > 0)
        {
            m_numberOfChargedBatteries--;

            GameObject lastBattery = m_levelManagement.batteries[m_numberOfChargedBatteries];

            if (m_numberOfChargedBatteries < m_upgrades.batteries)
            {

                Battery batteryScript = lastBattery.GetComponent<Battery>();
                batteryScript.state = Battery.State.DISCHARGED;
                tk2dClippedSprite clippedFilling = batteryScript.filling.GetComponent<tk2dClippedSprite>();
                clippedFilling.SetSprite("Battery_Filling");

                batteryScript.filling.GetComponent<tk2dUISpriteAnimator>().Stop();

                // The fill in progress sits on the next slot only if that slot is owned. Otherwise
                // the freed slot is emptied, and the next UpdateBatteries redraws it from the
                // stored energy.
                if (m_numberOfChargedBatteries + 1 < m_upgrades.batteries)
                {
                    GameObject nextBattery = m_levelManagement.batteries[m_numberOfChargedBatteries + 1];

                    Battery nextBatteryScript = nextBattery.GetComponent<Battery>();
                    tk2dClippedSprite clippedFilling2 = nextBatteryScript.filling.GetComponent<tk2dClippedSprite>();
                    clippedFilling.ClipRect = clippedFilling2.ClipRect;

                    clippedFilling2.ClipRect = new Rect(0.0f, 0.0f, 1.0f, 0.0f);
                }
                else
                {
                    clippedFilling.ClipRect = new Rect(0.0f, 0.0f, 1.0f, 0.0f);
                }
            }
        }
    }

}
