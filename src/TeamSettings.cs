/*
 * Drives the team settings hub. A tap on one of its buttons opens the super-power, formation,
 * statistics or achievements panel, or returns to the scene popped from GeneralData.Scenes. Start
 * finds each panel by tag. Input flows from Update through CheckTouch, which plays the button
 * sound on press and acts on a release over the pressed object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TeamSettings : SoundSource
{
    private PowerChooseMenu pcm;
    private Formations formations;
    private Statistics statistics;
    private GameObject achivements;

    private GameObject touched;
    // Use this for initialization
    void Start()
    {
        // Each tagged object's first MonoBehaviour is cast to the menu type, so it must be that
        // component or the cast throws.
        pcm = (PowerChooseMenu)GameObject.FindGameObjectWithTag("Power Choose Menu").GetComponent<MonoBehaviour>();
        formations = (Formations)GameObject.FindGameObjectWithTag("Formations Menu").GetComponent<MonoBehaviour>();
        statistics = (Statistics)GameObject.FindGameObjectWithTag("Statistics Menu").GetComponent<MonoBehaviour>();
        achivements = GameObject.FindGameObjectWithTag("Achivements Menu");


        // Called here, with removeFromMenuSources called in OnDestroy, so the pair brackets this
        // object's life.
        addToMenuSources();
    }
    private void OnDestroy()
    {
        removeFromMenuSources();
    }

    private void Update()
    {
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
            }
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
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
    }

    private void CheckTouch(Vector2 pos, string phase)
    {
        Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
        Collider2D col = Physics2D.OverlapPoint(touchPos);

        // A press on empty space forgets the last button, so no release can tap it.
        if (phase == "began")
            touched = null;
        if (col != null)
        {
            if (phase == "began")
            {
                if (col.name.StartsWith("Button"))
                {
                    // Any collider whose name starts with Button plays the inherited audioSource
                    // on press, even one that has no action on release.
                    audioSource.Play();
                }
                touched = col.gameObject;
                print(touched);
            }
        }
        if (col != null)
        {
            if (col.gameObject == touched)
            {
                if (phase == "ended")
                {
                    // Switches on the pressed object, which here is the same as the released
                    // collider.
                    switch (touched.name)
                    {
                        case "ButtonSuperPowers":
                            {
                                pcm.show();
                                break;
                            }
                        case "ButtonFormation":
                            {
                                formations.show();
                                break;
                            }
                        case "ButtonPlayers":
                            {
                                break;
                            }
                        case "ButtonAchivements":
                            {                                
                                // Without a signed-in Social user the local achievements panel
                                // slides in at x 0; with one, the platform's achievements view
                                // opens.
                                if (!Social.localUser.authenticated)
                                {
                                    achivements.transform.position = new Vector3(0, achivements.transform.position.y, achivements.transform.position.z);
                                }
                                else
                                {
                                    Social.ShowAchievementsUI();
                                }
                                break;
                            }
                        case "ButtonStatistics":
                            {
                                // Slides the statistics panel in; Statistics moves itself back to
                                // x -20 on a release over any ButtonYes.
                                statistics.transform.position = new Vector3(0, statistics.transform.position.y, statistics.transform.position.z);
                                 break;
                            }
                        case "ButtonBack":
                            {
                                // Returns to the last scene name pushed, such as the one
                                // Formations pushes before opening CustomFormation.
                                SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
                                break;
                            }
                        case "ButtonYes":
                            {
                                // Closes the local achievements panel. Formations and Statistics
                                // also react to colliders named ButtonYes, each by its own rules.
                                achivements.transform.position = new Vector3(-20, achivements.transform.position.y, achivements.transform.position.z);
                                break;
                            }
                    }
                }
            }
        }
    }
}
