using UnityEngine;

using System.Collections.Generic;
using Parse;

/// <summary>
/// Designer tool: reads enemy ids, level and difficulty from the input panel, estimates moves per
/// wave for each unlocked hero class and shows the result with OnGUI.
/// </summary>
public class MetaSceneScript : MonoBehaviour
{		
	// Meta scene
	private HeroModel hero;
	
	public GameObject panelInput;
	public GameObject panelOutput;
	
	public List<List<EnemyModel>> waves;
	private List<EnemyModel> wave1Enemies;
	private List<EnemyModel> wave2Enemies;
	private List<EnemyModel> wave3Enemies;
	private float currentDifficultyIndex;
	
	public float difficultyIndex;	// correspond to win rate from 0:00 to 1:00 	
	public int heroType;
	
	public float[] wave1EnemyIds;
	public float[] wave2EnemyIds;
	public float[] wave3EnemyIds;
	public int currentLevel;
	
	// allMoves[0] -> strength -> (9,10), (9,20), (9,30), (10,30), (20,30)
	// allMoves[1] -> agility -> (9,10), (9,20), (9,30), (10,30), (20,30)
	// allMoves[2] -> mage -> (9,10), (9,20), (9,30), (10,30), (20,30)
	private List<List<TotalMovesInfo>> allMovesAllWaves;
	/// <summary>
	/// Indexed by heroType, then wave, then combination; only written by
	/// CalculateAllMovesForAllWavesForThirdWrapper, which needs this list created and sized
	/// beforehand.
	/// </summary>
	public	List<List<List<TotalMovesInfo>>> allMovesAllWavesAllHeroes; // 3, 2, 5
	private string dataStrength;
	private string dataAgility;
	private string dataMage;
		
	// Use this for initialization
	void Start () 
	{		
	}
	
	void OnGUI()
	{
		// Text is drawn only once GoPressed has switched the output panel on; the data strings of
		// a locked hero are empty.
		if (panelOutput != null && panelOutput.activeSelf)
		{
			GUI.Label(new Rect(10,50,590,1050), "Strength\n\n" + dataStrength + "\n\n\nAgility\n\n" + dataAgility + "\n\nMage\n\n" + dataMage);
		}
		
	}
		
	// Update is called once per frame
	void Update() 
	{		
	}
	
	private void HomePressed()
	{			
		Application.LoadLevel("MainMenu");
	}
	
