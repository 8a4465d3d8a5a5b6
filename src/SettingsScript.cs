/*
 * Runs the settings menu: it registers its AudioSource as a menu sound, keeps the logout button at
 * x = 0 while the local user is signed in and at x = -20 otherwise, and turns a press and release
 * on the same collider into actions. The sound and graphics panels, found by tag in Start, open by
 * moving to x = 0, and Back loads the scene name popped from GeneralData.Scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsScript : SoundSource {
	
	GameObject soundSettings;
	GameObject graphicsSettings;
	
	GameObject touched;
	SpriteRenderer logoutSprite;
	void Start(){
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < sprites.Length; i++){
			if(sprites[i].name == "ButtonLogOut"){
				logoutSprite = sprites[i];
			}
		}
		soundSettings = GameObject.FindGameObjectWithTag("Sound Settings");
		graphicsSettings = GameObject.FindGameObjectWithTag("Graphics Settings");
		// Sets audioSource, which CheckTouch plays; OnDestroy takes this object out of the shared
		// static list again.
		addToMenuSources ();
	}

	void OnDestroy(){
		removeFromMenuSources ();
	}

	void Update(){
		// Checked every frame, so the button follows changes in sign-in state.
		if(Social.localUser.authenticated){
			logoutSprite.transform.position = new Vector3(0,logoutSprite.transform.position.y,logoutSprite.transform.position.z);
		}else{
			logoutSprite.transform.position = new Vector3(-20,logoutSprite.transform.position.y,logoutSprite.transform.position.z);
		}
		
		if(Application.platform == RuntimePlatform.Android){
			if(Input.touchCount > 0){
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					CheckTouch(Input.GetTouch(0).position, "began");
				}
				else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
					CheckTouch(Input.GetTouch(0).position, "ended");
				}
			}
		}else if(Application.platform == RuntimePlatform.WindowsEditor){
			if (Input.GetMouseButtonDown (0)) {
				CheckTouch(Input.mousePosition, "began");
			}
			if (Input.GetMouseButtonUp (0)) {
				CheckTouch(Input.mousePosition, "ended");
			}
		}
	}
	
	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D hit = Physics2D.OverlapPoint (touchPos);
		if(hit != null && phase == "began"  ){
			// Any collider whose name starts with Button gives a click sound on press, before the
			// release is known.
			if(hit.name.StartsWith("Button")){
				audioSource.Play(); 
			}
			touched = (hit.gameObject);
			print(touched);
		}
		if(hit != null && hit.gameObject == touched && phase == "ended"){
			switch(touched.name){
			case "ButtonSoundSettings":
				soundSettings.transform.position = new Vector3( 0 , soundSettings.transform.position.y , soundSettings.transform.position.z );
				break;
			case "ButtonGraphicsSettings":
				graphicsSettings.transform.position = new Vector3( 0 , graphicsSettings.transform.position.y , graphicsSettings.transform.position.z );
				break;
			case "ButtonLogOut":
				PlayGamesServicesLogin.logout();
				break;
			case "ButtonBack":
				// The stack holds objects, so the entry is cast to a scene name; the stack must
				// not be empty when Back is pressed.
				SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
				break;
			}
		}
	}
}
