/*
 * Stores the player's progress in PlayerPrefs under string keys made of a prefix and a number:
 * power-up state and count, bought and used totals for power-ups 1 to 20, wins, losses and goals
 * per difficulty, gold, and formation bought state. initializeDatas seeds first-run defaults,
 * while getGameData and changeGameData copy everything to and from a dictionary whose key names
 * differ from the PlayerPrefs keys. Every setter and increment writes and calls PlayerPrefs.Save
 * at once, and gold changes then call GoldScript.refreshValue.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameData {

	/// <summary>
	/// AI levels, as SinglePlayerGameSettingsMenu.getDifficultyName names them.
	/// </summary>
	public const int DIFFICULTY_EASY = 1;
	public const int DIFFICULTY_MEDIUM = 2;
	public const int DIFFICULTY_HARD = 3;
	public const int DIFFICULTY_EXTREME = 4;


	/// <summary>
	/// Formations 1 and 2 are set to state 1 whenever their stored state is 0, which also covers a
	/// missing key because the getter defaults to 0. Power-up keys are written only when absent, so
	/// repeated calls keep existing values: power-ups 1 to 4 start with count 3 and state 3, and
	/// power-ups 5 to 20 start with 0.
	/// </summary>
	public static void initializeDatas(){
		if(getFormationBoughtState (1)==0)
			setFormationBoughtState(1,1);
		if(getFormationBoughtState (2)==0)
			setFormationBoughtState(2,1);

		for( int i=1; i<=20; i++){
			if( !PlayerPrefs.HasKey("PowerUpCount"+i) ){
				if( i<5 )
					PlayerPrefs.SetInt("PowerUpCount"+i, 3);
				else
					PlayerPrefs.SetInt("PowerUpCount"+i, 0);
			}
			
			if( !PlayerPrefs.HasKey("PowerUp"+i+"State") ){
				if( i<5 )
					PlayerPrefs.SetInt("PowerUp"+i+"State", 3);
				else
					PlayerPrefs.SetInt("PowerUp"+i+"State", 0);
			}
		}
		
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Builds a snapshot with one entry per stored value: gold, then for each power-up 1 to 20 its
	/// state, count, bought and used totals, the four match statistics for indices 1 to 5, and
	/// formation states for 1 to 14. The dictionary uses its own key names, for example the value
	/// stored as PowerUp3State is read into PowerState3.
	/// </summary>
	public static Dictionary<string, int> getGameData(){
		Dictionary<string, int> datas = new Dictionary<string, int>();

		datas.Add("Init",1);
		datas.Add("Gold", getGoldValue() );
		
		for(int i=1; i<=20; i++){
			datas.Add("PowerState"+i, getPowerUpState(i) );
			datas.Add("PowerCount"+i, getPowerUpCount(i) );		
			
			datas.Add("StatisticPowerBought"+i, getSuperPowerBought(i) );
			datas.Add("StatisticPowerUsed"+i, getSuperPowerUsed(i) );
			
			if( i<=5 ){
				datas.Add("StatisticWins"+i, getWins(i) );				
				datas.Add("StatisticLoses"+i, getLoses(i) );
				datas.Add("StatisticGoalsScored"+i, getGoalsScored(i) );
				datas.Add("StatisticGoalsConceded"+i, getGoalsConceded(i) );
			}
			if ( i <= 14 ){ 
				datas.Add("FormationBoughtState" + i, getFormationBoughtState(i) );
			}
		}
		
		return datas;

	}

	/// <summary>
	/// Writes back a snapshot in the getGameData layout. The Dictionary indexer throws
	/// KeyNotFoundException for any missing key, so every key getGameData produces apart from Init
	/// must be present, and values written before a throw stay saved because each setter saves
	/// immediately.
	/// </summary>
	public static void changeGameData(Dictionary<string, int> datas){

		setGoldValue( datas["Gold"] );
		
		for(int i=1; i<=20; i++){
			setPowerUpState( i, datas["PowerState"+i] );
			setPowerUpCount( i, datas["PowerCount"+i] );		
			
			setSuperPowerBought( i, datas["StatisticPowerBought"+i] );
			setSuperPowerUsed( i, datas["StatisticPowerUsed"+i] );
			
			if( i<=5 ){
				setWins( i, datas["StatisticWins"+i] );
				setLoses( i, datas["StatisticLoses"+i] );
				setGoalsScored( i, datas["StatisticGoalsScored"+i] );
				setGoalsConceded( i, datas["StatisticGoalsConceded"+i] );
			}
			
			if( i <= 14 )
				setFormationBoughtState( i, datas["FormationBoughtState"+i] );
		}

	}

	
	public static int getPowerUpState(int powerUpNo){
		return PlayerPrefs.GetInt("PowerUp"+powerUpNo+"State", 0);
	}
	public static void setPowerUpState(int powerUpNo, int value){
		PlayerPrefs.SetInt("PowerUp"+powerUpNo+"State", value);
		PlayerPrefs.Save();
	}
	public static void increasePowerState(int powerNo){
		int newValue = getPowerUpState(powerNo) + 1;
		setPowerUpState( powerNo, newValue );
	}
	
	
	public static int getPowerUpCount(int powerUpNo){
		return PlayerPrefs.GetInt("PowerUpCount"+powerUpNo, 0);
	}
	public static void setPowerUpCount(int powerUpNo, int value){
		Debug.Log("setPowerUpCount "+powerUpNo + " " + value);
		PlayerPrefs.SetInt("PowerUpCount"+powerUpNo, value);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Takes one from the stored count and adds one to SuperPowerUsed for the same power-up.
	/// </summary>
	public static void decreasePowerCount(int powerNo){
		setPowerUpCount( powerNo, getPowerUpCount(powerNo)-1 );
		increaseSuperPowerUsed( powerNo, 1 );
	}
	/// <summary>
	/// Adds i to the count and the same i to the bought total; a count of 2 with i = 3 becomes 5
	/// and SuperPowerBought rises by 3.
	/// </summary>
	public static void increasePowerCount(int powerNo, int i=1){
		Debug.Log("increasePowerCount "+powerNo + " " + i);
		setPowerUpCount( powerNo, getPowerUpCount(powerNo)+i );
		increaseSuperPowerBought( powerNo, i );
	}
	/// <summary>
	/// Match statistics are keyed by the difficulty number, and 0 is returned when nothing has been
	/// stored.
	/// </summary>
	public static int getWins(int dificulty){
		return PlayerPrefs.GetInt("AIWin"+dificulty, 0);
	}
	public static void setWins(int dificulty, int count){
		PlayerPrefs.SetInt("AIWin"+dificulty, count);
		PlayerPrefs.Save();
	}
	public static void increaseWins(int difficulty){
		PlayerPrefs.SetInt("AIWin"+difficulty, getWins(difficulty)+1);
		PlayerPrefs.Save();
	}
	public static int getLoses(int dificulty){
		return PlayerPrefs.GetInt("AILose"+dificulty, 0);
	}
	public static void setLoses(int dificulty, int count){
		PlayerPrefs.SetInt("AILose"+dificulty, count);
		PlayerPrefs.Save();
	}
	public static void increaseLoses(int difficulty){
		PlayerPrefs.SetInt("AILose"+difficulty, getLoses(difficulty)+1 );
		PlayerPrefs.Save();
	}
	public static int getGoalsScored(int dificulty){
		return PlayerPrefs.GetInt("AIGoalScored"+dificulty, 0);
	}
	public static void setGoalsScored(int dificulty, int count){
		PlayerPrefs.SetInt("AIGoalScored"+dificulty, count);
		PlayerPrefs.Save();
	}
	public static void increaseGoalsScored(int difficulty, int count=1){
		PlayerPrefs.SetInt("AIGoalScored"+difficulty, getGoalsScored(difficulty)+count );
		PlayerPrefs.Save();
	}
	public static int getGoalsConceded (int dificulty){
		return PlayerPrefs.GetInt("AIGoalConceded"+dificulty, 0);
	}
	public static void setGoalsConceded(int dificulty, int count){
		PlayerPrefs.SetInt("AIGoalConceded"+dificulty, count);
		PlayerPrefs.Save();
	}
	public static void increaseGoalsConceded(int difficulty, int count=1){
		PlayerPrefs.SetInt("AIGoalConceded"+difficulty, getGoalsConceded(difficulty)+count );
		PlayerPrefs.Save();
	}
	

	public static int getSuperPowerBought(int powerNo){
		return PlayerPrefs.GetInt("SuperPowerBought"+powerNo, 0);
	}
	public static void setSuperPowerBought(int powerNo, int count){
		PlayerPrefs.SetInt("SuperPowerBought"+powerNo, count);
		PlayerPrefs.Save();
	}
	public static void increaseSuperPowerBought(int powerNo, int count=1){
		PlayerPrefs.SetInt("SuperPowerBought"+powerNo, getSuperPowerBought(powerNo)+count);
		PlayerPrefs.Save();
	}
	public static int getSuperPowerUsed(int powerNo){
		return PlayerPrefs.GetInt("SuperPowerUsed"+powerNo, 0);
	}
	public static void setSuperPowerUsed(int powerNo, int count){
		PlayerPrefs.SetInt("SuperPowerUsed"+powerNo, count);
		PlayerPrefs.Save();
	}
	public static void increaseSuperPowerUsed(int powerNo, int count=1){
		PlayerPrefs.SetInt("SuperPowerUsed"+powerNo, getSuperPowerUsed(powerNo)+count);
		PlayerPrefs.Save();
	}

	public static int getGoldValue(){
		return PlayerPrefs.GetInt("GoldValue", 0);
	}
	public static void setGoldValue(int count){
		PlayerPrefs.SetInt("GoldValue", count);
		PlayerPrefs.Save();
		GoldScript.refreshValue();
	}
	/// <summary>
	/// Adds a signed amount to the stored gold: with 100 stored, changeGoldValue(-30) saves 70,
	/// then GoldScript.refreshValue is called.
	/// </summary>
	public static void changeGoldValue(int count){
		PlayerPrefs.SetInt("GoldValue", getGoldValue()+count);
		PlayerPrefs.Save();
		GoldScript.refreshValue();
	}

	public static int getFormationBoughtState(int index)
	{
		return PlayerPrefs.GetInt("FormationBoughtState"+index, 0);
	}
	public static void setFormationBoughtState(int index, int state)
	{
		PlayerPrefs.SetInt("FormationBoughtState"+index, state);
		PlayerPrefs.Save();
	}

}
