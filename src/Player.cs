/*
 * Controls one player disc. The player drags from the disc and releases to shoot it opposite the
 * drag, and an arrow shows the aim while dragging. On each physics step it also adds forces from
 * the active powers of both sides and soft position limits. Start connects the callbacks that the
 * PhysicsComponent drives, and other objects switch input on and off through playEnabled, canceled
 * and kidnap. haloAlpha is static, so all Player instances share it.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static ELVERELPhysicsEngine;

public class Player : SoundSource
{
    /// <summary>
    /// Team codes. PowerUp uses 0 and 1 for the same two sides.
    /// </summary>
    public const int TEAM_1 = 1, TEAM_2 = 2;
    /// <summary>
    /// True until the slide tutorial has been finished once. It follows the stored
    /// ShowPlayerSlideTutorial flag.
    /// </summary>
    private bool showPlayerSlideTutorial;
    /// <summary>
    /// Edge flags, so the halo is switched on once when play starts and off once when it stops, not
    /// on every frame.
    /// </summary>
    private bool haloFirstBegin = true, haloFirstEnd = true;
    /// <summary>
    /// Set from outside. Input is read only while this is true and canceled is false.
    /// </summary>
    public bool playEnabled = false;
    private Vector3 playerOriginPos;
    private Quaternion playerOriginRotation;
    /// <summary>
    /// Static, so a drag on any disc fades this value, and every active halo is drawn with it.
    /// </summary>
    public static float haloAlpha=1;
    /// <summary>
    /// touched is true from a press on this disc until release or cancel. kidnapped stops both the
    /// physicsUpdate forces and the Update input.
    /// </summary>
    private bool touched, kidnapped;
    public bool canceled;
    private Ball ball;
    private GameObject arrow;
    private int team;
    public SpriteRenderer halo;
    private Animator animator;
    // Use this for initialization
    void Start()
    {
        // A stored 0, which is also the default when nothing is stored, means show the tutorial.
        // CheckTouch writes 1 once it is done.
        showPlayerSlideTutorial = PlayerPrefs.GetInt("ShowPlayerSlideTutorial", 0) == 0 ? true : false;

        addToFXSources();

        playerOriginRotation = this.transform.rotation;
        animator = GetComponentInChildren<Animator>();

        GameObject gameObjBall = GameObject.FindGameObjectWithTag("Ball");
        ball = gameObjBall.GetComponent<Ball>();

        arrow = GameObject.FindGameObjectWithTag("Arrow");
        // Names starting with "Red" are TEAM_1; every other name is TEAM_2.
        if (name.StartsWith("Red"))
            team = TEAM_1;
        else 
            team = TEAM_2;

        // Start needs a child SpriteRenderer named Halo. If several match, the last one found is
        // used.
        foreach (var item in GetComponentsInChildren<SpriteRenderer>())
        {
            if (item.name == "Halo")
                halo = item;
        }
        halo.GetComponent<Renderer>().sortingLayerID = 0;

        kidnapped = false;

        // Connects the three callbacks: collisionHandler, the per-step forces and the sound hook
        // OnCollision.
        GetComponent<PhysicsComponent>().handler = collisionHandler;
        GetComponent<PhysicsComponent>().physicsUpdate = physicsUpdate;
        GetComponent<PhysicsComponent>().collisionHandler = OnCollision;
    }

    /// <summary>
    /// reset moves the disc back to this position, so this must be called first. Otherwise reset
    /// moves it to the zero vector.
    /// </summary>
    public void setStartPosition(Vector3 pos)
    {
        playerOriginPos = pos;
        print(name + " " + pos);
    }

    void OnDestroy()
    {
        removeFromFXSources();
    }

    /// <summary>
    /// Called each physics step with this disc's engine body. It adds power forces first and then
    /// the soft limits. Nothing is applied while kidnapped.
    /// </summary>
    void physicsUpdate(ELVERELRigidBody self)
    {
        if (!kidnapped)
        {
            Vector2 position = self.position;
            ELVERELRigidBody ballRigidbody = self.component.engine.getRigidbody(ball.rigidbodyIndex);
            
            // The rival power is the other side's: TEAM_1 reads P2's and TEAM_2 reads P1's.
            if(team == TEAM_1) {
                evaulateRivalPower(ball.activePowerP2, self, ballRigidbody);
                evaulateYourPower(ball.activePowerP1, self, ballRigidbody);
            } else {
                evaulateRivalPower(ball.activePowerP1, self, ballRigidbody);
                evaulateYourPower(ball.activePowerP2, self, ballRigidbody);
            }

            // Soft side limits. Beyond x = ±6.6, a force of 10 pushes back toward the centre on
            // every step, with no hard clamp.
            if(position.x > 6.6) {
                self.component.applyForce(new Vector2(-10, 0));
            } else if(position.x < -6.6) {
                self.component.applyForce(new Vector2(10, 0));
            }


            // The disc named Red1 is held in a box with x at most -4.4 and |y| at most 2.15. Blue1
            // below mirrors this with x at least 4.4.
            if (self.component._name == "Red1") {
                if(position.x > -4.4) {
                    self.component.applyForce(new Vector2(-10, 0));
                }
                if(position.y > 2.15) {
                    self.component.applyForce(new Vector2(0, -10));
                }
                if(position.y < -2.15) {
                    self.component.applyForce(new Vector2(0, 10));
                }
            }

            if (self.component._name == "Blue1") {
                if(position.x < 4.4) {
                    self.component.applyForce(new Vector2(10, 0));
                }
                if(position.y > 2.15) {
                    self.component.applyForce(new Vector2(0, -10));
                }
                if(position.y < -2.15) {
                    self.component.applyForce(new Vector2(0, 10));
                }
            }
        }
    }
    
    /// <summary>
    /// Reads input and draws the aim each frame, unless kidnapped. Touch is read only on Android,
    /// and the mouse only in the Windows editor.
    /// </summary>
    void Update()
    {
        if (!kidnapped) {
            if (playEnabled && !canceled) {
                // On the first frame of play the halo is only enabled. Later frames recolour it
                // with the shared haloAlpha.
                if (haloFirstBegin) {
                    halo.enabled = true;
                    haloFirstBegin = false;
                    haloFirstEnd = true;
                }
                else
                {
                    halo.color = new Color(1, 1, 1, haloAlpha);
                }

                if (Application.platform == RuntimePlatform.Android)
                {
                    if (Input.touchCount > 0)
                    {
                        // Only the first touch is tracked. A cancelled touch drops the drag
                        // without a shot.
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                            CheckTouch(Input.GetTouch(0).position, "began");
                        else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                            CheckTouch(Input.GetTouch(0).position, "ended");
                        else if (Input.GetTouch(0).phase == TouchPhase.Canceled)
                            resetTouchState();
                    }
                }

                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetMouseButtonDown(0))
                        CheckTouch(Input.mousePosition, "began");

                    if (Input.GetMouseButtonUp(0))
                        CheckTouch(Input.mousePosition, "ended");
                }
                // While dragging, z is -8 (CheckTouch puts it back to -5), and the arrow and the
                // disc's rotation follow the pointer.
                if (touched)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y, -8);
                    Vector3 pos = new Vector2(0, 0);
                    if (Application.platform == RuntimePlatform.WindowsEditor)
                        pos = Input.mousePosition;
                    if (Application.platform == RuntimePlatform.Android)
                        pos = Input.GetTouch(0).position;
                    // z = -3 sets the depth that ScreenToWorldPoint uses.
                    pos.z = -3;
                    Vector3 pp = Camera.main.ScreenToWorldPoint(pos);
                    Vector2 p = new Vector2(pp.x, pp.y);
                    Vector2 basePos = transform.position;
                    // Mirrors the pointer through the disc centre, so the aim points opposite the
                    // drag. For example, a disc at (0,0) and a pointer at (1,0.5) give final
                    // (-1,-0.5).
                    Vector2 final = basePos - (p - basePos);
                    // Limits the drawn aim to length 2 and keeps its direction: a pointer 3 units
                    // away gives a final point 2 units away. Only the arrow is limited here;
                    // CheckTouch caps the shot separately.
                    if (Vector2.Distance(basePos, final) > 2)
                    {
                        final = final - basePos;
                        final = Vector2.Scale(final, new Vector2(2 / Vector2.Distance(Vector2.zero, final), 2 / Vector2.Distance(Vector2.zero, final)));
                        final = final + basePos;
                    }
                   
                    Vector2 arrowPos = basePos;
                    // arrowScale runs from 0 to 1 (length divided by 2). localScale multiplies it
                    // by 0.4, so a full-length arrow has scale 0.4.
                    float arrowScale = Vector2.Distance(basePos, final) / 2f;
                    float arrowAngle;

                    // Atan gives only -90 to 90 degrees, so the p.x < basePos.x tests below choose
                    // the half-turn for both the arrow and the disc.
                    arrowAngle = 180 * Mathf.Atan((final.y - basePos.y) / (final.x - basePos.x)) / Mathf.PI;
                    
                    arrow.transform.position = new Vector3(arrowPos.x, arrowPos.y, -6);
                    arrow.transform.localScale = new Vector3(arrowScale * 4f / 10f, arrowScale * 4f / 10f, 0.1f);
                    arrow.transform.rotation = new Quaternion();
                    arrow.transform.Rotate(new Vector3(0, 0, (p.x < basePos.x) ? arrowAngle - 90 : arrowAngle + 90));
                    transform.rotation = new Quaternion();
                    transform.Rotate(new Vector3(0, 0, (p.x < basePos.x) ? arrowAngle : arrowAngle + 180));

                    // Same magnitude that CheckTouch launches with before its cap of 20: the drag
                    // length times 10, so a 0.2-unit drag gives 2.
                    float shotSpeed = Vector2.Distance(Vector2.zero, new Vector2(-(p.x - basePos.x), -(p.y - basePos.y)) * 10);
                    if (shotSpeed < 3.3)
                    {
                        // Equals 1 - shotSpeed/4, e.g. shotSpeed = 2 gives 0.5, and the halo is 0 at 3.3 and
                        // beyond.
                        haloAlpha = 1 - shotSpeed / 40 * 10;
                    }
                    else
                    {
                        haloAlpha = 0;
                    }
                }
            }
            else if (haloFirstEnd)
            {
                // Runs once after play is disabled or canceled. It hides the halo and re-arms the
                // enable for the next play.
                halo.enabled = false;
                haloFirstBegin = true;
                haloFirstEnd = false;
            }
        }
    }

    /// <summary>
    /// Applies the opponent's active power to this disc. unit points from the ball toward this
    /// disc.
    /// </summary>
    private void evaulateRivalPower(int activePower, ELVERELRigidBody self, ELVERELRigidBody ballRigidbody)
    {
        float distance = Vector2.Distance(ballRigidbody.position, self.position);
        Vector2 unit = (self.position - ballRigidbody.position) / distance;
        switch (activePower)
        {
            // Force field: within distance 2 of the ball, the disc is pushed straight away from it
            // with force 20.
            case PowerInfo.FORCE_FIELD:
                if(distance < 2) {
                    self.component.applyForce(unit * 20);
                }
                break;
            // Both wall powers push the rival's discs back behind ball.center: TEAM_1 to the left,
            // TEAM_2 to the right.
            case PowerInfo.MEXICAN_WALL:
            case PowerInfo.BERLIN_WALL:
                if(team == TEAM_1 && self.position.x > ball.center.x) {
                    self.component.applyForce(Vector3.left * 20);
                }
                else if(team == TEAM_2 && self.position.x < ball.center.x) {
                    self.component.applyForce(Vector3.right * 20);
                }
                break;
            // Royal road clears a lane from the ball to this disc's own goal (left for TEAM_1,
            // right for TEAM_2). The goal's two bound points, each raised by 0.5, form a triangle
            // with the ball.
            case PowerInfo.ROYAL_ROAD:
                Vector3 c = (team == TEAM_1) ? ball.leftGoalLowerBoundVector() : ball.rightGoalLowerBoundVector();
                c += new Vector3(0, 0.5f, 0);
                Vector3 d = (team == TEAM_1) ? ball.leftGoalUpperBoundVector() : ball.rightGoalUpperBoundVector();
                d += new Vector3(0, 0.5f, 0);
                Vector3 mid = (c + d) / 2;
                // A disc inside that triangle is pushed up if it lies in the half toward d (ball,
                // mid, d), and down otherwise.
                if (Ball.PointInTriangle(self.position, ballRigidbody.position, c, d))
                {
                    if (Ball.PointInTriangle(self.position, ballRigidbody.position, mid, d))
                    {
                        self.component.applyForce(Vector3.up * 20);
                    }
                    else
                    {
                        self.component.applyForce(Vector3.down * 20);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Applies this side's own active power to this disc. Only Berlin wall and royal road act here.
    /// </summary>
    private void evaulateYourPower(int activePower, ELVERELRigidBody self, ELVERELRigidBody ballRigidbody)
    {
        float distance = Vector2.Distance(ballRigidbody.position, self.position);
        Vector2 unit = (self.position - ballRigidbody.position) / distance;
        switch (activePower)
        {
            case PowerInfo.BERLIN_WALL:
                if(team == TEAM_1 && self.position.x > ball.center.x) {
                    self.component.applyForce(Vector3.left * 20);
                }
                else if(team == TEAM_2 && self.position.x < ball.center.x) {
                    self.component.applyForce(Vector3.right * 20);
                }
                break;
            case PowerInfo.ROYAL_ROAD:
                // The own royal road aims at the rival goal (right for TEAM_1). Here c is lowered
                // by 0.5 and d raised by 0.5.
                Vector3 c = (team == TEAM_1) ? ball.rightGoalLowerBoundVector() : ball.leftGoalLowerBoundVector();
                c += new Vector3(0, -0.5f, 0);
                Vector3 d = (team == TEAM_1) ? ball.rightGoalUpperBoundVector() : ball.leftGoalUpperBoundVector();
                d += new Vector3(0, 0.5f, 0);
                Vector3 mid = (c + d) / 2;
                if (Ball.PointInTriangle(self.position, ballRigidbody.position, c, d))
                {
                    if (Ball.PointInTriangle(self.position, ballRigidbody.position, mid, d))
                    {
                        self.component.applyForce(Vector3.up * 20);
                    }
                    else
                    {
                        self.component.applyForce(Vector3.down * 20);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Handles both press and release. A release during a drag launches the shot and returns; every
    /// other call tests the collider under the pointer.
    /// </summary>
    void CheckTouch(Vector2 pos, string phase)
    {
        if (phase == "ended" && touched) 
        {
            Vector2 final = Camera.main.ScreenToWorldPoint(pos);
            Vector2 basePos = transform.position;
            float x = -(final.x - basePos.x);
            float y = -(final.y - basePos.y);

            // Launch velocity is opposite the drag and 10 times its length: releasing 1 unit right
            // of centre gives (-10,0).
            Vector2 temp = new Vector2(x, y) * 10;
            
            touched = false;

            arrow.transform.localScale = new Vector3(0, 0, 0);

            transform.position = new Vector3(transform.position.x, transform.position.y, -5);
            
            // Caps launch speed at 20 and keeps the direction: a 3-unit drag gives 30, which is
            // scaled down to 20.
            if (Vector2.Distance(Vector2.zero, temp) > 20)
            {
                temp = Vector2.Scale(temp, new Vector2(20 / Vector2.Distance(Vector2.zero, temp), 20 / Vector2.Distance(Vector2.zero, temp)));
            }

            // A speed of 3.3 or less launches nothing. A rival slow-down divides the velocity by
            // 2.5, so 20 becomes 8. ball.play() runs only after a real launch.
            if (Vector2.Distance(Vector2.zero, temp) > 3.3)
            {
                if (
                    (team == TEAM_1 && ball.activePowerP2 == PowerInfo.SLOW_DOWN) ||
                    (team == TEAM_2 && ball.activePowerP1 == PowerInfo.SLOW_DOWN)
                )
                    temp /= 2.5f;
                GetComponent<PhysicsComponent>().changeVelocity(temp);
                ball.play();
            }

            haloAlpha = 1;
            return;
        }
        Vector3 posB = Camera.main.ScreenToWorldPoint(pos);
        Vector2 r = new Vector2(posB.x, posB.y);
        Collider2D c = Physics2D.OverlapPoint(r);
        // During the tutorial, pressing or releasing over any disc of this team stops the slide
        // hint and stores 1, so the hint is not shown again.
        if (showPlayerSlideTutorial && c != null)
        {
            if ((team == TEAM_1 && c.name.StartsWith("Red")) ||
               (team == TEAM_2 && c.name.StartsWith("Blue")))
            {
                GetComponentInChildren<Animator>().SetTrigger("UnslideTrigger");
                showPlayerSlideTutorial = false;
                PlayerPrefs.SetInt("ShowPlayerSlideTutorial", 1);
            }
        }
        // A press starts a drag only when the collider under it has this disc's collider name.
        if (c != null && c.gameObject.name == GetComponent<Collider2D>().name && c && phase == "began")
            touched = true;

    }

    /// <summary>
    /// Returns the disc to its stored start and zeroes its velocity around stop(). Blue discs turn
    /// 180 degrees. It also restores the halo alpha and clears canceled so input works again.
    /// </summary>
    public void reset()
    {
        transform.position = playerOriginPos;
        GetComponent<PhysicsComponent>().changeVelocity(Vector2.zero);
        GetComponent<PhysicsComponent>().stop();
        GetComponent<PhysicsComponent>().changeVelocity(Vector2.zero);
        transform.rotation = new Quaternion();
        if(name.StartsWith("Blue"))
            transform.Rotate(new Vector3(0, 0, 180));
        haloAlpha = 1;
        canceled = false;
    }

    /// <summary>
    /// Hold the line applies while TEAM_1 owns the power and it is not P1's turn, or TEAM_2 owns it
    /// during P1's turn. Any contact then stops this disc, and also the ball when the other body is
    /// named Ball.
    /// </summary>
    private void collisionHandler(ELVERELRigidBody self, ELVERELRigidBody other)
    {
        if((team == TEAM_1 && ball.activePowerP1 == PowerInfo.HOLD_THE_LINE && !ball.turnP1) || (team == TEAM_2 && ball.activePowerP2 == PowerInfo.HOLD_THE_LINE && ball.turnP1)) {
            if (other.component._name == "Ball") {
                other.velocity = Vector2.zero;
            }
            self.velocity = Vector2.zero;
        }
    }

    void OnCollision(PhysicsComponent self, PhysicsComponent other)
    {
        // Plays a hit sound only when there is no other component or its tag does not start with
        // Ball.
        if (other == null || !other.tag.StartsWith("Ball"))
        {
            // Energy is speed times mass divided by 15, so speed 15 with mass 1 gives 1.
            float v = Vector2.Distance(Vector2.zero, self.getVelocity()) * self.mass;
            PlayPHP((v / 15f));
        }
    }

    /// <summary>
    /// Volume is the stored FX setting (default FX_SOUND_VOLUME) times 0.1 times half the energy:
    /// setting 10 with energy 1 gives 0.5. The clip comes from the ball.
    /// </summary>
    void PlayPHP(float energy)
    {
        audioSource.volume = (PlayerPrefs.GetInt("FXSoundVolume", FX_SOUND_VOLUME) * 0.1f) * (energy / 2);
        audioSource.clip = (AudioClip)ball.GetPHP();
        audioSource.Play();
    }

    /// <summary>
    /// Takes the disc out of play: sprite, collider, physics and trail are all off. kidnapped halts
    /// physicsUpdate and Update, and canceled blocks input.
    /// </summary>
    public void kidnap()
    {
        kidnapped = true;
        canceled = true;
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<CircleCollider2D>().enabled = false;
        GetComponent<PhysicsComponent>().disable();
        GetComponent<TrailRenderer>().enabled = false;
        animator.SetTrigger("SmokeTrigger");
    }

    public void unkidnap()
    {
        kidnapped = false;
        canceled = false;
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<CircleCollider2D>().enabled = true;
        // Physics is enabled first, then velocity is cleared, so the disc does not resume its
        // earlier motion.
        GetComponent<PhysicsComponent>().enable();
        GetComponent<TrailRenderer>().enabled = true;
        GetComponent<PhysicsComponent>().changeVelocity(Vector2.zero);
        animator.SetTrigger("SmokeTrigger");
    }
    
    /// <summary>
    /// This and the methods below only fire triggers on the first Animator found among the
    /// children.
    /// </summary>
    public void startFire()
    {
        animator.SetTrigger("BurnTrigger");
    }

    public void stopFire()
    {
        animator.SetTrigger("UnburnTrigger");
    }

    public void smoke()
    {
        animator.SetTrigger("SmokeTrigger");
    }
    
    public void shock()
    {
        animator.SetTrigger("ShockTrigger");
    }

    public void shield()
    {
        animator.SetTrigger("ShieldTrigger");
    }

    public void sleep()
    {
        animator.SetTrigger("SleepTrigger");
    }

    public void unsleep()
    {
        animator.SetTrigger("UnsleepTrigger");
    }
    
    public void slowDown()
    {
        animator.SetTrigger("SlowDownTrigger");
    }

    public void showPointer()
    {
        animator.SetTrigger("PointerTrigger");
    }
    
    /// <summary>
    /// Abandons a drag without a shot. It does the same cleanup as a release, but sets no velocity
    /// and does not call ball.play().
    /// </summary>
    public void resetTouchState()
    {
        if(touched)
        {
            haloAlpha = 1;
            touched = false;

            arrow.transform.localScale = new Vector3(0, 0, 0);

            transform.position = new Vector3(transform.position.x, transform.position.y, -5);
        }
    }
}
