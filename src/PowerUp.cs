/*
 * Runs one power button. The slot number comes from the object name, and the team from its
 * parent's name. Start reads the slot's power from GameStartSettings and shows its sprite. For a
 * human side it also starts a tap hint on the first non-empty slot. Update forwards taps only on
 * the owning side's turn and only while the slot holds an unused power. A tap that starts and ends
 * on this button calls usePower, which asks the ball to activate the power and then locks the
 * button.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{
    /// <summary>
    /// True until the power tap tutorial has been finished once.
    /// </summary>
    private bool showPowerTapTutorial;
    private int powerUpNo, team;
    public int powerNo;
    public bool used;
    private Ball ball;
    private GameObject touched;
    private SpriteRenderer notUsable;
    // Use this for initialization
    void Start()
    {
        showPowerTapTutorial = PlayerPrefs.GetInt("ShowPowerTapTutorial", 0) == 0 ? true : false;
        used = false;
        GameObject gameObjBall = GameObject.FindGameObjectWithTag("Ball");
        ball = gameObjBall.GetComponent<Ball>();
        foreach (var item in GetComponentsInChildren<SpriteRenderer>())
        {
            if (item.name == "NotUseable")
                notUsable = item;
        }

        // The name must be "power" followed by a number. For example, power3 gives slot 3, which
        // is read from index 2 of the team's array.
        powerUpNo = int.Parse(name.Replace("power", string.Empty));
        // A parent name starting with "Red" is team 0; any other is team 1. Player uses 1 and 2
        // instead.
        if (transform.parent.name.StartsWith("Red"))
        {
            team = 0;
        }
        else
        {
            team = 1;
        }


        if (team == 0)
        {
            if (!GameStartSettings.isP1AI && showPowerTapTutorial)
            {
                // The hint starts only on the first non-empty slot. For power3, indexes 1 and 0
                // must both be 0 and index 2 must be nonzero.
                bool firstPowerUp = true;
                for (int i = powerUpNo - 1; i > 0; i--)
                {
                    if (GameStartSettings.p1Powers[i - 1] > 0)
                    {
                        firstPowerUp = false;
                    }
                }
                if (firstPowerUp && GameStartSettings.p1Powers[powerUpNo - 1] > 0)
                {
                    GetComponentInChildren<Animator>().SetTrigger("Start");
                }
            }
            powerNo = GameStartSettings.p1Powers[powerUpNo - 1];
        }
        else
        {

            if (!GameStartSettings.isP2AI && showPowerTapTutorial)
            {
                bool firstPowerUp = true;
                for (int i = powerUpNo - 1; i > 0; i--)
                {
                    if (GameStartSettings.p2Powers[i - 1] > 0)
                    {
                        firstPowerUp = false;
                    }
                }
                if (firstPowerUp && GameStartSettings.p2Powers[powerUpNo - 1] > 0)
                {
                    GetComponentInChildren<Animator>().SetTrigger("Start");
                }
            }
            powerNo = GameStartSettings.p2Powers[powerUpNo - 1];
        }

        // A powerNo of 0 marks an empty slot, and Update ignores empty slots.
        GetComponent<SpriteRenderer>().sprite = PowerInfo.getPowerButton(powerNo);
    }

    // Update is called once per frame
    void Update()
    {
        // Listens only when this side is human, it is its turn, and the power is present and
        // unused.
        if (team == 0 && !GameStartSettings.isP1AI && ball.turnP1)
        {
            if (powerNo != 0 && !used)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                            CheckTouch(Input.GetTouch(0).position, "began");
                        else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                            CheckTouch(Input.GetTouch(0).position, "ended");
                    }
                }
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetMouseButtonDown(0))
                        CheckTouch(Input.mousePosition, "began");
                    if (Input.GetMouseButtonUp(0))
                        CheckTouch(Input.mousePosition, "ended");
                }
            }
        }
        if (team == 1 && !GameStartSettings.isP2AI && !ball.turnP1)
        {
            if (powerNo != 0 && !used)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                            CheckTouch(Input.GetTouch(0).position, "began");
                        else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                            CheckTouch(Input.GetTouch(0).position, "ended");
                    }
                }
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetMouseButtonDown(0))
                        CheckTouch(Input.mousePosition, "began");
                    if (Input.GetMouseButtonUp(0))
                        CheckTouch(Input.mousePosition, "ended");
                }
            }
        }
    }
    /// <summary>
    /// Every button sees the same touch. A press records the object under the pointer, and a
    /// release counts only over that same object.
    /// </summary>
    void CheckTouch(Vector2 pos, string phase)
    {
        Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
        Collider2D hit = Physics2D.OverlapPoint(touchPos);
        if (hit != null && phase == "began")
            touched = hit.gameObject;
        if (hit != null && hit.gameObject == touched && phase == "ended")
        {
            if (showPowerTapTutorial && hit.name.StartsWith("power"))
            {
                GetComponentInChildren<Animator>().SetTrigger("Stop");
                PlayerPrefs.SetInt("ShowPowerTapTutorial", 1);
                showPowerTapTutorial = false;
            }
            // Both the name and the parent's name must match, so only the tapped button on this
            // side fires.
            if (hit.name == name && hit.transform.parent.name == transform.parent.name)
                usePower();
        }
    }

    /// <summary>
    /// Checks the turn again. It succeeds only if the power is unused and ball.addPower accepts it;
    /// then the NotUseable overlay appears and the button locks. Any other outcome plays the error
    /// sound and returns false.
    /// </summary>
    public bool usePower()
    {
        if ((team == 0 && ball.turnP1) || (team == 1 && !ball.turnP1))
        {
            if (!used && ball.addPower(powerNo))
            {
                notUsable.enabled = true;
                used = true;
                return true;
            }
        }
        ball.PlayErrorSound();
        return false;
    }
}