	/// <summary>
	/// Every popup selection must parse as a number and LevelNumber as an int, or
	/// float.Parse/int.Parse throws before anything is shown.
	/// </summary>
	public void GoPressed()
	{		
		GameObject wave1 = GameObject.Find("Wave1");
		wave1EnemyIds = new float[3];
		wave1EnemyIds[0] = float.Parse(wave1.transform.FindChild("Enemy1").gameObject.GetComponent<UIPopupList>().selection.ToString());
		wave1EnemyIds[1] = float.Parse(wave1.transform.FindChild("Enemy2").gameObject.GetComponent<UIPopupList>().selection.ToString());
		wave1EnemyIds[2] = float.Parse(wave1.transform.FindChild("Enemy3").gameObject.GetComponent<UIPopupList>().selection.ToString());
		
		GameObject wave2 = GameObject.Find("Wave2");
		wave2EnemyIds = new float[3];
		wave2EnemyIds[0] = float.Parse(wave2.transform.FindChild("Enemy1").gameObject.GetComponent<UIPopupList>().selection.ToString());
		wave2EnemyIds[1] = float.Parse(wave2.transform.FindChild("Enemy2").gameObject.GetComponent<UIPopupList>().selection.ToString());
		wave2EnemyIds[2] = float.Parse(wave2.transform.FindChild("Enemy3").gameObject.GetComponent<UIPopupList>().selection.ToString());
		
		GameObject wave3 = GameObject.Find("Wave3");
		wave3EnemyIds = new float[3];
		wave3EnemyIds[0] = float.Parse(wave3.transform.FindChild("Enemy1").gameObject.GetComponent<UIPopupList>().selection.ToString());
		wave3EnemyIds[1] = float.Parse(wave3.transform.FindChild("Enemy2").gameObject.GetComponent<UIPopupList>().selection.ToString());
		wave3EnemyIds[2] = float.Parse(wave3.transform.FindChild("Enemy3").gameObject.GetComponent<UIPopupList>().selection.ToString());
		
		currentLevel = int.Parse(GameObject.Find("LevelNumber").GetComponent<UIInput>().text.ToString());
		
		// Loads the waves once before the first difficulty read; the per-hero calls below reload
		// them after heroType changes.
		FillHeroAndWaveModels();
		
		// Strength
		heroType = 1;
		// Difficulty entered by the designer, lowered by upgrade reduction and hero selection
		// penalty for this hero and level, then clamped to the penalized thresholds.
		difficultyIndex = (float)double.Parse(GameObject.Find("Difficulty").GetComponent<UIInput>().value) - GameDirector.instance.networkManager.metaManager.GetDifficultyIndexReductionForHeroUpgradesInLevel(heroType, currentLevel) 
			- GameDirector.instance.networkManager.metaManager.CalculateHeroSelectionPenaltyForHero(heroType, currentLevel);
		difficultyIndex = Mathf.Clamp(difficultyIndex, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MIN_THRESHOLD, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MAX_THRESHOLD);

		// Must run after heroType is set, because the hero model and the damage multipliers depend
		// on it.
		FillHeroAndWaveModels();
		CalculateAllMovesForAllWaves();	// calcualted all move for strength
		
		// agility and mage for only those levels where they are unlocked
		if (currentLevel > 10)	// agility
		{
			heroType = 0;
			difficultyIndex = (float)double.Parse(GameObject.Find("Difficulty").GetComponent<UIInput>().value) - GameDirector.instance.networkManager.metaManager.GetDifficultyIndexReductionForHeroUpgradesInLevel(heroType, currentLevel)
				- GameDirector.instance.networkManager.metaManager.CalculateHeroSelectionPenaltyForHero(heroType, currentLevel);
			difficultyIndex = Mathf.Clamp(difficultyIndex, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MIN_THRESHOLD, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MAX_THRESHOLD);

			FillHeroAndWaveModels();
			CalculateAllMovesForAllWaves();
		
			if (currentLevel > 30)	// mage
			{
				heroType = 2;
				difficultyIndex = (float)double.Parse(GameObject.Find("Difficulty").GetComponent<UIInput>().value) - GameDirector.instance.networkManager.metaManager.GetDifficultyIndexReductionForHeroUpgradesInLevel(heroType, currentLevel)
					- GameDirector.instance.networkManager.metaManager.CalculateHeroSelectionPenaltyForHero(heroType, currentLevel);
				difficultyIndex = Mathf.Clamp(difficultyIndex, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MIN_THRESHOLD, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MAX_THRESHOLD);

				FillHeroAndWaveModels();
				CalculateAllMovesForAllWaves();
			}
			else
				dataMage = string.Empty;
		}
		else
		{
			dataAgility = string.Empty;
			dataMage = string.Empty;
		}
		
		DisplayInformation();
	}
	
	private void DisplayInformation()
	{
		panelInput.SetActive(false);
		panelOutput.SetActive(true);
	}
	
	public void FillHeroAndWaveModels()
	{
		// Waves whose lookup returns no enemies are dropped, so waves.Count can be 0 to 3 and a
		// later wave may shift to a lower index.
		wave1Enemies = GameDirector.instance.networkManager.metaManager.GetAllEnemyWithIds(wave1EnemyIds[0], wave1EnemyIds[1], wave1EnemyIds[2]);
		wave2Enemies = GameDirector.instance.networkManager.metaManager.GetAllEnemyWithIds(wave2EnemyIds[0], wave2EnemyIds[1], wave2EnemyIds[2]);
		wave3Enemies = GameDirector.instance.networkManager.metaManager.GetAllEnemyWithIds(wave3EnemyIds[0], wave3EnemyIds[1], wave3EnemyIds[2]);

		waves = new List<List<EnemyModel>>();
		if (wave1Enemies.Count > 0)
			waves.Add(wave1Enemies);
		if (wave2Enemies.Count > 0)
			waves.Add(wave2Enemies);
		if (wave3Enemies.Count > 0)
			waves.Add(wave3Enemies);
		hero = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(heroType);
	}
	
	/// <summary>
	/// Unlike CalculateAllMovesForAllWaves this stores results instead of formatting text, and
	/// allMovesAllWavesAllHeroes must already hold an entry at heroType.
	/// </summary>
	public void CalculateAllMovesForAllWavesForThirdWrapper()
	{	
		allMovesAllWaves = new List<List<TotalMovesInfo>>();	// 3 waves
		for (int i = 0; i < waves.Count; i++)
		{
			allMovesAllWaves.Add(CalculateAllMovesForWave(i));
		}

		allMovesAllWavesAllHeroes[heroType] = allMovesAllWaves;	// (3 times  ) -> strength, agility, mage may contain data for 3 waves
	}
		
