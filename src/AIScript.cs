/*
 * Searches for a computer-controlled shot by replaying the current position on a separate physics
 * arena, one candidate at a time. play copies both teams' positions, sizes and canceled flags onto
 * the AI pieces, scores the start with fieldScore and calls playNext, which resets the pieces and
 * fires the next candidate through playAI. Update waits until the "AIEngine" engine stops working,
 * syncs positions and calls playNext again, which scores the result and keeps the best. The search
 * ends on a goal score, when candidates run out, or when the turn clock runs low, and the best
 * shot then goes to ball.playAI. Player 1 seeks the lowest score and player 2 the highest; goal
 * sizes and collision effects follow the active powers.
 */
using UnityEngine;
using System.Collections.Generic;
using Firebase.Analytics;

public class AIScript : SoundSource
{
	/// <summary>
	/// Where the AI ball is put back before every trial: the ballPos given to play, shifted by
	/// playerOriginPos.
	/// </summary>
	public Vector3 ballOrigin;
	public Quaternion ballRot;
	/// <summary>
	/// The AI pieces, indexed so entry i mirrors entry i of the lists passed to play; Update, play
	/// and playNext all index five per team.
	/// </summary>
	public List<AIPlayer> p1Players = new List<AIPlayer>();
	public List<AIPlayer> p2Players = new List<AIPlayer>();
	public List<Vector3> p1PlayersOrigin = new List<Vector3>();
	public List<Vector3> p2PlayersOrigin = new List<Vector3>();
	public Ball ball;
	/// <summary>
	/// The candidate being simulated: player -1 means no trial has run since play; with mind
	/// control, 5 to 9 pick the opponent's piece at player - 5.
	/// </summary>
	public int player;
	public int power;
	public int direction;
	/// <summary>
	/// The best candidate found so far, handed to ball.playAI when the search ends.
	/// </summary>
	public int bestPlayer;
	public int bestPower;
	public int bestDirection;
	public double bestScore;

	/// <summary>
	/// Set when the candidate's piece is canceled, so the following playNext neither scores nor
	/// simulates that candidate.
	/// </summary>
	bool skip;

	/// <summary>
	/// This object's start position, the centre of the AI arena; copied positions and all goal
	/// bounds are offset by it.
	/// </summary>
	Vector3 playerOriginPos;
	Vector2 zeroVector = new Vector2(0, 0);
	/// <summary>
	/// True while a trial simulation runs; Update resumes the search only when it is true and the
	/// engine is idle, and physicsUpdate acts only while it is true.
	/// </summary>
	bool played = false;
	bool isFirstTurn = false;
	/// <summary>
	/// Lets the idle voice play at most once per call of play, which sets it again.
	/// </summary>
	bool sayOnce = true;
	public bool turnP1;
	public int activePowerP1;
	public int activePowerP2;
	public bool cancel;
    float timeStart;
    /// <summary>
    /// Field score before any trial; PlayGoodMove compares the best score with it.
    /// </summary>
    double turnStartPoint;
	TurnTimeScript turnTime;
	public Object[] goalConceded;
	public Object[] goalScored;
	public Object[] goodMove;
	public Object[] matchLost;
	public Object[] matchStart;
    public Object[] matchWon;
	public Object[] playerIdle;
	public Object[] selfConcede;
	public Object[] selfScore;
	public Object[] superPower;

    ELVERELPhysicsEngine AIEngine;
    public int rigidbodyIndex;

