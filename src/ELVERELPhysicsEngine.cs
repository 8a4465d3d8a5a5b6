/*
 * Precomputes a 2D simulation of circular bodies on a worker thread and stores it as a list of
 * snapshots that components later replay by time. Engines register in a static list on Start and
 * are found by name. Components register through addNewComponent and get back an index into
 * objects that every other call uses. Velocity changes and forces put bodies on movingObjects, and
 * startSim records snapshot 0 and launches calculate. Each calculate pass moves the moving bodies
 * with drag, resolves circle-circle and circle-border hits, then appends one snapshot, which
 * getRigidbodyState reads and interpolates within a step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class ELVERELPhysicsEngine : MonoBehaviour
{
    public string name;
    public bool isWorking = false;
    /// <summary>
    /// Seconds of simulated time between snapshots. Snapshot k holds time k * simulationStep, so
    /// the default gives 200 snapshots per simulated second.
    /// </summary>
    public float simulationStep = 0.005f;
    /// <summary>
    /// Set by OnDestroy and checked at the start of each calculate pass, so the worker returns
    /// before its next step.
    /// </summary>
    private bool shouldExit = false;

    /// <summary>
    /// Bodies in registration order. The index into this list is the id used by components,
    /// movingObjects and the collision logs.
    /// </summary>
    private List<ELVERELRigidBody> objects = new List<ELVERELRigidBody>();
    /// <summary>
    /// Indices into objects of the bodies that calculate still integrates. A body leaves when its
    /// speed drops under the threshold or it is disabled, and joins through addToMovingObjects.
    /// </summary>
    private List<int> movingObjects = new List<int>();
    private List<AABB> borders = new List<AABB>();
    /// <summary>
    /// states[k][i] is body i at time k * simulationStep. startSim replaces the list and calculate
    /// appends to it from the worker thread.
    /// </summary>
    private List<List<RigidBodyState>> states = new List<List<RigidBodyState>>();
    private List<PhysicsComponent> components = new List<PhysicsComponent>();
    /// <summary>
    /// Shared by all engines so components can find theirs by name through getEngine.
    /// </summary>
    private static List<ELVERELPhysicsEngine> engines = new List<ELVERELPhysicsEngine>();

    private System.Threading.Thread thread;
    private float lastTimeRead;

    /// <summary>
    /// Linear search returning the first engine with a matching name, or null when none has run
    /// Start yet. PhysicsComponent keeps retrying each frame until this returns non-null.
    /// </summary>
    public static ELVERELPhysicsEngine getEngine(string name)
    {
        for (int i = 0; i < engines.Count; i++)
        {
            if (engines[i].name == name)
                return engines[i];
        }
        return null;
    }
    /// <summary>
    /// Time just past the last stored snapshot, e.g. 10 snapshots at 0.005 give 0.05.
    /// </summary>
    public float getEndTime()
    {
        return simulationStep * states.Count;
    }
    /// <summary>
    /// Starts the body at the component's transform position with zero velocity. The returned index
    /// is the body's key for every later call, and since bodies are only appended, indices are not
    /// reused.
    /// </summary>
    public int addNewComponent(PhysicsComponent component)
    {
        ELVERELRigidBody rigidbody = new ELVERELRigidBody();
        rigidbody.component = component;
        rigidbody.position = component.transform.position;

        objects.Add(rigidbody);
        return objects.Count - 1;
    }

    /// <summary>
    /// Width runs along x and length along y, e.g. pos (0,0), width 2 and length 4 give min (-1,-2)
    /// and max (1,2).
    /// </summary>
    public int addBorder(Vector2 pos, float length, float width)
    {
        AABB border = new AABB();
        border.position = pos;
        border.length = length;
        border.width = width;
        border.min = new Vector2(pos.x - width / 2, pos.y - length / 2);
        border.max = new Vector2(pos.x + width / 2, pos.y + length / 2);

        borders.Add(border);


        return borders.Count - 1;
    }
    /// <summary>
    /// Scales both the centre and the half sizes from the stored unscaled position, width and
    /// length, so repeated calls do not compound. For example, pos.x 1, width 2 and scaleX 2 give
    /// min.x 0 and max.x 4.
    /// </summary>
    public void changeBorderScale(int index, float scaleX, float scaleY)
    {

        borders[index].min = new Vector2(borders[index].position.x * scaleX - (borders[index].width / 2) * scaleX, borders[index].position.y*scaleY - (borders[index].length / 2) * scaleY);
        borders[index].max = new Vector2(borders[index].position.x *scaleX + (borders[index].width / 2)*scaleX, borders[index].position.y*scaleY + (borders[index].length / 2) *scaleY);

    }

    void Start()
    {
        // Until this runs, getEngine cannot return this engine.
        engines.Add(this);
    }

    void OnDestroy()
    {
        engines.Remove(this);
        // The flag lets calculate return at its next pass; Abort is used only while a run is still
        // marked as working.
        shouldExit = true;
        if (isWorking)
            thread.Abort();
    }

    public RigidBodyState getRigidbodyState(float time, int objectIndex)
    {
        // Truncation picks the last snapshot at or before time, e.g. time 0.012 with step 0.005
        // gives index 2 and extraTime 0.002.
        int stateIndex = (int)(time / simulationStep);

        if (stateIndex >= states.Count)
        {
            // Past the end, the last snapshot is used and extraTime grows beyond one step, so the
            // result keeps extrapolating with that snapshot's velocity and drag.
            stateIndex = states.Count - 1;

            if (states.Count <= 0)
            {
                // With no snapshots yet, the live transform and the engine's current velocity are
                // returned.
                return new RigidBodyState(objects[objectIndex].component.transform.position, objects[objectIndex].velocity);
            }
        }
        float extraTime = time - stateIndex * simulationStep;

        // A null snapshot entry falls through to the live transform and current velocity below.
        if (states[stateIndex] != null)
        {
            RigidBodyState currentState = states[stateIndex][objectIndex];
            // This is the velocity lost to drag over extraTime, using the same formula as one step
            // of calculate.
            Vector2 velocity = (currentState.velocity * objects[objectIndex].component.drag) * extraTime;
            // Uses the mean of the start and end velocity over extraTime, as calculate does for a
            // full step.
            Vector2 displacement = (currentState.velocity - velocity / 2f) * extraTime;

            return new RigidBodyState(currentState.position + displacement, currentState.velocity - velocity);
        }

        return new RigidBodyState(objects[objectIndex].component.transform.position, objects[objectIndex].velocity);
        
    }

    /// <summary>
    /// Adds the body to movingObjects when it is missing, so a body at rest starts moving on the
    /// next pass. Disabled bodies ignore the call.
    /// </summary>
    public void ChangeVelocity(int index, Vector2 velocity)
    {
        if (objects[index].component.disabled)
            return;

        if (movingObjects.IndexOf(index) < 0)
            addToMovingObjects(index);

        objects[index].velocity = velocity;
    }
    /// <summary>
    /// The force is scaled by one step and not divided by mass, e.g. force (100,0) adds (0.5,0) to
    /// the velocity. A body is put on movingObjects only when its velocity was exactly zero before
    /// the call.
    /// </summary>
    public void ApplyForce(int index, Vector2 force)
    {
        if (objects[index].component.disabled)
            return;

        if (objects[index].velocity == Vector2.zero)
        {
            if (movingObjects.IndexOf(index) < 0)
                addToMovingObjects(index);
        }
        objects[index].velocity += force * simulationStep;
    }

    /// <summary>
    /// Wakes every component, which resets their clocks and collision logs. It then copies
    /// transforms into body positions and records snapshot 0, so replay starts from where the
    /// objects stand now. Velocities set earlier through ChangeVelocity or ApplyForce are kept.
    /// </summary>
    public void startSim()
    {
        isWorking = true;
        for (int i = 0; i < objects.Count; i++)
        {
            objects[i].component.wakeUp();
            objects[i].position = objects[i].component.transform.position;
        }

        states = new List<List<RigidBodyState>>();
        List<RigidBodyState> first = new List<RigidBodyState>(objects.Count);
        for (int i = 0; i < objects.Count; i++)
        {
            first.Add(new RigidBodyState(objects[i].position, objects[i].velocity));
        }
        states.Add(first);

        // From here calculate runs on its own thread, so handlers and physicsUpdate callbacks are
        // invoked there rather than on Unity's main thread.
        thread = new System.Threading.Thread(new ThreadStart(startSimulation));
        thread.Start();
    }

    void startSimulation()
    {
        calculate();
        // Update also clears this flag once the thread is no longer alive.
        isWorking = false;
    }

    public ELVERELRigidBody getRigidbody(int rigidbodyIndex)
    {
        return objects[rigidbodyIndex];
    }
    /// <summary>
    /// Each pass advances every moving body by one step and appends one snapshot. The loop ends
    /// when no body is moving or the snapshot list reaches 1200 entries, which is 6 simulated
    /// seconds at the default step. An exception also ends the loop, after which the bodies still
    /// moving are stopped.
    /// </summary>
    void calculate()
    {
        try
        {
            do
            {
                if (shouldExit)
                    return;
                // Iterating backwards lets RemoveAt drop the current entry without shifting those
                // still to be visited. Bodies added by collisions during the pass are appended
                // past i, so they wait for the next pass.
                for (int i = movingObjects.Count - 1; i >= 0; i--)
                {
                    int obj1Index = movingObjects[i];
                    ELVERELRigidBody obj1 = objects[obj1Index];

                    if (obj1.component.disabled)
                    {
                        movingObjects.RemoveAt(i);
                        continue;
                    }

                    // Drag removes velocity * drag * step each pass, and the displacement uses the
                    // mean of the old and new velocity. For example, velocity (10,0), drag 0.5 and
                    // step 0.005 lose 0.025 and move 0.0499375 along x.
                    Vector2 velocity = obj1.velocity * obj1.component.drag * simulationStep;
                    Vector2 displacement = (obj1.velocity - velocity / 2f) * simulationStep;

                    objects[obj1Index].velocity -= velocity;

                    // A body whose x and y speeds are both under 0.05 is taken off the list and
                    // zeroed, but it still moves by the displacement computed above in this step.
                    if (objects[obj1Index].velocity.x > -0.05 && objects[obj1Index].velocity.x < 0.05 && objects[obj1Index].velocity.y > -0.05 && objects[obj1Index].velocity.y < 0.05)
                    {
                        movingObjects.RemoveAt(i);
                        objects[obj1Index].velocity = Vector2.zero;
                    }

                    objects[obj1Index].position += displacement;

                    for (int j = 0; j < objects.Count; j++)
                    {
                        // Pairs are skipped when j is listed after i in movingObjects, because
                        // that body already tested against this one earlier in the same pass. If
                        // this body has just been taken off the list, those entries start at i.
                        // Bodies at rest are never skipped, so a moving body can hit them.
                        if (j == obj1Index || movingObjects.IndexOf(j) >= i || objects[j].component.disabled)
                            continue;

                        if (CircleCollisionControl(objects[obj1Index], objects[j]))
                        {
                            resolveCircleCollision(obj1Index, j);

                            if(objects[obj1Index].component.handler != null)
                            {
                                objects[obj1Index].component.handler(objects[obj1Index], objects[j]);
                            }
                            if (objects[j].component.handler != null)
                            {
                                objects[j].component.handler(objects[j], objects[obj1Index]);
                            }
                            // The recorded time is that of the snapshot this pass will append, so
                            // PhysicsComponent reports the hit when its replay reaches that
                            // snapshot.
                            objects[obj1Index].component.addToColisions(j, simulationStep * states.Count);
                            objects[j].component.addToColisions(obj1Index, simulationStep * states.Count);
                        }
                    }

                    // Only moving bodies are tested against borders. The manifold gives the push
                    // direction and depth, and -1 marks a border in the collision log.
                    for (int j = 0; j < borders.Count; j++)
                    {
                        if (AABBCollisionControl(objects[obj1Index], borders[j]))
                        {
                            AABBManifold am = getAABBManifold(objects[obj1Index], borders[j]);
                            resolveAABBCollision(obj1Index, am);
                            objects[obj1Index].component.addToColisions(-1, simulationStep * states.Count);
                        }
                        
                    }

                }

                {
                    // physicsUpdate runs after all bodies have moved and before the snapshot, so
                    // changes it makes to position or velocity are what gets recorded.
                    List<RigidBodyState> states = new List<RigidBodyState>(objects.Count);
                    for (int i = 0; i < objects.Count; i++)
                    {
                        if (objects[i].component.physicsUpdate != null)
                        {
                            objects[i].component.physicsUpdate(objects[i]);
                        }
                        states.Add(new RigidBodyState(objects[i].position, objects[i].velocity));

                    }
                    this.states.Add(states);
                }
            } while (movingObjects.Count != 0 && states.Count < 1200);
        }
        catch (Exception e)
        {

        }
        // Bodies still moving when the loop ends through the step cap or an exception are zeroed
        // and removed, so they carry no velocity into the next run. The last snapshot still holds
        // their final velocity.
        for (int i = movingObjects.Count - 1; i >= 0; i--)
        {
            int obj1Index = movingObjects[i];
            ELVERELRigidBody obj1 = objects[obj1Index];
            obj1.velocity = Vector2.zero;
            movingObjects.RemoveAt(i);
        }
    }
    void addToMovingObjects(int i)
    {
        movingObjects.Add(i);
    }
    void Update()
    {
        // Clears isWorking for a thread that ended without reaching the assignment in
        // startSimulation.
        if (thread == null || !thread.IsAlive)
        {
            if (isWorking)
                isWorking = false;
        }
    }
    //One vs two collisions detection and resolving
    bool CircleCollisionControl(ELVERELRigidBody a, ELVERELRigidBody b)
    {
        // Compares squared distances to avoid a square root. The test is strict, so circles
        // exactly touching do not collide: radii 1 and 1 with centres 2 apart give 4 > 4, which is
        // false.
        float radius = a.component.radius + b.component.radius;
        radius *= radius;

        //checks if expression to the right of greater sign is true/false
        float x = a.position.x - b.position.x;
        float y = a.position.y - b.position.y;
        return radius > (x * x + y * y);
    }
    /// <summary>
    /// Unlike the circle test, this one is inclusive, so a point exactly on the rim counts as
    /// inside.
    /// </summary>
    public static bool pointInsideCircle(Vector2 p1, Vector2 p2, float radius)
    {
        float x = p1.x - p2.x;
        float y = p1.y - p2.y;
        return (x * x + y * y) <= radius * radius;
    }

    /// <summary>
    /// Picks the box quadrant holding the body centre and tests only the two nearest sides, each
    /// pushed out by the radius. This treats the box as grown by the radius with square corners, so
    /// box (-1,-1)..(1,1), radius 0.5 and centre (1.4,1.4) count as a hit. A centre exactly level
    /// with the box centre is tested against the min side.
    /// </summary>
    bool AABBCollisionControl(ELVERELRigidBody a, AABB b)
    {
        Vector2 aabbCenter = (b.max + b.min) / 2f;
        if(aabbCenter.x < a.position.x)
        {
            if(aabbCenter.y < a.position.y)
            {
                if (a.position.x < b.max.x + a.component.radius && a.position.y < b.max.y + a.component.radius)
                    return true;
                else
                    return false;
            }
            else
            {
                if (a.position.x < b.max.x + a.component.radius && a.position.y > b.min.y - a.component.radius)
                    return true;
                else
                    return false;
            }
        }
        if (aabbCenter.y < a.position.y)
        {
            if (a.position.x > b.min.x - a.component.radius && a.position.y < b.max.y + a.component.radius)
                return true;
            else
                return false;
        }
        if (a.position.x > b.min.x - a.component.radius && a.position.y > b.min.y - a.component.radius)
            return true;
        return false;
    }
    CircleManifold getCircleManifold(ELVERELRigidBody  o1, ELVERELRigidBody o2)
    {
        CircleManifold result = new CircleManifold();
        Vector2 n = o1.position - o2.position;
        result.o1 = o1;
        result.o2 = o2;
        float r = o1.component.radius + o2.component.radius;
        float l = Vector2.Distance(Vector2.zero, n);

        if (l != 0)
        {
            result.penetration = r - l;
            result.normal = n / l;
        }
        else
        {
            result.penetration = o1.component.radius;
            result.normal = new Vector2(1, 0);
        }

        return result;
    }

    /// <summary>
    /// Chooses the contact point from the quadrant of the body centre relative to the box centre.
    /// It tries the quadrant's box corner, then the point on the vertical side at the body's y,
    /// then the point on the horizontal side at the body's x. A candidate is taken only if it lies
    /// within the body's radius and nearer the box centre than the body centre is. Otherwise, the
    /// point 90% of the way from the box centre to the body centre is used.
    /// </summary>
    AABBManifold getAABBManifold(ELVERELRigidBody o1, AABB o2)
    {
        AABBManifold result = new AABBManifold();
        result.o1 = o1;
        result.o2 = o2;
        Vector2 center = new Vector2((o2.max.x + o2.min.x) / 2f, (o2.max.y + o2.min.y) / 2f);
        float centerDistance = Vector2.Distance(center, o1.position);

        Vector2 closestPoint;
        float dist;


        if (center.x < o1.position.x)
        {
            if (center.y < o1.position.y)
            {
                if (pointInsideCircle(o2.max, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, o2.max))
                {
                    closestPoint = o2.max;
                    dist = Vector2.Distance(o1.position, o2.max);
                }
                else
                {
                    Vector2 candidatePoint2 = new Vector2(o2.max.x, o1.position.y);
                    if (pointInsideCircle(candidatePoint2, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint2))
                    {
                        closestPoint = candidatePoint2;
                        dist = Vector2.Distance(o1.position, candidatePoint2);
                    }
                    else
                    {
                        Vector2 candidatePoint3 = new Vector2(o1.position.x, o2.max.y);
                        if (pointInsideCircle(candidatePoint3, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint3))
                        {
                            closestPoint = candidatePoint3;
                            dist = Vector2.Distance(o1.position, candidatePoint3);
                        }
                        else
                        {

                            // For example, box centre (0,0) and body centre (1,0.5) give
                            // (0.9,0.45), about 0.11 from the body.
                            closestPoint = (o1.position - center) * 0.9f + center;
                            dist = Vector2.Distance(o1.position, closestPoint);
                        }
                    }
                }
            }
            else
            {
                Vector2 candidatePoint = new Vector2(o2.max.x, o2.min.y);
                if (pointInsideCircle(candidatePoint, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint))
                {
                    closestPoint = candidatePoint;
                    dist = Vector2.Distance(o1.position, candidatePoint);
                }
                else
                {
                    Vector2 candidatePoint2 = new Vector2(candidatePoint.x, o1.position.y);
                    if (pointInsideCircle(candidatePoint2, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint2))
                    {
                        closestPoint = candidatePoint2;
                        dist = Vector2.Distance(o1.position, candidatePoint2);
                    }
                    else
                    {
                        Vector2 candidatePoint3 = new Vector2(o1.position.x, candidatePoint.y);
                        if (pointInsideCircle(candidatePoint3, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint3))
                        {
                            closestPoint = candidatePoint3;
                            dist = Vector2.Distance(o1.position, candidatePoint3);
                        }
                        else
                        {
                            closestPoint = (o1.position - center) * 0.9f + center;
                            dist = Vector2.Distance(o1.position, closestPoint);
                        }
                    }
                }

            }
        }
        else if (center.y < o1.position.y)
        {
            Vector2 candidatePoint = new Vector2(o2.min.x, o2.max.y);
            if (pointInsideCircle(candidatePoint, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint))
            {
                closestPoint = candidatePoint;
                dist = Vector2.Distance(o1.position, candidatePoint);
            }
            else
            {
                Vector2 candidatePoint2 = new Vector2(candidatePoint.x, o1.position.y);
                if (pointInsideCircle(candidatePoint2, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint2))
                {
                    closestPoint = candidatePoint2;
                    dist = Vector2.Distance(o1.position, candidatePoint2);
                }
                else
                {
                    Vector2 candidatePoint3 = new Vector2(o1.position.x, candidatePoint.y);
                    if (pointInsideCircle(candidatePoint3, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint3))
                    {
                        closestPoint = candidatePoint3;
                        dist = Vector2.Distance(o1.position, candidatePoint3);
                    }
                    else
                    {
                        closestPoint = (o1.position - center) * 0.9f + center;
                        dist = Vector2.Distance(o1.position, closestPoint);
                    }
                }

            }
        }
        else
        {
            Vector2 candidatePoint = new Vector2(o2.min.x, o2.min.y);
            if (pointInsideCircle(candidatePoint, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint))
            {
                closestPoint = candidatePoint;
                dist = Vector2.Distance(o1.position, candidatePoint);
            }
            else
            {
                Vector2 candidatePoint2 = new Vector2(candidatePoint.x, o1.position.y);
                if (pointInsideCircle(candidatePoint2, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint2))
                {
                    closestPoint = candidatePoint2;
                    dist = Vector2.Distance(o1.position, candidatePoint2);
                }
                else
                {
                    Vector2 candidatePoint3 = new Vector2(o1.position.x, candidatePoint.y);
                    if (pointInsideCircle(candidatePoint3, o1.position, o1.component.radius) && centerDistance > Vector2.Distance(center, candidatePoint3))
                    {
                        closestPoint = candidatePoint3;
                        dist = Vector2.Distance(o1.position, candidatePoint3);
                    }
                    else
                    {
                        closestPoint = (o1.position - center) * 0.9f + center;
                        dist = Vector2.Distance(o1.position, closestPoint);
                    }
                }
            }
        }

        // Calculate normal.
        Vector2 n = -(o1.position - closestPoint);

        // The normal points from the body centre toward the contact point, that is into the box,
        // and penetration is the radius minus that distance. A zero distance falls back to +x with
        // the full radius.
        if (dist != 0f)
        {
            result.penetration = o1.component.radius - dist;
            result.normal = n / dist;
        }
        else
        {
            result.penetration = o1.component.radius;
            result.normal = new Vector2(1, 0);
        }

        return result;
    }

    /// <summary>
    /// Builds the normal from body i1 toward body i2 and applies an impulse only when they
    /// approach, using the lower bounciness of the two. When the centres coincide, the normal is +x
    /// and the penetration is only i1's radius.
    /// </summary>
    void resolveCircleCollision(int i1, int i2)
    {
        CircleManifold cm = new CircleManifold();
        Vector2 n = objects[i2].position - objects[i1].position;
        cm.o1 = objects[i1];
        cm.o2 = objects[i2];
        float r = objects[i1].component.radius + objects[i2].component.radius;
        float l = Vector2.Distance(Vector2.zero, n);

        if (l != 0)
        {
            cm.penetration = r - l;
            cm.normal = n / l;
        }
        else
        {
            cm.penetration = objects[i1].component.radius;
            cm.normal = new Vector2(1, 0);
        }

        Vector2 rv = cm.o2.velocity - cm.o1.velocity;

        float velAlongNormal = rv.x * cm.normal.x + rv.y * cm.normal.y;

        // A positive relative speed along the normal means the bodies are already separating, so
        // nothing changes.
        if (velAlongNormal > 0)
            return;

        float e;

        if (cm.o1.component.bounciness < cm.o2.component.bounciness)
            e = cm.o1.component.bounciness;
        else
            e = cm.o2.component.bounciness;

        float invMass1;
        // Mass 0 means infinite mass (it is never pushed). Two such bodies push neither.
        if (cm.o1.component.mass == 0)
            invMass1 = 0;
        else
            invMass1 = 1 / cm.o1.component.mass;

        float invMass2;
        if (cm.o2.component.mass == 0)
            invMass2 = 0;
        else
            invMass2 = 1 / cm.o2.component.mass;

        if (invMass1 + invMass2 == 0)
            return;
        // For example, masses 1 and 1, e 0.5 and velAlongNormal -2 give j = 3 / 2 = 1.5, so i1
        // loses 1.5 and i2 gains 1.5 along the normal.
        float j = -(1 + e) * velAlongNormal;
        j /= invMass1 + invMass2;

        Vector2 impulse = j * cm.normal;
        objects[i1].velocity -= invMass1 * impulse;
        objects[i2].velocity += invMass2 * impulse;

        // Overlap is corrected through velocity rather than position. 20% of the penetration,
        // split by inverse mass, becomes a speed that would cover it over three steps. Two unit
        // masses overlapping by 0.01 give a correction of 0.001 and a velocity change of about
        // 0.067 each.
        Vector2 correction = cm.penetration / (invMass1 + invMass2) * 0.2f * cm.normal;

        cm.o1.velocity -= invMass1 * correction / simulationStep / 3f;
        cm.o2.velocity += invMass2 * correction / simulationStep / 3f;



        // Either body, including one that was at rest, joins movingObjects once it has a nonzero
        // velocity, so the struck body starts moving on the next pass.
        if (objects[i2].velocity != Vector2.zero)
        {
            if (movingObjects.IndexOf(i2) < 0)
                addToMovingObjects(i2);
        }
        if (objects[i1].velocity != Vector2.zero)
        {
            if (movingObjects.IndexOf(i1) < 0)
                addToMovingObjects(i1);
        }

    }

    /// <summary>
    /// Treats the border as immovable, with a fixed restitution of 0.8 in place of the body's
    /// bounciness. rv is minus the body's velocity, so the early return below fires when the body
    /// moves against the normal, away from the box.
    /// </summary>
    void resolveAABBCollision(int i1, AABBManifold am)
    {
        Vector2 rv = Vector2.zero - am.o1.velocity;


        float velAlongNormal = rv.x * am.normal.x + rv.y * am.normal.y;

        if (velAlongNormal > 0)
            return;

        float e = 0.8f;

        float invMass1;
        // The mass cancels out against an immovable border, so a body of mass 0 bounces as one of
        // mass 1 does.
        if (am.o1.component.mass == 0)
            invMass1 = 1;
        else
            invMass1 = 1 / am.o1.component.mass;

        float j = -(1 + e) * velAlongNormal;
        // The border acts as immovable, so only the body's inverse mass is used.
        j /= invMass1;

        // With normal (1,0) and velocity (2,0), velAlongNormal is -2 and the velocity becomes
        // (2,0) - 3.6 * (1,0) = (-1.6,0).
        Vector2 impulse = j * am.normal;
        objects[i1].velocity -= invMass1 * impulse;

        Vector2 correction = (am.penetration / invMass1) * 1f * am.normal;

        // invMass1 cancels, so the body moves back by the whole penetration against the normal in
        // one go.
        am.o1.position -= invMass1 * correction;

    }

    /// <summary>
    /// One body's position and velocity at a snapshot time; it is also returned for interpolated
    /// times.
    /// </summary>
    public class RigidBodyState
    {
        public Vector2 position;
        public Vector2 velocity;

        public RigidBodyState(Vector2 position, Vector2 velocity)
        {
            this.position = position;
            this.velocity = velocity;
        }
    }
    

    /// <summary>
    /// Engine-side state of one body, linked to its component for radius, mass, drag, bounciness
    /// and callbacks. calculate moves this position, and the transform follows only through
    /// PhysicsComponent.
    /// </summary>
    public class ELVERELRigidBody
    {
        public PhysicsComponent component;
        public Vector2 position;
        public Vector2 velocity;
    }

    private class CircleManifold
    {
        public ELVERELRigidBody o1;
        public ELVERELRigidBody o2;
        public float penetration;
        public Vector2 normal;
    }

    private class AABBManifold
    {
        public ELVERELRigidBody o1;
        public AABB o2;
        public float penetration;
        public Vector2 normal;
    }
    /// <summary>
    /// Axis-aligned border: width spans x and length spans y, and min and max are the corners used
    /// in every test. position keeps the unscaled centre that changeBorderScale works from.
    /// </summary>
    private class AABB
    {
        public Vector2 position;
        public float width;
        public float length;

        public Vector2 min;
        public Vector2 max;
    }
}
