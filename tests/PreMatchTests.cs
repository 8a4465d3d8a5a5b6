/*
 * Drives the pre-match menus through the App test host and checks what they show, what they save
 * and what they hand to the match. The friendly and pass-the-phone setups step difficulty, goal
 * limit and turn time between bounds and write GameStartSettings. The power chooser fills three
 * slots for each human player and lets the AI pick its own. The super-power list scrolls within
 * limits, marks tiers and starts a challenge, and the store sells powers for gold. Each test
 * begins with App.Start, and any GameData or PlayerPrefs value set before a tap decides what the
 * next screens show.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchSettingsTests
{
    [Fact]
    public void FriendlySettingsHoldTheirRangesSaveAndSetAMatchAgainstTheAI()
    {
        App.Start();
        App.Tap("SinglePlayerButton", "FrendlyMatchButton");
        Assert.Equal("Medium", App.Text("TextDifficulty"));
        Assert.Equal("200", App.Text("TextReward"));
        // Four right taps move difficulty from Medium to Legendary, and with the extra tap on the
        // next line, five goal-limit right taps in all end at 6.
        for (int i = 0; i < 4; i++) App.Tap("ButtonDifficulty/ButtonRight", "ButtonGoalLimit/ButtonRight");
        App.Tap("ButtonGoalLimit/ButtonRight", "ButtonTurnTime/ButtonLeft", "ButtonTurnTime/ButtonLeft");
        Assert.Equal("Legendary", App.Text("TextDifficulty"));
        Assert.Equal("6", App.Text("TextGoalLimit"));
        Assert.Equal("15", App.Text("TextTurnTime"));
        // Reward follows the settings: Legendary with a 6-goal limit and 15-second turns pays
        // 1500, against 200 at the opening values.
        Assert.Equal("1500", App.Text("TextReward"));
        // Each step is written to PlayerPrefs as soon as it is tapped, before any confirm button,
        // and Legendary is saved as AILevel 5.
        Assert.Equal(5, PlayerPrefs.GetInt("AILevel"));
        Assert.Equal(15, PlayerPrefs.GetInt("turnTime"));
        // Ten right taps end at 60, which the assertion treats as the upper turn-time bound.
        for (int i = 0; i < 10; i++) App.Tap("ButtonTurnTime/ButtonRight");
        Assert.Equal("60", App.Text("TextTurnTime"));
        // ButtonNo closes the menu by moving it to x -20.
        App.Tap("SinglePlayerMenu/ButtonNo");
        Assert.Equal(-20, App.Find("SinglePlayerMenu").transform.position.x);

        // Reopening the menu and pressing ButtonYes sets a human P1 against an AI P2 without
        // playing for a power, and brings the power chooser to x 0 for P1.
        App.Tap("FrendlyMatchButton", "SinglePlayerMenu/ButtonYes");
        Assert.False(GameStartSettings.isP1AI);
        Assert.True(GameStartSettings.isP2AI);
        Assert.False(GameStartSettings.playForPower);
        Assert.Equal(0, App.Find("PowerChooseMenu").transform.position.x);
        Assert.Equal("P1 Choose Your Powers", App.Text("ChooseYourPowers"));
    }

    [Fact]
    public void PassThePhoneSetsTwoHumansWhoChooseInTurn()
    {
        App.Start();
        App.Tap("MultiPlayerButton");
        // The log count is taken first so that only lines written by the next taps are counted.
        int before = EngineHost.Log.Count;
        // The local network and internet options each log one sound error and leave the scene
        // unchanged.
        App.Tap("ButtonLocalNetwork", "ButtonInternet");
        Assert.Equal(2, App.LogSince(before).Count(l => l.StartsWith("sound error")));
        Assert.Equal("Multiplayer", App.Scene);
        // From the pass-the-phone defaults, one left tap gives a 2-goal limit and one right tap a
        // 25-second turn.
        App.Tap("ButtonPassThePhone", "ButtonGoalLimit/ButtonLeft", "ButtonTurnTime/ButtonRight");
        Assert.Equal("2", App.Text("TextGoalLimit"));
        Assert.Equal("25", App.Text("TextTurnTime"));
        App.Tap("PassThePhoneMenu/ButtonYes");
        Assert.False(GameStartSettings.isP1AI || GameStartSettings.isP2AI);
        // P1 takes one power and confirms, and the chooser then resets for P2 with three free
        // slots.
        App.Tap("ButtonPower1", "PowerChooseMenu/ButtonYes");
        Assert.Equal("P2 Choose Your Powers", App.Text("ChooseYourPowers"));
        Assert.Equal("You can choose 3 more powers.", App.Text("PowerStatus"));
        App.Tap("ButtonPower2", "ButtonPower3", "PowerChooseMenu/ButtonYes");
        Assert.Equal("Game", App.Scene);
        // Unused slots stay 0, so P1's single power gives {1, 0, 0} and P2's two picks fill the
        // first two slots.
        Assert.Equal(new[] { 1, 0, 0 }, GameStartSettings.p1Powers);
        Assert.Equal(new[] { 2, 3, 0 }, GameStartSettings.p2Powers);
        // The scene stack keeps Multiplayer on top as the way back from the game.
        Assert.Equal("Multiplayer", GeneralData.Scenes.Peek());
    }
}

public class PowerChoosingTests
{
    [Fact]
    public void UpToThreeUsablePowersAreChosenASecondTapFreesTheSlotAndTheAIPicksItsOwn()
    {
        App.Start();
        // With power 4 at a count of zero, its tile refuses a pick, and power 5 is not usable in
        // the starting data either, so the first two taps leave all three slots free.
        GameData.setPowerUpCount(4, 0);
        App.Tap("SinglePlayerButton", "FrendlyMatchButton", "SinglePlayerMenu/ButtonYes");
        App.Tap("ButtonPower5", "ButtonPower4");
        Assert.Equal("You can choose 3 more powers.", App.Text("PowerStatus"));
        App.Tap("ButtonPower1", "ButtonPower2", "ButtonPower3");
        Assert.Equal("You've chosen all your powers.", App.Text("PowerStatus"));
        // A second tap on a chosen power clears its own slot without shifting the others, leaving
        // {1, 0, 3}.
        App.Tap("ButtonPower2");
        Assert.Equal("You can choose 1 more powers.", App.Text("PowerStatus"));
        Assert.Equal(new[] { 1, 0, 3 }, PowerChooseButton.powers);
        // Once power 4 has a count, it can be chosen and takes the empty middle slot.
        GameData.setPowerUpCount(4, 1);
        App.Tap("ButtonPower4");
        Assert.Equal(new[] { 1, 4, 3 }, PowerChooseButton.powers);

        // The info button opens the detail panel for that power, with exactly one icon instance
        // under PowerIcon, and the panel's Yes button moves it back to x -20.
        App.Tap("ButtonPower4/ButtonInfo");
        Assert.Equal(0, App.Find("PowerChooseInfoMenu").transform.position.x);
        Assert.Equal("Wall", App.Text("PowerTitle"));
        Assert.Equal("You've unlocked this power.", App.Text("PowerState"));
        Assert.Single(App.Find("PowerIcon").transform.GetComponentsInChildren<Transform>(), t => t.name == "4(Clone)");
        App.Tap("Buttons/ButtonYes");
        Assert.Equal(-20, App.Find("PowerChooseInfoMenu").transform.position.x);

        // Confirming starts the game with P1's slots as chosen, and the AI's three picks are
        // distinct and lie within powers 5 to 12.
        App.Tap("PowerChooseMenu/ButtonYes");
        Assert.Equal("Game", App.Scene);
        Assert.Equal(new[] { 1, 4, 3 }, GameStartSettings.p1Powers);
        Assert.Equal(3, GameStartSettings.p2Powers.Distinct().Count());
        Assert.All(GameStartSettings.p2Powers, p => Assert.InRange(p, 5, 12));
        Assert.Equal("SinglePlayer", GeneralData.Scenes.Peek());
    }
}

public class PowerListTests
{
    [Fact]
    public void TheListScrollsWithinItsLimitsShowsTiersAndStartsAChallenge()
    {
        App.Start();
        GameData.setPowerUpState(5, 3);
        // Power 8 at state 1 shows a tick on tier 1 only, and power 11 shows a lock on tier 1.
        GameData.setPowerUpState(8, 1);
        App.Tap("SinglePlayerButton", "SuperPowersButton");
        Transform list = App.Find("PowerUps").transform;
        // After a 3-unit drag the list is above y 3 half a second later, so the release keeps it
        // moving.
        App.Drag("13", 0, 3);
        App.Wait(0.5f);
        Assert.True(list.position.y > 3, "dragged and flung up");
        // Three 4-unit drags overshoot, and the list settles at 8.5, its upper stop; a long pull
        // down then settles inside -8.5 to 2.5.
        for (int i = 0; i < 3; i++) App.Drag("17", 0, 4);
        App.Wait(1);
        Assert.Equal(8.5f, list.position.y);
        App.Drag("17", 0, -6);
        App.Wait(1.5f);
        Assert.InRange(list.position.y, -8.5f, 2.5f);
        // The position is reset so that the taps that follow start from the unscrolled list.
        list.position = Vector3.zero;

        Assert.Equal("Tick", Marker(2, 3));
        Assert.Equal("Tick", Marker(8, 1));
        Assert.Null(Marker(8, 2));
        Assert.Equal("Lock", Marker(11, 1));

        App.Tap("11");
        Assert.Equal("You need to unlock all powers below this power to be able to unlock this power.", App.Text("PowerState"));
        // Commands.Tap returns false when the button cannot be pressed, so a locked power offers
        // no challenge.
        Assert.False(Commands.Tap("Buttons/ButtonYes"));
        App.Tap("Buttons/ButtonNo", "2");
        Assert.Equal("You've unlocked this power.", App.Text("PowerState"));
        App.Tap("Buttons/ButtonNo", "8");
        Assert.Equal("Force Field", App.Text("PowerTitle"));
        // Power 8 at progress 1 still lacks 2 wins, so three challenge wins unlock it.
        Assert.Equal("You need to win 2 more chalenges to unlock this power", App.Text("PowerState"));
        // Accepting the challenge fixes a 3-goal, 30-second match against a medium AI for power 8
        // and opens P1's power chooser.
        App.Tap("Buttons/ButtonYes");
        Assert.Equal(3, GameStartSettings.goalLimit);
        Assert.Equal(30, GameStartSettings.turnTime);
        Assert.Equal(GameData.DIFFICULTY_MEDIUM, GameStartSettings.AILevel);
        Assert.True(GameStartSettings.playForPower && GameStartSettings.isP2AI && !GameStartSettings.isP1AI);
        Assert.Equal(8, GameStartSettings.powerToGain);
        Assert.Equal("P1 Choose Your Powers", App.Text("ChooseYourPowers"));
    }

    /// <summary>
    /// Finds the list entry named by the power number whose parent is PowerUps, then its sprite
    /// renderer named by the tier, and returns that renderer's sprite name, or null when the
    /// renderer has no sprite.
    /// </summary>
    static string Marker(int power, int tier)
    {
        Transform item = App.Find("PowerUps").GetComponentsInChildren<Transform>().First(t => t.name == power.ToString() && t.parent.name == "PowerUps");
        return item.GetComponentsInChildren<SpriteRenderer>().First(r => r.name == tier.ToString()).sprite?.name;
    }

    [Fact]
    public void LocksFollowThePowersBelowAndChallengesHardenWithTierAndProgress()
    {
        App.Start();
        // Only powers 14 to 19 are raised here, and the markers show that locks stay on 10 and 14
        // while 7 and 20 carry no marker.
        for (int p = 14; p <= 19; p++) GameData.setPowerUpState(p, 3);
        App.Tap("SinglePlayerButton", "SuperPowersButton");
        Assert.Null(Marker(7, 1));
        Assert.Equal("Lock", Marker(10, 1));
        Assert.Null(Marker(20, 1));
        Assert.Equal("Tick", Marker(17, 3));
        Assert.Equal("Lock", Marker(14, 1));

        PowerInfo info = App.Find<PowerInfo>("PowerInfoMenu");
        // Each tuple holds a power, the progress on it and the expected AI level; the level rises
        // further down the list and with one more win, e.g. power 8 goes from 1 to 2 after one
        // win, and power 20 starts at 4.
        var expected = new[] { (1, 0, 1), (1, 2, 2), (8, 0, 1), (8, 1, 2), (11, 1, 2), (11, 2, 3), (14, 0, 2), (14, 1, 3), (17, 0, 3), (20, 0, 4) };
        foreach (var (power, progress, level) in expected)
        {
            // Every power below the target is raised to full state first, and states are never
            // lowered; the target's progress is set afterwards, overriding whatever an earlier
            // tuple left.
            for (int below = 1; below < power; below++) if (GameData.getPowerUpState(below) < 3) GameData.setPowerUpState(below, 3);
            GameData.setPowerUpState(power, progress);
            info.show(power);
            App.Tap("Buttons/ButtonYes");
            Assert.Equal(level, GameStartSettings.AILevel);
            // ButtonNo on the chooser ends each round before the next challenge is set.
            App.Tap("PowerChooseMenu/ButtonNo");
        }
    }
}

public class StoreTests
{
    [Fact]
    public void TilesShowPriceAndCountAndBuyingSpendsGoldOnlyWhenThereIsEnough()
    {
        App.Start();
        // With 150 gold, power 1 (count 3, price 100) can be bought once and no more.
        GameData.setGoldValue(150);
        App.Tap("PowerStoreButton");
        Assert.Equal("x3", App.Find("ButtonPower1").GetComponentsInChildren<TextMesh>()[0].text);
        Assert.Equal("100", App.Find("ButtonPower1").GetComponentsInChildren<TextMesh>()[1].text);
        Assert.Equal("Locked", App.Find("ButtonPower5").GetComponentsInChildren<TextMesh>()[0].text);

        // A locked power opens its info with an unlock message and no buy button that can be
        // pressed.
        App.Tap("ButtonPower5");
        Assert.Equal("You need to unlock this power first.", App.Find("PowerChooseInfoMenu").GetComponentsInChildren<TextMesh>().First(t => t.name == "TextPowerCount").text);
        Assert.False(Commands.Tap("ButtonBuy"));

        // Buying spends 100 of the 150 gold, leaving 50, raises the count from 3 to 4 and records
        // one purchase, and the tile and gold label update at once.
        App.Tap("ButtonPower1", "ButtonBuy");
        Assert.Equal(50, GameData.getGoldValue());
        Assert.Equal(4, GameData.getPowerUpCount(1));
        Assert.Equal(1, GameData.getSuperPowerBought(1));
        Assert.Equal("x4", App.Find("ButtonPower1").GetComponentsInChildren<TextMesh>()[0].text);
        Assert.Equal("50", App.Text("TextGoldValue"));
        // A second buy with 50 gold against a price of 100 changes nothing.
        App.Tap("ButtonBuy");
        Assert.Equal(50, GameData.getGoldValue());
        Assert.Equal(4, GameData.getPowerUpCount(1));

        App.Tap("Buttons/ButtonYes");
        Transform list = App.Find("PowerStore").transform;
        // The store list settles between 2.5 and 5 after one 3-unit drag, and three drags stop it
        // at 5, its upper limit.
        App.Drag("ButtonPower9", 0, 3);
        App.Wait(1);
        Assert.InRange(list.position.y, 2.5f, 5);
        for (int i = 0; i < 3; i++) App.Drag("ButtonPower13", 0, 3);
        App.Wait(1);
        Assert.Equal(5, list.position.y);
    }
}