	// Use this for initialization
	void Start()
	{
		addToFXSources ();
		playerOriginPos = transform.position;
		// Each team list puts the piece named AIRed1 or AIBlue1 at index 0, then the rest in the
		// order FindGameObjectsWithTag returns them.
		GameObject[] goP1 = GameObject.FindGameObjectsWithTag ("AI Player1");
		for (int i = 0; i < goP1.Length; i++) {
			if (goP1 [i].GetComponent<AIPlayer> ().name == "AIRed1") {
				p1Players.Add(goP1[i].GetComponent<AIPlayer>());
			}
		}
		for (int i = 0; i < goP1.Length; i++) {
			if (goP1 [i].GetComponent<AIPlayer> ().name != "AIRed1") {
				p1Players.Add(goP1[i].GetComponent<AIPlayer>());
			}
		}

		GameObject[] goP2 = GameObject.FindGameObjectsWithTag ("AI Player2");
		for (int i = 0; i < goP2.Length; i++) {
			if (goP2 [i].GetComponent<AIPlayer> ().name == "AIBlue1") {
				p2Players.Add(goP2[i].GetComponent<AIPlayer>());
			}
		}
		for (int i = 0; i < goP2.Length; i++) {
			if (goP2 [i].GetComponent<AIPlayer> ().name != "AIBlue1") {
				p2Players.Add(goP2[i].GetComponent<AIPlayer>());
			}
		}
		ball = GameObject.FindGameObjectWithTag ("Ball").GetComponent<Ball> ();
		turnTime = GameObject.FindGameObjectWithTag ("Time").GetComponent<TurnTimeScript>();
		// Voice clips come from a folder per GameStartSettings.AILevel; each Play method below
		// picks one at random from these arrays.
		goalConceded = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/GoalConceded", typeof(AudioClip));
		goalScored = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/GoalScored", typeof(AudioClip));
		goodMove = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/GoodMove", typeof(AudioClip));
		matchLost = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/MatchLost", typeof(AudioClip));
		matchStart = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/MatchStart", typeof(AudioClip));
		matchWon = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/MatchWon", typeof(AudioClip));
		playerIdle = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/PlayerIdle", typeof(AudioClip));
		selfConcede = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/SelfConcede", typeof(AudioClip));
		selfScore = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/SelfScore", typeof(AudioClip));
		superPower = Resources.LoadAll ("Voices/" + GameStartSettings.AILevel + "/SuperPower", typeof(AudioClip));

		// The physics component calls back into this class on collisions, on each physics step and
		// when its rigid body index is saved.
		GetComponent<PhysicsComponent>().handler = collisionHandler;
		GetComponent<PhysicsComponent>().physicsUpdate = physicsUpdate;
        GetComponent<PhysicsComponent>().rigidBodySavedHandler = setRigidbodyIndex;
	}

    private void setRigidbodyIndex(int index)
    {
        rigidbodyIndex = index;
    }

    private void OnDestroy()
    {
        removeFromFXSources();
    }

    // Update is called once per frame
    void Update()
	{
        // The engine is fetched by name on each frame until getEngine returns one; the search
        // cannot resume before that.
        if (AIEngine == null)
        {
            AIEngine = ELVERELPhysicsEngine.getEngine("AIEngine");
        }
        else if (played && !AIEngine.isWorking)
		{
			for (int i = 0; i < 5; i++) {
                p1Players[i].GetComponent<PhysicsComponent>().updatePosition();
                p2Players[i].GetComponent<PhysicsComponent>().updatePosition();
            }
			played = false;
            // Positions are synced from the engine first so that playNext scores where the pieces
            // ended up.
            GetComponent<PhysicsComponent>().updatePosition();
            playNext ();
		}
        if (sayOnce)
        {
            // Only while it is an AI side's turn, and only after turnTime.lastShown drops below a
            // quarter of the set turn time.
            if ((ball.isP1AI && !ball.turnP1) || (ball.isP2AI && ball.turnP1))
            {
                if (turnTime.lastShown < (GameStartSettings.turnTime / 4f))
                {
                    PlayPlayerIdle();
                    sayOnce = false;
                }
            }
        }
	}

