/*
 * Handles taps on the in-game menu's 2D colliders, using the first touch on Android and the left
 * mouse button in the Windows editor. A press remembers the collider under the point and plays the
 * click sound for objects named Button…, and a release acts only over that same object, so sliding
 * off a button cancels it. Panels are shown by moving them to x = 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 
public class InGameMenu : SoundSource
{
	GameObject touched;
	GameObject graphicsSettings;
	GameObject soundSettings;

	void Start () 
	{
		soundSettings = GameObject.FindGameObjectWithTag("Sound Settings");
		graphicsSettings = GameObject.FindGameObjectWithTag("Graphics Settings");
		
		addToMenuSources();
	}
	
	void OnDestroy()
	{
		removeFromMenuSources();
	}
	
	void Update () 
	{
		if( Application.platform == RuntimePlatform.Android )
		if( Input.touchCount > 0 ){
				if( Input.GetTouch(0).phase == TouchPhase.Began ){
					CheckTouch( Input.GetTouch(0).position, "began" );
				}else if( Input.GetTouch(0).phase == TouchPhase.Ended ){
					CheckTouch( Input.GetTouch(0).position, "ended" );
				}
			}
		
		if( Application.platform == RuntimePlatform.WindowsEditor){
		    if(Input.GetMouseButtonDown(0)){
		    	CheckTouch(Input.mousePosition, "began");
		    }
		    
		    if(Input.GetMouseButtonUp(0)){
		    	CheckTouch(Input.mousePosition, "ended");
		    }
		}
	}
	
	/// <summary>
	/// The screen point goes through the main camera into world space, and Physics2D.OverlapPoint
	/// finds the collider there; a press over nothing leaves touched unchanged.
	/// </summary>
	void CheckTouch( Vector2 pos, string phase ){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);

		Vector2 touchPos = new Vector2( wp.x, wp.y );
		
		Collider2D collider = Physics2D.OverlapPoint ( touchPos );
		if( collider != null && phase == "began" ){
			if( collider.name.StartsWith("Button") )
				audioSource.Play ();
			
			touched = collider.gameObject;
		}
		
		if( collider != null && collider.gameObject == touched && phase == "ended" ){

			switch ( touched.name ){
			case "ButtonMenu" :
				transform.position = new Vector3(0, transform.position.y, transform.position.z);
				break;
			case "ButtonSoundSettings" :
				soundSettings.transform.position = new Vector3(0, soundSettings.transform.position.y, soundSettings.transform.position.z);
				break;
			case "ButtonGraphicsSettings" :
				graphicsSettings.transform.position = new Vector3(0, graphicsSettings.transform.position.y, graphicsSettings.transform.position.z);
				break;
			case "ButtonReturnToMainMenu" :
				// Time scale is set back to 1 before leaving. Random.Range with ints returns 0 to
				// 99, so an interstitial is tried on 65 of 100 values, then the game is saved and
				// the scene name popped from GeneralData.Scenes is loaded.
				Time.timeScale = 1;
				if( Random.Range(0,100) < 65 )
					if( MainMenuScript.interstitial.IsLoaded() ) {
						MainMenuScript.interstitial.Show();
						MainMenuScript.RequestInterstitial();
					}
				PGSGeneral.saveGame();
                SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
				break;
			case "ButtonYes" :
				// Only a ButtonYes whose parent has this object's name moves this menu to x = -20.
				if( touched.transform.parent.name == name )
					transform.position = new Vector3(-20, transform.position.y, transform.position.z);
				break;
			}
		}


	}
	
}
