using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DifficultyManager : MonoBehaviour {

    private CombatManager combatManager;
    private List<LevelWaveModel> levelWaves;
    private Hero hero;
    public int moves;
    public int metaMoves;
    public List<TotalMovesInfo> allMovesInfo;
    public List<TotalMovesInfo> sortedMovesInfo;
    public TotalMovesInfo currentMoveInfo;
    public float FinalScoreVariationPercent;
    public float InitialScoreVariationPercent;
    public float[] toFollowCurve;
    public float[] upperCurve;
    public float[] lowerCurve;
    public float[] currentCurve;
    public float RandomnessThreshold;
    public float RandomnessThresholdMovesPercent;
    public float currentProbabilty;
    public double testEndPoint;
    public float Match4DamagePerPeg = 10;
    public float Match5DamagePerPeg = 10;
    public int invalidMovesCount;
    private int previousComboRank;
    public float winningChance = -99f;
    public float currentWinningChance = -99f;
    public bool showTestData;
    public float[] testAverageDamages;
    public float[] testTotalDamages;
    private List<List<bool>> damageBoundsCheck;
    private float ActualFinalScoreVariationPercent;

    void OnGUI() {
        if (showTestData) {
            if (currentMoveInfo != null) {
                if (currentMoveInfo.isOutbound) {
                    // The burst ratio is the share of the target per-move damage above the hero's
                    // base damage.
                    if (GUI.Button(new Rect(10, 50, 320, 30), "BurstRatio : " + ((currentMoveInfo.averageDamage * CalculateEndPointMultiplier()) - hero.heroModel.baseDamage) / (currentMoveInfo.averageDamage * CalculateEndPointMultiplier()) * 100f + "% Moves : " + moves + " Total Moves : <" + currentMoveInfo.displayMoves + " \nDifficulty : " + winningChance + " Level : " + GameDirector.instance.currentLevel)) {
                    }
                } else {
                    if (GUI.Button(new Rect(10, 50, 320, 30), "BurstRatio : " + ((currentMoveInfo.averageDamage * CalculateEndPointMultiplier()) - hero.heroModel.baseDamage) / (currentMoveInfo.averageDamage * CalculateEndPointMultiplier()) * 100f + "% Moves : " + moves + " Total Moves : " + currentMoveInfo.displayMoves + " \nDifficulty : " + winningChance + " Level : " + GameDirector.instance.currentLevel)) {
                    }
                }
            }
        }
    }

    // Use this for initialization
    void Start () {
        Debug.Log("DifficultyManagerStart Started");

        combatManager = GameDirector.instance.GetManager().combatManager;
        if (combatManager.LevelWaves.Count > 0)
        {
            levelWaves = combatManager.LevelWaves;
        }
        hero = combatManager.Hero;

		// Determination of winning chance for this combat
		winningChance = GameDirector.instance.GetManager().combatManager.LevelWaves [GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].LevelDifficulty;
        Debug.Log("winningChance 0:" + winningChance);

		winningChance = winningChance + GameDirector.instance.networkManager.metaManager.GetDifficultyIndexModifierInAppUpgrade(GameDirector.instance.currentHero, GameDirector.instance.currentLevel);
        Debug.Log("winningChance 1:" + winningChance);

		winningChance = winningChance + GameDirector.instance.networkManager.metaManager.GetDifficultyIndexModifierBasedOnExperience(GameDirector.instance.currentHero, GameDirector.instance.currentLevel, winningChance);
        Debug.Log("winningChance 2:" + winningChance);

        winningChance = winningChance - GameDirector.instance.networkManager.metaManager.GetDifficultyIndexReductionForHeroSelectionInLevelBasedOnEnemies(GameDirector.instance.currentHero, GameDirector.instance.currentLevel, GameDirector.instance.GetManager().combatManager.LevelWaves[GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].LevelDifficulty);
        Debug.Log("winningChance 3:" + winningChance);

        winningChance = winningChance - GameDirector.instance.networkManager.metaManager.GetDifficultyIndexReductionForHeroUpgradesInLevel(GameDirector.instance.currentHero, GameDirector.instance.currentLevel);
        Debug.Log("winningChance 4:" + winningChance);

        // The combined modifiers are clamped to the penalized range before the special case below
        // can override it.
        winningChance = Mathf.Clamp(winningChance, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MIN_THRESHOLD, GameDirector.instance.gameConstants.PENALIZED_DIFFICULTYINDEX_MAX_THRESHOLD);
        Debug.Log("winningChance 5:" + winningChance);

		// On one progression state with low-tier equipment, the chance is forced to 0.1 regardless
		// of the modifiers above.
		if (GameDirector.instance.userModel.GetLevelsUnlocked() == 6 && GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[1] < 102 && GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[1] < 152) {
			winningChance = 0.1f;
		}

        // Setting ONo
        if (!combatManager.OYeah)
        {
            if (levelWaves[0].levelType == LevelType.Blocking || levelWaves[0].levelType == LevelType.Boss)
            {
                // Counting the attempt about to start, ONo is triggered on every ONoFrequency-th
                // attempt of the newest unlocked blocking or boss level.
                if (GameDirector.instance.currentLevel == GameDirector.instance.userModel.GetLevelsUnlocked() && (GameDirector.instance.userModel.GetCurrentLevelExperience().Count + 1) % levelWaves[0].ONoFrequency == 0)
                {
                    combatManager.ONo = true;
                }
            }
        }

		currentWinningChance = winningChance;

		// Example: winningChance 0.5 gives a 9 percent band.
		InitialScoreVariationPercent = 5 + winningChance*8;

		moves = 0;
		damageBoundsCheck = new List<List<bool>> ();
        // The offset is drawn once per combat, in -F..F percent, as a fraction.
        ActualFinalScoreVariationPercent = UnityEngine.Random.Range(-FinalScoreVariationPercent / 100f, FinalScoreVariationPercent / 100f);
	}

    void Update() {}

    public void InvalidMoveChanceManipulation()
    {
        // The first invalid move is free. Each further one lowers the chance by the penalty factor
        // times HardLevelThreshold.
        if (invalidMovesCount > 1)
        {
            float manipulationMultiplier = 1f;
            float difficulty = GameDirector.instance.GetManager().combatManager.LevelWaves[GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].LevelDifficulty;
            // Below the hard threshold, the penalty scales with twice the difficulty, so very hard
            // levels are punished less.
            if (difficulty < GameDirector.instance.networkManager.metaManager.BalancingKnobs.HardLevelThreshold)
            {
                manipulationMultiplier *= difficulty * 2f;
            }

            currentWinningChance -= ((invalidMovesCount - 1) * GameDirector.instance.networkManager.metaManager.BalancingKnobs.InvalidMovePenaltyFactor * manipulationMultiplier * GameDirector.instance.networkManager.metaManager.BalancingKnobs.HardLevelThreshold);
            currentWinningChance = Mathf.Clamp(currentWinningChance, 0f, 1f);
        }
    }

    public void SelectedComboChanceManipulation(int rankDifference)
    {
        // A positive rank difference means a worse combination than before and lowers the chance.
        // A better one raises it. The result stays within 0..1.
        currentWinningChance -= (rankDifference * GameDirector.instance.networkManager.metaManager.BalancingKnobs.BadComboPenaltyFactor);
        currentWinningChance = Mathf.Clamp(currentWinningChance, 0f, 1f);
    }

    void CalculateAllMoves()
    {
        float enemyCount = levelWaves[combatManager.CurrentWaveIndex].Enemies.Count;
        int currentWaveIndex = combatManager.CurrentWaveIndex;

        // Fixed at three slots. Missing enemies keep 0 health and 0 damage, so they add nothing to
        // kill times or incoming damage.
        float[] enemyHealthArray = new float[3];
        float[] enemyDamageArray = new float[3];
        for (int i = 0; i < 3; i++)
        {
            if (levelWaves[currentWaveIndex].Enemies.Count > i && levelWaves[currentWaveIndex].Enemies[i] != null)
            {
                enemyHealthArray[i] = levelWaves[currentWaveIndex].Enemies[i].enemyModel.totalHealth / GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int) hero.heroModel.heroType, (int) levelWaves[currentWaveIndex].Enemies[i].enemyModel.enemyType];
                enemyDamageArray[i] = levelWaves[currentWaveIndex].Enemies[i].enemyModel.damage;
            }
        }

        int[] enemyIndices = new int[3];
        enemyIndices[0] = 0;
        enemyIndices[1] = 1;
        enemyIndices[2] = 2;

        allMovesInfo = new List<TotalMovesInfo>();
        // Alternately swapping positions 0 and 1 and then 1 and 2, three times, walks through all
        // six orderings of three enemies. allMovesInfo therefore always holds six entries.
        for (int i = 0; i < 3; i++)
        {
            Swap(enemyIndices, 0);
            if (hero.heroModel.heroType == HeroType.Mage)
            {
                allMovesInfo.Add(CalculateMovesForMage(enemyHealthArray, enemyDamageArray, enemyIndices));
            }
            else
            {
                allMovesInfo.Add(CalculateMoves(enemyHealthArray, enemyDamageArray, enemyIndices));
            }

            Swap(enemyIndices, 1);
            if (hero.heroModel.heroType == HeroType.Mage)
            {
                allMovesInfo.Add(CalculateMovesForMage(enemyHealthArray, enemyDamageArray, enemyIndices));
            }
            else
            {
                allMovesInfo.Add(CalculateMoves(enemyHealthArray, enemyDamageArray, enemyIndices));
            }
        }
    }

    void CalculateSortedMoves()
    {
        // This ordering is overwritten right after by the comparer sort on a fresh copy.
        sortedMovesInfo = allMovesInfo.OrderByDescending(x => x.moves).ToList();

        System.Collections.Generic.IComparer<TotalMovesInfo> comparer = new MovesSortingClass();
        TotalMovesInfo[] arrayOfMoves = new TotalMovesInfo[allMovesInfo.Count];
        allMovesInfo.CopyTo(arrayOfMoves);
        sortedMovesInfo = arrayOfMoves.ToList();

        /**
         * sorting the arrayOfMoves in descending order
         * the greater the average value of damage the better combination is in our case
         * since moves array stores all possible combinations in sorted order.
         */
        sortedMovesInfo.Sort(comparer);
        sortedMovesInfo.Reverse();

        // removing copies where number of moves are same
        // they are different in average damage value
        // we want to remove one copy which had lesser damage
        // since sorted array is in descending order we will be left 
        // with copies of highest average damage
        for (int i = 1; i < sortedMovesInfo.Count; i++)
        {
            if (sortedMovesInfo[i].moves == sortedMovesInfo[i - 1].moves)
            {
                sortedMovesInfo.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Finds the average damage per move at which the hero dies exactly as the last enemy dies,
    /// assuming enemies are killed in the given order and every living enemy hits each move. The
    /// result feeds the target curves.
    /// </summary>
    TotalMovesInfo CalculateMoves(float[] enemyHealth, float[] enemyDamage, int[] enemyCombination)
    {

        float endPointPowerup = GameDirector.instance.gameConstants.POWERUP_CHANCE;

        float heroDamageCurrent = hero.heroModel.baseDamage * endPointPowerup;

        // The starting guess is the total health divided by the base damage scaled by
        // POWERUP_CHANCE.
        int movesCurrent = Mathf.FloorToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / heroDamageCurrent);
        int movesPrevious = movesCurrent;
        float heroDamagePrevious = heroDamageCurrent;
        int outBoundTry = 0;
        bool firstTry = true;
        bool outbound = false;
        int[] movesInfo = new int[3];
        TotalMovesInfo moveInfo = new TotalMovesInfo();
        moveInfo.SetEnemyCombination(enemyCombination);

        /**
		* The basic idea of below algorithm is to progressively increase the
		* damage output of the hero and record the number of moves required at each level and stop when number of 
		* moves required decreases by a number.
		*
		* For Example, if at average hero damage 15 the required number of moves are 7
		* then at average hero damage 15.006 (which is 15 + 0.006) number of moves
		* reduces to 6 which means 0.006 is the requirement for next level.
		*
		* Since average damages considered in this example are in staggered we consider
		* a high precision value of average damage.
		* 
		* The below algorithm follows the variation of average damage in powers of 2 and keeps
		* on increasing it until it doesnot find a target. Just to add to the example before 15 
		* there might have been 
		* 	20
		* 	-
		* 	10 (when it found minimum moves could be 8)
		*   -
		*  7.5 (when it found minimum moves could be 9)
		*  
		* From the above example we could see that average damage increments or decrement
		* as powers of 2 to the value found at step before which means that final value synthesized 
		* will have high precision.
		*/
        do
        {
            /**
			* divided total health of all enemy in each combination so that we are making a running total
			*/
            movesInfo[0] = Mathf.FloorToInt(enemyHealth[enemyCombination[0]] / heroDamageCurrent);
            // These are cumulative kill times: enemy k dies after the floored moves needed for its
            // health plus the health of earlier enemies.
            movesInfo[1] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]]) / heroDamageCurrent);
            movesInfo[2] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]] + enemyHealth[enemyCombination[2]]) / heroDamageCurrent);

            List<float> totalEnemyDamage = new List<float>();

            /**
			* here we add the damage taken at each move
			* to previous move till we reach the required moves to kill all the enemies
			* 
			*/
            for (int i = 0; i < movesInfo[2]; i++)
            {
                float previousValue = 0;
                if (i > 0)
                {
                    previousValue = totalEnemyDamage[i - 1];
                }
                if (i < movesInfo[0])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[enemyCombination[0]] + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
                }
                else if (i < movesInfo[1])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
                }
                else if (i < movesInfo[2])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[enemyCombination[2]]);
                }
            }

            /**
			* we find out total health required
			* to calculate average damage required per level
			*/
			float enemyTotalHealth = enemyHealth [0] + enemyHealth [1] + enemyHealth [2];
            List<float> averageDamagePerMove = new List<float>();
            averageDamagePerMove.Clear();
            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
				// The candidate damage for surviving i+1 moves is the total health spread over i+1
				// moves.
				averageDamagePerMove.Add(enemyTotalHealth / (i + 1));
            }

            /**
			* here we start to find out if the current hero damage is enough to survive the number of moves
			* that the average damage has derived to
			* if it is able to survive for the moves that were ascertained as possible we move to next step
			* other wise we reduce the moves count by one and continue finding out if current damage will
			* to survive for those number of moves
			* if no number of reduced moves we can find out , we mark this for an outbound calculation 
			* which means that it will show this combination as losing combination.
			*/
            float heroMaxHealth = -1;

            heroMaxHealth = CalculateHeroHealthForCurrentWave();

            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
                // The first move at which cumulative incoming damage exceeds the hero's budget for
                // this wave becomes the new move count, and the damage needed to finish by then
                // becomes the new guess. The loop stops when the count no longer changes.
                if (totalEnemyDamage[i] > heroMaxHealth)
                {
                    heroDamagePrevious = heroDamageCurrent;
                    movesPrevious = movesCurrent;
                    movesCurrent = i + 1;
                    heroDamageCurrent = averageDamagePerMove[i];
                    outBoundTry = 0;
                    outbound = false;

                    break;
                }
                if (i == totalEnemyDamage.Count - 1)
                {
                    outbound = true;
                    outBoundTry += 1;
                }
            }

            /**
			* if outbound is true it means that no way we can survive the given situation that 
			* without fail ensures our victory so we move to last attempt trying with the average and maximum damage at half
			* so that we can calculate the damage needed to make sure that victory is guaranteed and average moves taken would be rendered.
			* 
			* this ensures we are able to give the outbound result. if outbound is false
			* we move to next step where we continuously seek to increment the current damage
			* 
			*/
            if (outbound)
            {
                // If the very first guess already survives every move, or halving has failed
                // MAX_OUTBOUND_TRIES times in a row, the combination is marked outbound and the
                // search stops.
                if (firstTry || outBoundTry >= GameDirector.instance.gameConstants.MAX_OUTBOUND_TRIES)
                {
                    moveInfo.isOutbound = true;
                    firstTry = false;
                    break;
                }
                else
                {
                    firstTry = false;
                    // Otherwise the guess is bisected toward the previous damage and tried again.
                    heroDamageCurrent = (heroDamageCurrent + heroDamagePrevious) / 2;
                }
            }
            else
            {
                firstTry = false;
            }

        }
        while (movesPrevious != movesCurrent || outBoundTry > 0);

        /**
		* if outbound is true we find out the moves using the max health of enemy and half average damage
		*/
        if (outbound)
        {
            // For an outbound result, the move count is total health over the last known damage,
            // rounded up.
            movesCurrent = Mathf.CeilToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / heroDamagePrevious);
            moveInfo.averageDamage = heroDamagePrevious;


        }
        else
        {
            moveInfo.averageDamage = heroDamageCurrent;

        }

        moveInfo.moves = movesCurrent;



        /*
        |
        | .... Winning chances manipulation of difficulty index
        |
        */

        float variedendPointDiff = heroDamageCurrent * CalculateEndPointMultiplier();

        // displayMoves is the move estimate at the difficulty-scaled damage. It is shown in the
        // debug UI and is separate from the moves used by the curves. The exact 0.5 comparison
        // relies on the clamped value landing exactly on 0.5.
        if (currentWinningChance == 0.5f)
        {// Very straightforward
            moveInfo.displayMoves = movesCurrent;
        }
        else if (currentWinningChance < 0.5f)
        {// Got to think
            movesInfo[0] = Mathf.FloorToInt(enemyHealth[enemyCombination[0]] / variedendPointDiff);
            movesInfo[1] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]]) / variedendPointDiff);
            movesInfo[2] = Mathf.FloorToInt((enemyHealth[enemyCombination[0]] + enemyHealth[enemyCombination[1]] + enemyHealth[enemyCombination[2]]) / variedendPointDiff);

            List<float> totalEnemyDamage = new List<float>();
            for (int i = 0; i < movesInfo[2]; i++)
            {
                float previousValue = 0;
                if (i > 0)
                {
                    previousValue = totalEnemyDamage[i - 1];
                }
                if (i < movesInfo[0])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[enemyCombination[0]] + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
                }
                else if (i < movesInfo[1])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[enemyCombination[1]] + enemyDamage[enemyCombination[2]]);
                }
                else if (i < movesInfo[2])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[enemyCombination[2]]);
                }
            }

			float enemyTotalHealth = enemyHealth [0] + enemyHealth [1] + enemyHealth [2];
            float heroMaxHealth = -1;

            heroMaxHealth = CalculateHeroHealthForCurrentWave();
            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
                if (totalEnemyDamage[i] > heroMaxHealth)
                {
                    moveInfo.displayMoves = i + 1;
                    break;
                }
                if (i == totalEnemyDamage.Count - 1)
                {
                    moveInfo.displayMoves = Mathf.CeilToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / variedendPointDiff);
                }
            }
        }
        else if (currentWinningChance > 0.5f)
        {// Very straightforward
            moveInfo.displayMoves = Mathf.CeilToInt((enemyHealth[0] + enemyHealth[1] + enemyHealth[2]) / variedendPointDiff);
        }

        return moveInfo;
    }

    /// <summary>
    /// The mage variant assumes all enemies are damaged at once. Enemies are sorted by health
    /// (bubble sort on three items), so each dies after its own health over the damage, and the
    /// healthiest enemy sets the total move count.
    /// </summary>
    TotalMovesInfo CalculateMovesForMage(float[] enemyHealth, float[] enemyDamage, int[] enemyCombination)
    {
        Debug.Log("CalculateMovesForMage Start");
        float temp = 0;
        int tempIndex = 0;

        // The sort rewrites the caller's arrays in place, including the enemy order, so later
        // permutations in CalculateAllMoves start from sorted health. All six stored combinations
        // then record the same sorted order.
        for (int i = 0; i < enemyHealth.Length - 1; i++)
        {
            for (int j = 0; j < enemyHealth.Length - 1 - i; j++)
            {
                if (enemyHealth[j] > enemyHealth[j + 1])
                {
                    temp = enemyHealth[j];
                    enemyHealth[j] = enemyHealth[j + 1];
                    enemyHealth[j + 1] = temp;

                    temp = enemyDamage[j];
                    enemyDamage[j] = enemyDamage[j + 1];
                    enemyDamage[j + 1] = temp;

                    tempIndex = enemyCombination[j];
                    enemyCombination[j] = enemyCombination[j + 1];
                    enemyCombination[j + 1] = tempIndex;
                }
            }
        }

        Debug.Log("enemyHealth[0] = " + enemyHealth[0] + "enemyDamage[0] = " + enemyDamage[0] + "enemyCombination[0] = " + enemyCombination[0]);
        Debug.Log("enemyHealth[1] = " + enemyHealth[1] + "enemyDamage[1] = " + enemyDamage[1] + "enemyCombination[1] = " + enemyCombination[1]);
        Debug.Log("enemyHealth[2] = " + enemyHealth[2] + "enemyDamage[2] = " + enemyDamage[2] + "enemyCombination[2] = " + enemyCombination[2]);

        float endPointPowerup = GameDirector.instance.gameConstants.POWERUP_CHANCE;
        float heroDamageCurrent = hero.heroModel.baseDamage * endPointPowerup;
        int movesCurrent = Mathf.FloorToInt(Mathf.Max(enemyHealth) / heroDamageCurrent);
        int movesPrevious = movesCurrent;
        float heroDamagePrevious = heroDamageCurrent;
        int outBoundTry = 0;
        bool firstTry = true;
        bool outbound = false;
        int[] movesInfo = new int[3];
        TotalMovesInfo moveInfo = new TotalMovesInfo();
        moveInfo.SetEnemyCombination(enemyCombination);

        /**
			* The basic idea of below algorithm is to progressively increase the
			* damage output of the hero and record the number of moves required at each level and stop when number of 
			* moves required decreases by a number.
			*
			* For Example, if at average hero damage 15 the required number of moves are 7
			* then at average hero damage 15.006 (which is 15 + 0.006) number of moves
			* reduces to 6 which means 0.006 is the requirement for next level.
			*
			* Since average damages considered in this example are in staggered we consider
			* a high precision value of average damage.
			* 
			* The below algorithm follows the variation of average damage in powers of 2 and keeps
			* on increasing it until it doesnot find a target. Just to add to the example before 15 
			* there might have been 
			* 	20
			* 	-
			* 	10 (when it found minimum moves could be 8)
			*   -
			*  7.5 (when it found minimum moves could be 9)
			*  
			* From the above example we could see that average damage increments or decrement
			* as powers of 2 to the value found at step before which means that final value synthesized 
			* will have high precision.
			*/
        do
        {
            /**
				* divided total health of all enemy in each combination so that we are making a running total
				*/
            movesInfo[0] = Mathf.FloorToInt(enemyHealth[0] / heroDamageCurrent);
            movesInfo[1] = Mathf.FloorToInt(enemyHealth[1] / heroDamageCurrent);
            movesInfo[2] = Mathf.FloorToInt((enemyHealth[2] / heroDamageCurrent));

            Debug.Log("moves[0] " + movesInfo[0] + " moves[1] " + movesInfo[1] + " moves[2] " + movesInfo[2]);

            List<float> totalEnemyDamage = new List<float>();

            /**
				* here we add the damage taken at each move
				* to previous move till we reach the required moves to kill all the enemies
				* 
				*/
            for (int i = 0; i < movesInfo[2]; i++)
            {
                float previousValue = 0;
                if (i > 0)
                {
                    previousValue = totalEnemyDamage[i - 1];
                }
                if (i < movesInfo[0])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[0] + enemyDamage[1] + enemyDamage[2]);
                }
                else if (i < movesInfo[1])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[1] + enemyDamage[2]);
                }
                else if (i < movesInfo[2])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[2]);
                }
            }

            Debug.Log("totalEnemyDamage = " + totalEnemyDamage);
            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
                Debug.Log("totalEnemyDamage[" + i + "] = " + totalEnemyDamage[i] + "\n");
            }

            /**
				* we find our	highestHealth required
				* to calculate average damage required per level
				*/
            float highestHealth = enemyHealth[2];
            List<float> averageDamagePerMove = new List<float>();
            averageDamagePerMove.Clear();
            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
                averageDamagePerMove.Add(highestHealth / (i + 1));
            }

            /**
				* here we start to find out if the current hero damage is enough to survive the number of moves
				* that the average damage has derived to
				* if it is able to survive for the moves that were ascertained as possible we move to next step
				* other wise we reduce the moves count by one and continue finding out if current damage will
				* to survive for those number of moves
				* if no number of reduced moves we can find out , we mark this for an outbound calculation 
				* which means that it will show this combination as losing combination.
				*/
            float heroMaxHealth = -1;

            heroMaxHealth = CalculateHeroHealthForCurrentWave();

            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
                if (totalEnemyDamage[i] > heroMaxHealth)
                {
                    heroDamagePrevious = heroDamageCurrent;
                    movesPrevious = movesCurrent;
                    movesCurrent = i + 1;
                    heroDamageCurrent = averageDamagePerMove[i];
                    outBoundTry = 0;
                    outbound = false;

                    break;
                }
                if (i == totalEnemyDamage.Count - 1)
                {
                    outbound = true;
                    if (GameDirector.instance.gameConstants.DEBUG)
                        Debug.Log("Outbound got true");
                    outBoundTry += 1;
                }
            }

            /**
				* if outbound is true it means that no way we can survive the given situation that 
				* without fail ensures our victory so we move to last attempt trying with the average and maximum damage at half
				* so that we can calculate the damage needed to make sure that victory is guaranteed and average moves taken would be rendered.
				* 
				* this ensures we are able to give the outbound result. if outbound is false
				* we move to next step where we continuously seek to increment the current damage
				* 
				*/
            if (outbound)
            {
                if (firstTry || outBoundTry >= GameDirector.instance.gameConstants.MAX_OUTBOUND_TRIES)
                {
                    moveInfo.isOutbound = true;
                    firstTry = false;
                    break;
                }
                else
                {
                    firstTry = false;
                    heroDamageCurrent = (heroDamageCurrent + heroDamagePrevious) / 2;
                }
            }
            else
            {
                firstTry = false;
                if (GameDirector.instance.gameConstants.DEBUG)
                    Debug.Log("Condtion of while loop --> prevMoves = " + movesPrevious + " currentMoves = " + movesCurrent);
            }

        }
        while (movesPrevious != movesCurrent || outBoundTry > 0);

        /**
			* if outbound is true we find out the moves using the max health of enemy and half average damage
			*/
        if (outbound)
        {
            movesCurrent = Mathf.CeilToInt(enemyHealth[2] / heroDamagePrevious);
            moveInfo.averageDamage = heroDamagePrevious;
        }
        else
        {
            moveInfo.averageDamage = heroDamageCurrent;

        }

        moveInfo.moves = movesCurrent;



        /*
        |
        | .... Winning chances manipulation of difficulty index
        |
        */

        float variedendPointDiff = heroDamageCurrent * CalculateEndPointMultiplier();

        if (currentWinningChance == 0.5f)
        {// Very straightforward
            moveInfo.displayMoves = movesCurrent;
        }
        else if (currentWinningChance < 0.5f)
        {// Got to think
            movesInfo[0] = Mathf.FloorToInt(enemyHealth[0] / variedendPointDiff);
            movesInfo[1] = Mathf.FloorToInt(enemyHealth[1] / variedendPointDiff);
            movesInfo[2] = Mathf.FloorToInt((enemyHealth[2] / variedendPointDiff));

            List<float> totalEnemyDamage = new List<float>();
            for (int i = 0; i < movesInfo[2]; i++)
            {
                float previousValue = 0;
                if (i > 0)
                {
                    previousValue = totalEnemyDamage[i - 1];
                }
                if (i < movesInfo[0])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[0] + enemyDamage[1] + enemyDamage[2]);
                }
                else if (i < movesInfo[1])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[1] + enemyDamage[2]);
                }
                else if (i < movesInfo[2])
                {
                    totalEnemyDamage.Add(previousValue + enemyDamage[2]);
                }
            }

            float highestTotalHealth = enemyHealth[2];
            float heroMaxHealth = -1;

            heroMaxHealth = CalculateHeroHealthForCurrentWave();
            for (int i = 0; i < totalEnemyDamage.Count; i++)
            {
                if (totalEnemyDamage[i] > heroMaxHealth)
                {
                    moveInfo.displayMoves = i + 1;
                    break;
                }
                if (i == totalEnemyDamage.Count - 1)
                {
                    moveInfo.displayMoves = Mathf.CeilToInt((enemyHealth[2]) / variedendPointDiff);
                }
            }
        }
        else if (currentWinningChance > 0.5f)
        {// Very straightforward
            moveInfo.displayMoves = Mathf.CeilToInt((enemyHealth[2]) / variedendPointDiff);
        }

        return moveInfo;
    }

    /// <summary>
    /// Swaps arr[index] with the next element, wrapping around. The value goes through a float
    /// temporary and is cast back, which holds exactly for small indices.
    /// </summary>
    void Swap(int[] arr, int index)
    {
        float temp = arr[index % arr.Length];
        arr[index % arr.Length] = arr[(index + 1) % arr.Length];
        arr[(index + 1) % arr.Length] = (int)temp;
    }

    /// <summary>
    /// Splits the hero's current health across the remaining waves by their share of effective
    /// enemy health. Example: the remaining waves total 100 effective health, 40 of it in this
    /// wave, and the hero has 50 health, so this wave may cost 20 health. Effective health divides
    /// raw health by the hero/enemy type multiplier.
    /// </summary>
    float CalculateHeroHealthForCurrentWave()
    {
        CombatManager combatManager = GameDirector.instance.GetManager().combatManager;

        float currentHealth = 0;
        float total = 0;
        for (int i = combatManager.CurrentWaveIndex; i < combatManager.LevelWaves.Count; i++)
        {
            float enemyTotalHealth = 0f;
            for (int j = 0; j < combatManager.LevelWaves[i].Enemies.Count; j++)
            {
                enemyTotalHealth += combatManager.LevelWaves[i].Enemies[j].enemyModel.totalHealth / GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)combatManager.Hero.heroModel.heroType, (int)combatManager.LevelWaves[i].Enemies[j].enemyModel.enemyType];
            }

            if (i == combatManager.CurrentWaveIndex)
            {
                currentHealth = enemyTotalHealth;
            }
            total += enemyTotalHealth;
        }

        float normalizedValue = currentHealth / total;
        return combatManager.Hero.currentHealth * normalizedValue;
    }


    /**
	* find total moves info where after finding playfield layout current infomation on move
	* generated corresponding enemy combination is required
	* 
	* we find all enemy combination here that can be made current by looking at enemy index thats to be hit and previous enemies cubes hit
	* 
	*/
    TotalMovesInfo FindCurrentMoveInfo(int[] currentEnemyCombination, int currentEnemyCombinationIndex)
    {
        TotalMovesInfo tempMoveInfo = new TotalMovesInfo();
        List<TotalMovesInfo> foundInfo = new List<TotalMovesInfo>();

        foreach (TotalMovesInfo moveInfo in allMovesInfo)
        {
            int[] foundCombination = moveInfo.GetEnemyCombination();
            if (currentEnemyCombinationIndex == 0)
            {
                if (foundCombination[0] == currentEnemyCombination[0])
                {
                    foundInfo.Add(moveInfo);
                }
            }
            else if (currentEnemyCombinationIndex == 1)
            {
                if (foundCombination[0] == currentEnemyCombination[0] && foundCombination[1] == currentEnemyCombination[1])
                {
                    foundInfo.Add(moveInfo);
                }
            }
            else
            {
                if (foundCombination[0] == currentEnemyCombination[0] && foundCombination[1] == currentEnemyCombination[1] && foundCombination[2] == currentEnemyCombination[2])
                {
                    foundInfo.Add(moveInfo);
                }
            }
        }

        // Of the candidates sharing the prefix, only the first two are compared, and the one with
        // more moves wins; ties take the second. No match returns an empty TotalMovesInfo with
        // zero moves.
        if (foundInfo.Count > 1)
        {
            if (foundInfo[0].moves > foundInfo[1].moves)
            {
                tempMoveInfo = foundInfo[0];
            }
            else
            {
                tempMoveInfo = foundInfo[1];
            }
        }
        else if (foundInfo.Count == 1)
        {
            tempMoveInfo = foundInfo[0];
        }

        return tempMoveInfo;
    }

    /// <summary>
    /// The rank is the position of the combination's move count in the deduplicated sorted list, or
    /// -1 if it is absent.
    /// </summary>
    int rankOfComboMoves(int moves)
    {
        int rank = 0;

        foreach (TotalMovesInfo move in sortedMovesInfo)
        {
            if (move.moves == moves)
            {
                return rank;
            }
            ++rank;
        }

        return -1;
    }

    /// <summary>
    /// Spreads the level's deviation from 0.5 across waves in proportion to effective health.
    /// Example with two waves, winningChance 0.3, and health 40 and 60: wave 0 gets
    /// (0.3-0.5)*0.4+0.5 = 0.42, and the last wave gets the full 0.3. With three waves, wave 0 is
    /// always neutral. Other wave counts leave currentWinningChance unchanged.
    /// </summary>
    void ManipulateWinningChanceBasedOnWave()
    {
        CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
        int currentWave = combatManager.CurrentWaveIndex;
        int totalWaves = combatManager.LevelWaves.Count;

        if (totalWaves == 1)
        {
            currentWinningChance = winningChance;
        }
        else if (totalWaves == 2)
        {
            if (combatManager.CurrentWaveIndex == 0)
            {
                float wave0HealthComponent = combatManager.SumAllEnemiesEffectiveTotalHealth(0, (int)combatManager.Hero.heroModel.heroType);
                float wave1HealthComponent = combatManager.SumAllEnemiesEffectiveTotalHealth(1, (int)combatManager.Hero.heroModel.heroType);
                currentWinningChance = (winningChance - 0.5f) * (wave0HealthComponent / (wave0HealthComponent + wave1HealthComponent)) + 0.5f;
            }
            else if (combatManager.CurrentWaveIndex == 1)
            {
                currentWinningChance = winningChance;
            }
        }
        else if (totalWaves == 3)
        {
            if (currentWave == 0)
            {
                currentWinningChance = 0.5f;
            }
            else if (currentWave == 1)
            {
                float wave1HealthComponent = combatManager.SumAllEnemiesEffectiveTotalHealth(1, (int)combatManager.Hero.heroModel.heroType);
                float wave2HealthComponent = combatManager.SumAllEnemiesEffectiveTotalHealth(2, (int)combatManager.Hero.heroModel.heroType);
                currentWinningChance = (winningChance - 0.5f) * (wave1HealthComponent / (wave1HealthComponent + wave2HealthComponent)) + 0.5f;
            }
            else if (currentWave == 2)
            {
                currentWinningChance = winningChance;
            }
        }

        // ONo on the final wave overrides both chances with the balancing knob's value, so the
        // following curves and penalties start from that value.
        if (combatManager.CurrentWaveIndex == combatManager.LevelWaves.Count - 1 && combatManager.ONo == true)
        {
            currentWinningChance = GameDirector.instance.networkManager.metaManager.BalancingKnobs.ONoDifficultyIndex;
            winningChance = currentWinningChance;
            Debug.Log("Setting ONo Winning Chance " + currentWinningChance);
        }
    }

    public void MakeLinearManagingCurves()
    {
        Debug.Log("MakeLinearManagingCurves Started");
        testTotalDamages = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];
        testAverageDamages = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];

        // create instances
        toFollowCurve = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];

        upperCurve = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];

        lowerCurve = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];

        int[] enemyCombination = new int[3];
        enemyCombination[0] = 0;
        enemyCombination[1] = 1;
        enemyCombination[2] = 2;

        /*
        |
        | .... Linear Interpolation of Curves
        |
        */

        // manipulating winning chance
        ManipulateWinningChanceBasedOnWave();

        // getting moves ready
        CalculateAllMoves();

        // sorting moves
        CalculateSortedMoves();

        // The starting curve assumes enemy 0 is attacked first. CheckAndUpdateCurves replaces it
        // once the player picks a target.
        currentMoveInfo = FindCurrentMoveInfo(enemyCombination, 0);

        // selected combo chance manipulation
        int rank = rankOfComboMoves(currentMoveInfo.moves);
        // Each call compares with the previous rank, so only a change in combo quality adjusts the
        // chance. A rank of -1 from a failed lookup also counts as a change.
        int rankDifference = rank - previousComboRank;
        previousComboRank = rank;
        SelectedComboChanceManipulation(rankDifference);

        // calculating required damage variation
        float variedendPoint = CalculateEndPointMultiplier();

        testEndPoint = variedendPoint;

        // The target slope is the damage per move that would finish the chosen combination, scaled
        // by difficulty.
        float perMoveTotalDamage = (currentMoveInfo.averageDamage * variedendPoint);
        Debug.Log("perMoveTotalDamage * totalMovesCurrent.moves = " + perMoveTotalDamage * currentMoveInfo.moves + " endPoint " + variedendPoint + " currentWinningChance " + currentWinningChance);

        // The band half-width is a percentage of the wave's remaining health.
        // InitialScoreVariationPercent grows with winningChance (5 + 8*wc), so easier levels get
        // wider tolerance.
        float initialYRange = combatManager.SumAllEnemiesCurrentHealth(combatManager.CurrentWaveIndex) * InitialScoreVariationPercent / 100f;

        for (int i = 0; i < GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE; i++)
        {
            toFollowCurve[i] = perMoveTotalDamage * (i + 1);
            upperCurve[i] = (perMoveTotalDamage * (i + 1)) + initialYRange;
            lowerCurve[i] = (perMoveTotalDamage * (i + 1)) - initialYRange;

            // Clamped so the lower bound never asks for negative cumulative damage in the early
            // slots.
            if (lowerCurve[i] < 0f)
            {
                lowerCurve[i] = 0f;
            }
        }

        for (int i = 0; i < GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE; i++)
        {
            float progressFactor = 0f;
            if (i > 0)
            {
                // The band narrows linearly and reaches zero width at the last planned move.
                // Example: with moves 5, slot 4 gives factor 1, so upper and lower both equal the
                // target.
                progressFactor = (float)(i) / (float)(currentMoveInfo.moves - 1);
            }
            else
            {
                progressFactor = 0f;
            }

            float captureYRange = initialYRange * progressFactor;
            if (i < currentMoveInfo.moves)
            {
                upperCurve[i] -= captureYRange;
                lowerCurve[i] += captureYRange;
            }
            else
            {
                upperCurve[i] = toFollowCurve[i];
                lowerCurve[i] = toFollowCurve[i];
            }
        }

        if (combatManager.LevelWaves.Count - 1 == combatManager.CurrentWaveIndex && combatManager.ONo == true)
        {
            toFollowCurve.CopyTo(upperCurve, 0);
            Debug.Log("Setting ONo upperCurve");
        }
    }

    /// <summary>
    /// Maps the winning chance to a scale on the target damage: 1 at 0.5, linear up to 2 at 1.0,
    /// and down to 0.5 at 0.0. Example: 0.75 gives 1.5, and 0.3 gives 0.8.
    /// </summary>
    float CalculateEndPointMultiplier()
    {
        // first case
        float endPoint = 0;
        if (currentWinningChance > 0.5f)
        {
            endPoint = ((currentWinningChance - 0.5f) * 2) + 1;
        }
        else
        {
            endPoint = 1 - ((0.5f - currentWinningChance));
        }

        // variation
        endPoint += ActualFinalScoreVariationPercent * endPoint;

        Debug.Log("VariedendPoint " + endPoint + " & currentWinningChance " + currentWinningChance);

        return endPoint;
    }

    public void UpdateCurves(int SelectedEnemyIndex)
    {
        /*
        |
        | .... Resetting enemy history
        |
        */
        int historyCount = 0;
        int[] historyInfo = new int[3];
        // Entries of -1 and -2 in the dying history are skipped. The remaining entries, in order,
        // are the enemies already killed this wave, at most three.
        for (int i = 0; i < combatManager.enemyDyingHistory.Length; i++)
        {
            if (combatManager.enemyDyingHistory[i] != -2 && combatManager.enemyDyingHistory[i] != -1)
            {
                historyInfo[historyCount] = combatManager.enemyDyingHistory[i];
                ++historyCount;
            }
        }

        int[] enemyCombination = new int[3];
        for (int i = 0; i < historyCount; i++)
        {
            enemyCombination[i] = historyInfo[i];
        }
        // Once fewer than three enemies have died, the enemy the player is aiming at becomes the
        // next slot of the combination prefix used for lookup.
        if (historyCount < 3)
        {
            enemyCombination[historyCount] = SelectedEnemyIndex;
        }

        TotalMovesInfo totalMovesCurrent = FindCurrentMoveInfo(enemyCombination, historyCount);

        // selected combo chance manipulation
        int rank = rankOfComboMoves(totalMovesCurrent.moves);
        int rankDifference = rank - previousComboRank;
        previousComboRank = rank;
        SelectedComboChanceManipulation(rankDifference);

        // calculating required damage variation
        float variedendPoint = CalculateEndPointMultiplier();

        float perMoveTotalDamage = (totalMovesCurrent.averageDamage * variedendPoint);
        Debug.Log("perMoveTotalDamage * totalMovesCurrent.moves = " + perMoveTotalDamage * currentMoveInfo.moves + " endPoint " + variedendPoint + " currentWinningChance " + currentWinningChance);
        float endPointScore = perMoveTotalDamage * totalMovesCurrent.moves;

        // currentCurve[metaMoves-1] is the player's cumulative damage after the last recorded
        // move. metaMoves must be at least 1 here, which CheckAndUpdateCurves guarantees.
        float currentPlayerScore = currentCurve[metaMoves - 1];
        float extraScoreRequired = endPointScore - currentPlayerScore;
        // This is the remaining budget of moves for the combination. At zero, the division above
        // yields infinity or NaN, which the check below replaces.
        float extraMovesAvailable = totalMovesCurrent.moves - metaMoves;
        float newAverageDamageSlope = extraScoreRequired / extraMovesAvailable;

        // The player has used as many moves as the combination allows or more, so the plain
        // per-move target slope is used instead of a catch-up slope.
        if (extraMovesAvailable <= 0)
        {// This means that our current combination is over qualified
            newAverageDamageSlope = perMoveTotalDamage;
        }

        float initialYRange = combatManager.SumAllEnemiesCurrentHealth(combatManager.CurrentWaveIndex) * InitialScoreVariationPercent / 100f;

        Debug.Log("endPointScore" + endPointScore + "   MetaMvies" + metaMoves + "   Current score" + currentPlayerScore + "    difscore" + extraScoreRequired + " totalMovesCurrent.averageDamage " + totalMovesCurrent.averageDamage + " totalMovesCurrent.moves " + totalMovesCurrent.moves);
        // Only slots from the current move onward are rebuilt. Earlier slots keep their history,
        // so the new target line starts from the player's actual total rather than from zero.
        for (int i = metaMoves; i < GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE; i++)
        {
            if (i == metaMoves)
            {
                toFollowCurve[i] = newAverageDamageSlope + currentCurve[i - 1];
                Debug.Log("newAverageDamageSlope " + newAverageDamageSlope + "currentCurve[i - 1]" + currentCurve[i - 1]);
            }
            else
            {
                toFollowCurve[i] = newAverageDamageSlope + toFollowCurve[i - 1];
                Debug.Log("newAverageDamageSlope " + newAverageDamageSlope + "toFollowCurve[i - 1]" + toFollowCurve[i - 1]);

            }
            upperCurve[i] = toFollowCurve[i] + initialYRange;
            lowerCurve[i] = toFollowCurve[i] - initialYRange;

            if (lowerCurve[i] < 0f)
            {
                lowerCurve[i] = 0f;
            }
        }

        for (int i = metaMoves; i < GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE; i++)
        {
            // progress check
            float progressFactor = 0;
            if (i > 0)
            {
                // Convergence still uses currentMoveInfo.moves, the combination chosen at the
                // start of the wave, even though the target uses totalMovesCurrent. With moves of
                // 1 the divisor is 0 and the factor becomes infinite for i above 0.
                progressFactor = (float)(i) / (float)(currentMoveInfo.moves - 1);
            }
            else
            {
                progressFactor = 0;
            }

            // create convergence effect
            float captureYRange = initialYRange * progressFactor;
            // Past the planned move count the band collapses onto the target, so any deviation is
            // corrected at full strength.
            if (i < currentMoveInfo.moves)
            {
                upperCurve[i] -= captureYRange;
                lowerCurve[i] += captureYRange;
            }
            else
            {
                upperCurve[i] = toFollowCurve[i];
                lowerCurve[i] = toFollowCurve[i];
            }
        }
        if (combatManager.LevelWaves.Count - 1 == combatManager.CurrentWaveIndex && combatManager.ONo == true)
        {
            toFollowCurve.CopyTo(upperCurve, 0);
            Debug.Log("Setting ONo upperCurve");
        }
    }

    public void CheckAndUpdateCurves(int SelectedEnemyIndex)
    {
        // Curves are rebuilt only on a move that killed an enemy, since only then does the
        // combination prefix change. Other moves keep the existing curves.
        if (metaMoves > 0)
        {
            // Moves past the history's length recorded no death.
            if (metaMoves <= combatManager.enemyDyingHistory.Length && combatManager.enemyDyingHistory[metaMoves - 1] != -2 && combatManager.enemyDyingHistory[metaMoves - 1] != -1)
            {
                UpdateCurves(SelectedEnemyIndex);
            }
        }
        else
        {
            // On the first move of the wave, the combination is rebuilt from the selected enemy
            // alone, and the curves start again from zero.
            int[] currentEnemyCombination = new int[3];
            currentEnemyCombination[0] = SelectedEnemyIndex;
            currentMoveInfo = FindCurrentMoveInfo(currentEnemyCombination, 0);

            // selected combo chance manipulation
            int rank = rankOfComboMoves(currentMoveInfo.moves);
            int rankDifference = rank - previousComboRank;
            previousComboRank = rank;
            SelectedComboChanceManipulation(rankDifference);

            // calculating required damage variation
            float variedendPoint = CalculateEndPointMultiplier();

            float perMoveTotalDamage = (currentMoveInfo.averageDamage * variedendPoint);
            Debug.Log("perMoveTotalDamage * totalMovesCurrent.moves = " + perMoveTotalDamage * currentMoveInfo.moves + " endPoint " + variedendPoint + " currentWinningChance " + currentWinningChance);

            float initialYRange = combatManager.SumAllEnemiesCurrentHealth(combatManager.CurrentWaveIndex) * InitialScoreVariationPercent / 100f;

            for (int i = 0; i < GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE; i++)
            {
                toFollowCurve[i] = perMoveTotalDamage * (i + 1);
                upperCurve[i] = (perMoveTotalDamage * (i + 1)) + initialYRange;
                lowerCurve[i] = (perMoveTotalDamage * (i + 1)) - initialYRange;

                if (lowerCurve[i] < 0f)
                {
                    lowerCurve[i] = 0f;
                }
            }

            for (int i = 0; i < GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE; i++)
            {
                float progressFactor = 0f;
                if (i > 0)
                {
                    progressFactor = (float)(i) / (float)(currentMoveInfo.moves - 1);
                }
                else
                {
                    progressFactor = 0f;
                }

                float captureYRange = initialYRange * progressFactor;
                if (i < currentMoveInfo.moves)
                {
                    upperCurve[i] -= captureYRange;
                    lowerCurve[i] += captureYRange;
                }
                else
                {
                    upperCurve[i] = toFollowCurve[i];
                    lowerCurve[i] = toFollowCurve[i];
                }
            }
        }
        // For the ONo final wave, the upper bound is the target itself, so any move reaching the
        // target triggers the -1 branch in UpdateProbabilityOfMatches.
        if (combatManager.LevelWaves.Count - 1 == combatManager.CurrentWaveIndex && combatManager.ONo == true)
        {
            toFollowCurve.CopyTo(upperCurve, 0);
            Debug.Log("Setting ONo upperCurve");
        }
    }

    public void UpdateCurrentCurveAndMoves(float damage)
    {
        // The array is created lazily because WaveComplete may not have run before the first
        // damage is recorded.
        if (currentCurve == null || currentCurve.Length == 0)
        {
            currentCurve = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];
        }

        // Damage beyond MAX_CURVE_ARRAY_SIZE moves is not stored, but the counters still advance;
        // the reads at metaMoves stop at the arrays' end.
        if (metaMoves < currentCurve.Length)
        {
            if (metaMoves - 1 >= 0)
            {
                // currentCurve is cumulative. Example: damages 10, 15, 5 give 10, 25, 30.
                currentCurve[metaMoves] = damage + currentCurve[metaMoves - 1];
            }
            else
            {
                currentCurve[metaMoves] = damage;
            }
        }

        metaMoves += 1;
        moves += 1;
    }

    public void WaveComplete()
    {
        // metaMoves counts moves within the wave, while moves keeps counting across the whole
        // level for the debug display.
        metaMoves = 0;
        currentCurve = new float[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];
    }

    public void UpdateProbabilityOfMatches()
    {
        // Progress through the wave as a percent of the chosen combination's move count; metaMoves
        // was already incremented for the current move, hence the minus one. Example: metaMoves 7,
        // moves 8 gives 75, which unlocks the OYeah branch below.
        float percentCompletion = (float)(metaMoves - 1) / (float)(currentMoveInfo.moves);
        percentCompletion *= 100f;

        float probability = 0f;

        // When OYeah is set and three quarters of the moves are spent, the result becomes all or
        // nothing: 0 once the pending damage already exceeds the wave's remaining effective
        // health, otherwise 1. The return skips the final clamp.
        if (percentCompletion >= 75f && GameDirector.instance.GetManager().combatManager.OYeah)
        {
            if (GameDirector.instance.GetManager().totalDamage > combatManager.SumAllEnemiesEffectiveCurrentHealth(combatManager.CurrentWaveIndex, (int)combatManager.Hero.heroModel.heroType))
            {
                currentProbabilty = 0f;
                Debug.Log("Gonna finish O yeah with currentProbabilty = 0.0f");
            }
            else
            {
                currentProbabilty = 1f;
                Debug.Log("Gonna finish O yeah with currentProbabilty = 1.0f");
            }
            return;
        }
        else if (metaMoves > 0 && metaMoves < toFollowCurve.Length)
        {
            // The player's running total plus this move's pending damage is compared with the
            // target for the next slot. Below it, the probability is pushed upward, above it
            // downward, and an exact match leaves it at 0. Past the curves' last slot the board
            // stays random.
            if (currentCurve[metaMoves - 1] + GameDirector.instance.GetManager().totalDamage < toFollowCurve[metaMoves])
            {
                // On the final wave with ONo set, once the board's special pegs and a cascade
                // could carry the total past the target, the probability is pinned at -1 so the
                // player is never helped past the target curve.
                if (combatManager.LevelWaves.Count - 1 == combatManager.CurrentWaveIndex && combatManager.ONo == true &&
                    currentCurve[metaMoves - 1] + GetDamageForCurrentSpecialPegsOnBoard() + GameDirector.instance.GetManager().totalDamage * (1f + hero.damageCascade[3]) > toFollowCurve[metaMoves])
                {
                    Debug.Log("Setting ONo currentProbabilty = -1f");
                    currentProbabilty = -1;
                    return;
                }
                else if (currentCurve[metaMoves - 1] + GetDamageForCurrentSpecialPegsOnBoard() + GameDirector.instance.GetManager().totalDamage * (1f + hero.damageCascade[3]) > upperCurve[metaMoves])
                {
                    Debug.Log("Setting NormalCase currentProbabilty = -1f");
                    currentProbabilty = -1;
                    return;
                }
                else
                {
                    // The distance from the target to the lower bound scales the shortfall into a
                    // 0..1 range. Near the end of the wave the band has converged to zero width,
                    // so a width under 1 is replaced with 0.1 to avoid dividing by zero. The
                    // shortfall then becomes large and the final clamp caps it at 1.
                    float bandWidth = toFollowCurve[metaMoves] - lowerCurve[metaMoves];
                    if (bandWidth < 1)
                    {
                        bandWidth = 0.1f;
                    }
                    // Example: target 100, lower 80, current plus pending 90 gives (100-90)/20 =
                    // 0.5.
                    probability = (toFollowCurve[metaMoves] - (currentCurve[metaMoves - 1] + GameDirector.instance.GetManager().totalDamage)) / bandWidth;

                    // Early in the wave, small corrections below RandomnessThreshold are dropped
                    // so the board stays random. Both thresholds are inspector values.
                    if (percentCompletion <= RandomnessThresholdMovesPercent && probability < RandomnessThreshold)
                    {
                        probability = 0;
                    }
                }
            }
            else if (currentCurve[metaMoves - 1] + GameDirector.instance.GetManager().totalDamage > toFollowCurve[metaMoves])
            {
                if (combatManager.LevelWaves.Count - 1 == combatManager.CurrentWaveIndex && combatManager.ONo == true)
                {
                    Debug.Log("Setting ONo currentProbabilty = -1f");
                    currentProbabilty = -1;
                    return;
                }
                else if (currentCurve[metaMoves - 1] + GetDamageForCurrentSpecialPegsOnBoard() + GameDirector.instance.GetManager().totalDamage * (1f + hero.damageCascade[3]) > upperCurve[metaMoves])
                {
                    Debug.Log("Setting NormalCase currentProbabilty = -1f");
                    currentProbabilty = -1;
                    return;
                }
                else
                {
                    // The band above the target normalises the overshoot, mirroring the shortfall
                    // case. The negation below turns it into a downward push. The threshold check
                    // runs on the positive magnitude, before the sign flips.
                    float bandWidth = upperCurve[metaMoves] - toFollowCurve[metaMoves];
                    if (bandWidth < 1)
                    {
                        bandWidth = 0.1f;
                    }
                    probability = (currentCurve[metaMoves - 1] + GameDirector.instance.GetManager().totalDamage - toFollowCurve[metaMoves]) / bandWidth;

                    if (percentCompletion <= RandomnessThresholdMovesPercent && probability < RandomnessThreshold)
                    {
                        probability = 0;
                    }

                    probability *= -1;
                }
            }
            else
            {
                // An exact match with the target on the ONo final wave still pushes fully
                // downward. This case falls through to the clamp instead of returning.
                if (combatManager.LevelWaves.Count - 1 == combatManager.CurrentWaveIndex && combatManager.ONo == true)
                {
                    Debug.Log("Setting ONo currentProbabilty = -1f");
                    probability = -1;
                }
                else
                {
                    probability = 0;
                }
            }
        }

        Debug.Log("Probability is going to clamped = " + probability);
        // -1 to 1 is the output range: positive favours matches, negative suppresses them.
        currentProbabilty = Mathf.Clamp(probability, -1, 1);
    }

    float GetDamageForCurrentSpecialPegsOnBoard()
    {
        int[] specialPegs = ColumnsManager.instance.GetSpecialPegsCountArray();

        float horizontalSpecialPegDamage = specialPegs[1] * 6 * (combatManager.Hero.heroModel.baseDamage - combatManager.Hero.heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() / 2f) / 3f;
        float verticalSpecialPegDamage = specialPegs[2] * 7 * (combatManager.Hero.heroModel.baseDamage - combatManager.Hero.heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() / 2f) / 3f;
        float blastSpecialPegDamage = specialPegs[3] * 9 * (combatManager.Hero.heroModel.baseDamage - combatManager.Hero.heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() / 2f) / 3f;
        float universalSpecialPegDamage = specialPegs[4] * 8 * (combatManager.Hero.heroModel.baseDamage - combatManager.Hero.heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() / 2f) / 3f;

        Debug.Log("HorizontalSpecialPegsDamage " + horizontalSpecialPegDamage + " VerticalSpecialPegsDamage " + verticalSpecialPegDamage + " BlastSpecialPegsDamage " + blastSpecialPegDamage + " UniversalSpecialPegsDamage " + universalSpecialPegDamage);
        return horizontalSpecialPegDamage + verticalSpecialPegDamage + blastSpecialPegDamage + universalSpecialPegDamage;
    }
}
