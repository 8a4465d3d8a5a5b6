/*
 * Tests the AI player and the super powers inside real matches. AITests checks that the AI
 * searches and then shoots, that an AI turn whose clock runs out is cancelled, how fieldScore
 * rates ball positions, and that the AI's own objects (AIBall and the AIRed and AIBlue pieces, run
 * by AIEngine) follow the Dodgeball and Mind Control powers. PowerTests adds powers through the
 * red bar or Ball.addPower and uses App.Pass, which ends turns through timeUp, to count how many
 * turns each effect lasts before it is undone.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AITests
{
    [Fact]
    public void TheAISearchesEveryPieceAndDirectionThenShootsAndSpeaks()
    {
        App.Start();
        // A long turn, so that no clock cuts the search on a slow machine.
        Ball ball = App.StartMatch(true, turnTime: 60, level: 5);
        AIScript ai = App.Find<AIScript>("AIBall");
        App.Drag("Red1", -0.5f, 0);
        App.WaitUntil(() => App.Logged(" Best: "), 30);
        // Passes if direction reached 28 or bestScore reached 20000, the score fieldScore gives a
        // ball in the AI's goal below.
        Assert.True(ai.direction == 28 || ai.bestScore >= 20000, "all 28 directions were tried");
        Assert.True(App.Logged("PointerTrigger"));
        Assert.True(App.Logged("sound MatchStart5"));
        // bestPlayer indexes p2Players; that piece must leave its place within 3 seconds, and the
        // turn then returns to P1.
        Transform chosen = ball.p2Players[ai.bestPlayer].transform;
        Vector3 aimed = chosen.position;
        App.WaitUntil(() => chosen.position != aimed, 3);
        App.WaitUntil(() => App.Turn(ball, true), 30);
    }

    [Fact]
    public void AnAITurnWhoseTimeRunsOutIsCancelledAndTheNextOneIsPlayed()
    {
        App.Start();
        Ball ball = App.StartMatch(true);
        App.Drag("Red1", -0.5f, 0);
        App.WaitUntil(() => App.Turn(ball, false));
        // P2's turn is ended by the clock while the AI searches, and no result line is logged for
        // it; the AI's next turn then completes its search.
        App.Pass(ball, 1);
        Assert.False(App.Logged(" Best: "));
        App.Drag("Red1", 0.5f, 0);
        App.WaitUntil(() => App.Logged(" Best: "), 30);
    }

    [Fact]
    public void TheAIScoresAGoalAboveAnyOtherEndAndFollowsTheDodgeballAndMindControlPowers()
    {
        App.Start();
        Ball ball = App.StartMatch(true);
        AIScript ai = App.Find<AIScript>("AIBall");
        // At the centre the score is under 20000; the ball at (−7.2, 0.5) scores 20000 and at
        // (7.2, 0.5) −20000, so the left goal counts for the AI.
        double centre = ai.fieldScore();
        ai.transform.position = new Vector3(-7.2f, 0.5f, -5);
        Assert.Equal(20000, ai.fieldScore());
        Assert.True(centre < 20000);
        ai.transform.position = new Vector3(7.2f, 0.5f, -5);
        Assert.Equal(-20000, ai.fieldScore());

        // AIBlue3 is placed 1.5 ahead of the AI ball and every other AI piece moved down to y −4,
        // off its path, so the shot at speed 6 along x can hit only that piece, which Dodgeball
        // must leave disabled.
        ai.transform.position = new Vector3(0, 0, -5);
        GameObject target = App.Find("AIBlue3");
        target.transform.position = new Vector3(1.5f, 0, -5);
        foreach (GameObject o in EngineHost.Live.Where(o => o.name.StartsWith("AIRed") || (o.name.StartsWith("AIBlue") && o != target)))
            o.transform.position = new Vector3(o.transform.position.x, -4, -5);
        ai.activePowerP1 = PowerInfo.DODGE_BALL;
        ai.GetComponent<PhysicsComponent>().changeVelocity(new Vector2(6, 0));
        ai.GetComponent<PhysicsComponent>().start();
        App.WaitUntil(() => !ELVERELPhysicsEngine.getEngine("AIEngine").isWorking);
        Assert.True(target.GetComponent<PhysicsComponent>().disabled);

        // On P2's turn, with Mind Control active for P2, playAIAtOnce must make the AI move Red1,
        // a piece of the other side, within 3 seconds.
        App.Pass(ball, 1);
        ball.activePowerP2 = PowerInfo.MIND_CONTROL;
        Vector3 red1 = App.Find("Red1").transform.position;
        ball.playAIAtOnce(5, 3, 0);
        App.WaitUntil(() => App.Find("Red1").transform.position != red1, 3);
    }
}

public class PowerTests
{
    static float Scale(string name) => App.Find(name).transform.localScale.x;

    [Fact]
    public void APowerUsedFromItsButtonTakesEffectIsPaidForAndBlocksASecond()
    {
        App.Start();
        // Powers 3 and 8 fill the first two buttons; power1 grows Red2 to scale 1.5 and mass 2.25,
        // which is 1.5 squared, and leaves power 3 with a count of 2 and one recorded use.
        Ball ball = App.StartMatch(true, p1Powers: new[] { 3, 8, 0 });
        App.Tap("RedPowersBar/power1");
        Assert.Equal(1.5f, Scale("Red2"), 3);
        Assert.Equal(2.25f, App.Find<PhysicsComponent>("Red2").mass, 3);
        Assert.Equal(2, GameData.getPowerUpCount(3));
        Assert.Equal(1, GameData.getSuperPowerUsed(3));
        Assert.True(App.Find("RedPowersBar").GetComponentsInChildren<SpriteRenderer>().First(r => r.name == "NotUseable").enabled);
        // A second power in the same P1 turn is refused: the error sound plays at 0.5, the button
        // stays unused and power 8 shows no use.
        App.WaitUntil(() => App.Turn(ball, true));
        int before = EngineHost.Log.Count;
        App.Tap("RedPowersBar/power2");
        Assert.Contains("sound error at 0.5", App.LogSince(before));
        Assert.False(App.Find("RedPowersBar").GetComponentsInChildren<PowerUp>()[1].used);
        Assert.Equal(0, GameData.getSuperPowerUsed(8));
    }

    [Fact]
    public void SizeAndGoalPowersLastTwoOfTheOwnersTurnsThenAreUndone()
    {
        App.Start();
        Ball ball = App.StartMatch(false);
        // SUMO takes effect at once; a second power in the same turn is refused.
        Assert.True(ball.addPower(PowerInfo.SUMO));
        Assert.Equal(1.5f, Scale("Red3"), 3);
        Assert.Equal(2.25f, App.Find<PhysicsComponent>("Red3").mass, 3);
        Assert.False(ball.addPower(PowerInfo.BIGGER_GOAL));
        App.WaitUntil(() => App.Turn(ball, true));
        App.Pass(ball, 1);
        // On P2's turn SMALLER_GOAL halves the right goal's upper bound, from 1.5 to 0.75.
        Assert.True(ball.addPower(PowerInfo.SMALLER_GOAL));
        Assert.Equal(0.75f, ball.rightGoalUpperBoundVector().y, 3);
        App.Pass(ball, 1);
        // On P1's second turn BIGGER_GOAL is refused and Red3 still stands at scale 1.5.
        Assert.False(ball.addPower(PowerInfo.BIGGER_GOAL));
        Assert.Equal(1.5f, Scale("Red3"), 3);
        // Two passes reach P1's third turn, where Red3 is back to scale 1 and mass 1; one more
        // reaches P2's third turn, where the goal bound is back to 1.5 and its scale to 1.
        App.Pass(ball, 2);
        Assert.Equal(1, Scale("Red3"), 3);
        Assert.Equal(1, App.Find<PhysicsComponent>("Red3").mass, 3);
        App.Pass(ball, 1);
        Assert.Equal(1.5f, ball.rightGoalUpperBoundVector().y, 3);
        Assert.Equal(1, App.Find("RightGoal").transform.localScale.y, 3);

        // On P2's turn HALFLING shrinks Red3 to 1 / 1.5, about 0.667; on P1's following turn
        // BIGGER_GOAL grows the bound from 1.5 to 2.25, 1.5 times larger.
        Assert.True(ball.addPower(PowerInfo.HALFLING));
        Assert.Equal(1 / 1.5f, Scale("Red3"), 3);
        App.Pass(ball, 1);
        Assert.True(ball.addPower(PowerInfo.BIGGER_GOAL));
        Assert.Equal(2.25f, ball.rightGoalUpperBoundVector().y, 3);
        // Counted from the turn each was added, both effects are gone on their owner's third turn:
        // HALFLING's after these three passes, BIGGER_GOAL's after one more.
        App.Pass(ball, 3);
        Assert.Equal(1, Scale("Red3"), 3);
        App.Pass(ball, 1);
        Assert.Equal(1.5f, ball.rightGoalUpperBoundVector().y, 3);
    }

    [Fact]
    public void PiecePowersMoveBenchOrTakeOpposingPiecesAndGiveThemBack()
    {
        App.Start();
        Ball ball = App.StartMatch(false);
        Vector3[] blue = Enumerable.Range(1, 5).Select(n => App.Find("Blue" + n).transform.position).ToArray();
        // Mass 0 is never pushed, so no piece scrambled at random knocks the ball into a goal.
        App.Find<PhysicsComponent>("Ball").mass = 0;
        // SCRAMBLE must move at least one blue piece away from where it stood.
        Assert.True(ball.addPower(PowerInfo.SCRAMBLE));
        App.WaitUntil(() => App.Turn(ball, true));
        Assert.Contains(Enumerable.Range(1, 5), n => App.Find("Blue" + n).transform.position != blue[n - 1]);
        // Red3 is pushed out of place so that REGROUP, on P1's turn two passes later, is seen
        // putting it back at the entry with index 2 of formation 2.
        App.Find("Red3").transform.position = new Vector3(-2, -2, -5);
        App.Pass(ball, 2);
        Assert.True(ball.addPower(PowerInfo.REGROUP));
        Assert.Equal(Formations.getFormaton(2)[2], App.Find("Red3").transform.position);
        App.Pass(ball, 2);

        // SLEEP cancels two P2 pieces; after two passes none is cancelled and every P2 piece is
        // playable again.
        Assert.True(ball.addPower(PowerInfo.SLEEP));
        Assert.Equal(2, ball.p2PlayersCanceled.Count);
        App.Pass(ball, 2);
        Assert.Empty(ball.p2PlayersCanceled);
        Assert.DoesNotContain(ball.p2Players, p => p.canceled);

        // KIDNAPPING hides exactly one P2 piece and turns its physics off; after four passes it is
        // shown and active again.
        Assert.True(ball.addPower(PowerInfo.KIDNAPPING));
        Player gone = ball.p2PlayersGone.Single();
        Assert.False(gone.GetComponent<SpriteRenderer>().enabled);
        Assert.True(gone.GetComponent<PhysicsComponent>().disabled);
        App.Pass(ball, 4);
        Assert.True(gone.GetComponent<SpriteRenderer>().enabled);
        Assert.False(gone.GetComponent<PhysicsComponent>().disabled);

        // MIND_CONTROL makes every P2 piece playable on P1's turn.
        Assert.True(ball.addPower(PowerInfo.MIND_CONTROL));
        App.WaitUntil(() => App.Turn(ball, true));
        Assert.All(ball.p2Players, p => Assert.True(p.playEnabled));
        App.Pass(ball, 2);
        // After TIME_UP on P1's turn, P2's next turn shows 10 on the timer where StartMatch set 20
        // seconds.
        Assert.True(ball.addPower(PowerInfo.TIME_UP));
        App.WaitUntil(() => App.Turn(ball, true));
        App.Pass(ball, 1);
        Assert.Equal("10", App.Text("TurnTime"));
    }
}
