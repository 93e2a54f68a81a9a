/*
 * Runs the in-level interface: a countdown that fails the level when it runs out, pause and
 * settings panels that nearly stop scaled time, and a shared completion and failure sequence.
 * CompleteAndFailed is started by OnParking or by the countdown; it shows the result, nearly
 * freezes time and mutes sound. OnRestart, OnHome and OnNextLevel then restore the time scale and
 * reload through the Loading scene with LoadingHandler.isGameplay set. Level progress, unlocks and
 * the coin reward are kept in PlayerPrefs under level, UnlockLevel and currentCurrency, the keys
 * the menu reads. Ads show only while ADSUNLOCK is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
public class UIScriptHandler : MonoBehaviour {

   /// <summary>
   /// Static, so the music choice survives scene loads within a run; it is not written to
   /// PlayerPrefs, so each launch starts with music on.
   /// </summary>
   public static bool isMusicPlay = true;
    /// <summary>
    /// Set to the latest instance in Start, so other scripts can reach the active handler.
    /// </summary>
    public static UIScriptHandler uiHandler;
    public Text CurrentLevelText;
    public Text TimeText;
    public Button[]graphicsBtn;
    public Button[] ControlsBtn;
    /// <summary>
    /// Seconds left in the level; Update counts it down in scaled time.
    /// </summary>
    public  float TimeCounter =5;
    public Button MusicBtn;
    public Text MusicText;
    public GameObject PausePanel;
    public GameObject LevelCompleteText;
    public GameObject LevelComplete;
    /// <summary>
    /// Set once the park succeeds, which keeps a later time-out from starting the failure sequence.
    /// </summary>
    public bool isCompleted;
    public GameObject LevelFailedText;
    public GameObject LevelFailed;
    public GameObject SettingPanel;
    public Animator FaddedAnimation;
    /// <summary>
    /// Keeps the countdown from starting the failure sequence more than once.
    /// </summary>
    bool isTimeUp;
	// Use this for initialization
	void Start () {
        uiHandler = this;
        FaddedAnimation.SetBool("isfadded", false);
        if (isMusicPlay)
        {
            MusicText.text = "ON";
            // AudioListener.volume is global, so the level starts at full or zero volume as the
            // stored choice says.
            AudioListener.volume = 1;
        }
        else {
            MusicText.text = "OFF";
            AudioListener.volume = 0;
        }
        // The stored level is zero-based: level 0 shows as LEVEL 1.
        CurrentLevelText.text ="LEVEL "+(PlayerPrefs.GetInt("level")+1);
        if (!PlayerPrefs.HasKey("ADSUNLOCK"))
        {
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_LEFT, 0, "defaultBanner");
        }
    }
    // Update is called once per frame
    void Update () {
        // Under the near-zero time scale used for pause and results, deltaTime is tiny, so the
        // countdown barely moves.
        TimeCounter -= Time.deltaTime;
        // The cast applies before the division: 75.4 becomes 75, giving 1 minute and 15 seconds,
        // shown as 1:15; seconds are not zero-padded, so 65 shows as 1:5.
        int minutes = (int)TimeCounter / 60;
        int seconds = ((int)TimeCounter % 60);        
        TimeText.text = minutes + ":" + seconds;
        // This fires once the whole seconds reach 0, so up to just under a second early. isTimeUp
        // starts the fail sequence only once, and never after a completed park.
        if (minutes < 1 && seconds < 1)
        {
            // Past zero the counter goes negative, and -1.2 would show as 0:-1; this keeps the
            // text at 0:0.
            TimeText.text = "0:0";           
            if (!isTimeUp && !isCompleted)
            {
                isTimeUp = true;
                StartCoroutine(CompleteAndFailed(false));
            }
        }
    }
    /// <summary>
    /// Shows a Unity Ads ad if one is ready, otherwise an AdMob interstitial if one is loaded, and
    /// then loads the next interstitial.
    /// </summary>
    public void OnPauseGame()
    {
        if (!PlayerPrefs.HasKey("ADSUNLOCK"))
        {
            admob.Admob.Instance().showBannerRelative(admob.AdSize.MediumRectangle, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            else if (admob.Admob.Instance().isInterstitialReady())
            {
                admob.Admob.Instance().showInterstitial();
                admob.Admob.Instance().loadInterstitial();
            }
        }
        // A near-zero time scale all but stops physics, the countdown and WaitForSeconds while the
        // pause panel is up.
        Time.timeScale = 0.00001f;
        PausePanel.SetActive(true);
    }

    public void OnResumeGame()
    {
        if (!PlayerPrefs.HasKey("ADSUNLOCK"))
        {
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_LEFT, 0, "defaultBanner");
        }
        Time.timeScale = 1;
        PausePanel.SetActive(false);
    }
    /// <summary>
    /// Keeps the level key unchanged, so the Loading scene brings back the same level; the time
    /// scale is global and lasts across scene loads, so it is reset to 1 first.
    /// </summary>
    public void OnRestart()
    {
        admob.Admob.Instance().removeBanner("defaultBanner");
        StartCoroutine(waitforFadded());
        Time.timeScale = 1;
        LoadingHandler.isGameplay = true;
        SceneManager.LoadScene("Loading");      
    }
    /// <summary>
    /// The result sequence muted sound, so the music setting is applied again before going back to
    /// the menu with isGameplay false.
    /// </summary>
    public void OnHome()
    {
        admob.Admob.Instance().removeBanner("defaultBanner");
        StartCoroutine(waitforFadded());
        Time.timeScale = 1;
        AudioListener.volume = isMusicPlay ? 1 : 0;
        LoadingHandler.isGameplay = false;
        SceneManager.LoadScene("Loading");
    }
    /// <summary>
    /// Advances the stored level by one, with no upper bound, before reloading through the Loading
    /// scene.
    /// </summary>
    public void OnNextLevel()
    {
        admob.Admob.Instance().removeBanner("defaultBanner");
        StartCoroutine(waitforFadded());
        Time.timeScale = 1;
        LoadingHandler.isGameplay = true;
        int CurrentLevel = PlayerPrefs.GetInt("level");
        PlayerPrefs.SetInt("level", (CurrentLevel + 1));
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Entry point for a successful park; each call starts its own sequence.
    /// </summary>
    public void OnParking()
    {
        StartCoroutine(CompleteAndFailed(true));
    }
    /// <summary>
    /// Shows the result text for 2.5 scaled seconds, then the 1-second fade, then the result panel.
    /// Time is then nearly frozen and sound muted; OnRestart, OnHome and OnNextLevel set the time
    /// scale back to 1, and the sound comes back as the music setting has it, in OnHome or the next
    /// Gameplay's Start.
    /// </summary>
    public IEnumerator CompleteAndFailed(bool isCompleted)
    {
        if (isCompleted)
        {
            // Set before the first wait, so a countdown reaching zero during the 2.5 seconds does
            // not also start the failure sequence.
            this.isCompleted = true;
            LevelCompleteText.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            LevelCompleteText.SetActive(false);
            yield return StartCoroutine(waitforFadded());
            // waitforFadded leaves the fade on, so it is cleared here just before the result panel
            // shows.
            FaddedAnimation.SetBool("isfadded", false);
            LevelComplete.SetActive(true);
            // Scaled time nearly stops only after the waits above have finished, so the sequence
            // is not stalled.
            Time.timeScale = 0.00001f;
            AudioListener.volume = 0;
            if (!PlayerPrefs.HasKey("ADSUNLOCK"))
            {
                admob.Admob.Instance().showBannerRelative(admob.AdSize.MediumRectangle, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
                if (Advertisement.IsReady())
                {
                    Advertisement.Show();
                }
                else if (admob.Admob.Instance().isInterstitialReady())
                {
                    admob.Admob.Instance().showInterstitial();
                    admob.Admob.Instance().loadInterstitial();
                }
            }
            // Rewards only the first clear of the highest unlocked level: at level 2 with
            // UnlockLevel 2, 2 < 3, so UnlockLevel becomes 3 and 1000 coins are added; replaying
            // level 0 afterwards gives nothing.
            if(PlayerPrefs.GetInt("UnlockLevel") < PlayerPrefs.GetInt("level") + 1)
            {
                int CurrentLevel = PlayerPrefs.GetInt("level");
                PlayerPrefs.SetInt("UnlockLevel", CurrentLevel + 1);
                print(PlayerPrefs.GetInt("UnlockLevel") + " Starting Level");
                PlayerPrefs.SetInt("currentCurrency", PlayerPrefs.GetInt("currentCurrency") + 1000);
            }
        }
        else if (!isCompleted)
        {
            LevelFailedText.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            LevelFailedText.SetActive(false);
            yield return StartCoroutine(waitforFadded());
            FaddedAnimation.SetBool("isfadded", false);
            LevelFailed.SetActive(true);
            Time.timeScale = 0.00001f;
            AudioListener.volume = 0;
            if (!PlayerPrefs.HasKey("ADSUNLOCK"))
            {
                admob.Admob.Instance().showBannerRelative(admob.AdSize.MediumRectangle, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
                if (Advertisement.IsReady())
                {
                    Advertisement.Show();
                }
                else if (admob.Admob.Instance().isInterstitialReady())
                {
                    admob.Admob.Instance().showInterstitial();
                    admob.Admob.Instance().loadInterstitial();
                }
            }
        }
    }
    public void OnSetting()
    {
        // Uses the same near-zero time scale as pause; OnCancelSetting sets it back to 1.
        Time.timeScale = 0.00001f;
        SettingPanel.SetActive(true);
    }
    public void OnCancelSetting()
    {
        Time.timeScale = 1;
        SettingPanel.SetActive(false);
    }
    /// <summary>
    /// j also picks the Unity quality level, so the button order must match the quality levels.
    /// </summary>
    public void OnChangeGraphics(int j)
    {
        for (int i = 0; i < graphicsBtn.Length; i++)
        {
            graphicsBtn[i].interactable = true;
            graphicsBtn[j].interactable = false;
        }
        QualitySettings.SetQualityLevel(j);
    }
    /// <summary>
    /// j indexes ControlsBtn and picks the RCC mobile controller: 0 touch screen, 1 steering wheel,
    /// 2 gyro; other values only update the buttons.
    /// </summary>
    public void OnChangeControls(int j)
    {
        for (int i = 0; i < ControlsBtn.Length; i++)
        {
            ControlsBtn[i].interactable = true;
            ControlsBtn[j].interactable = false;
        }
        switch (j)
        {
            case 0:
                RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.TouchScreen;              
                break;
            case 1:
                RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.SteeringWheel;             
                break;
            case 2:
                RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.Gyro;               
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Flips the static flag and the global listener volume together, so later scenes start with
    /// the same choice.
    /// </summary>
    public void OnMusicChange()
    {
        if (isMusicPlay)
        {
            isMusicPlay = false;
            MusicText.text = "OFF";
            AudioListener.volume = 0;
        }
        else
        {
            isMusicPlay = true;
            MusicText.text = "ON";
            AudioListener.volume = 1;
        }
    }
    /// <summary>
    /// Starts the fade and waits one scaled second, leaving the fade on for the caller to clear.
    /// </summary>
    IEnumerator waitforFadded()
    {
        FaddedAnimation.SetBool("isfadded", true);
        yield return new WaitForSeconds(1f);
       
    }
}