    /// <summary>
    /// Runs on each engine step for the AI ball: once it crosses a goal line inside the goal mouth
    /// it is stopped and disabled, so it stays there for fieldScore.
    /// </summary>
    void physicsUpdate(ELVERELPhysicsEngine.ELVERELRigidBody self)
    {
        if (played)
        {

            var position = self.position;
            if ((position.x > rightGoalUpperBoundVector().x + 0.1f && position.y < rightGoalUpperBoundVector().y && position.y > rightGoalLowerBoundVector().y))
            {
                self.velocity = Vector2.zero;
                self.component.disable();
            }
            else if ((position.x < leftGoalUpperBoundVector().x - 0.1f && position.y < leftGoalUpperBoundVector().y && position.y > leftGoalLowerBoundVector().y))
            {
                self.velocity = Vector2.zero;
                self.component.disable();
            }
        }
    }

	/// <summary>
	/// Starts a new search; the lists must hold at least five pieces each, and the call ends by
	/// running the first trial through playNext.
	/// </summary>
	public void play(List<Player> p1Pos, List<Player> p2Pos, Vector3 ballPos, Quaternion ballRotation, bool firstTurn, bool turnP1, int powerP1, int powerP2)
	{
		sayOnce = true;
		cancel = false;
		this.turnP1 = turnP1;
		ball.lockState ();
		p1PlayersOrigin.Clear ();
		p2PlayersOrigin.Clear ();
		activePowerP1 = powerP1;
		activePowerP2 = powerP2;
		for (int i = 0; i < 5; i++) {
			// Real positions are made relative to ball.center and then moved into the AI arena
			// around playerOriginPos.
			p1PlayersOrigin.Add (p1Pos[i].transform.position + playerOriginPos - ball.center);
			p2PlayersOrigin.Add (p2Pos[i].transform.position + playerOriginPos - ball.center);
		}
		ballOrigin = ballPos + playerOriginPos;
		ballRot = ballRotation;
		for (int i = 0; i < 5; i++) {
			p1Players[i].transform.position = p1PlayersOrigin [i];
			// Mass, radius, scale and canceled flag are copied so trials use the same sizes and
			// skip the same pieces as the real game.
			p1Players[i].GetComponent<PhysicsComponent>().mass = p1Pos[i].GetComponent<PhysicsComponent>().mass;
			p1Players[i].GetComponent<PhysicsComponent>().radius = p1Pos[i].GetComponent<PhysicsComponent>().radius;
			p1Players[i].transform.localScale = p1Pos[i].transform.localScale;
			p1Players[i].canceled = p1Pos[i].canceled;

			p2Players[i].transform.position = p2PlayersOrigin [i];
			p2Players[i].GetComponent<PhysicsComponent>().mass = p2Pos[i].GetComponent<PhysicsComponent>().mass;
			p2Players[i].GetComponent<PhysicsComponent>().radius = p2Pos[i].GetComponent<PhysicsComponent>().radius;
			p2Players[i].transform.localScale = p2Pos[i].transform.localScale;
			p2Players[i].canceled = p2Pos[i].canceled;
		}
		transform.position = ballOrigin;
		transform.rotation = ballRot;
		player = -1;
		power = 0;
		direction = 0;
		// Starts at the worst value for the moving side, so the first scored trial always replaces
		// it: P1 keeps scores at or below it, P2 at or above.
		bestScore = turnP1 ? 20000 : -20000;
        turnStartPoint = fieldScore();
		isFirstTurn = firstTurn;
        timeStart = Time.realtimeSinceStartup;
		skip = false;
		playNext ();
	}

