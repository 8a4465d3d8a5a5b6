/*
 * Shows the name of the saved graphics quality level and lets left and right buttons step it,
 * storing the index under the PlayerPrefs key "GraphicsQuality" and applying it through
 * QualitySettings. Update turns the first touch on Android, or the left mouse button in the
 * Windows editor, into "began" and "ended" calls to CheckTouch, which acts only when the release
 * lands on the pressed object.
 */
using UnityEngine;

public class GraphicsSettings : MonoBehaviour {

	/// <summary>
	/// The GraphicsQuality index used while nothing is saved.
	/// </summary>
	public const int DEFAULT_GRAPHICS_QUALITY = 1;
	
	/// <summary>
	/// Found in Start as the child TextMesh named "TextQuality"; Start and both buttons write to
	/// it, so that child must exist.
	/// </summary>
	TextMesh textQuality;
	GameObject touched;
	/// <summary>
	/// Quality names in level order, so the saved level index doubles as an index into this array.
	/// </summary>
	string[] qualityNames;
	
	// Use this for initialization
	void Start () {
		
		TextMesh[] textComponents = GetComponentsInChildren<TextMesh>();
		for(int i = 0; i < textComponents.Length; i++)
		{
			if(textComponents[i].name == "TextQuality")
				textQuality = textComponents[i];
		}
		
		qualityNames = QualitySettings.names;
		// Start only shows the saved level's name; it does not call SetQualityLevel.
		textQuality.text = qualityNames[PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY)];
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.touchCount > 0) {
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					CheckTouch(Input.GetTouch(0).position, "began");
				} else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
					CheckTouch(Input.GetTouch(0).position, "ended");
				}
			}
		} else if (Application.platform == RuntimePlatform.WindowsEditor) {
			if (Input.GetMouseButtonDown(0))
			{
				CheckTouch(Input.mousePosition, "began");
			}
			if (Input.GetMouseButtonUp(0))
			{
				CheckTouch(Input.mousePosition, "ended");
			}
		}	
	}
	
	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		var hitobject = Physics2D.OverlapPoint(touchPos);
		
		if(hitobject != null && phase == "began")
		{
			touched = hitobject.gameObject;
		}
		
		// touched keeps the last pressed object, so pressing one button and releasing on another
		// does nothing.
		if(hitobject != null && hitobject.gameObject == touched && phase == "ended")
		{	
			switch(touched.name)
			{
				case "ButtonLeft":
					// The parent name check keeps arrows named ButtonLeft or ButtonRight under
					// other parents from changing quality.
					if(touched.transform.parent.name == "ButtonQuality")
					{
						// Lower bound 0: at level 1 a left tap stores 0, and at 0 it does nothing.
						if(PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY) > 0)
						{
							// The value is saved first, and the label and quality level are then
							// read back from PlayerPrefs, so all three stay equal.
							PlayerPrefs.SetInt("GraphicsQuality",PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY) - 1);
							PlayerPrefs.Save();
							textQuality.text = qualityNames[PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY)];
							QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY));
						}
					}
					break;
					
				case "ButtonRight":
					if(touched.transform.parent.name == "ButtonQuality")
					{
						// Upper bound is the last name: with six names the index stops at 5.
						if(PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY) < qualityNames.Length - 1)
						{
							PlayerPrefs.SetInt("GraphicsQuality",PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY) + 1);
							PlayerPrefs.Save();
							textQuality.text = qualityNames[PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY)];
							QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicsQuality", DEFAULT_GRAPHICS_QUALITY));
						}						
					}
					break;
		
				case "ButtonYes":
					// Moves the panel to x = -20, keeping y and z.
					transform.position = new Vector3(-20, transform.position.y, transform.position.z);
					break;
			}
		}
	}
}
