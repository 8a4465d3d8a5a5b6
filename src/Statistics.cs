/*
 * Shows match, goal and super-power totals from GameData in two side-by-side Text blocks, labels
 * and values. The player scrolls them with a drag that keeps coasting and slows after release.
 * Start builds both strings once so each value lands on the same line as its label. Each Update
 * clamps the scroll between y -12 and 55, applies the leftover flick speed, reads input, and moves
 * both texts with the pointer while a press that began on StatisticsMenuCanvas lasts. CheckTouch
 * records the press and turns the last drag step into a flick speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Statistics : MonoBehaviour
{   
    private Text values;
    private Text labels;

    private GameObject touched;
    
    /// <summary>
    /// World point of the pointer at the last drag step; each frame the texts move by the pointer's
    /// y change since this point.
    /// </summary>
    private Vector2 touchOrigin = Vector2.zero;
    /// <summary>
    /// Real time of the latest drag frame; the flick speed divides the final drag step by the time
    /// since then.
    /// </summary>
    float time1;
    /// <summary>
    /// Scroll speed in world units per second after release; 0 means still.
    /// </summary>
    float velocity;
    // Use this for initialization
    void Start()
    {
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            if (text.name == "Values")
            {
                values = text;
            }
            else if (text.name == "Labels")
            {
                labels = text;
            }
        }

        
        string formattedLabels = string.Empty;
        string formattedValues = string.Empty;

        int allWon = 0;
        int allLost = 0;

        // Loops from 5 down to 1 and prepends each block, so the text reads difficulty 1 first and
        // 5 last.
        for (int i = 5; i >= 1; i--)
        {
            int wins = GameData.getWins(i);
            int loses = GameData.getLoses(i);

            formattedLabels = "\n\t" + SinglePlayerGameSettingsMenu.getDifficultyName(i) + ":\n\t\tTotal:\n\t\tWon:\n\t\tLost:\n" + formattedLabels;
            // Each label block is a blank line, a name line and three count lines. The two leading
            // newlines here end the blank and name lines, so the counts line up with Total, Won
            // and Lost. Any change to one string's line count must be matched in the other.
            formattedValues = "\n\n" + (wins + loses) + "\n" + wins + "\n" + loses + "\n" + formattedValues;

            allLost += loses;
            allWon += wins;
        }
        formattedLabels = "Matches:\n\n\tAll:\n\t\tTotal:\n\t\tWon:\n\t\tLost:\n" + formattedLabels;
        // Three newlines match the header's Matches, blank and All lines.
        formattedValues = "\n\n\n" + (allWon + allLost) + "\n" + allWon + "\n" + allLost + "\n" + formattedValues;




        string formattedGoalLabels = string.Empty;
        string formattedGoalValues = string.Empty;

        int allGoalsScored = 0;
        int allGoalsConceded = 0;

        for (int i = 5; i >= 1; i--)
        {
            int goalsScored = GameData.getGoalsScored(i);
            int goalsConceded = GameData.getGoalsConceded(i);

            formattedGoalLabels = "\n\t" + SinglePlayerGameSettingsMenu.getDifficultyName(i) + ":\n\t\tScored:\n\t\tConceded:\n\t\tRatio:\n" + formattedGoalLabels;
            // A difficulty with no goals conceded shows - instead of a ratio, so no division by
            // zero occurs.
            formattedGoalValues = "\n\n" + goalsScored + "\n" + goalsConceded + "\n" + ((goalsConceded == 0) ? "-" : ((goalsScored / goalsConceded).ToString())) + "\n" + formattedGoalValues;

            allGoalsConceded += goalsConceded;
            allGoalsScored += goalsScored;            
        }
        formattedGoalLabels = "\nGoals\n\n\tAll:\n\t\tScored:\n\t\tConceded:\n\t\tRatio:\n" + formattedGoalLabels;
        // Four leading newlines match the header's blank, Goals, blank and All lines.
        formattedGoalValues = "\n\n\n\n" + allGoalsScored + "\n" + allGoalsConceded + "\n" + ((allGoalsConceded == 0) ? "-" : ((allGoalsScored / allGoalsConceded).ToString())) + "\n" + formattedGoalValues;





        string formattedSuperPowerLabels = string.Empty;
        string formattedSuperPowerValues = string.Empty;

        int allSuperPowerBought = 0;
        int allSuperPowerUsed = 0;

        // Same prepend pattern over power numbers 20 down to 1, so power 1 is listed first.
        for (int i = 20; i >= 1; i--)
        {
            int buys = GameData.getSuperPowerBought(i);
            int used = GameData.getSuperPowerUsed(i);

            formattedSuperPowerLabels = "\n\t" + PowerInfo.getPowerName(i) + ":\n\t\tBought:\n\t\tUsed:\n" + formattedSuperPowerLabels;
            formattedSuperPowerValues = "\n\n" + buys + "\n" + used + "\n" + formattedSuperPowerValues;

            allSuperPowerBought += buys;
            allSuperPowerUsed += used;
        }
        formattedSuperPowerLabels = "\nSuperPowers:\n\n\tAll:\n\t\tBought:\n\t\tUsed:\n" + formattedSuperPowerLabels;
        formattedSuperPowerValues = "\n\n\n\n" + allSuperPowerBought + "\n" + allSuperPowerUsed + "\n" + formattedSuperPowerValues;





        labels.text = formattedLabels + "\n---------------\n" + formattedGoalLabels + "\n---------------\n" + formattedSuperPowerLabels;
        values.text = formattedValues + "\n---------------\n" + formattedGoalValues + "\n---------------\n" + formattedSuperPowerValues;
    }

    private void Update()
    {
        // Clamping runs at the start of each frame, so an inertia step can overshoot the range for
        // one frame before it is pulled back and stopped.
        if (labels.transform.position.y < -12)
        {
            labels.transform.position = new Vector3(labels.transform.position.x, -12, labels.transform.position.z);
            values.transform.position = new Vector3(values.transform.position.x, -12, values.transform.position.z);
            velocity = 0;
        }
        if (labels.transform.position.y > 55)
        {
            labels.transform.position = new Vector3(labels.transform.position.x, 55, labels.transform.position.z);
            values.transform.position = new Vector3(values.transform.position.x, 55, values.transform.position.z);
            velocity = 0;
        }
        if (velocity != 0)
        {
            labels.transform.position = new Vector3(labels.transform.position.x, labels.transform.position.y + (Time.deltaTime * velocity), labels.transform.position.z);
            values.transform.position = new Vector3(values.transform.position.x, values.transform.position.y + (Time.deltaTime * velocity), values.transform.position.z);

            // Speed decays by twice itself per second: at 10 with a 0.1 second frame the step
            // removes 2, leaving 8. Once its size drops below 0.1 it is set to 0. For negative
            // speed accel is also negative, so subtracting it moves the speed up toward 0.
            if (velocity < 0)
            {
                float accel = (velocity * 2) * Time.deltaTime;
                if (velocity > -0.1f)
                {
                    velocity = 0;
                }
                else
                {
                    velocity -= accel;
                }


            }
            else
            {
                float accel = (velocity * 2) * Time.deltaTime;
                if (velocity < 0.1f)
                {
                    velocity = 0;
                }
                else
                {
                    velocity -= accel;
                }
            }
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    CheckTouch(Input.GetTouch(0).position, "began");
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    CheckTouch(Input.GetTouch(0).position, "ended");
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    // A cancelled touch ends the drag without a flick.
                    touched = null;
                }
            }
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                CheckTouch(Input.mousePosition, "began");
            }
            if (Input.GetMouseButtonUp(0))
            {
                CheckTouch(Input.mousePosition, "ended");
            }
        }

        // Drags only while a press that began on the canvas lasts; its release or cancel clears
        // touched.
        if ((touched != null) && (touched.name == "StatisticsMenuCanvas"))
        {
            Vector3 tPos = new Vector2(0, 0);
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                tPos = Input.mousePosition;
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                tPos = Input.GetTouch(0).position;
            }

            Vector3 wp = Camera.main.ScreenToWorldPoint(tPos);
            Vector2 curPos = new Vector2(wp.x, wp.y);
            
            // A step that would take the texts to -12 or below, or to 55 or above, is skipped.
            // touchOrigin then stays put, so the next frame measures from the same point.
            if ((labels.transform.position.y + (curPos.y - touchOrigin.y)) > -12)
            {
                if ((labels.transform.position.y + (curPos.y - touchOrigin.y)) < 55)
                {
                    // Logs the drag numbers whenever the two y values differ in their string
                    // forms.
                    if (curPos.y.ToString() != touchOrigin.y.ToString())
                    {
                        print("111 " + curPos.y + " " + touchOrigin.y + " " + (curPos.y - touchOrigin.y) + " " + (labels.transform.position.y + (curPos.y - touchOrigin.y)) + " " + labels.transform.position.y);
                    }
                    float change = curPos.y - touchOrigin.y;
                    labels.transform.position = new Vector3(labels.transform.position.x, labels.transform.position.y + change, labels.transform.position.z);
                    values.transform.position = new Vector3(values.transform.position.x, values.transform.position.y + change, values.transform.position.z);
                    touchOrigin = curPos;
                }
            }

            // Stamped every dragging frame, so at release the time base is the last drag frame.
            time1 = Time.realtimeSinceStartup;
        }
    }

    private void CheckTouch(Vector2 pos, string phase)
    {
        Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
        Collider2D col = Physics2D.OverlapPoint(touchPos);

        if (col != null)
        {
            if (phase == "began")
            {
                touched = col.gameObject;
                print(touched);
                // A new press resets the drag origin and stops any coasting.
                touchOrigin = touchPos;
                velocity = 0;
            }
        }
        // Acts only when the release hits the pressed object. Any collider named ButtonYes closes
        // this panel by moving it to x -20, since its parent is not checked.
        if ((col != null) && (col.gameObject == touched) && (phase == "ended"))
        {
            switch (col.name)
            {
                case "ButtonYes":
                    {
                        transform.position = new Vector3(-20, transform.position.y, transform.position.z);
                        break;
                    }
            }

            if ((touched != null) && (touched.name == "StatisticsMenuCanvas"))
            {
                float time2 = Time.realtimeSinceStartup;

                // CheckTouch runs before the drag step in Update, so touchOrigin usually still
                // holds the previous frame's point. Moving 0.5 units in 0.02 seconds gives a speed
                // of 25.
                velocity = (touchPos.y - touchOrigin.y) / (time2 - time1);
                touched = null;
            }
        }
        else
        {
            // A release off the canvas, or over another object, still turns the drag's last step
            // into a flick.
            if ((phase == "ended") && (touched != null) && (touched.name == "StatisticsMenuCanvas"))
            {
                float time2 = Time.realtimeSinceStartup;
                velocity = (touchPos.y - touchOrigin.y) / (time2 - time1);
                touched = null;
            }
        }
    }
}