	/// <summary>
	/// Scores the trial that just finished, then advances to the next candidate and runs it; player
	/// counts up fastest, and direction moves on each time player wraps.
	/// </summary>
	void playNext()
	{
		if (cancel) {
            return;
		}
		// When the turn clock runs low, the best shot so far is played at once and the remaining
		// candidates are dropped.
		if (player != -1 && turnTime.lastShown < (GameStartSettings.turnTime / 4f)) {
            played = false;
            print(" Best: " + bestPlayer + " " + bestDirection + " " + bestPower + " " + bestScore + " " + isFirstTurn);
            ball.unlockState();
            PlayGoodMove(turnStartPoint, bestScore);
            ball.playAI(bestPlayer, bestPower, bestDirection);
            return;
		}
		// player, power and direction still hold the finished trial here, so the recorded best
		// matches the simulated shot; on a skipped candidate nothing was simulated and nothing is
		// scored.
		if (!skip) {
			double fScore = fieldScore();
			// Ties replace the stored best, so the latest of several equal trials wins.
			if (player != -1 && turnP1 && fScore <= bestScore) {
				bestDirection = direction;
				bestPlayer = player;
				if (bestPlayer == -1)
				{
					bestPlayer = 0;
				}
				bestPower = power;
				bestScore = fScore;
				// A goal score cannot be beaten, so the search stops and plays it at once.
				if (fScore <= -20000) {
                    played = false;
                    print(" Best: " + bestPlayer + " " + bestDirection + " " + bestPower + " " + bestScore + " " + isFirstTurn);
                    ball.unlockState();
                    ball.playAI(bestPlayer, bestPower, bestDirection);
                    PlayGoodMove(turnStartPoint, bestScore);
                    return;
				}
			}
			else if (player != -1 && !turnP1 && fScore >= bestScore) {
				bestDirection = direction;
				bestPlayer = player;
				bestPower = power;
				bestScore = fScore;
				if (fScore >= 20000) {
                    played = false;
                    print(" Best: " + bestPlayer + " " + bestDirection + " " + bestPower + " " + bestScore + " " + isFirstTurn);
                    ball.unlockState();
                    ball.playAI(bestPlayer, bestPower, bestDirection);
                    PlayGoodMove(turnStartPoint, bestScore);
                    return;
				}
			}
		}
		// Every candidate uses power 3; only player and direction vary.
		skip = false;
		power = 3;
		player++;
		// With mind control the player index runs to 9 so the opponent's pieces are tried too; on
		// wrap the next direction starts.
		if ((turnP1 && activePowerP1 == PowerInfo.MIND_CONTROL) || (!turnP1 && activePowerP2 == PowerInfo.MIND_CONTROL) ? player >= 10 : player >= 5) {
			player = 0;
			direction++;
			// 14 directions at most levels and 28 at level 5; with five pieces that is at most 70
			// or 140 trials, and twice that with mind control.
			int directionsAmount = 14;
			if (GameStartSettings.AILevel == 5) {
				directionsAmount = 28;
			}
			if (direction >= directionsAmount) {
                played = false;
                print(" Best: " + bestPlayer + " " + bestDirection + " " + bestPower + " " + bestScore + " " + isFirstTurn);
                ball.unlockState();
                ball.playAI(bestPlayer, bestPower, bestDirection);
                PlayGoodMove(turnStartPoint, bestScore);
                return;
			}
		}
        // Every piece and the ball are re-enabled and put back at their origins, since the last
        // trial may have disabled or moved them.
        GetComponent<PhysicsComponent>().enable();
		for (int i = 0; i < 5; i++) {
			p1Players[i].transform.position = p1PlayersOrigin [i];
            p1Players[i].GetComponent<PhysicsComponent>().enable();

			p2Players[i].transform.position = p2PlayersOrigin [i];
            p2Players[i].GetComponent<PhysicsComponent>().enable();
		}
		transform.position = ballOrigin;
		transform.rotation = ballRot;
		// Indexes below 5, or any index without mind control, check the mover's own piece; indexes
		// 5 to 9 under mind control check the opponent's piece at player - 5.
		if ((((turnP1 && activePowerP1 == PowerInfo.MIND_CONTROL) || (!turnP1 && activePowerP2 == PowerInfo.MIND_CONTROL)) && player < 5) || (!((turnP1 && activePowerP1 == PowerInfo.MIND_CONTROL) || (!turnP1 && activePowerP2 == PowerInfo.MIND_CONTROL)))) {
			if ((turnP1 && p1Players [player].canceled) || (!turnP1 && p2Players [player].canceled)) {
				skip = true;
			}
		} else if ((turnP1 && activePowerP1 == PowerInfo.MIND_CONTROL) || (!turnP1 && activePowerP2 == PowerInfo.MIND_CONTROL)) {
			if (player >= 5) {
				if ((turnP1 && p2Players [player - 5].canceled) || (!turnP1 && p1Players [player - 5].canceled)) {
					skip = true;
				}
			}
		}
		// A skipped candidate recurses straight to the next one, so the skip check above sees skip
		// set and scores nothing.
		if (!skip) {
			playAI (player, power, direction);
		} else {
			playNext ();
		}
	}

