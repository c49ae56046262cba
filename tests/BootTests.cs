/*
 * Each test starts the game on a temporary data folder, advances engine time, then drives it as a
 * player does. It clicks UI objects by their path through Program.Command and reads the singletons
 * the game built. Boot hands back the folder it used, so passing it in again restarts on the same
 * saves; this is how the damaged-file and second-start tests see what a later launch loads. The
 * first test calls Program.Boot itself under a captured console, with a Listener that records what
 * existed when the intro finished loading.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's start: the load of the game's data and the intro's panels opened from it (hearts,
// gold shop, options), and the saves a second start finds.
public class BootTests
{
    // Hears the intro's CompleteVersionDataEvent, and notes what the game had built by then.
    public class Listener : MonoBehaviour
    {
        public object HeardConf, HeardConfig;
        public bool Heard;

        /// <summary>
        /// IntroScript.Instance may not exist yet when the listener starts, so registration is
        /// retried each frame. The HasEventListener check keeps it from being added more than once.
        /// </summary>
        void Update()
        {
            if (IntroScript.Instance != null && !IntroScript.Instance.HasEventListener(IntroScript.CompleteVersionDataEvent, gameObject, "OnComplete"))
                IntroScript.Instance.AddEventListener(IntroScript.CompleteVersionDataEvent, gameObject, "OnComplete");
        }

        void OnComplete(GameEvent e)
        {
            Heard = true;
            // The references seen here are later compared with the live ones, which shows the data
            // was not swapped after the event.
            HeardConf = PlayerSettings.GetInstance().ConfData;
            HeardConfig = GlobalConfig.GetInstance().ConfigData;
        }
    }

    static string Boot(string data = null)
    {
        // Fresh.Boot returns the folder in use, which callers keep to restart on the same saves.
        data = Fresh.Boot(data);
        EngineHost.Run(20f);
        return data;
    }

    static string Logged(Action act)
    {
        var was = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        // The finally restores the old writer even when act throws, so output after a failed test
        // does not go to the lost StringWriter.
        try { act(); } finally { Console.SetOut(was); }
        return log.ToString();
    }

    static void Click(string path)
    {
        Program.Command("click " + path);
        Program.Command("wait 1");
    }

    [Fact]
    public void TheIntroOpensAfterTheDataHasLoadedAndPlayStartsAChallenge()
    {
        Fresh.Process();
        var listener = new GameObject("Listener").AddComponent<Listener>();
        UnityEngine.Object.DontDestroyOnLoad(listener.gameObject);
        string data = Path.Combine(Path.GetTempPath(), "block-puzzle-tests", Path.GetRandomFileName());
        string log = Logged(() => { Program.Boot(data, "http://127.0.0.1:9"); Fresh.UntilLaunched(); EngineHost.Run(5f); });

        Assert.DoesNotContain("[Error]", log);
        Assert.True(listener.Heard);
        Assert.True(IntroScript.Instance.IsLaunched);
        Assert.True(listener.HeardConf != null && listener.HeardConf == PlayerSettings.GetInstance().ConfData);
        Assert.True(listener.HeardConfig != null && listener.HeardConfig == GlobalConfig.GetInstance().ConfigData);
        Assert.True(File.Exists(Path.Combine(data, "TutorialInfo.xml")));
        Assert.True(File.Exists(Path.Combine(data, "MissionInfo.xml")));

        // Set to Tutorial first, so the Challenge mode asserted after Play can only come from the
        // click.
        MainPanelScript.Instance.ChangeGameMode(MainPanelScript.GameMode.Tutorial);
        Fresh.ChallengeOpen();
        Click("IntroScript/PlayButton");
        Assert.Equal(MainPanelScript.GameMode.Challenge, MainPanelScript.Instance.CurrentMode);
    }

    [Fact]
    public void TheGamesReadersGiveTheLoadedValues()
    {
        Boot();
        HeartPanel hearts = IntroScript.Instance.HeartView;
        Assert.Equal(5, hearts.GetCurrentHeartCnt());
        Assert.True(hearts.IsChargeMaxHeart());
        Assert.Equal(600, hearts.ChargeIntervalSeconds);
        Assert.Equal("5", IntroScript.Instance.HeartDisplay.countLabel.text);

        Click("IntroScript/TrainingButton");
        Program.Command("wait 4");
        // The turn time falls from 10 at one drag to 9 at eleven drags, as the loaded config
        // gives.
        Assert.Equal(10, BlockManager.Instance.TimeGage.GetTurnTimePerDragCount(1));
        Assert.Equal(9, BlockManager.Instance.TimeGage.GetTurnTimePerDragCount(11));
        var blocks = BlockManager.Instance.BlockArray.Take(3).ToArray();
        float ratio;
        // Three blocks (30) in a second combo (100), within the great time (x1.5).
        Assert.Equal(195, GlobalConfig.GetInstance().ConfigData.GetScore(2, blocks, BlockCrashEvent.BlockCrashKind.OKHDAGNGBHJ, out ratio));
    }

    [Fact]
    public void AHeartIsBoughtWithCoinsAndRechargesOnATimer()
    {
        Boot();
        HeartPanel hearts = IntroScript.Instance.HeartView;
        hearts.DecreaseHeartCnt();
        Program.Command("wait 1");
        Assert.Equal("4", IntroScript.Instance.HeartDisplay.countLabel.text);
        // The recharge timer starts at the 600-second interval, 10:00. The pattern also accepts
        // 09:50 to 09:59, so up to ten seconds may have run.
        Assert.Matches("^(10:00|09:5[0-9])$", IntroScript.Instance.HeartDisplay.timerLabel.text);

        Click("IntroScript/HeartButton");
        Click("IntroScript/HeartView/PanelObject/BuyOneHeartButton");
        Assert.True(MessageBox.GetInstance().ConfirmButton.gameObject.activeInHierarchy);
        // Without coins the buy only raises the message box, and the heart count stays at 4.
        Assert.Equal(4, hearts.GetCurrentHeartCnt());
        Click("UICamera/MessageBoxSingletonObj/CancelButton");

        GlobalConfig.GetInstance().BuyCoin(15);
        Click("IntroScript/HeartView/PanelObject/BuyOneHeartButton");
        Program.Command("wait 3");
        // 15 coins in and 5 left after the buy puts one heart at 10 coins. The count is back at
        // its maximum of 5, so the timer shows Max.
        Assert.Equal(5, hearts.GetCurrentHeartCnt());
        Assert.Equal(5, GlobalConfig.GetInstance().CoinCount);
        Assert.Equal("5", hearts.HeartDisplay.countLabel.text);
        Assert.Equal("Max", IntroScript.Instance.HeartDisplay.timerLabel.text);
    }

    // A damaged heart file: the next start gives the first hearts again.
    [Fact]
    public void ADamagedHeartFileStartsOverWithTheFirstHearts()
    {
        string data = Boot();
        IntroScript.Instance.HeartView.DecreaseHeartCnt();
        string file = Path.Combine(data, GARRONIX.FileHelper.StripFileName(GlobalConfig.GetInstance().GetEncryptFileNameString("haveHeartInfo")));
        // Two zero bytes replace the saved heart file, whose name comes from
        // GetEncryptFileNameString for haveHeartInfo joined to the data folder.
        File.WriteAllBytes(file, new byte[2]);
        Boot(data);
        Assert.Equal(5, IntroScript.Instance.HeartView.GetCurrentHeartCnt());
    }

    [Fact]
    public void TheGoldShopSellsOnlyAPaidPurchase()
    {
        Boot();
        Click("IntroScript/CoinDisplay/button");
        Click("MainPanelScript/GoldShop/BuyButtons1");
        Assert.Equal(0, GlobalConfig.GetInstance().CoinCount);
        // Without a permitted purchase no coins arrive and no box opens. The ?. and ?? cover a box
        // that was never created.
        Assert.False(EngineHost.FindByPath("UICamera/MessageBoxSingletonObj")?.activeInHierarchy ?? false);

        Prime31.GoogleIAB.TestAllowNextPurchase();
        Click("MainPanelScript/GoldShop/BuyButtons1");
        Click("UICamera/MessageBoxSingletonObj/ConfirmButton");
        // After the allowed purchase and its confirmation the balance is 3600, shown with a
        // thousands separator as 3,600.
        Assert.Equal(3300 + 300, GlobalConfig.GetInstance().CoinCount);
        Assert.Equal("3,600", IntroScript.Instance.CoinDisplay.valueLabel.text);
    }

    [Fact]
    public void ASecondStartKeepsTheSaves()
    {
        string data = Boot();
        Click("IntroScript/OptionButton");
        Click("UI Root/UITopPanel/OptionPanel/SoundToggleButton");
        Assert.False(PlayerSettings.GetInstance().UseBgSound);
        GlobalConfig.GetInstance().BuyCoin(70);
        GlobalConfig.GetInstance().DoneTutorial();

        // Restarting on the same folder must bring back the coins, the finished tutorial and the
        // sound switched off.
        Boot(data);
        Assert.Equal("70", IntroScript.Instance.CoinDisplay.valueLabel.text);
        Assert.True(GlobalConfig.GetInstance().TutorialDone);
        Click("IntroScript/OptionButton");
        Assert.Equal("Off", EngineHost.FindByPath("UI Root/UITopPanel/OptionPanel/SoundToggleButton/label").GetComponent<UILabel>().text);
    }
}
