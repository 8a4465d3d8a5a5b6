/*
 * A store entry that fills in its icon, price and owned count for the power number taken from its
 * own GameObject name, and redraws the count whenever refresh is called.
 */
using UnityEngine;

public class PowerStoreButton : MonoBehaviour {

	private SpriteRenderer icon;
	private TextMesh price;
	private TextMesh powerCount;
	private int powerNo;

	// Use this for initialization
	void Start () {
		
		TextMesh[] textComponents = GetComponentsInChildren<TextMesh>();
		for(int i = 0; i < textComponents.Length; i++)
		{
			if(textComponents[i].name == "TextPrice")
				price = textComponents[i];
			else if(textComponents[i].name == "TextPowerCount")
				powerCount = textComponents[i];
		}
		
		SpriteRenderer[] spriteComponents = GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < spriteComponents.Length; i++)
		{
			// The icon is the renderer named like the button itself, which can be the button since
			// GetComponentsInChildren includes it.
			if(spriteComponents[i].name == this.name)
				icon = spriteComponents[i];
		}
		
		
		// "ButtonPower7" gives 7; any non-digit remainder makes int.Parse throw.
		powerNo = int.Parse(this.name.Replace("ButtonPower", string.Empty));
		icon.sprite = PowerInfo.getPowerIcon(powerNo);
		price.text = PowerInfo.getPowerPrice(powerNo) + "";
		
		refresh();
	}
	
	public void refresh(){
		
		// A state of 3 or more counts as unlocked.
		bool unlocked = GameData.getPowerUpState(powerNo) >= 3;
		if(!unlocked)
			powerCount.text = "Locked";
		else
			powerCount.text = "x" + GameData.getPowerUpCount(powerNo);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
