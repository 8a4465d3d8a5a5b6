/*
 * Runs the formation picker. Child buttons named Button1 to Button14 stand for 1-based formation
 * numbers; the chosen number is stored in PlayerPrefs, and getFormaton returns the five player
 * positions for a number. Start finds the buttons, price labels, selection sign and buy dialog by
 * object name. A tap counts only when press and release hit the same collider. It either selects a
 * bought formation or opens the buy dialog, whose Yes button spends gold through GameData and
 * marks the formation bought. Formation 14 reads its positions from PlayerPrefs and opens the
 * CustomFormation scene when chosen.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Formations : MonoBehaviour
{
    /// <summary>
    /// Marker sprite moved onto the selected formation's button; it is placed at z -10 both in
    /// Start and on selection.
    /// </summary>
    private SpriteRenderer choosen;    
    /// <summary>
    /// Formation button sprites, with slot n-1 holding the child named Button&lt;n&gt;. The buy
    /// dialog also copies its icon from here.
    /// </summary>
    private SpriteRenderer[] formations;
    /// <summary>
    /// Price label under each button, in the same slot as formations; its z becomes 10 once that
    /// formation is bought.
    /// </summary>
    private Transform[] prices;
    /// <summary>
    /// Object hit by the latest press; a release acts only when it hits this same object.
    /// </summary>
    private GameObject touched;

    private Transform formationBuyMenu;
    private Text formationBuyText;
    private Text insufficantGoldText;
    private SpriteRenderer formationBuyIcon;

    /// <summary>
    /// 1-based number of the last formation button released on; the buy dialog's Yes button reads
    /// it to know what to buy and what it costs.
    /// </summary>
    private int formationChoosenIndex;

    // Use this for initialization
    void Start()
    {        
        // Sized 14 for Button1 to Button14; a button numbered above 14 or below 1 would throw on
        // the array store below.
        formations = new SpriteRenderer[14];
        prices = new Transform[14];
        foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
        {
            if (sp.name == "SellectedSign")
            {
                choosen = sp;
                print(choosen.name);
            }
            else if (sp.name == "FormationIcon")
            {
                formationBuyIcon = sp;
            }
            else if ((sp.name != "ButtonYes") && (sp.name != "ButtonNo") && sp.name.StartsWith("Button"))
            {
                // Every child sprite whose name starts with Button, other than ButtonYes and
                // ButtonNo, must end in a number, or int.Parse throws. Button3 gives slot 2.
                int index = int.Parse(sp.name.Replace("Button", string.Empty)) - 1;
                formations[index] = sp;
                print(index);
                foreach (Transform tran in formations[index].GetComponentsInChildren<Transform>())
                {
                    if (tran.name == "PriceLabel")
                    {
                        prices[index] = tran;
                        // GameData keys the bought state by the 1-based number, hence index + 1.
                        if (GameData.getFormationBoughtState(index + 1) == 1)
                        {
                            prices[index].position = new Vector3(prices[index].position.x, prices[index].position.y, 10);
                        }
                    }
                }
            }            
        }
        // A second pass over all transforms finds the buy dialog and its Text components, which
        // the SpriteRenderer loop does not collect.
        foreach (Transform tran in GetComponentsInChildren<Transform>())
        {
            if (tran.name == "FormationBuyMenu")
            {
                formationBuyMenu = tran;
                foreach (Text text in formationBuyMenu.GetComponentsInChildren<Text>())
                {
                    if (text.name == "Text")
                    {
                        formationBuyText = text;
                    }
                    else if (text.name == "TextGoldNotEnough")
                    {
                        insufficantGoldText = text;
                    }
                }
            }
        }
        // The stored number is 1-based with default 2, so with nothing saved the sign starts on
        // Button2 in slot 1. The matching button must have been found above.
        int formation = getFormationIndex();
        choosen.transform.position = new Vector3(formations[formation - 1].transform.position.x, formations[formation - 1].transform.position.y, -10);
    }

    public void show()
    {
        // Showing and hiding slide the menu along x between 0 and -20, keeping y and z.
        transform.position = new Vector3(0, transform.position.y, transform.position.z);        
    }
    public void hide()
    {
        transform.position = new Vector3(-20, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Returns the saved 1-based formation number, or 2 if none is saved.
    /// </summary>
    public static int getFormationIndex()
    {
        return PlayerPrefs.GetInt("chosenFormation", 2);
    }
    public static void setFormation(int index)
    {
        // Only 1 to 14 are stored; a call with 0 or 15 leaves the saved choice unchanged.
        if ((index > 0) && (index < 15))
        {
            PlayerPrefs.SetInt("chosenFormation", index);
        }
    }

    /// <summary>
    /// Builds the five positions for a 1-based formation number. Slot 0 is (-6, 0, -5) in every
    /// case, and all z values are -5; slots 1 to 4 differ per layout. A number outside 1 to 14
    /// falls through and returns five zero vectors, and 14 returns the saved custom layout.
    /// </summary>
    public static Vector3[] getFormaton(int index)
    {
        Vector3[] formation = new Vector3[5];      
        switch (index)
        {
            case 1:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 1.5f, -5);
                    formation[2] = new Vector3(-4, -1.5f, -5);
                    formation[3] = new Vector3(-2, 3, -5);
                    formation[4] = new Vector3(-2, -3, -5);
                    break;
                }
            case 2:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 3, -5);
                    formation[2] = new Vector3(-4, -3, -5);
                    formation[3] = new Vector3(-1.5f, 1.5f, -5);
                    formation[4] = new Vector3(-1.5f, -1.5f, -5);
                    break;
                }
            case 3:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 3, -5);
                    formation[2] = new Vector3(-4, 1, -5);
                    formation[3] = new Vector3(-4, -1, -5);
                    formation[4] = new Vector3(-4, -3, -5);
                    break;
                }
            case 4:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 0, -5);
                    formation[2] = new Vector3(-2.2f, 0, -5);
                    formation[3] = new Vector3(-1.7f, -2.2f, -5);
                    formation[4] = new Vector3(-1.7f, 2.2f, -5);
                    break;
                }
            case 5:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 0, -5);
                    formation[2] = new Vector3(-2.2f, 0, -5);
                    formation[3] = new Vector3(-4, -2.2f, -5);
                    formation[4] = new Vector3(-4, 2.2f, -5);
                    break;
                }
            case 6:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 0, -5);
                    formation[2] = new Vector3(-2.2f, 0, -5);
                    formation[3] = new Vector3(-4, -2.2f, -5);
                    formation[4] = new Vector3(-2.2f, 2.2f, -5);
                    break;
                }
            case 7:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 2.5f, -5);
                    formation[2] = new Vector3(-4, -2.5f, -5);
                    formation[3] = new Vector3(-1.5f, 2.5f, -5);
                    formation[4] = new Vector3(-1.5f, -2.5f, -5);
                    break;
                }
            case 8:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-4, 0, -5);
                    formation[2] = new Vector3(-2.2f, 0, -5);
                    formation[3] = new Vector3(-0.6f, -2.5f, -5);
                    formation[4] = new Vector3(-0.6f, 2.5f, -5);
                    break;
                }
            case 9:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-2, 3, -5);
                    formation[2] = new Vector3(-2, 1, -5);
                    formation[3] = new Vector3(-2, -1, -5);
                    formation[4] = new Vector3(-2, -3, -5);
                    break;
                }
            case 10:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-5, 3, -5);
                    formation[2] = new Vector3(-3.75f, 1, -5);
                    formation[3] = new Vector3(-2.5f, -1, -5);
                    formation[4] = new Vector3(-1.25f, -3, -5);
                    break;
                }
            case 11:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-5, 2, -5);
                    formation[2] = new Vector3(-5, -2, -5);
                    formation[3] = new Vector3(-4, 0, -5);
                    formation[4] = new Vector3(-2.2f, 0, -5);
                    break;
                }
            case 12:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-1.25f, 3, -5);
                    formation[2] = new Vector3(-2.5f, 1, -5);
                    formation[3] = new Vector3(-3.75f, -1, -5);
                    formation[4] = new Vector3(-5, -3, -5);
                    break;
                }
            case 13:
                {
                    formation[0] = new Vector3(-6, 0, -5);
                    formation[1] = new Vector3(-1.25f, 3, -5);
                    formation[2] = new Vector3(-2.5f, 1, -5);
                    formation[3] = new Vector3(-3.75f, -1, -5);
                    formation[4] = new Vector3(-1.25f, -3, -5);
                    break;
                }
            case 14:
                {
                    return getCustomFormation();                    
                }
        }
        return formation;
    }

    /// <summary>
    /// Slot 0 is fixed, and slots 1 to 4 come from PlayerPrefs with one key per axis. The defaults
    /// equal formation 2, so an unsaved custom formation matches it.
    /// </summary>
    public static Vector3[] getCustomFormation()
    {
        Vector3[] formation = new Vector3[5];
        formation[0] = new Vector3(-6, 0, -5);
        formation[1] = new Vector3(PlayerPrefs.GetFloat("customFormation[1].x", -4), PlayerPrefs.GetFloat("customFormation[1].y", 3), -5);
        formation[2] = new Vector3(PlayerPrefs.GetFloat("customFormation[2].x", -4), PlayerPrefs.GetFloat("customFormation[2].y", -3), -5);
        formation[3] = new Vector3(PlayerPrefs.GetFloat("customFormation[3].x", -1.5f), PlayerPrefs.GetFloat("customFormation[3].y", 1.5f), -5);
        formation[4] = new Vector3(PlayerPrefs.GetFloat("customFormation[4].x", -1.5f), PlayerPrefs.GetFloat("customFormation[4].y", -1.5f), -5);
        return formation;
    }
    /// <summary>
    /// Stores only x and y of slots 1 to 4, so the array needs at least five entries. Slot 0 and
    /// all z values are ignored here, and getCustomFormation rebuilds them.
    /// </summary>
    public static void setCustomFormation(Vector3[] formation)
    {
        PlayerPrefs.SetFloat("customFormation[1].x", formation[1].x);
        PlayerPrefs.SetFloat("customFormation[2].x", formation[2].x);
        PlayerPrefs.SetFloat("customFormation[3].x", formation[3].x);
        PlayerPrefs.SetFloat("customFormation[4].x", formation[4].x);

        PlayerPrefs.SetFloat("customFormation[1].y", formation[1].y);
        PlayerPrefs.SetFloat("customFormation[2].y", formation[2].y);
        PlayerPrefs.SetFloat("customFormation[3].y", formation[3].y);
        PlayerPrefs.SetFloat("customFormation[4].y", formation[4].y);
    }

    /// <summary>
    /// Input is read only on Android, from the first touch, and in the Windows editor, from the
    /// left mouse button. Both feed CheckTouch the same began and ended phases.
    /// </summary>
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
    }

    /// <summary>
    /// Converts the screen point to a world point and finds the 2D collider under it. A press
    /// records the hit object, and a release on that same object acts. Colliders whose parent is
    /// this menu are formation buttons or its close button. Colliders two levels below an object
    /// named FormationBuyMenu are the buy dialog's buttons.
    /// </summary>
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
            }
        }

        if (col != null)
        {
            if (col.gameObject == touched)
            {
                if (phase == "ended")
                {
                    // This branch is checked first: a ButtonYes directly under the menu closes the
                    // menu, while the dialog's ButtonYes, one level deeper, reaches the purchase
                    // branch.
                    if ((col.gameObject.transform.parent != null) && (col.gameObject.transform.parent.name == name))
                    {
                        switch (col.name)
                        {
                            case "ButtonYes":
                                {
                                    hide();
                                    break;
                                }
                            default:
                                {
                                    if (col.name.StartsWith("Button"))
                                    {
                                        // Button7 gives 7; the 1-based number goes straight to
                                        // GameData and formationPrice.
                                        int index = int.Parse(col.name.Replace("Button", string.Empty));
                                        formationChoosenIndex = index;
                                        if (GameData.getFormationBoughtState(index) == 1)
                                        {
                                            setFormation(index);
                                            choosen.transform.position = new Vector3(col.transform.position.x, col.transform.position.y, -10);
                                            // Formation 14 pushes this scene's name before loading
                                            // the editor scene, so a later pop of
                                            // GeneralData.Scenes can return here.
                                            if (index == 14)
                                            {
                                                GeneralData.Scenes.Push(SceneManager.GetActiveScene().name);
                                                SceneManager.LoadScene("CustomFormation");
                                            }
                                        }
                                        else
                                        {
                                            // The dialog opens whether or not gold suffices: only
                                            // the warning line is toggled, and the Yes handler
                                            // checks gold again. For example, formation 3 costs
                                            // 1000, so with 800 gold the warning shows.
                                            formationBuyMenu.position = new Vector3(0, formationBuyMenu.position.y, formationBuyMenu.position.z);
                                            formationBuyText.text = "Do you want to buy this formation for " + formationPrice(index).ToString();
                                            if (GameData.getGoldValue() >= formationPrice(index))
                                            {
                                                insufficantGoldText.enabled = false;
                                            }
                                            else
                                            {
                                                insufficantGoldText.enabled = true;
                                            }
                                            // formations is 0-based, hence index - 1.
                                            formationBuyIcon.sprite = formations[index - 1].sprite;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                        }
                    }
                    else if ((col.gameObject.transform.parent != null) && (col.gameObject.transform.parent.parent != null) && (col.gameObject.transform.parent.parent.name == "FormationBuyMenu"))
                    {
                        switch (col.name)
                        {
                            case "ButtonYes":
                                {
                                    // Gold is checked again at purchase time; with too little gold
                                    // the tap does nothing and the dialog stays open.
                                    if (GameData.getGoldValue() >= formationPrice(formationChoosenIndex))
                                    {
                                        GameData.changeGoldValue(-formationPrice(formationChoosenIndex));
                                        // Buying does not select the formation; a later tap on its
                                        // button does, now that it is marked bought.
                                        GameData.setFormationBoughtState(formationChoosenIndex, 1);
                                        formationBuyMenu.position = new Vector3(-20, formationBuyMenu.position.y, formationBuyMenu.position.z);
                                        // Moves the price label to z 10, the same depth Start
                                        // gives the labels of bought formations.
                                        prices[formationChoosenIndex - 1].position = new Vector3(prices[formationChoosenIndex - 1].position.x, prices[formationChoosenIndex - 1].position.y, 10);
                                        PGSGeneral.saveGame();
                                    }

                                    break;
                                }
                            case "ButtonNo":
                                {
                                    formationBuyMenu.position = new Vector3(-20, formationBuyMenu.position.y, formationBuyMenu.position.z);
                                    break;
                                }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Prices by 1-based number: 1 and 2 are free, 3 to 5 cost 1000, 6 to 13 cost 2000 and 14 costs
    /// 10000. Any other number returns 0.
    /// </summary>
    private int formationPrice(int index)
    {
        switch (index)
        {
            case 1:
            case 2:
                {
                    return 0;
                }
            case 3:
            case 4:
            case 5:
                {
                    return 1000;
                }
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
                {
                    return 2000;
                }
            case 14:
                {
                    return 10000;
                }
            default:
                {
                    return 0;
                }
        }
    }
}
