/*
 * Runs the power-picking sequence before a match. show clears the tiles and restarts turn
 * counting, and processTurn moves through turns 1, 2 and 3. A human player picks on the
 * PowerChooseButton tiles and confirms with ButtonYes. An AI player gets three distinct random
 * powers and the turn advances at once through recursion. The human picks are copied into
 * GameStartSettings at the following turn. Turn 3 records the current scene in GeneralData.Scenes
 * and loads "Game". Without a PowerStatus text, ButtonYes only hides the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PowerChooseMenu : MonoBehaviour {
	
	private TextMesh title;
	private TextMesh status;
	private int powerNum;
	private int turn;
	private GameObject touched;

	void Start () {

		TextMesh[] textMeshes = GetComponentsInChildren<TextMesh>();
		for (int i = 0; i < textMeshes.Length; i++)
			if (textMeshes[i].name == "ChooseYourPowers")
				title = textMeshes[i];
			else if (textMeshes[i].name == "PowerStatus")
				status = textMeshes[i];

		updatePowerStatus();

	}

	void updatePowerStatus () {
		powerNum = PowerChooseButton.powerNum;
		if (status != null) {
			if (powerNum < 3) {
				// With powerNum 1 this reads "You can choose 2 more powers."
				status.text = "You can choose " + (3 - powerNum) + " more powers.";
			} else {
				status.text = "You've chosen all your powers.";
			}
		}
	}

	public void show () {
		PowerChooseButton.Clear();
		turn = 0;
		// Without a status text no turn starts; the menu is only moved into view.
		if (status != null)
			processTurn();
		transform.position = new Vector3(0, transform.position.y, transform.position.z);
	}

	void processTurn () {
		turn++;
		if (turn == 1) {

			if (GameStartSettings.isP1AI) {
				chooseAIPowers();
				// Recursing at once means an AI P1 never waits for a tap; if both players are AI,
				// two recursions reach turn 3 and load the game straight away.
				processTurn();
			} else {
				title.text = "P1 Choose Your Powers";
				PowerChooseButton.Clear();
			}

		} else if (turn == 2) {

			// Only a human P1's picks come from the tiles; for an AI P1, chooseAIPowers already
			// wrote p1Powers in turn 1.
			if (!GameStartSettings.isP1AI) {
				GameStartSettings.p1Powers[0] = PowerChooseButton.powers[0];
				GameStartSettings.p1Powers[1] = PowerChooseButton.powers[1];
				GameStartSettings.p1Powers[2] = PowerChooseButton.powers[2];
			}

			if (GameStartSettings.isP2AI) {

				chooseAIPowers();
				processTurn();

			} else {

				title.text = "P2 Choose Your Powers";
				// Wipes P1's picks from the tiles so P2 starts empty; they were copied into
				// p1Powers just above.
				PowerChooseButton.Clear();

			}

		} else {

			if (!GameStartSettings.isP2AI) {
				GameStartSettings.p2Powers[0] = PowerChooseButton.powers[0];
				GameStartSettings.p2Powers[1] = PowerChooseButton.powers[1];
				GameStartSettings.p2Powers[2] = PowerChooseButton.powers[2];
			}

			GeneralData.Scenes.Push(SceneManager.GetActiveScene().name);
			SceneManager.LoadScene("Game");

		}
	}

	void chooseAIPowers () {
		// Windows by AILevel 1 to 5; Random.Range with ints excludes max, so level 1 draws 1 to 8
		// and level 5 draws 17 to 20. A level outside 1 to 5 throws when the arrays are indexed.
		int [] minPowers = new int[] {1, 5, 9, 13, 17};
		int [] maxPowers = new int[] {9, 13, 17, 21, 21};
		int min = minPowers[GameStartSettings.AILevel - 1];
		int max = maxPowers[GameStartSettings.AILevel - 1];
		int r1 = Random.Range(min, max);
		int r2 = Random.Range(min, max);
		int r3 = Random.Range(min, max);
		while (r2 == r1) r2 = Random.Range(min, max);
		while (r3 == r2 || r3 == r1) r3 = Random.Range(min, max);
		// turn has already been incremented by processTurn, so 1 means P1 and 2 means P2.
		if (turn == 1) {
			GameStartSettings.p1Powers[0] = r1;
			GameStartSettings.p1Powers[1] = r2;
			GameStartSettings.p1Powers[2] = r3;
		}
		if (turn == 2) {
            GameStartSettings.p2Powers[0] = r1;
			GameStartSettings.p2Powers[1] = r2;
			GameStartSettings.p2Powers[2] = r3;
		}
	}
	
	public void hide () {
		transform.position = new Vector3(-20, transform.position.y, transform.position.z);
	}

	void Update () {
		if (Application.platform == RuntimePlatform.Android && Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began){
				CheckTouch(Input.GetTouch(0).position, "began");
			}else if(Input.GetTouch(0).phase == TouchPhase.Ended){
				CheckTouch(Input.GetTouch(0).position, "ended");
			}
		}
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			if(Input.GetMouseButtonDown(0)){
				CheckTouch(Input.mousePosition, "began");
			}
			if(Input.GetMouseButtonUp(0)){
				CheckTouch(Input.mousePosition, "ended");
			}
		}
		// The tiles don't notify this menu, so the shared count is polled and the text is
		// refreshed when it changes.
		if (powerNum != PowerChooseButton.powerNum && status != null) {
			updatePowerStatus();
		}
	}

	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D col = Physics2D.OverlapPoint(touchPos);
		if(col != null && phase == "began"){
			touched = col.gameObject;
		}
		// Only direct children of this menu react, unlike the info panel, which checks the
		// grandparent.
		if(col != null && col.gameObject == touched && phase == "ended" && col.gameObject.transform.parent != null && col.gameObject.transform.parent.name == name){
			switch(col.name){
				case "ButtonYes":
				if (status != null) {
					processTurn();
				} else {
					hide();
				}
				break;
				case "ButtonNo":
				hide();
				break;
			}
		}
	}

}
