/*
 * Marks one level of a power with a lock or tick sprite: the parent's name gives the power number
 * and this object's name gives the level it stands for.
 */
using UnityEngine;

public class TickScript : MonoBehaviour {

	private SpriteRenderer tick, locked;
	private int powerNo;
	private bool lockedState;
	private int tickCount;
	
	// Use this for initialization
	void Start () {
		powerNo = int.Parse(transform.parent.name);
		// Powers below 8 are open; power 20 needs powers 17 to 19 at state 3 or more, and any
		// other power needs the one three below it at 3 or more, e.g. 11 needs 8.
		if(powerNo < 8){
			lockedState = false;
		} else if(powerNo == 20){
			if(GameData.getPowerUpState(powerNo - 3) < 3 || GameData.getPowerUpState(powerNo - 2) < 3 || GameData.getPowerUpState(powerNo - 1) < 3){
				lockedState = true;
			} else {
				lockedState = false;
			}
		} else {
			if(GameData.getPowerUpState(powerNo - 3) < 3){
				lockedState = true;
			} else {
				lockedState = false;
			}
		}

		tickCount = GameData.getPowerUpState(powerNo);
		tick = GameObject.FindGameObjectWithTag("Tick").GetComponent<SpriteRenderer>();
		locked = GameObject.FindGameObjectWithTag("Lock").GetComponent<SpriteRenderer>();

		if(lockedState){
			GetComponent<SpriteRenderer>().sprite = locked.sprite;
		} else if(tickCount >= int.Parse(name)){
			GetComponent<SpriteRenderer>().sprite = tick.sprite;
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
