/*
 * Checks the menus and the saved data behind them: how GameData fills PlayerPrefs, what a launch
 * sets up, what survives a restart and where each menu button leads. Each test starts with
 * App.Start, a first launch with empty PlayerPrefs; App.Restart saves the prefs to that launch's
 * file and launches again with the static fields reset.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void GameDataSeedsOnlyMissingKeysAndRoundTrips()
    {
        App.Start();
        // Two keys set before initializeDatas keep their values, 9 and 2, while missing keys are
        // seeded, here power 1 with 3 and power 5 with 0.
        PlayerPrefs.SetInt("PowerUpCount2", 9);
        PlayerPrefs.SetInt("PowerUp7State", 2);
        GameData.initializeDatas();
        Assert.Equal(9, GameData.getPowerUpCount(2));
        Assert.Equal(2, GameData.getPowerUpState(7));
        Assert.Equal(3, GameData.getPowerUpCount(1));
        Assert.Equal(0, GameData.getPowerUpCount(5));

        // Values changed in the dictionary and written back through changeGameData must read back
        // as an equal dictionary.
        Dictionary<string, int> data = GameData.getGameData();
        data["Gold"] = 120;
        data["PowerCount20"] = 4;
        data["StatisticWins5"] = 6;
        data["StatisticGoalsConceded3"] = 8;
        data["StatisticPowerUsed11"] = 2;
        data["FormationBoughtState14"] = 1;
        GameData.changeGameData(data);
        Assert.Equal(data, GameData.getGameData());
    }

    [Fact]
    public void LaunchSeedsDataStartsMusicAndBringsTheMenuForward()
    {
        App.Start();
        Assert.Equal(1, GameData.getFormationBoughtState(1));
        Assert.Equal(1, GameData.getFormationBoughtState(2));
        Assert.Equal(0, GameData.getFormationBoughtState(3));
        Assert.Equal(3, GameData.getPowerUpState(4));
        Assert.Equal(0, GameData.getPowerUpState(5));
        Assert.True(FirebaseAnalytics.CollectionEnabled);
        Assert.True(App.Find<AudioSource>("MusicPlayer").isPlaying);
        Assert.True(MainMenuScript.interstitial.IsLoaded());
        Assert.True(MainMenuScript.topBannerView.IsShown);
        Assert.False(MainMenuScript.bottomBannerView.IsShown);
        Assert.Equal(-1, App.Find("SettingsButton").transform.position.z);
        App.Wait(1.2f);
        Assert.Equal(-20, App.Find("Splash").transform.position.x);

        // Set after the launch; Restart writes them to the prefs file, and the next launch must
        // show 750 gold and quality level 4.
        PlayerPrefs.SetInt("GoldValue", 750);
        PlayerPrefs.SetInt("GraphicsQuality", 4);
        App.Restart();
        Assert.Equal("750", App.Text("TextGoldValue"));
        Assert.Equal(4, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void EachMenuButtonOpensItsScreenAndBackReturns()
    {
        App.Start();
        var screens = new Dictionary<string, string> {
            { "SinglePlayerButton", "SinglePlayer" }, { "MultiPlayerButton", "Multiplayer" }, { "PowerStoreButton", "PowerStore" },
            { "TeamSettingsButton", "TeamSettings" }, { "SettingsButton", "Settings" } };
        foreach (var screen in screens)
        {
            App.Tap(screen.Key);
            Assert.Equal(screen.Value, App.Scene);
            App.Tap("ButtonBack");
            Assert.Equal(Scenes.MainMenu, App.Scene);
        }

        App.Tap("SinglePlayerButton", "SuperPowersButton");
        Assert.Equal("PowerUps", App.Scene);
        App.Tap("ButtonBack");
        Assert.Equal("SinglePlayer", App.Scene);

        // A drag of 4 units toward positive x on FrendlyMatchButton slides the single-player menu
        // off to x −20; Back then returns straight to the main menu.
        App.Drag("FrendlyMatchButton", 4, 0);
        Assert.Equal(-20, App.Find("SinglePlayerMenu").transform.position.x);
        App.Tap("ButtonBack");
        Assert.Equal(Scenes.MainMenu, App.Scene);
        // Commands.Tap is called directly because ButtonYes is expected to be absent, which
        // App.Tap would fail on.
        Assert.False(Commands.Tap("ButtonYes"));
    }
}
