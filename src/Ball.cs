/*
 * Runs a turn-based match in which each side's five pieces are shot at this ball. Start lays out
 * both teams from formations and caches the goals, power-up buttons, animators and sound clips.
 * Update then acts as the turn driver: after a shot (play sets played) or a power use
 * (waitForStability sets waitForStabil) it checks for goals every frame, and once isStable reports
 * every body asleep it either gives the same side its shot or passes the turn, expires powers
 * through removePower and starts AI play. addPower applies a power's effect and removePower undoes
 * it when that side's counter runs out. The goal-bound helpers reflect active goal-size powers and
 * feed goalControl, fieldScore and the AI heuristics, so turnP1, activePowerP1/P2, their timers
 * and the played and waitForStabil flags must change together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.SceneManagement;

/// <summary>
/// Inherits audioSource, FX_SOUND_VOLUME and the FX source registration (addToFXSources /
/// removeFromFXSources) from SoundSource; Start and OnDestroy pair those registration calls.
/// </summary>
public class Ball : SoundSource {
    /// <summary>
    /// Speed of a full-power AI shot (power 3). decideToUsePower also compares goal opening angles
    /// in degrees with this value, so there it acts as a 20 degree threshold.
    /// </summary>
    public const float MAX_VELOCITY = 20;
    /// <summary>
    /// Goals for the Player1-tagged (Red) side, counted when the ball crosses the right goal line;
    /// reaching GameStartSettings.goalLimit ends the match in Update.
    /// </summary>
    int player1Score;
    /// <summary>
    /// Goals for the Player2-tagged (Blue) side, counted when the ball crosses the left goal line.
    /// </summary>
    int player2Score;
    /// <summary>
    /// True while Red is to shoot. Powers, timers, goal targets and AI decisions are all read
    /// relative to it, so flip it only where Update, goalControl and reset already do.
    /// </summary>
    public bool turnP1;
    /// <summary>
    /// Set once either side reaches the goal limit; Update then skips all turn logic, so the win
    /// branch and its rewards run only once.
    /// </summary>
    bool end = false;
    /// <summary>
    /// Filled by Start with Red1 first, so index 0 is always that piece; the power code indexes 0
    /// to 4 and expects exactly five entries.
    /// </summary>
    public List<Player> p1Players = new List<Player>();
    public List<Player> p2Players = new List<Player>();
    /// <summary>
    /// Reset to false on every turn change in Update.
    /// </summary>
    public bool AIPowerUsed { get; private set; }
    /// <summary>
    /// Blocks a second addPower in the same turn. It is not reset when DOUBLE_TROUBLE keeps the
    /// turn, so the extra shot cannot carry another power.
    /// </summary>
    bool powerUsedThisTurn = false;
    /// <summary>
    /// Set by the end and fault whistles so hit and error sounds stay silent; reset clears it
    /// before the start whistle.
    /// </summary>
    bool whistle = false;
    /// <summary>
    /// Ball position at Start. Serves as the field centre for all goal bounds, the kick-off spot in
    /// resetBall and the return spot when a burning piece is touched.
    /// </summary>
    Vector3 playerOriginPos;
    public Vector3 center;
    /// <summary>
    /// AI component found by tag in Start; receives AIBall.play for AI shots plus the commentary
    /// triggers for goals, powers and match start and end.
    /// </summary>
    AIScript AIBall;
    /// <summary>
    /// True from a shot until the board settles. It starts true so that the first settle in Update
    /// opens the match and flips the turn.
    /// </summary>
    bool played = true;
    Vector2 p1S;
    public bool isP1AI;
    public bool isP2AI;
    /// <summary>
    /// Cleared by lockState.
    /// </summary>
    public List<Vector3> p1PlayerStates = new List<Vector3>();
    public List<Vector3> p2PlayerStates = new List<Vector3>();
    Vector2 zeroVector = new Vector2(0, 0);
    /// <summary>
    /// Pieces taken off the field by DODGE_BALL hits or KIDNAPPING; removePower resets, restores
    /// and empties the list when the power that removed them expires.
    /// </summary>
    public List<Player> p1PlayersGone = new List<Player>();
    public List<Player> p2PlayersGone = new List<Player>();
    /// <summary>
    /// Pieces put to sleep by SLEEP; removePower clears their canceled flag, wakes them and empties
    /// the list.
    /// </summary>
    public List<Player> p1PlayersCanceled = new List<Player>();
    public List<Player> p2PlayersCanceled = new List<Player>();
    //Last active power up of player1
    public int activePowerP1;
    //How long active power up will work(number of turn).
    public int activePowerTimeP1;
    //Last active power up of player2
    public int activePowerP2;
    //How long active power up will work(number of turn).
    public int activePowerTimeP2;
    /// <summary>
    /// Lets both waiting phases in Update stop the turn timer only on their first frame; set back
    /// to true once the board is stable.
    /// </summary>
    bool stopTurnOnce = true;
    /// <summary>
    /// Buttons under RedPowersBar; p2Powers holds every other object tagged Power Up. AIPlay reads
    /// the first three of whichever side is in turn.
    /// </summary>
    List<PowerUp> p1Powers = new List<PowerUp>();
    List<PowerUp> p2Powers = new List<PowerUp>();
    /// <summary>
    /// Set 0.1 s after waitForStability starts the simulation; while true, Update waits for a
    /// settle and then gives the turn back to the same side.
    /// </summary>
    bool waitForStabil = false;
    /// <summary>
    /// Lets Update play the AI match-start clip on the first settle only; reset does not set it
    /// again.
    /// </summary>
    bool firstReset = true;
    /// <summary>
    /// With isFirstTurn2, makes a goal from the first shot after each kick-off count as a fault:
    /// the settle that begins play only clears isFirstTurn2, and the settle after the first shot
    /// clears isFirstTurn.
    /// </summary>
    bool isFirstTurn = true;
    bool isFirstTurn2 = true;
    /// <summary>
    /// Real-time bookkeeping per turn: time1 holds the last settle time, worstTime the longest gap
    /// between settles and totalTime their sum, with turns counting them.
    /// </summary>
    float time1, time2, worstTime, totalTime;
    /// <summary>
    /// Border ids returned by engine.addBorder for the three borders around each goal, so
    /// BIGGER_GOAL and SMALLER_GOAL can rescale them later.
    /// </summary>
    int[] leftBorder = new int[3], rightBorder = new int[3];
    /// <summary>
    /// Same ids for the AI engine, which receives an identical border set so both engines agree on
    /// goal size.
    /// </summary>
    int[] AILeftBorder = new int[3], AIRightBorder = new int[3];
    int turns;
    TurnTimeScript turnTime;
    /// <summary>
    /// Loaded from Resources in Start and picked at random on each play; each folder needs at least
    /// one clip, because an empty array would be indexed at 0.
    /// </summary>
    public Object[] ballHitPlayer, ballHitWall, playerHitPlayer;
    public Object errorSound;
    GameObject rightGoal;
    GameObject leftGoal;
    AudioSource backgroundAudioSource;
    Animator backgroundAnimator;
    Animator ballBurnAnimator;
    Animator ballSmokeAnimator;
    Animator ballForceFieldAnimator;
    Animator ballRoyalRoadAnimator;
    Object whistleStart, whistleEnd, whistleFault;
    Object[] crowdWin, crowdGoal, crowdBoo;
    /// <summary>
    /// Looked up by name in Update until each exists; rescaled together by the goal-size powers.
    /// </summary>
    ELVERELPhysicsEngine engine;
    ELVERELPhysicsEngine AIEngine;
    /// <summary>
    /// Index handed back through the PhysicsComponent's rigidBodySavedHandler callback.
    /// </summary>
    public int rigidbodyIndex;

    /// <summary>
    /// Runs once: hides the top banner, shows the bottom one, and builds the match from
    /// GameStartSettings and the scene's tagged objects. It must finish before Update, since Update
    /// relies on the lists, animators and turn timer set here.
    /// </summary>
    void Start () {
        MainMenuScript.topBannerView.Hide ();
        MainMenuScript.bottomBannerView.Show ();
        // A stored 0, or no key at all, means the slide hint is still due.
        var showTutorial = PlayerPrefs.GetInt ("ShowPlayerSlideTutorial", 0) == 0 ? true : false;

        isP1AI = GameStartSettings.isP1AI;
        isP2AI = GameStartSettings.isP2AI;
        addToFXSources ();
        end = false;
        playerOriginPos = transform.position;
        center = playerOriginPos;
        // The human side's chosen formation. The AI side gets a random one from 1 to 13
        // (Random.Range excludes 14), which is why the AI branches below read player2Field.
        Vector3 [] player1Field = Formations.getFormaton (Formations.getFormationIndex ());
        int formationIndex = Random.Range (1, 14);
        Vector3 [] player2Field = Formations.getFormaton (formationIndex);
        GameObject [] list = GameObject.FindGameObjectsWithTag ("Player1");
        // Red1 is added in a first pass so it always sits at index 0 of p1Players. WALL, SLEEP and
        // KIDNAPPING skip index 0 when choosing pieces.
        for (int i = 0; i < list.Length; i++) {
            if (list [i].GetComponent<Player> ().name == "Red1") {
                // The number after "Red" picks the formation slot, e.g. Red3 becomes index 2; a
                // name that is not Red followed by a number makes int.Parse throw.
                int index = int.Parse (list [i].name.Replace ("Red", string.Empty)) - 1;
                p1Players.Add (list [i].GetComponent<Player> ());
                // Only the side in turn can be touched. turnP1 here still holds the field's
                // initial value, false unless set on the component.
                list [i].GetComponent<Player> ().playEnabled = turnP1;
                if (isP1AI) {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (player2Field [index].x, player2Field [index].y, player2Field [index].z));
                } else {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (player1Field [index].x, player1Field [index].y, player1Field [index].z));
                }
                list [i].GetComponent<Player> ().reset ();
            }
        }

        // Second pass adds the other Red pieces in the order FindGameObjectsWithTag returns them.
        for (int i = 0; i < list.Length; i++) {
            if (list [i].GetComponent<Player> ().name != "Red1") {
                int index = int.Parse (list [i].name.Replace ("Red", string.Empty)) - 1;
                p1Players.Add (list [i].GetComponent<Player> ());
                list [i].GetComponent<Player> ().playEnabled = turnP1;
                if (isP1AI) {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (player2Field [index].x, player2Field [index].y, player2Field [index].z));
                } else {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (player1Field [index].x, player1Field [index].y, player1Field [index].z));
                }
                list [i].GetComponent<Player> ().reset ();
            }
        }

        // Same two-pass build for Blue, so Blue1 ends up at index 0 of p2Players.
        list = GameObject.FindGameObjectsWithTag ("Player2");
        for (int i = 0; i < list.Length; i++) {
            if (list [i].GetComponent<Player> ().name == "Blue1") {
                int index = int.Parse (list [i].name.Replace ("Blue", string.Empty)) - 1;
                p2Players.Add (list [i].GetComponent<Player> ());
                list [i].GetComponent<Player> ().playEnabled = !turnP1;
                if (isP2AI) {
                    // Blue mirrors the formation through the field centre by negating x and y and
                    // keeping z, e.g. a slot at (-3, 1, z) becomes (3, -1, z).
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (-player2Field [index].x, -player2Field [index].y, player2Field [index].z));
                } else {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (-player1Field [index].x, -player1Field [index].y, player1Field [index].z));
                }
                list [i].GetComponent<Player> ().reset ();
            }
        }
        for (int i = 0; i < list.Length; i++) {
            if (list [i].GetComponent<Player> ().name != "Blue1") {
                int index = int.Parse (list [i].name.Replace ("Blue", string.Empty)) - 1;
                p2Players.Add (list [i].GetComponent<Player> ());
                list [i].GetComponent<Player> ().playEnabled = !turnP1;
                if (isP2AI) {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (-player2Field [index].x, -player2Field [index].y, player2Field [index].z));
                } else {
                    list [i].GetComponent<Player> ().setStartPosition (new Vector3 (-player1Field [index].x, -player1Field [index].y, player1Field [index].z));
                }
                list [i].GetComponent<Player> ().reset ();
            }
        }
        // Plays the slide hint on one of the five human pieces (Random.Range(0, 5) gives 0 to 4);
        // with both sides human, only Red gets it.
        if (showTutorial) {
            if (!isP1AI) {
                p1Players [Random.Range(0, 5)].GetComponentInChildren<Animator> ().SetTrigger ("SlideTrigger");
            } else if (!isP2AI) {
                p2Players [Random.Range(0, 5)].GetComponentInChildren<Animator> ().SetTrigger ("SlideTrigger");
            }
        }
        // Goals are told apart by object name; both must exist, because the goal-size powers scale
        // them without null checks.
        list = GameObject.FindGameObjectsWithTag ("Goals");
        for (int i = 0; i < list.Length; i++) {
            if (list [i].name == "RightGoal") {
                rightGoal = list [i];
            } else if (list [i].name == "LeftGoal") {
                leftGoal = list [i];
            }

        }
        // Buttons whose parent is named RedPowersBar belong to Player1; every other tagged button
        // goes to Player2.
        list = GameObject.FindGameObjectsWithTag ("Power Up");
        for (int i = 0; i < list.Length; i++) {
            if (list [i].GetComponent<PowerUp> ().transform.parent.name == "RedPowersBar") {
                p1Powers.Add (list [i].GetComponent<PowerUp> ());
            } else {
                p2Powers.Add (list [i].GetComponent<PowerUp> ());
            }
        }

        // Start expects exactly one object tagged AI Ball carrying an AIScript, even in matches
        // with no AI side.
        AIBall = GameObject.FindGameObjectWithTag ("AI Ball").GetComponent<AIScript> ();

        ballHitPlayer = Resources.LoadAll ("Ball Hit Player", typeof(AudioClip));
        ballHitWall = Resources.LoadAll ("Ball Hit Wall", typeof(AudioClip));
        playerHitPlayer = Resources.LoadAll ("Player Hit Player", typeof(AudioClip));
        errorSound = Resources.Load ("error", typeof(AudioClip));
        audioSource = GetComponent<AudioSource> ();
        // Both timestamps start here, so the first settle measures the time from match start.
        time1 = Time.realtimeSinceStartup;
        time2 = Time.realtimeSinceStartup;
        // initializeBall gives the turn timer a reference back to this ball.
        turnTime = GameObject.FindGameObjectWithTag ("Time").GetComponentInChildren<TurnTimeScript> ();
        turnTime.initializeBall (this);

        // Background sprite chosen from Field/1 to Field/5; the same tagged object supplies the
        // animator and audio source used for crowd and goal effects.
        GameObject.FindGameObjectWithTag ("Background").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Field/" + Random.Range(1, 6));
        backgroundAnimator = GameObject.FindGameObjectWithTag ("Background").GetComponent<Animator> ();
        backgroundAudioSource = GameObject.FindGameObjectWithTag ("Background").GetComponent<AudioSource> ();

        whistleStart = Resources.Load ("Whistle/Start", typeof(AudioClip));
        whistleEnd = Resources.Load ("Whistle/End", typeof(AudioClip));
        whistleFault = Resources.Load ("Whistle/Fault", typeof(AudioClip));

        crowdWin = Resources.LoadAll ("Crowd/Win", typeof(AudioClip));
        crowdGoal = Resources.LoadAll ("Crowd/Goal", typeof(AudioClip));
        crowdBoo = Resources.LoadAll ("Crowd/Boo", typeof(AudioClip));
        // Caches the ball's child animators by name. addPower, removePower and OnCollision expect
        // all four to be present.
        Animator[] anims = GetComponentsInChildren<Animator> ();
        for (int i = 0; i < anims.Length; i++) {
            if (anims [i].name == "BurnAnimation") {
                ballBurnAnimator = anims [i];
            } else if (anims [i].name == "ForceFieldAnimation") {
                ballForceFieldAnimator = anims [i];
            } else if (anims [i].name == "RoyalRoadAnimation") {
                ballRoyalRoadAnimator = anims [i];
            } else if (anims [i].name == "SmokeAnimation") {
                ballSmokeAnimator = anims [i];
            }
        }
        // Registers three callbacks: collisionHandler works on raw engine bodies, OnCollision on
        // components for sound and visual effects, and setRigidbodyIndex stores this body's index.
        GetComponent<PhysicsComponent> ().handler = collisionHandler;
        GetComponent<PhysicsComponent>().rigidBodySavedHandler = setRigidbodyIndex;
        GetComponent<PhysicsComponent> ().collisionHandler = OnCollision;
    }

    void setRigidbodyIndex(int index){
        rigidbodyIndex = index;
    }

    /// <summary>
    /// Undoes the banner swap made in Start and removes this source from FX volume handling.
    /// </summary>
    void OnDestroy () {
        MainMenuScript.topBannerView.Show ();
        MainMenuScript.bottomBannerView.Hide ();
        removeFromFXSources ();
    }

    /// <summary>
    /// Per-frame match driver. The order matters: borders first, then the win check, then at most
    /// one of the two waiting phases, so a finished match never enters turn logic again.
    /// </summary>
    void Update () {
        // The engines may not exist yet when Start runs, so each frame retries until getEngine
        // returns one; borders are added exactly once per engine because the field is then
        // non-null.
        if (engine == null) {
            if ((engine = ELVERELPhysicsEngine.getEngine("MainEngine")) != null) {
                // The first two borders are not stored, since no power rescales them. The three
                // stored per side are the ones that the goal-size powers scale.
                engine.addBorder (new Vector2 (0, -7), 5, 18);
                engine.addBorder (new Vector2 (0, 7), 5, 18);
                leftBorder [0] = engine.addBorder (new Vector2 (-8.85f, 7), 11.2f, 4);
                leftBorder [1] = engine.addBorder (new Vector2 (-8.8f, -7), 11.2f, 4);
                leftBorder [2] = engine.addBorder (new Vector2 (-8.85f, 0), 9, 2.5f);
                rightBorder [0] = engine.addBorder (new Vector2 (8.85f, 7), 11.2f, 4);
                rightBorder [1] = engine.addBorder (new Vector2 (8.8f, -7), 11.2f, 4);
                rightBorder [2] = engine.addBorder (new Vector2 (8.85f, 0), 9, 2.5f);
            }
        }
        // The AI engine gets the same borders as the main engine, so both engines see the same
        // field.
        if (AIEngine == null) {
            if ((AIEngine = ELVERELPhysicsEngine.getEngine("AIEngine")) != null) {
                AIEngine.addBorder (new Vector2 (0, -7), 5, 18);
                AIEngine.addBorder (new Vector2 (0, 7), 5, 18);
                AILeftBorder [0] = AIEngine.addBorder (new Vector2 (-8.85f, 7), 11.2f, 4);
                AILeftBorder [1] = AIEngine.addBorder (new Vector2 (-8.8f, -7), 11.2f, 4);
                AILeftBorder [2] = AIEngine.addBorder (new Vector2 (-8.85f, 0), 9, 2.5f);
                AIRightBorder [0] = AIEngine.addBorder (new Vector2 (8.85f, 7), 11.2f, 4);
                AIRightBorder [1] = AIEngine.addBorder (new Vector2 (8.8f, -7), 11.2f, 4);
                AIRightBorder [2] = AIEngine.addBorder (new Vector2 (8.85f, 0), 9, 2.5f);
            }
        }
        if (!end) {
            // Blue's count is checked first, so if both had reached the limit in the same frame,
            // Blue's win branch would run.
            if ((GameStartSettings.goalLimit <= player2Score) && !end) {
                PlayWhistleEnd ();
                backgroundAnimator.SetTrigger ("BlueWinTrigger");
                StartCoroutine (waitThenQuit ());
                end = true;
                // Human Red lost to the AI: crowd boo, AI celebration, and a loss recorded with
                // both final goal counts under the AI level.
                if (!isP1AI && isP2AI) {
                    PlayCrowdBoo ();
                    AIBall.PlayMatchWon ();
                    GameData.increaseLoses (GameStartSettings.AILevel);
                    GameData.increaseGoalsScored (GameStartSettings.AILevel, player1Score);
                    GameData.increaseGoalsConceded (GameStartSettings.AILevel, player2Score);
                }
                // AI Red lost to human Blue: award gold of AILevel * goalLimit * 50, e.g. level 2
                // with a limit of 5 gives 500, and record a win.
                if (isP1AI && !isP2AI) {
                    PlayCrowdWin ();
                    AIBall.PlayMatchLost ();
                    GameData.changeGoldValue (GameStartSettings.AILevel * GameStartSettings.goalLimit * 50);
                    GameData.increaseWins (GameStartSettings.AILevel);
                    GameData.increaseGoalsScored (GameStartSettings.AILevel, player1Score);
                    GameData.increaseGoalsConceded (GameStartSettings.AILevel, player2Score);
                }
            } else if ((GameStartSettings.goalLimit <= player1Score) && !end) {
                backgroundAnimator.SetTrigger ("RedWinTrigger");
                PlayWhistleEnd ();
                end = true;
                // Playing for a power raises its stored state by one on any Red win, whoever is
                // AI; waitThenQuit reports it as unlocked once that state is 3 or more.
                if (GameStartSettings.playForPower) {
                    GameData.setPowerUpState (GameStartSettings.powerToGain, GameData.getPowerUpState (GameStartSettings.powerToGain) + 1);
                }
                // Human Red beat the AI: same gold formula as above, e.g. level 3 with a limit of
                // 3 gives 450.
                if (!isP1AI && isP2AI) {
                    PlayCrowdWin ();
                    AIBall.PlayMatchLost ();
                    GameData.changeGoldValue (GameStartSettings.AILevel * GameStartSettings.goalLimit * 50);
                    GameData.increaseWins (GameStartSettings.AILevel);
                    GameData.increaseGoalsScored (GameStartSettings.AILevel, player1Score);
                    GameData.increaseGoalsConceded (GameStartSettings.AILevel, player2Score);
                }
                if (isP1AI && !isP2AI) {
                    PlayCrowdBoo ();
                    AIBall.PlayMatchWon ();
                    GameData.increaseLoses (GameStartSettings.AILevel);
                    GameData.increaseGoalsScored (GameStartSettings.AILevel, player1Score);
                    GameData.increaseGoalsConceded (GameStartSettings.AILevel, player2Score);
                }
                StartCoroutine (waitThenQuit ());
            } else if (waitForStabil) {
                // Power effects such as SCRAMBLE move pieces, so goals are still checked while
                // everything settles.
                goalControl ();
                if (stopTurnOnce) {
                    turnTime.stopTurn ();
                    stopTurnOnce = false;
                }
                // Once everything sleeps, the timer resumes and the pieces go back to the side in
                // turn.
                if (isStable ()) {
                    stopTurnOnce = true;
                    turnTime.resumeTurn ();
                    foreach (Player p in p1Players) {
                        p.playEnabled = turnP1;
                    }
                    foreach (Player p in p2Players) {
                        p.playEnabled = !turnP1;
                    }
                    waitForStabil = false;
                    if (turnP1) {
                        // MIND_CONTROL lets the owner also move the opponent's pieces for this
                        // shot.
                        if (activePowerP1 == PowerInfo.MIND_CONTROL) {
                            foreach (Player p in p2Players) {
                                p.playEnabled = true;
                            }
                        }
                        // These three are cleared as soon as the board settles after they are
                        // played, so any code reading activePowerP1 stops seeing them from here
                        // on. The later removePower call then finds NOTHING and has no effect to
                        // undo.
                        if (activePowerP1 == PowerInfo.ROYAL_ROAD || activePowerP1 == PowerInfo.MEXICAN_WALL || activePowerP1 == PowerInfo.BERLIN_WALL) {
                            activePowerP1 = PowerInfo.NOTHING;
                        }
                        // AIPlay runs again after each power settles; a second addPower in the
                        // same turn returns false because powerUsedThisTurn is set.
                        if (isP1AI) {
                            AIPlay ();
                        }
                    } else {
                        if (activePowerP2 == PowerInfo.MIND_CONTROL) {
                            foreach (Player p in p1Players) {
                                p.playEnabled = true;
                            }
                        }
                        if (activePowerP2 == PowerInfo.ROYAL_ROAD || activePowerP2 == PowerInfo.MEXICAN_WALL || activePowerP2 == PowerInfo.BERLIN_WALL) {
                            activePowerP2 = PowerInfo.NOTHING;
                        }
                        if (isP2AI) {
                            AIPlay ();
                        }
                    }
                }
            } else if (played) {
                goalControl ();
                if (stopTurnOnce) {
                    turnTime.stopTurn ();
                    stopTurnOnce = false;
                }
                if (isStable ()) {
                    stopTurnOnce = true;
                    // Only the very first settle of the match plays the AI start clip; later
                    // kick-offs don't.
                    if (firstReset) {
                        firstReset = false;
                        if (isP1AI || isP2AI) {
                            AIBall.PlayMatchStart ();
                        }
                    }
                    // DOUBLE_TROUBLE keeps the turn with its owner: powerUsedThisTurn stays set
                    // and turnP1 does not flip. removePower below then counts its timer of 1 down
                    // to 0 and clears it, so the owner shoots once more and the following settle
                    // passes the turn as usual.
                    if ((turnP1 && activePowerP1 != PowerInfo.DOUBLE_TROUBLE) || (!turnP1 && activePowerP2 != PowerInfo.DOUBLE_TROUBLE)) {
                        powerUsedThisTurn = false;
                    }
                    AIPowerUsed = false;
                    // The first settle after a kick-off only clears isFirstTurn2; the next settle
                    // clears isFirstTurn, so goalControl treats the first real shot as the opening
                    // one.
                    if (!isFirstTurn2) {
                        isFirstTurn = false;
                    } 
                    isFirstTurn2 = false;
                    if ((turnP1 && activePowerP1 != PowerInfo.DOUBLE_TROUBLE) || (!turnP1 && activePowerP2 != PowerInfo.DOUBLE_TROUBLE)) {
                        // Normal turn change. With turnP1 starting false, the first settle of the
                        // match gives Red the first shot; after a goal, the side that goalControl
                        // set is flipped here, so the other side kicks off.
                        turnP1 = !turnP1;
                    }
                    foreach (Player p in p1Players) {
                        p.playEnabled = turnP1;
                    }
                    foreach (Player p in p2Players) {
                        p.playEnabled = !turnP1;
                    }
                    // Clearing played lets addPower accept a power during the new turn and keeps
                    // this phase from running again.
                    played = false;
                    // Runs after the flip, so it counts down, and may undo, the power of the side
                    // now to play. Each side's timer therefore drops once per start of its own
                    // turn.
                    removePower ();
                    // Real time between settles, e.g. settles at 10.0 s and 13.5 s add 3.5 to
                    // totalTime and raise worstTime if it was lower.
                    time2 = Time.realtimeSinceStartup;
                    float time3 = time2 - time1;
                    time1 = time2;
                    if (time3 > worstTime) {
                        worstTime = time3;
                    }
                    totalTime += time3;
                    turns++;
                    turnTime.startTurn ();
                    // The opponent's BURNING_MAN and HOLD_THE_LINE act during this side's turn, so
                    // the opponent's pieces catch fire or get shielded as the turn starts.
                    if (turnP1) {
                        if (activePowerP2 == PowerInfo.BURNING_MAN) {
                            for (int i = 0; i < 5; i++) {
                                p2Players[i].startFire();
                            }
                        } else if (activePowerP2 == PowerInfo.HOLD_THE_LINE) {
                            for (int i = 0; i < 5; i++) {
                                p2Players[i].shield();
                            }
                        }
                        // The owner's own BURNING_MAN, cast with 2, has 1 left after removePower
                        // above, so its flames stop during the owner's turn and restart at the
                        // opponent's next turn start.
                        if (activePowerP1 == PowerInfo.BURNING_MAN && activePowerTimeP1 == 1) {
                            for (int i = 0; i < 5; i++) {
                                p1Players[i].stopFire();
                            }
                        }
                        // waitForStability locks all pieces, runs the simulation and after 0.1 s
                        // enters the power-wait phase. That phase re-enables the side in turn and
                        // calls AIPlay for an AI side.
                        StartCoroutine (waitForStability ());
                    } else {
                        // Mirror of the block above for Blue's turn.
                        if (activePowerP1 == PowerInfo.BURNING_MAN) {
                            for (int i = 0; i < 5; i++) {
                                p1Players[i].startFire();
                            }
                        } else if (activePowerP1 == PowerInfo.HOLD_THE_LINE) {
                            for (int i = 0; i < 5; i++) {
                                p1Players[i].shield();
                            }
                        }
                        if (activePowerP2 == PowerInfo.BURNING_MAN && activePowerTimeP2 == 1) {
                            for (int i = 0; i < 5; i++) {
                                p2Players[i].stopFire();
                            }
                        }
                        StartCoroutine (waitForStability ());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the ball against both goal mouths using the current power-adjusted bounds. A crossing
    /// more than 0.1 past the goal line and strictly between the posts counts; on the first shot
    /// after a kick-off it triggers the fault whistle and crowd boo instead of a goal.
    /// </summary>
    void goalControl () {
        Vector2 ballPos = transform.position;
        // Right goal, scored by Red. With origin (0, 0) and no goal power, this needs x > 6.8 and
        // -1.5 < y < 1.5.
        if ((ballPos.x > rightGoalUpperBoundVector().x + 0.1f) &&
            ballPos.y < rightGoalUpperBoundVector ().y && ballPos.y > rightGoalLowerBoundVector ().y) {
            if (!isFirstTurn) {
                player1Score++;
                GameObject.FindGameObjectWithTag ("Score P1").GetComponent<TextMesh> ().text = player1Score + string.Empty;
                backgroundAnimator.SetTrigger ("GoalTrigger");
                if (!isP1AI) {
                    PlayCrowdGoal ();
                } else {
                    PlayCrowdBoo ();
                }
                // The side in turn picks the AI commentary: with turnP1, Red shot it in; otherwise
                // Blue put it into the right goal itself.
                if (turnP1) {
                    if (isP1AI) {
                        AIBall.PlayGoalScored ();
                    } else if (isP2AI) {
                        AIBall.PlayGoalConceded ();
                    }
                } else {
                    if (isP1AI) {
                        AIBall.PlaySelfScore ();
                    } else if (isP2AI) {
                        AIBall.PlaySelfConcede ();
                    }
                }
            } else {
                backgroundAnimator.SetTrigger ("FaultTrigger");
                PlayCrowdBoo ();
                PlayWhistleFault ();
            }
            // Red's goal or fault sets turnP1 to true; the settle after reset flips it, so Blue
            // kicks off.
            turnP1 = true;
            // At the goal limit no reset is scheduled, because Update ends the match instead.
            if (player1Score < GameStartSettings.goalLimit) {
                StartCoroutine (waitThenReset ());
            }
            // Later frames skip the played phase until reset calls play again.
            played = false;
        }
        // Left goal, scored by Blue; mirrors the branch above, with x < -6.8 when the origin is
        // (0, 0).
        if ((ballPos.x < leftGoalUpperBoundVector().x - 0.1f) &&
            ballPos.y < leftGoalUpperBoundVector ().y && ballPos.y > leftGoalLowerBoundVector ().y) {
            if (!isFirstTurn) {
                player2Score++;
                GameObject.FindGameObjectWithTag ("Score P2").GetComponent<TextMesh> ().text = player2Score + string.Empty;
                backgroundAnimator.SetTrigger ("GoalTrigger");
                if (!isP2AI) {
                    PlayCrowdGoal ();
                } else {
                    PlayCrowdBoo ();
                }
                if (turnP1) {
                    if (isP1AI) {
                        AIBall.PlaySelfConcede ();
                    } else if (isP2AI) {
                        AIBall.PlaySelfScore ();
                    }
                } else {
                    if (isP1AI) {
                        AIBall.PlayGoalConceded ();
                    } else if (isP2AI) {
                        AIBall.PlayGoalScored ();
                    }
                }
            } else {
                backgroundAnimator.SetTrigger ("FaultTrigger");
                PlayCrowdBoo ();
                PlayWhistleFault ();
            }
            // Blue's goal or fault sets turnP1 to false, so Red kicks off after the next settle.
            turnP1 = false;
            if (player2Score < GameStartSettings.goalLimit) {
                StartCoroutine (waitThenReset ());
            }
            played = false;
        }
    }

    /// <summary>
    /// Applies power powerNo for the side in turn and returns whether it was accepted. It is
    /// refused after a power this turn, during a shot, while waiting after a power, or while that
    /// side still has a power active. Each case sets the side's timer, which removePower counts
    /// down at each start of that side's turn: 1 expires at its next turn, 2 one turn later.
    /// </summary>
    public bool addPower (int powerNo) {
        if (powerUsedThisTurn || played || waitForStabil) {
            return false;
        }
        // Used by SLEEP and KIDNAPPING. Next(1, 5) yields 1 to 4, so the piece at index 0 is never
        // picked.
        System.Random rand = new System.Random ();
        // The power is stored before its effect runs, so the goal-bound helpers and both collision
        // handlers see it at once.
        if (turnP1) {
            if (activePowerP1 != PowerInfo.NOTHING) {
                return false;
            } else {
                activePowerP1 = powerNo;
            }
        } else {
            if (activePowerP2 != PowerInfo.NOTHING) {
                return false;
            } else {
                activePowerP2 = powerNo;
            }
        }
        switch (powerNo) {
            // Kicks each of the five opponent pieces at speed 15 in a random direction of 0 to 359
            // whole degrees.
            case PowerInfo.SCRAMBLE:
                //Someone should take random directions.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].GetComponent<PhysicsComponent> ().changeVelocity (Quaternion.Euler (0, 0, Random.Range (0, 360)) * (Vector3.up * 15f));
                    }
                } else {
                    activePowerTimeP2 = 1;
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].GetComponent<PhysicsComponent> ().changeVelocity (Quaternion.Euler (0, 0, Random.Range (0, 360)) * (Vector3.up * 15f));
                    }
                }
                backgroundAnimator.SetTrigger ("ScrambleTrigger");
                break;
            // Starts the ball's burn animation. While it is active, each opponent piece the ball
            // touches is halted and disabled by collisionHandler and kidnapped by OnCollision
            // until the power expires.
            case PowerInfo.DODGE_BALL:
                //Kidnapper -> Someone should go next turn.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                ballBurnAnimator.SetTrigger ("Start");
                break;
            // Scales the owner's pieces by 1.5 in x and y, radius by 1.5 and mass by 2.25 (1.5
            // squared); removePower divides by the same factors two own turns later.
            case PowerInfo.SUMO:
                //Big enlarges size. Bounce more. Bounce rigidbody less.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].transform.localScale = new Vector3 (p1Players [i].transform.localScale.x * 1.5f, p1Players [i].transform.localScale.y * 1.5f, p1Players [i].transform.localScale.z);
                        p1Players [i].GetComponent<PhysicsComponent> ().radius *= 1.5f;
                        p1Players [i].GetComponent<PhysicsComponent> ().mass *= 2.25f;
                        p1Players [i].smoke ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].transform.localScale = new Vector3 (p2Players [i].transform.localScale.x * 1.5f, p2Players [i].transform.localScale.y * 1.5f, p2Players [i].transform.localScale.z);
                        p2Players [i].GetComponent<PhysicsComponent> ().radius *= 1.5f;
                        p2Players [i].GetComponent<PhysicsComponent> ().mass *= 2.25f;
                        p2Players [i].smoke ();
                    }
                }
                break;
            // Moves the two own pieces (index 0 excluded) nearest the own goal's centre to stand
            // in front of that goal, turned toward the ball, and stops them.
            case PowerInfo.WALL:
                //Hawk -> 2 goalkeepers
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                // The own goal is the left one for Red and the right one for Blue. z = -5 puts b,
                // and so the moved pieces, at that depth.
                Vector3 b1 = turnP1 ? leftGoalLowerBoundVector () : rightGoalLowerBoundVector ();
                Vector3 b2 = turnP1 ? leftGoalUpperBoundVector () : rightGoalUpperBoundVector ();
                b1.z = -5;
                b2.z = -5;
                Vector3 b = (b1 + b2) / 2;
                float[] distances = new float[4];
                int[] indexes = new int[4];
                // Collects the distances for indexes 1 to 4 and sorts them in ascending order with
                // pairwise swaps, keeping indexes aligned, so indexes[0] and indexes[1] are the
                // two nearest.
                for (int i = 1; i < 5; i++) {
                    distances [i - 1] = Vector3.Distance (b, turnP1 ? p1Players [i].transform.position : p2Players [i].transform.position);
                    indexes [i - 1] = i;
                }
                for (int i = 0; i < 4; i++) {
                    for (int j = i + 1; j < 4; j++) {
                        if (distances [j] < distances [i]) {
                            float t = distances [j];
                            distances [j] = distances [i];
                            distances [i] = t;
                            int z = indexes [j];
                            indexes [j] = indexes [i];
                            indexes [i] = z;
                        }
                    }
                }

                if (turnP1) {
                    // Unsigned angle from +x to the ball as seen from the goal centre, made
                    // negative when the ball is below the field centre, so the rotation turns the
                    // pair toward the ball.
                    float angle = Vector3.Angle (Vector3.right, transform.position - b);
                    if (transform.position.y < playerOriginPos.y) {
                        angle = -angle;
                    }
                    // (b + b1 + b) / 3 lies a third of the way from the goal centre toward the
                    // lower post; adding 2 along x and rotating about b puts the piece in front of
                    // the goal. E.g. b = (-6.7, 0, -5), b1 = (-6.7, -1.5, -5) and the ball
                    // straight to the right give (-4.7, -0.5, -5). The second piece uses the upper
                    // post.
                    p1Players [indexes[0]].transform.position = Quaternion.Euler (0, 0, angle) * ((b + b1 + b) / 3 + Vector3.right * 2 - b) + b;
                    p1Players [indexes[0]].smoke ();
                    p1Players [indexes[0]].GetComponent<PhysicsComponent> ().changeVelocity (Vector2.zero);
                    p1Players [indexes[1]].transform.position = Quaternion.Euler (0, 0, angle) * ((b + b2 + b) / 3 + Vector3.right * 2 - b) + b;
                    p1Players [indexes[1]].smoke ();
                    p1Players [indexes[1]].GetComponent<PhysicsComponent> ().changeVelocity (Vector2.zero);
                } else {
                    // For the right goal the ball lies to its left, so the angle is near ±180
                    // degrees and the rotation turns the +2 x offset toward the field.
                    float angle = Vector3.Angle (Vector3.right, transform.position - b);
                    if (transform.position.y < playerOriginPos.y) {
                        angle = -angle;
                    }
                    p2Players [indexes[0]].transform.position = Quaternion.Euler (0, 0, angle) * ((b + b1 + b) / 3 + Vector3.right * 2 - b) + b;
                    p2Players [indexes[0]].smoke ();
                    p2Players [indexes[0]].GetComponent<PhysicsComponent> ().changeVelocity (Vector2.zero);
                    p2Players [indexes[1]].transform.position = Quaternion.Euler (0, 0, angle) * ((b + b2 + b) / 3 + Vector3.right * 2 - b) + b;
                    p2Players [indexes[1]].smoke ();
                    p2Players [indexes[1]].GetComponent<PhysicsComponent> ().changeVelocity (Vector2.zero);
                }
                break;
            // Sends each own piece back to its start position with a smoke effect; nothing needs
            // undoing later.
            case PowerInfo.REGROUP:
                //Scatter -> Everybody comes at next turn and all powerups are canceled.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].reset ();
                        p1Players [i].smoke ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].reset ();
                        p2Players [i].smoke ();
                    }
                }
                break;
            // Calls slowDown on each opponent piece and clears its rotation. While it is active,
            // AI shots by that opponent are also divided by 2.5.
            case PowerInfo.SLOW_DOWN:
                //Snail -> Everybody can only roll. Cancel all powers that can be used on those that cant be used.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                if (!turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].slowDown ();
                        p1Players [i].transform.rotation = new Quaternion ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].slowDown ();
                        p2Players [i].transform.rotation = new Quaternion ();
                    }
                }
                break;
            // Opponent pieces shrink by 1.5 in x, y and radius and their mass is divided by 2.25;
            // removePower multiplies them back when the owner's timer runs out.
            case PowerInfo.HALFLING:
                //Light -> Everybody have lower mass at next turn.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].transform.localScale = new Vector3 (p2Players [i].transform.localScale.x / 1.5f, p2Players [i].transform.localScale.y / 1.5f, p2Players [i].transform.localScale.z);
                        p2Players [i].GetComponent<PhysicsComponent> ().radius /= 1.5f;
                        p2Players [i].GetComponent<PhysicsComponent> ().mass /= 2.25f;
                        p2Players [i].smoke ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].transform.localScale = new Vector3 (p1Players [i].transform.localScale.x / 1.5f, p1Players [i].transform.localScale.y / 1.5f, p1Players [i].transform.localScale.z);
                        p1Players [i].GetComponent<PhysicsComponent> ().radius /= 1.5f;
                        p1Players [i].GetComponent<PhysicsComponent> ().mass /= 2.25f;
                        p1Players [i].smoke ();
                    }
                }
                break;
            // Only the ball's force-field animation starts here; removePower stops it one own turn
            // later.
            case PowerInfo.FORCE_FIELD:
                //Kamikaze
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                ballForceFieldAnimator.SetTrigger ("Start");
                break;
            // MEXICAN_WALL and BERLIN_WALL only set the active power and a background trigger
            // here; Update clears them as soon as the board settles.
            case PowerInfo.MEXICAN_WALL:
                //Dolphin -> Ball gets an imaginary wall.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                backgroundAnimator.SetTrigger ("WallTrigger");
                break;
            case PowerInfo.BERLIN_WALL:
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                backgroundAnimator.SetTrigger ("WallTrigger");
                //Owl -> Ball gets an imaginary wall.
                break;
            // Widens the goal the owner scores into (right for Red, left for Blue) by 1.5 in y and
            // rescales its three stored borders in both engines. The bound helpers add 0.5 to the
            // post factor while it is active.
            case PowerInfo.BIGGER_GOAL:
                //Ghost -> Goal going bigger.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                if (turnP1) {
                    rightGoal.transform.localScale = new Vector3 (rightGoal.transform.localScale.x, rightGoal.transform.localScale.y * 1.5f, rightGoal.transform.localScale.z);
                    engine.changeBorderScale (rightBorder [0], 1, 1.5f);
                    engine.changeBorderScale (rightBorder [1], 1, 1.5f);
                    engine.changeBorderScale (rightBorder [2], 1, 1.5f);
                    AIEngine.changeBorderScale (AIRightBorder [0], 1, 1.5f);
                    AIEngine.changeBorderScale (AIRightBorder [1], 1, 1.5f);
                    AIEngine.changeBorderScale (AIRightBorder [2], 1, 1.5f);
                    rightGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                } else {
                    leftGoal.transform.localScale = new Vector3 (leftGoal.transform.localScale.x, leftGoal.transform.localScale.y * 1.5f, leftGoal.transform.localScale.z);
                    engine.changeBorderScale (leftBorder [0], 1, 1.5f);
                    engine.changeBorderScale (leftBorder [1], 1, 1.5f);
                    engine.changeBorderScale (leftBorder [2], 1, 1.5f);
                    AIEngine.changeBorderScale (AILeftBorder [0], 1, 1.5f);
                    AIEngine.changeBorderScale (AILeftBorder [1], 1, 1.5f);
                    AIEngine.changeBorderScale (AILeftBorder [2], 1, 1.5f);
                    leftGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                }
                break;
            // No immediate effect. Update sets the owner's pieces on fire at the opponent's turn
            // starts, and both collision handlers send the ball back to its origin when it touches
            // them during that turn.
            case PowerInfo.BURNING_MAN:
                //Dragon -> While used, ball burns all players.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                break;
            // No immediate effect; Update shields the owner's pieces at the opponent's next turn
            // start.
            case PowerInfo.HOLD_THE_LINE:
                //Conch -> Your all players get shield.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                break;
            // Shrinks the owner's own goal (left for Red, right for Blue) to 1/1.5 of its y scale
            // on screen and in both engines; removePower sets it back.
            case PowerInfo.SMALLER_GOAL:
                //Wyvern -> Your opponent goal shrinks.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                if (turnP1) {
                    leftGoal.transform.localScale = new Vector3 (leftGoal.transform.localScale.x, leftGoal.transform.localScale.y / 1.5f, leftGoal.transform.localScale.z);
                    engine.changeBorderScale (leftBorder [0], 1, 1f / 1.5f);
                    engine.changeBorderScale (leftBorder [1], 1, 1f / 1.5f);
                    engine.changeBorderScale (leftBorder [2], 1, 1f / 1.5f);
                    AIEngine.changeBorderScale (AILeftBorder [0], 1, 1f / 1.5f);
                    AIEngine.changeBorderScale (AILeftBorder [1], 1, 1f / 1.5f);
                    AIEngine.changeBorderScale (AILeftBorder [2], 1, 1f / 1.5f);
                    leftGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                } else {
                    rightGoal.transform.localScale = new Vector3 (rightGoal.transform.localScale.x, rightGoal.transform.localScale.y / 1.5f, rightGoal.transform.localScale.z);
                    engine.changeBorderScale (rightBorder [0], 1, 1f / 1.5f);
                    engine.changeBorderScale (rightBorder [1], 1, 1f / 1.5f);
                    engine.changeBorderScale (rightBorder [2], 1, 1f / 1.5f);
                    AIEngine.changeBorderScale (AIRightBorder [0], 1, 1f / 1.5f);
                    AIEngine.changeBorderScale (AIRightBorder [1], 1, 1f / 1.5f);
                    AIEngine.changeBorderScale (AIRightBorder [2], 1, 1f / 1.5f);
                    rightGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                }
                break;
            // Only a trigger here; the extra shot comes from Update, which does not flip the turn
            // while this is active.
            case PowerInfo.DOUBLE_TROUBLE:
                //Gemini -> Goals count double.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                backgroundAnimator.SetTrigger ("X2Trigger");
                break;
            // Picks two different opponent indexes from 1 to 4, marks them canceled and puts them
            // to sleep until removePower wakes them one own turn later.
            case PowerInfo.SLEEP:
                //Two-Headed -> 2 Player setout.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                // Redraws id2 until it differs from id1; with four choices, each draw matches with
                // a chance of 1 in 4.
                int id1 = rand.Next (1, 5);
                int id2 = rand.Next (1, 5);
                while (id1 == id2) {
                    id2 = rand.Next (1, 5);
                }
                if (turnP1) {
                    p2PlayersCanceled.Add (p2Players [id1]);
                    p2PlayersCanceled.Add (p2Players [id2]);
                    p2Players [id1].canceled = true;
                    p2Players [id2].canceled = true;
                    p2Players [id1].sleep ();
                    p2Players [id2].sleep ();
                } else {
                    p1PlayersCanceled.Add (p1Players [id1]);
                    p1PlayersCanceled.Add (p1Players [id2]);
                    p1Players [id1].canceled = true;
                    p1Players [id2].canceled = true;
                    p1Players [id1].sleep ();
                    p1Players [id2].sleep ();
                }
                break;
            // Removes one random opponent piece (index 1 to 4) until the power expires two own
            // turns later.
            case PowerInfo.KIDNAPPING:
                //Win.
                if (turnP1) {
                    activePowerTimeP1 = 2;
                } else {
                    activePowerTimeP2 = 2;
                }
                int id = rand.Next (1, 5);
                if (turnP1) {
                    p2PlayersGone.Add (p2Players [id]);
                    p2Players [id].kidnap ();
                } else {
                    p1PlayersGone.Add (p1Players [id]);
                    p1Players [id].kidnap ();
                }
                break;
            // Enables and shocks all opponent pieces so the owner can shoot with them; the
            // power-wait phase in Update enables them again after the power settles.
            case PowerInfo.MIND_CONTROL:
                //Z -> Play both players.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].playEnabled = true;
                        p2Players [i].shock ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].playEnabled = true;
                        p1Players [i].shock ();
                    }
                }
                break;
            // Only the side's active power and a background trigger are set here.
            case PowerInfo.TIME_UP:
                //Peace -> Gain more turn time.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                backgroundAnimator.SetTrigger ("TimeUpTrigger");
                break;
            // Clears the ball's rotation and starts its animation; like the wall powers, Update
            // drops it when the board settles.
            case PowerInfo.ROYAL_ROAD:
                //Imp -> Play strongly.
                if (turnP1) {
                    activePowerTimeP1 = 1;
                } else {
                    activePowerTimeP2 = 1;
                }
                transform.rotation = new Quaternion ();
                ballRoyalRoadAnimator.SetTrigger ("Start");
                break;
        }
        // Stock is charged only when a human side uses a power in a match against the AI; AI uses
        // and two-human matches leave it unchanged.
        if ((turnP1 && !isP1AI) || (!turnP1 && !isP2AI)) {
            if (isP2AI || isP1AI) {
                GameData.decreasePowerCount (powerNo);
            }
        }
        powerUsedThisTurn = true;
        // Starts the power-wait phase; Update gives the same side its shot once everything is
        // still again.
        StartCoroutine (waitForStability ());

        return true;
    }

    /// <summary>
    /// Counts down the timer of the side in turn and, when it reaches 0 or below, clears that
    /// side's power and undoes its effect. It must run with turnP1 on the power's owner, since
    /// every undo branch reads turnP1 to pick the side; e.g. a timer of 2 returns early on the
    /// first call and undoes on the second.
    /// </summary>
    void removePower () {
        // Read before the timer check, so the switch below still knows which effect to undo after
        // the field is cleared.
        int power = turnP1 ? activePowerP1 : activePowerP2;
        if (turnP1) {
            if ((--activePowerTimeP1) <= 0) {
                activePowerP1 = PowerInfo.NOTHING;
            } else {
                return;
            }
        } else {
            if ((--activePowerTimeP2) <= 0) {
                activePowerP2 = PowerInfo.NOTHING;
            } else {
                return;
            }
        }

        // Cases with nothing to restore just break; the others reverse what addPower did.
        switch (power) {
            case PowerInfo.SCRAMBLE:
                //Scramble -> Nothing.
                break;
            // Stops the burn animation and returns every piece the ball took during the power,
            // resetting each to its start position.
            case PowerInfo.DODGE_BALL:
                //Kidnapper -> Someone appears.
                ballBurnAnimator.SetTrigger ("Stop");
                if (turnP1) {
                    for (int i = 0; i < p2PlayersGone.Count; i++) {
                        p2PlayersGone [i].reset ();
                        p2PlayersGone [i].unkidnap ();
                    }
                    p2PlayersGone.Clear ();
                } else {
                    for (int i = 0; i < p1PlayersGone.Count; i++) {
                        p1PlayersGone [i].reset ();
                        p1PlayersGone [i].unkidnap ();
                    }
                    p1PlayersGone.Clear ();
                }
                break;
            // Exact inverse of addPower's SUMO: divide scale and radius by 1.5 and mass by 2.25.
            case PowerInfo.SUMO:
                //Big -> Players get smaller.
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].transform.localScale = new Vector3 (p1Players [i].transform.localScale.x / 1.5f, p1Players [i].transform.localScale.y / 1.5f, p1Players [i].transform.localScale.z);
                        p1Players [i].GetComponent<PhysicsComponent> ().radius /= 1.5f;
                        p1Players [i].GetComponent<PhysicsComponent> ().mass /= 2.25f;
                        p1Players [i].smoke ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].transform.localScale = new Vector3 (p2Players [i].transform.localScale.x / 1.5f, p2Players [i].transform.localScale.y / 1.5f, p2Players [i].transform.localScale.z);
                        p2Players [i].GetComponent<PhysicsComponent> ().radius /= 1.5f;
                        p2Players [i].GetComponent<PhysicsComponent> ().mass /= 2.25f;
                        p2Players [i].smoke ();
                    }
                }
                break;
            case PowerInfo.WALL:
                //Hawk -> Nothing.
                break;
            case PowerInfo.REGROUP:
                //Scatter -> Nothing.
                break;
            case PowerInfo.SLOW_DOWN:
                //Snail -> Nothing.
                break;
            // Exact inverse of addPower's HALFLING on the opponent's pieces.
            case PowerInfo.HALFLING:
                //Light -> Players get normal.
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].transform.localScale = new Vector3 (p2Players [i].transform.localScale.x * 1.5f, p2Players [i].transform.localScale.y * 1.5f, p2Players [i].transform.localScale.z);
                        p2Players [i].GetComponent<PhysicsComponent> ().radius *= 1.5f;
                        p2Players [i].GetComponent<PhysicsComponent> ().mass *= 2.25f;
                        p2Players [i].smoke ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].transform.localScale = new Vector3 (p1Players [i].transform.localScale.x * 1.5f, p1Players [i].transform.localScale.y * 1.5f, p1Players [i].transform.localScale.z);
                        p1Players [i].GetComponent<PhysicsComponent> ().radius *= 1.5f;
                        p1Players [i].GetComponent<PhysicsComponent> ().mass *= 2.25f;
                        p1Players [i].smoke ();
                    }
                }
                break;
            case PowerInfo.FORCE_FIELD:
                //Kamikaze -> Force field stops.
                ballForceFieldAnimator.SetTrigger ("Stop");
                break;
            case PowerInfo.MEXICAN_WALL:
                //Dolphin -> Nothing.
                break;
            case PowerInfo.BERLIN_WALL:
                //Owl -> Nothing.
                break;
            // Restores the goal's y scale and sets its borders in both engines back to scale 1.
            case PowerInfo.BIGGER_GOAL:
                //Ghost -> Goal going normalize.
                if (turnP1) {
                    rightGoal.transform.localScale = new Vector3 (rightGoal.transform.localScale.x, rightGoal.transform.localScale.y / 1.5f, rightGoal.transform.localScale.z);
                    engine.changeBorderScale (rightBorder [0], 1, 1);
                    engine.changeBorderScale (rightBorder [1], 1, 1);
                    engine.changeBorderScale (rightBorder [2], 1, 1);
                    AIEngine.changeBorderScale (AIRightBorder [0], 1, 1);
                    AIEngine.changeBorderScale (AIRightBorder [1], 1, 1);
                    AIEngine.changeBorderScale (AIRightBorder [2], 1, 1);
                    rightGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                } else {
                    leftGoal.transform.localScale = new Vector3 (leftGoal.transform.localScale.x, leftGoal.transform.localScale.y / 1.5f, leftGoal.transform.localScale.z);
                    engine.changeBorderScale (leftBorder [0], 1, 1);
                    engine.changeBorderScale (leftBorder [1], 1, 1);
                    engine.changeBorderScale (leftBorder [2], 1, 1);
                    AIEngine.changeBorderScale (AILeftBorder [0], 1, 1);
                    AIEngine.changeBorderScale (AILeftBorder [1], 1, 1);
                    AIEngine.changeBorderScale (AILeftBorder [2], 1, 1);
                    leftGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                }
                break;
            // Puts out the owner's flames at the owner's turn start when the power expires.
            case PowerInfo.BURNING_MAN:
                //Dragon -> Players backs to normal state.
                if (turnP1) {
                    for (int i = 0; i < 5; i++) {
                        p1Players [i].stopFire ();
                    }
                } else {
                    for (int i = 0; i < 5; i++) {
                        p2Players [i].stopFire ();
                    }
                }
                break;
            case PowerInfo.HOLD_THE_LINE:
                //Conch -> Nothing.
                break;
            // Restores the owner's own goal: y scale back by 1.5 and borders in both engines set
            // to 1.
            case PowerInfo.SMALLER_GOAL:
                //Wyvern -> Goal going normalize.
                if (turnP1) {
                    leftGoal.transform.localScale = new Vector3 (leftGoal.transform.localScale.x, leftGoal.transform.localScale.y * 1.5f, leftGoal.transform.localScale.z);
                    AIEngine.changeBorderScale (AILeftBorder [0], 1, 1);
                    AIEngine.changeBorderScale (AILeftBorder [1], 1, 1);
                    AIEngine.changeBorderScale (AILeftBorder [2], 1, 1);
                    engine.changeBorderScale (leftBorder [0], 1, 1);
                    engine.changeBorderScale (leftBorder [1], 1, 1);
                    engine.changeBorderScale (leftBorder [2], 1, 1);
                    leftGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                } else {
                    rightGoal.transform.localScale = new Vector3 (rightGoal.transform.localScale.x, rightGoal.transform.localScale.y * 1.5f, rightGoal.transform.localScale.z);
                    AIEngine.changeBorderScale (AIRightBorder [0], 1, 1);
                    AIEngine.changeBorderScale (AIRightBorder [1], 1, 1);
                    AIEngine.changeBorderScale (AIRightBorder [2], 1, 1);
                    engine.changeBorderScale (rightBorder [0], 1, 1);
                    engine.changeBorderScale (rightBorder [1], 1, 1);
                    engine.changeBorderScale (rightBorder [2], 1, 1);
                    rightGoal.GetComponentInChildren<Animator> ().SetTrigger ("SmokeTrigger");
                }
                break;
            case PowerInfo.DOUBLE_TROUBLE:
                //Gemini -> Nothing.
                break;
            // Clears canceled on the sleeping pieces, wakes them and empties the list.
            case PowerInfo.SLEEP:
                //Two-Headed -> Canceled players can play again.
                if (turnP1) {
                    for (int i = 0; i < p2PlayersCanceled.Count; i++) {
                        p2PlayersCanceled [i].canceled = false;
                        p2PlayersCanceled [i].unsleep ();
                    }
                    p2PlayersCanceled.Clear ();
                } else {
                    for (int i = 0; i < p1PlayersCanceled.Count; i++) {
                        p1PlayersCanceled [i].canceled = false;
                        p1PlayersCanceled [i].unsleep ();
                    }
                    p1PlayersCanceled.Clear ();
                }
                break;
            // Same restore as DODGE_BALL for the piece KIDNAPPING removed.
            case PowerInfo.KIDNAPPING:
                //Win.
                if (turnP1) {
                    for (int i = 0; i < p2PlayersGone.Count; i++) {
                        p2PlayersGone [i].reset ();
                        p2PlayersGone [i].unkidnap ();
                    }
                    p2PlayersGone.Clear ();
                } else {
                    for (int i = 0; i < p1PlayersGone.Count; i++) {
                        p1PlayersGone [i].reset ();
                        p1PlayersGone [i].unkidnap ();
                    }
                    p1PlayersGone.Clear ();
                }
                break;
            case PowerInfo.MIND_CONTROL:
                //Z -> Nothing.
                break;
            case PowerInfo.TIME_UP:
                //Peace -> Nothing.
                break;
            case PowerInfo.ROYAL_ROAD:
                //Imp -> Nothing.
                break;
        }
    }

    /// <summary>
    /// Ends the match: restores normal time scale, saves, waits 3 s, shows an interstitial if one
    /// is loaded and requests the next, logs analytics and then loads the next scene.
    /// </summary>
    public IEnumerator waitThenQuit () {
        Time.timeScale = 1;
        PGSGeneral.saveGame ();
        yield return new WaitForSeconds (3f);
        if (MainMenuScript.interstitial != null && MainMenuScript.interstitial.IsLoaded ()) {
            MainMenuScript.interstitial.Show ();
            MainMenuScript.RequestInterstitial ();
        }

        // Save Firebase Analytics
        int wins = 0;
        int lost = 0;
        // Totals wins and losses over AI levels 1 to 5.
        for (int i = 1; i <= 5; i++) {
            wins += GameData.getWins (i);
            lost += GameData.getLoses (i);
        }
        int totalMatches = wins + lost;
        // Logs each of the first 20 matches, then every 5th up to 100, then every 10th; e.g. 17,
        // 35 and 130 are logged, 37 and 135 are not.
        if (totalMatches <= 20 || (totalMatches <= 100 && totalMatches % 5 == 0) || (totalMatches % 10 == 0)) {
            FirebaseAnalytics.LogEvent ("matches", // key
                new Parameter ("total", (long)totalMatches), // metric
                new Parameter ("won", (long)wins),
                new Parameter ("lost", (long)lost));
        }
        // The win screen appears only when a human beat the AI; its gold uses the same formula
        // Update credited.
        if (GameStartSettings.goalLimit <= player1Score && !isP1AI && isP2AI) {
            GameResult.scoreRed = player1Score;
            GameResult.scoreBlue = player2Score;
            GameResult.goldValue = GameStartSettings.AILevel * GameStartSettings.goalLimit * 50;
            // A power is reported as unlocked when its stored state is 3 or more; otherwise
            // unlockedPower is 0.
            if (GameStartSettings.playForPower && GameData.getPowerUpState (GameStartSettings.powerToGain) >= 3) {
                GameResult.unlockedPower = GameStartSettings.powerToGain;
            } else {
                GameResult.unlockedPower = 0;
            }
            SceneManager.LoadScene ("WinScreen");
        } else if (GameStartSettings.goalLimit <= player2Score && isP1AI && !isP2AI) {
            GameResult.scoreRed = player1Score;
            GameResult.scoreBlue = player2Score;
            GameResult.goldValue = GameStartSettings.AILevel * GameStartSettings.goalLimit * 50;
            if (GameStartSettings.playForPower && GameData.getPowerUpState (GameStartSettings.powerToGain) >= 3) {
                GameResult.unlockedPower = GameStartSettings.powerToGain;
            } else {
                GameResult.unlockedPower = 0;
            }
            SceneManager.LoadScene ("WinScreen");
        } else {
            // Every other outcome, including two-human and two-AI matches, returns to the scene
            // popped from GeneralData.Scenes.
            SceneManager.LoadScene (GeneralData.Scenes.Pop () as string);
        }
    }

    /// <summary>
    /// Delays reset by 2.5 s after a goal or fault, while the score, animation and sounds play.
    /// </summary>
    public IEnumerator waitThenReset () {
        yield return new WaitForSeconds (2.5f);
        reset ();
    }

    /// <summary>
    /// Locks every piece, pauses the turn timer and starts the simulation. The flag is set only
    /// after 0.1 s, so Update does not test isStable in the frames right after the power is
    /// applied.
    /// </summary>
    public IEnumerator waitForStability () {
        foreach (Player p in p1Players) {
            p.playEnabled = false;
        }
        foreach (Player p in p2Players) {
            p.playEnabled = false;
        }
        turnTime.stopTurn ();
        engine.startSim ();
        yield return new WaitForSeconds (.1f);
        waitForStabil = true;
    }

    /// <summary>
    /// Commits a shot: clears touch state and halos, locks all pieces, starts the simulation and
    /// sets played so Update enters the post-shot phase. timeUp and reset also use it to end a turn
    /// without a new velocity.
    /// </summary>
    public void play () {
        foreach (Player p in p1Players) {
            p.resetTouchState ();
            p.halo.enabled = false;
            p.playEnabled = false;
        }
        foreach (Player p in p2Players) {
            p.resetTouchState ();
            p.halo.enabled = false;
            p.playEnabled = false;
        }
        engine.startSim ();
        played = true;
    }

    /// <summary>
    /// Kick-off after a goal or fault: expires both sides' powers, returns ball and pieces to their
    /// start positions and restarts the first-turn rule.
    /// </summary>
    void reset () {
        whistle = false;
        PlayWhistleStart ();
        // Zeroed timers make each removePower call expire at once (0 becomes -1). turnP1 is
        // flipped around the second call so both sides' powers are undone, and it ends unchanged.
        activePowerTimeP1 = 0;
        activePowerTimeP2 = 0;
        removePower ();
        turnP1 = !turnP1;
        removePower ();
        turnP1 = !turnP1;
        // play sets played, so the next settle flips turnP1 away from the side goalControl set.
        play ();
        resetBall ();
        GameObject [] list = GameObject.FindGameObjectsWithTag ("Player1");
        for (int i = 0; i < list.Length; i++) {
            list [i].GetComponent<Player> ().reset ();
        }
        list = GameObject.FindGameObjectsWithTag ("Player2");
        for (int i = 0; i < list.Length; i++) {
            list [i].GetComponent<Player> ().reset ();
        }
        isFirstTurn = true;
        isFirstTurn2 = true;
    }

    /// <summary>
    /// Hides the trail while teleporting the ball so no streak is drawn across the field, then
    /// stops the body and turns the trail back on after 0.3 s.
    /// </summary>
    void resetBall () {
        GetComponent<TrailRenderer> ().enabled = false;
        transform.position = playerOriginPos;
        GetComponent<PhysicsComponent> ().changeVelocity (Vector2.zero);
        GetComponent<PhysicsComponent> ().stop ();
        StartCoroutine (trailOn ());
    }

    public IEnumerator trailOn () {
        yield return new WaitForSeconds (.3f);
        GetComponent<TrailRenderer> ().enabled = true;
    }

    /// <summary>
    /// True only when the ball and every piece of both sides report sleeping; returns false on the
    /// first body still moving.
    /// </summary>
    public bool isStable () {
        if (!GetComponent<PhysicsComponent> ().isSleeping ()) {
            return false;
        }
        foreach (Player p in p1Players) {
            if (!p.GetComponent<PhysicsComponent> ().isSleeping ()) {
                return false;
            }
        }
        foreach (Player p in p2Players) {
            if (!p.GetComponent<PhysicsComponent> ().isSleeping ()) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Scores the board from the view of the left goal: higher means the ball is better placed to
    /// enter the left goal, where Blue scores, and worse placed for the right goal. A ball past the
    /// right line by more than 0.05 returns -5000; past the left line it returns 5000, or -5000
    /// during the first shot after a kick-off, matching goalControl.
    /// </summary>
    public double fieldScore () {
        Vector3 ballPos = new Vector3 (transform.position.x, transform.position.y, 0);
        if (transform.position.x > getRightGoalLimit () + 0.05f) {
            return -5000;
        } else if (transform.position.x < getLeftGoalLimit () - 0.05f) {
            if (isFirstTurn) {
                return -5000;
            } else {
                return 5000;
            }
        }
        double score = 0;
        Vector3 leftUpperBound = leftGoalUpperBoundVector ();
        Vector3 rightUpperBound = rightGoalUpperBoundVector ();
        Vector3 leftLowerBound = leftGoalLowerBoundVector ();
        Vector3 rightLowerBound = rightGoalLowerBoundVector ();
        Vector3 leftMiddle = (leftLowerBound + leftUpperBound) / 2;
        Vector3 rightMiddle = (rightLowerBound + rightUpperBound) / 2;
        // top squared is 302.48996, so each distance term equals 30248.996 / d², e.g. d = 10 gives
        // about 302.5 and d = 5 about 1210.
        float top = Mathf.Sqrt (302.48996f);
        float left = top / (Vector3.Distance (leftMiddle, transform.position)) * 10;
        left *= left;
        float right = top / (Vector3.Distance (rightMiddle, transform.position)) * 10;
        right *= right;
        score += left;
        score -= right;
        // Opening angle of each goal seen from the ball, in degrees times 10; e.g. 30 degrees adds
        // or subtracts 300.
        float leftAngle = Vector3.Angle ((leftUpperBound - ballPos), (leftLowerBound - ballPos)) * 10;
        float rightAngle = Vector3.Angle ((rightUpperBound - ballPos), (rightLowerBound - ballPos)) * 10;
        score += leftAngle;
        score -= rightAngle;
        // Each piece of either side inside the triangle from the ball to the right posts adds 200,
        // and inside the one to the left posts subtracts 200.
        for (int i = 0; i < 5; i++) {
            if (PointInTriangle (p1Players [i].transform.position, transform.position, rightLowerBound, rightUpperBound)) {
                score += 200;
            }
            if (PointInTriangle (p2Players [i].transform.position, transform.position, rightLowerBound, rightUpperBound)) {
                score += 200;
            }
            if (PointInTriangle (p1Players [i].transform.position, transform.position, leftLowerBound, leftUpperBound)) {
                score -= 200;
            }
            if (PointInTriangle (p2Players [i].transform.position, transform.position, leftLowerBound, leftUpperBound)) {
                score -= 200;
            }
        }
        // Within 3.5 units of the ball, a Red piece to its left subtracts 200 and a Blue piece to
        // its right adds 200.
        for (int i = 0; i < 5; i++) {
            if ((p1Players [i].transform.position.x < transform.position.x) && pointInsideCircle (p1Players [i].transform.position, transform.position, 3.5f)) {
                score -= 200;
            }
            if ((p2Players [i].transform.position.x > transform.position.x) && pointInsideCircle (p2Players [i].transform.position, transform.position, 3.5f)) {
                score += 200;
            }
        }
        return score;
    }

    /// <summary>
    /// Counts pieces of both sides inside the triangle from the ball to the target goal's posts,
    /// widened by 0.5 above and below: the right goal when turnP1 is true, otherwise the left. The
    /// parameter hides the field of the same name.
    /// </summary>
    public int playersBetweenBallAndGoal (bool turnP1) {
        int count = 0;
        Vector3 leftUpperBound = leftGoalUpperBoundVector () + new Vector3 (0, 0.5f, 0);
        Vector3 rightUpperBound = rightGoalUpperBoundVector () + new Vector3 (0, 0.5f, 0);
        Vector3 leftLowerBound = leftGoalLowerBoundVector () + new Vector3 (0, -0.5f, 0);
        Vector3 rightLowerBound = rightGoalLowerBoundVector () + new Vector3 (0, -0.5f, 0);
        if (turnP1) {
            for (int i = 0; i < 5; i++) {
                if (PointInTriangle (p1Players [i].transform.position, transform.position, rightLowerBound, rightUpperBound)) {
                    count++;
                }
                if (PointInTriangle (p2Players [i].transform.position, transform.position, rightLowerBound, rightUpperBound)) {
                    count++;
                }
            }
        } else {
            for (int i = 0; i < 5; i++) {
                if (PointInTriangle (p1Players [i].transform.position, transform.position, leftLowerBound, leftUpperBound)) {
                    count++;
                }
                if (PointInTriangle (p2Players [i].transform.position, transform.position, leftLowerBound, leftUpperBound)) {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Counts the shooting side's pieces that have the ball inside the triangle from the piece to
    /// the target goal's widened posts and are less than 4.5 units from the ball, that is, pieces
    /// lined up behind the ball.
    /// </summary>
    public int playersBehindBall (bool turnP1) {
        int count = 0;
        Vector3 leftUpperBound = leftGoalUpperBoundVector () + new Vector3 (0, 0.5f, 0);
        Vector3 rightUpperBound = rightGoalUpperBoundVector () + new Vector3 (0, 0.5f, 0);
        Vector3 leftLowerBound = leftGoalLowerBoundVector () + new Vector3 (0, -0.5f, 0);
        Vector3 rightLowerBound = rightGoalLowerBoundVector () + new Vector3 (0, -0.5f, 0);
        for (int i = 0; i < 5; i++) {
            if (turnP1) {
                // Post order does not matter here, because PointInTriangle accepts either winding.
                if (PointInTriangle (transform.position, p1Players [i].transform.position,
                    rightUpperBound, rightLowerBound) && Vector3.Distance (transform.position, p1Players [i].transform.position) < 4.5) {
                    count++;
                }
            } else if (PointInTriangle (transform.position, p2Players [i].transform.position,
                leftUpperBound, leftLowerBound) && Vector3.Distance (transform.position, p2Players [i].transform.position) < 4.5) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Opening angle in degrees of the widened target goal seen from the ball; z is dropped from
    /// the ball and the bound vectors already have z 0.
    /// </summary>
    public float ballAngle (bool turnP1) {
        Vector3 ballPos = new Vector3 (transform.position.x, transform.position.y, 0);

        Vector3 leftUpperBound = leftGoalUpperBoundVector ();
        Vector3 rightUpperBound = rightGoalUpperBoundVector ();
        Vector3 leftLowerBound = leftGoalLowerBoundVector ();
        Vector3 rightLowerBound = rightGoalLowerBoundVector ();
        leftUpperBound += new Vector3 (0, 0.5f, 0);
        rightUpperBound += new Vector3 (0, 0.5f, 0);
        leftLowerBound += new Vector3 (0, -0.5f, 0);
        rightLowerBound += new Vector3 (0, -0.5f, 0);
        if (turnP1) {
            return Vector3.Angle ((rightUpperBound - ballPos), (rightLowerBound - ballPos));
        } else {
            return Vector3.Angle ((leftUpperBound - ballPos), (leftLowerBound - ballPos));
        }
    }

    /// <summary>
    /// Returns 30248.996 / d² for the distance d from the ball to the target goal centre, so nearer
    /// is larger; e.g. d of about 7.78 gives 500, the threshold used by decideToUsePower.
    /// </summary>
    public float ballDistance (bool turnP1) {
        Vector3 leftUpperBound = leftGoalUpperBoundVector ();
        Vector3 rightUpperBound = rightGoalUpperBoundVector ();
        Vector3 leftLowerBound = leftGoalLowerBoundVector ();
        Vector3 rightLowerBound = rightGoalLowerBoundVector ();
        Vector3 leftMiddle = (leftLowerBound + leftUpperBound) / 2;
        Vector3 rightMiddle = (rightLowerBound + rightUpperBound) / 2;
        float top = Mathf.Sqrt (302.48996f);
        if (turnP1) {
            float right = top / (Vector3.Distance (rightMiddle, transform.position)) * 10;
            return right * right;
        } else {
            float left = top / (Vector3.Distance (leftMiddle, transform.position)) * 10;
            return left * left;
        }
    }

    /// <summary>
    /// Goal geometry relative to playerOriginPos: posts at y ±1.5 before power factors, goal lines
    /// at x ±6.7.
    /// </summary>
    public float getUpperGoalLimit () {
        return 1.5f;
    }

    public float getLowerGoalLimit () {
        return -1.5f;
    }

    public float getLeftGoalLimit () {
        return -6.7f;
    }

    public float getRightGoalLimit () {
        return 6.7f;
    }

    /// <summary>
    /// Upper post of the left goal: y = 1.5 * sizePlus, where Red's SMALLER_GOAL takes 0.5 off and
    /// Blue's BIGGER_GOAL adds 0.5. E.g. BIGGER alone gives 2.25, SMALLER alone 0.75, and both
    /// together cancel to 1.5.
    /// </summary>
    public Vector3 leftGoalUpperBoundVector () {
        float sizePlus = 1f;
        if (activePowerP1 == PowerInfo.SMALLER_GOAL) {
            sizePlus -= .5f;
        }
        if (activePowerP2 == PowerInfo.BIGGER_GOAL) {
            sizePlus += .5f;
        }
        return new Vector3 (getLeftGoalLimit () + playerOriginPos.x, getUpperGoalLimit () * sizePlus + playerOriginPos.y);
    }

    /// <summary>
    /// Lower post of the left goal, the same factor applied to -1.5.
    /// </summary>
    public Vector3 leftGoalLowerBoundVector () {
        float sizePlus = 1f;
        if (activePowerP1 == PowerInfo.SMALLER_GOAL) {
            sizePlus -= .5f;
        }
        if (activePowerP2 == PowerInfo.BIGGER_GOAL) {
            sizePlus += .5f;
        }
        return new Vector3 (getLeftGoalLimit () + playerOriginPos.x, getLowerGoalLimit () * sizePlus + playerOriginPos.y);
    }

    /// <summary>
    /// The right goal mirrors the left one with the sides swapped: Blue's SMALLER_GOAL and Red's
    /// BIGGER_GOAL adjust it.
    /// </summary>
    public Vector3 rightGoalUpperBoundVector () {
        float sizePlus = 1f;
        if (activePowerP2 == PowerInfo.SMALLER_GOAL) {
            sizePlus -= .5f;
        }
        if (activePowerP1 == PowerInfo.BIGGER_GOAL) {
            sizePlus += .5f;
        }
        return new Vector3 (getRightGoalLimit () + playerOriginPos.x, getUpperGoalLimit () * sizePlus + playerOriginPos.y);
    }

    public Vector3 rightGoalLowerBoundVector () {
        float sizePlus = 1f;
        if (activePowerP2 == PowerInfo.SMALLER_GOAL) {
            sizePlus -= .5f;
        }
        if (activePowerP1 == PowerInfo.BIGGER_GOAL) {
            sizePlus += .5f;
        }
        return new Vector3 (getRightGoalLimit () + playerOriginPos.x, getLowerGoalLimit () * sizePlus + playerOriginPos.y);
    }

    /// <summary>
    /// Barycentric sign test in the xy plane: s and t are unnormalised weights of p against the two
    /// edges from p0, and A is twice the signed area. Points on those two edges, and any degenerate
    /// triangle with A = 0, give false, because s and t must be strictly positive; points on edge
    /// p1–p2 count.
    /// </summary>
    public static bool PointInTriangle (Vector3 p, Vector3 p0, Vector3 p1, Vector3 p2) {
        var s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
        var t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

        // Opposite signs already place p outside, whatever the winding.
        if ((s < 0) != (t < 0))
            return false;

        var A = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;
        // Normalises a clockwise triangle so the same positive test works for both windings.
        if (A < 0.0) {
            s = -s;
            t = -t;
            A = -A;
        }
        return s > 0 && t > 0 && (s + t) <= A;
    }

    /// <summary>
    /// Inclusive check on x and y only; compares squared distances to avoid a square root.
    /// </summary>
    public static bool pointInsideCircle (Vector3 p1, Vector3 p2, float radius) {
        return ((p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y)) <= radius * radius;
    }

    /// <summary>
    /// Clears the state lists and disables the first five pieces of each side and this Ball, which
    /// halts Update's turn logic until unlockState turns them back on; running coroutines are not
    /// stopped.
    /// </summary>
    public void lockState () {
        p1PlayerStates.Clear ();
        p2PlayerStates.Clear ();
        for (int i = 0; i < 5; i++) {
            p1Players [i].enabled = false;
            p2Players [i].enabled = false;
        }
        enabled = false;
    }

    /// <summary>
    /// Re-enables the same components; the state lists are left as they are.
    /// </summary>
    public void unlockState () {
        for (int i = 0; i < 5; i++) {
            p1Players [i].enabled = true;
            p2Players [i].enabled = true;
        }
        enabled = true;
    }

    /// <summary>
    /// AI heuristic. It measures the board for the shooting side (the right goal for Red) and for
    /// the opponent, rolls 0 to 99, and returns true when the power's roll threshold and board
    /// conditions hold. The conditions compare angles in degrees, counts from
    /// playersBetweenBallAndGoal and playersBehindBall, and ballDistance's inverse-square value;
    /// unknown power numbers return false.
    /// </summary>
    bool decideToUsePower (int powerNo) {
        float distToGo = ballDistance (turnP1);
        float angle = ballAngle (turnP1);
        int playerCountBtwBallnGoal = playersBetweenBallAndGoal (turnP1);
        int playerCountBehindBall = playersBehindBall (turnP1);

        float distToGoOpponent = ballDistance (!turnP1);
        float angleOpponent = ballAngle (!turnP1);
        int playerCountBtwBallnGoalOpponent = playersBetweenBallAndGoal (!turnP1);
        int playerCountBehindBallOpponent = playersBehindBall (!turnP1);

        // Random.Range(0, 100) gives 0 to 99, so rndm < 45 passes 45 times in 100.
        int rndm = Random.Range (0, 100);
        switch (powerNo) {
            case PowerInfo.SCRAMBLE://Scramble
                // Angles are compared with MAX_VELOCITY as a plain number, so this means an
                // opening of more than 20 degrees.
                if (rndm < 45 && angle > MAX_VELOCITY && playerCountBtwBallnGoal >= 2 && playerCountBehindBall > 0) {
                    return true;
                }
                break;
            case PowerInfo.DODGE_BALL://Kidnapper
                if (rndm < 25) {
                    return true;
                }
                break;
            case PowerInfo.SUMO://Big
                if (rndm < 60 && angleOpponent > MAX_VELOCITY && playerCountBtwBallnGoalOpponent < 3 && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.WALL://Hawk 
                if (rndm < 30 && angleOpponent > 25 && playerCountBtwBallnGoalOpponent < 2 && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.REGROUP://Scatter
                if (rndm < 30 && playerCountBtwBallnGoalOpponent < 2 && playerCountBehindBallOpponent > 0 && playerCountBtwBallnGoal < 2) {
                    return true;
                }
                break;
            case PowerInfo.SLOW_DOWN://Snail
                if (rndm < 30 && angleOpponent > MAX_VELOCITY && playerCountBtwBallnGoalOpponent <= 1 && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.HALFLING://Light
                if (rndm < 30 && angle > MAX_VELOCITY && playerCountBtwBallnGoal > 2 && playerCountBehindBall > 0) {
                    return true;
                }
                break;
            case PowerInfo.FORCE_FIELD://Kamikaze
                if (rndm < 30 && angle > MAX_VELOCITY && playerCountBtwBallnGoal > 2 && playerCountBehindBall > 0) {
                    return true;
                }
                break;
            case PowerInfo.MEXICAN_WALL://Dolphin
                // distToGoOpponent > 500 means the ball is within about 7.78 units of the
                // opponent's target goal centre.
                if (rndm < 60 && distToGoOpponent > 500 && angleOpponent > 25  && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.BERLIN_WALL://Owl
                if (rndm < 60 && distToGoOpponent > 500 && angleOpponent > 25  && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.BIGGER_GOAL://Ghost
                if (rndm < 30 && angle > 15 && playerCountBtwBallnGoal > 2 && playerCountBehindBall > 0) {
                    return true;
                }
                break;
            case PowerInfo.BURNING_MAN://Dragon
                if (rndm < 30 && angleOpponent > MAX_VELOCITY && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.HOLD_THE_LINE://Conch
                if (rndm < 30 && angleOpponent > MAX_VELOCITY && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.SMALLER_GOAL://Wyvern
                if (rndm < 30 && angleOpponent > MAX_VELOCITY && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.DOUBLE_TROUBLE://Gemini
                if (rndm < 30 && playerCountBtwBallnGoal > 1 && playerCountBehindBall > 0) {
                    return true;
                }
                break;
            case PowerInfo.SLEEP://Two-Headed
                if (rndm < 30 && angleOpponent > MAX_VELOCITY  && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.KIDNAPPING://Win
                if (rndm < 30 && angleOpponent > MAX_VELOCITY  && playerCountBehindBallOpponent > 0) {
                    return true;
                }
                break;
            case PowerInfo.MIND_CONTROL://Z
                // rndm > 30 passes for 69 of the 100 values, and only when none of the shooting
                // side's pieces is behind the ball.
                if (rndm > 30 && playerCountBtwBallnGoalOpponent > 2 && playerCountBehindBall == 0) {
                    return true;
                }
                break;
            case PowerInfo.TIME_UP://Peace
                // Passes for 84 of the 100 rolls with no board condition.
                if (rndm > 15) {
                    return true;
                }
                break;
            case PowerInfo.ROYAL_ROAD://Imp
                if (rndm < 30 && playerCountBtwBallnGoal > 1 && playerCountBehindBall > 0) {
                    return true;
                }
                break;

        }
        return false;
    }

    /// <summary>
    /// Tries the side's first three power buttons in order. The first one that is unused, wanted by
    /// decideToUsePower and accepted by usePower plays the AI power clip and ends this call without
    /// a shot. Otherwise AIBall.play receives the pieces, the ball position relative to its origin,
    /// its rotation and the power state.
    /// </summary>
    void AIPlay () {
        for (int i = 0; i < 3; i++) {
            if (turnP1 && !p1Powers [i].used) {
                if (decideToUsePower (p1Powers [i].powerNo)) {
                    if (p1Powers [i].usePower ()) {
                        AIBall.PlaySuperPower ();
                        return;
                    }
                }
            } else if (!turnP1 && !p2Powers [i].used) {
                if (decideToUsePower (p2Powers [i].powerNo)) {
                    if (p2Powers [i].usePower ()) {
                        AIBall.PlaySuperPower ();
                        return;
                    }
                }
            }
        }
        AIBall.play (p1Players, p2Players, transform.position - playerOriginPos, transform.rotation, isFirstTurn, turnP1, activePowerP1, activePowerP2);
    }

    /// <summary>
    /// Applies an AI shot at once. player 0 to 4 is an own piece, 5 to 9 an opponent piece that can
    /// move only under MIND_CONTROL, and -1 is treated as 0. direction indexes the 28-entry angle
    /// table, and power scales speed as MAX_VELOCITY * power / 3. Nothing happens when the side in
    /// turn is human.
    /// </summary>
    public void playAIAtOnce (int player, int power, int direction) {
        if (player == -1) {
            player = 0;
        }
        if ((turnP1 && !isP1AI) || (!turnP1 && !isP2AI)) {
            return;
        }
        // Random aim spread per power unit, by AI level 1 to 5; e.g. level 1 with power 3 and
        // random 0.5 adds 12 degrees, while levels 4 and 5 aim exactly.
        int [] AIError = new int [5] { 8, 4, 1, 0, 0 };
        float random = Random.Range (-1.0f, 1.0f);
        float [] directions = new float [28] {0, 5.625f, -5.625f, 11.25f, -11.25f,
            22.5f, -22.5f, 45, -45, 90, -90, 135, -135, 180,
            2.8125f, -2.8125f, 8.4375f, -8.4375f, 16.875f, -16.875f, 33.75f, -33.75f,
            67.5f, -67.5f, 112.5f, -112.5f, 157.5f, -157.5f};
        // v points from the chosen piece to the ball and is then normalised, so the direction
        // table gives angles relative to a straight shot at the ball. Indices 5 to 9 aim from the
        // opponent's piece of index minus 5.
        Vector3 v = transform.position - (player >= 5 ? (turnP1 ? p2Players [player - 5] : p1Players [player - 5]) : (turnP1 ? p1Players [player] : p2Players [player])).transform.position;
        v = v / Vector3.Distance (Vector3.zero, v);
        // E.g. direction 7 (45 degrees) with power 3 at level 5 gives speed 20, turned 45 degrees
        // from the straight line to the ball; power 1 gives about 6.67.
        Vector3 velocity = (Quaternion.Euler (0, 0, directions [direction] + (random * power * AIError [GameStartSettings.AILevel - 1]))) * (v * MAX_VELOCITY * (power / 3f));
        // The opponent's SLOW_DOWN divides the shot by 2.5, e.g. 20 becomes 8.
        if ((turnP1 && activePowerP2 == PowerInfo.SLOW_DOWN) || (!turnP1 && activePowerP1 == PowerInfo.SLOW_DOWN)) {
            velocity /= 2.5f;
        }
        // An index of 5 or more without MIND_CONTROL sets no velocity, but play below still ends
        // the turn.
        if (turnP1) {
            if (player < 5) {
                p1Players [player].GetComponent<PhysicsComponent> ().changeVelocity (velocity);
            } else if (activePowerP1 == PowerInfo.MIND_CONTROL) {
                p2Players [player - 5].GetComponent<PhysicsComponent> ().changeVelocity (velocity);
            }
        } else {
            if (player < 5) {
                p2Players [player].GetComponent<PhysicsComponent> ().changeVelocity (velocity);
            } else if (activePowerP2 == PowerInfo.MIND_CONTROL) {
                p1Players [player - 5].GetComponent<PhysicsComponent> ().changeVelocity (velocity);
            }
        }

        play ();

    }

    /// <summary>
    /// Starts the delayed AI shot as a coroutine, so callers return at once.
    /// </summary>
    public void playAI (int player, int power, int direction) {
        StartCoroutine(showThenPlayAI (player, power, direction));
    }

    /// <summary>
    /// Does the same as playAIAtOnce, but first turns the piece to face the shot and shows the pointer.
    /// It then waits one second before applying the velocity, so the move can be seen.
    /// </summary>
    public IEnumerator showThenPlayAI (int player, int power, int direction) {
        // Same rules as playAIAtOnce for -1, for a human side in turn and for the spread.
        if (player == -1) {
            player = 0;
        }
        if ((turnP1 && !isP1AI) || (!turnP1 && !isP2AI)) {
            yield break;
        } else {
            int[] AIError = new int[5] { 8, 4, 1, 0, 0 };
            float random = Random.Range(-1.0f, 1.0f);
            float[] directions = new float[28] {0, 5.625f, -5.625f, 11.25f, -11.25f,
            22.5f, -22.5f, 45, -45, 90, -90, 135, -135, 180,
            2.8125f, -2.8125f, 8.4375f, -8.4375f, 16.875f, -16.875f, 33.75f, -33.75f,
            67.5f, -67.5f, 112.5f, -112.5f, 157.5f, -157.5f};
            Vector3 v;
            // Aiming from an opponent piece needs MIND_CONTROL; otherwise player must be 0 to 4.
            if (player >= 5 && ((turnP1 && activePowerP1 == PowerInfo.MIND_CONTROL) || (!turnP1 && activePowerP2 == PowerInfo.MIND_CONTROL))) {
                v = transform.position - (turnP1 ? p2Players[player - 5].transform.position : p1Players[player - 5].transform.position);
            } else {
                v = transform.position - (turnP1 ? p1Players[player].transform.position : p2Players[player].transform.position);
            }
            v = v / Vector3.Distance(Vector3.zero, v);
            float rotation = directions[direction] + (random * power * AIError[GameStartSettings.AILevel - 1]);
            Vector3 velocity = (Quaternion.Euler(0, 0, rotation)) * (v * MAX_VELOCITY * (power / 3f));
            // Atan gives -90 to 90 degrees; adding 180 when x is negative gives the shot's full
            // heading, e.g. velocity (-1, 1) gives -45 + 180 = 135.
            float tetaF = 180 * Mathf.Atan(velocity.y / velocity.x) / Mathf.PI;
            if (turnP1) {
                if (player < 5) {
                    p1Players[player].transform.rotation = new Quaternion();
                    p1Players[player].transform.Rotate(new Vector3(0, 0, velocity.x < 0 ? tetaF + 180 : tetaF));
                    p1Players[player].showPointer();
                } else if (activePowerP1 == PowerInfo.MIND_CONTROL) {
                    p2Players[player - 5].transform.rotation = new Quaternion();
                    p2Players[player - 5].transform.Rotate(new Vector3(0, 0, velocity.x < 0 ? tetaF + 180 : tetaF));
                    p2Players[player - 5].showPointer();
                }
            } else {
                if (player < 5) {
                    p2Players[player].transform.rotation = new Quaternion();
                    p2Players[player].transform.Rotate(new Vector3(0, 0, velocity.x < 0 ? tetaF + 180 : tetaF));
                    p2Players[player].showPointer();
                } else if (activePowerP2 == PowerInfo.MIND_CONTROL) {
                    p1Players[player - 5].transform.rotation = new Quaternion();
                    p1Players[player - 5].transform.Rotate(new Vector3(0, 0, velocity.x < 0 ? tetaF + 180 : tetaF));
                    p1Players[player - 5].showPointer();
                }
            }
            // The slowdown is applied after the piece is turned, so only the speed changes, not
            // the shown direction.
            if ((turnP1 && activePowerP2 == PowerInfo.SLOW_DOWN) || (!turnP1 && activePowerP1 == PowerInfo.SLOW_DOWN)) {
                velocity /= 2.5f;
            }
            // Locks every piece so no touch input lands during the 1 s preview.
            disableAll();
            yield return new WaitForSeconds(1);
            if (turnP1) {
                if (player < 5) {
                    p1Players[player].GetComponent<PhysicsComponent>().changeVelocity(velocity);
                } else if (activePowerP1 == PowerInfo.MIND_CONTROL) {
                    p2Players[player - 5].GetComponent<PhysicsComponent>().changeVelocity(velocity);
                }
            } else {
                if (player < 5) {
                    p2Players[player].GetComponent<PhysicsComponent>().changeVelocity(velocity);
                } else if (activePowerP2 == PowerInfo.MIND_CONTROL) {
                    p1Players[player - 5].GetComponent<PhysicsComponent>().changeVelocity(velocity);
                }
            }

            play();
        }
    }
    /// <summary>
    /// Makes all five pieces of both sides untouchable.
    /// </summary>
    public void disableAll()
    {
        for (int i = 0; i < 5; i++)
        {
            p1Players[i].playEnabled = false;
            p2Players[i].playEnabled = false;
        }
    }
    /// <summary>
    /// Engine-level callback for the ball's body. Against an opponent of the DODGE_BALL owner it
    /// halts and disables that body, and against a burning piece during the other side's turn it
    /// returns the ball body to the origin with zero velocity. OnCollision handles the matching
    /// kidnap, sound and visuals at the component level.
    /// </summary>
    void collisionHandler (ELVERELPhysicsEngine.ELVERELRigidBody self, ELVERELPhysicsEngine.ELVERELRigidBody other) {
        // The side is read from the body's name prefix, Blue or Red.
        if (other.component._name.StartsWith ("Blue")) {
            switch (activePowerP1) {
                case PowerInfo.DODGE_BALL:
                    other.velocity = Vector2.zero;
                    other.component.disable ();
                    break;
            }
            switch (activePowerP2) {
                case PowerInfo.BURNING_MAN:
                    if (turnP1) {
                        self.velocity = Vector2.zero;
                        self.position = playerOriginPos;
                    }
                    break;
            }
        } else if (other.component._name.StartsWith ("Red")) {
            switch (activePowerP2) {
                case PowerInfo.DODGE_BALL:
                    other.velocity = Vector2.zero;
                    other.component.disable ();
                    break;
            }
            switch (activePowerP1) {
                case PowerInfo.BURNING_MAN:
                    if (!turnP1) {
                        self.velocity = Vector2.zero;
                        self.position = playerOriginPos;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Component-level callback: plays the hit sound at a volume set by collision energy (speed
    /// times mass, summed over both bodies, divided by 15) and applies the visible side of
    /// DODGE_BALL and BURNING_MAN.
    /// </summary>
    void OnCollision (PhysicsComponent self, PhysicsComponent other) {
        if (other == null) {
            // With no other component, only the ball's speed times mass counts; e.g. speed 15 and
            // mass 1 give a factor of 1.
            float energy = Vector2.Distance (Vector2.zero, self.getVelocity ()) * self.mass;
            PlayBHP (energy / 15);
        } else if (other.name.StartsWith ("Blue")) {
            float energy = Vector2.Distance (Vector2.zero, other.getVelocity ()) * other.mass + Vector2.Distance (Vector2.zero, self.getVelocity ()) * self.mass;
            PlayBHP (energy / 15);
            switch (activePowerP1) {
                case PowerInfo.DODGE_BALL:
                    // Each touched opponent goes into the gone list, which removePower restores
                    // when DODGE_BALL expires.
                    p2PlayersGone.Add (other.GetComponent<Player> ());
                    other.GetComponent<Player> ().kidnap ();
                    break;
            }
            switch (activePowerP2) {
                case PowerInfo.BURNING_MAN:
                    if (turnP1) {
                        // The trail is hidden for the jump back to origin and turned on again 0.3
                        // s later by trailOn.
                        GetComponent<TrailRenderer> ().enabled = false;
                        transform.position = playerOriginPos;
                        ballSmokeAnimator.SetTrigger ("Start");
                        StartCoroutine (trailOn ());
                    }
                    break;
            }
        } else if (other.name.StartsWith ("Red")) {
            float energy = Vector2.Distance (Vector2.zero, other.getVelocity ()) * other.mass + Vector2.Distance (Vector2.zero, self.getVelocity ()) * self.mass;
            PlayBHP (energy / 15);
            switch (activePowerP2) {
                case PowerInfo.DODGE_BALL:
                    p1PlayersGone.Add (other.GetComponent<Player> ());
                    other.GetComponent<Player> ().kidnap ();
                    break;
            }
            switch (activePowerP1) {
                case PowerInfo.BURNING_MAN:
                    if (!turnP1) {
                        GetComponent<TrailRenderer> ().enabled = false;
                        transform.position = playerOriginPos;
                        ballSmokeAnimator.SetTrigger ("Start");
                        StartCoroutine (trailOn ());
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Wall-hit clip at the FX volume setting times 0.1, e.g. a setting of 7 gives 0.7; silent
    /// after a whistle.
    /// </summary>
    void PlayBHW () {
        if (!whistle) {
            audioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f;
            audioSource.clip = (AudioClip)ballHitWall [Random.Range (0, ballHitWall.Length)];
            audioSource.Play ();
        }
    }

    /// <summary>
    /// Volume also scales with the energy factor from OnCollision; AudioSource keeps volume in the
    /// 0 to 1 range, so hard hits play at full setting volume.
    /// </summary>
    void PlayBHP (float energy) {
        if (!whistle) {
            audioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f * energy;
            audioSource.clip = (AudioClip)ballHitPlayer [Random.Range (0, ballHitPlayer.Length)];
            audioSource.Play ();
        }
    }

    /// <summary>
    /// Crowd clips play on the background source at two thirds of the FX volume, e.g. a setting of
    /// 6 gives 0.4; a new clip replaces whatever that source was playing.
    /// </summary>
    void PlayCrowdWin () {
        backgroundAudioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f *2f/3f;
        backgroundAudioSource.clip = (AudioClip)crowdWin [Random.Range (0, crowdWin.Length)];
        backgroundAudioSource.Play ();
    }

    void PlayCrowdGoal () {
        backgroundAudioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f*2f/3f;
        backgroundAudioSource.clip = (AudioClip)crowdGoal [Random.Range (0, crowdGoal.Length)];
        backgroundAudioSource.Play ();
    }

    void PlayCrowdBoo () {
        backgroundAudioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f*2f/3f;
        backgroundAudioSource.clip = (AudioClip)crowdBoo [Random.Range (0, crowdBoo.Length)];
        backgroundAudioSource.Play ();
    }

    /// <summary>
    /// The start whistle plays even while whistle is set; reset clears the flag just before calling
    /// it.
    /// </summary>
    void PlayWhistleStart () {
        audioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f;
        audioSource.clip = (AudioClip)whistleStart;
        audioSource.Play ();
    }

    /// <summary>
    /// Sets whistle so hit and error sounds stay silent until the next reset.
    /// </summary>
    void PlayWhistleEnd () {
        whistle = true;
        audioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f;
        audioSource.clip = (AudioClip)whistleEnd;
        audioSource.Play ();
    }

    void PlayWhistleFault () {
        whistle = true;
        audioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f;
        audioSource.clip = (AudioClip)whistleFault;
        audioSource.Play ();
    }

    /// <summary>
    /// Error clip at the plain FX volume, skipped after a whistle.
    /// </summary>
    public void PlayErrorSound () {
        if (!whistle) {
            audioSource.volume = PlayerPrefs.GetInt ("FXSoundVolume", FX_SOUND_VOLUME) * .1f;
            audioSource.clip = (AudioClip)errorSound;
            audioSource.Play ();
        }
    }

    /// <summary>
    /// Random clip from the Player Hit Player folder for other components to play.
    /// </summary>
    public Object GetPHP () {
        return playerHitPlayer [Random.Range (0, playerHitPlayer.Length)];
    }

    /// <summary>
    /// Called when the turn clock runs out: play ends the turn with no new velocity, and an AI side
    /// in turn gets cancelTurn.
    /// </summary>
    public void timeUp () {
        play ();
        if (turnP1 && isP1AI) {
            AIBall.cancelTurn ();
        }
        if (!turnP1 && isP2AI) {
            AIBall.cancelTurn ();
        }
    }
}
