using UnityEngine;


/// <summary>
/// Counts down a turn on real time, which keeps running during timescale changes, and calls
/// ball.timeUp once when the turn runs out.
/// </summary>
public class TurnTimeScript : MonoBehaviour
{
    private float timeFinish, stopTime;
    private bool isTurn, heldOnPause;
    public int lastShown;
    private TextMesh turnTime;
    private Ball ball;
    // Use this for initialization
    void Start()
    {
        isTurn = false;
        turnTime = GetComponent(typeof(TextMesh)) as TextMesh;
    }

    // Update is called once per frame
    void Update()
    {
        if (isTurn)
        {
            float diff = timeFinish - Time.realtimeSinceStartup;
            if (diff <= 0)
            {
                ball.timeUp();
                isTurn = false;
            }
            // Redraws only when the whole second changes; the shown value rounds, so 2.6 left
            // shows 3.
            if (lastShown != (int)(diff))
            {
                turnTime.text = ((int)(diff + 0.5f)).ToString();
                lastShown = (int)(diff);
            }
        }
    }
    
    /// <summary>
    /// On pause, the clock is held only during an AI turn; a human turn keeps counting in real
    /// time. Only a clock that was running is held, and only that one resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            heldOnPause = isTurn && ((ball.turnP1 && ball.isP1AI) || (!ball.turnP1 && ball.isP2AI));
            if (heldOnPause)
            {
                stopTurn();
            }
        }
        else
        {
            if (heldOnPause)
            {
                resumeTurn();
            }
        }
    }

    public void initializeBall(Ball ball)
    {
        this.ball = ball;
    }

    public void startTurn()
    {
        if (ball.turnP1 && ball.activePowerP2 == PowerInfo.TIME_UP
           || !ball.turnP1 && ball.activePowerP1 == PowerInfo.TIME_UP)
        {
            // Rival power 19 halves the turn, using integer division, so a turn of 15 gives 7.
            lastShown = GameStartSettings.turnTime/2;
            timeFinish = Time.realtimeSinceStartup + GameStartSettings.turnTime/2;
        }
        else {
            lastShown = GameStartSettings.turnTime;
            timeFinish = Time.realtimeSinceStartup + GameStartSettings.turnTime;
        }
        isTurn = true;
    }
    public void stopTurn()
    {
        stopTime = Time.realtimeSinceStartup;
        isTurn = false;
    }
    public void resumeTurn()
    {
        // Moves the end forward by the paused span; this relies on stopTurn having set stopTime.
        timeFinish += (Time.realtimeSinceStartup - stopTime);
        isTurn = true;
    }
}
