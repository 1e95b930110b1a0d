/*
 * Spawns the hero and the enemy waves of a level into the scene. The constructor caches the
 * Enemies container and the hero spawn point, so those objects must already exist when it runs.
 * SelectAndLoadHero builds a hero from metadata and raises its stats by player progress. LoadLevel
 * builds a fixed two-wave training level for level 0. For any other level it turns metadata wave
 * rows into placed, animated enemies and returns them sorted by wave number.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelLoader {

	private Vector3 heroPosition;
	/// <summary>
	/// Parent of every spawned enemy; LoadLevel later scales it as a whole.
	/// </summary>
	private GameObject  enemyGameObject;

	public LevelLoader() {
		enemyGameObject = GameObject.Find ("Enemies");
		heroPosition = (GameObject.Find ("HeroPosition").transform.position);
		// The hero spawns left of the HeroPosition object by HERO_INITIAL_XDISTANCE.
		heroPosition.x -= GameDirector.instance.gameConstants.HERO_INITIAL_XDISTANCE;
	}

	/// <summary>
	/// Selects a particular hero and Load it into the scene.
	/// </summary>
	/// <returns>The and load hero.</returns>
	/// <param name="heroId">Hero identifier.</param>
	public virtual Hero SelectAndLoadHero(int heroId)
	{
		GameObject instanceHero = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.Hero, heroPosition, Quaternion.Euler(0.0f, 0.0f, 0.0f));	
		// Only ids 0, 1 and 2 rename the instance; any other id keeps Unity's default clone name.
		if (heroId == 0) {
			instanceHero.name = "AgilityHero"; 
		}
		else if( heroId == 1) {
			instanceHero.name = "StrengthHero"; 
		}
		else if( heroId == 2) {
			instanceHero.name = "MageHero"; 
		}

		// The animation component goes on the knight1 child, which is renamed to the model's
		// codeName further down, so this lookup has to come before the rename.
		LWFSampleObject lwf = instanceHero.transform.FindChild("knight1").gameObject.AddComponent<LWFSampleObject>();
		Hero hero = instanceHero.GetComponent<Hero>();
		
		hero.heroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(heroId);
		instanceHero.transform.FindChild ("knight1").gameObject.name = hero.heroModel.codeName;
		
		// The bundle is assigned before LoadLWFObject runs, and SetEventHandlers is called only
		// after hero.lwf is set.
		lwf.assetBundle = hero.heroModel.assetBundle;
		lwf.LoadLWFObject();
		hero.lwf = lwf;
		hero.SetEventHandlers();
		// Past level 1, health and damage grow linearly with the number of unlocked levels, plus
		// the upgrade equipped for this hero, and are then rounded. For example, base health 100,
		// gain 5, 4 levels unlocked and an armor upgrade of 10 give 130. The equipped-upgrade
		// arrays are indexed by heroId.
		if(GameDirector .instance .currentLevel > 1)
		{
			hero.heroModel .totalHealth = Mathf .RoundToInt(hero.heroModel .totalHealth + hero.heroModel .healthGain * GameDirector .instance .userModel .GetLevelsUnlocked ()+ GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId (GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[heroId]));
			hero.heroModel .baseDamage = Mathf .RoundToInt(hero.heroModel .baseDamage + hero.heroModel .damageGain * GameDirector .instance .userModel .GetLevelsUnlocked()+ GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId (GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[heroId]));
		
		}
		// Set after the stat scaling so the hero starts at its full, upgraded health.
		hero.currentHealth = hero.heroModel.totalHealth;
		
		return hero;
	}

	/// <summary>
	/// Loads and updates the level in the scene.
	/// </summary>
	/// <returns>Info of the wave loaded.</returns>
	/// <param name="number">Level number.</param>
	public List<LevelWaveModel> LoadLevel(int number) {
		// Level 0 is training. The enemy health bar is moved aside, and two waves of one
		// EnemyTraining each are built by hand with zero damage. The first enemy has 1,000,000
		// health, and the second has 215 and stands 4.5 units further right. This branch returns
		// before the container is scaled.
		if (number == 0) {
			DisableEnemyHealthBar();
			List<LevelWaveModel> levelWaveInfoTest = new List<LevelWaveModel>() ;
			LevelWaveModel waveForTest = new LevelWaveModel();
			//WAVE 1
			List<Enemy> enemiesOfAWaveForTest = new List<Enemy>();
			Vector3 enemyPosition = new Vector3(GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES.x+ 7.5f, GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES.y - 0.65f, GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES.z); 
			GameObject enemyGameObject1 = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.EnemyTraining,  enemyPosition, Quaternion.Euler(0.0f, 180.0f, 0.0f));	
			Enemy enemy1 = enemyGameObject1.GetComponent<EnemyTraining> ();	
			EnemyModel enemyModel1 = new EnemyModel();
			enemyModel1.attackType = AttackType.Melee;
			enemyModel1.damage = 0.0f;
			enemyModel1.enemyId = -1;
			enemyModel1.enemyType = EnemyType.Agility;
			enemyModel1.totalHealth = 1000000.0f;
			enemy1.enemyModel = enemyModel1;
			enemy1.currentHealth = enemy1.enemyModel.totalHealth;
			enemy1.transform.parent = enemyGameObject.transform;
			enemy1.gameObject.name = "Wave1Enemy1";
			enemiesOfAWaveForTest.Add(enemy1);
			waveForTest.Enemies = enemiesOfAWaveForTest;
			levelWaveInfoTest.Add(waveForTest);
			//WAVE 2
			LevelWaveModel waveForTest2 = new LevelWaveModel();
			List<Enemy> enemiesOfAWaveForTest2 = new List<Enemy>();
			Vector3 enemyPosition2 = new Vector3(GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES.x+ 7.5f+ 4.5f, GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES.y - 0.65f, GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES.z); 
			GameObject enemyGameObject2 = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.EnemyTraining,  enemyPosition2, Quaternion.Euler(0.0f, 180.0f, 0.0f));	
			Enemy enemy2 = enemyGameObject2.GetComponent<EnemyTraining> ();	
			EnemyModel enemyModel2 = new EnemyModel();
			enemyModel2.attackType = AttackType.Melee;
			enemyModel2.damage = 0.0f;
			enemyModel2.enemyId = -1;
			enemyModel2.enemyType = EnemyType.Agility;
			enemyModel2.totalHealth = 215;
			enemy2.enemyModel = enemyModel2;
			enemy2.currentHealth = enemy2.enemyModel.totalHealth;
			enemy2.transform.parent = enemyGameObject.transform;
			enemy2.gameObject.name = "Wave2Enemy1";
			enemiesOfAWaveForTest2.Add(enemy2);
			waveForTest2.Enemies = enemiesOfAWaveForTest2;
			levelWaveInfoTest.Add(waveForTest2);
			return levelWaveInfoTest;
		}
		List<LevelWaveModel> waves = GameDirector.instance.networkManager.metaManager.GetLevelWaveWithLevelNumber(number);
		float scaleIncrement = 0.8f;
		
		// Sorts the waves by WaveNumber. On any descending pair, the earlier wave is moved to the
		// end and the scan restarts at index 0 (i becomes -1, then i++). For numbers 2, 1, 3 this
		// gives 1, 3, 2 and then 1, 2, 3. Equal numbers never count as out of order, so the loop
		// ends.
		for(int i =0; i< waves.Count -1; i++) {
			if(waves[i].WaveNumber > waves[i + 1].WaveNumber) {
				waves.Add(waves[i]);
				waves.RemoveAt(i);
				i = -1;
			}
		}
		
		for( int wave = 0; wave < waves.Count; wave++) {
			// An enemy id of 0 marks an empty slot, and the non-zero ids are packed in slot order.
			// For example, Enemy1 5, Enemy2 0 and Enemy3 7 give two enemies with ids 5 and 7,
			// placed at the two-enemy positions. A wave whose three ids are all 0 gets an empty
			// Enemies list.
			int enemyCount = 0;
			if(waves[wave].Enemy1 != 0) {
				enemyCount ++;
			}
			if(waves[wave].Enemy2 != 0) {
				enemyCount ++;
			}
			if(waves[wave].Enemy3 != 0) {
				enemyCount ++;
			}
			float[] enemiesList = new float[enemyCount];
			int enemyIterator = 0;
			if(waves[wave].Enemy1 != 0) {
				enemiesList[enemyIterator ++] = waves[wave].Enemy1;
			}
			if(waves[wave].Enemy2 != 0) {
				enemiesList[enemyIterator ++] = waves[wave].Enemy2;
			}
			if(waves[wave].Enemy3 != 0) {
				enemiesList[enemyIterator ++] = waves[wave].Enemy3;
			}
			
			
			
			// Any Enemies list already on the wave is replaced by the freshly spawned enemies.
			waves[wave].Enemies = new List<Enemy>();
			
			for(int enemyCountCounter = 0;enemyCountCounter < enemyCount; enemyCountCounter++) {
				Vector3 enemyPosition = Vector3.zero;
				
				// The layout depends on the wave's enemy count. The loop only runs for counts 1 to
				// 3, so one of these branches always sets the position.
				if (enemyCount == 1)
				{
					enemyPosition  = GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES;
				}
				else if( enemyCount == 2) {
					if( enemyCountCounter == 0) {
						enemyPosition  = GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES;
					}
					else {
						enemyPosition  = GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES;
						
					}
				}
				else if( enemyCount == 3) {
					if( enemyCountCounter == 0) {
						enemyPosition  = GameDirector.instance.gameConstants.ENEMY1_POSITION_3ENEMIES;
					}
					else  if( enemyCountCounter == 1) {
						enemyPosition  = GameDirector.instance.gameConstants.ENEMY2_POSITION_3ENEMIES;
					}
					else {
						enemyPosition  = GameDirector.instance.gameConstants.ENEMY3_POSITION_3ENEMIES;
					}
				}
				
				// Every enemy is shifted 2 units right, and each later wave is shifted further by
				// DISTANCE_BETWEEN_WAVES. For example, wave index 2 with a distance of 10 sits 22
				// units right of its slot constant.
				enemyPosition.x = enemyPosition.x + 2.0f;
				enemyPosition.x = enemyPosition.x + wave * GameDirector.instance.gameConstants.DISTANCE_BETWEEN_WAVES;
				GameObject waveEnemyGameObject = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.Enemy, enemyPosition, Quaternion.Euler(0.0f, 180.0f, 0.0f));	
				// Names are 1-based, for example Wave3Enemy2.
				waveEnemyGameObject.name = "Wave"+(wave + 1) + "Enemy" + (enemyCountCounter + 1);
				waveEnemyGameObject.transform.parent = enemyGameObject.transform;
				LWFSampleObject lwf = waveEnemyGameObject.transform.FindChild("knight1").gameObject.AddComponent<LWFSampleObject>();
				Enemy enemy = waveEnemyGameObject.GetComponent<Enemy>();
				enemy.enemyModel = (GameDirector.instance.networkManager.metaManager.GetNewEnemyWithEnemyId(enemiesList[enemyCountCounter]));
				// The knight1 child is scaled by relativeScale in x and y only, and the rename to
				// codeName comes after this last lookup by the name knight1.
				waveEnemyGameObject.transform.FindChild("knight1").gameObject.transform.localScale = new Vector3(waveEnemyGameObject.transform.FindChild("knight1").gameObject.transform.localScale.x * enemy.enemyModel.relativeScale, waveEnemyGameObject.transform.FindChild("knight1").gameObject.transform.localScale.y * enemy.enemyModel.relativeScale, waveEnemyGameObject.transform.FindChild("knight1").gameObject.transform.localScale.z * 1.0f);
				waveEnemyGameObject.transform.FindChild("knight1").gameObject.name = enemy.enemyModel.codeName;
				lwf.assetBundle = enemy.enemyModel.assetBundle;
				lwf.LoadLWFObject();
				enemy.lwf = lwf;
				enemy.SetEventHandlers();
				// Each enemy starts at its model's full health.
				enemy.currentHealth = enemy.enemyModel.totalHealth;
				waves[wave].Enemies.Add(enemy);

				
			}
			
			
		}
		
		// Applied once, after every enemy is parented, so all spawned enemies and their spacing
		// shrink to 80% together. Each call multiplies the container's current scale again.
		enemyGameObject.transform.localScale = enemyGameObject.transform.localScale * scaleIncrement;
		
		return waves;
	}
	
	private void DisableEnemyHealthBar()
	{
		// Moves the bar 20 units right and sets its z to 0, rather than deactivating it. The path
		// UI Root (2D)/Camera/PanelGameUI/EnemyHealthbar must exist.
		GameObject healthBar = GameObject.Find ("UI Root (2D)").transform.FindChild ("Camera").FindChild ("PanelGameUI").FindChild ("EnemyHealthbar").gameObject;
		healthBar.transform.position  = new Vector3( healthBar.transform.position.x + 20.0f, healthBar.transform.position.y, 0.0f);
	}
}
