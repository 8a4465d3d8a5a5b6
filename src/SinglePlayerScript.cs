/*
 * Handles the single-player menu buttons: a press on a button plays its sound, and a release on
 * the same object brings in the friendly match panel, opens the PowerUps scene or goes back one
 * scene.
 */
using System;
using UnityEngine;

using UnityEngine.SceneManagement;

public class SinglePlayerScript : SoundSource {
	private string touched;
	private bool isSinglePlayerMenuOn;

	private GameObject SinglePlayerMenu;
	// Use this for initialization
	void Start () {
		addToMenuSources ();

		SinglePlayerMenu = GameObject.FindGameObjectWithTag ("Menu");
		isSinglePlayerMenuOn = false;
	}
	
	void OnDestroy(){
		removeFromMenuSources ();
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

	void CheckTouch(Vector2 pos, string phase){
		Vector3 tmp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 tPoint = new Vector2(tmp.x, tmp.y);
		Collider2D col = Physics2D.OverlapPoint(tPoint);
		if (col != null && phase == "began") {
			// Objects named with Button at either end get the press sound.
			if(col.name.StartsWith("Button") || col.name.EndsWith("Button")){
				audioSource.Play();
			}
			touched = col.gameObject.name;
		} 
		if (col != null && col.gameObject.name == touched && phase == "ended") {
			switch(touched){
			case "FrendlyMatchButton":
				// Moves the Menu-tagged panel to x = 0, keeping its y and z.
				SinglePlayerMenu.transform.position = new Vector3(0f, SinglePlayerMenu.transform.position.y, SinglePlayerMenu.transform.position.z);
				break;
			case "SuperPowersButton":
				SceneManager.LoadScene("PowerUps");
				// Unity finishes LoadScene on the next frame, so the active scene here is still
				// this menu, and its name is pushed for a later back button to pop.
				GeneralData.Scenes.Push (SceneManager.GetActiveScene().name);
				break;
			case "ButtonBack":
				SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
				break;
			}

		}
	}
}
