using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
    static Vector3 Position(string name) => App.Find(name).transform.position;

    [Fact]
    public void HumanSideStandsInItsFormationAndTheAISideMirrored()
    {
        App.Start();
        Formations.setFormation(3);
        Ball ball = App.StartMatch(true, p1Powers: new[] { 1, 2, 0 });
        Vector3[] chosen = Formations.getFormaton(3);
        for (int i = 0; i < 5; i++) Assert.Equal(chosen[i], Position("Red" + (i + 1)));
        Vector3[] blue = Enumerable.Range(1, 5).Select(n => -Position("Blue" + n)).ToArray();
        Assert.Contains(Enumerable.Range(1, 13), f => Enumerable.Range(0, 5).All(i => (Vector2)Formations.getFormaton(f)[i] == (Vector2)blue[i]));
        Assert.Equal(1, App.Find("RedPowersBar").GetComponentsInChildren<PowerUp>()[0].powerNo);
        Assert.Equal("DodgeballButton", App.Find("RedPowersBar").GetComponentsInChildren<SpriteRenderer>()[2].sprite.name);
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
        App.Drag("Red4", -0.2f, 0);
        App.Wait(0.5f);
        Assert.Equal(new Vector3(-1.5f, 1.5f, -5), Position("Red4"));
        Assert.True(App.Turn(ball, true));

        App.Drag("Red4", -0.5f, 0);
        App.WaitUntil(() => App.Turn(ball, false));
        Assert.True(Position("Red4").x > -1, "the piece went forward");
        Assert.True(Position("Blue5").x > 1.6f, "the piece it hit was pushed on");
        Assert.Equal(1.5f, Position("Red1").x + 7.5f);
    }
}

public class PhysicsEngineTests
{
    static ELVERELPhysicsEngine engine;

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
        Assert.InRange(hitter.position.x, 0.9f, 1.1f);
        // Speed falls by drag times distance: 3 left at the contact, all of it passed on.
        Assert.InRange(hit.position.x, 4.8f, 5.1f);
        Assert.Equal(0, hit.position.y, 3);
    }

    [Fact]
    public void DragBringsABodyToRestAndABorderStopsIt()
    {
        PhysicsComponent[] bodies = Bodies(0);
        ELVERELPhysicsEngine.RigidBodyState free = Simulate(bodies[0], new Vector2(2, 0), bodies[0]);
        Assert.Equal(Vector2.zero, free.velocity);
        Assert.InRange(free.position.x, 1.9f, 2.05f);

        engine.addBorder(new Vector2(4, 0), 10, 1);
        ELVERELPhysicsEngine.RigidBodyState walled = Simulate(bodies[0], new Vector2(6, 0), bodies[0]);
        // It meets the border after 1 unit and comes back behind where it started.
        Assert.InRange(walled.position.x, 0, 1.9f);
    }
}
