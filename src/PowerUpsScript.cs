/*
 * Scrolls a vertical list by dragging with a decaying fling, and opens information for a tapped
 * item. CheckTouch records the press point, time and what was hit. Update moves the list while the
 * pointer drags; on release CheckTouch either acts on the tapped item or turns the last frame's
 * movement into a velocity, which Update then applies and decays. The list's y position is held
 * between -8.5 and 8.5.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class PowerUpsScript : SoundSource {
	private Vector2 touchOrigin;
	private bool touched;
	/// <summary>
	/// Name of the object under the press; empty means the press is a drag rather than a tap.
	/// </summary>
	private string touchedObject = string.Empty;
	/// <summary>
	/// Time of the last drag step, paired with touchOrigin to compute the release speed.
	/// </summary>
	private float time1;

	private PowerInfo powerInfo;

	private float velocity;
	/// <summary>
	/// True only when the press hit this object or one of its direct children.
	/// </summary>
	private bool canSlide;

	// Use this for initialization
	void Start () {
		addToMenuSources ();

		// PowerInfo is taken as the first MonoBehaviour on the object tagged Menu.
		powerInfo = (PowerInfo)GameObject.FindGameObjectWithTag("Menu").GetComponent<MonoBehaviour>();
		audioSource = GetComponent<AudioSource> ();
	}

	void OnDestroy(){
		removeFromMenuSources ();
	}

	// Update is called once per frame
	void Update () {
		if (velocity != 0) {
			transform.position = new Vector3 (transform.position.x, transform.position.y + Time.deltaTime * velocity, transform.position.z);
			if (velocity < 0) {
				// Velocity loses 2 * deltaTime of itself each frame, e.g. 10 at deltaTime 0.02
				// becomes 9.6, and is set to zero once its size falls below 0.1.
				float acceleration = velocity * 2 * Time.deltaTime;
				if (velocity > -0.1f) {
					velocity = 0;
				} else {
					velocity -= acceleration;
				}
			} else {
				float acceleration = velocity * 2 * Time.deltaTime;
				if (velocity < 0.1f) {
					velocity = 0;
				} else {
					velocity -= acceleration;
				}
			}
		}
		// Reaching either end stops the fling.
		if (transform.position.y > 8.5f) {
			transform.position = new Vector3(transform.position.x, 8.5f, transform.position.z);
			velocity = 0f;
		}
		if (transform.position.y < -8.5f) {
			transform.position = new Vector3(transform.position.x, -8.5f, transform.position.z);
			velocity = 0f;
		}

		// Mobile
		if (Application.platform == RuntimePlatform.Android && Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				CheckTouch (Input.GetTouch (0).position, "began");
			} else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
				CheckTouch (Input.GetTouch (0).position, "ended");
			} else if (Input.GetTouch (0).phase == TouchPhase.Canceled) {
				touched = false;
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
		if (touched && canSlide) {

			if (touchedObject != string.Empty) {
				Vector3 p = new Vector2 (0f, 0f);
				if (Application.platform == RuntimePlatform.WindowsEditor) {
					p = Input.mousePosition;
				}
				if (Application.platform == RuntimePlatform.Android) {
					p = Input.GetTouch (0).position;
				}
				Vector3 tmp = Camera.main.ScreenToWorldPoint (p);
				Vector2 currentPosition = new Vector2(tmp.x, tmp.y);
				// Once the pointer is more than 0.2 units from the press point, the tap is
				// cancelled and the press becomes a drag.
				if (Vector2.Distance (currentPosition, touchOrigin) > 0.2f) {
					touchedObject = string.Empty;
				}

			}

			if (touchedObject == string.Empty) {
				
						Vector3 p = new Vector2 (0f, 0f);
						if (Application.platform == RuntimePlatform.WindowsEditor) {
								p = Input.mousePosition;
						}
						if (Application.platform == RuntimePlatform.Android) {
								p = Input.GetTouch (0).position;
						}
						Vector3 tmp = Camera.main.ScreenToWorldPoint (p);
						Vector2 currentPosition = new Vector2 (tmp.x, tmp.y);
						// A step that would leave the open range -8.5 to 8.5 is skipped;
						// touchOrigin moves only with an applied step, so the next delta is
						// measured from it.
						if (transform.position.y + (currentPosition.y - touchOrigin.y) > -8.5f) {
								if (transform.position.y + (currentPosition.y - touchOrigin.y) < 8.5f) {
										transform.position = new Vector3 (transform.position.x, transform.position.y + (currentPosition.y - touchOrigin.y), transform.position.z);
										touchOrigin = currentPosition;
								}
						} 
						// Reset every drag frame, so the release speed reflects only the last
						// frame's movement.
						time1 = Time.realtimeSinceStartup;

				}

		}
	
	}

	void CheckTouch(Vector2 pos, string phase){
		Vector3 tmp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 tPoint = new Vector2(tmp.x, tmp.y);
		Collider2D col = Physics2D.OverlapPoint(tPoint);
		if (phase == "began") {
			if (col != null) {
				touchedObject = col.gameObject.name;
				if(touchedObject == name){
					// Pressing this object itself counts as a drag from the start.
					touchedObject = string.Empty;
				}
				if (col.name == name || (col.transform.parent != null && col.transform.parent.name == name)) {
					canSlide = true;
				} else {
					canSlide = false;
				}
			} else {
				touchedObject = string.Empty;
			}
			touchOrigin = tPoint;
			touched = true;
			time1 = Time.realtimeSinceStartup;
			// A new press stops any fling in progress.
			velocity = 0;
		}
		if (phase == "ended") {
			print(touchedObject + " " + (col != null ? col.gameObject.name : string.Empty));
			if ((col != null) && col.gameObject.name == touchedObject) {
				if(col.name.StartsWith("Button")){
					audioSource.Play();
				}
				if(touchedObject == "ButtonBack"){
					SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
				}else if(col.gameObject.tag != "Menu" && col.gameObject.tag != "MenuButtons" && !col.name.StartsWith("Button") && !col.name.StartsWith("Tutorial")){
					// Item objects are named by a number, which is passed to PowerInfo.show.
					powerInfo.show(int.Parse(touchedObject));
					audioSource.Play();
				}
			} else if (touchedObject.StartsWith("Button")) {
				audioSource.Play();
			} else if (canSlide) {
				
				float time2 = Time.realtimeSinceStartup;
					// Speed over the last drag step, e.g. 0.1 units in 0.02 s gives 5 units per
					// second upward.
					velocity = (tPoint.y - touchOrigin.y) / (time2 - time1); // m/s
					
				
				}
			touched = false;
		}
	}
}