	/// <summary>
	/// Fires one trial shot and starts the AI simulation; Update picks up the result once the
	/// engine is done.
	/// </summary>
	public void playAI(int player, int power, int direction)
	{
		// Rotation angles in degrees around z; the first 14 entries serve the normal search and
		// all 28 serve level 5.
		float[] directions = {0f, 5.625f, -5.625f, 11.25f, -11.25f, 22.5f, -22.5f, 45f, -45f, 90f, -90f, 135f, -135f, 180f, 2.8125f, -2.8125f, 8.4375f, -8.4375f, 16.875f, -16.875f, 33.75f, -33.75f, 67.5f, -67.5f, 112.5f, -112.5f, 157.5f, -157.5f};
		Vector3 targetPosition;
		if ((player >= 5 && ((turnP1 && activePowerP1 == PowerInfo.MIND_CONTROL) || (!turnP1 && activePowerP2 == PowerInfo.MIND_CONTROL)))) {
			targetPosition = this.transform.position - (turnP1 ? p2Players [player - 5].transform.position : p1Players [player - 5].transform.position);
		}
		else
		{
			targetPosition = this.transform.position - (turnP1 ? p1Players [player].transform.position : p2Players [player].transform.position);
		}
		// Dividing by the length gives a unit vector pointing from the chosen piece to the ball.
		targetPosition = targetPosition / (Vector3.Distance (Vector3.zero, targetPosition));
		// The shot is that unit vector times 20, turned by the chosen angle: index 7 turns it 45
		// degrees.
		Vector3 force = Quaternion.Euler (0, 0, directions [direction]) * (targetPosition * 20f);
		// If the opponent holds SLOW_DOWN, the force drops from 20 to 8.
		if ((turnP1 && ball.activePowerP2 == PowerInfo.SLOW_DOWN) || (!turnP1 && ball.activePowerP1 == PowerInfo.SLOW_DOWN)) {
			force /= 2.5f;
		}
		if (turnP1) {
			if ((player < 5)) {
				p1Players [player].GetComponent<PhysicsComponent> ().changeVelocity (force);
			} else if (activePowerP1 == PowerInfo.MIND_CONTROL) {
				p2Players[player - 5].GetComponent<PhysicsComponent>().changeVelocity (force);
			}
		} else {
			if ((player < 5)) {
				p2Players[player].GetComponent<PhysicsComponent>().changeVelocity (force);
			} else if (activePowerP2 == PowerInfo.MIND_CONTROL) {
				p1Players[player - 5].GetComponent<PhysicsComponent>().changeVelocity (force);
			}
		}
		played = true;

        GetComponent<PhysicsComponent>().start();
	}

