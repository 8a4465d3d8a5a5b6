/*
 * Shows and edits the single-player match settings (AI level, goal limit and turn time), keeping
 * GameStartSettings and PlayerPrefs in step. Start loads the stored values with defaults, writes
 * them back and fills the text labels. Update forwards press and release to CheckTouch, which
 * steps a setting when left or right is pressed and released on the same object, saves it at once
 * and refreshes the reward label. Yes sets the match flags and opens the power choose menu; No
 * moves this panel aside.
 */
using UnityEngine;

public class SinglePlayerGameSettingsMenu : MonoBehaviour {

	private TextMesh difficulty, goalLimit, turnTime, reward;
	/// <summary>
	/// Object under the last press; a release acts only on this same object.
	/// </summary>
	private GameObject touched;

	private PowerChooseMenu pcm;
	// Use this for initialization
	void Start () {

		TextMesh[] txt = GetComponentsInChildren<TextMesh> ();
		for (int i=0; i<txt.Length; i++) {
			if(txt[i].name == "TextReward"){
				reward = txt[i];
			}
		}

		// Defaults when nothing is stored: AI level 2, goal limit 2, turn time 20.
		GameStartSettings.AILevel = PlayerPrefs.GetInt ("AILevel", 2);
		GameStartSettings.goalLimit = PlayerPrefs.GetInt ("goalLimit", 2);
		GameStartSettings.turnTime = PlayerPrefs.GetInt ("turnTime", 20);
		difficulty = GameObject.FindGameObjectWithTag ("Difficulty").GetComponent<TextMesh> ();
		goalLimit = GameObject.FindGameObjectWithTag ("Goal Limit").GetComponent<TextMesh> ();
		turnTime = GameObject.FindGameObjectWithTag ("Turn Time").GetComponent<TextMesh> ();
		pcm = (PowerChooseMenu)GameObject.FindGameObjectWithTag ("Power Choose Menu").GetComponent<MonoBehaviour> ();


		// Writing the loaded values back stores the defaults on first run.
		PlayerPrefs.SetInt ("goalLimit", GameStartSettings.goalLimit);
		PlayerPrefs.SetInt ("turnTime", GameStartSettings.turnTime);
		PlayerPrefs.SetInt ("AILevel", GameStartSettings.AILevel);
		PlayerPrefs.Save ();



		difficulty.text = getDifficultyName (GameStartSettings.AILevel);
		goalLimit.text = "" + GameStartSettings.goalLimit;
		turnTime.text = "" + GameStartSettings.turnTime;
		// Reward is AI level times goal limit times 50, e.g. Medium (2) with goal limit 3 gives
		// 300.
		reward.text = "" + (GameStartSettings.AILevel * GameStartSettings.goalLimit * 50);
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.platform == RuntimePlatform.Android && Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				CheckTouch (Input.GetTouch (0).position, "began");
			} else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
				CheckTouch (Input.GetTouch (0).position, "ended");
			}
		}
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			if (Input.GetMouseButtonDown (0)) {
				CheckTouch(Input.mousePosition, "began");
			}
			if (Input.GetMouseButtonUp (0)) { 
				CheckTouch(Input.mousePosition, "ended");
			}
		}
	}

	public static string getDifficultyName(int difficulty){
		if (difficulty == 1) {
			return "Easy";
		} else if (difficulty == 2) {
			return "Medium";
		} else if (difficulty == 3) {
			return "Hard";
		} else if (difficulty == 4) {
			return "Extreme";
		} else if (difficulty == 5) {
			return "Legendary";
		}
		// Levels outside 1 to 5 give an empty name.
		return string.Empty;
	}

	private void CheckTouch(Vector2 pos, string phase){
		Vector3 tmp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 tPoint = new Vector2(tmp.x, tmp.y);
		Collider2D col = Physics2D.OverlapPoint(tPoint);
		if (col != null && phase == "began") {

						touched = col.gameObject;
				}
		if (col !=null && col.gameObject == touched && phase == "ended") {
			switch(touched.name){
			
			case "ButtonLeft":
				// The parent's name tells which setting a left or right button steps.
				if(touched.transform.parent.name == "ButtonDifficulty"){
					// AI level stays at 1 or more, and at 5 or less on the right.
					if(GameStartSettings.AILevel > 1){
						GameStartSettings.AILevel --;
						PlayerPrefs.SetInt("AILevel", GameStartSettings.AILevel);
						PlayerPrefs.Save();
						difficulty.text = getDifficultyName(GameStartSettings.AILevel);
					}
				} else if(touched.transform.parent.name == "ButtonGoalLimit"){
					// Goal limit stays at 2 or more, and at 6 or less on the right.
					if(GameStartSettings.goalLimit > 2){
						GameStartSettings.goalLimit --;
						PlayerPrefs.SetInt("goalLimit", GameStartSettings.goalLimit);
						PlayerPrefs.Save();
						goalLimit.text = ""+GameStartSettings.goalLimit;
					}
				} else if(touched.transform.parent.name == "ButtonTurnTime"){
					// Turn time steps by 5; from the default 20 it stays within 15 to 60.
					if(GameStartSettings.turnTime > 15){
						GameStartSettings.turnTime -= 5;
						PlayerPrefs.SetInt("turnTime", GameStartSettings.turnTime);
						PlayerPrefs.Save();
						turnTime.text = ""+GameStartSettings.turnTime;
					}
				}
				break;
			case "ButtonRight":
				if(touched.transform.parent.name == "ButtonDifficulty"){
					if(GameStartSettings.AILevel < 5){
						GameStartSettings.AILevel ++;
						PlayerPrefs.SetInt("AILevel", GameStartSettings.AILevel);
						PlayerPrefs.Save();
						difficulty.text = getDifficultyName(GameStartSettings.AILevel);
					}
				} else if(touched.transform.parent.name == "ButtonGoalLimit"){
					if(GameStartSettings.goalLimit < 6){
						GameStartSettings.goalLimit ++;
						PlayerPrefs.SetInt("goalLimit", GameStartSettings.goalLimit);
						PlayerPrefs.Save();
						goalLimit.text = ""+GameStartSettings.goalLimit;
					}
				} else if(touched.transform.parent.name == "ButtonTurnTime"){
					if(GameStartSettings.turnTime < 60){
						GameStartSettings.turnTime += 5;
						PlayerPrefs.SetInt("turnTime", GameStartSettings.turnTime);
						PlayerPrefs.Save();
						turnTime.text = ""+GameStartSettings.turnTime;
					}
				}
				break;
			case "ButtonNo":
				// Only the Yes and No buttons that are direct children of this panel act here.
				if(col.gameObject.transform.parent.name == name){
					// Moves the panel to x = -20, keeping its y and z.
					transform.position = new Vector3(-20f, transform.position.y, transform.position.z);
				}
				break;
			case "ButtonYes":
				if(col.gameObject.transform.parent.name == name){
					// Sets up a player-versus-AI match: player one human, player two AI, not
					// played for a power.
					GameStartSettings.playForPower = false;
					GameStartSettings.isP1AI = false;
					GameStartSettings.isP2AI = true;
					pcm.show();
				}
				break;
			}
			// Refreshed after any matched release, whether or not a value changed.
			reward.text = ""+(GameStartSettings.AILevel * GameStartSettings.goalLimit * 50);
		}
	}
}
