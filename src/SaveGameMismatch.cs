/*
 * Settles a device and cloud save that differ. show takes the pair in the (device, cloud) order
 * PGSGeneral.loadGame passes to its callback and writes a summary of each into two labels; if the
 * summaries agree it settles on its own, else it moves to (0, 0, -20) for the player to choose.
 * Tapping ButtonServer loads the cloud copy into GameData, tapping ButtonDevice uploads the device
 * copy, and either moves the panel to x = -30.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SaveGameMismatch : MonoBehaviour {

	string touched;
	/// <summary>
	/// Both labels are children named TextGameStatus, told apart by parent name.
	/// </summary>
	Text deviceSaveGame, serverSaveGame;
	Dictionary<string, int> deviceSave, serverSave; 
	// Use this for initialization
	void Start () {
		Text[] charComponents = GetComponentsInChildren<Text>();
		for(int i = 0; i < charComponents.Length; i++)
		{
			if(charComponents[i].name == "TextGameStatus")
			{	
				if(charComponents[i].transform.parent.name == "ButtonServer")
					serverSaveGame = charComponents[i];
				else if(charComponents[i].transform.parent.name == "ButtonDevice")
					deviceSaveGame = charComponents[i];
			}
		}
	}
	
	public void show(Dictionary<string, int> device, Dictionary<string, int> server)
	{
		serverSave = server;
		deviceSave = device;
		
		// Every key read here must exist in both dictionaries: Gold, PowerState1 to 20,
		// PowerCount1 to 20, StatisticWins1 to 5 and StatisticLoses1 to 5; a missing key throws
		// KeyNotFoundException.
		int wins = 0, loses = 0, totalPowers = 0, totalPowerCount = 0;
		for(int j = 1; j <= 20; j++)
		{
			// Same unlock threshold as the store; owned counts are summed only for unlocked
			// powers.
			if(device["PowerState" + j] >= 3)
			{
				totalPowers++;
				totalPowerCount += device["PowerCount" + j];
			}
			if(j <= 5 )
			{
				loses += device["StatisticLoses" + j];
				wins += device["StatisticWins" + j];
			}
		}
		
		deviceSaveGame.text = "Gold" 
			+ "\t\t\t\t\t\t\t\t\t" + device["Gold"]
				+ "\n\nMatches:\t\t\t\t\t\t\t" + ( loses + wins )
				+ "\n\tWins:\t\t\t\t\t\t\t" + wins
				+ "\n\tLoses:\t\t\t\t\t\t\t" + loses
				+ "\n\nSuper Powers Unlocked:\t" + totalPowers;
		
		
		int sWins = 0, sLoses = 0, sTotalPowers = 0, sTotalPowerCount = 0;
		for(int j = 1; j <= 20; j++)
		{
			if(server["PowerState" + j] >= 3)
			{
				sTotalPowers++;
				sTotalPowerCount += server["PowerCount" + j];
			}
			if(j <= 5 )
			{
				sLoses += server["StatisticLoses" + j];
				sWins += server["StatisticWins" + j];
			}
		}
		
		serverSaveGame.text = "Gold" 
			+ "\t\t\t\t\t\t\t\t\t" + server["Gold"]
				+ "\n\nMatches:\t\t\t\t\t\t\t" + ( sLoses + sWins )
				+ "\n\tWins:\t\t\t\t\t\t\t" + sWins
				+ "\n\tLoses:\t\t\t\t\t\t\t" + sLoses
				+ "\n\nSuper Powers Unlocked:\t" + sTotalPowers;
		
		// Each else pairs with the nearest if, so a difference in gold, matches, wins or unlocked
		// powers shows the panel. When all four agree, a larger device power count is uploaded and
		// otherwise the cloud copy is taken, e.g. 7 owned power-ups on the device against 5 in the
		// cloud calls saveGame.
		if(server["Gold"] == device["Gold"])
		if(sLoses + sWins == loses + wins)
		if(sWins == wins)
		if(sTotalPowers == totalPowers)
		{
			if(totalPowerCount > sTotalPowerCount)
				PGSGeneral.saveGame();
			else
				GameData.changeGameData(serverSave);
		}else
			transform.position = new Vector3(0, 0, -20);
		else
			transform.position = new Vector3(0, 0, -20);
		else
			transform.position = new Vector3(0, 0, -20);
		else
			transform.position = new Vector3(0, 0, -20);
		
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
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
	}
	
	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		var hitobject = Physics2D.OverlapPoint(touchPos);
		
		if(hitobject != null && phase == "began")
			touched = hitobject.gameObject.name;
		
		// Acts only when the release lands on the pressed object.
		if(hitobject != null && hitobject.gameObject.name == touched && phase == "ended")
		{
			if(touched == "ButtonServer")
			{
				transform.position = new Vector3(-30, 0, 0);
				GameData.changeGameData(serverSave);
			}else if(touched == "ButtonDevice")	
			{
				transform.position = new Vector3(-30, 0, 0);
				// saveGame does nothing without a signed-in user, though the panel still moves
				// away.
				PGSGeneral.saveGame();
			}
		}
	}
}