    /// <summary>
    /// Scores the AI ball's position: lower is better for player 1, who attacks the right goal, and
    /// higher is better for player 2, who attacks the left goal.
    /// </summary>
    public double fieldScore() {
		// A ball past the right goal line inside the mouth is -20000, the best result for P1,
		// except on a first turn when P1 is moving, where it counts as +20000, the worst.
		if ((transform.position.x > rightGoalUpperBoundVector().x + 0.1f && transform.position.y < rightGoalUpperBoundVector().y && transform.position.y > rightGoalLowerBoundVector().y))
		{
			if (isFirstTurn && turnP1) {
				return 20000;
			}
			return -20000;
        }
		else if ((transform.position.x < leftGoalUpperBoundVector().x - 0.1f && transform.position.y < leftGoalUpperBoundVector().y && transform.position.y > leftGoalLowerBoundVector().y))
		{
			if (isFirstTurn && !turnP1) {
				return -20000;
			}
			return 20000;
		}
		// Away from the goals the score sums terms that rise near the left goal and fall near the
		// right one, so at the exact centre they cancel to 0.
		double fScore = 0;
		Vector3 ballPos = new Vector3 (transform.position.x, transform.position.y, 0);
		Vector3 leftGateUp = leftGoalUpperBoundVector ();
		Vector3 rightGateUp = rightGoalUpperBoundVector ();
		Vector3 leftGateDown = leftGoalLowerBoundVector ();
		Vector3 rightGateDown = rightGoalLowerBoundVector ();
		Vector3 gateCenterLeft = (leftGateDown + leftGateUp) / 2;
		Vector3 gateCenterRight = (rightGateDown + rightGateUp) / 2;
		// top is about 17.39; at a distance of 17.39 from a goal center the term is (10)^2 =
		// 100, at half that distance 400.
		float top = Mathf.Sqrt (302.48996f);
        float lScore = top / Vector3.Distance (gateCenterLeft, transform.position) * 10;
		lScore *= lScore;
		float rScore = top / Vector3.Distance (gateCenterRight, transform.position) * 10;
		rScore *= rScore;
		fScore += lScore;
		fScore -= rScore;
		// Each goal's opening angle as seen from the ball, times 10; from the centre, with a 3
		// unit mouth at 6.7 units, it is about 25.2 degrees, so 252.
		float angleLeft = Vector3.Angle (leftGateUp - ballPos, leftGateDown - ballPos) * 10;
		float angleRight = Vector3.Angle (rightGateUp - ballPos, rightGateDown - ballPos) * 10;
		fScore += angleLeft;
		fScore -= angleRight;
		// Any piece of either team inside the triangle from the ball to a goal's posts costs 100
		// toward the side attacking that goal.
		for (int i = 0; i < 5; i++) {
			if (PointInTriangle(p1Players[i].transform.position, transform.position, rightGateDown, rightGateUp) == true) {
				fScore += 100;
			}
			if (PointInTriangle(p2Players[i].transform.position, transform.position, rightGateDown, rightGateUp)) {
				fScore += 100;
			}
			if (PointInTriangle(p1Players[i].transform.position, transform.position, leftGateDown, leftGateUp)) {
				fScore -= 100;
			}
			if (PointInTriangle(p2Players[i].transform.position, transform.position, leftGateDown, leftGateUp)) {
				fScore -= 100;
			}
		}
		// Pieces within 3.5 units of the ball count too: a P1 piece on its left lowers the score
		// by 100, and a P2 piece on its right raises it by 100.
		for (int i = 0; i < 5; i++) {
			if (p1Players[i].transform.position.x < transform.position.x) {
				if (pointInsideCircle(p1Players[i].transform.position, transform.position, 3.5f)) {
					fScore -= 100;
				}
			}
			if (p2Players[i].transform.position.x > transform.position.x) {
				if (pointInsideCircle(p2Players[i].transform.position, transform.position, 3.5f)) {
					fScore += 100;
				}
			}
		}
		return fScore;
	}

	public float getUpperGoalLimit()
	{
		return 1.5f;
	}

	public float getLowerGoalLimit()
	{
		return -1.5f;
	}

	public float getLeftGoalLimit()
	{
		return -6.7f;
	}

	public float getRightGoalLimit()
	{
		return 6.7f;
	}

	/// <summary>
	/// The left goal shrinks to half height when P1 holds SMALLER_GOAL and grows by half when P2
	/// holds BIGGER_GOAL; with neither, its posts sit at y +/-1.5 around playerOriginPos.
	/// </summary>
	public Vector3 leftGoalUpperBoundVector()
	{
		float multiplier = 1;
		if (activePowerP1 == PowerInfo.SMALLER_GOAL) {
			multiplier -= 0.5f;
		}
		if (activePowerP2 == PowerInfo.BIGGER_GOAL) {
			multiplier += 0.5f;
		}
		return new Vector3 (getLeftGoalLimit () + playerOriginPos.x, getUpperGoalLimit () * multiplier + playerOriginPos.y);
	}

