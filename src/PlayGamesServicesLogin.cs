/*
 * Sets up Google Play Games with saved games turned on and activates it. If a stored flag says the
 * user signed in before, it tries a silent sign-in. Its own sprite and collider act as a sign-in
 * button. They show only while the flag is off, no user is authenticated and no sign-in is
 * running. A tap starts an interactive sign-in. On success it loads the saved game, hands it to
 * the SaveGameMismatch child's show, and sets the flag; on failure it clears the flag.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Collections;
using UnityEngine.SocialPlatforms;

public class PlayGamesServicesLogin : MonoBehaviour {
	string touched;
	bool isLoggingIn;

	// Use this for initialization
	void Start () {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames ()
			.Build();
		PlayGamesPlatform.InitializeInstance (config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		if (!Social.localUser.authenticated && getLoginState()) {
			login (true);
		}
	}

	/// <summary>
	/// Hides the button for four seconds by keeping isLoggingIn set. It then retries a silent
	/// sign-in under the same check as Start.
	/// </summary>
	public IEnumerator waitThenLogin(){
		isLoggingIn = true;
		yield return new WaitForSeconds (4);
		isLoggingIn = false;
		if (!Social.localUser.authenticated && getLoginState()) {
			login (true);
		}
	}

	void login(bool silent){
		isLoggingIn = true;
		((PlayGamesLocalUser)Social.localUser).Authenticate ((bool success) => {
			// Both are cleared on failure, so the button shows again when silent sign-in fails.
			isLoggingIn = false;
			if (success) {
				// Needs a SaveGameMismatch component in this object or one of its children. Its
				// show method is the callback for the loaded game.
				PGSGeneral.loadGame(GetComponentInChildren<SaveGameMismatch>().show);
				setLoginState(true);
			} else {
				setLoginState(false);
			}
		}, silent);
	}

	/// <summary>
	/// Clearing the flag stops Start from trying a silent sign-in and lets Update show the button
	/// again.
	/// </summary>
	public static void logout(){
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.SignOut ();
		}
		setLoginState (false);
	}
	
	// Update is called once per frame
	void Update () {
		// Checked every frame, so the button appears as soon as a sign-in fails or the user logs
		// out.
		if (!getLoginState() && !Social.localUser.authenticated && !isLoggingIn) {
			GetComponent<SpriteRenderer> ().enabled = true;
			GetComponent<BoxCollider2D> ().enabled = true;
		} else {
			GetComponent<SpriteRenderer> ().enabled = false;
			GetComponent<BoxCollider2D> ().enabled = false;
		}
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
		if (hitCollider != null && phase == "began"){
			touched = hitCollider.gameObject.name;
		}
		if (hitCollider != null && hitCollider.gameObject.name == touched && phase == "ended"){
			// Only a tap on this object's own collider starts the interactive sign-in.
			if (hitCollider.name == name && !Social.localUser.authenticated) {
				login (false);
			}
		}
	}

	public static bool getLoginState(){
		// The flag is stored as 1 or 0. A missing key reads as 0, which means signed out.
		return PlayerPrefs.GetInt ("GPGSLoginState", 0) == 1;
	}
	public static void setLoginState(bool state){
		PlayerPrefs.SetInt ("GPGSLoginState", state ? 1 : 0);
	}
}
