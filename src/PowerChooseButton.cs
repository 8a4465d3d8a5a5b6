/*
 * A tappable power tile on the power-choice screen. Every tile writes into the static powers slots
 * (three of them, 0 meaning empty) and the powerNum count, which PowerChooseMenu reads. Start
 * registers the tile, finds its child parts by name, parses its power number from its own name,
 * and locks the tile when the stored power-up state is below 3. A release over the same collider
 * that was pressed toggles selection. Choosing fills the first empty slot; unchoosing frees only
 * the tile's remembered slot. Clear resets the slots and every live tile.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class PowerChooseButton : MonoBehaviour {

	public static int powerNum = 0;
	/// <summary>
	/// Values are power numbers; 0 marks a free slot.
	/// </summary>
	public static int[] powers = new int[3];
	/// <summary>
	/// Live instances, so the static Clear can reset each tile's own flags; OnDestroy removes
	/// entries.
	/// </summary>
	private static List<PowerChooseButton> buttons = new List<PowerChooseButton>();

	private PowerChooseInfo infoMenu;
	private SpriteRenderer powerIcon;
	private SpriteRenderer isChosenSprite;
	private bool isChoosen;
	private bool lockedState;
	private int choosenIndex;
	private TextMesh powerCount;
	private GameObject touched;

	private int powerNo;

	void Start () {
		buttons.Add(this);

		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
			if (renderers[i].name == "SelectedSign")
				isChosenSprite = renderers[i];
			else if (renderers[i].name == name)
				powerIcon = renderers[i];

		TextMesh[] textMeshes = GetComponentsInChildren<TextMesh>();
		for (int i = 0; i < textMeshes.Length; i++)
			if (textMeshes[i].name == "PowerCount") {
				powerCount = textMeshes[i];
			}

		// Searches all behaviours under the parent for the one named PowerChooseInfoMenu, the
		// panel that the info button opens.
		MonoBehaviour[] monoBehaviours = transform.parent.gameObject.GetComponentsInChildren<MonoBehaviour>();
		for (int i = 0; i < monoBehaviours.Length; i++)
			if (monoBehaviours[i].name == "PowerChooseInfoMenu")
				infoMenu = (PowerChooseInfo) monoBehaviours[i];

		// For example, "ButtonPower7" gives 7; any other text left after removing the prefix makes
		// int.Parse throw.
		powerNo = int.Parse(this.name.Replace("ButtonPower", string.Empty));

		if (isChosenSprite != null)
			isChosenSprite.enabled = false;
		
		// States below 3 count as locked, the same threshold PowerChooseInfo.show uses for
		// unlocked.
		lockedState = GameData.getPowerUpState(powerNo) < 3;
		powerCount.text = lockedState ? "Locked" : "x" + GameData.getPowerUpCount(powerNo);
		isChoosen = false;
	}

	void OnDestroy () {
		buttons.Remove(this);
	}

	private void showOneLess () {
		
	}

	public static void Clear () {
		powers[0] = 0;
		powers[1] = 0;
		powers[2] = 0;
		powerNum = 0;
		foreach (PowerChooseButton button in buttons) {
			button.isChoosen = false;
			button.choosenIndex = 0;
			if (button.isChosenSprite != null) {
				button.isChosenSprite.enabled = false;
			}
		}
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
		// Every tile runs this for the same touch, so each one checks below whether the hit
		// collider is its own.
		Collider2D col = Physics2D.OverlapPoint(touchPos);
		if(col != null && phase == "began"){
			touched = col.gameObject;
		}
		// Acts only when the release lands on the object that was pressed, so dragging off a tile
		// cancels the tap.
		if(col != null && col.gameObject == touched && phase == "ended"){

			if(col.name == name && isChosenSprite != null){

				// With slots [4,0,9], choosing power 12 fills index 1, giving [4,12,9] and
				// powerNum 3; the index is kept for unchoosing.
				if(!isChoosen && powerNum < 3 && !lockedState && GameData.getPowerUpCount(powerNo) > 0){
					for(int i = 0; i < 3; i++)
						if(powers[i] == 0){
							powers[i] = powerNo;
							powerNum++;
							isChoosen = true;
							choosenIndex = i;
							isChosenSprite.enabled = true;
							break;
    					}
				} else if (isChoosen) {
					powers[choosenIndex] = 0;
					powerNum--;
					isChoosen = false;
					choosenIndex = 0;
					isChosenSprite.enabled = false;
				}
			}

			if(col.name == "ButtonInfo" && col.transform.parent.name == name)
				infoMenu.show(powerNo);

		}
	}

	private static void resetPowers () {
		powerNum = 0;
		// A new array is made rather than the old one zeroed, so code still holding the old
		// reference keeps its values.
		powers = new int[3];
		for (int i = 0; i < 3; i++) {
			powers[i] = 0;
		}
	}



}