	public Vector3 leftGoalLowerBoundVector()
	{
		float multiplier = 1;
		if (activePowerP1 == PowerInfo.SMALLER_GOAL) {
			multiplier -= 0.5f;
		}
		if (activePowerP2 == PowerInfo.BIGGER_GOAL) {
			multiplier += 0.5f;
		}
		return new Vector3 (getLeftGoalLimit () + playerOriginPos.x, getLowerGoalLimit () * multiplier + playerOriginPos.y);
	}

	public Vector3 rightGoalUpperBoundVector()
	{
		float multiplier = 1;
		if (activePowerP2 == PowerInfo.SMALLER_GOAL) {
			multiplier -= 0.5f;
		}
		if (activePowerP1 == PowerInfo.BIGGER_GOAL) {
			multiplier += 0.5f;
		}
		return new Vector3 (getRightGoalLimit () + playerOriginPos.x, getUpperGoalLimit () * multiplier + playerOriginPos.y);
	}

	public Vector3 rightGoalLowerBoundVector()
	{
		float multiplier = 1;
		if (activePowerP2 == PowerInfo.SMALLER_GOAL) {
			multiplier -= 0.5f;
		}
		if (activePowerP1 == PowerInfo.BIGGER_GOAL) {
			multiplier += 0.5f;
		}
		return new Vector3 (getRightGoalLimit () + playerOriginPos.x, getLowerGoalLimit () * multiplier + playerOriginPos.y);
	}

	/// <summary>
	/// Uses only x and y; points exactly on the edges from p0 are not inside. For p0 (0,0), p1
	/// (2,0), p2 (0,2) and p (0.5,0.5), s = 1, t = 1 and A = 4, so it returns true.
	/// </summary>
	public static bool PointInTriangle(Vector3 p, Vector3 p0, Vector3 p1, Vector3 p2)
	{
		float s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
		float t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

		// s and t are barycentric weights scaled by twice the area; opposite signs mean p is
		// outside.
		if ((s < 0) != (t < 0))
			return false;

		// A is twice the signed area; flipping all three signs when it is negative makes the test
		// work for either winding.
		double A = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;
		if (A < 0.0)
		{
			s = -s;
			t = -t;
			A = -A;
		}
		return s > 0 && t > 0 && (s + t) <= A;
	}

	/// <summary>
	/// Compares squared x/y distance with the squared radius, so no square root is taken and a
	/// point on the circle counts as inside.
	/// </summary>
	public static bool pointInsideCircle(Vector3 p1, Vector3 p2, float radius)
	{
		if ((p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y) <= radius * radius)
			return true;
		return false;
	}

	/// <summary>
	/// True only when the AI ball and every AI piece on both teams report sleeping.
	/// </summary>
	bool isStable()
	{
		if (GetComponent<PhysicsComponent>().isSleeping() == false)
			return false;
		foreach (var item in p1Players)
		{
			if (item.GetComponent<PhysicsComponent>().isSleeping() == false)
				return false;
		}
		foreach (var item in p2Players)
		{
			if (item.GetComponent<PhysicsComponent>().isSleeping() == false)
				return false;
		}
		return true;
	}

    /// <summary>
    /// Runs when the AI ball touches another body, and only names starting with AIBlue or AIRed
    /// trigger power effects.
    /// </summary>
    void collisionHandler(ELVERELPhysicsEngine.ELVERELRigidBody self, ELVERELPhysicsEngine.ELVERELRigidBody other)
    {
        // Under P1's DODGE_BALL a blue piece that touches the ball is stopped and disabled.
        if (other.component._name.StartsWith("AIBlue"))
        {
            if (activePowerP1 == PowerInfo.DODGE_BALL) 
            {
				other.velocity = Vector2.zero;
				other.component.disable();
			}
			// Under P2's BURNING_MAN, during a P1 turn, the ball is sent back to the arena centre
			// and stopped.
			if (activePowerP2 == PowerInfo.BURNING_MAN)
            {
				if (turnP1)
                {
					self.velocity = Vector2.zero;
                    self.position = playerOriginPos;
				}
			}
		} 
        else if (other.component._name.StartsWith("AIRed"))
        {
			if (activePowerP2 == PowerInfo.DODGE_BALL)
            {
				other.velocity = Vector2.zero;
				other.component.disable();
			}
			if (activePowerP1 == PowerInfo.BURNING_MAN)
            {
				if (!turnP1)
                {
					self.velocity = Vector2.zero;
					self.position = playerOriginPos;
				}
			}
		}
	}

