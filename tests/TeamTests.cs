/*
 * Drives the team settings hub, the formation picker and editor and the statistics panel through
 * the App test host. Panels open at x 0 and close to x -20, read through the X helper. Formations
 * are chosen when owned and bought with GameData gold otherwise, and formation 14 opens an editor
 * scene that limits where each piece can go. Statistics are checked by walking the label and value
 * texts line by line, whose line counts match.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TeamSettingsTests
{
    static float X(string name) => App.Find(name).transform.position.x;

    [Fact]
    public void EachHubButtonOpensItsPanelAndAchievementsFollowTheSignIn()
    {
        App.Start();
        // The Players button leaves the scene unchanged.
        App.Tap("TeamSettingsButton", "ButtonPlayers");
        Assert.Equal("TeamSettings", App.Scene);
        App.Tap("ButtonSuperPowers");
        Assert.Equal(0, X("PowerChooseMenu"));
        App.Tap("PowerChooseMenu/ButtonYes", "ButtonFormation");
        Assert.Equal(-20, X("PowerChooseMenu"));
        Assert.Equal(0, X("FormationsMenu"));
        App.Tap("FormationsMenu/ButtonYes", "ButtonStatistics");
        Assert.Equal(0, X("StatisticsMenu"));
        App.Tap("StatisticsMenu/ButtonYes", "ButtonAchivements");
        Assert.Equal(0, X("AchivementsMenu"));
        App.Tap("AchivementsMenu/ButtonYes");
        Assert.Equal(-20, X("AchivementsMenu"));
        // Once signed in, the achievements button opens the Play Games screen instead of the local
        // panel.
        App.Tap("ButtonBack", "ButtonSignIn", "TeamSettingsButton", "ButtonAchivements");
        Assert.Equal(-20, X("AchivementsMenu"));
        Assert.True(App.Logged("Play Games: achievements screen shown"));
        App.Tap("ButtonBack");
        Assert.Equal(Scenes.MainMenu, App.Scene);
    }

    [Fact]
    public void OwnedFormationsAreChosenAndOthersBoughtAtTheirPriceWithEnoughGold()
    {
        App.Start();
        App.Tap("TeamSettingsButton", "ButtonFormation");
        // Formation 2 is selected at start, so the marker sits over Button2 at z -10.
        Vector3 sign = App.Find("SellectedSign").transform.position;
        Assert.Equal(App.Find("Button2").transform.position.x, sign.x);
        Assert.Equal(-10, sign.z);
        App.Tap("Button1");
        Assert.Equal(1, Formations.getFormationIndex());
        Assert.Equal(App.Find("Button1").transform.position.x, App.Find("SellectedSign").transform.position.x);

        // Unowned formation 3 opens a buy panel at its price, and with too little gold the warning
        // shows and Yes buys nothing; the prices checked are 1000, 2000 and 10000 for formations
        // 3, 6 and 14.
        App.Tap("Button3");
        Assert.Equal(0, X("FormationBuyMenu"));
        Assert.Equal("Do you want to buy this formation for 1000", App.Text("Text"));
        Assert.True(App.Find<UnityEngine.UI.Text>("TextGoldNotEnough").enabled);
        App.Tap("BuyButtons/ButtonYes");
        Assert.Equal(0, GameData.getFormationBoughtState(3));
        App.Tap("BuyButtons/ButtonNo", "Button6");
        Assert.Equal("Do you want to buy this formation for 2000", App.Text("Text"));
        App.Tap("BuyButtons/ButtonNo", "Button14");
        Assert.Equal("Do you want to buy this formation for 10000", App.Text("Text"));
        App.Tap("BuyButtons/ButtonNo");

        // With 12000 gold, the 1000 purchase leaves 11000, marks formation 3 owned and closes the
        // panel.
        GameData.setGoldValue(12000);
        App.Tap("Button3");
        Assert.False(App.Find<UnityEngine.UI.Text>("TextGoldNotEnough").enabled);
        App.Tap("BuyButtons/ButtonYes");
        Assert.Equal(11000, GameData.getGoldValue());
        Assert.Equal(1, GameData.getFormationBoughtState(3));
        Assert.Equal(-20, X("FormationBuyMenu"));
        // An owned tile's price label is pushed to z 10 while unowned Button4 keeps its label at
        // -2, and a tap on the owned tile then selects it.
        Assert.Equal(10, App.Find("Button3").GetComponentsInChildren<Transform>().First(t => t.name == "PriceLabel").position.z);
        Assert.Equal(-2, App.Find("Button4").GetComponentsInChildren<Transform>().First(t => t.name == "PriceLabel").position.z);
        App.Tap("Button3");
        Assert.Equal(3, Formations.getFormationIndex());

        // Buying 14 for 10000 of the 11000 left and then tapping it opens the editor.
        App.Tap("Button14", "BuyButtons/ButtonYes", "Button14");
        Assert.Equal("CustomFormation", App.Scene);
    }

    [Fact]
    public void TheEditorKeepsPiecesInTheirHalfOutOfTheCircleApartAndSavesOnYes()
    {
        App.Start();
        GameData.setFormationBoughtState(14, 1);
        App.Tap("TeamSettingsButton", "ButtonFormation", "Button14");
        // Red1 ends at (-6, 0, -5) after a (1, 1) drag.
        App.Drag("Red1", 1, 1);
        Assert.Equal(new Vector3(-6, 0, -5), App.Find("Red1").transform.position);
        App.Drag("Red2", 0, -1);
        // Blue2 mirrors Red2 through the origin, at (4, -2.1) against (-4, 2.1).
        App.Near(new Vector2(-4, 2.1f), App.Find("Red2").transform.position);
        App.Near(new Vector2(4, -2.1f), App.Find("Blue2").transform.position);
        // Dragged 8 to the right, Red3 is held on its own side near x -0.6.
        App.Drag("Red3", 8, -1);
        App.Near(new Vector2(-0.6f, -3.9f), App.Find("Red3").transform.position);
        // Red4 pushed toward the centre is kept on the circle of radius 2.25 around the origin.
        App.Drag("Red4", 1.5f, -1.5f);
        Assert.Equal(2.25f, ((Vector2)App.Find("Red4").transform.position).magnitude, 2);
        Vector3 red5 = App.Find("Red5").transform.position;
        // Red5 pushed into the others ends at least 1.75 from each, allowing 0.001 for rounding.
        App.Drag("Red5", -2.5f, -1.5f);
        foreach (string other in new[] { "Red1", "Red2", "Red3", "Red4" })
            Assert.True(Vector2.Distance(App.Find(other).transform.position, App.Find("Red5").transform.position) >= 1.75f - 1e-3f);
        Vector3 red2 = App.Find("Red2").transform.position;
        // A touch cancelled mid-drag and then lifted must not log an exception.
        EngineHost.SetFinger(red2, TouchPhase.Began);
        EngineHost.Frame();
        EngineHost.SetFinger(red2 + Vector3.down, TouchPhase.Canceled);
        EngineHost.Frame();
        EngineHost.LiftFinger();
        int before = EngineHost.Log.Count;
        App.Wait(0.1f);
        Assert.DoesNotContain(App.LogSince(before), l => l.Contains("Exception"));
        Vector3[] edited = Enumerable.Range(1, 5).Select(n => App.Find("Red" + n).transform.position).ToArray();

        // Yes saves the edited positions as formation 14 and returns to team settings.
        App.Tap("ButtonYes");
        Assert.Equal("TeamSettings", App.Scene);
        Vector3[] saved = Formations.getFormaton(14);
        for (int i = 0; i < 5; i++) App.Near(edited[i], saved[i]);

        // No drops the new drag and keeps the saved position.
        App.Tap("ButtonFormation", "Button14");
        App.Drag("Red2", 0, -1);
        App.Tap("ButtonNo");
        Assert.Equal("TeamSettings", App.Scene);
        App.Near(edited[1], Formations.getFormaton(14)[1]);
    }

    [Fact]
    public void StatisticsLineUpPerLevelAndInAllAndScrollTogetherWithinLimits()
    {
        App.Start();
        // A 3-1 record on level 2 and one win on level 5 give 5 matches with 4 won; 7 scored over
        // 3 conceded shows 2 on level 2, while 9 over 3 in all shows 3.
        GameData.setWins(2, 3);
        GameData.setLoses(2, 1);
        GameData.setWins(5, 1);
        GameData.setGoalsScored(2, 7);
        GameData.setGoalsConceded(2, 3);
        GameData.setGoalsScored(4, 2);
        GameData.setSuperPowerBought(6, 4);
        GameData.setSuperPowerUsed(6, 2);
        App.Tap("TeamSettingsButton", "ButtonStatistics");
        string[] labels = App.Text("Labels").Split('\n').Select(l => l.Trim()).ToArray();
        string[] values = App.Text("Values").Split('\n');
        Assert.Equal(labels.Length, values.Length);
        // Finds the section label, the first heading after it, then the first matching label after
        // that heading, and returns the value line with the same index; labels are trimmed, values
        // are not.
        string After(string section, string heading, string label)
        {
            int i = System.Array.IndexOf(labels, section);
            i = System.Array.IndexOf(labels, heading, i);
            return values[System.Array.IndexOf(labels, label, i)];
        }
        Assert.Equal("5", After("Matches:", "All:", "Total:"));
        Assert.Equal("4", After("Matches:", "All:", "Won:"));
        Assert.Equal("3", After("Matches:", "Medium:", "Won:"));
        Assert.Equal("1", After("Matches:", "Legendary:", "Won:"));
        Assert.Equal("2", After("Goals", "Medium:", "Ratio:"));
        Assert.Equal("3", After("Goals", "All:", "Ratio:"));
        Assert.Equal("-", After("Goals", "Extreme:", "Ratio:"));
        Assert.Equal("4", After("SuperPowers:", "Slow Down:", "Bought:"));
        Assert.Equal("2", After("SuperPowers:", "All:", "Used:"));

        Transform labelText = App.Find("Labels").transform, valueText = App.Find("Values").transform;
        // Four downward 3-unit drags hold both texts at -12, the lower limit, and twelve upward
        // drags settle them between 30 and 55, still level with each other.
        for (int i = 0; i < 4; i++) App.Drag("StatisticsMenuCanvas", 0, -3);
        App.Wait(1);
        Assert.Equal(-12, labelText.position.y);
        Assert.Equal(-12, valueText.position.y);
        for (int i = 0; i < 12; i++) App.Drag("StatisticsMenuCanvas", 0, 3.5f);
        App.Wait(1.5f);
        Assert.InRange(labelText.position.y, 30, 55);
        Assert.Equal(labelText.position.y, valueText.position.y);
    }
}