	/// <summary>
	/// Computes the combinations for every wave of the current hero and formats them into that
	/// hero's text; heroType 1, 0 and 2 map to strength, agility and mage.
	/// </summary>
	private void CalculateAllMovesForAllWaves()
	{	
		allMovesAllWaves = new List<List<TotalMovesInfo>>();	// 3 waves
		for (int i = 0; i < waves.Count; i++)
		{
			allMovesAllWaves.Add(CalculateAllMovesForWave(i));
		}

		if(heroType == 1)
		{		
			dataStrength = string.Empty;
			for (int i = 0; i < allMovesAllWaves.Count; i++)	// 3 waves
			{
				dataStrength += "Wave " + (i+1) + " ::: ";	// 3 combinations
				for (int j = 0; j < allMovesAllWaves[i].Count; j++)	// 3 combinations
				{
					// A "<" marks a result where the hero survived at the starting damage or ran
					// out of tries, so the move count is a bound rather than a bisected value.
					if (allMovesAllWaves[i][j].isOutbound == true)
						dataStrength += "  " + "<";
					else
						dataStrength += "   ";
					dataStrength += allMovesAllWaves[i][j].moves + "   ";
				}
				dataStrength += "\n\r";
				dataStrength += "Burst%::: ";
				// The multiplier reads this wave's own difficulty, not the last wave's.
				ManipulateWinningChanceBasedOnWave(i);
				for (int j = 0; j < allMovesAllWaves[i].Count; j++)	// burst % 
				{
					dataStrength += "   ";
					// Burst share is the part of the scaled average damage above the hero's plain
					// per-hit damage. Example: average 50, multiplier 1, plain damage 40 gives
					// (50-40)/50*100 = 20.0.
					float burstPercentage = ((allMovesAllWaves[i][j].averageDamage * CalculateEndPointMultiplier())
						- (hero.baseDamage + hero.damageGain * currentLevel)) / (allMovesAllWaves[i][j].averageDamage * CalculateEndPointMultiplier()) * 100;
					dataStrength += burstPercentage.ToString("F1") + string.Empty;
				}
				dataStrength += "\n\r";
				dataStrength += "DifficultyIndex = ";
				dataStrength += difficultyIndex.ToString("F2");
				dataStrength += "\n\r";
			}
		}
		else if(heroType == 0)
		{		
			dataAgility = string.Empty;
			for (int i = 0; i < allMovesAllWaves.Count; i++)	// 3 waves
			{
				dataAgility += "Wave " + (i+1) + " ::: ";	// 3 combinations
				for (int j = 0; j < allMovesAllWaves[i].Count; j++)	// 3 combinations
				{
					if (allMovesAllWaves[i][j].isOutbound == true)
						dataAgility += "  " + "<";
					else
						dataAgility += "   ";
					dataAgility += allMovesAllWaves[i][j].moves + "   ";
				}
				dataAgility += "\n\r";
				dataAgility += "Burst%::: ";
				ManipulateWinningChanceBasedOnWave(i);
				for (int j = 0; j < allMovesAllWaves[i].Count; j++)	// burst % 
				{
					dataAgility += "   ";
					float burstPercentage = ((allMovesAllWaves[i][j].averageDamage * CalculateEndPointMultiplier())
						- (hero.baseDamage + hero.damageGain * currentLevel)) / (allMovesAllWaves[i][j].averageDamage * CalculateEndPointMultiplier()) * 100;
					dataAgility += burstPercentage.ToString("F1") + string.Empty;
				}
				dataAgility += "\n\r";
				dataAgility += "DifficultyIndex = ";
				dataAgility += difficultyIndex.ToString("F2");
				dataAgility += "\n\r";
			}
		}
		else if(heroType == 2)
		{		
			dataMage = string.Empty;
			for (int i = 0; i < allMovesAllWaves.Count; i++)	// 3 waves
			{
				dataMage += "Wave " + (i+1) + " ::: ";	// 3 combinations
				for (int j = 0; j < allMovesAllWaves[i].Count; j++)	// 3 combinations
				{
					if (allMovesAllWaves[i][j].isOutbound == true)
						dataMage += "  " + "<";
					else
						dataMage += "   ";
					dataMage += allMovesAllWaves[i][j].moves + "   ";
				}
				dataMage += "\n\r";
				dataMage += "Burst%::: ";
				ManipulateWinningChanceBasedOnWave(i);
				for (int j = 0; j < allMovesAllWaves[i].Count; j++)	// burst % 
				{
					dataMage += "   ";
					float burstPercentage = ((allMovesAllWaves[i][j].averageDamage * CalculateEndPointMultiplier())
						- (hero.baseDamage + hero.damageGain * currentLevel)) / (allMovesAllWaves[i][j].averageDamage * CalculateEndPointMultiplier()) * 100;
					dataMage += burstPercentage.ToString("F1") + string.Empty;
				}
				dataMage += "\n\r";
				dataMage += "DifficultyIndex = ";
				dataMage += difficultyIndex.ToString("F2");
				dataMage += "\n\r";
			}
		}		
	}
	
