/*
 * Holds one wave row of level metadata and fills itself from a JSONObject. The three enemy-id
 * fields fall back to 0 when missing, and LevelLoader treats 0 as an empty slot. Other missing
 * fields keep their earlier values. After parsing, the enemy models for the three ids are fetched
 * from the meta manager.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LevelWaveModel
{	

	/// <summary>
	/// Enemy ids are stored as floats; 0 means no enemy in that slot.
	/// </summary>
	public float Enemy1;
	public float Enemy2;
	public float Enemy3;
	public float WaveNumber;
	public int LevelNumber;
	public float LevelDifficulty;
	public LevelType levelType;
	public int ONoFrequency;
	public int HoursRequiredToTriggerOYeah;
	public int AttemptsRequiredBeforeOYeahHours;
	public int AttemptsRequiredAfterOYeahHours;
	public float RideLinearIncrement;
	public List<EnemyModel> EnemyModels;
	/// <summary>
	/// Filled by LevelLoader with the spawned enemies, replacing any earlier list.
	/// </summary>
	public List<Enemy> Enemies;
	public bool IsCleared;


	public void PopulateLevelWaveModel(JSONObject selectedLevelWave) {

		if(selectedLevelWave.HasField("Enemy1")) {
			// Floats are parsed with the invariant culture, so "1.5" reads the same under any
			// device locale; the int fields use int.Parse with the current culture.
			Enemy1 = float.Parse (selectedLevelWave["Enemy1"].str, CultureInfo.InvariantCulture); 
		}
		else {
			Enemy1 = 0;

		}
		
		if(selectedLevelWave.HasField("Enemy2")) {
			Enemy2 = float.Parse (selectedLevelWave["Enemy2"].str, CultureInfo.InvariantCulture); 
		}
		else {
			Enemy2 = 0;
			
		}
		
		if(selectedLevelWave.HasField("Enemy3")) {
			Enemy3 = float.Parse (selectedLevelWave["Enemy3"].str, CultureInfo.InvariantCulture); 
		}
		else {
			Enemy3 = 0;
			
		}

		if(selectedLevelWave.HasField("WaveNumber")) {
			// Parsed as an int but stored as a float, so "2.5" throws instead of parsing.
			WaveNumber = int.Parse (selectedLevelWave["WaveNumber"].str); 
		}
		else {

		}

		if(selectedLevelWave.HasField("LevelNumber")) {
			LevelNumber = int.Parse (selectedLevelWave["LevelNumber"].str); 
		}
		else {
			
		}
		
		if(selectedLevelWave.HasField("LevelDifficulty")) {
			LevelDifficulty = float.Parse (selectedLevelWave["LevelDifficulty"].str, CultureInfo.InvariantCulture); 
		}
		else {
			
		}
		
		if(selectedLevelWave.HasField("LevelType")) {
			// Only 0, 1 and 2 map to Regular, Blocking and Boss; any other value leaves levelType
			// as it was.
			if(int.Parse (selectedLevelWave["LevelType"].str) == 0) {
				levelType = LevelType.Regular;
			}
			else if(int.Parse (selectedLevelWave["LevelType"].str) == 1) {
				levelType = LevelType.Blocking;
			}
			else if(int.Parse (selectedLevelWave["LevelType"].str) == 2) {
				levelType = LevelType.Boss;
			}
		}
		else {
			
		}
		
		if(selectedLevelWave.HasField("ONoFrequency")) {
			ONoFrequency = int.Parse (selectedLevelWave["ONoFrequency"].str); 
		}
		else {
			
		}

		// The JSON key OYeahHours fills HoursRequiredToTriggerOYeah, and the two attempt counts
		// below are also read from shorter key names.
		if(selectedLevelWave.HasField("OYeahHours")) {
			HoursRequiredToTriggerOYeah = int.Parse (selectedLevelWave["OYeahHours"].str); 
		}
		else {
			
		}
		
		if(selectedLevelWave.HasField("AttemptsBeforeOYeah")) {
			AttemptsRequiredBeforeOYeahHours = int.Parse (selectedLevelWave["AttemptsBeforeOYeah"].str); 
		}
		else {
			
		}
		
		if(selectedLevelWave.HasField("AttemptsAfterOYeah")) {
			AttemptsRequiredAfterOYeahHours = int.Parse (selectedLevelWave["AttemptsAfterOYeah"].str); 
		}
		else {
			
		}
		
		if(selectedLevelWave.HasField("RideLinearIncrement")) {
			RideLinearIncrement = float.Parse (selectedLevelWave["RideLinearIncrement"].str, CultureInfo.InvariantCulture); 
		}
		else {
			
		}
		// Requested with all three ids, including any that are 0.
		EnemyModels = GameDirector.instance.networkManager.metaManager.GetAllEnemyWithIds(Enemy1, Enemy2, Enemy3);
	}
}
