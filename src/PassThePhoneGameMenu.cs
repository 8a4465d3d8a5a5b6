/*
 * Runs the pass-the-phone setup panel. Start reads the goal limit and turn time from PlayerPrefs,
 * with defaults 2 and 20, writes them back, and shows them in two TextMesh labels. Left and right
 * arrows sit under a ButtonGoalLimit or a ButtonTurnTime parent and step the matching value,
 * saving it and updating its label each time. Yes makes both players human, turns off playing for
 * power and opens the power choose menu. No slides the panel away.
 */
using UnityEngine;

public class PassThePhoneGameMenu : MonoBehaviour {
	TextMesh goalLimit, turnTime;
	GameObject touched;
	PowerChooseMenu pcm;

	// Use this for initialization
	void Start () {
		// Stored values are not clamped here. A value saved outside the arrow ranges is shown as
		// it is.
		GameStartSettings.goalLimit = PlayerPrefs.GetInt ("goalLimit", 2);
		GameStartSettings.turnTime = PlayerPrefs.GetInt ("turnTime", 20);   
		goalLimit = GameObject.FindGameObjectWithTag ("Goal Limit").GetComponent<TextMesh> ();
		turnTime = GameObject.FindGameObjectWithTag ("Turn Time").GetComponent<TextMesh> ();
		pcm = (PowerChooseMenu) GameObject.FindGameObjectWithTag ("Power Choose Menu").GetComponent<MonoBehaviour>();

		// Writing straight back makes sure both keys exist in PlayerPrefs from now on, even when
		// the defaults were used.
		PlayerPrefs.SetInt ("goalLimit", GameStartSettings.goalLimit);
		PlayerPrefs.SetInt ("turnTime", GameStartSettings.turnTime);
		PlayerPrefs.Save ();

		goalLimit.text = GameStartSettings.goalLimit.ToString ();
		turnTime.text = GameStartSettings.turnTime.ToString ();
	}

	// Update is called once per frame
	void Update () {
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.touchCount > 0) {
				if (Input.GetTouch (0).phase == TouchPhase.Began)
					CheckTouch (Input.GetTouch (0).position, "began");
				else if (Input.GetTouch (0).phase == TouchPhase.Ended)
					CheckTouch (Input.GetTouch (0).position, "ended");
			}
		} 
		if(Application.platform == RuntimePlatform.WindowsEditor){
			if(Input.GetMouseButtonDown(0)){
				CheckTouch(Input.mousePosition,"began");
			}
			if(Input.GetMouseButtonUp(0)){
				CheckTouch(Input.mousePosition,"ended");
			}
		}
	}

	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2 (wp.x, wp.y);
		Collider2D hitCollider = Physics2D.OverlapPoint(touchPos);
		if (hitCollider != null && phase == "began") {
			touched = hitCollider.gameObject;
			print (touched);
		}
		// Compares the object itself rather than its name, because both rows use the same arrow
		// names.
		if (hitCollider != null && hitCollider.gameObject == touched && phase == "ended") {
			switch (touched.name) {
			case "ButtonLeft":
				// The arrow's parent decides which setting changes. Goal limit moves by 1 between
				// 2 and 6.
				if (touched.transform.parent.name == "ButtonGoalLimit") {
					if (GameStartSettings.goalLimit > 2) {
						GameStartSettings.goalLimit--;
						PlayerPrefs.SetInt ("goalLimit", GameStartSettings.goalLimit);
						PlayerPrefs.Save();
						goalLimit.text = GameStartSettings.goalLimit.ToString ();
					}
				} else if (touched.transform.parent.name == "ButtonTurnTime") {
					// Turn time moves by 5. From 20, left gives 15 and then stops, because 15 is
					// not above 15. From 55, right gives 60 and then stops.
					if (GameStartSettings.turnTime > 15) {
						GameStartSettings.turnTime -= 5;
						PlayerPrefs.SetInt ("turnTime", GameStartSettings.turnTime);
						PlayerPrefs.Save();
						turnTime.text = GameStartSettings.turnTime.ToString ();
					}
				}
				break;
			case "ButtonRight":
				if (touched.transform.parent.name == "ButtonGoalLimit") {
					if (GameStartSettings.goalLimit < 6) {
						GameStartSettings.goalLimit++;
						PlayerPrefs.SetInt ("goalLimit", GameStartSettings.goalLimit);
						PlayerPrefs.Save();
						goalLimit.text = GameStartSettings.goalLimit.ToString ();
					}
				} else if (touched.transform.parent.name == "ButtonTurnTime") {
					if (GameStartSettings.turnTime < 60) {
						GameStartSettings.turnTime += 5;
						PlayerPrefs.SetInt ("turnTime", GameStartSettings.turnTime);
						PlayerPrefs.Save();
						turnTime.text = GameStartSettings.turnTime.ToString ();
					}
				}
				break;
			case "ButtonNo":
				// Acts only on No and Yes buttons that are children of this panel, since other
				// panels can have buttons with the same names.
				if (hitCollider.gameObject.transform.parent.name == name) {
					transform.position = new Vector3 (-20, transform.position.y, transform.position.z);
				}
				break;
			case "ButtonYes":
				if (hitCollider.gameObject.transform.parent.name == name) {
					GameStartSettings.playForPower = false;
					GameStartSettings.isP1AI = false;
					GameStartSettings.isP2AI = false;
					pcm.show ();
				}
				break;
			default:
				break;
			}
		}
	}
}
