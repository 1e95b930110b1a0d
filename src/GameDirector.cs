/*
 * Holds game-wide values and runs one director object that survives scene loads.
 * GameDirector.Awake publishes itself through the static instance, builds one GameConstants and
 * one Configurations, and keeps the screen awake; other code reaches those values through
 * instance. Scene changes go through LoadLevel, which raises a loading screen and, when leaving
 * the Map or Game scenes, detours through an intermediate scene; RemoveLoadingScreen slides a
 * screen away later. The escape key and the rate-us timer open popups whose button callbacks are
 * methods on this object, named by string, and the rate-us answer is remembered in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Plain class whose public fields carry game-wide values. Most are set by initializers, while the
/// constructor fills the backup list, the damage table and the enemy and hero positions.
/// GameDirector.Awake creates the one instance it uses.
/// </summary>
public class GameConstants
{
	#region csharp-like

	public bool DEBUG = false;

	/// <summary>
	/// Starts empty; the constructor adds six names.
	/// </summary>
	public List<string> CLASSES_TO_BACKUP = new List<string>();
	
	#endregion
	
	#region game-playing-related

	public float GAP_BETWEEN_OBJECTS = 1.0f;
	public float SWAPPING_TIME = 0.35f;
	public float OBJECT_FALLING_DURATION = 0.5f;
	
	/// <summary>
	/// Enemy positions are grouped by how many enemies are on screen, with three, two and one slot
	/// sets, and each count has a matching hero attack point below; all are assigned in the
	/// constructor.
	/// </summary>
	public Vector3 ENEMY1_POSITION_3ENEMIES;
	public Vector3 ENEMY2_POSITION_3ENEMIES;
	public Vector3 ENEMY3_POSITION_3ENEMIES;

	public Vector3 ENEMY1_POSITION_2ENEMIES;
	public Vector3 ENEMY2_POSITION_2ENEMIES;
	
	public Vector3 ENEMY1_POSITION_1ENEMIES;
	
	public Vector3 HERO_ATTACK_POINT_3ENEMIES;
	public Vector3 HERO_ATTACK_POINT_2ENEMIES;
	public Vector3 HERO_ATTACK_POINT_1ENEMIES;
	
	public float POWERUP_TEXT_POSX;
	public float POWERUP_TEXT_POSY;
	public float POWERUP_TEXT_POSZ;
	public float POWERUP_CHANCE = 1.0f;
	
	public float AVERAGE_DAMAGE_DIFFERENCE_THRESHOLD = 0.05f;
	public int MAX_OUTBOUND_TRIES = 6;
	public int MAX_CURVE_ARRAY_SIZE = 50;
	public int TRIES_TO_REMOVE_MATCHES = 127;
	
	public float BLOCKER_SWAPPING_TIME = 1.2f;
	
	/// <summary>
	/// A 3 by 3 table filled in the constructor, indexed [row, column] from 0 to 2, so any index
	/// outside that range throws.
	/// </summary>
	public float[,] DAMAGE_MULTIPLIERS;
	
	#endregion
	
	#region Videos

	public float HERO_INITIAL_XDISTANCE = 3.5f;
	
	public float GAME_VERSION = 1.25f;
	
	public string DEV_APP_KEY = "YOUR_PARSE_DEV_APP_ID";
	public string DEV_REST_API_KEY = "YOUR_PARSE_DEV_REST_API_KEY";
	public string INAPP_DEV_URL = "http://game-dev.example/";
	
	public string PROD_APP_KEY = "YOUR_PARSE_PROD_APP_ID";
	public string PROD_REST_API_KEY = "YOUR_PARSE_PROD_REST_API_KEY";
	public string INAPP_PROD_URL = "http://game-prod.example/";
	
	public float GREYOUT_COLLIDER_POSX = 0.22f;
	public float GREYOUT_COLLIDER_POSY = 3.8f;
	public float GREYOUT_COLLIDER_POSZ = -9.9f;
	
	public string INVITE_MESSAGE = "Come play this game";
	
	public string ASK_LIVES_MESSAGE = "Please send me a life";
	
	public string SEND_LIVES_MESSAGE = "Life sent";
	
	/// <summary>
	/// Read from Application when the instance is built, which happens in GameDirector.Awake.
	/// </summary>
	public string PERSISTENT_DATA_PATH = Application.persistentDataPath;
	
	public string GAME_PLAYSTORE_URL = "https://play.google.com/store/apps/details?id=com.melbeza.kingdomcome";
	
	public string	PLAYSTORE_RATE_URL = "https://play.google.com/store/apps/details?id=com.melbeza.kingdomcome";
	public string	AMAZONSTORE_RATE_URL = "http://www.amazon.com/gp/mas/dl/android?p=com.melbeza.kingdomcome";
	public string IOS_STORE_URL = "https://itunes.apple.com/us/app/kingdom-come-puzzle-quest/id959819181";
	
	public string CONFIGURATION_TABLE_NAME = "Configuration";
	public string CONFIGURATION_FILENAME = "config";
	
	public string CHARACTER_ASSETS_MODEL_FILENAME = "characterAssetsModels";
	public string LOCAL_CHARACTERASSETSMODELS_FILENAME = "characterAssetsModels";
	
	public string LOCAL_META_FILENAME = "meta";
	public string LOCAL_USER_FILENAME = "user";
	
	public float DISTANCE_BETWEEN_WAVES = 5.5f;
	
	public float HAUNT_PEG_DAMAGE = 2.1f;
	public float THUG_PEG_DAMAGE = 2.1f;
	
	/// <summary>
	/// Counts the members of TutorialsEnum at construction, so adding a member changes this value
	/// without editing this line.
	/// </summary>
	public int TUTORIAL_ENUM_COUNT = Enum.GetValues(typeof(TutorialsEnum)).Length;
	
	public int LEVELS_SAVED_IN_RESOURCES = 40;
	public int NEXT_N_LEVELS_TO_LOAD = 3;
	
	public int LIFE_REGEN_TIME = 1800;
	public int LIFE_REGEN_CAP = 5;
	public int LIFE_COST = 50;
	
	public string LIFE_REGEN_FULL = "Lives Full";
	public string GAME_NAME = "Kingdom Come";
	
	public string CONNECTIVITY_PROBLEM = "Seems like there's a connectivity problem. Please check your Internet connection and try again.";
	
	public string FB_LOGIN_CANCEL = "Facebook login canceled.";
	public string PARSE_FB_LOGIN_ERROR = "Sorry! Your request couldn't be processed.";
	public string FB_USER_INFO_ERROR = "Uh-Oh! We're unable to get user info from Facebook.";
	public string FACEBOOK_SYNCED = "Cheers! Your account is synced with Facebook.";
	
	//DEFAULT UPGRADES WITH EACH HERO
	public string AGILITY_HERO_DEFAULT_SWORD_ID = "001";
	public string AGILITY_HERO_DEFAULT_ARMOR_ID = "051";
	public string STRENGTH_HERO_DEFAULT_SWORD_ID = "101";
	public string STRENGTH_HERO_DEFAULT_ARMOR_ID = "151";
	public string MAGE_HERO_DEFAULT_SWORD_ID = "201";
	public string MAGE_HERO_DEFAULT_ARMOR_ID = "251";

	
	public int HERO_SHIELD_DURATION = 2;
	public float PENALIZED_DIFFICULTYINDEX_MIN_THRESHOLD;	// below this wrapper two-enemies are shown
	public float PENALIZED_DIFFICULTYINDEX_MAX_THRESHOLD = 0.7f; //if level difficulty is above this threshold powerup stage spawns

	
	//dynamic difficulty balancing related constants
	public float MAX_LEVEL_DIFFICULTY_TO_TRIGGER_THIRD_WRAPPER = 0.65f;
	public float MAX_IN_APP_UPGRADE_DIFFICULTY_INDEX_MODIFIER = 0.15f; // the amount of dif index that can be reduced in total by using max-leveled sword/armor

	
	//REVIVAL
	public int CRYSTALS_NEEDED_TO_REVIVE = 10;
	
	//OTHER POWERUPS TEXTS
	public string MISS_CHANCE_HELP_TEXT = "You might dodge the\nenemies' attack for next 4 moves";
	public string STUN_HELP_TEXT = "Enemy can't attack\nyou for next 2 moves";
	public string QUAKE_HELP_TEXT = "All enemies won't\nattack for next move";
	
	public string DEFAULT_PASSWORD = "YOUR_DEFAULT_PASSWORD";
	
	public string ONE_LIFE_ADDED_TITLE = "Kingdom Come";
	public string ONE_LIFE_ADDED_TEXT = "A life has been added";
	public int ONE_LIFE_ID = 4;
	
	public string LIVES_FULL_TITLE = "Kingdom Come";
	public string LIVES_FULL_TEXT = "You have full lives";
	public int LIVES_FULL_ID = 5;
	
	public string ONE_DAY_TITLE = "Kingdom Come";
	public string ONE_DAY_TEXT = "Your champion awaits your command!";
	/// <summary>
	/// 86400 is the number of seconds in a day, so the two-day, week and fortnight periods below
	/// come to 172800, 604800 and 1209600.
	/// </summary>
	public int ONE_DAY_PERIOD = 86400;
	/// <summary>
	/// The notification ids here and below take the values 1 to 8 with no repeats.
	/// </summary>
	public int ONE_DAY_ID = 1;
	
	public string TWO_DAY_TITLE = "Kingdom Come";
	public string TWO_DAY_TEXT = "The evil army is growing, help!";
	public int TWO_DAY_PERIOD = 86400*2;
	public int TWO_DAY_ID = 2;
	
	public string WEEK_TITLE = "Kingdom Come";
	public string WEEK_TEXT = "Hades is creating havoc, save your Kingdom!";
	public int WEEK_PERIOD = 86400*7;
	public int WEEK_ID = 3;
	
	public string FORTNIGHT_TITLE = "Kingdom Come";
	public string FORTNIGHT_TEXT = "The princess has lost faith, she needs a champion, she needs you!";
	public int FORTNIGHT_PERIOD = 86400*14;
	public int FORTNIGHT_ID = 6;
	
	public string AT_SEVEN_TITLE = "Kingdom Come";
	public string AT_SEVEN_TEXT = "Are you ready to fight again this day?";
	public int AT_SEVEN_ID = 7;
	
	public string TREASURE_BOX_TITLE = "Kingdom Come";
	public string TREASURE_BOX_TEXT = "Ah, a chest filled with loot awaits you!";
	public int TREASURE_BOX_ID = 8;
	
	/// <summary>
	/// Used as a PlayerPrefs key by GameDirector: 0 or absent lets the rate-us popup be scheduled,
	/// and 1 means the player has rated or declined.
	/// </summary>
	public string RATE_US_POPUP = "GameRated";

	#endregion

	public GameConstants ()
	{
		CLASSES_TO_BACKUP.Add ("Levels");
		CLASSES_TO_BACKUP.Add ("Heroes");
		CLASSES_TO_BACKUP.Add ("Enemies");
		CLASSES_TO_BACKUP.Add ("Upgrades");
		CLASSES_TO_BACKUP.Add ("InApps");
		CLASSES_TO_BACKUP.Add ("BalancingKnobs");
		
		// Each row holds 1.0 in two columns and 1.15 in one, and the 1.15 moves one column right
		// per row, wrapping: row 0 column 1, row 1 column 2, row 2 column 0.
		DAMAGE_MULTIPLIERS = new float[3,3];
		
		//Default multipliers
		DAMAGE_MULTIPLIERS[0,0] = 1.0f;//SWORD_TYPE_0
		DAMAGE_MULTIPLIERS[0,1] = 1.15f;//SWORD_TYPE_1
		DAMAGE_MULTIPLIERS[0,2] = 1.0f;//SWORD_TYPE_2
		
		DAMAGE_MULTIPLIERS[1,0] = 1.0f;//SWORD_TYPE_0
		DAMAGE_MULTIPLIERS[1,1] = 1.0f;//SWORD_TYPE_1
		DAMAGE_MULTIPLIERS[1,2] = 1.15f;//SWORD_TYPE_2
		
		DAMAGE_MULTIPLIERS[2,0] = 1.15f;//SWORD_TYPE_0
		DAMAGE_MULTIPLIERS[2,1] = 1.0f;//SWORD_TYPE_1
		DAMAGE_MULTIPLIERS[2,2] = 1.0f;//SWORD_TYPE_2
		
		
		// World-space positions; in the two and three enemy layouts the x coordinate rises from
		// the first enemy to the last.
		ENEMY1_POSITION_1ENEMIES = new Vector3(1.683f,2.6f,-11.4f);
		ENEMY1_POSITION_2ENEMIES = new Vector3(1.008f,2.6f,-11.4f);
		ENEMY2_POSITION_2ENEMIES = new Vector3(2.444f,2.6f,-11.4f);
		ENEMY1_POSITION_3ENEMIES = new Vector3(0.508f,2.47f,-11.4f);
		ENEMY2_POSITION_3ENEMIES = new Vector3(1.58f,3.3f,-11f);
		ENEMY3_POSITION_3ENEMIES = new Vector3(2.7f,2.38f,-11.4f);
		
		// All three points share y 2.7 and z -11.577 and differ only in x, which moves right as
		// the enemy count drops: -0.58, -0.52, then 0.19.
		HERO_ATTACK_POINT_3ENEMIES = new Vector3(-0.58f,2.7f,-11.577f);
		HERO_ATTACK_POINT_2ENEMIES = new Vector3(-0.52f,2.7f,-11.577f);
		HERO_ATTACK_POINT_1ENEMIES = new Vector3(0.19f,2.7f,-11.577f);
	}
}

/// <summary>
/// Component whose Awake makes it the static instance that the handlers below and other scripts
/// call through.
/// </summary>
public class GameDirector : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; several methods read through it instead of this, so they act on whichever
	/// director woke most recently.
	/// </summary>
	public static GameDirector instance = null;

	/// <summary>
	/// Holds the target scene when LoadLevelCoroutine detours through the intermediate scene; a
	/// direct load leaves the old value in place.
	/// </summary>
	public string levelToLoad = string.Empty;
	public NetworkManager networkManager = null;
	public FacebookController facebookController = null;
	public PlayingMode playingMode = PlayingMode.Single;
	public GameManager gameManager;
	public MetaSceneScript metaSceneScript = null;
	public GameConstants gameConstants = null;
	public LocalNotificationsController localNotificationsController = null;
	public SplashController splashController = null;

	/// <summary>
	/// Indexed by playing mode in AttachManager: 0 Single, 1 Challenge, 2 Training; with fewer
	/// entries, choosing a higher mode throws.
	/// </summary>
	public GameObject[] managerPrefabs = null;
	
	public int currentLevel = 0;
	public int currentHero = 0;
	
	public UserModel userModel = null;
	
	/// <summary>
	/// Filled with 0, 1, 2 and 3 in Awake.
	/// </summary>
	public List<int> hardCodedLevels = null;

	public bool loadInventory = false;
	
	public bool askForLives = false;
	
	public Configurations configurations;
	
	public ApsalarGameEvents apsalarEvents;
	
	public bool isInAppEnabled = true;
	
	public GameObject LoadingScreen;
	/// <summary>
	/// Set true when LoadLevelCoroutine starts and cleared only when RemoveLoadingScreenCoroutine
	/// destroys a screen it found.
	/// </summary>
	public bool LoadingScreenInFront = false;
	public bool isTreasureAvailed = false;
	
	/// <summary>
	/// Stops repeated escape presses from stacking quit popups; the cancel and quit-to-map handlers
	/// clear it.
	/// </summary>
	bool showedQuitPopup = false;
	
	//Inventory
	public bool isProduction = false;
	
	public bool OpenInventoryForNewUpgrades = false;
	public UpgradeModel UpgradeModelToShowInInventory = null;

	public int RevivalCount = 0;

	#region MonoBehaviour-Inherited Methods
	/// <summary>
	/// Unity runs Awake before any Start, so gameConstants and configurations exist before
	/// Start-time code reads them through instance.
	/// </summary>
	void Awake()
	{
		instance = this;
		// Keeps this object and its children alive when Application.LoadLevel replaces the scene,
		// so the static instance stays valid.
		DontDestroyOnLoad(gameObject);
		
		gameConstants = new GameConstants ();
		configurations = new Configurations();
		
		InitializeHardCodedLevelsList ();

		// Stops the device from dimming or locking the screen while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// Initializes the hard coded Levels List.
	/// </summary>
	void InitializeHardCodedLevelsList ()
	{
		hardCodedLevels = new List<int> ();
		hardCodedLevels.Add(0);
		hardCodedLevels.Add(1);
		hardCodedLevels.Add(2);
		hardCodedLevels.Add(3);
	}
	
	public void RemoveLoadingScreen ()
	{
		// The sound fires 0.255 s after the call and the coroutine's first wait is 0.2 s, so the
		// woosh starts just as the logo begins to slide away.
		Invoke ("PlayLoadingScreenSound",0.255f);
		StartCoroutine(RemoveLoadingScreenCoroutine());
	}

	public void SetInventoryInitializtionParameters(UpgradeModel upgradeModel)
	{


		UpgradeModelToShowInInventory = upgradeModel;
	}

	public void SchedualeRateUsPopup()
	{
		// Reads 0 when the key was never written, so a fresh install can schedule the popup.
		int Rated = PlayerPrefs.GetInt(instance.gameConstants.RATE_US_POPUP,0);
		if (Rated == 0 && !IsInvoking("ShowRateUsPopup")) {
			// RateusPopupTime is in minutes; Invoke takes seconds, so a value of 3 fires after 180
			// seconds. Nothing is scheduled once the flag is nonzero or while one is pending.
			Invoke("ShowRateUsPopup",instance.configurations.RateusPopupTime*60);
		}
	}

	public void ShowRateUsPopup()
	{
        //if user quits to outgame the popup shouldn't appear in the ingame
        if (Application.loadedLevelName != "Map")
        {
            // Re-arms with the same delay, so the popup keeps retrying every interval until it
            // fires while the Map scene is loaded.
            Invoke("ShowRateUsPopup",instance.configurations.RateusPopupTime*60);
        }
        else
        {
            // The second and third callback names both point at CloseRateUsPopup, which also
            // writes the flag, so declining stops later scheduling just as rating does.
            GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "RateUsPressed", "CloseRateUsPopup", "CloseRateUsPopup"), "Do you like this game? Please rate us on the store.", "RATE US", "RATE US", "LATER", (int)UIPopupTypes.TWO_BUTTON_POPUP, false);
        }
    }

	public void RateUsPressed()
	{
		GenericPopupController.instance.PopupComplete();
		Application.OpenURL(instance.gameConstants.PLAYSTORE_RATE_URL);
		// Writing 1 makes SchedualeRateUsPopup skip scheduling from now on; Save flushes it to
		// storage at once.
		PlayerPrefs.SetInt(instance.gameConstants.RATE_US_POPUP,1);
		PlayerPrefs.Save();
	}

	public void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}

	public void CloseRateUsPopup()
	{
		GenericPopupController.instance.PopupComplete();
		PlayerPrefs.SetInt(instance.gameConstants.RATE_US_POPUP,1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Removes the loading screen coroutine.
	/// </summary>
	/// <returns>The loading screen coroutine.</returns>
	IEnumerator RemoveLoadingScreenCoroutine()
	{
		// Looked up by name; when nothing has this name the coroutine ends at once and
		// LoadingScreenInFront keeps its value.
		GameObject loadingScreen = GameObject.Find("LoadingScreen");
		if(loadingScreen != null)
		{
			// Relies on the logo being the first child, the same layout LoadLevelCoroutine uses.
			GameObject LoadingLogo = loadingScreen.transform.GetChild(0).gameObject;
			yield return new WaitForSeconds (0.2f);
			// Slides the logo back to y -50.03, the off-screen start used in LoadLevelCoroutine,
			// over 0.7 s; the 0.6 s wait starts the fade just before that slide ends.
			iTween.MoveTo(LoadingLogo,iTween.Hash("position",new Vector3(0,-50.03f,0),"time",0.7f,"easetype",iTween.EaseType.easeInCubic));
			yield return new WaitForSeconds(0.6f);
			iTween.FadeTo(loadingScreen,iTween.Hash("amount",0f,"time",0.1f));
			yield return new WaitForSeconds(0.1f);
			LoadingScreenInFront = false;
			// The screen is destroyed 0.2 + 0.6 + 0.1 = 0.9 s after the coroutine starts.
			Destroy(loadingScreen);
		}
	}

	private void Start ()
	{
		// Both controllers are looked up on this same GameObject; GetComponent gives null for any
		// that is missing.
		splashController = gameObject.GetComponent<SplashController>();
		facebookController = gameObject.GetComponent<FacebookController>();
		// When unassigned, the launch event is skipped.
		if(apsalarEvents != null)
		{
			apsalarEvents.GameLaunchEvent();
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// In the Game scene the popup appears only when currentLevel is nonzero, so escape
			// does nothing on level 0; in any other scene the popup offers to quit the
			// application.
			if(Application.loadedLevelName == "Game")
			{
				if(instance.currentLevel != 0)
				{
					if(showedQuitPopup == false)
					{
						showedQuitPopup = true;
						SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
						GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject,"quitPopupOkClicked","quitPopupCancelClicked","quitPopupCancelClicked"),"Do you wish to quit this game?","QUIT GAME","Quit","Cancel",(int)UIPopupTypes.TWO_BUTTON_POPUP,true);
					}
					
				}
				
			}
			else
			{
				if(showedQuitPopup == false)
				{
					showedQuitPopup = true;
					SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
					GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject,"quitApplicationPopupOkClicked","quitPopupCancelClicked","quitPopupCancelClicked"),"Do you wish to quit this game?","QUIT GAME","Quit","Cancel",(int)UIPopupTypes.TWO_BUTTON_POPUP,true);
				}
			}
		}
	}
	
	public void quitApplicationPopupOkClicked()
	{
		// Schedules the local notifications before exiting, since OnApplicationPause may not run
		// on this path.
		instance.localNotificationsController.dailyNotifications();
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		GenericPopupController.instance.PopupComplete();
		Application.Quit();
	}
	
	public void quitPopupOkClicked()
	{
		// Cleared first so escape can open a popup again once the Map scene is up.
		showedQuitPopup = false;
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		GenericPopupController.instance.PopupComplete();
		instance.LoadLevel("Map");
	}
	
	public void quitPopupCancelClicked()
	{
		showedQuitPopup = false;
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		GenericPopupController.instance.PopupComplete();
	}

	public void LoadLevel(string levelName)
	{
		// The logo slide begins after a 0.5 s wait and lasts 0.7 s, so a 1.24 s delay plays the
		// woosh just after the slide ends at 1.2 s.
		Invoke ("PlayLoadingScreenSound",1.24f);
		StartCoroutine(LoadLevelCoroutine(levelName));
	}

	void PlayLoadingScreenSound()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.loadingScreenWoosh);
	}

	IEnumerator LoadLevelCoroutine(string levelName)
	{
		LoadingScreenInFront = true;

		GameObject loadingScreen = (GameObject)Instantiate(LoadingScreen, new Vector3(0, 0, 0), Quaternion.identity);
		GameObject LoadingLogo = loadingScreen.transform.GetChild(0).gameObject;
		// Starts the logo off-screen at y -50.03 so the MoveTo below can raise it to the origin.
		LoadingLogo.transform.position = new Vector3(0,-50.03f,0);
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo(LoadingLogo,iTween.Hash("position",new Vector3(0,0,0),"time",0.7f,"easetype",iTween.EaseType.easeInCubic));
		// The 1 s wait lets the 0.7 s slide finish, so the scene changes 1.5 s after the call.
		yield return new WaitForSeconds(1f);
		// From Map or Game the target goes into levelToLoad and the intermediate scene loads
		// first; for example LoadLevel("Map") from Game stores Map. From any other scene the
		// target loads directly.
		if(Application.loadedLevelName == "Map" || Application.loadedLevelName == "Game")
		{
			levelToLoad = levelName;
			Application.LoadLevel("IntermediateScene");
		}
		else
		{
			Application.LoadLevel(levelName);		
		}
		yield return null;
	}

 	public GameManager GetManager()
	{
		// Returns the manager of the most recently awakened director, which is null until
		// AttachManager sets one.
		return instance.gameManager;
	}

	/// <summary>
	/// Attachs the manager derived from GameManager.
	/// </summary>
	/// <param name='gameObject'>
	/// Game object.
	/// </param>
	public void AttachManager (GameObject gameObject)
	{
		// Any other playingMode leaves gameManager unchanged.
		if (playingMode == PlayingMode.Single) {
				
			// The parameter hides this component's own gameObject, so each spawned manager is
			// parented to the passed object, not to the director, and is destroyed along with that
			// object.
			GameObject g = Instantiate (managerPrefabs [0])as GameObject ;

			gameManager = g.GetComponent<SingleplayManager>();
			gameManager.transform.parent = gameObject.transform;
		} else if (playingMode == PlayingMode.Challenge) {

				GameObject g = Instantiate (managerPrefabs [1])as GameObject ;
			gameManager = g.GetComponent<MultiplayManager>();
			gameManager.transform.parent = gameObject.transform;

		} else if (playingMode == PlayingMode.Training) {
				GameObject g = Instantiate (managerPrefabs [2])as GameObject ;
			gameManager = g.GetComponent<TrainingManager>();
			gameManager.transform.parent = gameObject.transform;
		}
	}
	#endregion

#region localNotifications

	/// <summary>
	/// Unity passes true when the app goes to the background, so notifications are scheduled each
	/// time the player leaves; resuming does nothing here.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			instance.localNotificationsController.dailyNotifications();
		}
	}
#endregion
}
