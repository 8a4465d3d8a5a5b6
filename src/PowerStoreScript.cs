/*
 * Runs the power store screen: a list that scrolls vertically between y = -5 and 5 by dragging and
 * by flick momentum, plus taps on its buttons. A press records the object under it and the start
 * point; moving more than 0.2 world units turns the press into a drag, and a release on the
 * pressed object fires its action, otherwise it sets a flick velocity. Tapping a power fills the
 * PowerChooseInfo panel, and ButtonBuy spends gold on the last chosen power, refreshes its button
 * and saves to the cloud.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PowerStoreScript : SoundSource{
	
	/// <summary>
	/// World point of the press, moved to the current point on every drag frame so each frame
	/// scrolls by only the new movement.
	/// </summary>
	private Vector2 touchOrigin;
	private bool touched;
	/// <summary>
	/// Name under the press; set to empty once the press becomes a drag, which cancels the tap and
	/// turns on scrolling.
	/// </summary>
	private string touchedObject = string.Empty;
	/// <summary>
	/// Time of the press or of the last drag frame, used as the start of the flick measurement.
	/// </summary>
	private float time1;
	
	private PowerChooseInfo powerInfo;
	private float velocity;
	
	private TextMesh powerPrice;
	private TextMesh powerCount;
	private SpriteRenderer goldIcon;
	private SpriteRenderer buyButtonIcon;
	private BoxCollider2D buyButtonCollider;
	
	/// <summary>
	/// Set by tapping a power button; ButtonBuy acts on the last one chosen.
	/// </summary>
	private int choosenPower;
	private PowerStoreButton choosenButton;
	
	// Use this for initialization
	void Start () {
		// Undone by removeFromMenuSources in OnDestroy.
		addToMenuSources();
		powerInfo = GameObject.FindGameObjectWithTag("Menu").GetComponent<PowerChooseInfo>();
		audioSource = gameObject.GetComponent<AudioSource>();
		
		// Price, count, gold icon and buy button are found by child name inside the info panel,
		// not inside this object.
		SpriteRenderer[] rendererComponents = powerInfo.GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < rendererComponents.Length; i++)
		{
			if(rendererComponents[i].name == "Gold")
				goldIcon = rendererComponents[i];
			if(rendererComponents[i].name == "ButtonBuy")
				buyButtonIcon = rendererComponents[i];
		}
		
		TextMesh[] textComponents = powerInfo.GetComponentsInChildren<TextMesh>();
		for(int i = 0; i < textComponents.Length; i++)
		{
			if(textComponents[i].name == "TextPrice")
				powerPrice = textComponents[i];
			if(textComponents[i].name == "TextPowerCount")
				powerCount = textComponents[i];
		}
		
		BoxCollider2D[] boxComponents = powerInfo.GetComponentsInChildren<BoxCollider2D>();
		for(int i = 0; i < boxComponents.Length; i++)
		{
			if(boxComponents[i].name == "ButtonBuy")
				buyButtonCollider = boxComponents[i];
		}
	}
	
	void OnDestroy(){
		removeFromMenuSources();
	}

	
	// Update is called once per frame
	void Update () {
		
		if(velocity !=0)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y + Time.deltaTime * velocity, transform.position.z);
			
			// Both branches cut speed by velocity·2·dt per frame and stop below 0.1 in size; at 60
			// fps a speed of 3 drops by about 0.1 to 2.9.
			if(velocity < 0)
			{
				float accel = velocity*2 * Time.deltaTime;
				if(velocity > -0.1f)
					velocity = 0;
				else
					velocity-=accel;
			}
			else
			{
				float accel = velocity*2 * Time.deltaTime;
				if(velocity < 0.1f)
					velocity = 0;
				else
					velocity-=accel;
			}

		}
		
		// Clamps to [-5, 5] and ends momentum at either edge.
		if(transform.position.y > 5)
		{
			transform.position = new Vector3(transform.position.x, 5, transform.position.z);
			velocity = 0;
		}
		
		if(transform.position.y < -5)
		{
			transform.position = new Vector3(transform.position.x, -5, transform.position.z);
			velocity = 0;
		}
		
		
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					CheckTouch(Input.GetTouch(0).position, "began");
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					CheckTouch(Input.GetTouch(0).position, "ended");
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					// A cancelled touch ends the drag without a tap or a flick.
					touched = false;
				}
			}
			
		}
		else if (Application.platform == RuntimePlatform.WindowsEditor) {
			if (Input.GetMouseButtonDown(0))
			{
				CheckTouch(Input.mousePosition, "began");
			}
			if (Input.GetMouseButtonUp(0))
			{
				CheckTouch(Input.mousePosition, "ended");
			}
		}
		
		
		if(touched)
		{
			if(touchedObject != string.Empty)
			{
				
				Vector3 tmp = new Vector2(0,0);
				if (Application.platform == RuntimePlatform.WindowsEditor)
					tmp = Input.mousePosition;
				
				if (Application.platform == RuntimePlatform.Android) 
					tmp = Input.GetTouch(0).position;
				
				Vector3 temp = Camera.main.ScreenToWorldPoint (tmp);
				
				Vector2 pos = new Vector2(temp.x, temp.y); 

				// Tap slop: beyond 0.2 world units from the press the tap is dropped.
				if(Vector2.Distance(pos, touchOrigin) > 0.2f)
					touchedObject = string.Empty;
			}
			
			
			if(touchedObject == string.Empty)
			{
				
				Vector3 tmp = new Vector2(0,0);
				if (Application.platform == RuntimePlatform.WindowsEditor)
					tmp = Input.mousePosition;
				
				if (Application.platform == RuntimePlatform.Android) 
					tmp = Input.GetTouch(0).position;
				
				Vector3 temp = Camera.main.ScreenToWorldPoint (tmp);
				
				Vector2 pos = new Vector2(temp.x, temp.y);
				
				
				// A step that would leave (-5, 5) is skipped and touchOrigin stays put, so later
				// frames measure from the same point.
				if(transform.position.y + (pos.y - touchOrigin.y) > -5)
					if(transform.position.y + (pos.y - touchOrigin.y) < 5)
					{
						transform.position = new Vector3(transform.position.x, transform.position.y + (pos.y - touchOrigin.y), transform.position.z);
						touchOrigin = pos;
					}
				
				time1 = Time.realtimeSinceStartup;
			}
		}
	}
	
	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		var hitobject = Physics2D.OverlapPoint(touchPos);
		
		if(phase == "began")
		{
			
			if(hitobject != null)
				touchedObject = hitobject.gameObject.name;
			else
				touchedObject = string.Empty;
			
			touchOrigin = touchPos;
			touched = true;
			
			time1 = Time.realtimeSinceStartup;
			// A new press stops any momentum.
			velocity = 0;
		}
		
		if(phase == "ended")
		{
			// After a drag touchedObject is empty, so a release after dragging never fires a
			// button.
			if(hitobject != null && hitobject.gameObject.name == touchedObject)
			{
				
				audioSource.Play();
				
				if(touchedObject == "ButtonBack")
					SceneManager.LoadScene((string)GeneralData.Scenes.Pop());
				else if(hitobject.name.StartsWith("ButtonPower"))
				{
					choosenButton = hitobject.gameObject.GetComponent<PowerStoreButton>();
					choosenPower = int.Parse(hitobject.name.Replace("ButtonPower", string.Empty));
					powerInfo.show(choosenPower);
					
					// Locked powers hide price, gold icon and buy button and disable its collider
					// so it can't be tapped.
					if(powerInfo.unlockedState)
					{
						powerCount.text = "x" + GameData.getPowerUpCount(choosenPower);
						powerPrice.GetComponent<MeshRenderer>().enabled = true;
						powerPrice.text = PowerInfo.getPowerPrice(choosenPower) + "";
						goldIcon.enabled = true;
						buyButtonIcon.enabled = true;
						buyButtonCollider.enabled = true;	
					}else
					{
						powerCount.text = "You need to unlock this power first.";
						powerPrice.GetComponent<MeshRenderer>().enabled = false;
						goldIcon.enabled = false;
						buyButtonIcon.enabled = false;
						buyButtonCollider.enabled = false;	
					}
				}
				else if(hitobject.name == "ButtonBuy" && GameData.getGoldValue() >= PowerInfo.getPowerPrice(choosenPower))
				{
					GameData.changeGoldValue(-PowerInfo.getPowerPrice(choosenPower));
					GameData.increasePowerCount(choosenPower, 1);
					powerCount.text = "x" + GameData.getPowerUpCount(choosenPower);
					
					choosenButton.refresh();
					
					PGSGeneral.saveGame();
				}
		
				
			}
			else
			{
				float time2 = Time.realtimeSinceStartup;
				// Speed is the last step over its time, e.g. 0.05 units in 0.02 s gives 2.5 units
				// per second.
				velocity =(touchPos.y - touchOrigin.y) / (time2 - time1);
			}
			
			touched = false;
		}
	}
}
