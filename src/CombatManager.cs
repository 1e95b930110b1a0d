/*
 * Runs turn-based combat between one hero and a level's waves of up to three enemies: Start loads
 * the waves and hero, Update plays the wave-bar intro, and taps either open stat popups or change
 * the hero's target. A turn moves through animation callbacks: HeroAttack hands off to EnemyHurt
 * (or the mage's per-slot EnemyHurtMage hits). A kill leads to SelectNextUndeadEnemy or a wave
 * change, and a surviving target leads to EnemyAttack, which calls itself through HeroHurt or
 * HeroEvaded until every living enemy has acted and the turn is closed. These steps share
 * CurrentWaveIndex, SelectedEnemyIndex, enemyAttackOrder, enemyAttackCount and
 * CurrentAttackingEnemy. When a wave is cleared, CurrentWaveIndex moves on and the counters are
 * set to the new wave's size, so pending hits and counterattacks from the old turn stop. Powerups
 * are coroutines that play effects and then call EnemyHurtMagically, which damages each enemy only
 * once it is back in an idle clip and spreads overflow damage to the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Many methods here are reached by their name as a string, through Invoke, CallBackObject or
/// iTween "oncomplete" entries, so renaming one silently breaks the call that reaches it.
/// </summary>
public class CombatManager : MonoBehaviour
{
    /// <summary>
    /// Each wave holds its Enemies list, and nearly every method indexes it as
    /// LevelWaves[CurrentWaveIndex]. Start fills it from the level loader.
    /// </summary>
    public List<LevelWaveModel> LevelWaves;
    public Hero Hero;

    /// <summary>
    /// Index into the current wave's Enemies list, not into enemyAttackOrder, of the enemy the hero
    /// targets. After SelectNextUndeadEnemy it equals enemyAttackOrder[0].
    /// </summary>
    public int SelectedEnemyIndex;

    /// <summary>
    /// Reaches LevelWaves.Count once the final wave is cleared; the checks against LevelWaves.Count
    /// in EnemyAttack, HeroHurt and TotalAliveEnmies are there for that state.
    /// </summary>
    public int CurrentWaveIndex;

    /// <summary>
    /// One slot per move number, sized MAX_CURVE_ARRAY_SIZE and refilled with -2 at Start and in
    /// PrepareForNextWave; RecordEnemyDeath writes it.
    /// </summary>
    public int[] enemyDyingHistory;

    /// <summary>
    /// Created once in Start. Powerups switch it on and off directly with SetActive, while
    /// GreyoutBoard and HideGreyoutBoard fade it through overlayAnimation. SelectEnemyManually
    /// ignores taps while it is active.
    /// </summary>
    public GameObject transparentOverlay;
    private OverlayAlphaAnimation overlayAnimation;

    public bool OYeah, ONo;
    /// <summary>
    /// Index into Enemies of the enemy whose attack is resolving. EnemyAttack sets it from
    /// enemyAttackOrder, and HeroHurt and HeroEvaded act only while it is below the wave's enemy
    /// count.
    /// </summary>
    public int CurrentAttackingEnemy;

    /// <summary>
    /// Seconds each powerup coroutine waits after showing its title text before the hero's
    /// SpellAttack clip starts.
    /// </summary>
    private float powerupTextToAnimationDelay = 1.2f;

    /// <summary>
    /// Hand-off values for HurtMagicallySingleEnemy. EnemyHurtMagically writes them just before
    /// each StartCoroutine, and the coroutine copies them into locals before its first yield, so
    /// the next loop pass can overwrite them.
    /// </summary>
    private float magicalBaseDamageCoroutineParam;
    private int magicalEnemyIndexCoroutineParam;

    /// <summary>
    /// Stat popups created once in Start and kept hidden; DoubleTapped fills in their labels and
    /// shows them.
    /// </summary>
    GameObject enemyStats;
    GameObject heroStats;

    /// <summary>
    /// Stays null when the scene has no object named "WavesUI"; Update checks for that before
    /// starting the wave intro.
    /// </summary>
    WaveUIAnimations wavePlatform;

    private bool[] enemiesAttackCompletionStatus;

    /// <summary>
    /// Number of enemies that have finished their attack this turn. HeroAttack resets it to 0 and
    /// EnemyAttack ends the turn once it reaches the living count. A wave change sets it to the new
    /// wave's enemy count, so HeroHurt does nothing and EnemyHurtMagePosition2 and 3 return early.
    /// </summary>
    public int enemyAttackCount;

    /// <summary>
    /// Three enemy indices in the order enemies attack, with slot 0 holding the hero's target.
    /// Living enemies occupy the first TotalAliveEnmies slots after SelectNextUndeadEnemy compacts
    /// it, and MoveToNextWave resets it to 0, 1, 2.
    /// </summary>
    public int[] enemyAttackOrder;

    /// <summary>
    /// Spawn point for the spell-cast effects of every powerup; its z is also the depth of the
    /// MegaStrike energy-ball paths.
    /// </summary>
    Vector3 heroFoot;
    /// <summary>
    /// Set when a mage hit that does not end the volley kills its target, so the later slot hits
    /// count one fewer living enemy. It is cleared when a later hit uses it and again in
    /// PrepareForNextWave.
    /// </summary>
    bool mageKilled;

    /// <summary>
    /// Makes Update start the wave-bar intro only once per scene.
    /// </summary>
    bool isWaveAnimationPlayed;

    public bool isPurchasingCrystalsForRevival;

    void Start()
    {
        // Fixed world position of the hero's feet, used as the origin for spell effects.
        heroFoot = new Vector3(-1.458714f, 2.07f, -10);

        // Enemies attack in list order until a kill or a manual selection reorders this.
        enemyAttackOrder = new int[3] { 0, 1, 2 };

        // The overlay is positioned from the game constants and then deactivated below, so nothing
        // greys out until GreyoutBoard or a powerup turns it on.
        transparentOverlay = (GameObject)Instantiate(GameScenePrefabs.instance.transparentOverlay, new Vector3(GameDirector.instance.gameConstants.GREYOUT_COLLIDER_POSX, GameDirector.instance.gameConstants.GREYOUT_COLLIDER_POSY, GameDirector.instance.gameConstants.GREYOUT_COLLIDER_POSZ), Quaternion.identity);
        overlayAnimation = transparentOverlay.GetComponent<OverlayAlphaAnimation>();

        transparentOverlay.SetActive(false);

        //Create Enemies And Hero
        LevelWaves = GameDirector.instance.GetManager().levelLoader.LoadLevel(GameDirector.instance.currentLevel);
        // The revival count starts again at zero for every combat scene.
        GameDirector.instance.RevivalCount = 0;
        Hero = GameDirector.instance.GetManager().levelLoader.SelectAndLoadHero(GameDirector.instance.currentHero);
        // With no waves or an empty first wave the field keeps its int default, which is also 0.
        if (LevelWaves.Count > 0 && LevelWaves[0].Enemies.Count > 0)
        {
            SelectedEnemyIndex = 0;
        }

        CurrentWaveIndex = 0;

        //Instatiate Enemy Stast Pop up
        enemyDyingHistory = new int[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];
        // -2 marks a move slot that has not been filled yet, which is what RecordEnemyDeath looks
        // for.
        for (int i = 0; i < enemyDyingHistory.Length; ++i)
        {
            enemyDyingHistory[i] = -2;
        }
        // The enemy and hero popups share the same position and scale, and DoubleTapped hides
        // whichever other popup is open before showing one.
        enemyStats = (GameObject)Instantiate(GameScenePrefabs.instance.enemyStats, new Vector3(0f, -2.22f, -8f), Quaternion.identity);
        enemyStats.transform.localScale = new Vector3(1.3f, 1.21f, 1f);
        enemyStats.SetActive(false);

        //Instatiate Hero Stast Pop up
        heroStats = (GameObject)Instantiate(GameScenePrefabs.instance.HeroInfoPopup, new Vector3(0f, -2.22f, -8f), Quaternion.identity);
        heroStats.transform.localScale = new Vector3(1.3f, 1.21f, 1f);
        heroStats.SetActive(false);

        enemiesAttackCompletionStatus = new bool[3];
        enemyAttackCount = 0;

        // GameObject.Find searches the scene by name, so the wave bar is optional; without it
        // wavePlatform stays null.
        if (GameObject.Find("WavesUI") != null)
        {

            //Get Wave Platform
            wavePlatform = GameObject.Find("WavesUI").GetComponent<WaveUIAnimations>();

            // A single-wave level hides the wave bar. Update's Count > 1 test also keeps the intro
            // from running for it.
            if (LevelWaves.Count == 1)
            {
                wavePlatform.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Does nothing here; it is virtual so a derived class can override it.
    /// </summary>
    public virtual void ColumnDisplayed()
    {
    }

    void Update()
    {
        // Waits until the loading screen is gone so the wave-bar intro is visible. The chain is
        // MoveHeroToWave, then MoveWaveBarTop, then BossFightIntro, each started by the previous
        // one's CallBackObject.
        if (wavePlatform != null && LevelWaves.Count > 1 && !isWaveAnimationPlayed && !GameDirector.instance.LoadingScreenInFront)
        {
            isWaveAnimationPlayed = true;
            //Proceed for Wave Animation
            wavePlatform.ConstructPlatform(LevelWaves.Count);
            wavePlatform.MoveHeroToWave(0, LevelWaves.Count, new CallBackObject(gameObject, "MoveWaveBarTop"));
        }
    }

    void MoveWaveBarTop()
    {
        // Second step of the wave-bar chain, reached both at scene start and after every wave
        // change through MoveHeroNextWave.
        wavePlatform.MoveTop(new CallBackObject(gameObject, "BossFightIntro"));
    }

    public void BossFightIntro()
    {
        // The boss banner plays only when the current wave is the last one and its type is Boss.
        // For example, with 3 waves it plays at index 2 and only if that wave is a Boss wave.
        if(CurrentWaveIndex == LevelWaves.Count - 1 && LevelWaves[CurrentWaveIndex].levelType == LevelType.Boss)
        {
            GameDirector.instance.GetManager().uiAnimations.AnimateBossFight();
        }
    }

    /// <summary>
    /// Calculates the total health of all enemies.
    /// </summary>
    /// <returns>The enemies total health.</returns>
    public float SumAllEnemiesTotalHealth(int waveIndex)
    {
        // An index past the end is clamped to the last wave; for example 5 with 3 waves sums wave
        // 2.
        if (waveIndex >= LevelWaves.Count)
            waveIndex = LevelWaves.Count - 1;

        float totalHealth = 0;

        foreach (Enemy enemy in LevelWaves[waveIndex].Enemies)
        {
            // Uses each model's full health, so dead enemies count too.
            totalHealth += enemy.enemyModel.totalHealth;
        }

        return totalHealth;
    }

    /// <summary>
    /// Calculates the total health of all enemies effective against specified hero type
    /// </summary>
    /// <returns>The effective enemies total health.</returns>
    public float SumAllEnemiesEffectiveTotalHealth(int waveIndex, int heroType)
    {
        // Unlike the other sums, an index past the end returns -1 instead of being clamped.
        if (waveIndex >= LevelWaves.Count)
            return -1;

        float totalHealth = 0;

        for (int i = 0; i < LevelWaves[waveIndex].Enemies.Count; i++)
        {
            // Each enemy's full health is divided by the damage multiplier for this hero type
            // against its enemy type, giving health in units of the hero's unscaled damage. For
            // example, 100 health with a multiplier of 2 counts as 50.
            totalHealth += LevelWaves[waveIndex].Enemies[i].enemyModel.totalHealth / GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[heroType, (int)LevelWaves[waveIndex].Enemies[i].enemyModel.enemyType];
        }

        return totalHealth;
    }

    /// <summary>
    /// Sums the total health of all enemies currently alive.
    /// </summary>
    /// <returns>The enemies curretn total health.</returns>
    public float SumAllEnemiesCurrentHealth(int waveIndex)
    {
        // An index past the end is clamped to the last wave, as in SumAllEnemiesTotalHealth.
        if (waveIndex >= LevelWaves.Count)
            waveIndex = LevelWaves.Count - 1;

        float totalHealth = 0;

        foreach (Enemy enemy in LevelWaves[waveIndex].Enemies)
        {
            // Dead enemies are skipped, so whatever currentHealth they were left with adds
            // nothing.
            if (!enemy.isDead)
            {
                totalHealth += enemy.currentHealth;
            }
        }

        return totalHealth;
    }

    /// <summary>
    /// Sums the total health of all enemies currently alive, effective versus specified hero type.
    /// </summary>
    /// <returns>The effective enemies curretn total health.</returns>
    public float SumAllEnemiesEffectiveCurrentHealth(int waveIndex, int heroType)
    {
        if (waveIndex >= LevelWaves.Count)
            waveIndex = LevelWaves.Count - 1;

        float totalHealth = 0;

        foreach (Enemy enemy in LevelWaves[waveIndex].Enemies)
        {
            if (!enemy.isDead)
            {
                // Same per-enemy division as SumAllEnemiesEffectiveTotalHealth, applied to current
                // health of living enemies only.
                totalHealth += enemy.currentHealth / GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[heroType, (int)enemy.enemyModel.enemyType];
            }
        }

        return totalHealth;
    }

    /// <summary>
    /// Counts remaining health from the current wave to the end. After the final wave is cleared,
    /// CurrentWaveIndex equals Count and the loop adds nothing, giving 0.
    /// </summary>
    public float SumAllEnemiesAllWavesCurrentHealth()
    {
        float totalHealth = 0;

        for (int i = CurrentWaveIndex; i < LevelWaves.Count; i++)
        {
            foreach (Enemy enemy in LevelWaves[i].Enemies)
            {
                if (!enemy.isDead)
                {
                    totalHealth += enemy.currentHealth;
                }
            }
        }

        return totalHealth;
    }

    /// <summary>
    /// Full health of every enemy in every wave, cleared waves included.
    /// </summary>
    public float SumAllEnemiesAllWavesTotalHealth()
    {
        float totalHealth = 0;

        for (int i = 0; i < LevelWaves.Count; i++)
        {
            foreach (Enemy enemy in LevelWaves[i].Enemies)
            {
                totalHealth += enemy.enemyModel.totalHealth;
            }
        }

        return totalHealth;
    }

    public void DoubleTapped(GameObject pickedObject)
    {
        // Hero taps are recognised by the tapped object's name; the popup shows the loaded hero
        // model's damage, health and name.
        if (pickedObject.name == "StrengthHero" || pickedObject.name == "AgilityHero" || pickedObject.name == "MageHero")
        {
            // Any active "CharacterInfoPopUp(Clone)" is hidden first, so only one stats popup is
            // on screen.
            GameObject characterInfoPopUp = GameObject.Find("CharacterInfoPopUp(Clone)");
            if (characterInfoPopUp)
                if (characterInfoPopUp.activeSelf == true)
                    characterInfoPopUp.SetActive(false);
            HeroPopUpController pController = heroStats.transform.FindChild("Animation-CharcterInfoPopUp").GetComponent<HeroPopUpController>();
            // Damage and health are truncated to whole numbers for display.
            pController.Attack.text = ((int)Hero.heroModel.baseDamage).ToString();
            pController.Health.text = ((int)Hero.heroModel.totalHealth).ToString();
            pController.CharacterName.text = Hero.heroModel.heroName.ToUpper();

            // special assignment for the agility hero resulting from change in the hero Type struct for the agility and mage hero
            if (pickedObject.name == "AgilityHero")
            {
                // Only AgilityHero and MageHero set an avatar sprite name here; a StrengthHero tap
                // leaves the sprite as it is.
                pController.CharacterTexture.spriteName = "agilityAvatar";
            }
            else if (pickedObject.name == "MageHero")
            {
                pController.CharacterTexture.spriteName = "mageAvatar";
            }

            heroStats.SetActive(true);
        }

        if (pickedObject != null)
        {
            // Enemy taps hit a child collider. The parent is the Enemy object and is matched by
            // name against the current wave, so taps on dead enemies or on other waves' enemies
            // show nothing.
            Transform parent = pickedObject.transform.parent;
            if (parent != null)
            {
                if (CurrentWaveIndex < LevelWaves.Count)
                {
                    for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i)
                    {
                        if (LevelWaves[CurrentWaveIndex].Enemies[i].name == parent.gameObject.name && !parent.GetComponent<Enemy>().isDead)
                        {
                            GameObject HeroInfoPopUp = GameObject.Find("HeroInfoPopUp(Clone)");
                            if (HeroInfoPopUp)
                                if (HeroInfoPopUp.activeSelf == true)
                                    HeroInfoPopUp.SetActive(false);

                            // On level 5, before the EnemyStats tutorial is completed, the first
                            // stats popup stops the long-tap tutorial if it is playing.
                            if (!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.EnemyStats))
                            {
                                if (GameDirector.instance.currentLevel == 5)
                                {
                                    if (GameDirector.instance.GetManager().tutorialPlayed)
                                    {
                                        GameDirector.instance.GetManager().StopLongTapTutorial();
                                    }
                                }
                            }

                            //Enemy informantion Board
                            PopUpController pController = enemyStats.transform.FindChild("Animation-CharcterInfoPopUp").GetComponent<PopUpController>();
                            pController.Attack.text = ((int)parent.GetComponent<Enemy>().enemyModel.damage).ToString();
                            pController.Health.text = ((int)parent.GetComponent<Enemy>().enemyModel.totalHealth).ToString();
                            pController.Race.text = parent.GetComponent<Enemy>().enemyModel.raceName;
                            // The name label is cleared here and filled again after the sprites
                            // are set.
                            pController.CharacterName.text = string.Empty;
                            // The small avatar texture is loaded by name from the enemy's own
                            // asset bundle.
                            pController.SpriteEnemy.GetComponent<UITexture>().mainTexture = parent.GetComponent<Enemy>().enemyModel.assetBundle.Load("smallAvatar") as Texture2D;

                            // The weak-against icon is picked by enemy type: Agility uses atlas
                            // sprite "s2", Mage "s1" and Strength "s0". Any other type leaves the
                            // icon from the previous popup.
                            if (parent.GetComponent<Enemy>().enemyModel.enemyType == EnemyType.Agility)
                            {
                                pController.SpriteWeakagainst.GetComponent<UISprite>().spriteName = pController.SpriteWeakagainst.GetComponent<UISprite>().atlas.GetSprite("s2").name;
                            }
                            else if (parent.GetComponent<Enemy>().enemyModel.enemyType == EnemyType.Mage)
                            {
                                pController.SpriteWeakagainst.GetComponent<UISprite>().spriteName = pController.SpriteWeakagainst.GetComponent<UISprite>().atlas.GetSprite("s1").name;
                            }
                            else if (parent.GetComponent<Enemy>().enemyModel.enemyType == EnemyType.Strength)
                            {
                                pController.SpriteWeakagainst.GetComponent<UISprite>().spriteName = pController.SpriteWeakagainst.GetComponent<UISprite>().atlas.GetSprite("s0").name;
                            }

                            pController.CharacterName.text = parent.GetComponent<Enemy>().enemyModel.enemyName.ToUpper();

                            enemyStats.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    public void SelectEnemyManually(GameObject pickedObject)
    {
        // Same parent-name match as the enemy branch of DoubleTapped, but here the tap changes the
        // hero's target.
        if (pickedObject != null)
        {
            Transform parent = pickedObject.transform.parent;
            if (parent != null)
            {
                if (CurrentWaveIndex < LevelWaves.Count)
                {
                    for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i)
                    {
                        if (LevelWaves[CurrentWaveIndex].Enemies[i].name == parent.gameObject.name && !parent.GetComponent<Enemy>().isDead)
                        {
                            // The enemy index comes from the last character of the parent's name,
                            // minus one. For example, a name ending in "3" gives index 2.
                            int selectedEnemyIndex = int.Parse(parent.name[parent.name.Length - 1].ToString()) - 1;

                            // The difficulty curves are updated with the tapped enemy even when it
                            // is already the target.
                            BoardOperations.instance.difficultyManager.CheckAndUpdateCurves(selectedEnemyIndex);


                            // Nothing moves when the tapped enemy is already selected or while a
                            // powerup has the overlay active.
                            if (selectedEnemyIndex != SelectedEnemyIndex && !transparentOverlay.activeSelf)
                            {
                                if (!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.MultipleEnemies))
                                {
                                    if (GameDirector.instance.currentLevel == 5)
                                    {
                                        if (GameDirector.instance.GetManager().tutorialPlayed)
                                        {
                                            GameDirector.instance.GetManager().StopTapTutorial();
                                        }
                                    }
                                }

                                // The new target runs forward while the old one jumps back.
                                // PlayClip gets 40 when the two are more than 2 units apart and 60
                                // otherwise.
                                LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].lwf.PlayClip("Run");

                                if (Vector3.Distance(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position, LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].transform.position) > 2.0f)
                                {
                                    LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].lwf.PlayClip("ReverseJump", 40);
                                }
                                else
                                {
                                    LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].lwf.PlayClip("ReverseJump", 60);
                                }

                                // The old target is tweened over 0.35 s from its own spot to the
                                // new target's spot, keeping its rotation, and goes idle on
                                // arrival. Together with the move below, the two swap places.
                                Utility.AnimateEnemy(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position, LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].transform.position, LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.rotation.eulerAngles, LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.rotation.eulerAngles, 0.35f, LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, "SetIdle", iTween.EaseType.easeInOutQuint, 23);

                                // The new target moves to the front-slot position for the current
                                // living count. Its own SetIdle runs when it arrives.
                                if (TotalAliveEnmies(CurrentWaveIndex) == 3)
                                {
                                    iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY1_POSITION_3ENEMIES, "time", 0.4f, "oncompletetarget", LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].gameObject, "oncomplete", "SetIdle"));
                                }
                                if (TotalAliveEnmies(CurrentWaveIndex) == 2)
                                {
                                    iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES, "time", 0.4f, "oncompletetarget", LevelWaves[CurrentWaveIndex].Enemies[selectedEnemyIndex].gameObject, "oncomplete", "SetIdle"));
                                }


                                // Finds the slots holding the old and new targets among the living
                                // ones and swaps them, so the new target attacks first. For
                                // example, order {0, 1, 2} with 0 selected and enemy 2 tapped
                                // gives index1 0 and index2 2, and the order becomes {2, 1, 0}.
                                int index1 = 0, index2 = 0;
                                for (int k = 0; k < TotalAliveEnmies(CurrentWaveIndex); k++)
                                {
                                    if (enemyAttackOrder[k] == SelectedEnemyIndex)
                                    {
                                        index1 = k;
                                    }
                                    else if (enemyAttackOrder[k] == selectedEnemyIndex)
                                    {
                                        index2 = k;
                                    }
                                }

                                int temp = enemyAttackOrder[index1];
                                enemyAttackOrder[index1] = enemyAttackOrder[index2];
                                enemyAttackOrder[index2] = temp;

                                // Committed only after the animations and the order swap, which
                                // still needed the old index.
                                SelectedEnemyIndex = selectedEnemyIndex;
                            }
                        }
                    }
                }
            }
        }
    }


    public void HeroAttack()
    {
        // Starts the hero's turn: the board greys out and both counters go back to the first
        // attacker before the damage is worked out.
        GreyoutBoard();
        enemyAttackCount = 0;

        CurrentAttackingEnemy = 0;
        Hero.CalculateHeroDamage();

        // When the selected enemy is already dead, the attack is skipped.
        if (!LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].isDead)
        {
            Hero.Attack(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex]);

            // For Strength and Agility, the end of the hero's attack animation runs EnemyHurt. A
            // Mage gets no callback here; its hits go through the EnemyHurtMagePosition methods
            // below, one per enemyAttackOrder slot.
            if (Hero.heroModel.heroType == HeroType.Strength || Hero.heroModel.heroType == HeroType.Agility)
            {
                Hero.SetAnimationCallback(new CallBackObject(gameObject, "EnemyHurt"));
            }
        }
    }

    public void GreyoutBoard()
    {
        // Fades the overlay to alpha 0.8 over 0.2 s. The third argument is true here and false in
        // HideGreyoutBoard.
        overlayAnimation.AnimateToAlpha(0.8f, 0.2f, true);
    }


    protected void HideGreyoutBoard()
    {
        overlayAnimation.AnimateToAlpha(0f, 0.2f, false);
    }

    public virtual void MoveToNextWave()
    {
        // Blockers may not be added while the board scrolls to the next wave.
        BoardOperations.instance.blockersManager.BlockersAddingPermission = false;
        enemyAttackOrder[0] = 0;
        enemyAttackOrder[1] = 1;
        enemyAttackOrder[2] = 2;

        // Used both as distance and as duration: the background top and the Enemies container move
        // 4.3 units left over 4.3 seconds.
        float moveHorizontal = 4.3f;
        GameObject background = GameObject.Find("Frame").transform.FindChild("Background").transform.FindChild("Top").gameObject;
        GameObject topEnemies = GameObject.Find("Enemies");
        // This changes iTween's global default easing, so later tweens that pass no "easetype" of
        // their own are linear too.
        iTween.Defaults.easeType = iTween.EaseType.linear;
        iTween.MoveBy(background,
                      new Vector3(-moveHorizontal, 0f, 0f),
                      moveHorizontal
        );
        iTween.MoveBy(topEnemies,
                      new Vector3(-moveHorizontal, 0f, 0f),
                      moveHorizontal
        );
        if (GameDirector.instance.gameConstants.DEBUG)
            Debug.Log("Walking" + Hero.lwf);

        // The hero starts walking 0.2 s in and goes idle at 4.3 s, when the scroll ends.
        Invoke("WalkToNextWave", 0.2f);
        Hero.Invoke("SetIdle", moveHorizontal);

        // When the wave bar finishes moving down, MoveHeroNextWave runs, and from there
        // MoveWaveBarTop and BossFightIntro follow.
        wavePlatform.MoveDown(new CallBackObject(gameObject, "MoveHeroNextWave"));
        // Runs when the scroll ends, which is what re-enables the board.
        Invoke("PrepareForNextWave", moveHorizontal);
    }

    public void MoveHeroNextWave()
    {
        // CurrentWaveIndex has already been incremented by the kill that called MoveToNextWave, so
        // the hero marker moves to the new wave.
        wavePlatform.MoveHeroToWave(CurrentWaveIndex, LevelWaves.Count, new CallBackObject(gameObject, "MoveWaveBarTop"));
    }

    public void WalkToNextWave()
    {
        Hero.lwf.PlayClip("Walk");
    }

    protected void PrepareForNextWave()
    {
        // The difficulty manager closes the wave before the death history is cleared and its
        // curves are rebuilt for the new wave.
        BoardOperations.instance.difficultyManager.WaveComplete();
        enemyDyingHistory = new int[GameDirector.instance.gameConstants.MAX_CURVE_ARRAY_SIZE];
        for (int i = 0; i < enemyDyingHistory.Length; ++i)
        {
            enemyDyingHistory[i] = -2;
        }
        BoardOperations.instance.difficultyManager.MakeLinearManagingCurves();
        // Undoes the greyout from the turn that cleared the wave and gives touch control back.
        HideGreyoutBoard();
        BoardOperations.instance.IsBoardTouchEnabled = true;
        int i1;
        // Picks the first living enemy of the new wave. i1 stops at that enemy; with every enemy
        // dead it ends at Enemies.Count.
        for (i1 = 0; i1 < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i1)
        {
            if (!LevelWaves[CurrentWaveIndex].Enemies[i1].isDead)
            {
                break;
            }
        }

        SelectedEnemyIndex = i1;
        // A mage kill left over from the last wave must not affect the first volley of this one.
        mageKilled = false;
    }

    private bool NextUndeadEnemyAvailable(int waveIndex)
    {
        // True as soon as any enemy of the wave is alive.
        for (int i = 0; i < LevelWaves[waveIndex].Enemies.Count; ++i)
        {
            if (!LevelWaves[waveIndex].Enemies[i].isDead)
            {
                return true;
            }
        }
        return false;
    }

    public bool SelectNextUndeadEnemy()
    {
        // Runs as the animation callback of a killed enemy. It compacts enemyAttackOrder, walks
        // the new target to the front slot, and when it arrives the enemies' counterattack starts
        // through EnemyAttack.
        int aliveEnemies = TotalAliveEnmies(CurrentWaveIndex);

        if (aliveEnemies > 0)
        {
            // With two alive, one enemy is dead, and its slot is removed by shifting the later
            // slots left. For example, {2, 0, 1} with enemy 0 dead becomes {2, 1, 1}, and the
            // first two slots hold the living 2 and 1.
            if (aliveEnemies == 2)
            {
                int deadNum = 0;
                for (int j = 0; j < LevelWaves[CurrentWaveIndex].Enemies.Count; j++)
                {
                    if (LevelWaves[CurrentWaveIndex].Enemies[j].isDead)
                    {
                        deadNum = j;
                        break;
                    }
                }
                for (int k = 0; k < 3; k++) if (enemyAttackOrder[k] == deadNum) for (int l = k; l < 2; l++)
                    {
                        enemyAttackOrder[l] = enemyAttackOrder[l + 1];
                    }
            }
            else if (aliveEnemies == 1)
            {
                // With one alive, only slot 0 matters, and it is set to that enemy.
                for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
                {
                    if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead)
                    {
                        enemyAttackOrder[0] = i;
                        break;
                    }
                }
            }


            SelectedEnemyIndex = enemyAttackOrder[0];

            if (TotalAliveEnmies(CurrentWaveIndex) == 2)
            {
                // The new target walks to the front-slot position in 1 s and its arrival calls
                // EnemyAttack on this object, while the other survivor moves to the second-slot
                // position at the same time.
                iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "EnemyAttack"));
                iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[enemyAttackOrder[1]].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES, "time", 1f));
            }
            else if (TotalAliveEnmies(CurrentWaveIndex) == 1)
            {
                // A lone survivor walks to the single-enemy position and starts the counterattack
                // on arrival.
                iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "EnemyAttack"));
            }
            LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].lwf.PlayClip("Walk");
            // The difficulty curves follow the new target.
            BoardOperations.instance.difficultyManager.CheckAndUpdateCurves(SelectedEnemyIndex);

            return true;
        }

        return false;
    }

    public bool SelectNextUndeadEnemyMagically()
    {
        // Same compaction and movement as SelectNextUndeadEnemy, but arrival only calls SetIdle on
        // the enemy, so no counterattack starts. HurtMagicallySingleEnemy sets this as the
        // callback after a powerup kill.
        int aliveEnemies = TotalAliveEnmies(CurrentWaveIndex);

        if (aliveEnemies > 0)
        {
            if (aliveEnemies == 2)
            {
                int deadNum = 0;
                for (int j = 0; j < LevelWaves[CurrentWaveIndex].Enemies.Count; j++)
                {
                    if (LevelWaves[CurrentWaveIndex].Enemies[j].isDead)
                    {
                        deadNum = j;
                        break;
                    }
                }
                for (int k = 0; k < 3; k++) if (enemyAttackOrder[k] == deadNum) for (int l = k; l < 2; l++)
                    {
                        enemyAttackOrder[l] = enemyAttackOrder[l + 1];
                    }
            }
            else if (aliveEnemies == 1)
            {
                for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
                {
                    if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead)
                    {
                        enemyAttackOrder[0] = i;
                        break;
                    }
                }
            }


            SelectedEnemyIndex = enemyAttackOrder[0];

            if (TotalAliveEnmies(CurrentWaveIndex) == 2)
            {
                iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES, "time", 1f, "oncompletetarget", LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, "oncomplete", "SetIdle"));
                iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[enemyAttackOrder[1]].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES, "time", 1f));
            }
            else if (TotalAliveEnmies(CurrentWaveIndex) == 1)
            {
                iTween.MoveTo(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, iTween.Hash("position", GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES, "time", 1f, "oncompletetarget", LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].gameObject, "oncomplete", "SetIdle"));
            }

            LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].lwf.PlayClip("Walk");
            BoardOperations.instance.difficultyManager.CheckAndUpdateCurves(SelectedEnemyIndex);
            return true;
        }
        return false;
    }


    public int TotalAliveEnmies(int waveIndex)
    {
        int Count = 0;
        // The wave bound sits in the loop condition, so an index equal to LevelWaves.Count, as
        // after the final wave, returns 0 instead of indexing past the list.
        for (int i = 0; waveIndex < LevelWaves.Count && i < LevelWaves[waveIndex].Enemies.Count; ++i)
        {
            if (!LevelWaves[waveIndex].Enemies[i].isDead)
            {
                Count++;
            }
        }
        return Count;
    }

    private void DistributeDamage(float remainingDamage, int currentEnemyIndex, int waveIndex)
    {
        // Overflow from a wave that is no longer current is dropped.
        if (CurrentWaveIndex == waveIndex)
        {
            int otherAliveCount = 0;
            for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i)
            {
                if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead && i != currentEnemyIndex)
                {
                    otherAliveCount++;
                }
            }
            // otherAliveCount counts the living enemies other than the one that overflowed. For
            // example, 30 overflow damage with two others alive gives 15 each. If no other enemy
            // is alive this is 0, and float division by 0 gives infinity rather than throwing.
            float perEnemyDamage = remainingDamage / otherAliveCount;
            // Each share goes through EnemyHurtMagically as a multi-target hit, where it is
            // multiplied again by each receiver's damage multiplier. Each receiver takes it only
            // once its own idle clip is reached.
            if (GameDirector.instance.gameConstants.DEBUG)
                Debug.Log("perEnemyDamage " + perEnemyDamage);
            EnemyHurtMagically(perEnemyDamage, true, waveIndex);
        }
    }

    /// <summary>
    /// Records which enemy died at the current move, for EnemyHurt, EnemyHurtMage and
    /// HurtMagicallySingleEnemy.
    /// </summary>
    private void RecordEnemyDeath(int enemyIndex)
    {
        // Nothing is recorded for move number 0 or for a move number beyond the history's length.
        if (BoardOperations.instance.difficultyManager.metaMoves > 0 && BoardOperations.instance.difficultyManager.metaMoves <= enemyDyingHistory.Length)
        {
            // For example, metaMoves 3 on a fresh history turns slots 0 and 1 into -1 and puts the
            // enemy index in slot 2, as in {-1, -1, 1, -2, ...}. A second death on the same move
            // overwrites slot 2.
            for (int i = 0; i < BoardOperations.instance.difficultyManager.metaMoves; ++i)
            {
                if (enemyDyingHistory[i] == -2)
                {
                    enemyDyingHistory[i] = -1;
                }
            }
            // Moves up to the current move count that have no death recorded are marked -1.
            // Then the slot for the current move records which enemy died. -2 means the move
            // has not been filled in. Moves past the history's length are not recorded.
            enemyDyingHistory[BoardOperations.instance.difficultyManager.metaMoves - 1] = enemyIndex;
        }
    }

    public void EnemyHurt()
    {
        // Runs when the hero's melee animation ends. Hurt returns any damage beyond what the
        // target could absorb, and that overflow is spread to the others.
        float remainingDamage = 0;
        float damageMultiplier = GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)Hero.heroModel.heroType, (int)LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].enemyModel.enemyType];
        remainingDamage = LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].Hurt();
        if (remainingDamage > 0)
        {
            // The spill's coroutines run synchronously up to their first yield, so one whose enemy
            // is already idle can apply its damage and even clear the wave inside this call. The
            // target index is restored, and if the wave changed, that path has already handled the
            // wave change, so this call stops.
            int selIndex = SelectedEnemyIndex, waveIndex = CurrentWaveIndex;
            DistributeDamage(remainingDamage, SelectedEnemyIndex, CurrentWaveIndex);
            SelectedEnemyIndex = selIndex;
            if (waveIndex != CurrentWaveIndex) return;
        }

        // The target died: the move's death history is updated first, then the wave is either
        // cleared or the next target is brought in.
        if (LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].isDead)
        {
            if (GameDirector.instance.gameConstants.DEBUG)
                Debug.Log("Enmey dead");
            RecordEnemyDeath(SelectedEnemyIndex);

            Enemy lastEnemy = LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex];
            if (!NextUndeadEnemyAvailable(CurrentWaveIndex))
            {
                // The wave is marked cleared before the index moves on; on the last wave Win
                // starts instead of a wave change.
                LevelWaves[CurrentWaveIndex].IsCleared = true;
                CurrentWaveIndex++;
                if (CurrentWaveIndex == LevelWaves.Count)
                {
                    Win();
                }
                else
                {
                    // Both counters equal the new wave's size. If EnemyAttack runs before the next
                    // HeroAttack resets them, it goes straight to its turn-complete branch, and
                    // HeroHurt does nothing.
                    CurrentAttackingEnemy = LevelWaves[CurrentWaveIndex].Enemies.Count;
                    enemyAttackCount = LevelWaves[CurrentWaveIndex].Enemies.Count;

                    // The hero is set idle before MoveToNextWave starts the walk clip 0.2 s later.
                    Hero.SetIdle();
                    MoveToNextWave();
                }
            }
            else
            {
                // Every living enemy's callback is cleared.
                for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i)
                {
                    if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead)
                        LevelWaves[CurrentWaveIndex].Enemies[i].callback = null;
                }
                // The dead enemy carries the callback, so its death animation ends by bringing the
                // next target forward and then starting the counterattack.
                lastEnemy.SetAnimationCallback(new CallBackObject(gameObject, "SelectNextUndeadEnemy"));
            }
        }
        else
        {
            // The surviving target's hurt animation ends into EnemyAttack, which starts the
            // enemies' half of the turn.
            LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].SetAnimationCallback(new CallBackObject(gameObject, "EnemyAttack"));
        }
    }

    /// Magical damage functions -starts
    public void EnemyHurtMagePosition1()
    {
        // A mage volley is up to three hits, one per enemyAttackOrder slot. Only the hit on the
        // last slot that will be hit gets setCallback true, so the turn continues once. With two
        // alive, slot 0 gets false, slot 1 gets true and slot 2 gets nothing; with one alive, slot
        // 0 gets true.
        int alive = TotalAliveEnmies(CurrentWaveIndex);
        if (alive >= 1)
        {
            if (alive == 1)
                EnemyHurtMage(enemyAttackOrder[0], true);
            else
                EnemyHurtMage(enemyAttackOrder[0], false);
        }

    }
    public void EnemyHurtMagePosition2()
    {
        int alive = TotalAliveEnmies(CurrentWaveIndex);
        // The attack counters are 0 through the hero's attack; once an earlier target's kill has
        // moved on to the next wave they hold its enemy count, and the rest of the volley is void.
        if (enemyAttackCount > 0) return;
        // mageKilled lets this slot count a kill made earlier in the same volley. For example,
        // with two alive, hit 1 kills slot 0's enemy (alive 1, mageKilled set), so this hit still
        // lands on slot 1 with setCallback true. If that enemy survives, the mageKilled branch
        // sends it to SelectNextUndeadEnemy to compact the order.
        if (alive >= 2 || (mageKilled && alive >= 1))
        {
            if (alive == 2 || (mageKilled && alive == 1))
                EnemyHurtMage(enemyAttackOrder[1], true);
            else
                EnemyHurtMage(enemyAttackOrder[1], false);
        }

    }
    public void EnemyHurtMagePosition3()
    {
        // Third slot: hit with three alive, or with two alive after an earlier kill in this
        // volley.
        int alive = TotalAliveEnmies(CurrentWaveIndex);
        if (enemyAttackCount > 0) return;
        if (alive >= 3 || (mageKilled && alive >= 2))
        {
            if (alive == 3 || (mageKilled && alive == 2))
                EnemyHurtMage(enemyAttackOrder[2], true);
            else
                EnemyHurtMage(enemyAttackOrder[2], false);
        }

    }


    public void EnemyHurtMage(int enemyIndex, bool setCallback)
    {
        // Same flow as EnemyHurt for one slot of a mage volley, except that setCallback decides
        // whether this hit continues the turn.
        float remainingDamage = 0;
        float damageMultiplier = GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)Hero.heroModel.heroType, (int)LevelWaves[CurrentWaveIndex].Enemies[enemyIndex].enemyModel.enemyType];
        remainingDamage = LevelWaves[CurrentWaveIndex].Enemies[enemyIndex].Hurt();
        if (remainingDamage > 0)
        {
            int selIndex = enemyIndex, waveIndex = CurrentWaveIndex;
            DistributeDamage(remainingDamage, enemyIndex, CurrentWaveIndex);
            enemyIndex = selIndex;
            // As in EnemyHurt, a spill that cleared the wave has already handled the wave change.
            if (waveIndex != CurrentWaveIndex) return;
        }

        if (LevelWaves[CurrentWaveIndex].Enemies[enemyIndex].isDead)
        {
            if (GameDirector.instance.gameConstants.DEBUG)
                Debug.Log("Enmey dead");
            RecordEnemyDeath(enemyIndex);

            // The killed enemy carries the next-target callback when this hit ends the volley.
            Enemy lastEnemy = LevelWaves[CurrentWaveIndex].Enemies[enemyIndex];
            if (!NextUndeadEnemyAvailable(CurrentWaveIndex))
            {
                LevelWaves[CurrentWaveIndex].IsCleared = true;
                CurrentWaveIndex++;
                if (CurrentWaveIndex == LevelWaves.Count)
                {
                    Win();
                }
                else
                {
                    CurrentAttackingEnemy = LevelWaves[CurrentWaveIndex].Enemies.Count;
                    enemyAttackCount = LevelWaves[CurrentWaveIndex].Enemies.Count;

                    Hero.SetIdle();
                    MoveToNextWave();
                }
            }
            else
            {
                for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i)
                {
                    if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead)
                        LevelWaves[CurrentWaveIndex].Enemies[i].callback = null;
                }
                if (GameDirector.instance.gameConstants.DEBUG)
                    Debug.Log("...........");
                // Once the second target is down (by this hit or this first target's spill) and one
                // enemy is left, no later hit comes to chain on.
                if (setCallback || (LevelWaves[CurrentWaveIndex].Enemies[enemyAttackOrder[1]].isDead && TotalAliveEnmies(CurrentWaveIndex) == 1))
                {
                    if (GameDirector.instance.gameConstants.DEBUG)
                        Debug.Log("Select next enemy if dead.. . . . . . . . .  ");
                    lastEnemy.SetAnimationCallback(new CallBackObject(gameObject, "SelectNextUndeadEnemy"));
                }
                else
                {
                    if (GameDirector.instance.gameConstants.DEBUG)
                        Debug.Log("Set mage killed  . . . . . . . . . ");
                    // Not the final hit: no callback is set, and the later slot hits see the kill
                    // through mageKilled.
                    mageKilled = true;

                }
            }
        }
        else
        {
            if (GameDirector.instance.gameConstants.DEBUG)
                Debug.Log("...........       ...........");
            // The final hit landed on a survivor after an earlier kill in this volley. The order
            // still lists the dead enemy, so SelectNextUndeadEnemy compacts it and then starts the
            // counterattack.
            if (mageKilled && setCallback)
            {
                if (GameDirector.instance.gameConstants.DEBUG)
                    Debug.Log("Mage was killed and called next enemy . . . . . . . . . ");
                mageKilled = false;
                LevelWaves[CurrentWaveIndex].Enemies[enemyIndex].SetAnimationCallback(new CallBackObject(gameObject, "SelectNextUndeadEnemy"));
            }
            else if (setCallback)
            {
                if (GameDirector.instance.gameConstants.DEBUG)
                    Debug.Log("ask enemies to attak a ss simple as that . . . . . . . . . ");
                LevelWaves[CurrentWaveIndex].Enemies[enemyIndex].SetAnimationCallback(new CallBackObject(gameObject, "EnemyAttack"));
            }
        }
    }
    /// Magical damage functions - end

    public void Win()
    {
        // Music fades first; the hero's win clip follows at 0.6 s and the win screen at 1.5 s.
        GameDirector.instance.GetManager().fadeBackgroundMusic();
        Invoke("ShowWinAnimation", 0.6f);
        Invoke("ShowWinScreen", 1.5f);
    }

    /// <summary>
    /// Show Stage Clear / Win animation
    /// </summary>
    public void ShowWinAnimation()
    {
        // Plays the hero's win sound and Win clip.
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroWin);
        Hero.lwf.PlayClip("Win");
    }

    /// <summary>
    /// Show Stage Clear / Win panel
    /// </summary>
    public void ShowWinScreen()
    {
        // Passes the win screen to the game manager.
        GameDirector.instance.GetManager().ShowWinScreen();
    }

    /// <summary>
    /// Harms all enemies with certain damage, temporarily disregardings Attack and Health Curves
    /// </summary>
    public void EnemyHurtMagically(float baseDamage, bool isMultipleEnemyAttack, int waveIndex)
    {
        // Damage aimed at a wave that is no longer current is ignored.
        if (waveIndex == CurrentWaveIndex)
        {
            if (isMultipleEnemyAttack)
            {
                // Each living enemy gets its own coroutine, so each waits for its own idle clip. A
                // coroutine can clear the wave synchronously and move CurrentWaveIndex; coroutines
                // started after that find their waveIndex stale and do nothing.
                for (int i = 0; CurrentWaveIndex < LevelWaves.Count && i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
                {
                    if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead)
                    {
                        // Set right before StartCoroutine because the coroutine reads them before
                        // its first yield.
                        magicalEnemyIndexCoroutineParam = i;
                        magicalBaseDamageCoroutineParam = baseDamage;
                        StartCoroutine(HurtMagicallySingleEnemy(waveIndex));
                    }
                }
            }
            else
            {
                // A single-target hit goes only to the selected enemy, and only while it is alive.
                if (!LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].isDead)
                {
                    magicalEnemyIndexCoroutineParam = SelectedEnemyIndex;
                    magicalBaseDamageCoroutineParam = baseDamage;
                    StartCoroutine(HurtMagicallySingleEnemy(waveIndex));
                }
            }
        }
    }

    /// <summary>
    /// Harms enemy with certain damage, temporarily disregardings Attack and Health Curves
    /// </summary>
    /// <param name="waveIndex">Wave the damage was meant for.</param>
    private IEnumerator HurtMagicallySingleEnemy(int waveIndex)
    {
        // Checked again after every frame of waiting, so a wave change abandons the hit.
        if (waveIndex == CurrentWaveIndex)
        {
            // Copied before the first yield because EnemyHurtMagically may overwrite the shared
            // fields for the next enemy.
            int magicalEnemyIndex = magicalEnemyIndexCoroutineParam;
            float magicalBaseDamage = magicalBaseDamageCoroutineParam;
            if (GameDirector.instance.gameConstants.DEBUG)
                Debug.Log("LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].lwf.CurrentClip  " + LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].lwf.CurrentClip);
            // Waits until this enemy is back in an idle clip before applying damage, so a hit that
            // lands mid-animation is not overwritten by the hurt reaction. If the enemy never
            // returns to one of these three clips, this coroutine never finishes, unless its wave ends.
            while (LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].lwf.CurrentClip != "Idle" && LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].lwf.CurrentClip != "IdleHurt1" && LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].lwf.CurrentClip != "IdleHurt2")
            {
                // Waits one frame per pass; the wave check that follows ends the coroutine if the
                // wave changed while it waited.
                yield return null;
                if (waveIndex != CurrentWaveIndex) yield break;
            }

            float remainingDamage = 0;
            float damageMultiplier = GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)Hero.heroModel.heroType, (int)LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].enemyModel.enemyType];

            // The base damage is scaled by this hero type's multiplier against the enemy's type.
            // For example, 40 base damage with a multiplier of 1.5 sends 60 to HurtMagically.
            remainingDamage = LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].HurtMagically(magicalBaseDamage * damageMultiplier);

            if (remainingDamage > 0)
            {
                if (GameDirector.instance.gameConstants.DEBUG)
                    Debug.Log("Remaining Magical Damage" + remainingDamage);
                // Overflow spreads to the other living enemies. If that spill cleared the wave,
                // the rest of this coroutine is skipped.
                DistributeDamage(remainingDamage, magicalEnemyIndex, CurrentWaveIndex);
                if (waveIndex != CurrentWaveIndex) yield break;
            }

            Enemy lastEnemy = null;
            if (LevelWaves[CurrentWaveIndex].Enemies[magicalEnemyIndex].isDead)
            {
                RecordEnemyDeath(magicalEnemyIndex);

                // lastEnemy is taken from SelectedEnemyIndex, so in a multi-target hit the
                // callback goes on the selected enemy, which need not be the one at
                // magicalEnemyIndex.
                lastEnemy = LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex];
                if (!NextUndeadEnemyAvailable(CurrentWaveIndex))
                {
                    LevelWaves[CurrentWaveIndex].IsCleared = true;
                    CurrentWaveIndex++;
                    if (CurrentWaveIndex == LevelWaves.Count)
                    {
                        Win();
                    }
                    else
                    {
                        // Same counter setup as in EnemyHurt for the wave change.
                        CurrentAttackingEnemy = LevelWaves[CurrentWaveIndex].Enemies.Count;
                        enemyAttackCount = LevelWaves[CurrentWaveIndex].Enemies.Count;

                        Hero.SetIdle();
                        MoveToNextWave();
                    }
                }
                else
                {
                    for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; ++i)
                    {
                        if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead)
                            LevelWaves[CurrentWaveIndex].Enemies[i].callback = null;
                    }
                    // The magical variant only brings the next target forward and starts no enemy
                    // attacks.
                    lastEnemy.SetAnimationCallback(new CallBackObject(gameObject, "SelectNextUndeadEnemyMagically"));
                }
            }
        }
    }

    /// <summary>
    /// Attacks Hero sequential order
    /// </summary>
    public virtual void EnemyAttack()
    {
        // A hit that fell the last wave's last enemy during this turn has won the fight: the
        // turn ends there.
        if (Hero.isDead || CurrentWaveIndex == LevelWaves.Count)
            return;

        // Each enemy's turn is one call: its animation callback, HeroHurt or HeroEvaded, advances
        // the counters and sets the hero's callback back to EnemyAttack. The turn ends when the
        // counter reaches the living count.
        if (enemyAttackCount < TotalAliveEnmies(CurrentWaveIndex))
        {
            if (GameDirector.instance.currentLevel >= 1)
            {
                // Greys the board through the GameDirector's manager's combatManager reference,
                // for every level from 1 up.
                GameDirector.instance.GetManager().combatManager.GreyoutBoard();
            }
            // Maps the counter to a slot. For example, with two alive and order {2, 1, ...}, count
            // 0 gives enemy 2 and count 1 gives enemy 1.
            CurrentAttackingEnemy = GetCurrentAttackingEnemyIndexAccordingToPosition();

            // Stunned or dead enemies don't attack: the counters move on and this method calls
            // itself for the next slot.
            if (!LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].isDead && !LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].isStunned)
            {
                // A missed roll or an active hero shield turns the hit into an evade.
                if (!LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].isMissed && !Hero.isShielded)
                {
                    LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].SetAnimationCallback(new CallBackObject(gameObject, "HeroHurt"));
                }
                else
                {
                    LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].SetAnimationCallback(new CallBackObject(gameObject, "HeroEvaded"));
                }
                LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].Attack();
            }
            else
            {
                enemyAttackCount++;
                // CurrentAttackingEnemy is set again from the slot lookup on the next call; only
                // the counter decides which enemy comes next.
                CurrentAttackingEnemy++;
                EnemyAttack();
            }
        }
        else
        {
            Debug.Log("Turn complete, enemy attack");
            // Turn end, in order: un-grey the board, record test data, tick stuns and misses, tick
            // the shield, update the blockers, flag the special swap, clear enemy callbacks,
            // notify the game manager and the board, and collect garbage 0.7 s later.
            HideGreyoutBoard();

            // Reads metaMoves and the hero's health before the per-turn timers are ticked.
            CalculateTestData();
            CalculateStunsAndMisses();

            CalculateHeroShield();
            BoardOperations.instance.blockersManager.updateBlockers();

            SwapTwoObject.instance.GetComponent<SwapSpecialObjects>().callNow = true;
            // Clears callbacks before the managers are told the turn is complete, so no callback
            // from this turn fires into the next one.
            this.SetNullInEnemyCallbacks();
            GameDirector.instance.GetManager().TurnComplete();
            BoardOperations.instance.TurnComplete();
            Invoke("GarbageCollection", 0.7f);
        }
    }

    public void GarbageCollection()
    {
        // Forces a full garbage collection and unloads unreferenced assets between turns.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void CalculateHeroShield()
    {
        // Counts down once per turn end, and the shield ends when the count reaches exactly 0. For
        // example, 2 becomes 1 after one turn and 0 after the second, which removes the shield. A
        // count already at 0 or below goes negative and leaves isShielded as it is.
        Hero.shieldedDurationLeft--;
        if (Hero.shieldedDurationLeft == 0)
        {
            Hero.isShielded = false;
        }
    }

    /// <summary>
    /// Sets null in enemy callbacks.
    /// </summary>
    private void SetNullInEnemyCallbacks()
    {
        // The reset covers every enemy of the current wave, dead ones included.
        foreach (Enemy enemy in LevelWaves[CurrentWaveIndex].Enemies)
        {
            // A melee enemy still waiting to return from the hero is sent back now, through
            // SendMessage on the callback's receiver, before its callback is dropped.
            if (enemy.enemyModel.attackType == AttackType.Melee && enemy.callback != null && enemy.callback.methodName == "JumpBackToOriginalPosition")
            {
                enemy.callback.recieverObject.SendMessage(enemy.callback.methodName);
            }

            enemy.callback = null;
            enemy.callbackCalled = false;
        }
    }

    /// <summary>
    /// Gets the index of the current attacking enemy index according to position.
    /// </summary>
    /// <returns>The current attacking enemy index according to position.</returns>
    private int GetCurrentAttackingEnemyIndexAccordingToPosition()
    {
        // Defined only while the counter is below the living count, which EnemyAttack checks
        // before calling. Any other combination returns -1.
        if (TotalAliveEnmies(CurrentWaveIndex) == 1)
        {
            return enemyAttackOrder[0];
        }
        else if (TotalAliveEnmies(CurrentWaveIndex) == 2)
        {
            if (enemyAttackCount == 0)
            {
                return enemyAttackOrder[0];
            }
            else if (enemyAttackCount == 1)
            {
                return enemyAttackOrder[1];
            }
        }
        else if (TotalAliveEnmies(CurrentWaveIndex) == 3)
        {
            if (enemyAttackCount == 0)
            {
                return enemyAttackOrder[0];
            }
            else if (enemyAttackCount == 1)
            {
                return enemyAttackOrder[1];
            }
            else if (enemyAttackCount == 2)
            {
                return enemyAttackOrder[2];
            }
        }
        return -1;
    }

    public Enemy ReturnEnemyNearPosition(Vector3 _position)
    {
        // Returns the first living enemy within 0.5 units of the point, or null when there is
        // none. StartMissIndication uses it to find the enemy under a miss effect.
        for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
        {
            if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead && Vector3.Distance(LevelWaves[CurrentWaveIndex].Enemies[i].transform.position, _position) < 0.5f)
            {
                return LevelWaves[CurrentWaveIndex].Enemies[i];
            }
        }
        return null;
    }

    protected void CalculateStunsAndMisses()
    {
        if (GameDirector.instance.gameConstants.DEBUG)
            Debug.Log("Calculate missssss");
        // Runs once per turn end for every enemy of the wave, dead ones included; both durations
        // go down by one.
        foreach (Enemy enemy in LevelWaves[CurrentWaveIndex].Enemies)
        {
            enemy.stunMovesDuration--;
            enemy.missMovesDuration--;
            // A stun lasts while its count is above 0, and a dead enemy is never set stunned again
            // here.
            if (enemy.stunMovesDuration <= 0)
            {
                enemy.isStunned = false;
            }
            else if (!enemy.isDead)
            {
                enemy.isStunned = true;
            }
            // When the miss effect runs out, the chance is cleared and the indicator hidden.
            if (enemy.missMovesDuration <= 0)
            {
                enemy.isMissed = false;
                enemy.missChance = 0;
                if (enemy.missObject && enemy.missObject.activeSelf)
                    enemy.missObject.SetActive(false);
            }
            else
            {
                // While turns remain, the miss is rolled again each turn end. For example, with
                // missChance 0.3 a roll of 0.25 makes the enemy miss its next attack. Miss rolls
                // once when cast, so a duration of 3 gives that first roll plus re-rolls at the
                // first two turn ends, and the third turn end clears it.
                float randomness = UnityEngine.Random.Range(0f, 1f);
                if (randomness <= enemy.missChance)
                {
                    if (!enemy.isDead)
                    {
                        enemy.isMissed = true;
                    }
                }
                else
                {
                    enemy.isMissed = false;
                }
            }
        }
    }

    /// <summary>
    /// Calculates the test data to compare with test file.
    /// </summary>
    protected void CalculateTestData()
    {
        // Test figures are stored per move in the difficulty manager, indexed by metaMoves.
        int moveNumber = BoardOperations.instance.difficultyManager.metaMoves;
        // metaMoves is used as a 1-based move number. A value of 0 would index -1 and throw.
        // Moves past the arrays' length (MAX_CURVE_ARRAY_SIZE) are not recorded.
        if (moveNumber > BoardOperations.instance.difficultyManager.testTotalDamages.Length)
            return;
        // Damage taken so far and its average per move. For example, 100 max health, 70 current
        // and move 3 store 30 and 10.
        BoardOperations.instance.difficultyManager.testTotalDamages[moveNumber - 1] = Hero.heroModel.totalHealth - Hero.currentHealth;
        BoardOperations.instance.difficultyManager.testAverageDamages[moveNumber - 1] = BoardOperations.instance.difficultyManager.testTotalDamages[moveNumber - 1] / moveNumber;
    }

    public void HeroHurt()
    {
        // Runs when an enemy's attack animation ends. Nothing happens after the final wave, with
        // an out-of-range attacker index, or once every living enemy has acted.
        if (LevelWaves.Count != CurrentWaveIndex && LevelWaves[CurrentWaveIndex].Enemies.Count > CurrentAttackingEnemy && enemyAttackCount < TotalAliveEnmies(CurrentWaveIndex))
        {
            // Damage comes from the attacking enemy, which is passed to the hero.
            Hero.Hurt(LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy]);
            if (Hero.isDead)
            {
                GameDirector.instance.GetManager().fadeBackgroundMusic();
                Debug.Log("Before dying: CurrentWaveIndex = " + CurrentWaveIndex + " and CurrentAttackingEnemy = " + CurrentAttackingEnemy);
                // The death screen waits 1.2 s, but the chain still advances below. The next
                // EnemyAttack returns at once because the hero is dead.
                Invoke("HeroDied", 1.2f);
                // Melee attackers jump back to their place when their animation ends.
                if (LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].enemyModel.attackType == AttackType.Melee)
                {
                    LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].SetAnimationCallback(new CallBackObject(LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].gameObject, "JumpBackToOriginalPosition"));
                }

                enemyAttackCount++;
                CurrentAttackingEnemy++;
                Hero.SetAnimationCallback(new CallBackObject(gameObject, "EnemyAttack"));
            }
            else
            {
                if (LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].enemyModel.attackType == AttackType.Melee)
                {
                    LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].SetAnimationCallback(new CallBackObject(LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].gameObject, "JumpBackToOriginalPosition"));
                }
                // Advances to the next attacker, and the end of the hero's hurt animation calls
                // EnemyAttack for it.
                enemyAttackCount++;
                CurrentAttackingEnemy++;
                Hero.SetAnimationCallback(new CallBackObject(gameObject, "EnemyAttack"));
            }
        }
    }

    public void HeroHurtMagically(float damage)
    {
        // Magical hero damage sits outside the turn chain: no counters or callbacks change, only
        // the death check runs.
        if (GameDirector.instance.gameConstants.DEBUG)
            Debug.Log("Gonna Hurt Hero Magically");
        Hero.HurtMagically(damage);
        if (Hero.isDead)
        {
            GameDirector.instance.GetManager().fadeBackgroundMusic();
            Invoke("HeroDied", 1.2f);
        }
    }

    public void HeroDied()
    {
        // From level 7 on, a revive popup is offered, and only if one isn't already open; earlier
        // levels go straight to the lose screen.
        if (GameDirector.instance.currentLevel > 6)
        {
            if (GameObject.Find("RevivePopup(Clone)") == null)
            {

                GameObject revivePopUp = (GameObject)Instantiate(GameScenePrefabs.instance.RevivePopup);
            }
        }
        else
        {
            GameDirector.instance.GetManager().ShowLoseScreen();
        }
    }

    public void HeroEvaded()
    {
        // Same advance as HeroHurt without damage. The callback is set before Evade so that the
        // evade animation's end runs EnemyAttack.
        if (LevelWaves.Count != CurrentWaveIndex && LevelWaves[CurrentWaveIndex].Enemies.Count > CurrentAttackingEnemy)
        {
            if (LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].enemyModel.attackType == AttackType.Melee)
            {
                LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].SetAnimationCallback(new CallBackObject(LevelWaves[CurrentWaveIndex].Enemies[CurrentAttackingEnemy].gameObject, "JumpBackToOriginalPosition"));
            }
            Hero.SetAnimationCallback(new CallBackObject(gameObject, "EnemyAttack"));
            enemyAttackCount++;
            CurrentAttackingEnemy++;
            Hero.Evade();
        }
    }

    //Powerups ---------------------------------------

    /// <summary>
    /// Activates the Mega strike.
    /// </summary>
    public void MegaStrike()
    {
        // The overlay turns on synchronously, so target taps are ignored until the coroutine turns
        // it off.
        transparentOverlay.SetActive(true);
        StartCoroutine(MegaStrikeCoroutine());
    }

    private IEnumerator MegaStrikeCoroutine()
    {
        // For a Strength hero, damage lands 3.85 s after the title: 1.2 + 0.1 + 0.1 + 0.45 + 0.2 +
        // 0.65 + 1.15. An Agility hero adds 0.35 s, for 4.2 s, and a Mage takes 3.1 s.
        createStrike();
        yield return new WaitForSeconds(powerupTextToAnimationDelay);
        Hero.lwf.PlayClip("SpellAttack");

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[GameDirector.instance.currentHero]);
        GameObject tempSpAttack = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttack, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        GameObject tempSpAttackForce = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttackGatheringForce, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.megastrikeA);
        yield return new WaitForSeconds(0.45f);
        GameObject megaStrikeEnergyBall = null;
        // Each hero type moves the energy ball along its own fixed path. Strength starts at once,
        // while Agility and Mage wait 0.35 s first.
        if (Hero.heroModel.heroType == HeroType.Strength)
        {
            Vector3[] path = new Vector3[6];
            path[0] = new Vector3(-0.676f, 3.3f, heroFoot.z);
            path[1] = new Vector3(-1.69f, 2.2f, heroFoot.z);
            path[2] = new Vector3(-1.69f, 2.2f, heroFoot.z);
            path[3] = new Vector3(-0.42f, 2.33f, heroFoot.z);
            path[4] = new Vector3(0.65f, 2.85f, heroFoot.z);
            path[5] = new Vector3(1.23f, 3.51f, heroFoot.z);

            megaStrikeEnergyBall = (GameObject)Instantiate(GameScenePrefabs.instance.spellAttackEnergyBall, new Vector3(-0.638f, 4.26f, heroFoot.z), Quaternion.identity);
            iTween.MoveTo(megaStrikeEnergyBall, iTween.Hash("path", path, "time", 2.0f, "easetype", iTween.EaseType.linear));
        }
        else if (Hero.heroModel.heroType == HeroType.Agility)
        {
            Hero.isMegaStrike = true;
            Vector3[] path = new Vector3[9];
            path[0] = new Vector3(-0.676f, 3.3f, heroFoot.z);
            path[1] = new Vector3(-0.42f, 2.57f, heroFoot.z);
            path[2] = new Vector3(-0.42f, 2.57f, heroFoot.z);
            path[3] = new Vector3(-0.68f, 2.9f, heroFoot.z);
            path[4] = new Vector3(-1.14f, 3.91f, heroFoot.z);
            path[5] = new Vector3(-1.14f, 3.9f, heroFoot.z);
            path[6] = new Vector3(-1.14f, 3.92f, heroFoot.z);
            path[7] = new Vector3(-0.23f, 5.67f, heroFoot.z);
            path[8] = new Vector3(1.07f, 3.72f, heroFoot.z);

            megaStrikeEnergyBall = (GameObject)Instantiate(GameScenePrefabs.instance.spellAttackEnergyBall, new Vector3(-0.638f, 4.26f, heroFoot.z), Quaternion.identity);
            yield return new WaitForSeconds(0.35f);
            iTween.MoveTo(megaStrikeEnergyBall, iTween.Hash("path", path, "time", 2.0f, "easetype", iTween.EaseType.linear));
        }
        else if (Hero.heroModel.heroType == HeroType.Mage)
        {
            Hero.isMegaStrike = true;
            Vector3[] path = new Vector3[4];
            path[0] = new Vector3(-0.59f, 5.11f, heroFoot.z);
            path[1] = new Vector3(-3.12f, 3.47f, heroFoot.z);
            path[2] = new Vector3(0.2f, 4.12f, heroFoot.z);
            path[3] = new Vector3(1.23f, 4.12f, heroFoot.z);

            megaStrikeEnergyBall = (GameObject)Instantiate(GameScenePrefabs.instance.spellAttackEnergyBall, new Vector3(-0.73f, 4.32f, heroFoot.z), Quaternion.identity);
            yield return new WaitForSeconds(0.35f);
            iTween.MoveTo(megaStrikeEnergyBall, iTween.Hash("path", path, "time", 0.9f, "easetype", iTween.EaseType.linear));
        }

        yield return new WaitForSeconds(0.2f);
        Hero.lwf.PlayClip("MegaStrike");

        if (Hero.heroModel.heroType != HeroType.Mage)
        {
            yield return new WaitForSeconds(0.65f);
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroMegaStrike[GameDirector.instance.currentHero]);

            yield return new WaitForSeconds(1.15f);
        }
        else
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroMegaStrike[GameDirector.instance.currentHero]);
            yield return new WaitForSeconds(0.7f);
        }
        // The ball is removed before the damage call. The damage then waits for the target's idle
        // clip.
        Destroy(megaStrikeEnergyBall);
        // Single-target hit on the selected enemy: MegaStrikeDamage times the hero's base damage.
        // For example, a knob of 3 and base 20 give 60 before the type multiplier.
        EnemyHurtMagically(GameDirector.instance.networkManager.metaManager.BalancingKnobs.MegaStrikeDamage * Hero.heroModel.baseDamage, false, CurrentWaveIndex);
        // The overlay turns off right after the damage call, even if the hit itself is still
        // waiting for an idle clip.
        transparentOverlay.SetActive(false);
        yield return null;
    }


    public void LightningBolt()
    {
        // Overlay on during the whole effect, as in MegaStrike.
        transparentOverlay.SetActive(true);
        StartCoroutine(LightningBoltCoroutine());
    }

    private IEnumerator LightningBoltCoroutine()
    {
        createBolt();
        yield return new WaitForSeconds(powerupTextToAnimationDelay);
        Hero.lwf.PlayClip("SpellAttack");

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[GameDirector.instance.currentHero]);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.boltA);
        GameObject tempSpAttack = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttack, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        GameObject tempSpAttackForce = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttackGatheringForce, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.9f);
        GameObject thunderClouds = (GameObject)Instantiate(GameScenePrefabs.instance.thunderClouds, new Vector3(6.22f, 4.94f, -23), Quaternion.Euler(new Vector3(0f, 0f, -10f)));
        // The clouds fly from off-screen right to 0.2 units right of the selected enemy over 2 s,
        // rotating level as they come.
        iTween.MoveTo(thunderClouds, iTween.Hash("position", new Vector3(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position.x + 0.2f, 4.94f, -21), "time", 2.0f, "easetype", iTween.EaseType.easeOutBack));
        iTween.RotateTo(thunderClouds, iTween.Hash("rotation", new Vector3(0f, 0f, 0f), "time", 2.0f, "easetype", iTween.EaseType.easeOutBack));
        yield return new WaitForSeconds(2.1f);
        iTween.ShakePosition(thunderClouds, iTween.Hash("amount", new Vector3(0.1f, 0.1f, 0f), "time", 2f));
        yield return new WaitForSeconds(1.9f);
        // The original sprite is kept so the flash can switch between it and the lit one over the
        // next frames.
        Sprite thunderCloudsSprite = thunderClouds.GetComponent<SpriteRenderer>().sprite;
        thunderClouds.GetComponent<SpriteRenderer>().sprite = GameScenePrefabs.instance.thunderCloudsLit;
        // The bolts and the camera shake come 6.2 s after the title: 1.2 + 0.1 + 0.9 + 2.1 + 1.9.
        invokeLightningBolt();
        iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0f), "time", 0.3f));
        yield return null;

        thunderClouds.GetComponent<SpriteRenderer>().sprite = thunderCloudsSprite;
        yield return null;

        thunderClouds.GetComponent<SpriteRenderer>().sprite = GameScenePrefabs.instance.thunderCloudsLit;

        // Single-target damage on the selected enemy, applied during the second flash.
        EnemyHurtMagically(GameDirector.instance.networkManager.metaManager.BalancingKnobs.LightningBoltDamage * Hero.heroModel.baseDamage, false, CurrentWaveIndex);

        yield return new WaitForSeconds(0.35f);
        thunderClouds.GetComponent<SpriteRenderer>().sprite = thunderCloudsSprite;
        iTween.MoveTo(thunderClouds, iTween.Hash("position", new Vector3(6.22f, 4.94f, -21), "time", 2.0f));
        yield return new WaitForSeconds(2.0f);
        Destroy(thunderClouds);
        transparentOverlay.SetActive(false);

        // On level 3, when the LightningBolt tutorial isn't completed and no move has been made
        // yet, the tutorial dialog continues after the bolt.
        if (!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.LightningBolt))
        {
            if (GameDirector.instance.currentLevel == 3 && BoardOperations.instance.difficultyManager.moves == 0)
            {
                IntroTutorialDialog dialogScript = GameDirector.instance.GetManager().ActivateMaster();
                dialogScript.PostLightningBolt();
            }
        }
        yield return null;
    }

    public void invokeLightningBolt()
    {
        // Spawns two bolt prefabs at the same point, 0.12 left of and 0.4 below the selected
        // enemy, at depth -20.
        for (int i = 0; i < 2; ++i)
        {
            Vector3 pos = new Vector3(LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position.x - 0.12f, LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position.y - 0.4f, -20);
            Instantiate(GameScenePrefabs.instance.lightningBolt, pos, Quaternion.identity);
        }
    }

    public void WildBoars()
    {
        // Overlay on during the whole effect, as in MegaStrike.
        transparentOverlay.SetActive(true);
        StartCoroutine(WildBoarsCoroutine());
    }

    private IEnumerator WildBoarsCoroutine()
    {
        createBoars();
        yield return new WaitForSeconds(powerupTextToAnimationDelay);
        Hero.lwf.PlayClip("SpellAttack");

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[GameDirector.instance.currentHero]);
        GameObject tempSpAttack = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttack, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        GameObject tempSpAttackForce = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttackGatheringForce, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.9f);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.fireballsA);
        // Fireballs target the standard slot positions for the living count, not the enemies'
        // actual transforms. With another count no fireballs are thrown, but the damage below
        // still applies.
        int totalAliveEnemies = TotalAliveEnmies(CurrentWaveIndex);
        Vector3 fireballStartingPosOffset = new Vector3(-2.3f, 6.9f, -23);
        Vector3 enemy1Position1Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES;
        Vector3 enemy1Position2Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES;
        Vector3 enemy2Position2Enemies = GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES;
        Vector3 enemy1Position3Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_3ENEMIES;
        Vector3 enemy2Position3Enemies = GameDirector.instance.gameConstants.ENEMY2_POSITION_3ENEMIES;
        Vector3 enemy3Position3Enemies = GameDirector.instance.gameConstants.ENEMY3_POSITION_3ENEMIES;

        float minTimeDifference = 0.05f;
        float maxTimeDifference = 0.28f;

        if (totalAliveEnemies == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                // x is scaled by 1 plus a random value in [-0.3, 0.3] and written back, so the
                // offsets build up over the three throws. For example, 2 becomes 2.4 and then
                // 2.16.
                enemy1Position1Enemies.x = enemy1Position1Enemies.x + enemy1Position1Enemies.x * UnityEngine.Random.Range(-0.3f, 0.3f);
                GameObject fireball = (GameObject)Instantiate(GameScenePrefabs.instance.fireballAirStrike, enemy1Position1Enemies + fireballStartingPosOffset, Quaternion.identity);
                // Each fireball flies 0.89 s, and its landing point is passed to
                // InstantiateFireballImpact when it arrives.
                iTween.MoveTo(fireball, iTween.Hash("position", enemy1Position1Enemies, "time", 0.89f, "oncompletetarget", gameObject, "oncomplete", "InstantiateFireballImpact", "oncompleteparams", enemy1Position1Enemies));
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
            }
        }
        else if (totalAliveEnemies == 2)
        {
            for (int i = 0; i < 3; i++)
            {
                enemy1Position2Enemies.x = enemy1Position2Enemies.x + enemy1Position2Enemies.x * UnityEngine.Random.Range(-0.3f, 0.3f);
                GameObject fireball = (GameObject)Instantiate(GameScenePrefabs.instance.fireballAirStrike, enemy1Position2Enemies + fireballStartingPosOffset, Quaternion.identity);
                iTween.MoveTo(fireball, iTween.Hash("position", enemy1Position2Enemies, "time", 0.89f, "oncompletetarget", gameObject, "oncomplete", "InstantiateFireballImpact", "oncompleteparams", enemy1Position2Enemies));
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

                enemy2Position2Enemies.x = enemy2Position2Enemies.x + enemy2Position2Enemies.x * UnityEngine.Random.Range(-0.3f, 0.3f);
                GameObject fireball2 = (GameObject)Instantiate(GameScenePrefabs.instance.fireballAirStrike, enemy2Position2Enemies + fireballStartingPosOffset, Quaternion.identity);
                iTween.MoveTo(fireball2, iTween.Hash("position", enemy2Position2Enemies, "time", 0.89f, "oncompletetarget", gameObject, "oncomplete", "InstantiateFireballImpact", "oncompleteparams", enemy2Position2Enemies));
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
            }
        }
        else if (totalAliveEnemies == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                enemy1Position3Enemies.x = enemy1Position3Enemies.x + enemy1Position3Enemies.x * UnityEngine.Random.Range(-0.3f, 0.3f);
                GameObject fireball = (GameObject)Instantiate(GameScenePrefabs.instance.fireballAirStrike, enemy1Position3Enemies + fireballStartingPosOffset, Quaternion.identity);
                iTween.MoveTo(fireball, iTween.Hash("position", enemy1Position3Enemies, "time", 0.89f, "oncompletetarget", gameObject, "oncomplete", "InstantiateFireballImpact", "oncompleteparams", enemy1Position3Enemies));
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

                enemy2Position3Enemies.x = enemy2Position3Enemies.x + enemy2Position3Enemies.x * UnityEngine.Random.Range(-0.3f, 0.3f);
                GameObject fireball2 = (GameObject)Instantiate(GameScenePrefabs.instance.fireballAirStrike, enemy2Position3Enemies + fireballStartingPosOffset, Quaternion.identity);
                iTween.MoveTo(fireball2, iTween.Hash("position", enemy2Position3Enemies, "time", 0.89f, "oncompletetarget", gameObject, "oncomplete", "InstantiateFireballImpact", "oncompleteparams", enemy2Position3Enemies));
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

                enemy3Position3Enemies.x = enemy3Position3Enemies.x + enemy3Position3Enemies.x * UnityEngine.Random.Range(-0.3f, 0.3f);
                GameObject fireball3 = (GameObject)Instantiate(GameScenePrefabs.instance.fireballAirStrike, enemy3Position3Enemies + fireballStartingPosOffset, Quaternion.identity);
                iTween.MoveTo(fireball3, iTween.Hash("position", enemy3Position3Enemies, "time", 0.89f, "oncompletetarget", gameObject, "oncomplete", "InstantiateFireballImpact", "oncompleteparams", enemy3Position3Enemies));
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
            }
        }

        // Hits every living enemy with BoarsDamage times base damage, each after its own idle
        // wait.
        EnemyHurtMagically(GameDirector.instance.networkManager.metaManager.BalancingKnobs.BoarsDamage * Hero.heroModel.baseDamage, true, CurrentWaveIndex);
        transparentOverlay.SetActive(false);
        yield return null;
    }

    private void InstantiateFireballImpact(object _position)
    {
        // iTween passes the "oncompleteparams" value as an object, so it is unboxed back to a
        // Vector3.
        Vector3 position = (Vector3)_position;
        // The impact effect sits 4 units nearer the camera in z than the landing point.
        Instantiate(GameScenePrefabs.instance.fireballImpact, new Vector3(position.x, position.y, position.z - 4), Quaternion.identity);
        iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(0.1f, 0.1f, 0f), "time", 0.1f));
    }


    public void Stun()
    {
        // Overlay on during the whole effect, as in MegaStrike.
        transparentOverlay.SetActive(true);
        StartCoroutine(StunCoroutine());
    }

    private IEnumerator StunCoroutine()
    {
        createShout();
        yield return new WaitForSeconds(powerupTextToAnimationDelay);
        Hero.lwf.PlayClip("SpellAttack");

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[GameDirector.instance.currentHero]);
        GameObject tempSpAttack = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttack, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        GameObject tempSpAttackForce = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttackGatheringForce, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.08f);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.stunA);
        yield return new WaitForSeconds(0.82f);
        // The stun is set on the selected enemy 2.2 s after the title, before the effect appears,
        // for the knob's number of turn ends.
        LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].isStunned = true;
        LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].stunMovesDuration = GameDirector.instance.networkManager.metaManager.BalancingKnobs.StunMovesDuration;

        GameObject earthquake = (GameObject)Instantiate(GameScenePrefabs.instance.earthquake, new Vector3((LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position.x), (LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex].transform.position.y) - 0.5f, -21), Quaternion.Euler(new Vector3(0f, 0f, 0f)));
        // The earthquake effect is given the enemy it belongs to.
        earthquake.GetComponent<EarthquakeSpell>().enemy = LevelWaves[CurrentWaveIndex].Enemies[SelectedEnemyIndex];

        yield return new WaitForSeconds(2.0f);
        GameObject powerupHelpText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupHelpText, Vector3.zero, Quaternion.identity);
        PowerupHelpTextController helpTextController = powerupHelpText.transform.GetChild(0).GetComponent<PowerupHelpTextController>();
        helpTextController.text = GameDirector.instance.gameConstants.STUN_HELP_TEXT;
        // This coroutine does not turn the overlay off; the overlay is handed to the help text
        // controller along with the text.
        helpTextController.transparentOverlay = transparentOverlay;
        helpTextController.startEffect();
        yield return null;
    }


    public void Miss()
    {
        // The miss state is set for every enemy of the wave right away, dead ones included, and
        // the animation follows.
        transparentOverlay.SetActive(true);
        foreach (Enemy enemy in LevelWaves[CurrentWaveIndex].Enemies)
        {
            enemy.missMovesDuration = GameDirector.instance.networkManager.metaManager.BalancingKnobs.MissChanceMovesDuration;
            enemy.missChance = GameDirector.instance.networkManager.metaManager.BalancingKnobs.MissChance;
            float randomness = UnityEngine.Random.Range(0f, 1f);
            // The cast roll uses a strict comparison, while the per-turn rolls in
            // CalculateStunsAndMisses use <=.
            if (randomness < enemy.missChance)
            {
                enemy.isMissed = true;
            }
            else
            {
                enemy.isMissed = false;
            }
        }
        StartCoroutine(MissCoroutine());
    }

    private IEnumerator MissCoroutine()
    {
        createLight();
        yield return new WaitForSeconds(powerupTextToAnimationDelay);
        Hero.lwf.PlayClip("SpellAttack");

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[GameDirector.instance.currentHero]);
        GameObject tempSpAttack = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttack, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        GameObject tempSpAttackForce = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttackGatheringForce, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.9f);

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.missA);

        // Dazzling balls drop from this point onto each slot position, raised by 1 on y.
        Vector3 screenTop = new Vector3(-2.9f, 8, -16);

        int totalAliveEnemies = TotalAliveEnmies(CurrentWaveIndex);
        Vector3 enemy1Position1Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES;
        Vector3 enemy1Position2Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES;
        Vector3 enemy2Position2Enemies = GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES;
        Vector3 enemy1Position3Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_3ENEMIES;
        Vector3 enemy2Position3Enemies = GameDirector.instance.gameConstants.ENEMY2_POSITION_3ENEMIES;
        Vector3 enemy3Position3Enemies = GameDirector.instance.gameConstants.ENEMY3_POSITION_3ENEMIES;

        enemy1Position1Enemies.y = enemy1Position1Enemies.y + 1;
        enemy1Position2Enemies.y = enemy1Position2Enemies.y + 1;
        enemy2Position2Enemies.y = enemy2Position2Enemies.y + 1;
        enemy1Position3Enemies.y = enemy1Position3Enemies.y + 1;
        enemy2Position3Enemies.y = enemy2Position3Enemies.y + 1;
        enemy3Position3Enemies.y = enemy3Position3Enemies.y + 1;


        float minTimeDifference = 0.05f;
        float maxTimeDifference = 0.28f;

        if (totalAliveEnemies == 1)
        {
            GameObject topDazzle = (GameObject)Instantiate(GameScenePrefabs.instance.dazzlingBall, screenTop, Quaternion.identity);
            // When a ball arrives, StartMissIndication gets its landing point and places the miss
            // marker.
            iTween.MoveTo(topDazzle, iTween.Hash("position", enemy1Position1Enemies, "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "StartMissIndication", "oncompleteparams", enemy1Position1Enemies));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
        }
        else if (totalAliveEnemies == 2)
        {
            GameObject topDazzle = (GameObject)Instantiate(GameScenePrefabs.instance.dazzlingBall, screenTop, Quaternion.identity);
            iTween.MoveTo(topDazzle, iTween.Hash("position", enemy1Position2Enemies, "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "StartMissIndication", "oncompleteparams", enemy1Position2Enemies));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

            GameObject topDazzle1 = (GameObject)Instantiate(GameScenePrefabs.instance.dazzlingBall, screenTop, Quaternion.identity);
            iTween.MoveTo(topDazzle1, iTween.Hash("position", enemy2Position2Enemies, "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "StartMissIndication", "oncompleteparams", enemy2Position2Enemies));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
        }
        else if (totalAliveEnemies == 3)
        {
            GameObject topDazzle = (GameObject)Instantiate(GameScenePrefabs.instance.dazzlingBall, screenTop, Quaternion.identity);
            iTween.MoveTo(topDazzle, iTween.Hash("position", enemy1Position3Enemies, "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "StartMissIndication", "oncompleteparams", enemy1Position3Enemies));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

            GameObject topDazzle1 = (GameObject)Instantiate(GameScenePrefabs.instance.dazzlingBall, screenTop, Quaternion.identity);
            iTween.MoveTo(topDazzle1, iTween.Hash("position", enemy2Position3Enemies, "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "StartMissIndication", "oncompleteparams", enemy2Position3Enemies));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

            GameObject topDazzle2 = (GameObject)Instantiate(GameScenePrefabs.instance.dazzlingBall, screenTop, Quaternion.identity);
            iTween.MoveTo(topDazzle2, iTween.Hash("position", enemy3Position3Enemies, "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "StartMissIndication", "oncompleteparams", enemy3Position3Enemies));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
        }

        // As in StunCoroutine, the overlay goes to the help text controller with the text.
        yield return new WaitForSeconds(2.0f);
        GameObject powerupHelpText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupHelpText, Vector3.zero, Quaternion.identity);
        PowerupHelpTextController helpTextController = powerupHelpText.transform.GetChild(0).GetComponent<PowerupHelpTextController>();
        helpTextController.text = GameDirector.instance.gameConstants.MISS_CHANCE_HELP_TEXT;
        helpTextController.transparentOverlay = transparentOverlay;
        helpTextController.startEffect();
        yield return null;
    }

    private void StartMissIndication(object _position)
    {
        Vector3 position = (Vector3)_position;
        GameObject missObject = (GameObject)Instantiate(GameScenePrefabs.instance.missIndication, new Vector3(position.x - 0.5f, position.y + 0.1f, position.z - 4), Quaternion.identity);
        // Subtracting 1 from y undoes the +1 raise in MissCoroutine, so the lookup lands on the
        // enemy's slot position.
        Enemy enemy = ReturnEnemyNearPosition(new Vector3(position.x, position.y - 1, position.z));
        // The marker is stored on the enemy, and CalculateStunsAndMisses hides it when the miss
        // effect runs out.
        enemy.missObject = missObject;
        enemy.missObject.SetActive(true);
    }


    public void EarthenSpirits()
    {
        // Overlay on during the whole effect, as in MegaStrike.
        transparentOverlay.SetActive(true);
        StartCoroutine(EarthenSpiritsCorountine());
    }

    public IEnumerator EarthenSpiritsCorountine()
    {
        createQuake();
        yield return new WaitForSeconds(powerupTextToAnimationDelay);

        Hero.lwf.PlayClip("SpellAttack");

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[GameDirector.instance.currentHero]);
        GameObject tempSpAttack = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttack, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        GameObject tempSpAttackForce = (GameObject)Instantiate(GameScenePrefabs.instance.SpellAttackGatheringForce, heroFoot, Quaternion.identity);
        yield return new WaitForSeconds(0.9f);

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.serpentA);

        GameObject serpent = (GameObject)Instantiate(GameScenePrefabs.instance.serpentsSpit, Vector3.zero, Quaternion.identity);
        SerpentsSpitController serpentController = serpent.GetComponent<SerpentsSpitController>();

        // The serpent is removed 2 s later by its own coroutine, while this one goes on throwing
        // spit.
        StartCoroutine(DeleteSerpent(serpentController));

        int totalAliveEnemies = TotalAliveEnmies(CurrentWaveIndex);
        Vector3 enemy1Position1Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_1ENEMIES;
        Vector3 enemy1Position2Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES;
        Vector3 enemy2Position2Enemies = GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES;
        Vector3 enemy1Position3Enemies = GameDirector.instance.gameConstants.ENEMY1_POSITION_3ENEMIES;
        Vector3 enemy2Position3Enemies = GameDirector.instance.gameConstants.ENEMY2_POSITION_3ENEMIES;
        Vector3 enemy3Position3Enemies = GameDirector.instance.gameConstants.ENEMY3_POSITION_3ENEMIES;

        // Spit targets are the slot positions raised by 0.5 on y; the spit only moves and does no
        // damage itself.
        enemy1Position1Enemies.y = enemy1Position1Enemies.y + 0.5f;
        enemy1Position2Enemies.y = enemy1Position2Enemies.y + 0.5f;
        enemy2Position2Enemies.y = enemy2Position2Enemies.y + 0.5f;
        enemy1Position3Enemies.y = enemy1Position3Enemies.y + 0.5f;
        enemy2Position3Enemies.y = enemy2Position3Enemies.y + 0.5f;
        enemy3Position3Enemies.y = enemy3Position3Enemies.y + 0.5f;

        float minTimeDifference = 0.05f;
        float maxTimeDifference = 0.28f;

        yield return new WaitForSeconds(1f);

        if (totalAliveEnemies == 1)
        {
            GameObject spit = (GameObject)Instantiate(serpentController.spitPrefab, serpentController.spitStartObject.transform.position, Quaternion.identity);
            iTween.MoveTo(spit, iTween.Hash("position", enemy1Position1Enemies, "time", 1.5f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
        }
        else if (totalAliveEnemies == 2)
        {
            GameObject spit = (GameObject)Instantiate(serpentController.spitPrefab, serpentController.spitStartObject.transform.position, Quaternion.identity);
            iTween.MoveTo(spit, iTween.Hash("position", enemy1Position2Enemies, "time", 1.5f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

            GameObject spit1 = (GameObject)Instantiate(serpentController.spitPrefab, serpentController.spitStartObject.transform.position, Quaternion.identity);
            iTween.MoveTo(spit1, iTween.Hash("position", enemy2Position2Enemies, "time", 1.5f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
        }
        else if (totalAliveEnemies == 3)
        {
            GameObject spit = (GameObject)Instantiate(serpentController.spitPrefab, serpentController.spitStartObject.transform.position, Quaternion.identity);
            iTween.MoveTo(spit, iTween.Hash("position", enemy1Position3Enemies, "time", 1.5f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

            GameObject spit1 = (GameObject)Instantiate(serpentController.spitPrefab, serpentController.spitStartObject.transform.position, Quaternion.identity);
            iTween.MoveTo(spit1, iTween.Hash("position", enemy2Position3Enemies, "time", 1.5f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));

            GameObject spit2 = (GameObject)Instantiate(serpentController.spitPrefab, serpentController.spitStartObject.transform.position, Quaternion.identity);
            iTween.MoveTo(spit2, iTween.Hash("position", enemy3Position3Enemies, "time", 1.5f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeDifference, maxTimeDifference));
        }

        // One hit to every living enemy, then the wave's survivors are stunned.
        List<Enemy> enemies = LevelWaves[CurrentWaveIndex].Enemies;
        EnemyHurtMagically(GameDirector.instance.networkManager.metaManager.BalancingKnobs.EarthenSpiritsDamage * Hero.heroModel.baseDamage, true, CurrentWaveIndex);
        // EnemyHurtMagically only starts coroutines, so isDead here reflects just the hits that
        // applied synchronously. Enemies whose hit is still waiting for an idle clip are stunned
        // before that hit lands.
        foreach (Enemy enemy in enemies)
        {
            if (!enemy.isDead)
            {
                enemy.isStunned = true;
                enemy.stunMovesDuration = GameDirector.instance.networkManager.metaManager.BalancingKnobs.EarthenSpiritsStunMovesDuration;
                // Each survivor is set idle and its stun visual is created.
                enemy.SetIdle();
                enemy.StunObjectInstantiation();
            }
        }

        yield return new WaitForSeconds(2.0f);
        GameObject powerupHelpText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupHelpText, Vector3.zero, Quaternion.identity);
        PowerupHelpTextController helpTextController = powerupHelpText.transform.GetChild(0).GetComponent<PowerupHelpTextController>();
        helpTextController.text = GameDirector.instance.gameConstants.QUAKE_HELP_TEXT;
        helpTextController.transparentOverlay = transparentOverlay;
        helpTextController.startEffect();
        yield return null;
    }

    private IEnumerator DeleteSerpent(SerpentsSpitController serpentController)
    {
        // Removes the serpent 2 s after it appears, whatever the spit is doing.
        yield return new WaitForSeconds(2.0f);
        serpentController.DestroySerpent();
        yield return null;
    }


    /// <summary>
    /// The rest of this included functions for Power Ups
    /// The next lines are for Power Ups
    /// </summary>
    public void createStrike()
    {
        // Each powerup title shows a rainbow burst and a title text at the constants' position,
        // writing the name into the "ScoreBlue" label. This is MegaStrike's title.
        Vector3 textPosition = new Vector3(GameDirector.instance.gameConstants.POWERUP_TEXT_POSX, GameDirector.instance.gameConstants.POWERUP_TEXT_POSY, GameDirector.instance.gameConstants.POWERUP_TEXT_POSZ);
        GameObject rainbowBurst = (GameObject)Instantiate(GameScenePrefabs.instance.rainbowBurst, textPosition, Quaternion.identity);
        GameObject powerupText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupText, textPosition, Quaternion.identity);
        powerupText.transform.FindChild("ScoreBlue").gameObject.GetComponent<UILabel>().text = "Endless Rage";
    }

    /// <summary>
    /// Same title pattern, for WildBoars.
    /// </summary>
    public void createBoars()
    {
        Vector3 textPosition = new Vector3(GameDirector.instance.gameConstants.POWERUP_TEXT_POSX, GameDirector.instance.gameConstants.POWERUP_TEXT_POSY, GameDirector.instance.gameConstants.POWERUP_TEXT_POSZ);
        GameObject rainbowBurst = (GameObject)Instantiate(GameScenePrefabs.instance.rainbowBurst, textPosition, Quaternion.identity);
        GameObject powerupText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupText, textPosition, Quaternion.identity);
        powerupText.transform.FindChild("ScoreBlue").gameObject.GetComponent<UILabel>().text = "Wrath\nof The Gods";
    }

    /// <summary>
    /// Same title pattern, for Stun.
    /// </summary>
    public void createShout()
    {
        Vector3 textPosition = new Vector3(GameDirector.instance.gameConstants.POWERUP_TEXT_POSX, GameDirector.instance.gameConstants.POWERUP_TEXT_POSY, GameDirector.instance.gameConstants.POWERUP_TEXT_POSZ);
        GameObject rainbowBurst = (GameObject)Instantiate(GameScenePrefabs.instance.rainbowBurst, textPosition, Quaternion.identity);
        GameObject powerupText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupText, textPosition, Quaternion.identity);
        powerupText.transform.FindChild("ScoreBlue").gameObject.GetComponent<UILabel>().text = "Pit of Doom";
    }

    /// <summary>
    /// Same title pattern, for LightningBolt.
    /// </summary>
    public void createBolt()
    {
        Vector3 textPosition = new Vector3(GameDirector.instance.gameConstants.POWERUP_TEXT_POSX, GameDirector.instance.gameConstants.POWERUP_TEXT_POSY, GameDirector.instance.gameConstants.POWERUP_TEXT_POSZ);
        GameObject rainbowBurst = (GameObject)Instantiate(GameScenePrefabs.instance.rainbowBurst, textPosition, Quaternion.identity);
        GameObject powerupText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupText, textPosition, Quaternion.identity);
        powerupText.transform.FindChild("ScoreBlue").gameObject.GetComponent<UILabel>().text = "Thunderous\nFury";
    }

    /// <summary>
    /// Same title pattern, for Miss.
    /// </summary>
    public void createLight()
    {
        Vector3 textPosition = new Vector3(GameDirector.instance.gameConstants.POWERUP_TEXT_POSX, GameDirector.instance.gameConstants.POWERUP_TEXT_POSY, GameDirector.instance.gameConstants.POWERUP_TEXT_POSZ);
        GameObject rainbowBurst = (GameObject)Instantiate(GameScenePrefabs.instance.rainbowBurst, textPosition, Quaternion.identity);
        GameObject powerupText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupText, textPosition, Quaternion.identity);
        powerupText.transform.FindChild("ScoreBlue").gameObject.GetComponent<UILabel>().text = "Divine\nIntervention";
    }

    /// <summary>
    /// Same title pattern, for EarthenSpirits.
    /// </summary>
    public void createQuake()
    {
        Vector3 textPosition = new Vector3(GameDirector.instance.gameConstants.POWERUP_TEXT_POSX, GameDirector.instance.gameConstants.POWERUP_TEXT_POSY, GameDirector.instance.gameConstants.POWERUP_TEXT_POSZ);
        GameObject rainbowBurst = (GameObject)Instantiate(GameScenePrefabs.instance.rainbowBurst, textPosition, Quaternion.identity);
        GameObject powerupText = (GameObject)Instantiate(GameScenePrefabs.instance.PowerupText, textPosition, Quaternion.identity);
        powerupText.transform.FindChild("ScoreBlue").gameObject.GetComponent<UILabel>().text = "Serpent's Spit";
    }

    /// <summary>
    /// BOSS CASES RELATED FUNCTIONS 
    /// </summary>
    public bool PlaceBlockerByBoss(float duration)
    {
        // Only the first living enemy whose codeName ends in "Boss" and does not contain "Goblin"
        // casts. The return value tells the caller whether a cast started.
        for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
        {
            if (LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.codeName.EndsWith("Boss") && !LevelWaves[CurrentWaveIndex].Enemies[i].isDead && !LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.codeName.Contains("Goblin"))
            {
                Debug.Log("Going to Call IEnumerator EmitBossSpellRadiations");
                StartCoroutine(EmitBossSpellRadiations(LevelWaves[CurrentWaveIndex].Enemies[i], duration, i));
                return true;
            }
        }
        return false;
    }

    private IEnumerator EmitBossSpellRadiations(Enemy enemy, float timeToEmit, int index)
    {
        // Waits a frame at a time until the boss's clip name contains "Idle", which matches more
        // clip names than the three that HurtMagicallySingleEnemy waits for.
        while (!LevelWaves[CurrentWaveIndex].Enemies[index].lwf.CurrentClip.Contains("Idle"))
        {
            Debug.Log("Enemies idle now");
            yield return null;
        }
        Debug.Log("Going to play spell cast animation");
        LevelWaves[CurrentWaveIndex].Enemies[index].lwf.PlayClip("SpellCast");
        Debug.Log("Started spell cast animation");

        yield return new WaitForSeconds(0.35f);

        // Both the boss's own cast sound from its bundle and the shared summon sound play.
        SoundFxManager.instance.PlaySound(enemy.enemyModel.assetBundle.Load("enemySpellCast") as AudioClip);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.enemySpellSummon);

        yield return new WaitForSeconds(0.1f);
        GameObject InitialBossEffect = (GameObject)Instantiate(GameScenePrefabs.instance.InitialBossEffect, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        // Both effects are parented to the boss's animation object and placed by local offsets, so
        // they follow the boss.
        InitialBossEffect.transform.parent = enemy.lwf.gameObject.transform;
        InitialBossEffect.transform.localPosition = new Vector3(-0.53f, -2.85f, -2);
        InitialBossEffect.name = "InitialBossEffect";
        yield return new WaitForSeconds(0.45f);

        GameObject BossSpellRadiations = (GameObject)Instantiate(GameScenePrefabs.instance.FireBallBossEffect, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        BossSpellRadiations.transform.parent = enemy.lwf.gameObject.transform;
        BossSpellRadiations.transform.localPosition = new Vector3(-0.33f, 1.95f, -2);
        BossSpellRadiations.name = "BossSpellRadiations";
        yield return null;
    }

    public void RunBossTauntAnimation()
    {
        for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
        {
            // Unlike PlaceBlockerByBoss, every matching living boss taunts.
            if (LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.codeName.EndsWith("Boss") && !LevelWaves[CurrentWaveIndex].Enemies[i].isDead && !LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.codeName.Contains("Goblin"))
            {
                LevelWaves[CurrentWaveIndex].Enemies[i].lwf.PlayClip("Taunt");
                SoundFxManager.instance.PlaySound(LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.assetBundle.Load("enemyTaunt") as AudioClip);
            }
        }
    }
    public void RunBossSpellFailAnimation()
    {
        bool bossPlays = false;
        for (int i = 0; i < LevelWaves[CurrentWaveIndex].Enemies.Count; i++)
        {
            if (LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.codeName.EndsWith("Boss"))
            {
                if (!LevelWaves[CurrentWaveIndex].Enemies[i].isDead && !LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.codeName.Contains("Goblin"))
                {
                    LevelWaves[CurrentWaveIndex].Enemies[i].lwf.PlayClip("SpellFail");
                    SoundFxManager.instance.PlaySound(LevelWaves[CurrentWaveIndex].Enemies[i].enemyModel.assetBundle.Load("enemySigh") as AudioClip);
                    // The peg destroyer is released once the fail animation has played.
                    LevelWaves[CurrentWaveIndex].Enemies[i].SetAnimationCallback(new CallBackObject(BoardOperations.instance.pegDestroyer.gameObject, "ReleaseBusy"));
                    // Marks that a boss will release the peg destroyer itself through its
                    // animation callback.
                    bossPlays = true;
                }
            }
        }
        if (!bossPlays)
        {
            // With no living boss to play the fail animation, the peg destroyer is released at
            // once so it doesn't stay busy.
            BoardOperations.instance.pegDestroyer.busy = false;
        }
    }

    /// <summary>
    /// HURT HERO MAGICALLY BECAUSE OF THE BLOCKERS ( THE OLD WAY !!!!!!!!!!!)
    /// </summary>
    private void HurtHeroMagicallyForBlockers()
    {
        // Two separate hits, HAUNT_PEG_DAMAGE and then THUG_PEG_DAMAGE, each times the hero's base
        // damage and each followed by HeroHurtMagically's death check.
        HeroHurtMagically(GameDirector.instance.gameConstants.HAUNT_PEG_DAMAGE * Hero.heroModel.baseDamage);
        HeroHurtMagically(GameDirector.instance.gameConstants.THUG_PEG_DAMAGE * Hero.heroModel.baseDamage);
    }

}
