/*
 * Fills the result screen's child text meshes, matched by name, from GameResult. Then a touch
 * ending on Android, or a mouse release in the Windows editor, loads the scene name popped from
 * GeneralData.Scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WinScreen : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        TextMesh[] texts = GetComponentsInChildren<TextMesh>();
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i].name == "PowerUnlockText")
            {
                // An unlockedPower of 0 or less means nothing was unlocked, so the line is left
                // empty.
                if (GameResult.unlockedPower > 0)
                {
                    texts[i].text = PowerInfo.getPowerName(GameResult.unlockedPower) + " super power unlocked!";
                }
                else {
                    texts[i].text = "";
                }
            }
            if (texts[i].name == "ScoreRed")
            {
                texts[i].text = GameResult.scoreRed.ToString();
            }
            if (texts[i].name == "ScoreBlue")
            {
                texts[i].text = GameResult.scoreBlue.ToString();
            }
            if (texts[i].name == "RewardText")
            {
                // The gold amount is shown as stored in GameResult.goldValue.
                texts[i].text = "You've won " + GameResult.goldValue + " golds from this match!";
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {

                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // Only the end of a touch acts; a press does nothing. Each release pops one
                    // scene name from the shared stack.
                    SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
                }
            }
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {

            }
            if (Input.GetMouseButtonUp(0))
            {
                SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
            }
        }
    }
}
