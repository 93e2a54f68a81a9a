/*
 * Runs the main menu: it moves a camera between car display points, shows each car's lock state
 * and price, buys cars with coins stored in PlayerPrefs, switches menu panels behind a fade, and
 * starts a level through the Loading scene. Car browsing goes through CarSelectionButton, which
 * moves CarSelectionCounter and the camera target. CarSelectionCounterHandler and
 * CheckCarLockSystem then refresh the arrows and the purchase and select controls, and
 * OnPurchaseCar and OnSelectCar act on the state they leave. Panel changes run in coroutines that
 * set the Animator bool isfadded on before the swap and off after it. Ads show only while the
 * ADSUNLOCK key is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
public class MenuHandler : MonoBehaviour {

    /// <summary>
    /// Coin balance in memory, loaded from the currentCurrency key in Start and rewritten after
    /// each purchase; OnPurchaseCar checks prices against this value.
    /// </summary>
    public int CurrentCurrency = 0;
    public Text CurrentCurrencyText;
    public GameObject[] Panels;
    public GameObject QuitPanel;
    public GameObject RateUsPanel;
    public GameObject BackButton;
    public Transform[] CarSelectionCameraPos;
    public Transform ViewCamera;
    /// <summary>
    /// Display point the camera eases toward each frame; Start sets it from the saved Car index
    /// before the first Update reads it.
    /// </summary>
    Transform carSel_CurrentPOs;
    /// <summary>
    /// Index of the car on view, handled for 0 to 6 by CheckCarLockSystem; it also indexes
    /// CarSelectionCameraPos, so that array needs an entry for every reachable index.
    /// </summary>
    public int CarSelectionCounter = 0;
    /// <summary>
    /// Element 0 is the previous arrow and element 1 the next arrow, as CarSelectionCounterHandler
    /// enables them.
    /// </summary>
    public Button[] CarSelectionBtn;
    public GameObject LockScreenimg;
    public GameObject PurchaseButton;
    public Text RequirdCurrencyText;
    public GameObject SelectCarBtn;
    /// <summary>
    /// Index of the last viewed car the player owns; CheckCarLockSystem sets it only for owned
    /// cars, and OnSelectCar saves it as the chosen car.
    /// </summary>
    public int PurchasedCarCounter;
    /// <summary>
    /// ShopHandler indexes ShopBtn and ShopPanels with the same counter, so ShopPanels needs at
    /// least as many entries as ShopBtn.
    /// </summary>
    public Button[] ShopBtn;
    public GameObject[] ShopPanels;
    public Button[] graphicsBtn;
    public Slider musicSlider;
    public AudioSource gameMusic;
    /// <summary>
    /// Lock overlays for the level buttons; Start hides the first UnlockLevel of them, so the array
    /// must be at least that long.
    /// </summary>
    public GameObject[] LevelUnlockImage;
    public Animator FaddedAnimation;
    // Use this for initialization
    void Start () {
        // PlayerPrefs.GetInt returns 0 when Car was never saved, so a first run starts on car 0
        // with the camera aimed at its display point.
        carSel_CurrentPOs = CarSelectionCameraPos[PlayerPrefs.GetInt("Car")];
        CarSelectionCounter = PlayerPrefs.GetInt("Car");
        // Refreshes the arrows and the lock, price and select controls for the saved car.
        CarSelectionCounterHandler();
        CurrentCurrency = PlayerPrefs.GetInt("currentCurrency");
        CurrentCurrencyText.text = CurrentCurrency.ToString();
        // Hides one lock overlay per unlocked level: with UnlockLevel 3, images 0, 1 and 2 are
        // hidden; a missing key reads 0 and hides none.
        for (int i = 0; i < PlayerPrefs.GetInt("UnlockLevel"); i++)
        {
            LevelUnlockImage[i].SetActive(false);
        }
        FaddedAnimation.SetBool("isfadded", false);
        // The banner appears two seconds after the menu starts, through Invoke by method name.
        Invoke("ShowBanner", 2);
    }

    void ShowBanner()
    {
        // Having the ADSUNLOCK key at any value turns the ad off; only its presence is checked.
        if (!PlayerPrefs.HasKey("ADSUNLOCK"))
        {
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_LEFT, 0, "defaultBanner");
        }
    }

    // Update is called once per frame
    void Update () {
        // A fixed factor of 0.1 moves the camera a tenth of the remaining distance each frame, so
        // it slows as it nears the target and its speed depends on frame rate.
        ViewCamera.position = Vector3.Lerp(ViewCamera.position,carSel_CurrentPOs.position,0.1f);
        ViewCamera.rotation = Quaternion.Slerp(ViewCamera.rotation,carSel_CurrentPOs.rotation,0.1f);
        // The slider is read every frame, so the music follows it without a change event.
        gameMusic.volume = musicSlider.value;
    }
    /// <summary>
    /// Maps button index i to panel i+1 and always leaves the main panel Panels[0]; any i outside 0
    /// to 3 does nothing.
    /// </summary>
    public void PanelHandler(int i)
    {
        switch (i)
        {
            case 0:
                PanelSelectionHandler(Panels[1],Panels[0]);              
                break;
            case 1:
                PanelSelectionHandler(Panels[2], Panels[0]);
                break;
            case 2:
                PanelSelectionHandler(Panels[3],Panels[0]);
                break;
            case 3:
                PanelSelectionHandler(Panels[4],Panels[0]);
                break;
            default:
                break;
        }
    }
    public void OnSetting()
    {
        Panels[3].SetActive(true);
    } 
    public void OnSettingCancel()
    {
        Panels[3].SetActive(false);
    }
    /// <summary>
    /// Returns at once; the swap happens over the next second in waitforFadded.
    /// </summary>
    public void PanelSelectionHandler(GameObject activatedPanel,GameObject disactivetedPanel)
    {
        StartCoroutine(waitforFadded(activatedPanel,disactivetedPanel));      
    }
    public void BackButtonHandler()
    {
        StartCoroutine(waitforBack());      
    }
    /// <summary>
    /// Opens the shop panel at once, with no fade, on shop tab 3.
    /// </summary>
    public void GetMoreCoins()
    {
        Panels[4].SetActive(true);
        BackButton.SetActive(true);
        ShopHandler(3);
    }
    public void LevelSelection(int level)
    {
        // The zero-based level index is stored under the level key for the gameplay scene.
        PlayerPrefs.SetInt("level", level);
        print(PlayerPrefs.GetInt("level")+" Starting Level");
        // Static flag set true before the Loading scene loads; OnHome in UIScriptHandler sets it
        // false for the way back to the menu.
        LoadingHandler.isGameplay = true;
        SceneManager.LoadScene("Loading");
    }
    /// <summary>
    /// Moves one car back or forward with no range check here; the index stays within 0 to 6 only
    /// because CarSelectionCounterHandler turns off the arrow at each end.
    /// </summary>
    public void CarSelectionButton(bool isPrevious)
    {
        if (isPrevious)
        {
            CarSelectionCounter--;
            carSel_CurrentPOs = CarSelectionCameraPos[CarSelectionCounter];
        }
        else
        {
            CarSelectionCounter++;
            carSel_CurrentPOs = CarSelectionCameraPos[CarSelectionCounter];
        }
        CarSelectionCounterHandler();
    }
    /// <summary>
    /// Refreshes the lock state first, then the arrows: index 0 gives previous off and next on,
    /// index 6 gives previous on and next off, and 1 to 5 leaves both on.
    /// </summary>
    void CarSelectionCounterHandler()
    {
        CheckCarLockSystem();
        if (CarSelectionCounter < 1)
        {
            CarSelectionBtn[0].interactable = false;
            CarSelectionBtn[1].interactable = true;
        }
        else
        {
            CarSelectionBtn[0].interactable = true;
            CarSelectionBtn[1].interactable = true;
        }
        if (CarSelectionCounter > 5)
        {
            CarSelectionBtn[1].interactable = false;
            CarSelectionBtn[0].interactable = true;
        }
        else
        {
            CarSelectionBtn[1].interactable = true;
        }
    }
    /// <summary>
    /// Each index from 0 to 6 has a fixed price, and a car counts as owned when its Car_n key
    /// exists, with car 0 always owned. Locked cars show the price, the lock image and the purchase
    /// button. Owned cars show None and the select button, and their index is recorded in
    /// PurchasedCarCounter. Other indices change nothing.
    /// </summary>
    public void CheckCarLockSystem()
    {
        if (CarSelectionCounter == 0)
        {
            LockScreenimg.SetActive(false);
            RequirdCurrencyText.text = "None";
            PurchaseButton.SetActive(false);
            SelectCarBtn.SetActive(true);
            PurchasedCarCounter = 0;
        }
        if (CarSelectionCounter == 1)
        {
            if (!PlayerPrefs.HasKey("Car_1"))
            {
                RequirdCurrencyText.text = "5,000";
                LockScreenimg.SetActive(true);
                PurchaseButton.SetActive(true);
                SelectCarBtn.SetActive(false);
            }
            else
            {
                RequirdCurrencyText.text = "None";
                LockScreenimg.SetActive(false);
                PurchaseButton.SetActive(false);
                SelectCarBtn.SetActive(true);
                PurchasedCarCounter = 1;
            }
        }
        if (CarSelectionCounter == 2)
        {
            if (!PlayerPrefs.HasKey("Car_2"))
            {
                RequirdCurrencyText.text = "10,000";
                LockScreenimg.SetActive(true);
                PurchaseButton.SetActive(true);
                SelectCarBtn.SetActive(false);
            }
            else
            {
                RequirdCurrencyText.text = "None";
                LockScreenimg.SetActive(false);
                PurchaseButton.SetActive(false);
                SelectCarBtn.SetActive(true);
                PurchasedCarCounter = 2;
            }
        }
        if (CarSelectionCounter == 3)
        {
            if (!PlayerPrefs.HasKey("Car_3"))
            {
                RequirdCurrencyText.text = "16,000";
                LockScreenimg.SetActive(true);
                PurchaseButton.SetActive(true);
                SelectCarBtn.SetActive(false);
            }
            else
            {
                RequirdCurrencyText.text = "None";
                LockScreenimg.SetActive(false);
                PurchaseButton.SetActive(false);
                SelectCarBtn.SetActive(true);
                PurchasedCarCounter = 3;
            }
        }
        if (CarSelectionCounter == 4)
        {
            if (!PlayerPrefs.HasKey("Car_4"))
            {
                RequirdCurrencyText.text = "24,000";
                LockScreenimg.SetActive(true);
                PurchaseButton.SetActive(true);
                SelectCarBtn.SetActive(false);
            }
            else
            {
                RequirdCurrencyText.text = "None";
                LockScreenimg.SetActive(false);
                PurchaseButton.SetActive(false);
                SelectCarBtn.SetActive(true);
                PurchasedCarCounter = 4;
            }
        }
        if (CarSelectionCounter == 5)
        {
            if (!PlayerPrefs.HasKey("Car_5"))
            {
                RequirdCurrencyText.text = "30,000";
                LockScreenimg.SetActive(true);
                PurchaseButton.SetActive(true);
                SelectCarBtn.SetActive(false);
            }
            else
            {
                RequirdCurrencyText.text = "None";
                LockScreenimg.SetActive(false);
                PurchaseButton.SetActive(false);
                SelectCarBtn.SetActive(true);
                PurchasedCarCounter = 5;
            }
        }
        if (CarSelectionCounter == 6)
        {
            if (!PlayerPrefs.HasKey("Car_6"))
            {
                RequirdCurrencyText.text = "50,000";
                LockScreenimg.SetActive(true);
                PurchaseButton.SetActive(true);
                SelectCarBtn.SetActive(false);
            }
            else
            {
                RequirdCurrencyText.text = "None";
                LockScreenimg.SetActive(false);
                PurchaseButton.SetActive(false);
                SelectCarBtn.SetActive(true);
                PurchasedCarCounter = 6;
            }
        }
    }
    /// <summary>
    /// Buys the viewed car when the balance covers its price: 12,000 coins on car 2 at 10,000
    /// leaves 2,000 and sets Car_2. The check reads CurrentCurrency, while the new balance is the
    /// stored currentCurrency value minus the price.
    /// </summary>
    public void OnPurchaseCar()
    {
        if(CarSelectionCounter == 1 && CurrentCurrency >= 5000)
        {
            PlayerPrefs.SetInt("Car_1", 1);
            CurrentCurrency = PlayerPrefs.GetInt("currentCurrency") - 5000;
            PlayerPrefs.SetInt("currentCurrency",CurrentCurrency);
            CurrentCurrencyText.text = PlayerPrefs.GetInt("currentCurrency").ToString();
            // Rerunning the handler shows the car as owned and sets PurchasedCarCounter to it, so
            // a following OnSelectCar saves this car.
            CarSelectionCounterHandler();
        }
        else if (CarSelectionCounter == 2 && CurrentCurrency >= 10000)
        {
            PlayerPrefs.SetInt("Car_2", 1);
            CurrentCurrency = PlayerPrefs.GetInt("currentCurrency") - 10000;
            PlayerPrefs.SetInt("currentCurrency", CurrentCurrency);
            CurrentCurrencyText.text = PlayerPrefs.GetInt("currentCurrency").ToString();
            CarSelectionCounterHandler();
        }
        else if (CarSelectionCounter == 3 && CurrentCurrency >= 16000)
        {
            PlayerPrefs.SetInt("Car_3", 1);
            CurrentCurrency = PlayerPrefs.GetInt("currentCurrency") - 16000;
            PlayerPrefs.SetInt("currentCurrency", CurrentCurrency);
            CurrentCurrencyText.text = PlayerPrefs.GetInt("currentCurrency").ToString();
            CarSelectionCounterHandler();
        }
        else if (CarSelectionCounter == 4 && CurrentCurrency >= 24000)
        {
            PlayerPrefs.SetInt("Car_4", 1);
            CurrentCurrency = PlayerPrefs.GetInt("currentCurrency") - 24000;
            PlayerPrefs.SetInt("currentCurrency", CurrentCurrency);
            CurrentCurrencyText.text = PlayerPrefs.GetInt("currentCurrency").ToString();
            CarSelectionCounterHandler();
        }
        else if (CarSelectionCounter == 5 && CurrentCurrency >= 30000)
        {
            PlayerPrefs.SetInt("Car_5", 1);
            CurrentCurrency = PlayerPrefs.GetInt("currentCurrency") - 30000;
            PlayerPrefs.SetInt("currentCurrency", CurrentCurrency);
            CurrentCurrencyText.text = PlayerPrefs.GetInt("currentCurrency").ToString();
            CarSelectionCounterHandler();
        }
        else if (CarSelectionCounter == 6 && CurrentCurrency >= 50000)
        {
            PlayerPrefs.SetInt("Car_6", 1);
            CurrentCurrency = PlayerPrefs.GetInt("currentCurrency") - 50000;
            PlayerPrefs.SetInt("currentCurrency", CurrentCurrency);
            CurrentCurrencyText.text = PlayerPrefs.GetInt("currentCurrency").ToString();
            CarSelectionCounterHandler();
        }
        else
        {
            // Too few coins, or an index with no price such as 0, only logs a message.
            print("NotEnough Money");
        }
    }
    /// <summary>
    /// Starts the back fade, then saves PurchasedCarCounter as the chosen car; with a locked car on
    /// view this is the last owned car the lock check saw, not the one shown.
    /// </summary>
    public void OnSelectCar()
    {
        BackButtonHandler();
        PlayerPrefs.SetInt("Car", PurchasedCarCounter);
    }

    /// <summary>
    /// Opens the shop panel at once, with no fade, on shop tab 2.
    /// </summary>
    public void GetUnlockCars()
    {
        Panels[4].SetActive(true);
        BackButton.SetActive(true);
        ShopHandler(2);
    }

    /// <summary>
    /// After the loop, tab j is the only button that cannot be pressed and ShopPanels[j] the only
    /// visible panel; j must be a valid index in both arrays.
    /// </summary>
    public void ShopHandler(int j)
    {
        for (int i = 0; i < ShopBtn.Length; i++)
        {
            ShopBtn[i].interactable = true;
            ShopBtn[j].interactable = false;
            ShopPanels[i].SetActive(false);
            ShopPanels[j].SetActive(true);
        }
    }
    /// <summary>
    /// j is both a button index and a Unity quality level, so graphicsBtn must follow the order of
    /// the project's quality levels.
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
    /// Shows a medium-rectangle ad at the bottom left while the quit panel is open; OnCancelQuit
    /// shows the top banner again, both under the name defaultBanner.
    /// </summary>
    public void OnQuit()
    {
        if (!PlayerPrefs.HasKey("ADSUNLOCK"))
        {
            admob.Admob.Instance().showBannerRelative(admob.AdSize.MediumRectangle, admob.AdPosition.BOTTOM_LEFT, 0, "defaultBanner");
        }
        QuitPanel.SetActive(true);
    }
    /// <summary>
    /// Unity also calls a method of this name as the application shuts down; it is public, so a
    /// button can call it to close the app.
    /// </summary>
    public void OnApplicationQuit()
    {
        Application.Quit();
    }
    public void OnCancelQuit()
    {
        if (!PlayerPrefs.HasKey("ADSUNLOCK"))
        {
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_LEFT, 0, "defaultBanner");
        }
        QuitPanel.SetActive(false);
    }
    /// <summary>
    /// Takes one second in all: fade on, half a second, old panel hidden and back button shown,
    /// half a second, new panel shown and fade off. WaitForSeconds counts scaled time.
    /// </summary>
    IEnumerator waitforFadded(GameObject activatedPanel, GameObject disactivetedPanel)
    {
        FaddedAnimation.SetBool("isfadded", true);
        yield return new WaitForSeconds(0.5f);
        disactivetedPanel.SetActive(false);
        BackButton.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        activatedPanel.SetActive(true);
        FaddedAnimation.SetBool("isfadded", false);
    }

    /// <summary>
    /// After a one-second fade, returns to the main panel and hides the back button and panels 1, 2
    /// and 4, unless Panels[3] is open, which is left showing.
    /// </summary>
    IEnumerator waitforBack()
    {
        FaddedAnimation.SetBool("isfadded", true);
        yield return new WaitForSeconds(1f);
        if (Panels[3].activeInHierarchy)
        {
            Panels[3].SetActive(true);
        }
        else {
            BackButton.SetActive(false);
            Panels[0].SetActive(true);
            Panels[1].SetActive(false);
            Panels[2].SetActive(false);
            Panels[4].SetActive(false);
        }
        FaddedAnimation.SetBool("isfadded", false);
    }
    public void RateUS()
    {
        RateUsPanel.SetActive(true);
    }
    public void CancelRateus()
    {
        RateUsPanel.SetActive(false);
    }
    /// <summary>
    /// Opens the app's store page through an Android market: link.
    /// </summary>
    public void GiveRate()
    {
        Application.OpenURL("market://details?id=com.gallabex.real.car.parking.free.apps");
    }
}
