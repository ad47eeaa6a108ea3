/*
 * Runs the end-of-level award screen as a state machine: SetState does each state's one-time entry
 * work, and Update polls clouds, particle systems and animations every frame to decide when to
 * advance. Callers set the totals with SetMaxScore and SetCollected and then call StartAwarding.
 * That unlocks the next levels and either plays the upgrade reveal (show it, wait for a tap,
 * dissolve it) or goes straight to the score counter. The counter ticks up to the collected
 * amount, then ShowRating stores the best ratio and shows stars and feedback before the buttons
 * appear.
 */
using System;
using UnityEngine;

  public class Awarding : MonoBehaviour
  {
    public GameObject upgradeText;
    public GameObject upgradeHeading;
    public GameObject feedbackText;
    public GameObject feedbackAnimation;
    public GameObject counterAnchor;
    public GameObject counterAnimation;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject tapToProceed;
    public GameObject particleEffect1;
    public GameObject particleEffect2;
    public GameObject upgradeImage;
    public GameObject scoreCounter;
    public GameObject maxScoreCounter;
    public UIButton continueButton;
    public UIButton replayButton;
    public UIButton menuButton;
    public UIButton buyButton;
    /// <summary>
    /// These labels are cached in Start, so SetMaxScore and SetCollected must not be called before
    /// Start has run.
    /// </summary>
    private UILabel m_scoreLabel;
    private UILabel m_maxScoreLabel;
    private UILabel m_upgradeTextLabel;

    private int m_maxScore;
    private int m_collected;
    /// <summary>
    /// Minimum seconds between counter ticks; with 25 collected, counting takes at least about 2.5
    /// seconds, longer at low frame rates.
    /// </summary>
    private float m_countingInterval = 0.1f;

    private State m_state;
    private Animation m_star1Tween;
    private Animation m_star2Tween;
    private Animation m_star3Tween;
    private float m_collectedCounterUpdate;
    /// <summary>
    /// Cleared by SetMaxScore and set on entering SHOW_AWARDING_STEP_2, so counting never begins
    /// before the counter panel has slid in.
    /// </summary>
    private bool m_startCounting;
    private int m_counter;
    private string m_nextUpgrade;
    private LevelManagement m_levelManagement;
    /// <summary>
    /// Index 0 is used for a zero score, 1 for above zero, 2 for at least half and 3 for a full
    /// score, as chosen in ShowRating.
    /// </summary>
    private string[] m_ratingKeys = new string[4] { "Okay", "Great", "Awesome", "Excellent" };

    void Start()
    {
      m_star1Tween = star1.GetComponent<Animation>();
      m_star2Tween = star2.GetComponent<Animation>();
      m_star3Tween = star3.GetComponent<Animation>();
      m_scoreLabel = scoreCounter.GetComponent<UILabel>();
      m_maxScoreLabel = maxScoreCounter.GetComponent<UILabel>();
      m_upgradeTextLabel = upgradeText.GetComponent<UILabel>();
      m_upgradeTextLabel.text = "test";
      // DISABLED has no case in Update, so the screen stays hidden and idle until StartAwarding is
      // called.
      SetState(State.DISABLED);
      m_levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
    }
    
    void Update()
    {
      // DISABLED, START and SHOW_AWARDING_STEP_3 have no per-frame work; the last is the resting
      // state once the buttons are shown.
      switch (m_state)
      {
        case State.SHOW_UPGRADE_STEP_1:
          if (!m_levelManagement.CloudsArePlaying())
          {
            ShowUpgradeStep1();
          }
          break;
        case State.SHOW_UPGRADE_STEP_2:
          // The upgrade text only slides in after the pop-up particle burst from ShowUpgradeStep1
          // has finished.
          if (!particleEffect1.GetComponent<ParticleSystem>().isPlaying)
          {
            ShowUpgradeStep2();
            SetState(State.SHOW_UPGRADE_STEP_3);
          }
          break;
        case State.SHOW_UPGRADE_STEP_3:
          if (!upgradeText.GetComponent<Animation>().isPlaying)
          {
            SetState(State.WAIT_FOR_TAP);
          }
          break;
        case State.WAIT_FOR_TAP:
          // Any primary click or tap in this state starts the dissolve, which plays the MoveOut
          // animations that HIDE_UPGRADE waits on.
          if (Input.GetMouseButtonDown(0))
          {
            SetState(State.HIDE_UPGRADE);
          }
          break;
        case State.HIDE_UPGRADE:
          if (!upgradeText.GetComponent<Animation>().isPlaying)
          {
            SetState(State.SHOW_AWARDING_STEP_1);
          }
          break;
        case State.SHOW_AWARDING_STEP_1:
          if (!m_levelManagement.CloudsArePlaying())
          {
            ShowAwardingStep1();
            // The activeSelf guard in ShowAwardingStep1 makes this case safe to re-enter every
            // frame while the counter's MoveIn animation plays.
            if (!counterAnimation.GetComponent<Animation>().isPlaying)
            {
              SetState(State.SHOW_AWARDING_STEP_2);
            }
          }
          break;
        case State.SHOW_AWARDING_STEP_2:
          if (!counterAnimation.GetComponent<Animation>().isPlaying)
          {
            // At most one point is added per frame and per interval. For example, with m_collected
            // 3 the label reads 1, 2, 3 about 0.1 seconds apart.
            if (m_startCounting && (m_counter < m_collected ) && (m_collectedCounterUpdate+m_countingInterval < Time.time))
            {
              m_counter++;
              AudioController.Play("Awarding_Counter");
              m_scoreLabel.text = m_counter.ToString();
              m_collectedCounterUpdate = Time.time;
            }
            // With zero collected, this is true at once and the rating is shown without any ticks.
            if (m_counter == m_collected)
            {     
              SetState(State.SHOW_AWARDING_STEP_3);
            }
          }
          break;
      }

      // Escape is handled in every state, including while the screen is hidden; OnLoadWorldSelect
      // still ignores it during the cloud blend.
      if (Input.GetKeyUp(KeyCode.Escape))
      {
        OnLoadWorldSelect();
      }
    }
    
    /// <summary>
    /// Assigns the state first and then runs its entry work; START, SHOW_UPGRADE_STEP_1 and
    /// SHOW_AWARDING_STEP_3 call further methods that change the state again within the same call.
    /// </summary>
    public void SetState(State state)
    {
      m_state = state;

      switch (m_state)
      {
        case State.DISABLED:
          // Disabling the Upgrade UI stuff
          upgradeText.GetComponent<UILocalize>().enabled = true;
          upgradeText.SetActive(false);
          upgradeHeading.SetActive(false);
          feedbackText.SetActive(false);
          counterAnchor.SetActive(false);
          star1.SetActive(false);
          star2.SetActive(false);
          star3.SetActive(false);
          star1.transform.localScale = Vector3.zero;
          star2.transform.localScale = Vector3.zero;
          star3.transform.localScale = Vector3.zero;
          m_star1Tween.Stop();
          m_star2Tween.Stop();
          m_star3Tween.Stop();
          scoreCounter.SetActive(false);
          maxScoreCounter.SetActive(false);
          particleEffect1.SetActive(false);
          particleEffect2.SetActive(false);
          upgradeImage.SetActive(false);
          continueButton.gameObject.SetActive(false);
          replayButton.gameObject.SetActive(false);
          menuButton.gameObject.SetActive(false);
          buyButton.gameObject.SetActive(false);
          break;
        case State.START:
          m_levelManagement.UnlockNextLevels();
          // START re-enters SetState at once, so it is never the current state when Update runs.
          if (m_levelManagement && m_levelManagement.HasNextLevelUpgrade() )
          {
            m_nextUpgrade = m_levelManagement.GetNextLevelUpgrade();
            SetState(State.SHOW_UPGRADE_STEP_1);
          }
          else
          {
            SetState(State.SHOW_AWARDING_STEP_1);
          }
          break;
        case State.SHOW_UPGRADE_STEP_1:
          break;
        case State.SHOW_UPGRADE_STEP_2:
          break;
        case State.WAIT_FOR_TAP:
          break;
        case State.HIDE_UPGRADE:
          HideUpgradeStep1();
          break;
        case State.SHOW_AWARDING_STEP_1:
          break;
        case State.SHOW_AWARDING_STEP_2:
          // Stamping the current time delays the first tick by one interval after the counter
          // appears.
          m_startCounting = true;
          m_collectedCounterUpdate = Time.time;
          break;
        // Entering this state is what reveals the stars, feedback and buttons; nothing follows it
        // in Update.
        case State.SHOW_AWARDING_STEP_3:
          ShowRating();
          ShowButtons();
          break;
      }
    }
    
    private void ShowButtons()
    {
      continueButton.gameObject.SetActive(true);
      continueButton.enabled = true;
      continueButton.gameObject.GetComponent<Animation>().Play("MoveIn");
      replayButton.gameObject.SetActive(true);
      replayButton.enabled = true;
      replayButton.gameObject.GetComponent<Animation>().Play("MoveIn");
      menuButton.gameObject.SetActive(true);
      menuButton.enabled = true;
      menuButton.gameObject.GetComponent<Animation>().Play("MoveIn");
      // The buy button appears only when neither of the two purchase identifiers is owned;
      // otherwise it is hidden and disabled.
      if (
        !BillingManager.IsPurchased("iap_complete_secret_of_the_wind")
        &&!BillingManager.IsPurchased("iap_world_4")
        )
      {
        buyButton.gameObject.SetActive(true);
        buyButton.enabled = true;
        buyButton.gameObject.GetComponent<Animation>().Play("MoveIn");
      }
      else
      {
        buyButton.gameObject.SetActive(false);
        buyButton.enabled = false;
      }
    }

    private void HideUpgradeStep1()
    {
      AudioController.Play("Awarding_UpgradeDissolve");
      // Turning the object off and on again reactivates the particle effect for the dissolve,
      // while the second effect and the image are hidden.
      particleEffect1.SetActive(false);
      particleEffect1.SetActive(true);
      particleEffect2.SetActive(false);
      upgradeImage.SetActive(false);
      // HIDE_UPGRADE in Update waits for this MoveOut on upgradeText before the score counter
      // appears.
      upgradeHeading.GetComponent<Animation>().Play("MoveOut");
      upgradeText.GetComponent<Animation>().Play("MoveOut");
    }
    
    private void ShowUpgradeStep1()
    {        
      upgradeText.GetComponent<UILocalize>().enabled = true;

      // Substrings are checked in order Battery, Charge, Crusher, and the first match wins; with
      // no match, the text keeps its current key and the image keeps its current sprite.
      if (m_nextUpgrade != String.Empty)
      {
        var crusher = "Crusher";
        var battery = "Battery";
        var speed = "Charge";

        AudioController.Play("Awarding_Upgrade");
        if (m_nextUpgrade.Contains(battery))
        {
          upgradeText.GetComponent<UILocalize>().key = "BatteryUpgrade";
          upgradeImage.GetComponent<tk2dSprite>().SetSprite("Abrechnung_Battery");
        }
        else if (m_nextUpgrade.Contains(speed))
        {
          upgradeText.GetComponent<UILocalize>().key = "ChargingUpgrade";
          upgradeImage.GetComponent<tk2dSprite>().SetSprite("Abrechnung_Speed_01");
          // Charging levels 2 and 3 swap in their own sprite; any other level keeps the _01 image
          // set just above.
          int level = m_levelManagement.player.GetComponent<Upgrades>().chargingLevel;
          if (level == 2)
          {
            upgradeImage.GetComponent<tk2dSprite>().SetSprite("Abrechnung_Speed_02");
          }
          else if (level == 3)
          {
            upgradeImage.GetComponent<tk2dSprite>().SetSprite("Abrechnung_Speed_03");
          }
        }
        else if (m_nextUpgrade.Contains(crusher))
        {
          upgradeText.GetComponent<UILocalize>().key = "CrusherUpgrade";
          upgradeImage.GetComponent<tk2dSprite>().SetSprite("Abrechnung_Crusher");
        }
      }
      particleEffect1.SetActive(true);
      particleEffect2.SetActive(true);
      upgradeImage.GetComponent<Animation>().Play("UpgradePopUp");
      upgradeImage.SetActive(true);

      // Moving on here makes Update wait for particleEffect1 to stop before the heading and text
      // slide in.
      SetState(State.SHOW_UPGRADE_STEP_2);
    }
    
    private void ShowUpgradeStep2()
    {
      AudioController.Play("Awarding_UpgradeTexSlide");
      upgradeHeading.SetActive(true);
      upgradeHeading.GetComponent<Animation>().Play("MoveIn");
      upgradeText.SetActive(true);
      upgradeText.GetComponent<Animation>().Play("MoveIn");
    }

    private void ShowAwardingStep1()
    {
      // Update calls this every frame in SHOW_AWARDING_STEP_1; the activeSelf check ensures the
      // sound and MoveIn play only once.
      if (!scoreCounter.activeSelf)
      {
        scoreCounter.SetActive(true);
        maxScoreCounter.SetActive(true);
        counterAnchor.SetActive(true);
        AudioController.Play("Awarding_UpgradeTexSlide");
        counterAnimation.GetComponent<Animation>().Play("MoveIn");
      }
    }
    
    public void StartAwarding()
    {
      SetState(State.START);
    }
    
    public void SetMaxScore(int maxScore)
    {
      // Any pending count stops until SHOW_AWARDING_STEP_2 starts it again.
      m_startCounting = false;
      m_maxScoreLabel.text = maxScore.ToString();
      m_maxScore = maxScore;
    }
    
    public void SetCollected(int collected)
    {
      m_collected = collected;
      // Resetting the counter and label makes the count-up restart from zero for the new total.
      m_counter = 0;
      m_scoreLabel.text = "0";
    }
    
    public void ShowRating()
    {
      // For example, 30 collected of 40 gives 0.75, which is clamped to 0..1, earns two stars and
      // selects the Awesome key.
      var score = (float)m_collected / m_maxScore;
      score = Mathf.Clamp(score, 0f, 1f);
      var currentLevel = m_levelManagement.currentLevel();
      var levelDescription = m_levelManagement.LevelDescriptions()[currentLevel];
      var scoreString = "ScoreLevel_" + levelDescription.languageKey + "_" + levelDescription.worldLevelNumber;
      // The best ratio per level is kept under a key built from the level's language key and world
      // level number, and is overwritten only by a higher score.
      if (!PlayerPrefs.HasKey(scoreString))
      {
        PlayerPrefs.SetFloat(scoreString, score);
        PlayerPrefs.Save();
      }
      else if (PlayerPrefs.GetFloat(scoreString) < score)
      {
        PlayerPrefs.SetFloat(scoreString, score);
        PlayerPrefs.Save();
      }
      // The cloud save runs after every rating, even when the stored best score did not change.
      GoogleCloud.SavePlayerPrefsToGoogleCloud();

      // Stars are cumulative: one for any score above zero, a second at half or more, and the
      // third only at a full score.
      if (score > 0f)
      {
        star1.SetActive(true);
        m_star1Tween.Play();
      }
      if (score >= 0.5f)
      {
        star2.SetActive(true);
        m_star2Tween.Play();
      }
      if (score >= 1f)
      {
        star3.SetActive(true);
        m_star3Tween.Play();
      }
      if (score >= 1f)
      {
        feedbackText.GetComponent<UILocalize>().key = m_ratingKeys[3];
      }
      else if (score >= .5f)
      {
        feedbackText.GetComponent<UILocalize>().key = m_ratingKeys[2];
      }
      else if (score > 0f)
      {
        feedbackText.GetComponent<UILocalize>().key = m_ratingKeys[1];
      }
      else
      {
        feedbackText.GetComponent<UILocalize>().key = m_ratingKeys[0];
      }
      feedbackText.SetActive(true);
		  feedbackAnimation.GetComponent<Animation>().Play("MoveIn");
    }
    
    public void OnNextLevel()
    {
      AudioController.Play("ButtonPress");

      // Each button handler raises one request flag on LevelManagement and disables all four
      // buttons.
      m_levelManagement.LoadNextLevelFromAwarding = true;
      replayButton.enabled = false;
      continueButton.enabled = false;
      menuButton.enabled = false;
      buyButton.enabled = false;
    }
    
    public void OnReplay()
    {
      AudioController.Play("ButtonPress");

      m_levelManagement.ReplayLevelFromAwarding = true;
      continueButton.enabled = false;
      replayButton.enabled = false;
      menuButton.enabled = false;
      buyButton.enabled = false;
      // Besides raising the replay flag, this steps the shared static level index back by one.
      LevelManagement.m_currentLevel--;
    }
    
    public void OnLoadWorldSelect()
    {
      // The request is ignored while the cloud blend animation is still playing; this method is
      // also reached through Escape in Update.
      if (!m_levelManagement.CloudBlende().isPlaying)
      {
        AudioController.Play("ButtonPress");
        m_levelManagement.LoadWorldSelectFromAwarding = true;
        replayButton.enabled = false;
        continueButton.enabled = false;
        buyButton.enabled = false;
        menuButton.enabled = false;
      }
    }
    
    public void OnBuy()
    {
      AudioController.Play("ButtonPress");
      m_levelManagement.LoadBuyMenuFromAwarding = true;
      replayButton.enabled = false;
      continueButton.enabled = false;
      buyButton.enabled = false;
      menuButton.enabled = false;
    }
    
    /// <summary>
    /// States run in the listed order, except that the upgrade states are skipped when no upgrade
    /// is pending.
    /// </summary>
    public enum State {
      DISABLED,
      START,
      SHOW_UPGRADE_STEP_1,
      SHOW_UPGRADE_STEP_2,
      SHOW_UPGRADE_STEP_3,
      WAIT_FOR_TAP,
      HIDE_UPGRADE,
      SHOW_AWARDING_STEP_1,
      SHOW_AWARDING_STEP_2,
      SHOW_AWARDING_STEP_3
    } 
  }
