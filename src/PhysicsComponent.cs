/*
 * Attaches a body to the engine named by engineName, registering on the first Update in which that
 * engine is found. It then replays the engine's snapshots against its own clock, advanced by
 * unscaled frame time. While awake, it moves its transform to the replayed position at z -5, can
 * spin a child Rigidbody to look like rolling, and fires collisionHandler for each logged
 * collision once replay time reaches it. It sleeps again when replay passes the end of a finished
 * run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PhysicsComponent : MonoBehaviour
{
    public ELVERELPhysicsEngine engine;

    public string engineName;
    public int rigidBodyIndex;
    public bool rotate;
    ELVERELPhysicsEngine.RigidBodyState rigidbodyState = new ELVERELPhysicsEngine.RigidBodyState(Vector2.zero, Vector2.zero);

    bool sleep = true;
    float time;

    bool state;

	public float bounciness;
    public float drag;
    public float mass;
    public float radius;

    public bool disabled;


	public Action<ELVERELPhysicsEngine.ELVERELRigidBody, ELVERELPhysicsEngine.ELVERELRigidBody> handler;
    public Action<ELVERELPhysicsEngine.ELVERELRigidBody> physicsUpdate;
    public Action<int> rigidBodySavedHandler;
    public Action<PhysicsComponent, PhysicsComponent> collisionHandler;

    public string _name;

    /// <summary>
    /// Parallel lists filled from the engine's worker thread, where index -1 stands for a border.
    /// Both lists exist only after wakeUp has run with collisionHandler set.
    /// </summary>
    List<int> colliderIndeces;
    List<float> collisionTimes;

    /// <summary>
    /// Next log entry to report; earlier entries have already been passed to collisionHandler.
    /// </summary>
    int collisionIndex;

    public bool show = true;

    void Start()
    {
        _name = name;
    }

    /// <summary>
    /// Logs nothing when hidden or when no collisionHandler is set.
    /// </summary>
    public void addToColisions(int otherRigidBodyIndex, float collisionTime)
    {
        if(show)
        {
            if (collisionHandler != null)
            {
                colliderIndeces.Add(otherRigidBodyIndex);
                collisionTimes.Add(collisionTime);
            }
        }
    }
    public void disable()
    {
        disabled = true;
    }
    public void enable()
    {
        disabled = false;
    }
    public bool isSleeping()
    {
        return sleep;
    }

    public void stop()
    {
        sleep = true;
    }
    public Vector2 getVelocity()
    {
        return rigidbodyState.velocity;
    }
    /// <summary>
    /// Called by startSim for every body; restarts the replay clock at 0 and clears the collision
    /// log.
    /// </summary>
    public void wakeUp()
    {
        if (collisionHandler != null)
        {
            collisionTimes = new List<float>();
            colliderIndeces = new List<int>();
            collisionIndex = 0;
        }
        sleep = false;
        time = 0;
    }

    public void changeVelocity(Vector2 velocity)
    {
        
        if (engine != null)
        {
            engine.ChangeVelocity(rigidBodyIndex, velocity);
        }
    }

    public void applyForce(Vector2 force)
    {
        engine.ApplyForce(rigidBodyIndex, force);
    }

    public void start()
    {
        engine.startSim();
    }

    /// <summary>
    /// Jumps straight to the state at the end of the run instead of replaying it.
    /// </summary>
    public void updatePosition()
    {
        rigidbodyState = engine.getRigidbodyState(engine.getEndTime(), rigidBodyIndex);
        transform.position = new Vector3(rigidbodyState.position.x, rigidbodyState.position.y, -5);
    }

    // Update is called once per frame
    void Update()
    {
        if (engine == null)
        {
            engine = ELVERELPhysicsEngine.getEngine(engineName);
            if (engine != null)
            {
                rigidBodyIndex = engine.addNewComponent(this);
                if (rigidBodySavedHandler != null)
                    rigidBodySavedHandler(rigidBodyIndex);
            }
            return;
        }
        if (!sleep)
        {
            if(show)
            {
                // Once replay time passes the last snapshot and calculation has finished, the body
                // sleeps. While the worker is still running, replay continues past the end with
                // extrapolated values.
                if (engine.getEndTime() < time && !engine.isWorking)
                {
                    sleep = true;
                    return;
                }
                time += Time.unscaledDeltaTime;
               
                rigidbodyState = engine.getRigidbodyState(time, rigidBodyIndex);
                transform.position = new Vector3(rigidbodyState.position.x, rigidbodyState.position.y, -5);
                if (rotate)
                {
                    // Distance moved this frame divided by the circumference, times 360, gives
                    // degrees of roll, with y speed spinning about x and negated x speed about y.
                    // For example, speed 2π, radius 1 and a 0.02 s frame give 7.2.
                    float rotationSpeedX = rigidbodyState.velocity.y * Time.unscaledDeltaTime;
                    rotationSpeedX *= 360 / (2 * Mathf.PI * radius);

                    float rotationSpeedY = -rigidbodyState.velocity.x * Time.unscaledDeltaTime;
                    rotationSpeedY *= 360 / (2 * Mathf.PI * radius);

                    GetComponentInChildren<Rigidbody>().angularVelocity = new Vector3(rotationSpeedX, rotationSpeedY, 0);
                }

                if (collisionHandler != null)
                {
                    // Reports, in logged order, every collision whose time has been reached, with
                    // null as the other component for a border.
                    while (collisionIndex < colliderIndeces.Count && (collisionIndex < collisionTimes.Count && time >= collisionTimes[collisionIndex]))
                    {
                        collisionHandler(this, colliderIndeces[collisionIndex] < 0 ? null : engine.getRigidbody(colliderIndeces[collisionIndex]).component);
                        collisionIndex++;
                    }
                }
            }
            else
            {
                // Hidden bodies skip replay and sleep as soon as the engine stops working.
                if(!engine.isWorking)
                    sleep = true;
            }
            
        }
    }
}
