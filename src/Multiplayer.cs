/*
 * Runs the multiplayer menu. A press on any collider records that object's name. A press on a
 * button plays the error clip for the local-network and internet buttons, and the normal click for
 * the others. A release acts only over the same object that was pressed. Pass-the-phone slides the
 * game menu into view. Back pops the previous scene name from the shared stack and loads it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Multiplayer : SoundSource {
	string touched;
	GameObject gameMenu;
	AudioClip click, errorSound;

	// Use this for initialization
	void Start () {
		addToMenuSources ();
		gameMenu = GameObject.FindGameObjectWithTag ("Menu");
		errorSound = (AudioClip) Resources.Load("error", typeof(AudioClip));
		// Saves the starting clip as the click so it can be put back after the error clip has
		// replaced it.
		click = audioSource.clip;
	}

	void OnDestroy(){
		removeFromMenuSources ();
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
			if (hitCollider.name.StartsWith ("Button") || hitCollider.name.EndsWith("Button")) {
				// These two buttons have no release case, so only the error sound marks them.
				if(hitCollider.name == "ButtonLocalNetwork" || hitCollider.name == "ButtonInternet"){
					audioSource.clip = errorSound;
					audioSource.Play ();
				}
				else{
					audioSource.clip = click;
					audioSource.Play ();
				}
			}
			touched = hitCollider.gameObject.name;
			print (touched);
		}
		if (hitCollider != null && hitCollider.gameObject.name == touched && phase == "ended") {
			switch (touched) {
			case "ButtonPassThePhone":
				// Puts the menu at x 0 and keeps its y and z. The pass-the-phone menu's No button
				// sends it back to x -20.
				gameMenu.transform.position = new Vector3 (0, gameMenu.transform.position.y, gameMenu.transform.position.z);
				break;
			case "ButtonBack":
				// Needs the main menu to have pushed a name before this scene loaded, since Pop on
				// an empty Stack throws.
				SceneManager.LoadScene ((string) GeneralData.Scenes.Pop ());
				break;
			default:
				break;
			}
		}
	}
}