	// calculate all moves all waves
	private	List<TotalMovesInfo> CalculateAllMovesForWave(int currentWaveIndex) 
	{
		float[] enemyHealth = new float[3];
		float[] enemyDamage = new float[3];
		// Missing slots stay 0 health and 0 damage, so a wave with fewer than three enemies still
		// fits the three slot model.
		for (int i = 0; i < 3; i++)	// units maximum in a wave
		{
			if (waves[currentWaveIndex].Count > i && waves[currentWaveIndex][i] != null)
			{			
				// Health is divided by the hero-vs-enemy multiplier so it is in the hero's raw
				// damage units.
				enemyHealth[i] = waves[currentWaveIndex][i].totalHealth / GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)hero.heroType, (int)waves[currentWaveIndex][i].enemyType];
				enemyDamage[i] = waves[currentWaveIndex][i].damage;
			}
		}
		int[] enemyCombination = new int[3];	// order in which enemies should be selected
		enemyCombination[0] = 0;
		enemyCombination[1] = 1;
		enemyCombination[2] = 2;
		
		List<TotalMovesInfo> allMoves = new List<TotalMovesInfo>();
		for (int i = 0; i < 3; i++)	// 3 combinations of enemies order
		{
			// Swaps mutate the shared order in place, so each result depends on all previous
			// swaps. Starting 0,1,2 the first two orders are 1,0,2 and 1,2,0.
			Swap(enemyCombination, 0);
				if (hero.heroType == HeroType.Mage)
					allMoves.Add(CalculateMovesForMage(enemyHealth, enemyDamage, enemyCombination, currentWaveIndex));	// ascending order			
				else
					allMoves.Add(CalculateMoves(enemyHealth, enemyDamage, enemyCombination, currentWaveIndex));	// ascending order
			Swap(enemyCombination, 1);
				if (hero.heroType == HeroType.Mage)
					allMoves.Add(CalculateMovesForMage(enemyHealth, enemyDamage, enemyCombination, currentWaveIndex));	// descending order			
				else
					allMoves.Add(CalculateMoves(enemyHealth, enemyDamage, enemyCombination, currentWaveIndex));	// descending order			
		}
		
		return allMoves;
	}
		
	/// <summary>
	/// Estimates moves by bisecting the per-move damage until the hero just survives the enemies'
	/// accumulated counter-damage, then adjusts for the wave difficulty.
	/// </summary>
	private TotalMovesInfo CalculateMoves(float[] enemyHealth, float[] enemyDamage, int[] enemyCombination, int currentWaveIndex)
	{	
		// original move calculation for win factor = 50%
		float powerupSpawnChance = GameDirector.instance.gameConstants.POWERUP_CHANCE;
		// Expected per-move damage scales the level damage by the powerup spawn chance.
		float heroDamage = (hero.baseDamage + hero.damageGain * currentLevel) * powerupSpawnChance;
		
		// base move calculation	
		int totalMoves = Mathf.FloorToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / heroDamage);
		int oldTotalMoves = totalMoves;
		float oldHeroDamage = heroDamage;
		int tries = 0;
		
		bool firstTime = true; // so that we dont increase the damage in the first time
		bool isAlive = false;
		
		int[] enemyMoves = new int[3];
		TotalMovesInfo movesInfo = new TotalMovesInfo();	// to store moves and averaged damage
		movesInfo.SetEnemyCombination(enemyCombination);	// so that we can calculate the burst in the end
		List<float> averagedDamagePerMove = new List<float>();
		do 
		{
			// Cumulative move counts at which the first, second and third enemy in the order die;
			// all three are alive until enemyMoves[0], two until enemyMoves[1].
			enemyMoves[0] = Mathf.FloorToInt(enemyHealth[enemyCombination[0]] / heroDamage);	// critical
			enemyMoves[1] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]]) / heroDamage);
			enemyMoves[2] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]] + enemyHealth[enemyCombination[2]]) / heroDamage);

			// calculate the enemies reflecting back damage
			List<float> accumulatedDamages = new List<float>();	
			// Entry i is the total damage taken after move i+1, adding damage only from enemies
			// still alive in that move.
			for (int i = 0; i < enemyMoves[2]; i++)
			{
				float previousDamage = 0;
				if (i > 0)
					previousDamage = accumulatedDamages[i-1];
				if (i < enemyMoves[0])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[enemyCombination[0]] + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
				}
				else if ( i < enemyMoves[1])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
				}
				else if (i < enemyMoves[2])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[enemyCombination[2]]);
				}
			}
			
			// find averaged damage for each moves
			float totalHealth = enemyHealth[0] + enemyHealth[1] + enemyHealth[2];
			averagedDamagePerMove.Clear();
			for (int i = 0; i < accumulatedDamages.Count; i++)
			{
				// Damage per move needed to clear the whole wave in i+1 moves.
				averagedDamagePerMove.Add(totalHealth / (i+1));
			}

			// test if hero can stay alive for the number of moves				
			float maxHealth = -1;
			{
				maxHealth = CalculateHeroHealthForWave(currentWaveIndex);	
			}
			
			for (int i = 0; i < accumulatedDamages.Count; i++)
			{
				// if bad luck, then break to favourable lower value of damge per move			
				if (accumulatedDamages[i] > maxHealth)	
				{
					// Death at move i+1: caps moves there and raises damage to the amount that
					// would clear the wave by then, keeping the old damage as the lower bisection
					// end.
					oldHeroDamage = heroDamage;
					oldTotalMoves = totalMoves;
					totalMoves = i + 1;
					heroDamage = averagedDamagePerMove[i];	// all hit damage//
					tries = 0;	// because of new heroDamage
					isAlive = false;

					break;
				}
				// if good luck
				if (i == accumulatedDamages.Count - 1)
				{
					isAlive = true;
					tries++;
				}
			}
			
			// averaging if winning is lost
			if (isAlive)
			{					
				// Survival at the starting damage is accepted at once; otherwise bisection stops
				// after MAX_OUTBOUND_TRIES survivals in a row.
				if (firstTime || tries >= GameDirector.instance.gameConstants.MAX_OUTBOUND_TRIES)
				{									
					movesInfo.isOutbound = true;
					firstTime = false;
					break;	// dont want to continue in do loop
				}
				
				// i.e. this losing calculation for first time
				firstTime = false;	// next time onwards this else will not be called below else tries recalculation for this updated damage againa, see, firstTime is updated, so else block will not be called
				// Moves damage halfway back toward the last failing value; tries counts survivals
				// since the last death.
				heroDamage = (heroDamage + oldHeroDamage) / 2;	// bisect algorithm			
				
			}
			else
			{
				firstTime = false;
			}
		} while (oldTotalMoves != totalMoves || (tries > 0)); // to be sure of successed calculation
		
		if (isAlive)
		{
			// On survival the count is recomputed from the lower end, rounding up so the last hit
			// point is covered.
			totalMoves = Mathf.CeilToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / oldHeroDamage);
			movesInfo.averageDamage = oldHeroDamage;
		}
		else
		{
			movesInfo.averageDamage = heroDamage;
		}
		movesInfo.moves = totalMoves;

		// Sets currentDifficultyIndex for this wave, which the multiplier and branches below read.
		ManipulateWinningChanceBasedOnWave(currentWaveIndex);
		
		// modifications					
		float heroDamageAvgWithEndpointMultiplier = heroDamage * CalculateEndPointMultiplier();

		// conditions
		if (currentDifficultyIndex == 0.5f)	// normal
		{
			movesInfo.moves = totalMoves;		// nothing to adjust
		}
		// easy
		else if (currentDifficultyIndex < 0.5f)
		{
			// Easy: repeats the survival check with damage scaled by a multiplier below 1, so the
			// hero dies sooner or needs more moves.
			enemyMoves[0] = Mathf.FloorToInt(enemyHealth[enemyCombination[0]] / heroDamageAvgWithEndpointMultiplier);
			enemyMoves[1] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]]) / heroDamageAvgWithEndpointMultiplier);
			enemyMoves[2] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]] + enemyHealth[enemyCombination[2]]) / heroDamageAvgWithEndpointMultiplier);

			// calculate the enemies reflecting back damage
			List<float> accumulatedDamages = new List<float>();	
			for (int i = 0; i < enemyMoves[2]; i++)
			{
				float previousDamage = 0;
				if (i > 0)
					previousDamage = accumulatedDamages[i-1];
				if (i < enemyMoves[0])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[enemyCombination[0]] + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
				}
				else if ( i < enemyMoves[1])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
				}
				else if (i < enemyMoves[2])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[enemyCombination[2]]);
				}
			}

			// find averaged damage for each moves
			float totalHealth = enemyHealth[0] + enemyHealth[1] + enemyHealth[2];
			
			// test if hero can stay alive for the number of moves				
			float maxHealth = -1;
			{
				maxHealth = CalculateHeroHealthForWave(currentWaveIndex);	
			}
			
			for (int i = 0; i < accumulatedDamages.Count; i++)
			{
				// if bad luck, then break to favourable lower value of damge per move			
				if (accumulatedDamages[i] > maxHealth)	
				{
					movesInfo.moves = i + 1;
					break;
				}
				// if good luck
				if (i == accumulatedDamages.Count - 1)
				{
					movesInfo.moves = Mathf.CeilToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / heroDamageAvgWithEndpointMultiplier);
				}
			}
		}
		// hard
		else if (currentDifficultyIndex > 0.5f)
		{
			// Hard: multiplier above 1 raises damage per move, so fewer moves are granted.
			movesInfo.moves = Mathf.CeilToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / heroDamageAvgWithEndpointMultiplier);
		}
		
		return movesInfo;
	}
	
	// mage : function will repetition of above code.. caution : kludgy implementation
	private TotalMovesInfo CalculateMovesForMage(float[] enemyHealth, float[] enemyDamage, int[] enemyCombination, int currentWaveIndex)
	{	
		// Sort in ascending order with simple bubble sort
		float tempA = 0;
		int tempB = 0;
		// Sorts health ascending and reorders damage and combination with it; the caller's arrays
		// are changed in place, so later results see the sorted order.
		for (int i = 0; i < enemyHealth.Length - 1; i++) 
		{
			for (int j = 0; j < enemyHealth.Length - 1 - i; j++)
			{
				if (enemyHealth[j] > enemyHealth[j + 1])
				{
					tempA = enemyHealth[j];
					enemyHealth[j] = enemyHealth[j + 1];
					enemyHealth[j + 1] = tempA;
					
					tempA = enemyDamage[j];
					enemyDamage[j] = enemyDamage[j + 1];
					enemyDamage[j + 1] = tempA;
					
					tempB = enemyCombination[j];	
					enemyCombination[j] = enemyCombination[j + 1];	
					enemyCombination[j + 1] = tempB;
				}
			}
		}
			
		// original move calculation for win factor = 50%
		float powerupSpawnChance = GameDirector.instance.gameConstants.POWERUP_CHANCE;
		float heroDamage = (hero.baseDamage + hero.damageGain * currentLevel) * powerupSpawnChance;
		
		// base move calculation				
		int totalMoves = Mathf.FloorToInt(Mathf.Max(enemyHealth)/ heroDamage);
		int oldTotalMoves = totalMoves;
		float oldHeroDamage = heroDamage;
		int tries = 0;
		
		bool firstTime = true; // so that we dont increase the damage in the first time
		bool isAlive = false;
		
		int[] enemyMoves = new int[3];
		TotalMovesInfo movesInfo = new TotalMovesInfo();	// to store moves and averaged damage
		movesInfo.SetEnemyCombination(enemyCombination);	// so that we can calculate the burst in the  end
		List<float> averagedDamagePerMove = new List<float>();
		do 
		{
			// Per-enemy kill counts, not cumulative: the mage is assumed to hit every enemy each
			// move.
			enemyMoves[0] = Mathf.FloorToInt(enemyHealth[0] / heroDamage);
			enemyMoves[1] = Mathf.FloorToInt(enemyHealth[1] / heroDamage);
			enemyMoves[2] = Mathf.FloorToInt(enemyHealth[2] / heroDamage);

			// calculate the enemies reflecting back damage
			List<float> accumulatedDamages = new List<float>();	
			for (int i = 0; i < enemyMoves[2]; i++)
			{
				float previousDamage = 0;
				if (i > 0)
					previousDamage = accumulatedDamages[i - 1];
				if (i < enemyMoves[0])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[0] + enemyDamage[1] + enemyDamage[2]);
				}
				else if ( i < enemyMoves[1])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[1] + enemyDamage[2]);
				}
				else if (i < enemyMoves[2])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[2]);
				}
			}
			
			// find averaged damage for each moves
			float maxHealth = enemyHealth[2];
			averagedDamagePerMove.Clear();
			for (int i = 0; i < accumulatedDamages.Count; i++)
			{
				averagedDamagePerMove.Add(maxHealth / (i + 1));
			}

			// test if hero can stay alive for the number of moves				
			float maxHeroHealth = -1;
			{
				maxHeroHealth = CalculateHeroHealthForWave(currentWaveIndex);	
			}
			
			for (int i = 0; i < accumulatedDamages.Count; i++)
			{
				// if bad luck, then break to favourable lower value of damge per move			
				if (accumulatedDamages[i] > maxHeroHealth)	
				{
					oldHeroDamage = heroDamage;
					oldTotalMoves = totalMoves;
					totalMoves = i + 1;
					heroDamage = averagedDamagePerMove[i];	// all hit damage//
					tries = 0;	// because of new heroDamage
					isAlive = false;

					break;
				}
				// if good luck
				if (i == accumulatedDamages.Count - 1)
				{
					isAlive = true;
					tries++;
				}
			}

			// averaging if winning is lost
			if (isAlive)
			{					
				if (firstTime || tries >= GameDirector.instance.gameConstants.MAX_OUTBOUND_TRIES)
				{									
					movesInfo.isOutbound = true;
					firstTime = false;
					break;	// dont want to continue in do loop
				}
				
				// i.e. this losing calculation for first time
				firstTime = false;	// next time onwards this else will not be called below else tries recalculation for this updated damage againa, see, firstTime is updated, so else block will not be called
				heroDamage = (heroDamage + oldHeroDamage) / 2;	// bisect algorithm			
				
			}
			else
			{
				firstTime = false;
			}
		} while (oldTotalMoves != totalMoves || (tries > 0)); // to be sure of successed calculation
		
		if (isAlive)
		{
			totalMoves = Mathf.CeilToInt(enemyHealth[2] / oldHeroDamage);
			movesInfo.averageDamage = oldHeroDamage;
		}
		else
		{
			movesInfo.averageDamage = heroDamage;
		}
		movesInfo.moves = totalMoves;

		ManipulateWinningChanceBasedOnWave(currentWaveIndex);
		
		// modifications					
		float heroDamageAvgWithEndpointMultiplier = heroDamage * CalculateEndPointMultiplier();

		// conditions
		if (currentDifficultyIndex == 0.5f)	// normal
		{
			movesInfo.moves = totalMoves;		// nothing to adjust
		}
		// easy
		else if (currentDifficultyIndex < 0.5f)
		{
			enemyMoves[0] = Mathf.FloorToInt(enemyHealth[0] / heroDamageAvgWithEndpointMultiplier);
			enemyMoves[1] = Mathf.FloorToInt(enemyHealth[1] / heroDamageAvgWithEndpointMultiplier);
			enemyMoves[2] = Mathf.FloorToInt(enemyHealth[2] / heroDamageAvgWithEndpointMultiplier);

			// calculate the enemies reflecting back damage
			List<float> accumulatedDamages = new List<float>();	
			for (int i = 0; i < enemyMoves[2]; i++)
			{
				float previousDamage = 0;
				if (i > 0)
					previousDamage = accumulatedDamages[i-1];
				if (i < enemyMoves[0])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[0] + enemyDamage[1] + enemyDamage[2]);
				}
				else if (i < enemyMoves[1])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[1] + enemyDamage[2]);
				}
				else if (i < enemyMoves[2])
				{
					accumulatedDamages.Add(previousDamage + enemyDamage[2]);
				}
			}

			// find averaged damage for each moves
			float maxHealth = enemyHealth[2];
			
			// test if hero can stay alive for the number of moves				
			float heroMaxHealth = -1;
			heroMaxHealth = CalculateHeroHealthForWave(currentWaveIndex);	
			
			for (int i = 0; i < accumulatedDamages.Count; i++)
			{
				// if bad luck, then break to favourable lower value of damge per move			
				if (accumulatedDamages[i] > heroMaxHealth)	
				{
					movesInfo.moves = i + 1;
					break;
				}
				// if good luck
				if (i == accumulatedDamages.Count - 1)
				{
					movesInfo.moves = Mathf.CeilToInt(enemyHealth[2] / heroDamageAvgWithEndpointMultiplier);
				}
			}
		}
		// hard
		else if (currentDifficultyIndex > 0.5f)
		{
			movesInfo.moves = Mathf.CeilToInt(enemyHealth[2] / heroDamageAvgWithEndpointMultiplier);
		}
				
		return movesInfo;
	}
	
	/// <summary>
	/// Hero health share for one wave in proportion to its effective enemy health. Example: waves
	/// worth 100 and 300, hero health 800: wave 0 gets 800*0.25 = 200.
	/// </summary>
	private float CalculateHeroHealthForWave(int currentWaveIndex)
	{
		// calculate the ratio according to number for enemies
		float currentWaveTotal = 0;
		float totalWaveTotal = 0;
		for (int i = 0; i < waves.Count; i++)
		{
			float waveHealth = 0;
			for (int j = 0; j < waves[i].Count; j++)
			{
				waveHealth += waves[i][j].totalHealth 
				/ GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)hero.heroType, (int)waves[i][j].enemyType];
			}
			
			if (i == currentWaveIndex)
				currentWaveTotal = waveHealth; 
			totalWaveTotal += waveHealth;
		}
		// Zero total effective health across waves gives NaN here.
		float waveShare = currentWaveTotal / totalWaveTotal;
		 
		return (hero.totalHealth + hero.healthGain * currentLevel) * waveShare;
	}
	
	/// <summary>
	/// Maps difficulty onto a damage scale: 0.75 gives 1.5, 1.0 gives 2, 0.25 gives 0.75, 0 gives
	/// 0.5.
	/// </summary>
	private float CalculateEndPointMultiplier()
	{
		// this will allow the moves to be consumed :: % guarantee
		float endpointMulipier = 0;
		if (currentDifficultyIndex > 0.5f)
		{
			endpointMulipier = (currentDifficultyIndex - 0.5f) * 2 + 1;
		}
		else
		{
			endpointMulipier = 1 - (0.5f - currentDifficultyIndex);	// not 100% reduction						
		}

		return endpointMulipier;
	}
	
	private float SumAllEnemiesEffectiveTotalHealth(int wave, int heroType)
	{		
		float effectiveHealth = 0;
		foreach (EnemyModel enemy in waves[wave])	// req one hero and one enemy suffices
		{
			effectiveHealth += enemy.totalHealth / GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[heroType, (int)enemy.enemyType];
		}
		return effectiveHealth;
	}
	
	/// <summary>
	/// Spreads the requested difficulty across waves: the last wave gets the full index and earlier
	/// ones move toward 0.5 by their share of effective health.
	/// </summary>
	private void ManipulateWinningChanceBasedOnWave(int currentWaveIndex)
		{
			if (waves.Count == 1)						
			{
				currentDifficultyIndex = difficultyIndex;
			}
			else if (waves.Count == 2)
			{				
				// wave 1 is normal = 0.5f, and wave 2 is the modified difficulty
				if (currentWaveIndex == 0)
				{	
					float wave1Health = SumAllEnemiesEffectiveTotalHealth(0, (int)hero.heroType);
					float wave2Health = SumAllEnemiesEffectiveTotalHealth(1, (int)hero.heroType);
				
					// Example: index 0.9, wave health 100 and 300 gives (0.4)*0.25+0.5 = 0.6 for
					// wave 0.
					currentDifficultyIndex = (difficultyIndex - 0.5f) * (wave1Health / (wave1Health + wave2Health)) + 0.5f;	
					
				}
				else if (currentWaveIndex == 1)
				{					
					currentDifficultyIndex = difficultyIndex;
				}						
			}

			else if (waves.Count == 3)
			{
			// wave 1 is normal = 0.5f, and wave 2 wave 3 ratio is calculated
			if (currentWaveIndex == 0)
			{
				// With three waves the first is always normal.
				currentDifficultyIndex = 0.5f;
			}
			else if (currentWaveIndex == 1)
			{
				float wave2Health = SumAllEnemiesEffectiveTotalHealth(1, (int)hero.heroType);
				float wave3Health = SumAllEnemiesEffectiveTotalHealth(2, (int)hero.heroType);
				
				currentDifficultyIndex = (difficultyIndex - 0.5f) * (wave2Health / (wave2Health + wave3Health)) + 0.5f;			
			}
			else if (currentWaveIndex == 2)
			{
				currentDifficultyIndex = difficultyIndex;
			}				
		}
	}
	
	private void Swap(int[] arr, int index)
	{
		// Indices wrap with the array length, so index 2 swaps the last and first entries.
		float t = arr[index % arr.Length];
		arr[index % arr.Length] = arr[(index + 1) % arr.Length];
		arr[(index + 1) % arr.Length] = (int)t;	
	}
}
