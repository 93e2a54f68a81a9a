/*
 * Plays the jobs end to end by feeding typed commands to Program.Do, then reading objects by the
 * names Program gives them, the saved PlayerPrefs and the ad lines the stubs print. Every test
 * starts with Program.Start, directly or through Menu or Play, which queues MainMenu and runs one
 * zero-second frame, so prefs set beforehand are what the menu reads. The game and the stubs keep
 * their state in statics that outlive a test, so the constructor resets them and parallel test
 * runs are turned off. Run fails any test whose commands print an "error:" line.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of ../shared/jobs.md, through the example's scenes and commands, then the rules they rest on.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this resets the statics earlier tests may have
    /// changed before every test; PlayerPrefs is cleared before the test's own SetInt calls.
    /// </summary>
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        AudioListener.volume = 1;
        QualitySettings.SetQualityLevel(0);
        UIScriptHandler.isMusicPlay = true;
        LoadingHandler.isGameplay = false;
        RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.TouchScreen;
    }

    /// <summary>Runs the commands as typed into the example and returns what they print.</summary>
    static string Run(params string[] lines)
    {
        // Console output is swapped for a buffer so ad and quit lines can be checked, and is put
        // back in finally.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { foreach (var line in lines) Program.Do(line); }
        finally { Console.SetOut(console); }
        Assert.DoesNotContain("error:", output.ToString());
        return output.ToString();
    }

    static string Menu(params string[] lines)
    {
        Program.Start();
        return Run(lines);
    }

    /// <summary>
    /// LevelSelection, then two 0.1-second frames: the first builds Loading, whose Start queues
    /// Gameplay, and the second builds Gameplay, as Job10 checks step by step.
    /// </summary>
    static string Play(int level, params string[] lines) => Menu(new[] { $"MenuHandler.LevelSelection {level}", "wait 0.2" }.Concat(lines).ToArray());
    /// <summary>
    /// Searches only the current scene, since a scene load clears Host.Objects; First throws when
    /// no object has the name, which fails the test.
    /// </summary>
    static GameObject Obj(string name) => Host.Objects.First(o => o.name == name);
    static bool On(string name) => Obj(name).activeSelf;
    static string Text(string name) => Obj(name).GetComponent<Text>().text;
    static bool Pressable(string name) => Obj(name).GetComponent<Button>().interactable;
    static int Saved(string key) => PlayerPrefs.GetInt(key);

    [Fact]
    public void Job01_OpenTheMenu()
    {
        PlayerPrefs.SetInt("currentCurrency", 1234);
        PlayerPrefs.SetInt("Car", 2);
        PlayerPrefs.SetInt("Car_2", 1);
        PlayerPrefs.SetInt("UnlockLevel", 3);
        Program.Start();
        Assert.Equal("1234", Text("CurrentCurrencyText"));
        Assert.Equal(3f, Obj("ViewCamera").transform.position.x, 3);
        Assert.False(On("LevelUnlockImage[2]"));
        Assert.True(On("LevelUnlockImage[3]"));
        // No banner line in the first 1.9 seconds of frames, then one within 0.2 seconds more.
        Assert.DoesNotContain("[admob]", Run("wait 1.9"));
        Assert.Contains("[admob] show Banner", Run("Slider.value 0.4", "wait 0.2"));
        Assert.Equal(0.4f, Obj("gameMusic").GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void Job02_MenuPanels()
    {
        // Panel switches show only after frames pass, so each switch is followed by a 1.1-second
        // wait.
        Menu("MenuHandler.PanelHandler 1", "wait 1.1");
        Assert.False(On("Panels[0]"));
        Assert.True(On("Panels[2]") && On("BackButton"));
        Run("MenuHandler.BackButtonHandler", "wait 1.1");
        Assert.True(On("Panels[0]"));
        Assert.False(On("Panels[2]") || On("BackButton"));
        Run("MenuHandler.OnSetting");
        Assert.True(On("Panels[3]"));
        Run("MenuHandler.OnSettingCancel");
        Assert.False(On("Panels[3]"));
    }

    [Fact]
    public void Job03_CarShowroom_PricesLocksAndArrowEnds()
    {
        PlayerPrefs.SetInt("Car_4", 1);
        Menu();
        // Price text for cars 0 to 6 in order: car 0 and car 4 show None, car 4 because Car_4 was
        // saved as owned above.
        var prices = new[] { "None", "5,000", "10,000", "16,000", "None", "30,000", "50,000" };
        for (int car = 0; car < 7; car++)
        {
            // Each false steps one car to the right; the left arrow is off only on car 0 and the
            // right arrow only on car 6.
            if (car > 0) Run("MenuHandler.CarSelectionButton false");
            Assert.Equal(prices[car], Text("RequirdCurrencyText"));
            Assert.Equal(prices[car] != "None", On("LockScreenimg") && On("PurchaseButton"));
            Assert.Equal(prices[car] == "None", On("SelectCarBtn"));
            Assert.Equal(car > 0, Pressable("CarSelectionBtn[0]"));
            Assert.Equal(car < 6, Pressable("CarSelectionBtn[1]"));
        }
        // True steps back one car, from car 6 to car 5.
        Run("MenuHandler.CarSelectionButton true");
        Assert.Equal("30,000", Text("RequirdCurrencyText"));
    }

    [Fact]
    public void Job04_BuyACar()
    {
        PlayerPrefs.SetInt("currentCurrency", 12000);
        Menu("MenuHandler.CarSelectionButton false", "MenuHandler.CarSelectionButton false", "MenuHandler.OnPurchaseCar");
        Assert.True(PlayerPrefs.HasKey("Car_2"));
        // 12,000 coins less car 2's price of 10,000 leaves 2,000.
        Assert.Equal(2000, Saved("currentCurrency"));
        Assert.Equal("2000", Text("CurrentCurrencyText"));
        Assert.Equal("None", Text("RequirdCurrencyText"));
    }

    [Fact]
    public void NotEnoughMoney_LeavesCoinsAndCars_AndCar6ShowsThePriceCharged()
    {
        PlayerPrefs.SetInt("currentCurrency", 45000);
        // Six steps reach car 6, whose 50,000 price is above the 45,000 held.
        var output = Menu(Enumerable.Repeat("MenuHandler.CarSelectionButton false", 6).Append("MenuHandler.OnPurchaseCar").ToArray());
        Assert.Equal("50,000", Text("RequirdCurrencyText"));
        Assert.Contains("NotEnough Money", output);
        Assert.Equal(45000, Saved("currentCurrency"));
        Assert.False(PlayerPrefs.HasKey("Car_6"));
    }

    [Fact]
    public void OwnedCar6_HidesThePurchaseButton()
    {
        PlayerPrefs.SetInt("currentCurrency", 50000);
        PlayerPrefs.SetInt("Car_6", 1);
        // Five steps reach car 5, which is not owned, so the purchase button shows; one more step
        // reaches the owned car 6.
        Menu(Enumerable.Repeat("MenuHandler.CarSelectionButton false", 5).ToArray());
        Assert.True(On("PurchaseButton"));
        Run("MenuHandler.CarSelectionButton false");
        Assert.False(On("PurchaseButton"));
        Assert.Equal("None", Text("RequirdCurrencyText"));
    }

    [Fact]
    public void Job05_ChooseACar_GameplayDrivesIt_AndTheMenuOpensOnIt()
    {
        PlayerPrefs.SetInt("Car_1", 1);
        Menu("MenuHandler.CarSelectionButton false", "MenuHandler.OnSelectCar", "wait 1.1");
        Assert.Equal(1, Saved("Car"));
        Assert.True(On("Panels[0]"));
        Run("MenuHandler.LevelSelection 0", "wait 0.2");
        Assert.True(On("Cars[1]"));
        Assert.False(On("Cars[0]"));
        // Back in the menu the showroom opens on the chosen car 1, so the left arrow is pressable,
        // and selecting again keeps Car at 1.
        Run("UIScriptHandler.OnHome", "wait 0.2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Pressable("CarSelectionBtn[0]"));
        Run("MenuHandler.OnSelectCar");
        Assert.Equal(1, Saved("Car"));
    }

    [Fact]
    public void Job06_Shop()
    {
        Menu("MenuHandler.GetMoreCoins");
        Assert.True(On("Panels[4]") && On("BackButton") && On("ShopPanels[3]"));
        // The shop opens on ShopPanels[3]; the button of the open panel is the one that is not
        // pressable.
        Assert.False(Pressable("ShopBtn[3]"));
        Run("MenuHandler.ShopHandler 1");
        Assert.True(On("ShopPanels[1]") && Pressable("ShopBtn[3]"));
        Assert.False(On("ShopPanels[3]") || Pressable("ShopBtn[1]"));
        Run("MenuHandler.GetUnlockCars");
        Assert.True(On("ShopPanels[2]"));
        Assert.False(Pressable("ShopBtn[2]"));
    }

    [Fact]
    public void Job07_GraphicsQuality_MenuAndGame()
    {
        Menu("MenuHandler.OnChangeGraphics 2");
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.False(Pressable("graphicsBtn[2]"));
        Run("MenuHandler.LevelSelection 1", "wait 0.2", "UIScriptHandler.OnChangeGraphics 1");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.False(Pressable("graphicsBtn[1]"));
        Assert.True(Pressable("graphicsBtn[2]"));
    }

    [Fact]
    public void Job08_Quit_WithAndWithoutAds()
    {
        // ADSUNLOCK is set only on the second pass and never cleared, so the first quit shows the
        // MediumRectangle ad and the second does not.
        foreach (bool adsOff in new[] { false, true })
        {
            if (adsOff) PlayerPrefs.SetInt("ADSUNLOCK", 1);
            Assert.Equal(!adsOff, Menu("MenuHandler.OnQuit").Contains("[admob] show MediumRectangle"));
            Assert.True(On("QuitPanel"));
            Run("MenuHandler.OnCancelQuit");
            Assert.False(On("QuitPanel"));
        }
        Assert.Contains("Application.Quit", Run("MenuHandler.OnApplicationQuit"));
    }

    [Fact]
    public void Job09_RateUs()
    {
        Menu("MenuHandler.RateUS");
        Assert.True(On("RateUsPanel"));
        Run("MenuHandler.CancelRateus");
        Assert.False(On("RateUsPanel"));
        Assert.Contains("Application.OpenURL: market://", Run("MenuHandler.GiveRate"));
    }

    [Fact]
    public void Job10_StartALevel_ThroughLoading()
    {
        Menu("MenuHandler.LevelSelection 2", "wait 0.1");
        Assert.Equal(2, Saved("level"));
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Run("wait 0.1");
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.True(On("Cars[0]"));
        // A car stands on CarPosition[level]; Program spaces the spots ten units apart on x, so
        // level 2 puts it at (30, 0, 0).
        Assert.Equal(Obj("CarPosition[2]").transform.position, Obj("Cars[0]").transform.position);
        // The shown level is the saved index plus one.
        Assert.Equal("LEVEL 3", Text("CurrentLevelText"));
    }

    [Fact]
    public void Job11_LevelSetUp()
    {
        PlayerPrefs.SetInt("Car", 3);
        Play(1);
        Assert.True(On("Cars[3]") && On("Levels[1]") && On("RotationHand"));
        Assert.Equal(Obj("CarPosition[1]").transform.position, Obj("Cars[3]").transform.position);
        Assert.False(On("cityEnv"));
        Run("wait 5");
        Assert.False(On("RotationHand"));
        // Play calls Program.Start again, so the second level begins from a fresh menu within the
        // same test.
        Play(4);
        Assert.True(On("cityEnv") && On("Levels[4]"));
        Assert.False(On("RotationHand"));
    }

    [Fact]
    public void SavedLevelsOf20AndAbove_Replay19()
    {
        // A saved level of 23 plays level index 19, the last of the twenty.
        Play(23);
        Assert.True(On("Levels[19]"));
        Assert.Equal(Obj("CarPosition[19]").transform.position, Obj("Cars[0]").transform.position);
    }

    [Fact]
    public void Job12_Tutorial()
    {
        Play(0, "wait 2.5");
        Assert.True(On("InstructionsPanel[0]"));
        // A near-zero timeScale also stalls the stub's clock, since Frame scales each frame's
        // seconds by it, so waits would not move the game on.
        Assert.True(Time.timeScale < 0.001f);
        Run("GameplayScript.OnNextInstruction 1");
        Assert.False(On("InstructionsPanel[0]"));
        Assert.Equal(1, Time.timeScale);
        Run("wait 2.5");
        Assert.True(On("InstructionsPanel[1]"));
        Run("GameplayScript.OnNextInstruction 4");
        Assert.False(On("InstructionsPanel[1]"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job13_HudAndTimer_FailsOnceAtZero()
    {
        var output = Play(2);
        Assert.Contains("[admob] show Banner", output);
        Assert.Equal("ON", Text("MusicText"));
        Assert.Equal("1:59", Text("TimeText"));
        // Setting TimeCounter to 2 and waiting 1.5 seconds runs the timer to zero, shown as "0:0".
        output = Run("UIScriptHandler.TimeCounter 2", "wait 1.5");
        Assert.Equal("0:0", Text("TimeText"));
        Assert.True(On("LevelFailedText"));
        output += Run("wait 4");
        Assert.True(On("LevelFailed"));
        // The timer sits at zero through forty more frames, yet the result ad is asked for exactly
        // once.
        Assert.Single(output.Split('\n'), l => l.Contains("show MediumRectangle"));
    }

    [Fact]
    public void Job14_Crashes_TheThirdFails()
    {
        // Two crashes count as "2 / 3" and fail nothing; the third fails the level.
        Play(1, "CarHandlerScript.OnCollisionEnter Wall", "CarHandlerScript.OnCollisionEnter Wall", "wait 3");
        Assert.Equal("2 / 3", Text("CrashCounterText"));
        Assert.False(On("LevelFailedText") || On("LevelFailed"));
        Run("CarHandlerScript.OnCollisionEnter Wall");
        Assert.Equal("3 / 3", Text("CrashCounterText"));
        Assert.True(On("LevelFailedText"));
    }

    [Fact]
    public void Job15_FailZone()
    {
        Play(1, "CarHandlerScript.OnTriggerEnter LevelFailedCollider", "wait 3.5");
        Assert.True(On("LevelFailed"));
    }

    [Fact]
    public void Job16_Park()
    {
        // Without neutral gear the parking point shows only the arrow; with NGear set, the next
        // stays show the parking button, hide GearObject and take control from the car.
        Play(1, "CarHandlerScript.OnTriggerStay ParkingPoint");
        Assert.True(On("ArrowImage"));
        Assert.False(On("ParkingButton"));
        Run("RCC_CarControllerV3.NGear true", "CarHandlerScript.OnTriggerStay ParkingPoint", "CarHandlerScript.OnTriggerStay ParkingPoint");
        Assert.True(On("ParkingButton"));
        Assert.False(On("GearObject") || Obj("Cars[0]").GetComponent<RCC_CarControllerV3>().canControl);
        Run("wait 3");
        Assert.False(On("ParkingButton"));
        Assert.True(On("LevelCompleteText"));
        Run("CarHandlerScript.OnTriggerExit ParkingPoint");
        Assert.False(On("ArrowImage"));
        // Leaving the point hides the arrow; the level result then asks for one ad.
        Assert.Single(Run("wait 3.5").Split('\n'), l => l.Contains("show MediumRectangle"));
    }

    [Fact]
    public void Job17_LevelResult_RewardPaidOnce()
    {
        var output = Play(1, "UIScriptHandler.OnParking", "wait 3.5");
        Assert.False(On("LevelCompleteText"));
        Assert.True(On("LevelComplete"));
        Assert.True(Time.timeScale < 0.001f);
        Assert.Equal(0, AudioListener.volume);
        Assert.Contains("[admob] show MediumRectangle", output);
        // A completed level 1 pays 1,000 coins and saves UnlockLevel as 2; replaying it and
        // parking again leaves the coins at 1,000.
        Assert.Equal(1000, Saved("currentCurrency"));
        Assert.Equal(2, Saved("UnlockLevel"));
        Run("UIScriptHandler.OnRestart", "wait 0.2", "UIScriptHandler.OnParking", "wait 3.5");
        Assert.True(On("LevelComplete"));
        Assert.Equal(1000, Saved("currentCurrency"));
    }

    [Fact]
    public void ParkedWithFourSecondsLeft_ShowsLevelCompleteAlone()
    {
        // The car parks with four seconds on the timer; the test checks that the failure text
        // never shows, even after the timer would have run out.
        Play(1, "UIScriptHandler.TimeCounter 4", "RCC_CarControllerV3.NGear true", "CarHandlerScript.OnTriggerStay ParkingPoint", "wait 4");
        Assert.False(On("LevelFailedText"));
        Run("wait 3");
        Assert.True(On("LevelComplete"));
        Assert.False(On("LevelFailedText") || On("LevelFailed"));
    }

    [Fact]
    public void Job18_Pause()
    {
        Assert.Contains("[admob] show MediumRectangle", Play(1, "UIScriptHandler.OnPauseGame"));
        Assert.True(On("PausePanel"));
        Assert.True(Time.timeScale < 0.001f);
        Run("UIScriptHandler.OnResumeGame");
        Assert.False(On("PausePanel"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job19_AfterALevel_RestartNextAndHome()
    {
        Play(1, "UIScriptHandler.OnParking", "wait 3.5", "UIScriptHandler.OnRestart", "wait 0.2");
        Assert.True(On("Levels[1]"));
        Assert.Equal(1, Time.timeScale);
        Run("UIScriptHandler.OnNextLevel", "wait 0.2");
        Assert.True(On("Levels[2]"));
        Assert.Equal("LEVEL 3", Text("CurrentLevelText"));
        Run("UIScriptHandler.OnParking", "wait 3.5", "UIScriptHandler.OnHome", "wait 0.2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job20_InGameSettings()
    {
        Play(1, "UIScriptHandler.OnSetting");
        Assert.True(On("SettingPanel"));
        Assert.True(Time.timeScale < 0.001f);
        Run("UIScriptHandler.OnCancelSetting", "UIScriptHandler.OnChangeControls 1");
        Assert.False(On("SettingPanel"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(RCC_Settings.MobileController.SteeringWheel, RCC_Settings.Instance.mobileController);
        Assert.False(Pressable("ControlsBtn[1]"));
        Run("UIScriptHandler.OnChangeControls 2");
        Assert.Equal(RCC_Settings.MobileController.Gyro, RCC_Settings.Instance.mobileController);
        // Music turned off stays off across a restart, and turning it on again sets the listener
        // volume back to 1.
        Run("UIScriptHandler.OnMusicChange", "UIScriptHandler.OnRestart", "wait 0.2");
        Assert.Equal("OFF", Text("MusicText"));
        Assert.Equal(0, AudioListener.volume);
        Run("UIScriptHandler.OnMusicChange");
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void Job21_ViewportCamera_FollowsItsCorners()
    {
        Play(1);
        var camera = Obj("UIViewport").GetComponent<Camera>();
        // The expected rect is the corners over the 1000-pixel screen: x 100/1000, y 200/1000,
        // width (300 - 100)/1000, height (500 - 200)/1000; orthographicSize equals the height.
        Assert.Equal(new Rect(0.1f, 0.2f, 0.2f, 0.3f), camera.rect);
        Assert.Equal(0.3f, camera.orthographicSize, 5);
        // A moved corner is picked up on the next frame: bottomRight at (600, 100) gives y 0.1,
        // width 0.5 and height 0.4.
        Obj("bottomRight").transform.position = new Vector3(600, 100, 0);
        Run("wait 0.1");
        Assert.Equal(new Rect(0.1f, 0.1f, 0.5f, 0.4f), camera.rect);
        Assert.Equal(0.4f, camera.orthographicSize, 5);
    }

    [Fact]
    public void WithAdsOff_NoAdIsAsked_AndPauseAndResultsStillWork()
    {
        PlayerPrefs.SetInt("ADSUNLOCK", 1);
        // Ads are off from the start, so neither the menu's first 2.5 seconds nor pause and
        // results print any "show" line.
        var output = Menu("wait 2.5") + Play(1, "UIScriptHandler.OnPauseGame");
        Assert.True(On("PausePanel"));
        output += Run("UIScriptHandler.OnResumeGame", "UIScriptHandler.OnParking", "wait 3.5");
        Assert.True(On("LevelComplete"));
        Assert.DoesNotContain("show", output);
    }
}
