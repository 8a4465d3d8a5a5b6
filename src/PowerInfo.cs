/*
 * Shows a details panel for one power-up and starts the challenge match that earns it. show fills
 * the panel's title, icon, description and unlock status from the static lookup tables and
 * GameData, and decides whether the power is locked; hide moves the panel aside. Update turns the
 * first touch, or the mouse in the Windows editor, into began and ended calls to CheckTouch, which
 * acts on a button only when press and release land on the same collider. Pressing Yes on an
 * unlocked power writes the match setup into GameStartSettings, picking the AI level with
 * getDifficulty, and then shows the PowerChooseMenu found in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerInfo : MonoBehaviour {

	/// <summary>
	/// Power ids used as keys by every lookup below; 1 to 20 form price tiers (1-4, 5-7, 8-10,
	/// 11-13, 14-16, 17-19, 20), and both show and getDifficulty rely on this numeric order.
	/// </summary>
	public const int NOTHING = 0;
	public const int SCRAMBLE = 1;
	public const int DODGE_BALL = 2;
	public const int SUMO = 3;
	public const int WALL = 4;
	public const int REGROUP = 5;
	public const int SLOW_DOWN = 6;
	public const int HALFLING = 7;
	public const int FORCE_FIELD = 8;
	public const int MEXICAN_WALL = 9;
	public const int BERLIN_WALL = 10;
	public const int BIGGER_GOAL = 11;
	public const int BURNING_MAN = 12;
	public const int HOLD_THE_LINE = 13;
	public const int SMALLER_GOAL = 14;
	public const int DOUBLE_TROUBLE = 15;
	public const int SLEEP = 16;
	public const int KIDNAPPING = 17;
	public const int MIND_CONTROL = 18;
	public const int TIME_UP = 19;
	public const int ROYAL_ROAD = 20;

	/// <summary>
	/// Child components found by name in Start; show writes into them, so show must not run before
	/// Start has filled them.
	/// </summary>
	private SpriteRenderer icon;
	private SpriteRenderer buttonYes;
	private Text info;
	private Text status;
	private TextMesh title;
	/// <summary>
	/// Id of the power currently shown, read again when Yes is pressed.
	/// </summary>
	private int power;

	/// <summary>
	/// Collider object under the pointer at the last press; a release counts as a click only if it
	/// lands on this same object.
	/// </summary>
	private GameObject touched;

	private PowerChooseMenu pcm;
	/// <summary>
	/// Set by show; while true the Yes button is hidden and CheckTouch ignores it.
	/// </summary>
	private bool lockedState;
	// Use this for initialization
	void Start(){
		// Requires an object tagged Power Choose Menu with a PowerChooseMenu component in the
		// scene; it is shown once Yes sets up a challenge.
		pcm = (PowerChooseMenu)GameObject.FindGameObjectWithTag("Power Choose Menu").GetComponent(typeof(PowerChooseMenu));
		// Children are matched by exact name; if several share a name the last one in the returned
		// order wins, and a missing one stays null.
		SpriteRenderer[] sprs = GetComponentsInChildren <SpriteRenderer>();
		for (int i = 0; i < sprs.Length; i++) {
			if(sprs[i].name == "PowerIcon"){
				icon = sprs[i];
			}else if(sprs[i].name == "ButtonYes"){
				buttonYes = sprs[i];
			}
		}
		Text[] texts = GetComponentsInChildren <Text>();
		for (int i = 0; i < texts.Length; i++) {
			if(texts[i].name == "PowerInfo"){
				info = texts[i];
			}else if(texts[i].name == "PowerState"){
				status = texts[i];
			}
		}
		TextMesh[] tms = GetComponentsInChildren <TextMesh>();
		for (int i = 0; i < tms.Length; i++) {
			if(tms[i].name == "PowerTitle"){
				title = tms[i];
			}
		}
	}

	public void show(int powerNo){
		power = powerNo;
		// Ids below 8 are never locked. ROYAL_ROAD needs powers 17, 18 and 19 each at state 3 or
		// more; any other id needs the power three below it, the same slot one tier down, e.g.
		// BERLIN_WALL (10) needs HALFLING (7) at 3.
		if(powerNo < 8){
			lockedState = false;
		}else if(powerNo == ROYAL_ROAD){
			if(GameData.getPowerUpState(powerNo-3) < 3 || GameData.getPowerUpState(powerNo-2) < 3 || GameData.getPowerUpState(powerNo-1) < 3){
				lockedState = true;
			}else{
				lockedState = false;
			}
		}else{
			if(GameData.getPowerUpState(powerNo-3) < 3){
				lockedState = true;
			}else{
				lockedState = false;
			}

		}
		title.text = getPowerName(powerNo);
		icon.sprite = getPowerIcon(powerNo);
		info.text = getPowerInfo(powerNo);
		// The power's own state is compared against 3: at 3 or more it counts as unlocked, and
		// below that the text asks for 3 - tickCount more wins, e.g. 1 gives 2 more.
		int tickCount = GameData.getPowerUpState(powerNo);
		if(lockedState){
			status.text = "You need to unlock all powers below this power to be able to unlock this power.";
			// Both the sprite and its collider are switched off so the hidden button cannot be hit
			// by OverlapPoint.
			buttonYes.GetComponent<BoxCollider2D>().enabled = false;
			buttonYes.enabled = false;
		}else if(tickCount >= 3){
			status.text = "You've unlocked this power.";
			buttonYes.GetComponent<BoxCollider2D>().enabled = false;
			buttonYes.enabled = false;
		}else{
			status.text = "You need to win " + (3-tickCount) + " more chalenges to unlock this power";
			buttonYes.enabled = true;
			buttonYes.GetComponent<BoxCollider2D>().enabled = true;
		}
		// Brings the panel to x = 0, keeping y and z; hide sends it back to x = -20.
		transform.position = new Vector3( 0 , transform.position.y , transform.position.z );
	}
	public void hide(){
		transform.position = new Vector3( -20 , transform.position.y , transform.position.z );
	}

	/// <summary>
	/// Static tables keyed by the power ids; any id without a case, NOTHING included, returns an
	/// empty string here, and 0 from getPowerPrice.
	/// </summary>
	public static string getPowerInfo(int powerNo){
		switch(powerNo){
		case SCRAMBLE:
			return "Randomly Scrambles your opponent's players.";
		case DODGE_BALL:
			return "Opponent's players which gets hit by the ball will burn and disappear. Affects of this power lasts two turn.";
		case SUMO:
			return "Your players get bigger and heavier for two turns.";
		case WALL:
			return "Two of your players create a wall in front of your goal.";
		case REGROUP:
			return "Resets your players' position to the starting formation.";
		case SLOW_DOWN:
			return "Slows your opponent`s players for two turns.";
		case HALFLING:
			return "Makes your opponent`s players smaller and lighter for two turns. So you can push them arround easily.";
		case FORCE_FIELD:
			return "This power creates a force field around the ball for one turn which pushes your opponent`s players aside.";
		case MEXICAN_WALL:
			return "When activated Mexican Wall pushes all your opponent`s players to your opponent`s side. This power has no effect on your players.";
		case BERLIN_WALL:
			return "When activated Berlin Wall pushes all players to their sides.";
		case BIGGER_GOAL:
			return "Makes your opponent`s goal bigger for two turns.";
		case BURNING_MAN:
			return "In your opponent`s turn if ball hits your players it burns. The ball disappears and a new ball reappears on the starting point. This power lasts two turns.";
		case HOLD_THE_LINE:
			return "In your opponent`s turn, none of your players will move. Not even if hitted by another player. And if ball hits any of your players, it stops moving.";
		case SMALLER_GOAL:
			return "Makes your goal smaller for two turns. Shortens goal`s length to half.";
		case DOUBLE_TROUBLE:
			return "Allows you to make two moves in one turn, which is nice.";
		case SLEEP:
			return "Randomly makes two of your opponent's players fall asleep. Sleeping players won`t be able to move for one turn.";
		case KIDNAPPING:
			return "Randomly kidnaps one of your opponent`s players. Kidnapped player disappears for two turns.";
		case MIND_CONTROL:
			return "When activated allows you to use any player on the field including opponent`s players for one turn.";
		case TIME_UP:
			return "Reduces opponent`s time to half for one turn.";
		case ROYAL_ROAD:
			return "All players between the ball and the goal will make a way for you. Even the goal keeper.";
		}
		return string.Empty;
	}

	public static string getPowerName(int power){
		switch(power){
		case SCRAMBLE:
			return "Scramble";
		case DODGE_BALL:
			return "Dodgeball";
		case SUMO:
			return "Sumo";
		case WALL:
			return "Wall";
		case REGROUP:
			return "Regroup";
		case SLOW_DOWN:
			return "Slow Down";
		case HALFLING:
			return "Halfling";
		case FORCE_FIELD:
			return "Force Field";
		case MEXICAN_WALL:
			return "Mexican Wall";
		case BERLIN_WALL:
			return "Berlin Wall";
		case BIGGER_GOAL:
			return "Bigger Goal";
		case BURNING_MAN:
			return "Burning Man";
		case HOLD_THE_LINE:
			return "Hold The Line";
		case SMALLER_GOAL:
			return "Smaller Goal";
		case DOUBLE_TROUBLE:
			return "Double Trouble";
		case SLEEP:
			return "Sleep";
		case KIDNAPPING:
			return "Kidnapping";
		case MIND_CONTROL:
			return "Mind Control";
		case TIME_UP:
			return "Time Up!";
		case ROYAL_ROAD:
			return "Royal Road";
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the sprite asset names loaded by getPowerIcon; they must match the files under the
	/// PowerUps resource folder and differ from the display names for some powers, such as
	/// BrainControl for MIND_CONTROL.
	/// </summary>
	public static string getPowerIconName(int power){
		switch(power){
		case SCRAMBLE:
			return "Scramble";
		case DODGE_BALL:
			return "Dodgeball";
		case SUMO:
			return "Sumo";
		case WALL:
			return "Wall";
		case REGROUP:
			return "Regroup";
		case SLOW_DOWN:
			return "SlowDown";
		case HALFLING:
			return "Halfling";
		case FORCE_FIELD:
			return "ForceField";
		case MEXICAN_WALL:
			return "MexicanWall";
		case BERLIN_WALL:
			return "BerlinWall";
		case BIGGER_GOAL:
			return "BiggerGoal";
		case BURNING_MAN:
			return "BurningMan";
		case HOLD_THE_LINE:
			return "HoldTheLine";
		case SMALLER_GOAL:
			return "SmallerGoal";
		case DOUBLE_TROUBLE:
			return "DoubleTrouble";
		case SLEEP:
			return "Sleep";
		case KIDNAPPING:
			return "Kidnaping";
		case MIND_CONTROL:
			return "BrainControl";
		case TIME_UP:
			return "TimeUp";
		case ROYAL_ROAD:
			return "RoyalRoad";
		}
		return string.Empty;
	}

	/// <summary>
	/// Prices rise by tier: 100, 150, 250, 350, 500 and 600, and 750 for ROYAL_ROAD alone.
	/// </summary>
	public static int getPowerPrice(int power){
		switch(power){
		case SCRAMBLE:
			return 100;
		case DODGE_BALL:
			return 100;
		case SUMO:
			return 100;
		case WALL:
			return 100;
		case REGROUP:
			return 150;
		case SLOW_DOWN:
			return 150;
		case HALFLING:
			return 150;
		case FORCE_FIELD:
			return 250;
		case MEXICAN_WALL:
			return 250;
		case BERLIN_WALL:
			return 250;
		case BIGGER_GOAL:
			return 350;
		case BURNING_MAN:
			return 350;
		case HOLD_THE_LINE:
			return 350;
		case SMALLER_GOAL:
			return 500;
		case DOUBLE_TROUBLE:
			return 500;
		case SLEEP:
			return 500;
		case KIDNAPPING:
			return 600;
		case MIND_CONTROL:
			return 600;
		case TIME_UP:
			return 600;
		case ROYAL_ROAD:
			return 750;
		}
		return 0;
	}

	/// <summary>
	/// Asset names for getPowerButton under PowerUps/Buttons; they follow the icon names plus
	/// Button, except Kidnapping, whose icon name is spelled differently.
	/// </summary>
	public static string getPowerButtonName(int power){
		switch(power){
		case SCRAMBLE:
			return "ScrambleButton";
		case DODGE_BALL:
			return "DodgeballButton";
		case SUMO:
			return "SumoButton";
		case WALL:
			return "WallButton";
		case REGROUP:
			return "RegroupButton";
		case SLOW_DOWN:
			return "SlowDownButton";
		case HALFLING:
			return "HalflingButton";
		case FORCE_FIELD:
			return "ForceFieldButton";
		case MEXICAN_WALL:
			return "MexicanWallButton";
		case BERLIN_WALL:
			return "BerlinWallButton";
		case BIGGER_GOAL:
			return "BiggerGoalButton";
		case BURNING_MAN:
			return "BurningManButton";
		case HOLD_THE_LINE:
			return "HoldTheLineButton";
		case SMALLER_GOAL:
			return "SmallerGoalButton";
		case DOUBLE_TROUBLE:
			return "DoubleTroubleButton";
		case SLEEP:
			return "SleepButton";
		case KIDNAPPING:
			return "KidnappingButton";
		case MIND_CONTROL:
			return "BrainControlButton";
		case TIME_UP:
			return "TimeUpButton";
		case ROYAL_ROAD:
			return "RoyalRoadButton";
		}
		return string.Empty;
	}

	public static Sprite getPowerIcon(int powerNo){
		// Resources.Load returns null when no sprite sits at the path, so callers get null for ids
		// without an asset.
		Sprite powerIcon = Resources.Load <Sprite>("PowerUps/"+getPowerIconName(powerNo));
		return powerIcon;
	}

	public static Object getPowerAnimation(int powerNo){
		// Animation assets are named by the numeric id rather than by a name, e.g. SUMO loads
		// PowerUps/Animations/3.
		Object powerAnim = Resources.Load("PowerUps/Animations/"+powerNo);
		print (powerAnim == null);
		return powerAnim;
	}

	public static Sprite getPowerButton(int powerNo){
		Sprite powerIcon = Resources.Load <Sprite>("PowerUps/Buttons/"+getPowerButtonName(powerNo));
		return powerIcon;
	}
	// Update is called once per frame
	void Update () {
		// On Android only touch 0 is read, and a frame reports either its began or its ended
		// phase; in the Windows editor the left mouse button stands in for it, and other platforms
		// get no input here.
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

	/// <summary>
	/// Maps the GameData difficulty constants to labels; any other value gives an empty string.
	/// </summary>
	private string getDifficultyName(int difficulty){
		switch(difficulty){
		case GameData.DIFFICULTY_EASY:
			return "Easy";
		case GameData.DIFFICULTY_MEDIUM:
			return "Medium";
		case GameData.DIFFICULTY_HARD:
			return "Hard";
		case GameData.DIFFICULTY_EXTREME:
			return "Extreme";
		}
		return string.Empty;
	}
	
	void CheckTouch(Vector2 pos, string phase){
		// The screen point goes through the main camera into world space, and the 2D collider at
		// that point, if any, is the hit.
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D hit = Physics2D.OverlapPoint (touchPos);
		if(hit != null && phase == "began"  ){
			touched = (hit.gameObject);
		}
		// Besides matching the pressed object, the hit's grandparent must carry this panel's name,
		// so same-named buttons of other panels are ignored.
		if(hit != null && hit.gameObject == touched && phase == "ended" && hit.gameObject.transform.parent != null && 
		   hit.gameObject.transform.parent.parent != null && hit.gameObject.transform.parent.parent.name == this.name){
			switch(touched.name){
			case "ButtonNo":
				this.hide();
				break;
			case "ButtonYes":
				// A locked power ignores Yes even if the press reaches here, on top of show hiding
				// the button.
				if(!lockedState){
					int tickCount = GameData.getPowerUpState(this.power);
					// Challenge rules: first to 3 goals, turn time 30, the human as player 1
					// against an AI as player 2 whose level depends on tier and earlier wins;
					// powerToGain records which power the match is for.
					GameStartSettings.goalLimit = 3;
					GameStartSettings.turnTime = 30;
					GameStartSettings.AILevel = getDifficulty(power, tickCount);
					GameStartSettings.playForPower = true;
					GameStartSettings.powerToGain = this.power;
					GameStartSettings.isP1AI = false;
					GameStartSettings.isP2AI = true;
					pcm.show();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Chooses the AI level by tier and earlier wins: 20 is Extreme; 17-19 Hard; 14-16 Medium on
	/// the first try, then Hard; 11-13 Medium for two tries, then Hard; 8-10 Easy then Medium; 1-7
	/// Easy for two tries, then Medium. E.g. BIGGER_GOAL (11) with tickCount 2 gets Hard.
	/// </summary>
	private int getDifficulty(int power, int tickCount){
		if(power > PowerInfo.TIME_UP){
			return GameData.DIFFICULTY_EXTREME;
		}else if(power > PowerInfo.SLEEP){
			return GameData.DIFFICULTY_HARD;
		}else if(power > PowerInfo.HOLD_THE_LINE){
			if(tickCount == 0){
				return GameData.DIFFICULTY_MEDIUM;
			}else{
				return GameData.DIFFICULTY_HARD;
			}
		}else if(power > PowerInfo.BERLIN_WALL){
			if(tickCount < 2){
				return GameData.DIFFICULTY_MEDIUM;
			}else{
				return GameData.DIFFICULTY_HARD;
			}
		}else if(power > PowerInfo.HALFLING){
			if(tickCount == 0){
				return GameData.DIFFICULTY_EASY;
			}else{
				return GameData.DIFFICULTY_MEDIUM;
			}
		}else{
			if(tickCount < 2){
				return GameData.DIFFICULTY_EASY;
			}else{
				return GameData.DIFFICULTY_MEDIUM;
			}
		}
	}
}
