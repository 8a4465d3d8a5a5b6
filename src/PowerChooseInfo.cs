/*
 * A detail panel for one power, shown by moving it to x = 0 and hidden by moving it to x = -20.
 * Start finds the icon, texts and title among its children by name, and show relies on those
 * lookups having run. show fills the title and description from PowerInfo and swaps in a fresh
 * animation under the icon. It also sets the unlocked status from GameData's state, with 3 or more
 * counting as unlocked. A tap released on the ButtonYes that belongs to this panel hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerChooseInfo : MonoBehaviour {

	private SpriteRenderer icon;
	private Text info;
	public Text status;
	private TextMesh title;
	private int power;
	private GameObject touched;
	/// <summary>
	/// The single animation instance on display; show destroys it before creating the next one so
	/// instances don't pile up.
	/// </summary>
	private GameObject anima;
	public bool unlockedState;

	// INIT - ON START
	void Start () {
		
		SpriteRenderer[] spRenderers = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < spRenderers.Length; i++)
			if (spRenderers[i].name == "PowerIcon")
				icon = spRenderers[i];

		Text[] texts = GetComponentsInChildren<Text>();
		for (int i = 0; i < texts.Length; i++)
			if (texts[i].name == "PowerInfo")
				info = texts[i];
			else if (texts[i].name == "PowerState")
				status = texts[i];

		TextMesh[] textMeshes = GetComponentsInChildren<TextMesh>();
		for (int i = 0; i < textMeshes.Length; i++)
			if (textMeshes[i].name == "PowerTitle")
				title = textMeshes[i];
		
	}

	public void show (int powerNo) {
		power = powerNo;
		title.text = PowerInfo.getPowerName(powerNo);
		// Clears the static sprite; the instantiated animation takes its place on screen.
		icon.sprite = null;
		if (anima != null) {
			Destroy(anima);
		}
		anima = GameObject.Instantiate(PowerInfo.getPowerAnimation(powerNo), icon.GetComponent<Transform>()) as GameObject;
		// Instantiate only parents the object, so its world position is then moved onto the icon
		// explicitly.
		anima.transform.position = icon.transform.position;
		anima.transform.localScale = new Vector3(4.7f, 4.7f, 1f);
		info.text = PowerInfo.getPowerInfo(powerNo);

		int state = GameData.getPowerUpState(powerNo);
		if (state >= 3) {
			unlockedState = true;
			status.text  = "You've unlocked this power.";
		} else {
			unlockedState = false;
			status.text = "You've not unlocked this power yet.";
		}
		
		transform.position = new Vector3(0, transform.position.y, transform.position.z);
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

	}

	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D col = Physics2D.OverlapPoint(touchPos);
		if(col != null && phase == "began"){
			touched = col.gameObject;
			print(touched);
		}
		// The grandparent check ties ButtonYes to this panel, so ButtonYes buttons of other menus,
		// such as PowerChooseMenu's, don't close it.
		if(col != null && col.gameObject == touched && phase == "ended" && col.gameObject.transform.parent != null && col.gameObject.transform.parent.parent != null && col.gameObject.transform.parent.parent.name == name){
			// touched equals the released collider's object here, since the condition above
			// requires it.
			switch(touched.name){
				case "ButtonYes":
					hide();
					break;
			}
		}
	}

}
