/*
 * Lets the player change three saved volume levels, for game effects, music and menu sounds, each
 * an integer from 0 to 10 in PlayerPrefs. Start shows the saved values, falling back to the
 * SoundSource defaults. A click on a left or right arrow steps the level whose parent button holds
 * that arrow, saves it, refreshes the label and calls SoundSource.notifyAll so every registered
 * source takes the new volume at once. Yes moves the panel to x = -20.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundSettings : MonoBehaviour {

	TextMesh textGameFX;
	TextMesh textMusic;
	TextMesh textMenu;

	GameObject touched;
	// Use this for initialization
	void Start () {
		// Labels are matched by exact child name, and all three must exist since Start writes to
		// each.
		TextMesh[] texts = GetComponentsInChildren <TextMesh>();
		for (int i = 0; i < texts.Length; i++) {
			if(texts[i].name == "TextGameFX"){
				textGameFX = texts[i];
			}else if(texts[i].name == "TextMusic"){
				textMusic = texts[i];
			}else if(texts[i].name == "TextMenu"){
				textMenu = texts[i];
			}
		}
		// The fallback defaults are the same ones SoundSource uses, so label and actual volume
		// agree before anything is saved.
		textMenu.text = PlayerPrefs.GetInt("MenuSoundVolume",SoundSource.MENU_SOUND_VOLUME).ToString();
		textMusic.text = PlayerPrefs.GetInt("MusicSoundVolume",SoundSource.MUSIC_SOUND_VOLUME).ToString();
		textGameFX.text = PlayerPrefs.GetInt("FXSoundVolume",SoundSource.FX_SOUND_VOLUME).ToString();
	}
	
	// Update is called once per frame
	void Update () {
		if(Application.platform == RuntimePlatform.Android){
			if(Input.touchCount > 0){
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					CheckTouch(Input.GetTouch(0).position, "began");
				}
				else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
					CheckTouch(Input.GetTouch(0).position, "ended");
				}
			}
		}
		if(Application.platform == RuntimePlatform.WindowsEditor){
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
			touched = (hit.gameObject);
		}
		if(hit != null && hit.gameObject == touched && phase == "ended"){
			switch(touched.name){
			// Both arrows share one name, so the parent's name picks the setting; an arrow under
			// any other parent does nothing.
			case "ButtonLeft":
				if(touched.transform.parent.name == "ButtonGameFX"){
					// Steps only while above 0, so the level never goes below 0; e.g. music at the
					// default 3 goes to 2, and once notified music sources play at 0.2.
					if(PlayerPrefs.GetInt ("FXSoundVolume", SoundSource.FX_SOUND_VOLUME)>0){
						PlayerPrefs.SetInt ("FXSoundVolume", PlayerPrefs.GetInt ("FXSoundVolume", SoundSource.FX_SOUND_VOLUME)-1);
						// SetInt must come before notifyAll, which reads the value back from
						// PlayerPrefs; Save writes it to storage right away.
						PlayerPrefs.Save();
						textGameFX.text = PlayerPrefs.GetInt ("FXSoundVolume", SoundSource.FX_SOUND_VOLUME).ToString();
						SoundSource.notifyAll();
					}
				}else if(touched.transform.parent.name == "ButtonMusic"){
					if(PlayerPrefs.GetInt ("MusicSoundVolume", SoundSource.MUSIC_SOUND_VOLUME)>0){
						PlayerPrefs.SetInt ("MusicSoundVolume", PlayerPrefs.GetInt ("MusicSoundVolume", SoundSource.MUSIC_SOUND_VOLUME)-1);
						PlayerPrefs.Save();
						textMusic.text = PlayerPrefs.GetInt ("MusicSoundVolume", SoundSource.MUSIC_SOUND_VOLUME).ToString();
						SoundSource.notifyAll();
					}
				}else if(touched.transform.parent.name == "ButtonMenu"){
					if(PlayerPrefs.GetInt ("MenuSoundVolume", SoundSource.MENU_SOUND_VOLUME)>0){
						PlayerPrefs.SetInt ("MenuSoundVolume", PlayerPrefs.GetInt ("MenuSoundVolume", SoundSource.MENU_SOUND_VOLUME)-1);
						PlayerPrefs.Save();
						textMenu.text = PlayerPrefs.GetInt ("MenuSoundVolume", SoundSource.MENU_SOUND_VOLUME).ToString();
						SoundSource.notifyAll();
					}
				}
				break;
			case "ButtonRight":
				if(touched.transform.parent.name == "ButtonGameFX"){
					// The upper bound is 10, which SoundSource maps to full volume 1.0; e.g. FX at
					// the default 5 goes to 6, or 0.6.
					if(PlayerPrefs.GetInt ("FXSoundVolume", SoundSource.FX_SOUND_VOLUME)<10){
						PlayerPrefs.SetInt ("FXSoundVolume", PlayerPrefs.GetInt ("FXSoundVolume", SoundSource.FX_SOUND_VOLUME)+1);
						PlayerPrefs.Save();
						textGameFX.text = PlayerPrefs.GetInt ("FXSoundVolume", SoundSource.FX_SOUND_VOLUME).ToString();
						SoundSource.notifyAll();
					}
				}else if(touched.transform.parent.name == "ButtonMusic"){
					if(PlayerPrefs.GetInt ("MusicSoundVolume", SoundSource.MUSIC_SOUND_VOLUME)<10){
						PlayerPrefs.SetInt ("MusicSoundVolume", PlayerPrefs.GetInt ("MusicSoundVolume", SoundSource.MUSIC_SOUND_VOLUME)+1);
						PlayerPrefs.Save();
						textMusic.text = PlayerPrefs.GetInt ("MusicSoundVolume", SoundSource.MUSIC_SOUND_VOLUME).ToString();
						SoundSource.notifyAll();
					}
				}else if(touched.transform.parent.name == "ButtonMenu"){
					if(PlayerPrefs.GetInt ("MenuSoundVolume", SoundSource.MENU_SOUND_VOLUME)<10){
						PlayerPrefs.SetInt ("MenuSoundVolume", PlayerPrefs.GetInt ("MenuSoundVolume", SoundSource.MENU_SOUND_VOLUME)+1);
						PlayerPrefs.Save();
						textMenu.text = PlayerPrefs.GetInt ("MenuSoundVolume", SoundSource.MENU_SOUND_VOLUME).ToString();
						SoundSource.notifyAll();
					}
				}
				break;
			case "ButtonYes":
				// Moves this panel to x = -20, keeping y and z.
				transform.position = new Vector3( -20 , transform.position.y , transform.position.z );
				break;
			}
		}
	}
}
