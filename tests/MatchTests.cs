/*
 * Plays whole matches through the App helpers and checks what the scene then shows: the formation
 * each side stands in, a shot and its collision, goals and faults, the turn timer and the in-game
 * menu, and the physics engine run on its own. Each test begins with App.Start, which resets the
 * static fields of the game's assembly and loads the main menu, so no test relies on one run
 * before it. App.StartMatch then sets GameStartSettings, pushes SinglePlayer, loads Game and
 * returns once P1 may shoot. Objects are found by name, and waits advance frames until a condition
 * holds or a time limit fails the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Looks the object up with First, so a name missing from the scene throws an exception instead
    /// of failing an assert.
    /// </summary>
    static Vector3 Position(string name) => App.Find(name).transform.position;

    [Fact]
    public void HumanSideStandsInItsFormationAndTheAISideMirrored()
    {
        App.Start();
        // Set before StartMatch loads the Game scene, whose red pieces are then checked against
        // this same formation.
        Formations.setFormation(3);
        Ball ball = App.StartMatch(true, p1Powers: new[] { 1, 2, 0 });
        Vector3[] chosen = Formations.getFormaton(3);
        for (int i = 0; i < 5; i++) Assert.Equal(chosen[i], Position("Red" + (i + 1)));
        // Negating each blue position mirrors it through the field centre; the check accepts any
        // of formations 1 to 13 whose x and y match all five pieces, so the AI side's choice is
        // not pinned, and z is dropped by the Vector2 casts.
        Vector3[] blue = Enumerable.Range(1, 5).Select(n => -Position("Blue" + n)).ToArray();
        Assert.Contains(Enumerable.Range(1, 13), f => Enumerable.Range(0, 5).All(i => (Vector2)Formations.getFormaton(f)[i] == (Vector2)blue[i]));
        // p1Powers { 1, 2, 0 } fills the red bar in order: its first PowerUp holds power 1, and
        // the renderer at index 2 of the bar must show a sprite named DodgeballButton.
        Assert.Equal(1, App.Find("RedPowersBar").GetComponentsInChildren<PowerUp>()[0].powerNo);
        Assert.Equal("DodgeballButton", App.Find("RedPowersBar").GetComponentsInChildren<SpriteRenderer>()[2].sprite.name);
        // P1 opens the match even with the AI on the other side.
        Assert.True(ball.turnP1);
    }
}

public class ShotTests
{
    static Vector3 Position(string name) => App.Find(name).transform.position;

    [Fact]
    public void DraggingBackShootsForwardAndTheTurnPassesOnceStill()
    {
        App.Start();
        Ball ball = App.StartMatch(false);
        // A pull of 0.2 units leaves the piece where it started and P1 still to play, so so short
        // a drag does not shoot.
        App.Drag("Red4", -0.2f, 0);
        App.Wait(0.5f);
        Assert.Equal(new Vector3(-1.5f, 1.5f, -5), Position("Red4"));
        Assert.True(App.Turn(ball, true));

        // A pull of 0.5 units toward negative x shoots the piece toward positive x; WaitUntil then
        // waits for the turn to reach P2.
        App.Drag("Red4", -0.5f, 0);
        App.WaitUntil(() => App.Turn(ball, false));
        Assert.True(Position("Red4").x > -1, "the piece went forward");
        Assert.True(Position("Blue5").x > 1.6f, "the piece it hit was pushed on");
        // Red1 was not hit and still stands at x −6, since −6 + 7.5 = 1.5.
        Assert.Equal(1.5f, Position("Red1").x + 7.5f);
    }
}

public class PhysicsEngineTests
{
    /// <summary>
    /// Shared by the helpers and tests of this class; Bodies replaces it on every call, after
    /// App.Start has reset the game's statics.
    /// </summary>
    static ELVERELPhysicsEngine engine;

    /// <summary>
    /// Radius 0.5 means two bodies touch when their centres are 1 apart; engineName matches the
    /// name Bodies gives its engine.
    /// </summary>
    static PhysicsComponent Body(float x, float y)
    {
        var o = new GameObject("Body" + x);
        o.transform.position = new Vector3(x, y, -5);
        PhysicsComponent body = o.AddComponent<PhysicsComponent>();
        body.engineName = "Test";
        body.radius = 0.5f;
        body.mass = 1;
        body.drag = 1;
        body.bounciness = 1;
        return body;
    }

    /// <summary>
    /// Starts a fresh launch, adds an engine named Test and one body per x on the line y = 0, then
    /// lets 0.1 s of frames pass before any simulation is asked for.
    /// </summary>
    static PhysicsComponent[] Bodies(params float[] xs)
    {
        App.Start();
        var o = new GameObject("Test");
        engine = o.AddComponent<ELVERELPhysicsEngine>();
        engine.name = "Test";
        PhysicsComponent[] bodies = xs.Select(x => Body(x, 0)).ToArray();
        App.Wait(0.1f);
        return bodies;
    }

    /// <summary>
    /// Gives moving the velocity, runs one simulation until the engine stops working and returns
    /// body's state at the engine's end time; moving and body may be the same object.
    /// </summary>
    static ELVERELPhysicsEngine.RigidBodyState Simulate(PhysicsComponent moving, Vector2 velocity, PhysicsComponent body)
    {
        moving.changeVelocity(velocity);
        engine.startSim();
        App.WaitUntil(() => !engine.isWorking);
        return engine.getRigidbodyState(engine.getEndTime(), body.rigidBodyIndex);
    }

    [Fact]
    public void AMovingBodyPassesItsMomentumToTheOneItHits()
    {
        PhysicsComponent[] bodies = Bodies(0, 2);
        engine.startSim();
        App.WaitUntil(() => !engine.isWorking);
        bodies[0].changeVelocity(new Vector2(4, 0));
        engine.startSim();
        App.WaitUntil(() => !engine.isWorking);
        ELVERELPhysicsEngine.RigidBodyState hitter = engine.getRigidbodyState(engine.getEndTime(), bodies[0].rigidBodyIndex);
        ELVERELPhysicsEngine.RigidBodyState hit = engine.getRigidbodyState(engine.getEndTime(), bodies[1].rigidBodyIndex);
        // The bodies start 2 apart, so they touch when the hitter has gone 1 unit, at x = 1, where
        // it stays after passing its speed on; the hit body, starting at 2 with speed 3 and drag
        // 1, goes 3 more units and stops near x = 5.
        Assert.InRange(hitter.position.x, 0.9f, 1.1f);
        // Speed falls by drag times distance: 3 left at the contact, all of it passed on.
        Assert.InRange(hit.position.x, 4.8f, 5.1f);
        Assert.Equal(0, hit.position.y, 3);
    }

    [Fact]
    public void DragBringsABodyToRestAndABorderStopsIt()
    {
        PhysicsComponent[] bodies = Bodies(0);
        // With drag 1, speed 2 is used up over 2 units, so the body comes to rest near x = 2 with
        // zero velocity.
        ELVERELPhysicsEngine.RigidBodyState free = Simulate(bodies[0], new Vector2(2, 0), bodies[0]);
        Assert.Equal(Vector2.zero, free.velocity);
        Assert.InRange(free.position.x, 1.9f, 2.05f);

        engine.addBorder(new Vector2(4, 0), 10, 1);
        ELVERELPhysicsEngine.RigidBodyState walled = Simulate(bodies[0], new Vector2(6, 0), bodies[0]);
        // It meets the border after 1 unit and comes back behind where it started.
        Assert.InRange(walled.position.x, 0, 1.9f);

        // Half a step into the replay, speed 2 has lost drag x speed x 0.0025.
        bodies[0].drag = 4;
        Simulate(bodies[0], new Vector2(-2, 0), bodies[0]);
        // 4 × 2 × 0.0025 = 0.02, so the velocity of −2 reads −1.98 at half a step, checked to four
        // decimal places.
        Assert.Equal(-1.98f, engine.getRigidbodyState(engine.simulationStep / 2, bodies[0].rigidBodyIndex).velocity.x, 4);
    }
}

public class GoalTests
{
    /// <summary>The ball put in the right goal, then a gentle shot lets the turn play out.</summary>
    static void ScoreRight(string piece, float dx = -0.5f)
    {
        // Puts the ball at (7.2, 0.5), the spot where AITests expects fieldScore to give −20000,
        // then shoots the piece gently so that the turn runs its course.
        App.Find("Ball").transform.position = new Vector3(7.2f, 0.5f, -5);
        App.Drag(piece, dx, 0);
    }

    [Fact]
    public void AFirstShotGoalIsAFaultAndALaterOneScoresThenTheConcedingSideKicksOff()
    {
        App.Start();
        Ball ball = App.StartMatch(false, goalLimit: 2);
        // The scene stack is replaced with Multiplayer, so the end of the match is expected to
        // return there rather than to the SinglePlayer scene StartMatch pushed.
        GeneralData.Scenes.Clear();
        GeneralData.Scenes.Push("Multiplayer");
        // The goal comes on P1's first shot of the match, so it is a fault: no point, FaultTrigger
        // logged, the ball back at the centre and the turn handed to P2.
        ScoreRight("Red1");
        App.Wait(0.5f);
        Assert.Equal("0", App.Text("ScoreP1"));
        Assert.True(App.Logged("FaultTrigger"));
        App.WaitUntil(() => App.Turn(ball, false));
        Assert.Equal(Vector2.zero, (Vector2)App.Find("Ball").transform.position);

        App.Drag("Blue1", 0.5f, 0);
        App.WaitUntil(() => App.Turn(ball, true));
        // Both sides have now shot, so the same goal scores: 0 becomes 1 and GoalTrigger is
        // logged.
        ScoreRight("Red1");
        App.Wait(0.5f);
        Assert.Equal("1", App.Text("ScoreP1"));
        Assert.True(App.Logged("GoalTrigger"));
        App.WaitUntil(() => App.Turn(ball, false));

        App.Drag("Blue1", 0.5f, 0);
        App.WaitUntil(() => App.Turn(ball, true));
        // The second goal reaches goalLimit 2, so the match must end and the scene become
        // Multiplayer within 6 seconds.
        ScoreRight("Red1");
        App.WaitUntil(() => App.Scene == "Multiplayer", 6);
        // With no AI side, neither a win nor a loss is recorded under level 2, the AILevel
        // StartMatch set.
        Assert.Equal(0, GameData.getWins(2) + GameData.getLoses(2));
    }

    [Fact]
    public void WinningAgainstTheAIRecordsPaysSavesAndShowsTheWinScreen()
    {
        App.Start();
        // Gold 100 and power 5 at state 2 are set before the match so that the reward and the
        // unlock can be read as changes from these values.
        GameData.setGoldValue(100);
        GameData.setPowerUpState(5, 2);
        Ball ball = App.StartMatch(true, goalLimit: 2, level: 3);
        GameStartSettings.playForPower = true;
        GameStartSettings.powerToGain = 5;
        // P1's opening shot stays out of the goal, so neither later goal is a first-shot fault.
        App.Drag("Red1", -0.5f, 0);
        for (int goal = 0; goal < 2; goal++)
        {
            // Each AI turn runs out on the clock, as the timer ends it, so the AI scores no goal
            // that would make the next kick-off a fault, whatever it draws.
            App.WaitUntil(() => App.Turn(ball, false), 30);
            App.Pass(ball, 1);
            ScoreRight("Red1");
        }
        App.WaitUntil(() => App.Scene == "WinScreen", 8);
        Assert.Equal(1, GameData.getWins(3));
        Assert.Equal(2, GameData.getGoalsScored(3));
        Assert.Equal(0, GameData.getGoalsConceded(3));
        // The win pays level 3 × 2 goals × 50 = 300, taking gold from 100 to 400; the reward text
        // below shows the same 300.
        Assert.Equal(100 + 3 * 2 * 50, GameData.getGoldValue());
        Assert.True(App.Logged("ad: interstitial shown"));
        Assert.True(MainMenuScript.interstitial.IsLoaded());
        Assert.True(App.Logged("analytics: matches total=1 won=1 lost=0"));

        App.Wait(0.1f);
        Assert.Equal("2", App.Text("ScoreRed"));
        Assert.Equal("0", App.Text("ScoreBlue"));
        Assert.Equal("You've won 300 golds from this match!", App.Text("RewardText"));
        // Power 5 goes from state 2 to 3, and the unlock text names Regroup.
        Assert.Equal(3, GameData.getPowerUpState(5));
        Assert.Equal("Regroup super power unlocked!", App.Text("PowerUnlockText"));
        // Tapping the win screen leads back to SinglePlayer, the scene StartMatch pushed.
        App.Tap("WinScreen");
        Assert.Equal("SinglePlayer", App.Scene);
    }
}

public class TimerAndMenuTests
{
    [Fact]
    public void TheTimerCountsDownPlaysTheTurnAtZeroAndHoldsWhilePausedInAnAITurn()
    {
        App.Start();
        Ball ball = App.StartMatch(false, turnTime: 3);
        // With a 3-second turn the counter shows 3 at first and 2 a second later, and the turn
        // passes to P2 without a shot within 4 seconds.
        App.Wait(0.3f);
        Assert.Equal("3", App.Text("TurnTime"));
        App.Wait(1);
        Assert.Equal("2", App.Text("TurnTime"));
        App.WaitUntil(() => App.Turn(ball, false), 4);

        // A second match in the same launch, without App.Start; P1 shoots so that the AI is on
        // turn when the timer is read.
        ball = App.StartMatch(true, turnTime: 20);
        App.Drag("Red1", -0.5f, 0);
        App.WaitUntil(() => App.Turn(ball, false));
        App.Wait(0.2f);
        string shown = App.Text("TurnTime");
        // 2.5 seconds of real time pass while the host is paused, and the count must not have
        // moved once play resumes.
        EngineHost.Pause(true);
        System.Threading.Thread.Sleep(2500);
        EngineHost.Pause(false);
        App.Wait(0.1f);
        Assert.Equal(shown, App.Text("TurnTime"));
    }

    [Fact]
    public void TheInGameMenuOpensClosesAndReturnsToTheMenuWithTheBannersSwapped()
    {
        App.Start();
        // In a match the bottom banner is shown and the top one hidden; back in the menus they are
        // expected the other way round.
        App.StartMatch(true);
        Assert.True(MainMenuScript.bottomBannerView.IsShown);
        Assert.False(MainMenuScript.topBannerView.IsShown);
        App.Tap("ButtonMenu");
        // x 0 puts a panel on screen and x −20 takes it off, for the in-game menu and the graphics
        // settings alike.
        Assert.Equal(0, App.Find("InGameMenu").transform.position.x);
        App.Tap("InGameMenu/ButtonYes");
        Assert.Equal(-20, App.Find("InGameMenu").transform.position.x);
        App.Tap("ButtonMenu", "ButtonGraphicsSettings");
        Assert.Equal(0, App.Find("GraphicsSettings").transform.position.x);
        App.Tap("GraphicsSettings/ButtonYes");
        // Changed just before leaving, so the assert below shows that returning to the menu sets
        // the time scale back to 1.
        Time.timeScale = 0.5f;
        App.Tap("ButtonReturnToMainMenu");
        // The return lands on SinglePlayer, the scene StartMatch pushed, not on the main menu.
        Assert.Equal("SinglePlayer", App.Scene);
        Assert.Equal(1, Time.timeScale);
        Assert.True(MainMenuScript.topBannerView.IsShown);
        Assert.False(MainMenuScript.bottomBannerView.IsShown);
        Assert.True(MainMenuScript.interstitial.IsLoaded());
    }
}
