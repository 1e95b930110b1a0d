/*
 * Holds references to prefabs, sprites and UI fonts assigned in the Unity inspector, and exposes
 * them through a static field while this component is active. Awake publishes the component as
 * instance, and OnDisable clears it. So instance is null before Awake runs and after the component
 * is disabled. The class does no work of its own: Start and Update are empty, and every field is
 * public data filled in the editor.
 */
using UnityEngine;

public class GameScenePrefabs : MonoBehaviour 
{
    /// <summary>
    /// The last component to run Awake wins. If two of these exist, instance points at whichever
    /// woke most recently, and disabling either one sets it to null even while the other is still
    /// active.
    /// </summary>
    public static GameScenePrefabs instance;

    /// <summary>
    /// Nothing in this class ties a prefab array to the sprite array beside it by index or length.
    /// Any correspondence between playingObjectPrefabs and playingObjectSprites, or between the
    /// haunted, thug and disabled pairs, comes only from how they are filled in the inspector.
    /// </summary>
    public GameObject[] playingObjectPrefabs;
    public Sprite[] playingObjectSprites;

    public GameObject[] blastPrefabs;

    public GameObject[] hauntedPrefabs;
    public Sprite[] hauntedSprites;
    
    public GameObject[] thugPrefabs;
    public Sprite[] thugSprites;

    public GameObject[] disabledPrefabs;
    public Sprite[] disabledSprites;

    public GameObject[] horizontalPrefabs;
    public GameObject[] verticalPrefabs;
    
    public GameObject universalPlayingObjectPrefab;

    public GameObject[] jellyPrefab;

    public GameObject pegMovesLeft;
    public GameObject horWavePrefab;

    public GameObject verWavePrefab;

    public GameObject blastPrefab;

    public GameObject electricFieldPrefab;

    public GameObject playingObjectBackDPrefab;
    public GameObject starParticles;
    public GameObject smokeParticles;

    public GameObject playingObjectBackLPrefab;

    public GameObject scorePrefab;
    public GameObject fireBall;
    public GameObject miniHitEffect;
    public GameObject colliderObstructor;
    public GameObject transparentOverlay;
    public GameObject[] scoreFont;
    public GameObject hand;
    public GameObject swipeHere;
    public GameObject damage;

    public UIFont uiFontRed;
    public UIFont uiFontYellow;
    public UIFont uiFontGreen;
    public UIFont uiFontBlue;

    public GameObject scorePercent;

    public GameObject glow;

    public GameObject Enemy;
    public GameObject Hero;
    public GameObject EnemyTraining;
    public GameObject bolt;
    public GameObject boars;
    public GameObject quake;
    public GameObject strike;
    public GameObject light;
    public GameObject shout;
    public GameObject miss;
    public GameObject stun;
    public GameObject extraDamage;
    public GameObject rainbowBurst;
    public GameObject lightningBall;
    public GameObject lightningBolt;
    public GameObject thunderClouds;
    public Sprite thunderCloudsLit;
    public GameObject earthquake;
    public GameObject zombieArms;
    public GameObject sacredGroun;
    public GameObject zzz;
    public GameObject zzzAnimation;
    public GameObject fireballAirStrike;
    public GameObject fireballImpact;
    public GameObject dazzlingBall;
    public GameObject missIndication;

    public GameObject arrow;
    public GameObject shield;
    public GameObject enemyStats;
    public GameObject tapHere;
    public GameObject longTapHere;
    public GameObject[] pegExplosion;
    public GameObject[] blastPegExplosion;
    public GameObject[] linePegExplosion;
    public GameObject ColorBombExplosion;
    public GameObject ColorBombTrail;
    public GameObject ColorBombTrailHitExplosion;
    public GameObject DisabledPegExplosion;
    public GameObject ThuggedHeroHurtEffect;
    public GameObject HauntedHeroHurtEffect;
    public GameObject fireBallThugged;
    public GameObject fireBallHaunted;
    public GameObject lineDestroyerArrow;
    public GameObject tutorialPrefab;
    public GameObject darkForestPrefab;
    public GameObject waveEnemyIcon;
    public GameObject EnemyTutorialMask;
    public GameObject MageChainLightning;
    public GameObject MageMegaLightning;
    public GameObject PowerUpUI;
    public GameObject WinPopUp;
    public GameObject LosePopup;
    public GameObject SoundObject;
    public GameObject TrainingWinPopup;
    public GameObject SpellAttack;
    public GameObject SpellAttackGatheringForce;
    public GameObject MissText;
    public GameObject spellAttackEnergyBall;
    public GameObject serpentsSpit;
    public GameObject PowerupText;
    public GameObject PowerupHelpText;
    public GameObject UndeadSpit;
    public GameObject VsLeaves;
    public Sprite TreasureBoxOpen;
    public Sprite TreasureBoxEmpty;
    public GameObject TreasureCrystal;
    public GameObject HealthBarParticleEffects;
    public GameObject TreasureBoxSparkle;
    public GameObject TreasureBoxText;
    public GameObject HeroInfoPopup;
    public GameObject AddLivesScreen;
    public GameObject ShopPopup;
    public GameObject RevivePopup;
    public GameObject DisableBlockerIntermediateEffect;
    public GameObject DisableBlockerStartingEffect;
    public GameObject DisableBlockerBossEffect;
    public GameObject DisableSwapStartingEffect;
    public GameObject FireBallBossEffect;
    public GameObject InitialBossEffect;

    public GameObject HeroRevivalEffect;

    // Use this for initialization
	void Awake () 
	{
        // This is set in Awake rather than Start, so the reference exists before the Start methods
        // of objects loaded with the scene run. It overwrites any earlier instance without
        // checking.
        instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    
    }

    void OnDisable()
    {
        // Cleared on disable rather than on destroy, so a disabled but existing component can no
        // longer be reached through instance. Re-enabling it does not restore the reference,
        // because Awake runs only once per object.
        instance = null;
    }
}
