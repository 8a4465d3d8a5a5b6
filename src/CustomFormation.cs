/*
 * Lets the player edit a custom formation of five red pieces and their blue mirror image by
 * dragging, then save or discard it. Start places each piece from the stored formation. Update
 * turns touches or mouse clicks into CheckTouch calls and, while a piece is held, moves it.
 * CheckTouch picks the held piece and handles the Yes and No buttons. Update pushes the drag
 * target into the allowed area, isGoodLocation then checks it again, and the point is used only if
 * it needs no further push; blue is moved to the negated red position, so only red is saved.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class CustomFormation : SoundSource {

	/// <summary>
	/// Indexed 0 to 4 by the digit after the team name minus one; a blue piece shares its index
	/// with the red piece it mirrors.
	/// </summary>
	private SpriteRenderer[] TeamRed, TeamBlue;
	/// <summary>
	/// touchedIndex is -1 while no piece is held; touchedTeam is 0 for red and 1 for blue.
	/// </summary>
	private int touchedIndex = -1, touchedTeam;
	/// <summary>
	/// Name of the collider under the last press, compared on release so a button fires only if
	/// pressed and released on it.
	/// </summary>
	private string touchedName;
	
	// Use this for initialization
	void Start () {
		addToMenuSources ();

		TeamRed = new SpriteRenderer[5];
		TeamBlue = new SpriteRenderer[5];
		SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		Vector3[] cfr = Formations.getCustomFormation();
		for (int i=0; i<spriteRenderers.Length; i++) {
			if(spriteRenderers[i].name.StartsWith("Red")){
				// Child names must be Red1 to Red5 (and Blue1 to Blue5) so the parsed index fits
				// the five-element arrays and the stored formation; for example Red3 gives index
				// 2.
				int no = int.Parse(spriteRenderers[i].name.Replace("Red", string.Empty)) - 1;
				TeamRed[no] = spriteRenderers[i];
				TeamRed[no].transform.position = cfr[no];
			} else if(spriteRenderers[i].name.StartsWith("Blue")){
				int no = int.Parse(spriteRenderers[i].name.Replace("Blue", string.Empty)) - 1;
				TeamBlue[no] = spriteRenderers[i];
				// Blue is placed at the reflection of the red position through the origin, e.g.
				// red (-3, 1) puts blue at (3, -1).
				TeamBlue[no].transform.position = -cfr[no];
			}
		}
	}

	void OnDestroy(){
		removeFromMenuSources ();
	}
	
	// Update is called once per frame
	void Update () {

		if (Application.platform == RuntimePlatform.Android) {
						if (Input.touchCount > 0) {
								if (Input.GetTouch (0).phase == TouchPhase.Began) {
										CheckTouch (Input.GetTouch (0).position, "began");
								} else if (Input.GetTouch (0).phase == TouchPhase.Ended) {

										CheckTouch (Input.GetTouch (0).position, "ended");

								} else if (Input.GetTouch (0).phase == TouchPhase.Canceled) {
										// A touch the system cancels drops the piece where it is.
										touchedIndex = -1;
								}
						}
				} else if (Application.platform == RuntimePlatform.WindowsEditor) {
						if (Input.GetMouseButtonDown (0)) {
								CheckTouch (Input.mousePosition, "began");
						} 
						if (Input.GetMouseButtonUp (0)) { 


								CheckTouch (Input.mousePosition, "ended");
						}
				}

				// While a piece is held, the pointer is converted to world space and constrained
				// each frame before the piece moves.
				if (touchedIndex != -1) {
					
							Vector3 p = new Vector2 (0f, 0f);
							if (Application.platform == RuntimePlatform.WindowsEditor) {
									p = Input.mousePosition;
							}
							if (Application.platform == RuntimePlatform.Android) {
									p = Input.GetTouch (0).position;
							}
					p.z = 9 - 12;
							Vector3 tmp = Camera.main.ScreenToWorldPoint (p);
							Vector3 fingerPosition = new Vector2 (tmp.x, tmp.y);
							if (touchedTeam == 1) {
									// A blue drag is negated into red's half so the same limits
									// apply to both teams.
									fingerPosition = -fingerPosition;
							}
							// Keeps the point within x -6.25 to -0.6 and y -3.9 to 3.9.
							if (fingerPosition.x > -0.6f) {
									fingerPosition.x = -0.6f;
							}
							if (fingerPosition.x < -6.25) {
									fingerPosition.x = -6.25f;
							}
							if (fingerPosition.y < -3.9f) {
									fingerPosition.y = -3.9f;
							}
							if (fingerPosition.y > 3.9f) {
									fingerPosition.y = 3.9f;
							}
							// A point within 2.25 of the origin is scaled out to that radius along
							// its own direction, e.g. (-1, 0) becomes (-2.25, 0).
							if (pointInsideCircle (fingerPosition, Vector2.zero, 2.25f)) {
									fingerPosition = Vector2.Scale (fingerPosition, new Vector2 (2.25f / Vector2.Distance (Vector2.zero, fingerPosition), 2.25f / Vector2.Distance (Vector2.zero, fingerPosition)));
							}
							for (int i = 0; i < 5; i++) {
									// Every other red piece, including the fixed first one, pushes
									// the point out to 1.75 from its centre, one piece after
									// another.
									if (i != touchedIndex && pointInsideCircle (fingerPosition, TeamRed [i].transform.position, 1.75f)) {
											fingerPosition -= TeamRed [i].transform.position;
									
											if (Vector2.Distance (Vector2.zero, fingerPosition) == 0) {
													// A point exactly on another piece's centre has no
													// direction, so a fixed nonzero offset is used and
													// the division below never divides by zero.
													fingerPosition = new Vector3 (9.1f, 0.1f);
											}
											fingerPosition = Vector2.Scale (fingerPosition, new Vector2 (1.75f / Vector2.Distance (Vector2.zero, fingerPosition), 1.75f / Vector2.Distance (Vector2.zero, fingerPosition)));
											fingerPosition += TeamRed [i].transform.position;
									}
							}
							// A later push can move the point back out of bounds or into an
							// earlier piece; isGoodLocation rejects such points and the piece
							// stays where it was this frame.
							if (isGoodLocation (fingerPosition)) {
									TeamRed[touchedIndex].transform.position = fingerPosition;
									TeamBlue[touchedIndex].transform.position = -fingerPosition;
							}
			
			
				}
	}
	
	/// <summary>
	/// Repeats Update's constraints on a local copy and counts how many of them change the point;
	/// returns true only if none do, meaning the point already meets every limit.
	/// </summary>
	bool isGoodLocation(Vector3 fingerPosition){
		int v = 0;
		
		
		if(fingerPosition.x > -0.6f){
			fingerPosition.x = -0.6f;
			v ++;
		}
		if (fingerPosition.x < -6.25) {
			fingerPosition.x = -6.25f;
			v++;
		}
		if (fingerPosition.y < -3.9f) {
			fingerPosition.y = -3.9f;
			v++;
		}
		if (fingerPosition.y > 3.9f) {
			fingerPosition.y = 3.9f;	
			v++;
		}
		if (pointInsideCircle (fingerPosition, Vector2.zero, 2.25f)) {
			fingerPosition = Vector2.Scale(fingerPosition, new Vector2(2.25f/Vector2.Distance(Vector2.zero, fingerPosition), 2.25f/Vector2.Distance(Vector2.zero, fingerPosition)));
				v++;
		}

		for (int i = 0; i < 5; i++) {
			if (i != touchedIndex && pointInsideCircle (fingerPosition, TeamRed[i].transform.position, 1.75f)) {
					fingerPosition -= TeamRed[i].transform.position;
					fingerPosition = Vector2.Scale(fingerPosition, new Vector2(1.75f/Vector2.Distance(Vector2.zero, fingerPosition), 1.75f/Vector2.Distance(Vector2.zero, fingerPosition)));
					fingerPosition += TeamRed[i].transform.position;
					v++;
			}
		}
	
		if (v > 0) {
			return false;
		}
		return true;
	}
	
	
	/// <summary>
	/// Compares squared distances strictly, so a point exactly on the circle counts as outside.
	/// </summary>
	public static bool pointInsideCircle(Vector2 p1, Vector2 p2, float radius){
		return (Mathf.Pow(p1.x - p2.x, 2) + Mathf.Pow(p1.y - p2.y,2) < Mathf.Pow(radius, 2));
	}
	

	private void CheckTouch(Vector2 pos, string phase){
		Vector3 tmp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 tPoint = new Vector2(tmp.x, tmp.y);
		Collider2D col = Physics2D.OverlapPoint(tPoint);
		if (col != null && phase == "began") {
						if(col.name.StartsWith("Red")){
							touchedIndex = int.Parse(col.name.Replace("Red", string.Empty)) - 1;
							// Index 0 (Red1 or Blue1) cannot be dragged.
							if(touchedIndex == 0){
								touchedIndex = -1;
							}
							touchedTeam = 0;
						} else if(col.name.StartsWith("Blue")){
							touchedIndex = int.Parse(col.name.Replace("Blue", string.Empty)) - 1;
							if(touchedIndex == 0){
								touchedIndex = -1;
							}
							touchedTeam = 1;
						}
						touchedName = col.name;				
				}
		// Any release ends the drag, whatever is under the pointer.
		if (phase == "ended") {
				touchedIndex = -1;
				if (col != null && col.name == touchedName) {
						switch (touchedName) {
						case "ButtonYes":	
								// Only red positions are saved; Start rebuilds blue from them.
								saveChanges ();	
								// Returns to the scene whose name was last pushed onto
								// GeneralData.Scenes.
								SceneManager.LoadScene ((string)GeneralData.Scenes.Pop ());
								break;
						case "ButtonNo":
								SceneManager.LoadScene ((string)GeneralData.Scenes.Pop ());
								break;

						
						}
				}

		}
	}
	
	private void saveChanges(){
		Vector3[] toSave = new Vector3[5];
		for(int i=0; i<5; i++){
			toSave[i] = TeamRed[i].transform.position;
		}
		Formations.setCustomFormation (toSave);
	}
}