	void resetBall()
	{
		transform.position = playerOriginPos;
	}

	public void cancelTurn()
	{
		// Clearing played stops Update from resuming the search after the running simulation ends.
		played = false;
		ball.unlockState ();
		cancel = true;
		// -1 marks that no shot was chosen; cancel stays set, so playNext does nothing until
		// the next turn's play clears it.
		bestPlayer = -1;
	}

    /// <summary>
    /// Each voice method picks a clip with Random.Range over its array, whose upper bound is
    /// exclusive, and plays it on the shared audio source.
    /// </summary>
    public void PlayGoalConceded()
    {
        var index = Random.Range(0, goalConceded.Length);
        audioSource.clip = (AudioClip)goalConceded[index];
        audioSource.Play();
    }

    public void PlayGoalScored()
    {
        var index = Random.Range(0, goalScored.Length);
        audioSource.clip = (AudioClip)goalScored[index];
        audioSource.Play();
    }

    public void PlayGoodMove()
    {
        var index = Random.Range(0, goodMove.Length);
        audioSource.clip = (AudioClip)goodMove[index];
        audioSource.Play();
    }

	public void PlayMatchLost()
	{
		var index = Random.Range(0, matchLost.Length);
        audioSource.clip = (AudioClip)matchLost[index];
		audioSource.Play();
	}

    public void PlayMatchStart()
    {
        var index = Random.Range(0, matchStart.Length);
        audioSource.clip = (AudioClip)matchStart[index];
        audioSource.Play();
    }

    public void PlayMatchWon()
    {
        var index = Random.Range(0, matchWon.Length);
        audioSource.clip = (AudioClip)matchWon[index];
        audioSource.Play();
    }

    public void PlayPlayerIdle()
    {
        var index = Random.Range(0, playerIdle.Length);
        audioSource.clip = (AudioClip)playerIdle[index];
        audioSource.Play();
    }

    public void PlaySelfConcede()
    {
        // With no self-concede clips for this AI level, a goal-conceded clip plays instead.
        if (selfConcede.Length == 0) {
            PlayGoalConceded();
			return;
        }
		var index = Random.Range(0, selfConcede.Length);
		audioSource.clip = (AudioClip)selfConcede[index];
		audioSource.Play();
    }

    public void PlaySelfScore()
    {
		var index = Random.Range(0, selfScore.Length);
		audioSource.clip = (AudioClip)selfScore[index];
		audioSource.Play();
    }

    public void PlaySuperPower()
    {
        var index = Random.Range(0, superPower.Length);
        audioSource.clip = (AudioClip)superPower[index];
        audioSource.Play();
    }

	/// <summary>
	/// Voices a good move when the best score is a goal, or when it reaches at least 1000 toward
	/// the mover and at least double the start score; for P1, a start of -600 and a best of -1300
	/// pass both tests.
	/// </summary>
	void PlayGoodMove(double turnStartPoint, double bestScore) {
        if (turnP1) 
        {
            if (bestScore <= -20000 || (bestScore <= 2 * turnStartPoint && bestScore <= -1000))
            {
				PlayGoodMove();
			}
		} 
        else
        {
			if (bestScore >= 20000 || (bestScore >= 2 * turnStartPoint && bestScore >= 1000))
            {
				PlayGoodMove();
			}
		}
	}
}
