/*
 * Checks the settings screens, Play Games sign-in and cloud saves through the App test host and
 * the Play Games platform. Volumes are integer steps saved to PlayerPrefs and applied to audio
 * sources as a tenth of the step, and quality steps through the engine's quality names. The
 * sign-in test follows the sign-in button across restarts, a log-out and failed silent attempts.
 * The cloud tests read and write the "game_save" slot directly with BinaryFormatter and check how
 * loadGame settles differences between the device data and the cloud copy, either on its own or
 * through the SaveGameMismatch dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class SoundAndGraphicsTests
{
    [Fact]
    public void VolumesStepWithinTheirRangeAreSavedShownAndReachLiveSources()
    {
        App.Start();
        App.Tap("SettingsButton", "ButtonSoundSettings");
        // Four left taps bring the menu volume down to 0, which is stored and applied at once, and
        // eight right taps take music to 10.
        for (int i = 0; i < 4; i++) App.Tap("ButtonMenu/ButtonLeft");
        Assert.Equal("0", App.Text("TextMenu"));
        Assert.Equal(0, PlayerPrefs.GetInt("MenuSoundVolume", -1));
        Assert.Equal(0, App.Find<AudioSource>("Settings").volume);
        for (int i = 0; i < 8; i++) App.Tap("ButtonMusic/ButtonRight");
        Assert.Equal("10", App.Text("TextMusic"));
        App.Tap("SoundSettings/ButtonYes");
        Assert.Equal(-20, App.Find("SoundSettings").transform.position.x);
        App.Tap("ButtonBack");
        // The applied volume is the stored step divided by 10: 10 gives 1, and 6 gives 0.6 once
        // notifyAll makes the sources reread it.
        Assert.Equal(1, App.Find<AudioSource>("MusicPlayer").volume, 3);
        PlayerPrefs.SetInt("MusicSoundVolume", 6);
        SoundSource.notifyAll();
        Assert.Equal(0.6f, App.Find<AudioSource>("MusicPlayer").volume, 3);

        // Inside a match the same panel reaches in-game sources: one left tap gives 4, so the
        // players and ball play at 0.4, and the menu volume saved as 0 rises to 1 with one right
        // tap, giving 0.1 on the in-game menu.
        App.StartMatch(true);
        App.Tap("ButtonMenu", "ButtonSoundSettings", "ButtonGameFX/ButtonLeft");
        Assert.Equal("4", App.Text("TextGameFX"));
        Assert.Equal(0.4f, App.Find<AudioSource>("Red2").volume, 3);
        Assert.Equal(0.4f, App.Find<AudioSource>("Ball").volume, 3);
        App.Tap("ButtonMenu/ButtonRight");
        Assert.Equal(0.1f, App.Find<AudioSource>("InGameMenu").volume, 3);
    }

    [Fact]
    public void TheQualityLevelStepsWithinTheEnginesNamesAndIsApplied()
    {
        App.Start();
        App.Tap("SettingsButton", "ButtonGraphicsSettings");
        // Quality opens at Low, two left taps end at Very Low (level 0), and six right taps end at
        // Ultra (level 5), which is both saved and applied.
        Assert.Equal("Low", App.Text("TextQuality"));
        App.Tap("ButtonQuality/ButtonLeft", "ButtonQuality/ButtonLeft");
        Assert.Equal("Very Low", App.Text("TextQuality"));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        for (int i = 0; i < 6; i++) App.Tap("ButtonQuality/ButtonRight");
        Assert.Equal("Ultra", App.Text("TextQuality"));
        Assert.Equal(5, PlayerPrefs.GetInt("GraphicsQuality"));
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        App.Tap("GraphicsSettings/ButtonYes");
        Assert.Equal(-20, App.Find("GraphicsSettings").transform.position.x);
    }
}

public class SignInTests
{
    [Fact]
    public void SignInIsOfferedUntilUsedSilentAfterwardsAndLogOutEndsIt()
    {
        App.Start();
        // A fresh start shows the sign-in button, and signing in turns off its collider so it
        // cannot be tapped again.
        Assert.True(App.Find<SpriteRenderer>("ButtonSignIn").enabled);
        App.Tap("ButtonSignIn");
        Assert.True(Social.localUser.authenticated);
        Assert.False(App.Find<BoxCollider2D>("ButtonSignIn").enabled);

        // After a restart, sign-in happens without a tap and the log-out button sits at x 0 in
        // settings; after logging out, the button moves to x -20 within 0.1 s.
        App.Restart();
        Assert.True(Social.localUser.authenticated);
        App.Tap("SettingsButton");
        Assert.Equal(0, App.Find("ButtonLogOut").transform.position.x);
        App.Tap("ButtonLogOut");
        Assert.False(Social.localUser.authenticated);
        App.Wait(0.1f);
        Assert.Equal(-20, App.Find("ButtonLogOut").transform.position.x);

        // After a log-out, a restart stays signed out and offers the button again.
        App.Restart();
        Assert.False(Social.localUser.authenticated);
        Assert.True(App.Find<SpriteRenderer>("ButtonSignIn").enabled);

        // A silent sign-in that fails offers the button again, as does a wait that signs in none.
        App.Tap("ButtonSignIn");
        ((PlayGamesLocalUser)Social.localUser).Refuses = true;
        // Once signed out while the user refuses, the silent attempt made on returning from
        // settings fails and logs it.
        PlayGamesPlatform.Instance.SignOut();
        App.Tap("SettingsButton", "ButtonBack");
        Assert.True(App.Logged("sign-in failed"));
        Assert.True(App.Find<SpriteRenderer>("ButtonSignIn").enabled);
        PlayGamesServicesLogin login = App.Find<PlayGamesServicesLogin>("ButtonSignIn");
        // The button is hidden while the coroutine runs and comes back before the 10-second limit.
        login.StartCoroutine(login.waitThenLogin());
        App.Wait(0.1f);
        Assert.False(App.Find<SpriteRenderer>("ButtonSignIn").enabled);
        App.WaitUntil(() => App.Find<SpriteRenderer>("ButtonSignIn").enabled, 10);
    }
}

public class CloudSaveTests
{
    /// <summary>
    /// Opens the "game_save" slot, keeping the copy with the longest playtime on a conflict, and
    /// blocks until the callback hands back metadata.
    /// </summary>
    static ISavedGameMetadata Slot()
    {
        ISavedGameMetadata slot = null;
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("game_save", DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, game) => slot = game);
        App.WaitUntil(() => slot != null);
        return slot;
    }

    /// <summary>
    /// Reads the slot's bytes; an empty slot gives null, and otherwise the bytes are deserialized
    /// and cast, so anything other than a Dictionary&lt;string, int&gt; throws
    /// InvalidCastException.
    /// </summary>
    static Dictionary<string, int> Cloud()
    {
        byte[] bytes = null;
        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(Slot(), (status, data) => bytes = data);
        App.WaitUntil(() => bytes != null);
        return bytes.Length == 0 ? null : (Dictionary<string, int>)new BinaryFormatter().Deserialize(new MemoryStream(bytes));
    }

    /// <summary>
    /// Serializes any object, not only a dictionary, and commits it with an empty metadata update
    /// before waiting for the callback, which lets a test plant other data in the cloud.
    /// </summary>
    static void SetCloud(object saved)
    {
        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, saved);
        bool done = false;
        PlayGamesPlatform.Instance.SavedGame.CommitUpdate(Slot(), new SavedGameMetadataUpdate.Builder().Build(), stream.ToArray(), (status, game) => done = true);
        App.WaitUntil(() => done);
    }

    static void SignedIn()
    {
        App.Start();
        App.Tap("ButtonSignIn");
        App.Wait(0.1f);
    }

    /// <summary>
    /// Runs a load with the mismatch dialog's show as the conflict callback, then waits for it to
    /// settle.
    /// </summary>
    static void Load()
    {
        PGSGeneral.loadGame(App.Find<SaveGameMismatch>("SaveGameMismatch").show);
        App.Wait(0.2f);
    }

    static string Status(string button) => App.Find(button).GetComponentInChildren<UnityEngine.UI.Text>().text;

    /// <summary>
    /// The dialog is open at x 0 and hidden at x -30.
    /// </summary>
    static float DialogX => App.Find("SaveGameMismatch").transform.position.x;

    [Fact]
    public void ADifferingCloudCopyIsOfferedAndTheServerChoiceIsTaken()
    {
        SignedIn();
        // While signed in, buying power 1 for 100 of 500 gold is saved to the cloud as 400.
        GameData.setGoldValue(500);
        App.Tap("PowerStoreButton", "ButtonPower1", "ButtonBuy");
        App.Wait(0.2f);
        Assert.Equal(400, Cloud()["Gold"]);
        // After logging out, the second purchase only changes the device, to 300, while the cloud
        // keeps 400.
        PlayGamesServicesLogin.logout();
        App.Tap("ButtonBack");
        App.Tap("PowerStoreButton", "ButtonPower2", "ButtonBuy", "ButtonBack");
        Assert.Equal(400, Cloud()["Gold"]);

        // Signing in again loads, finds that the copies differ and shows both in the dialog, and
        // choosing the server restores 400 gold and power 2's count of 3.
        App.Tap("ButtonSignIn");
        App.Wait(0.2f);
        Assert.Equal(0, DialogX);
        Assert.StartsWith("Gold\t\t\t\t\t\t\t\t\t400", Status("ButtonServer"));
        Assert.StartsWith("Gold\t\t\t\t\t\t\t\t\t300", Status("ButtonDevice"));
        App.Tap("ButtonServer");
        Assert.Equal(-30, DialogX);
        Assert.Equal(400, GameData.getGoldValue());
        Assert.Equal(3, GameData.getPowerUpCount(2));
    }

    [Fact]
    public void EqualCopiesStayUnmarkedOnesAreOverwrittenAndForeignTypesRefused()
    {
        SignedIn();
        // An unchanged save equals the device data, so loading writes nothing and shows no dialog.
        PGSGeneral.saveGame();
        App.Wait(0.2f);
        Assert.Equal(GameData.getGameData(), Cloud());
        int before = EngineHost.Log.Count;
        Load();
        Assert.DoesNotContain("Saved Game Write: Success", App.LogSince(before));
        Assert.Equal(-30, DialogX);
        PGSGeneral.WriteUpdatedScore();
        App.Wait(0.2f);
        Assert.Equal(GameData.getGameData(), Cloud());

        // A cloud copy holding only Gold is overwritten by the device data without the dialog, and
        // the device keeps its 0 gold.
        SetCloud(new Dictionary<string, int> { { "Gold", 999 } });
        Load();
        Assert.Equal(GameData.getGameData(), Cloud());
        Assert.Equal(0, GameData.getGoldValue());

        // A list in the slot is refused with a logged SerializationException.
        SetCloud(new List<string> { "Gold" });
        before = EngineHost.Log.Count;
        Load();
        Assert.Contains(App.LogSince(before), l => l.StartsWith("SerializationException: Unexpected type in saved game"));

        // Saving while logged out leaves the list in the slot, so reading it as a dictionary
        // throws.
        PlayGamesServicesLogin.logout();
        GameData.setGoldValue(5);
        PGSGeneral.saveGame();
        App.Wait(0.2f);
        Assert.Throws<System.InvalidCastException>(() => Cloud());
    }

    [Fact]
    public void AnInitCopyWithTheSameSummaryIsDecidedByPowerItemsElseTheDialogDecides()
    {
        SignedIn();
        // A copy of the device data with more of power 1 is taken silently: the device gets 5 and
        // the dialog stays hidden.
        Dictionary<string, int> cloud = GameData.getGameData();
        cloud["PowerCount1"] = 5;
        SetCloud(cloud);
        Load();
        Assert.Equal(5, GameData.getPowerUpCount(1));
        Assert.Equal(-30, DialogX);

        // With fewer of power 1 in the cloud, the device's 5 wins and is written back.
        cloud["PowerCount1"] = 1;
        SetCloud(cloud);
        Load();
        Assert.Equal(5, Cloud()["PowerCount1"]);

        // A gold difference is left to the dialog, and choosing the device writes the device data
        // to the cloud.
        cloud["Gold"] = 70;
        SetCloud(cloud);
        Load();
        Assert.Equal(0, DialogX);
        App.Tap("ButtonDevice");
        App.Wait(0.2f);
        Assert.Equal(-30, DialogX);
        Assert.Equal(GameData.getGameData(), Cloud());
    }
}
