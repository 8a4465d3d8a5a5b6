/*
 * Shows the gold amount from GameData on a child TextMesh; Start registers the instance statically
 * so refreshValue can update it from anywhere.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

using UnityEngine.Advertisements;

public class GoldScript : MonoBehaviour {

    TextMesh goldValue;
    static GoldScript goldScript;

    // Use this for initialization
    void Start () {
        TextMesh[] textList = GetComponentsInChildren<TextMesh>();
        // If several children match the name, the last one found is kept.
        for (int i = 0; i < textList.Length; i++)
        {
            if (textList[i].name == "TextGoldValue")
            {
                this.goldValue = textList[i];
            }
        }
        GoldScript.goldScript = this;
        refreshValue();
    }

    void OnDestroy()
    {
        // Clearing the static reference makes later refreshValue calls do nothing.
        GoldScript.goldScript = null;
    }

    public static void refreshValue()
    {
        if ( goldScript != null)
        {
            goldScript.goldValue.text = GameData.getGoldValue().ToString();           
        }
    }


    // Update is called once per frame
    void Update () {
	
	}
}
